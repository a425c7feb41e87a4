/*
 * A content control styled wholly by a default style keyed to its own type. The constructor makes
 * it non-focusable, so keyboard navigation skips it by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
   public class SplitterChrome : ContentControl 
   {
       static SplitterChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitterChrome), new FrameworkPropertyMetadata(typeof(SplitterChrome)));
        }

      public SplitterChrome()
      {
         this.Focusable = false;
      }
   }
}
