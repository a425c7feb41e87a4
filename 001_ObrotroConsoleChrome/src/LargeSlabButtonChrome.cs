/*
 * Adds nothing to SplitButtonChrome except keying default style lookup to this type, so its
 * template can differ from its siblings' templates.
 */
using System;
using System.Windows;

namespace Obrotro.Console.Chrome
{
    public class LargeSlabButtonChrome : SplitButtonChrome
   {
        static LargeSlabButtonChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeSlabButtonChrome), new FrameworkPropertyMetadata(typeof(LargeSlabButtonChrome)));
        }
   }
}
