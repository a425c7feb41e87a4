/*
 * A content control whose appearance comes wholly from a default style keyed to its own type. It
 * adds no properties or behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
   public class LargeButtonContainerChrome : ContentControl
    {
        static LargeButtonContainerChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeButtonContainerChrome), new FrameworkPropertyMetadata(typeof(LargeButtonContainerChrome)));
        }
   }
}
