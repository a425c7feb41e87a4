using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obrotro.Console.Chrome
{
    /// <summary>
    /// Base class for button style chrome.
    /// This tracks common state, such as mouse over,
    /// pressed and disabled, so that the actual button
    /// chrome classes do not need to.
    /// </summary>
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Pressed")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    public abstract class ButtonChromeBase : ContentControl
    {
        /// <summary>
        /// Abstract base for button-like chrome. It turns the Render* flags into visual states, so
        /// the templates never track input themselves.
        /// </summary>
        protected ButtonChromeBase()
        {
            // A local value, so a Focusable setter in a style cannot override it. Keyboard focus
            // stays on the control that hosts this chrome.
            Focusable = false;
            // Enabling or disabling the control animates to the new state.
            IsEnabledChanged += (s, e) => UpdateStates(true);
            // The first state is applied without transitions, so a freshly loaded control shows
            // its state at once instead of animating into it.
            Loaded += (s, e) => UpdateStates(false);
        }

        public bool RenderPressed
        {
            get { return (bool)GetValue(RenderPressedProperty); }
            set { SetValue(RenderPressedProperty, value); }
        }

        public static readonly DependencyProperty RenderPressedProperty =
            DependencyProperty.Register("RenderPressed", typeof(bool), typeof(ButtonChromeBase), new UIPropertyMetadata(false, RenderPropertyChanged));

        public bool RenderMouseOver
        {
            get { return (bool)GetValue(RenderMouseOverProperty); }
            set { SetValue(RenderMouseOverProperty, value); }
        }

        public static readonly DependencyProperty RenderMouseOverProperty =
          DependencyProperty.Register("RenderMouseOver", typeof(bool), typeof(ButtonChromeBase), new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// This dependency property can be used to update the visual state of the button.
        /// RenderDefaulted also enables the 'focused' state of the button.
        /// This feature is usefull for example in creating visuals for "Accept buttons", since this
        /// state is typically needed on buttons in dialog boxes like if you have green OK button,
        /// or also with list box heads where the focus state is typically needed.
        /// </summary>
        public bool RenderDefaulted
        {
            get { return (bool)GetValue(RenderDefaultedProperty); }
            set { SetValue(RenderDefaultedProperty, value); }
        }

        public static readonly DependencyProperty RenderDefaultedProperty =
            DependencyProperty.Register("RenderDefaulted", typeof(bool), typeof(ButtonChromeBase), new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Shared change callback. It calls the virtual UpdateStates, so derived classes that
        /// register their own properties with it also get their own state groups refreshed.
        /// </summary>
        protected static void RenderPropertyChanged(DependencyObject thisDependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonChromeBase)thisDependencyObject).UpdateStates(true);
        }

        /// <summary>
        /// This property has no change callback. Setting it never changes a visual state, and the
        /// template has to read the value directly.
        /// </summary>
        public bool RenderFocusRectangle
        {
            get { return (bool)GetValue(RenderFocusRectangleProperty); }
            set { SetValue(RenderFocusRectangleProperty, value); }
        }

        public static readonly DependencyProperty RenderFocusRectangleProperty =
            DependencyProperty.Register("RenderFocusRectangle", typeof(bool), typeof(ButtonChromeBase), new UIPropertyMetadata(false));

        public bool RenderSelected
        {
            get { return (bool)GetValue(RenderSelectedProperty); }
            set { SetValue(RenderSelectedProperty, value); }
        }

        public static readonly DependencyProperty RenderSelectedProperty =
            DependencyProperty.Register("RenderSelected", typeof(bool), typeof(ButtonChromeBase), new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Only one CommonStates entry applies, chosen in priority order: Disabled, then Pressed,
        /// then MouseOver, then Normal. A disabled control never shows pressed or hover, even if
        /// those flags are true.
        /// </summary>
        protected virtual void UpdateStates(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (RenderPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
            }
            else if (RenderMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            // RenderDefaulted shows as Focused only while the control is enabled. Disabling it
            // falls back to Unfocused.
            VisualStateManager.GoToState(this, (IsEnabled && RenderDefaulted) ? "Focused" : "Unfocused", useTransitions);
            // Selection is independent of the enabled state.
            VisualStateManager.GoToState(this, RenderSelected ? "Selected" : "Unselected", useTransitions);
        }
    }
}
