/*
 * Lays out children left to right in rows, starting a new row whenever the next child's desired
 * width would push the current row past the available width. MeasureOverride and ArrangeOverride
 * walk the children with the same wrapping rule, so the rows measured are the rows arranged.
 * ArrangeLine places one row's children side by side at a shared top and height, shifted by
 * HorizontalContentAlignment. A child wider than the whole width gets a row of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fentetia.Pcee.Selector.Controls
{
    public class CustomWrapPanel : Panel
    {
        /// <summary>
        /// Defaults to Left and is flagged AffectsArrange only, because the alignment shifts rows
        /// sideways but does not change the measured size.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
                DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(CustomWrapPanel),
                new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));

        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }
        protected override Size MeasureOverride(Size constraint)
        {
            Size lineSize = new Size();
            Size pageSize = new Size();
            foreach (UIElement child in InternalChildren)
            {
                // Each child is measured against the whole constraint, not the space left in the
                // row, so its desired width alone decides the wrap. For example, with width 100
                // and children 40, 50 and 30, the rows are 40+50=90 and 30, giving a page width of
                // 90.
                child.Measure(constraint);
                Size childSize = child.DesiredSize;

                if (lineSize.Width + childSize.Width > constraint.Width) //need to switch to another line
                {
                    pageSize.Width = Math.Max(lineSize.Width, pageSize.Width);
                    pageSize.Height += lineSize.Height;
                    lineSize = childSize;

                    // The child has already started the new row alone. If it is too wide even for
                    // that, its row is closed at once and the next child starts an empty row.
                    if (childSize.Width > constraint.Width) //the element is wider then the constraint - give it a separate line                    
                    {
                        pageSize.Width = Math.Max(childSize.Width, pageSize.Width);
                        pageSize.Height += childSize.Height;
                        lineSize = new Size();
                    }
                }
                else //continue to accumulate a line
                {
                    lineSize.Width += childSize.Width;
                    lineSize.Height = Math.Max(childSize.Height, lineSize.Height);
                }
            }

            //the last line size, if any need to be added
            pageSize.Width = Math.Max(lineSize.Width, pageSize.Width);
            pageSize.Height += lineSize.Height;
            return pageSize;
        }      

               
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            int firstInLine = 0;
            Size currentLineSize = new Size();
            double accumulatedHeight = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                Size childSize = InternalChildren[i].DesiredSize;
                if(currentLineSize.Width + childSize.Width > arrangeBounds.Width) //need to switch to another line
                {
                    // The row holds children firstInLine up to i-1. If the very first child wraps,
                    // this range is empty and nothing is arranged.
                    ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, i);
                    accumulatedHeight += currentLineSize.Height;
                    currentLineSize = childSize;
                    firstInLine = i;

                    if (childSize.Width > arrangeBounds.Width) //the element is wider then the constraint - give it a separate line                    
                    {
                        ArrangeLine(accumulatedHeight, childSize, arrangeBounds.Width, i, i + 1);
                        accumulatedHeight += childSize.Height;
                        currentLineSize = new Size();
                        firstInLine = i + 1;
                    }
                }
                else //continue to accumulate a line
                {
                    currentLineSize.Width += childSize.Width;
                    currentLineSize.Height = Math.Max(childSize.Height, currentLineSize.Height);
                }
            }

            //arrange the last line, if any
            if(firstInLine < InternalChildren.Count)
            {
                ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, InternalChildren.Count);
            }

            // The panel claims the whole bounds it was given, not the measured size.
            return arrangeBounds;
        }

        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            double xStart = 0;
            if (HorizontalContentAlignment == HorizontalAlignment.Center)
            {
                // Half the unused width goes on each side: with bounds 100 and a row of 90, the
                // row starts at 5. Right alignment puts all of it on the left, so the row starts
                // at 10.
                xStart =  (boundsWidth - lineSize.Width) / 2;
            }
            else if(HorizontalContentAlignment == HorizontalAlignment.Right)
            {
                xStart = boundsWidth - lineSize.Width;
            }

            for (int i = start; i < end; i++)
            {
                UIElement child = InternalChildren[i];
                // Every child in a row gets the row's tallest height.
                double childBoundsHeight = lineSize.Height;
                child.Arrange(new Rect(xStart, y, child.DesiredSize.Width, childBoundsHeight));
                xStart += child.DesiredSize.Width;
            }
        }
    }
}
