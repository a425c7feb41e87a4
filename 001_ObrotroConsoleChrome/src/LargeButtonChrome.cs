/*
 * Reuses every SplitButtonChrome property and state. It only redirects default style lookup to
 * this type so it can have a separate template.
 */
using System.Windows;

namespace Obrotro.Console.Chrome
{
    public class LargeButtonChrome : SplitButtonChrome
    {
        static LargeButtonChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeButtonChrome), new FrameworkPropertyMetadata(typeof(LargeButtonChrome)));
        }
    }
}
