using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
    /// <summary>
    /// A control that accesses the transform between itself and the layout root, 
    /// and arranges its child with an offset that brings the child's position 
    /// to the nearest whole pixel relative to the layout root.
    /// </summary>
    public class PixelAlignmentControl : Decorator
    {
        /// <summary>
        /// Example: a top-left X of 10.3 gives xSnap 0.3 and an offset of -0.3, so the child lands
        /// at 10.0. An X of 10.7 gives an offset of +0.3, landing at 11.0. An X of -2.3 floors to
        /// -3, so xSnap is 0.7 and the child lands at -2.0.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {

            Point topLeft = base.TransformToAncestor(GetLayoutRoot()).Transform(new Point(0, 0));

            // fractional component of the point
            double xSnap = topLeft.X - Math.Floor(topLeft.X);
            double ySnap = topLeft.Y - Math.Floor(topLeft.Y);

            UIElement child = this.Child;

            if (child != null)
            {
                // The offset is always within (-0.5, 0.5]. The child keeps the full arrange size,
                // so it may extend up to half a pixel past this element's bounds.
                child.Arrange(new Rect((xSnap < 0.5) ? -xSnap : 1 - xSnap, (ySnap < 0.5) ? -ySnap : 1 - ySnap, arrangeSize.Width, arrangeSize.Height));
            }

            return arrangeSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {

            UIElement child = this.Child;

            if (child != null)
            {
                // The child is measured with the same constraint, and its desired size is reported
                // unchanged. With no child the size is 0 by 0.
                child.Measure(constraint);

                return new Size(child.DesiredSize.Width, child.DesiredSize.Height);
            }
            else
            {
                return new Size();
            }
        }

        /// <summary>
        /// Walks visual parents up to the topmost FrameworkElement. It stops early at the first
        /// parent that is not a FrameworkElement. With no parent it returns this element.
        /// </summary>
        private FrameworkElement GetLayoutRoot()
        {

            FrameworkElement thisElement = this;

            FrameworkElement parentElement;

            while ((parentElement = VisualTreeHelper.GetParent(thisElement) as FrameworkElement) != null)
            {
                thisElement = parentElement;
            }

            return thisElement;
        }
    }
}
