using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Globalization;

namespace Fentetia.Pcee.Selector.Controls
{
    /// <summary>
    /// Maps a profile id to the pack URI of its icon. State picks the selected or hover variant of
    /// the file.
    /// </summary>
    public class ProfileIconConverter : IValueConverter
    {
        /// <summary>
        /// An instance of a ProfileIconConverter for use in XAML.
        /// </summary>
        public static ProfileIconConverter Unselected = new ProfileIconConverter()
                { State = "_Unselected"};

        /// <summary>
        /// An instance of a ProfileIconConverter for use in XAML.
        /// </summary>
        public static ProfileIconConverter UnselectedHover = new ProfileIconConverter()
                { State = "_Unselected_Hover"};

        /// <summary>
        /// An instance of a ProfileIconConverter for use in XAML.
        /// </summary>
        public static ProfileIconConverter Selected = new ProfileIconConverter()
                { State = "_Selected"};

        /// <summary>
        /// An instance of a ProfileIconConverter for use in XAML.
        /// </summary>
        public static ProfileIconConverter SelectedHover = new ProfileIconConverter()
                { State = "_Selected_Hover"};

        /// <summary>
        /// Gets or sets the state of the icon.
        /// </summary>
        /// <remarks>
        /// The state controls whether the icon is in selected state, unselected state and
        /// whether there is a mouse hovering over it.
        /// </remarks>
        public string State { get; set; }

        /// <summary>
        /// Convert a integer value to an icon URI, with preselected state.
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The type of the target</param>
        /// <param name="parameter">Conversion parameters</param>
        /// <param name="culture">The current culture</param>
        /// <returns>Icon url to an image with a transparent background.</returns>
        public object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts boxed enums, numbers or numeric strings. Null becomes 0, and a non-numeric
            // string throws FormatException.
            int profileId = System.Convert.ToInt32(value);
            const string movieMask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Movie{0}.png";
            const string musicMask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Music{0}.png";
            const string gameMask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Game{0}.png";
            const string voiceMask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Voice{0}.png";
            const string custom1Mask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Custom1{0}.png";
            const string custom2Mask = "/dorvefen;component/Resources/Profiles/Profiles_DS1PC/Custom2{0}.png";
            // set file mask based on the parameter
            string fileMask;
            switch (profileId)
            {
                case (int)Interop.Profiles.UDMovie: fileMask = movieMask; break;
                case (int)Interop.Profiles.UDMusic: fileMask = musicMask; break;
                case (int)Interop.Profiles.UDGame: fileMask = gameMask; break;
                case (int)Interop.Profiles.UDVoice: fileMask = voiceMask; break;
                case (int)Interop.Profiles.UDCustom1: fileMask = custom1Mask; break;
                case (int)Interop.Profiles.UDCustom2: fileMask = custom2Mask; break;
                // Ids outside the six known profiles return null, so the binding shows no image.
                default: return null;
            }

            // InvariantCulture keeps the file name culture-independent. A null State formats as
            // empty, giving the bare name.
            return string.Format(
                CultureInfo.InvariantCulture,
                fileMask,
                State);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The URI to an image</param>
        /// <param name="targetType">The type of the target</param>
        /// <param name="parameter">Conversion parameters</param>
        /// <param name="culture">The current culture</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
