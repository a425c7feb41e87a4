/*
 * A control that exposes a LogoColor value, defaulting to Grey, to a default style keyed to its
 * own type. The static constructor registers the property before overriding the style key.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
    public class ObrotroLogoChrome : Control
    {
        public LogoColor LogoColor
        {
            get { return (LogoColor)GetValue(LogoColorProperty); }
            set { SetValue(LogoColorProperty, value); }
        }

        public static readonly DependencyProperty LogoColorProperty;

        static ObrotroLogoChrome()
        {
            LogoColorProperty = DependencyProperty.Register("LogoColor",
                typeof(LogoColor),
                typeof(ObrotroLogoChrome),
                new UIPropertyMetadata(LogoColor.Grey));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroLogoChrome), new FrameworkPropertyMetadata(typeof(ObrotroLogoChrome)));
        }
    }
}
