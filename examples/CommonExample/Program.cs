using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.Console.Common;
using Obrotro.Console.Common.Csv;
using Obrotro.Console.Common.IconConverter;
using Unity;

namespace CommonExample
{
    /// <summary>
    /// Example caller of Obrotro.Console.Common:
    ///   csv IN.csv OUT.csv [Header,Header...]  reads a CSV file (checking its headers when given) and writes it back out;
    ///   icons FILE OUTDIR                      extracts the icons of an .exe, .ico or .icl file into .ico files.
    /// A failure is printed as an error report's text, built from a container holding CommonLog and ComponentInfo.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 3 && args[0] == "csv")
                    Csv(args[1], args[2], args.Length > 3 ? args[3].Split(',') : null);
                else if (args.Length == 3 && args[0] == "icons")
                    Icons(args[1], args[2]);
                else
                {
                    Console.WriteLine("usage: CommonExample csv IN.csv OUT.csv [Header,Header...] | icons FILE OUTDIR");
                    return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                var info = new ComponentInfo("1.0", "CommonExample", "CE");
                var container = new UnityContainer();
                container.RegisterInstance<ICommonLog>(new CommonLog(typeof(Program), "CommonExample", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)));
                container.RegisterInstance<IComponentInfo>(info);
                var report = new Obrotro.Console.Common.ErrorReport.ErrorReport(container, info.ErrorIdPrefix + "-" + e.GetType().Name);
                report.AddException(e);
                Console.WriteLine(report.GetReportText());
                return 1;
            }
        }

        /// <summary>Takes its headers from the file, for a CSV whose headers are not known before.</summary>
        class AnyCsvTable : CsvTable
        {
            public override void ValidateColumnHeaders(IList<string> columnHeaders)
            {
                SetHeaders(columnHeaders);
            }
        }

        static void Csv(string input, string output, string[] headers)
        {
            CsvTable table = headers == null ? new AnyCsvTable() : new CsvTable(headers);
            using (var reader = new StreamReader(input))
                CsvReader.ReadData(reader, table);
            using (var writer = new StreamWriter(output))
                CsvWriter.WriteToCsv(writer, table);
            Console.WriteLine("{0}: {1} rows, columns {2}", output, table.Rows.Count(), table.ColumnHeaders.ValuesAsString());
        }

        static void Icons(string file, string outDir)
        {
            Directory.CreateDirectory(outDir);
            var icons = ExtractIcon.FromFile(file);
            for (int i = 0; i < icons.Count; i++)
            {
                string name = Path.Combine(outDir, Path.GetFileNameWithoutExtension(file) + "_" + i + ".ico");
                File.WriteAllBytes(name, icons[i]);
                Console.WriteLine("{0}: {1}", name, string.Join("; ", FormatIco.GetIconFormatInfo(icons[i])));
            }
        }
    }
}
