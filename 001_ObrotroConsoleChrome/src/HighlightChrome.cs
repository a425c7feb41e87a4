using System;
using System.Windows;

namespace Obrotro.Console.Chrome
{
   /// <summary>
   /// A button chrome object for a highlight
   /// </summary>
   public class HighlightChrome : ButtonChromeBase
   {
      public static readonly DependencyProperty SelectionStyleProperty;

      static HighlightChrome()
        {
            // Defaults to Graduated. There is no change callback, so switching the style never
            // re-runs UpdateStates, and the template has to read SelectionStyle directly.
            SelectionStyleProperty = DependencyProperty.Register("SelectionStyle",
                typeof(SelectionStyle),
                typeof(HighlightChrome),
                new UIPropertyMetadata(Obrotro.Console.Chrome.SelectionStyle.Graduated));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HighlightChrome), new FrameworkPropertyMetadata(typeof(HighlightChrome)));
        }

      /// <summary>
      ///  A property to determine which highlight element to render
      /// </summary>
      public SelectionStyle SelectionStyle
      {
          get { return (SelectionStyle)GetValue(SelectionStyleProperty); }
          set { SetValue(SelectionStyleProperty, value); }
      }
   }
}
