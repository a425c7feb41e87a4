/*
 * A plain control whose look comes entirely from a default style keyed to its own type. It is made
 * non-focusable so keyboard navigation skips it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
   public class GreyBackgroundChrome : Control
   {
       static GreyBackgroundChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GreyBackgroundChrome), new FrameworkPropertyMetadata(typeof(GreyBackgroundChrome)));
        }

      public GreyBackgroundChrome()
      {
         this.Focusable = false;
      }
   }
}
