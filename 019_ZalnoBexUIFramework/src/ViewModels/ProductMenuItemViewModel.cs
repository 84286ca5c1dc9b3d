/*
 * A header menu entry with an icon path, a title key, a position index, an optional bubble and a
 * dot flag. IconPath and ShowDot raise change notifications; the other properties are plain.
 */
using System;
using ZalnoBex.UI.Framework.Localization;
using GalaSoft.MvvmLight;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class ProductMenuItemViewModel : HeaderItem
    {
        private string _iconPath;
        public string TitleKey { get; set; }

        public bool ShowBubble { get; set; }

        public string BubbleText { get; set; }

        public string BubbleImagePath { get; set; }

        private bool showDot;
        public bool ShowDot
        {
            get { return showDot; }
            set
            {
                if(showDot!=value)
                {
                    showDot = value;
                    RaisePropertyChanged(() => ShowDot);
                }
            }
        }

        public int Index { get; set; }

        public ProductMenuItemViewModel(string iconPath, string titleKey, int index, string bubbleText = "", string bubbleImagePath = "")
            : base(titleKey)
        {
            IconPath = iconPath;
            TitleKey = titleKey;

            BubbleText = bubbleText;
            BubbleImagePath = bubbleImagePath;
            // A bubble is shown only when both the text and the image path are non-empty. With the
            // default empty strings, ShowBubble is false.
            ShowBubble = (!String.IsNullOrEmpty(BubbleText) && !String.IsNullOrEmpty(BubbleImagePath)) ? true : false;

            Index = index;
        }

        /// <summary>
        /// A menu item with a bubble and Index 0.
        /// </summary>
        public ProductMenuItemViewModel(string iconPath, string titleKey, string bubbleText, string bubbleImagePath)
            : this(iconPath, titleKey, 0, bubbleText, bubbleImagePath)
        {
        }

        /// <summary>
        /// Leaves Index at 0, the bubble strings null and ShowBubble false.
        /// </summary>
        public ProductMenuItemViewModel(string iconPath, string titleKey)
            : base(titleKey)
        {
            IconPath = iconPath;
            TitleKey = titleKey;
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                // The static String.Equals also handles null on either side, so assigning null
                // twice raises no second notification.
                if (!String.Equals(_iconPath, value))
                {
                    _iconPath = value;
                    RaisePropertyChanged(() => IconPath);
                }
            }
        }
    }
}
