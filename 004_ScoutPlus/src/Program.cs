/*
 * Opens the Scout main window as a modal dialog after pointing the trace log at a "Scout" folder
 * under the temp directory, and routes unhandled exceptions to logging handlers. Exceptions that
 * reach the AppDomain are logged, using the inner exception's message and stack trace when there
 * is one, and are then passed to Scout.Cer.ShowReport. A nested Application subclass adds a
 * dispatcher handler that logs UI-thread exceptions and marks them handled so the application
 * keeps running.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace ScoutPlus
{
    public static class Program
    {
        /// <summary>
        /// Set once when the class is first used, by expanding %temp% and appending "Scout".
        /// </summary>
        private static String scoutTempFolder = Path.Combine(Environment.ExpandEnvironmentVariables("%temp%"), "Scout");

        /// <summary>
        /// WPF windows need a single-threaded apartment thread, so the startup thread is made one.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // The log is set up before any handler is attached, because every handler writes
            // through Scout.Logger.
            Scout.Logger.SetTraceLog(scoutTempFolder, "Scout.log");
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(ScoutExceptionHandler);
            Scout.ScoutMainWindow scw = new Scout.ScoutMainWindow();
            // ShowDialog blocks until the window closes, and Main returns after that.
            scw.ShowDialog();
        }

        public static void ScoutUIExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception == null)
            {
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "e.Exception = null, shutdown");
                Application.Current.Shutdown();
            }

            // Process unhandled exception
            Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Exception: " + e.Exception.Message);
            if (e.Exception.InnerException != null)
            {
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Exception: " + e.Exception.InnerException.Message);
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Stacktrace: " + e.Exception.InnerException.StackTrace);
            }

            // Setting Handled below stops WPF from ending the application because of this
            // exception.
            Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "keep going");

            // Prevent default unhandled exception processing
            e.Handled = true;
        }

        #region Exception Handler

        /// <summary>
        /// Global exception handler.  Passes the exception to the CER.
        /// </summary>
        /// <param name="sender">The object that called this method</param>
        /// <param name="args">See: System.UnhandledExceptionEventArgs</param>
        private static void ScoutExceptionHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object, so this cast assumes the thrown value is an
            // Exception.
            Exception e = (Exception)args.ExceptionObject;

            Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, e.Message);

            if (e.InnerException != null)
            {
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Exception: " + e.InnerException.Message);
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Stacktrace: " + e.InnerException.StackTrace);
            }
            else
            {
                // With no inner exception, the outer message is logged a second time, together
                // with its stack trace.
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Exception: " + e.Message);
                Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Stacktrace: " + e.StackTrace);
            }

            Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Go to CER");
            // This event has no way to mark the exception handled, so the runtime's default
            // processing still follows when this method returns.
            Scout.Cer.ShowReport(e);
            Scout.Logger.Info(MethodBase.GetCurrentMethod().Name, "Finish CER but go to WER");
        }
        #endregion

        /// <summary>
        /// Override for Scout UI Application that allows for registering to UnhandledExceptions
        /// </summary>
        private class ScoutUI : Application
        {
            protected override void OnStartup(StartupEventArgs e)
            {
                // The handler is attached before the window below is created, so dispatcher
                // exceptions from that window reach it.
                Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Program.ScoutUIExceptionHandler);
                
                base.OnStartup(e);

                Scout.ScoutMainWindow scw = new Scout.ScoutMainWindow();
                scw.Show();
            }
        }
    }
}
