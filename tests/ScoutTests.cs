/*
 * Checks that the Scout logger, once pointed at a file in a new folder, writes each record with
 * its source name in brackets before the message.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class ScoutTests
    {
        [Fact]
        public void LoggerWritesEachRecordToTheTraceLog()
        {
            // The subfolder does not exist yet, so the logger has to create it.
            string folder = Path.Combine(MonoRun.NewFolder(), "Scout");
            Scout.Logger.SetTraceLog(folder, "Scout.log");
            Scout.Logger.Info("Main", "first message");
            Scout.Logger.Info("ScoutExceptionHandler", "second message");

            string log;
            // FileShare.ReadWrite lets the test read while the logger may still hold the file open
            // for writing.
            using (var reader = new StreamReader(new FileStream(Path.Combine(folder, "Scout.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                log = reader.ReadToEnd();
            Assert.Contains("[Main] first message", log);
            Assert.Contains("[ScoutExceptionHandler] second message", log);
        }
    }
}
