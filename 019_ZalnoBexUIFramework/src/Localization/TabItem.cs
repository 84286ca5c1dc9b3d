/*
 * A localized tab header that also carries the product page view model shown as the tab's content,
 * and a dot indicator that starts Hidden.
 */
using System.Windows;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Localization
{
	public sealed class TabItem : HeaderItem
	{
		private ProductPageViewModel content;
		public ProductPageViewModel Content
		{
			get
			{
				return content;
			}
			set
			{
				// Null is ignored and the old content is kept, yet PropertyChanged fires on every
				// set.
				if (value != null && value != content)
				{
					content = value;
				}
				RaisePropertyChanged(() => Content);
			}
		}

		private Visibility dotVisibility = Visibility.Hidden;
		public Visibility DotVisibility
		{
			get
			{
				return dotVisibility;
			}
			set
			{
				if (value != dotVisibility)
				{
					dotVisibility = value;
				}
				RaisePropertyChanged(() => DotVisibility);
			}
		}

		public TabItem(string resourcekey, ProductPageViewModel content)
			: base(resourcekey)
		{
			this.content = content;
		}
	}
}
