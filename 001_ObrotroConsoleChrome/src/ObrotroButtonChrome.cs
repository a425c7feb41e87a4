/*
 * A button chrome that adds a button type, an access key flag and a visual style to the base class
 * state tracking. All three are plain dependency properties that the default template reads. None
 * of them triggers the visual state update, so a change appears only through bindings or triggers
 * in the template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obrotro.Console.Chrome
{
    public class ObrotroButtonChrome : ButtonChromeBase
    {
      public static readonly DependencyProperty ButtonTypeProperty;
      public static readonly DependencyProperty RecognizesAccessKeyProperty;
      public static readonly DependencyProperty VisualStyleProperty;

      static ObrotroButtonChrome()
        {
            // The button type defaults to ButtonType.Button and has no change callback.
            ButtonTypeProperty = DependencyProperty.Register("ButtonType",
                typeof(ButtonType),
                typeof(ObrotroButtonChrome),
                new UIPropertyMetadata(ButtonType.Button));
            // This property is registered with plain PropertyMetadata, unlike its siblings, and
            // defaults to false.
            RecognizesAccessKeyProperty = DependencyProperty.Register(
                "RecognizesAccessKey",
                typeof(bool),
                typeof(ObrotroButtonChrome),
                new PropertyMetadata(false));
            // The visual style defaults to Light. Unlike the VisualStyle on SplitButtonChrome, it
            // does not refresh the visual states when it changes.
            VisualStyleProperty = DependencyProperty.Register("VisualStyle",
                typeof(VisualStyle),
                typeof(ObrotroButtonChrome),
                new UIPropertyMetadata(VisualStyle.Light));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroButtonChrome), new FrameworkPropertyMetadata(typeof(ObrotroButtonChrome)));
        }
      public ButtonType ButtonType
      {
         get { return (ButtonType)GetValue(ButtonTypeProperty); }
         set { SetValue(ButtonTypeProperty, value); }
      }

      public bool RecognizesAccessKey
      {
          get { return (bool)GetValue(RecognizesAccessKeyProperty); }
          set { SetValue(RecognizesAccessKeyProperty, value); }
      }

      public VisualStyle VisualStyle
      {
          get { return (VisualStyle)GetValue(VisualStyleProperty); }
          set { SetValue(VisualStyleProperty, value); }
      }
    }
}
