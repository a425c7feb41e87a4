using System;
using System.Diagnostics;
using System.IO;

namespace Scout
{
    /// <summary>
    /// The collector's trace log: SetTraceLog sends the trace to one file, and each Info call
    /// writes one record and flushes it, so the log survives a crash.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Creates the folder when it is missing and adds a listener writing to the file in it.
        /// </summary>
        public static void SetTraceLog(string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(folder, fileName)));
        }

        /// <summary>
        /// Writes the time, the source and the message as one record.
        /// </summary>
        public static void Info(string source, string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + source + "] " + message);
            Trace.Flush();
        }
    }
}
