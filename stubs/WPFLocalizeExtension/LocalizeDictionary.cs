// Stand-in for the WPFLocalizeExtension library's engine (LocalizeDictionary): keeps the culture
// set on it and, when SetCurrentThreadCulture is on, makes it the calling thread's culture and UI
// culture. No XAML markup extension is provided (none is used).
using System.Globalization;
using System.Threading;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        private CultureInfo culture;

        public bool SetCurrentThreadCulture { get; set; }

        public CultureInfo Culture
        {
            get { return culture ?? Thread.CurrentThread.CurrentUICulture; }
            set
            {
                culture = value;
                if (SetCurrentThreadCulture && value != null)
                {
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                }
            }
        }
    }
}
