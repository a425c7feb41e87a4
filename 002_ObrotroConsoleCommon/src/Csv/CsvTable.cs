using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Console.Common.Csv
{
    /// <summary>
    /// Holds rows as header-to-value dictionaries; headers are set once, through the constructor or
    /// SetHeaders, and rows can only be added after that.
    /// </summary>
    public class CsvTable
    {
        /// <summary>
        /// Constructor for CSVTable
        /// </summary>
        protected CsvTable() { }

        /// <summary>
        /// Creates a CSVTable
        /// </summary>
        /// <param name="columnHeaders">The expected column headers for this CSV file</param>
        public CsvTable(params string[] columnHeaders) : this((IEnumerable<string>)columnHeaders) { }

        /// <summary>
        /// Creates a CSVTable
        /// </summary>
        /// <param name="columnHeaders">The expected column headers for this CSV file</param>
        public CsvTable(IEnumerable<string> columnHeaders)
        {
            if (null == columnHeaders)
                throw new ArgumentNullException("columnHeaders");

            // The headers are copied into a list, so later changes to the caller's sequence do not
            // affect the table.
            List<string> newColumnHeaders = columnHeaders.ToList();
            if (!newColumnHeaders.Any())
                throw new ArgumentException("The column headers must have content", "columnHeaders");

            ColumnHeaders = newColumnHeaders;
        } 

        private readonly IList<IDictionary<string, string>> _rows = new List<IDictionary<string, string>>();

        /// <summary>
        /// Gets the headers in the CSV Table, null if no column headers are defined
        /// </summary>
        public IEnumerable<string> ColumnHeaders { get; private set; }

        /// <summary>
        /// Gets the rows of the CSVTable
        /// </summary>
        public IEnumerable<IDictionary<string, string>> Rows
        {
            get
            {
                return _rows;
            }
        }

        /// <summary>
        /// Adds a row to the CSVTable
        /// </summary>
        /// <param name="row">The row to add</param>
        public void AddRow(IDictionary<string, string> row)
        {
            // A table made with the protected constructor has no headers until SetHeaders is
            // called, so adding rows before then is refused.
            if (null == ColumnHeaders)
                throw new InvalidOperationException("Cannot add rows without defining headers");

            if (IsDuplicate(row))
                throw new DuplicateRowException("This table already contains a unique row of this index");

            _rows.Add(row);
        }

        /// <summary>
        /// Adds a range of rows to the CSVTable
        /// </summary>
        /// <param name="rows">The rows to add</param>
        public void AddRowRange(IEnumerable<IDictionary<string, string>> rows)
        {
            if (null == ColumnHeaders)
                throw new InvalidOperationException("Cannot add rows without defining headers");
                
            // Rows are added one at a time, so a duplicate partway through throws after the
            // earlier rows have already been stored.
            foreach (var row in rows)
            {
                AddRow(row);
            }
        }

        /// <summary>
        /// Determines if a row is duplicated in the CSVTable 
        /// </summary>
        /// <param name="row">The row to compare for duplicates</param>
        /// <returns>true if the row is a duplicate; otherwise false</returns>
        protected virtual bool IsDuplicate(IDictionary<string, string> row)
        {
            return Rows.Contains(row);
        }

        /// <summary>
        /// Compares a set of column headers to the column headers defined in the CSVTable
        /// </summary>
        /// <param name="columnHeaders">The column headers to compare with the CSVTable</param>
        public virtual void ValidateColumnHeaders(IList<string> columnHeaders)
        {
            if (columnHeaders == null) throw new ArgumentNullException("columnHeaders");
            // Comparison uses ContentsAreEqual on the incoming headers and the table's headers; a
            // mismatch throws InvalidColumnHeadersException.
            if (!columnHeaders.ContentsAreEqual(ColumnHeaders.ToList()))
            {
                throw new InvalidColumnHeadersException();
            }
        }

        /// <summary>
        /// Sets new column headers to the CSVTable
        /// </summary>
        /// <param name="columnHeaders">The column headers to set</param>
        protected void SetHeaders(IEnumerable<string> columnHeaders)
        {
            // Headers are write-once, whether they came from the constructor or from an earlier
            // SetHeaders call.
            if (null != ColumnHeaders)
            {
                throw new InvalidOperationException("Cannot set headers multiple times");
            }

            ColumnHeaders = columnHeaders;
        }
    }
}
