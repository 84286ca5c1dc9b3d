/*
 * Splits a TextBlock whose Text contains the placeholder %s into three inlines once HyperlinkText
 * is set: the text before it, a Hyperlink showing HyperlinkText, and the text after it. The link's
 * NavigateUri is the class's constant URI, and its RequestNavigate handler starts that URI through
 * Process.Start. The link's color comes from the static hyperlinkColor, which the
 * HyperlinkTextColor callback fills, or else from the block's Foreground. After the link is built,
 * later HyperlinkText changes only relabel it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class HyperlinkTextBlock : TextBlock
    {
        /// <summary>
        /// Length of the %s placeholder, skipped when cutting out the second part.
        /// </summary>
        private const int strLength = 2;
        private const string policyUri = "https://www.vendor.example/home/privacy";

        public static readonly DependencyProperty HyperlinkTextColorProperty =
            DependencyProperty.Register("HyperlinkTextColor",
                typeof(SolidColorBrush), typeof(HyperlinkTextBlock), new PropertyMetadata(new SolidColorBrush(Colors.Transparent), Changed));

        public static readonly DependencyProperty HyperlinkTextProperty =
            DependencyProperty.Register("HyperlinkText", typeof(string), typeof(HyperlinkTextBlock),
            new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(OnDataChanged)));
        /// <summary>
        /// Static, so it holds the color last assigned on any instance; it stays null until an
        /// instance sets HyperlinkTextColor, because the Transparent default never fires Changed.
        /// </summary>
        private static SolidColorBrush hyperlinkColor;

        public HyperlinkTextBlock()
        {
        }

        public SolidColorBrush HyperlinkTextColor
        {
            get { return (SolidColorBrush)GetValue(HyperlinkTextColorProperty); }
            set { SetValue(HyperlinkTextColorProperty, value); }
        }

        // When the property is set
        private static void Changed(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Copy the value to the backing variable
            hyperlinkColor = (SolidColorBrush)e.NewValue;
        }

        public string HyperlinkText
        {
            get { return (string)GetValue(HyperlinkTextProperty); }
            set { SetValue(HyperlinkTextProperty, value); }
        }

        /// <summary>
        /// Text must already contain %s when HyperlinkText is set, and HyperlinkTextColor must be
        /// set first, since the color is read only when the link is built. With Text "Read our %s
        /// now.", strIndex is 9, and the runs "Read our " and " now." surround the link.
        /// </summary>
        private static void OnDataChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TextBlock box = (TextBlock)source;

            // The original Text is consumed into Inlines, so a later change to HyperlinkText
            // relabels the existing link.
            foreach (Inline inline in box.Inlines)
            {
                Hyperlink existing = inline as Hyperlink;
                if (existing != null)
                {
                    existing.Inlines.Clear();
                    existing.Inlines.Add(new Run((string)e.NewValue));
                    return;
                }
            }

            // Empty Text, or Text without %s, leaves the block unchanged.
            if (box.Text.Length == 0)
                return;

            string str = (string) e.NewValue;

            int strIndex = box.Text.IndexOf("%s");

            if(strIndex < 0 || strIndex > box.Text.Length)
                return;

            string strFirstPart = box.Text.Substring(0, strIndex);
            string strSecondPart = box.Text.Substring(strIndex + HyperlinkTextBlock.strLength, box.Text.Length - (strIndex + HyperlinkTextBlock.strLength));

            box.Inlines.Clear();

            Run runText = new Run();
            runText.Text = strFirstPart;
            box.Inlines.Add(runText);

            runText = new Run();
            runText.Text = str;
            Hyperlink link = new Hyperlink(runText);
            link.NavigateUri = new Uri(policyUri);
            link.RequestNavigate += OpenPolicy;

            if (hyperlinkColor == null)
            {
                link.Foreground = box.Foreground;
            }
            else
            {
                link.Foreground = hyperlinkColor;
            }

            box.Inlines.Add(link);

            runText = new Run();
            runText.Text = strSecondPart;
            box.Inlines.Add(runText);
        }

        private static void OpenPolicy(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(policyUri);
        }
    }
}
