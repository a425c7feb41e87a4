/*
 * A check box chrome that adds nothing to CheckBoxChromeBase. Its only job is to point WPF's
 * default style lookup at its own type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
    public class CheckBoxChrome : CheckBoxChromeBase
    {
        static CheckBoxChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxChrome), new FrameworkPropertyMetadata(typeof(CheckBoxChrome)));
        }

        public CheckBoxChrome()
            : base()
        {
        }
    }
}
