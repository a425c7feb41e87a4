/*
 * Starts the app by setting up tracing, logging its command-line arguments and then showing the
 * UpdateUI window modally with those arguments. UpdateLogger writes each trace entry as one line
 * of quoted, comma-separated fields.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows;
using ZalbeNor.Properties;

namespace ZalbeNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static void UpdateLogger(string strSrc, string strType)
        {
            // Builds three quoted fields: the current UTC time in ISO-like form with a literal Z
            // suffix, then the source and type strings as given.
            string strLog = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                       "\"{0:yyyy-MM-ddTHH:mm:ssZ}\",\"{1}\",\"{2}\"",
                       System.DateTime.UtcNow,
                       strSrc,
                       strType);

            Trace.WriteLine(strLog);
        }

        private void AppStartup(object sender, StartupEventArgs args)
        {
            // Runs before any logging, so that if tracing is configured the file listener is
            // already attached when the Enter line is written.
            Program.ConfigTrace();
            UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Enter");
            Trace.WriteLine(args.Args);
            for (int i = 0; i < args.Args.Length; i++)
            {

                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                           "\"{0}\",\"{1}\",\"{2}\"",
                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                           System.DateTime.Now,
                           args.Args[i]));
            }

            var winUpdate = new UpdateUI(args.Args);
            // ShowDialog blocks until the update window closes, so the Exit line is only logged
            // after it is dismissed.
            winUpdate.ShowDialog();

            UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit");
        }
    }
}
