using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Obrotro.Console.Common;
using Obrotro.Console.Common.Csv;

namespace Obrotro.Console.Common.Csv
{
    /// <summary>
    /// One-shot reader: each instance parses a single stream into a single table, and is created
    /// only through the static ReadData.
    /// </summary>
    public class CsvReader
    {
        private readonly StreamReader _streamReader;
        private CsvTable _csvTable;
        private volatile bool _hasReadData;//each of the individual read-monitor combo is ok, shouldn't be atomic
        private volatile bool _isReadingData; //each of the individual read-monitor combo is ok, shouldn't be atomic

        private CsvReader(StreamReader streamReader, CsvTable tableToPopulate)
        {
            if (streamReader == null) throw new ArgumentNullException("streamReader");
            if (tableToPopulate == null) throw new ArgumentNullException("tableToPopulate");
            _streamReader = streamReader;
            _csvTable = tableToPopulate;
        }

        /// <summary>
        /// Reads a stream into a CSVTable.  
        /// </summary>
        /// <param name="streamReader">The CSV data stream to read</param>
        /// <param name="tableToPopulate">An empty CSVTable.  If this CsvTable has predefined ColumnHeaders, 
        /// the stream being read will validate against these values and throw instances of InvalidColumnHeadersException if invalid</param>
        /// <exception cref="CsvException">Throws instances of CsvException and its derived exceptions if an error occurs reading the file</exception>
        public static void ReadData(StreamReader streamReader, CsvTable tableToPopulate)
        {
            var reader = new CsvReader(streamReader, tableToPopulate);
            reader.ReadData();
        }


        /// <summary>
        /// The first non-empty line is taken as the header row, and each later non-empty line
        /// becomes one row keyed by those headers.
        /// </summary>
        private void ReadData()
        {
            if (_hasReadData) throw new InvalidOperationException("The data has already been obtained");
            if (_isReadingData) throw new InvalidOperationException("The data is already being obtained");
            
            _isReadingData = true;

            var headers = ReadLine();

            // The constructor rejects a null table, so this check always validates against the
            // given table and the else branch is never used.
            if (_csvTable != null)
            {
                _csvTable.ValidateColumnHeaders(headers);
            }
            else
            {
                _csvTable = new CsvTable(headers);
            }

            // ReadLine can still return null at the end even though HasNext was true, because any
            // trailing lines may all be empty; the loop stops in that case.
            while (HasNext())
            {
                var line = ReadLine();
                if (line == null)
                    break;

                var csvRow = new Dictionary<string, string>();
                for (var i = 0; i < headers.Count; i++)
                {
                    // A short line leaves its missing columns out of the row dictionary, and any
                    // extra values past the header count are dropped. For example, with headers
                    // A,B,C the line "1,2" gives {A:1, B:2}.
                    if (line.Count == i)
                        break;
                    
                    // Duplicate header names would make Add throw ArgumentException here.
                    csvRow.Add(headers[i], line[i]);
                }

                _csvTable.AddRow(csvRow);
            }

            _hasReadData = true;
            _isReadingData = false;
        }

        /// <summary>
        /// Reads in a line of CSV data
        /// </summary>
        /// <returns>A list of values on the line of data in the CSV file, ignoring empty lines</returns>
        private IList<string> ReadLine()
        {
            string line = ReadNextFullLine();
            return null == line ? null : ParseCsvLine(line);
        }

        /// <summary>
        /// Reads the next line in the CSV file with data on it, skipping empty lines
        /// </summary>
        /// <returns>A CSV line with data in it</returns>
        private string ReadNextFullLine()
        {
            string line;
            do
            {
                // Checks EndOfStream before every read, so a stream with only blank lines left
                // gives null instead of an empty string.
                if (_streamReader.EndOfStream)
                    return null;
                
                line = _streamReader.ReadLine();
            } while (string.IsNullOrEmpty(line));

            return line;
        }

        private bool HasNext()
        {
            return (!_streamReader.EndOfStream);
        }

        /// <summary>
        /// Parses a line of CSV data
        /// </summary>
        /// <param name="line">The row of data to parse</param>
        /// <returns>An IList of tokens in the row of CSV data</returns>
        static IList<string> ParseCsvLine(string line)
        {
            // 'inQuotes' indicates that we are inside a set of quotes in the string.  This helps us handle
            // the case where a "," token is split across quoted strings
            bool inQuotes = false;
            
            // 'peekedQuote' indicates that we have seen a quote, and need to know if we're opening
            // or closing a quoted string, or if it is an additional quote inside an existing quoted string
            bool peekedQuote = false;
            IList<string> parsedTokens = new List<string>();
            StringBuilder currentToken = new StringBuilder();

            // Single-pass quote parser: a doubled quote inside quotes becomes one literal quote,
            // and a comma inside quotes stays part of the value. For example, a,"b,""c""" gives
            // [a, b,"c].
            foreach (char currentChar in line)
            {
                // A quote followed by any character other than another quote closes the quoted
                // section, and that character is then handled outside quotes.
                if (inQuotes && peekedQuote && currentChar != '"')
                {
                    // End quote, wasn't two quotes in a row
                    inQuotes = false;
                    peekedQuote = false;
                }

                switch (currentChar)
                {
                    case '"':
                        // If we're already in quotes this may be end, or quote as 
                        // part of a quoted string
                        if (inQuotes)
                        {
                            if (peekedQuote)
                            {
                                currentToken.Append(currentChar);
                                peekedQuote = false;
                            }
                            else
                            {
                                peekedQuote = true;
                            }
                        }
                        else
                        {
                            inQuotes = true;
                        }
                        break;
                    case ',':
                        // if it comes as part of a quoted string append to current token
                        if (inQuotes)
                        {
                            currentToken.Append(currentChar);
                        }
                        else
                        {
                            // Tokens are trimmed, so spaces around a value are lost even when they
                            // were inside quotes.
                            parsedTokens.Add(currentToken.ToString().Trim());
                            currentToken.Length = 0;                            
                        }
                        break;
                    default:
                        currentToken.Append(currentChar);
                        break;
                }
            }

            //Add last token - no trailing comma.
            parsedTokens.Add(currentToken.ToString().Trim());
            return parsedTokens;
        }
    }
}
