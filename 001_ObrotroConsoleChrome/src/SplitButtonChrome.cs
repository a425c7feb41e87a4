/*
 * A button chrome that adds a split button type, an access key flag, a corner radius, a visual
 * style and a color scheme to the base class state tracking. Only VisualStyle and ColorScheme use
 * the shared RenderPropertyChanged callback, so changing either one applies the current visual
 * states again with transitions. The other three are read directly by the template. The large and
 * slab button chromes derive from this class and inherit all five properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
   public class SplitButtonChrome : ButtonChromeBase
   {
     /// <summary>
     /// "ButtonType" is also registered by ObrotroButtonChrome, but with a different owner and
     /// type (SplitButtonType). The registrations are separate and do not conflict.
     /// </summary>
     public static readonly DependencyProperty ButtonTypeProperty;
     /// <summary>
     /// Uses plain PropertyMetadata and defaults to false, with no change callback.
     /// </summary>
     public static readonly DependencyProperty RecognizesAccessKeyProperty;
     public static readonly DependencyProperty CornerRadiusProperty;
     public static readonly DependencyProperty VisualStyleProperty;
     public static readonly DependencyProperty ColorSchemeProperty;

      static SplitButtonChrome()
        {
            ButtonTypeProperty = DependencyProperty.Register("ButtonType",
                typeof(SplitButtonType),
                typeof(SplitButtonChrome),
                new UIPropertyMetadata(SplitButtonType.Default));
            RecognizesAccessKeyProperty = DependencyProperty.Register(
                "RecognizesAccessKey",
                typeof(bool),
                typeof(SplitButtonChrome),
                new PropertyMetadata(false));
            // Defaults to a radius of 2 on all four corners. It has no callback, so templates pick
            // up a new value through bindings.
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
                typeof(CornerRadius),
                typeof(SplitButtonChrome),
                new UIPropertyMetadata(new CornerRadius(2)));
            // The shared callback calls UpdateStates(true) on this instance. The current common,
            // focus and selection states are applied again with transitions whenever the style
            // changes.
            VisualStyleProperty = DependencyProperty.Register("VisualStyle",
                typeof(VisualStyle),
                typeof(SplitButtonChrome),
                new UIPropertyMetadata(VisualStyle.Light, RenderPropertyChanged));
            // Defaults to Blue and, like VisualStyle, runs UpdateStates again whenever it changes.
            ColorSchemeProperty = DependencyProperty.Register("ColorScheme",
                typeof(ColorScheme),
                typeof(SplitButtonChrome),
                new UIPropertyMetadata(ColorScheme.Blue, RenderPropertyChanged));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonChrome), new FrameworkPropertyMetadata(typeof(SplitButtonChrome)));
        }
      public SplitButtonType ButtonType
      {
          get { return (SplitButtonType)GetValue(ButtonTypeProperty); }
          set { SetValue(ButtonTypeProperty, value); }
      }

      public bool RecognizesAccessKey
      {
          get { return (bool)GetValue(RecognizesAccessKeyProperty); }
          set { SetValue(RecognizesAccessKeyProperty, value); }
      }

      public CornerRadius CornerRadius
      {
          get { return (CornerRadius)GetValue(CornerRadiusProperty); }
          set { SetValue(CornerRadiusProperty, value); }
      }

      public VisualStyle VisualStyle
      {
          get { return (VisualStyle)GetValue(VisualStyleProperty); }
          set { SetValue(VisualStyleProperty, value); }
      }
      public ColorScheme ColorScheme
      {
          get { return (ColorScheme)GetValue(ColorSchemeProperty); }
          set { SetValue(ColorSchemeProperty, value); }
      }
   }
}
