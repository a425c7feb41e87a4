/*
 * Builds on the shared button chrome state logic with a third visual state group driven by a
 * nullable check value. Templates can then style a checked, unchecked or indeterminate look beside
 * the pressed, hover and focus states.
 */
using System;
using System.Windows;

namespace Obrotro.Console.Chrome
{

    [TemplateVisualState(GroupName = "CheckStates", Name = "Checked")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Unchecked")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Indeterminate")]
    public abstract class CheckBoxChromeBase : ButtonChromeBase
    {
        public bool? RenderChecked
        {
            get { return (bool?)GetValue(RenderCheckedProperty); }
            set { SetValue(RenderCheckedProperty, value); }
        }

        /// <summary>
        /// The default is false, so a new instance shows Unchecked. Changes reuse the base class
        /// callback, which runs UpdateStates again with transitions.
        /// </summary>
        public static readonly DependencyProperty RenderCheckedProperty =
            DependencyProperty.Register("RenderChecked", typeof(bool?), typeof(CheckBoxChromeBase), new UIPropertyMetadata(false, RenderPropertyChanged));

        protected override void UpdateStates(bool useTransitions)
        {
            base.UpdateStates(useTransitions);
            // The base states are applied first. Null matches neither comparison, so it is the
            // only value that reaches Indeterminate.
            if (RenderChecked == true)
            {
                VisualStateManager.GoToState(this, "Checked", useTransitions);
            }
            else if (RenderChecked == false)
            {
                VisualStateManager.GoToState(this, "Unchecked", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Indeterminate", useTransitions);
            }
        }
    }
}
