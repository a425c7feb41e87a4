/*
 * A content control that carries a ComboBoxStyle value for its template to read. It routes default
 * style lookup to its own type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.Chrome
{
    public class ComboBoxDropDownChrome : ContentControl
    {
        public ComboBoxStyle ComboBoxStyle
        {
            get { return (ComboBoxStyle)GetValue(ComboBoxStyleProperty); }
            set { SetValue(ComboBoxStyleProperty, value); }
        }

        public static readonly DependencyProperty ComboBoxStyleProperty;

        static ComboBoxDropDownChrome()
        {
            // The property is registered here before the style key override. An instance left
            // unset reports ComboBoxStyle.Light.
            ComboBoxStyleProperty = DependencyProperty.Register("ComboBoxStyle", typeof(ComboBoxStyle), typeof(ComboBoxDropDownChrome), new UIPropertyMetadata(ComboBoxStyle.Light));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxDropDownChrome), new FrameworkPropertyMetadata(typeof(ComboBoxDropDownChrome)));
        }
    }
}
