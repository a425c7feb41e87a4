/*
 * Writes a CsvTable as CSV text: first the header line, then one line per row with fields in
 * column-header order. Each field goes through CreateDataItem, which doubles embedded quotes and
 * wraps the field in quotes when it holds a comma or quote. Every line is written and then flushed
 * through WriteToStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Obrotro.Console.Common.Csv
{
    public class CsvWriter
    {
        private readonly StreamWriter _fileWriter;
        private readonly CsvTable _contentToWrite;

        private CsvWriter(StreamWriter fileWriter, CsvTable contentToWrite)
        {
            if (fileWriter == null) throw new ArgumentNullException("fileWriter");
            if (contentToWrite == null) throw new ArgumentNullException("contentToWrite");
            _contentToWrite = contentToWrite;
            _fileWriter = fileWriter;
        }

        /// <summary>
        /// Writes the provided content to CSV format using the provided StreamWriter object to write the CSV to a file.
        /// </summary>
        /// <param name="fileWriter">The object used to write the CSV to file.</param>
        /// <param name="contentToWrite">The content to write to the CSV.</param>
        public static void WriteToCsv(StreamWriter fileWriter, CsvTable contentToWrite)
        {
            var writer = new CsvWriter(fileWriter, contentToWrite);
            writer.WriteToCsv();
        }

        private void WriteToCsv()
        {
            WriteColumnHeaders();
            WriteCsvRows();
        }

        private void WriteCsvRows()
        {
            foreach (var row in _contentToWrite.Rows)
            {
                WriteCsvRow(row);
            }
        }

        private void WriteCsvRow(IDictionary<string, string> row)
        {
            var csvRow = new StringBuilder();
            var count = 1;
            // Fields follow ColumnHeaders, not the row's keys. A missing key becomes an empty
            // field, and extra keys are dropped: with headers A,B and row {B:"x", C:"y"} the line
            // is ",x".
            foreach (var header in _contentToWrite.ColumnHeaders)
            {
                string value;
                if (!row.TryGetValue(header, out value))
                {
                    value = string.Empty;
                }

                csvRow.Append(CreateDataItem(value));
                // A comma follows every field except the last. With three headers, count 1 and 2
                // get a comma and count 3 does not. Count() re-enumerates ColumnHeaders on each
                // pass.
                if (count < _contentToWrite.ColumnHeaders.Count())
                {
                    csvRow.Append(',');
                }

                count++;
            }

            WriteToStream(csvRow.ToString());
        }

        private void WriteColumnHeaders()
        {
            var headerRow = new StringBuilder();
            var count = 1;
            foreach (var header in _contentToWrite.ColumnHeaders)
            {
                headerRow.Append(CreateDataItem(header));
                if (count < _contentToWrite.ColumnHeaders.Count())
                {
                    headerRow.Append(',');
                }

                count++;
            }
            WriteToStream(headerRow.ToString());
        }

        /// <summary>
        /// Quote-doubling happens before the comma test, and quoteIndex comes from the unescaped
        /// value. For example, say "hi" becomes "say ""hi""", a,b becomes "a,b", and abc stays as
        /// it is.
        /// </summary>
        private static string CreateDataItem(string value)
        {
            var returnValue = new StringBuilder();
            var quoteIndex = value.IndexOf('"');
            if (quoteIndex != -1)
            {
                value = value.Replace("\"", "\"\"");
            }

            if (value.Contains(",") || quoteIndex != -1)
            {
                returnValue.Append("\"").Append(value).Append("\"");
            }
            else
            {
                returnValue.Append(value);
            }
            return returnValue.ToString();
        }

        private void WriteToStream(string csvRow)
        {
            try
            {
                _fileWriter.WriteLine(csvRow);
            }
            finally
            {
                // The flush runs even when WriteLine throws, and the exception still propagates.
                _fileWriter.Flush();
            }
        }

    }
}
