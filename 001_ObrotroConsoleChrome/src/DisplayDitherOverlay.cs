/*
 * A control that takes no input and stays hidden until it loads. On load it becomes visible only
 * when Windows reports a Remote Desktop session, and otherwise collapses so it takes no layout
 * space. The check is a direct user32 call to GetSystemMetrics.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace Obrotro.Console.Chrome
{
    /// <summary>
    /// A control that will display a dither overlay if the session is
    /// a remote session.
    /// </summary>
    public class DisplayDitherOverlay : Control
    {
        static DisplayDitherOverlay()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayDitherOverlay), new FrameworkPropertyMetadata(typeof(DisplayDitherOverlay)));
        }

        public DisplayDitherOverlay()
        {
            this.Focusable = false;
            this.IsHitTestVisible = false;
            // Hidden, rather than collapsed, keeps the control's layout slot until Loaded decides
            // its final visibility.
            this.Visibility = Visibility.Hidden;
            this.Loaded += (s, e) => OnLoaded();
        }

        private void OnLoaded()
        {
            // This is worked out once per Loaded event. A session that turns remote later is not
            // seen until the control loads again.
            this.Visibility = ShouldShow() ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool ShouldShow()
        {
            bool shouldShow = false;

            // Any nonzero result counts as remote. A result of zero leaves the overlay collapsed.
            if (NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.SM_REMOTESESSION) != 0)
            {
                shouldShow = true;
            }

            return shouldShow;
        }

        private static class NativeMethods
        {
            public enum SystemMetric
            {
                SM_REMOTESESSION = 0x1000, // non-zero if client is remote desktop
            }

            [DllImport("user32.dll", EntryPoint = "GetSystemMetrics", SetLastError = false)]
            public static extern int GetSystemMetrics(SystemMetric smIndex);
        }
    }
}
