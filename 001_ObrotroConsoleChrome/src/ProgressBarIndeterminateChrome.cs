/*
 * A control with no properties of its own. All of its visuals come from a default style, which the
 * static constructor keys to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obrotro.Console.Chrome
{
   public class ProgressBarIndeterminateChrome : Control
   {

      static ProgressBarIndeterminateChrome()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarIndeterminateChrome),
         new FrameworkPropertyMetadata(typeof(ProgressBarIndeterminateChrome)));
      }
   }
}
