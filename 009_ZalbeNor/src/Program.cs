/*
 * Turns on tracing only when a file named after the product with a .trace.config suffix sits in
 * the startup folder, and then sends Trace output to a product-named .trace.txt file.
 */
using System.Windows;
using ZalbeNor.Properties;
using System.IO;
using System.Diagnostics;

namespace ZalbeNor
{
    public class Program
    {
        private static BooleanSwitch isTrace = new BooleanSwitch(System.Windows.Forms.Application.ProductName, "Tracing");

        internal static void ConfigTrace()
        {
            if (File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, System.Windows.Forms.Application.ProductName + ".trace.config")))
            {
                isTrace.Enabled = true;
                // The path is relative, so the log is created in the current working directory,
                // which can differ from the startup folder.
                TextWriterTraceListener listener = new TextWriterTraceListener(System.Windows.Forms.Application.ProductName + ".trace.txt");
                Trace.Listeners.Add(listener);
            }

        }
    }
}
