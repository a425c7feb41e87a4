/*
 * A content control that exposes shadow settings for its template: softness, opacity, brush and an
 * integer offset. The two offset properties share one change callback that recomputes the
 * read-only ShadowMargin. That margin lets the template shift the shadow by the offset while its
 * negative right and bottom values keep the shadow the same size as the content. Only code that
 * can reach the internal key can set the margin.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ContentControl=System.Windows.Controls.ContentControl;

namespace Obrotro.Console.Chrome.Effects
{
    /// <summary>
    /// A ContentControl that exposes properties for drawing a drop shadow.
    /// </summary>
    public class DropShadowContentControl : ContentControl
    {
        /// <summary>
        /// Softness, opacity and brush have no change callback; they only matter to whatever binds
        /// to them. Softness defaults to 3 and opacity to 0.55.
        /// </summary>
        public static readonly DependencyProperty ShadowSoftnessProperty = DependencyProperty.Register(
            "ShadowSoftness",
            typeof(int),
            typeof(DropShadowContentControl),
            new UIPropertyMetadata(3));

        public static readonly DependencyProperty ShadowOpacityProperty = DependencyProperty.Register(
            "ShadowOpacity",
            typeof(double),
            typeof(DropShadowContentControl),
            new UIPropertyMetadata(0.55));

        public static readonly DependencyProperty ShadowBrushProperty = DependencyProperty.Register(
            "ShadowBrush",
            typeof(Brush),
            typeof(DropShadowContentControl),
            new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Changing either offset derives ShadowMargin again from the current values of both
        /// offsets.
        /// </summary>
        public static readonly DependencyProperty ShadowXOffsetProperty = DependencyProperty.Register(
            "ShadowXOffset",
            typeof(int),
            typeof(DropShadowContentControl),
            new UIPropertyMetadata(1, ShadowOffsetChanged));

        public static readonly DependencyProperty ShadowYOffsetProperty = DependencyProperty.Register(
            "ShadowYOffset",
            typeof(int),
            typeof(DropShadowContentControl),
            new UIPropertyMetadata(1, ShadowOffsetChanged));

        /// <summary>
        /// The default margin of 1,1,-1,-1 matches the default offsets of 1, so the margin is
        /// already consistent before any offset changes.
        /// </summary>
        internal static readonly DependencyPropertyKey ShadowMarginKey =
                                DependencyProperty.RegisterReadOnly("ShadowMargin",
                                                                    typeof(Thickness),
                                                                    typeof(DropShadowContentControl),
                                                                    new PropertyMetadata(new Thickness(1, 1, -1, -1)));
        /// <summary>
        /// This is the public read side of the read-only property. Outside code can read and bind
        /// to the margin but cannot set it.
        /// </summary>
        public static readonly DependencyProperty ShadowMarginProperty = ShadowMarginKey.DependencyProperty;

        static DropShadowContentControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropShadowContentControl), new FrameworkPropertyMetadata(typeof(DropShadowContentControl)));
        }

        public int ShadowSoftness
        {
            get { return (int) GetValue(ShadowSoftnessProperty); }
            set { SetValue(ShadowSoftnessProperty, value); }
        }

        public double ShadowOpacity
        {
            get { return (double) GetValue(ShadowOpacityProperty); }
            set { SetValue(ShadowOpacityProperty, value); }
        }

        public Brush ShadowBrush
        {
            get { return (Brush) GetValue(ShadowBrushProperty); }
            set { SetValue(ShadowBrushProperty, value); }
        }

        public int ShadowXOffset
        {
            get { return (int) GetValue(ShadowXOffsetProperty); }
            set { SetValue(ShadowXOffsetProperty, value); }
        }

        public int ShadowYOffset
        {
            get { return (int)GetValue(ShadowYOffsetProperty); }
            set { SetValue(ShadowYOffsetProperty, value); }
        }

        private static void ShadowOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropShadowContentControl control = (DropShadowContentControl) d;
            int offsetX = control.ShadowXOffset;
            int offsetY = control.ShadowYOffset;
            // The left and top edges move in by the offset, and the right and bottom edges move
            // out by the same amount, so the box shifts without changing size. With X 2 and Y 3
            // the margin is 2,3,-2,-3; negative offsets shift it the other way.
            d.SetValue(ShadowMarginKey, new Thickness(offsetX, offsetY, -offsetX, -offsetY));
        }

        public Thickness ShadowMargin
        {
            get { return (Thickness)GetValue(ShadowMarginProperty); }
        }
    }
}
