/*
 * Runs the XADSInfo program under Mono with a registry store and DSN file written by the test,
 * then checks its console output, log and CSV. Run copies the exe, its config and a native library
 * into a new folder. It writes the driver and DSN path with MonoRegistry and points
 * MONO_REGISTRY_PATH at that store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class XADSInfoTests
    {
        // A folder with its own copy of the exe (the CSVs go next to it), a registry store naming the driver and a DSN.
        static string Run(string driver, string dsn, out string folder)
        {
            folder = MonoRun.NewFolder();
            foreach (string file in new[] { "XADSInfo.exe", "XADSInfo.exe.config", "libkernel32.so" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            string store = Path.Combine(folder, "registry");
            // A null driver leaves the DatabaseDriver value out of the store, since MonoRegistry
            // skips null values.
            MonoRegistry.Write(store, @"SOFTWARE\Obrotro\IMA", "DatabaseDriver", driver, "DataSourceName", Path.Combine(folder, "IMA.dsn"));
            if (dsn != null)
                File.WriteAllText(Path.Combine(folder, "IMA.dsn"), dsn);
            return MonoRun.Run(Path.Combine(folder, "XADSInfo.exe"), folder, new Dictionary<string, string> { ["MONO_REGISTRY_PATH"] = store });
        }

        [Fact]
        public void ImaSqlDsnIsWrittenToTheCsvAndTheQueriesEndAtTheRefusedConnection()
        {
            string output = Run("IMASQL.dll", "[ODBC]\r\nDRIVER=SQL Server\r\nSERVER=127.0.0.1\r\nDATABASE=IMA\r\n", out string folder);
            Assert.Contains("DB_Name :IMA  DB_Server:127.0.0.1 DB_Driver:SQL Server DB_FailOver_Partner:", output);
            Assert.Contains("QueryDB - >", output);
            // The driver is lowercased in the CSV, and the failover column stays empty because the
            // DSN names none.
            Assert.Equal(new[] { "imadriver,db_server,db_name,db_driver,db_failover", "imasql.dll,127.0.0.1,IMA,SQL Server," },
                File.ReadAllLines(Directory.GetFiles(folder, "*_DSN.csv").Single()));
            Assert.Contains("Driver = IMASQL.dll", File.ReadAllText(Path.Combine(folder, "XADSInfoLog.txt")));
        }

        [Theory]
        [InlineData("imaoracle.dll")]
        [InlineData(null)]
        public void OtherOrAbsentDriverIsUnsupportedAndAMissingDsnGivesEmptyValues(string driver)
        {
            string output = Run(driver, null, out string folder);
            // With a null driver the message ends with an empty name.
            Assert.Contains("Unsupported IMA DS DRIVER " + driver, output);
            Assert.DoesNotContain("Getting Database Information", output);
            // The second line holds the driver, empty for null, then four empty fields because no
            // DSN file was written.
            Assert.Equal(driver + ",,,,", File.ReadAllLines(Directory.GetFiles(folder, "*_DSN.csv").Single())[1]);
        }
    }

    /// <summary>
    /// Writes keys into a Mono registry store (the folder MONO_REGISTRY_PATH names): one values.xml per key.
    /// </summary>
    static class MonoRegistry
    {
        public static void Write(string store, string key, params string[] namesAndValues)
        {
            // Keys go under LocalMachine in lowercase, one folder per path segment.
            string dir = Path.Combine(store, "LocalMachine", key.ToLowerInvariant().Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(dir);
            var values = new XElement("values");
            // Arguments are read as name and value pairs.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                if (namesAndValues[i + 1] != null)
                    values.Add(new XElement("value", new XAttribute("name", namesAndValues[i]), new XAttribute("type", "string"), namesAndValues[i + 1]));
            File.WriteAllText(Path.Combine(dir, "values.xml"), values.ToString());
        }
    }
}
