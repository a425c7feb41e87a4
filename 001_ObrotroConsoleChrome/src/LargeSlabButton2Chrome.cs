/*
 * Inherits every SplitButtonChrome property and visual state. It only keys its default style to
 * this type, which lets it carry its own template.
 */
using System;
using System.Windows;

namespace Obrotro.Console.Chrome
{
    public class LargeSlabButton2Chrome : SplitButtonChrome 
    {
        static LargeSlabButton2Chrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeSlabButton2Chrome), new FrameworkPropertyMetadata(typeof(LargeSlabButton2Chrome)));
        }
    }
}
