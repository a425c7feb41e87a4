/*
 * A button chrome with no behavior beyond ButtonChromeBase. Its static constructor only makes WPF
 * look up a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System;

namespace Obrotro.Console.Chrome
{
	public class FrontPageButtonChrome : ButtonChromeBase
	{
		static FrontPageButtonChrome()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FrontPageButtonChrome),
				new FrameworkPropertyMetadata(typeof(FrontPageButtonChrome)));
		}
	}
}
