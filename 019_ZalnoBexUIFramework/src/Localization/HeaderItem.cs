/*
 * Keeps a bindable header text in step with the current language: the text is looked up by
 * resource key and looked up again each time LanguageSwitcher raises LanguageChanged.
 */
using GalaSoft.MvvmLight;

namespace ZalnoBex.UI.Framework.Localization
{
	public class HeaderItem : ViewModelBase, ILocalizable
	{
		public string Key
		{
			get;
			protected set;
		}

		protected string header;
		public string Header
		{
			get
			{
				return header;
			}
			set
			{
				if (!string.Equals(header, value))
				{
					header = value;
					RaisePropertyChanged(() => Header);
				}
			}
		}		

		public HeaderItem(string resourcekey)
		{
			Key = resourcekey;
			Localize();

			LanguageSwitcher.Instance.LanguageChanged += Localize;
		}

		public virtual void Localize()
		{
			// Without a key or a running WPF application the header keeps its earlier value, which
			// is null on the first call.
			if (Key == null)
			{
				return;
			}
			if (System.Windows.Application.Current == null)
			{
				return;
			}

			object localizedResource = System.Windows.Application.Current.TryFindResource(Key);
			if (localizedResource != null)
			{
				Header = localizedResource.ToString();
			}
			else
			{
				if (Utils.Utility.GetLocalizedValue<string>(Key, null) is string value)
				{
					Header = value;
				}
			}
		}
	}
}
