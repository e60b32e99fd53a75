using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// Reads a delimited text file into a DataTable of string columns. A field may be wrapped in
    /// double quotes, inside which delimiters and line breaks are kept and a doubled quote stands
    /// for one quote. The EscapeCharacter keeps the next character as it is, wherever it stands.
    /// With FirstRowHasHeader the first row names the columns; otherwise they are named Column1,
    /// Column2 and so on. A row longer than the ones before it adds columns; a shorter row leaves
    /// its missing fields null. Blank lines are skipped.
    /// </summary>
    public class TextFileParser : IDisposable
    {
        private const char QUOTE = '"';

        private StreamReader _Reader;
        private char _ColumnDelimiter = ',';
        private char _EscapeCharacter = '\0';
        private bool _FirstRowHasHeader;
        private int _MaxRows;

        /// <exception cref="ArgumentNullException">Thrown when dataFile is null or empty.</exception>
        public TextFileParser(string dataFile)
        {
            if (string.IsNullOrEmpty(dataFile))
            {
                throw new ArgumentNullException(nameof(dataFile));
            }
            // The file is opened for reading only and shared, but a file another program holds
            // open for writing still fails here with "being used by another process".
            _Reader = new StreamReader(new FileStream(dataFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default, true);
        }

        public char ColumnDelimiter { get => _ColumnDelimiter; set => _ColumnDelimiter = value; }

        /// <summary>
        /// '\0' (the default) means no escape character.
        /// </summary>
        public char EscapeCharacter { get => _EscapeCharacter; set => _EscapeCharacter = value; }

        public bool FirstRowHasHeader { get => _FirstRowHasHeader; set => _FirstRowHasHeader = value; }

        /// <summary>
        /// The most data rows to read, not counting the header; 0 or less reads them all.
        /// </summary>
        public int MaxRows { get => _MaxRows; set => _MaxRows = value; }

        /// <summary>
        /// Reads the file from its current position to the end, or to MaxRows data rows.
        /// </summary>
        public DataTable GetDataTable()
        {
            if (_Reader == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            DataTable table = new DataTable();
            bool headerPending = _FirstRowHasHeader;
            List<string> fields;
            while ((fields = ReadRecord()) != null)
            {
                if (headerPending)
                {
                    headerPending = false;
                    foreach (string field in fields)
                    {
                        // Blank or repeated header names get the table's default Column<n> name.
                        string name = field.Trim();
                        if (name.Length == 0 || table.Columns.Contains(name))
                        {
                            table.Columns.Add();
                        }
                        else
                        {
                            table.Columns.Add(name, typeof(string));
                        }
                    }
                    continue;
                }

                if ((_MaxRows > 0) && (table.Rows.Count >= _MaxRows))
                {
                    break;
                }

                while (table.Columns.Count < fields.Count)
                {
                    table.Columns.Add();
                }
                DataRow row = table.NewRow();
                for (int i = 0; i < fields.Count; i++)
                {
                    row[i] = fields[i];
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Returns the fields of the next non-blank record, or null at the end of the file.
        /// </summary>
        private List<string> ReadRecord()
        {
            string line;
            do
            {
                line = _Reader.ReadLine();
                if (line == null)
                {
                    return null;
                }
            } while (line.Length == 0);

            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;
            int i = 0;
            while (true)
            {
                if (i >= line.Length)
                {
                    if (inQuotes)
                    {
                        // A quoted field goes on over the line break.
                        string next = _Reader.ReadLine();
                        if (next != null)
                        {
                            field.Append(Environment.NewLine);
                            line = next;
                            i = 0;
                            continue;
                        }
                    }
                    fields.Add(field.ToString());
                    return fields;
                }

                char c = line[i];
                if ((_EscapeCharacter != '\0') && (c == _EscapeCharacter) && (i + 1 < line.Length))
                {
                    field.Append(line[i + 1]);
                    i += 2;
                    continue;
                }

                if (inQuotes)
                {
                    if (c == QUOTE)
                    {
                        if ((i + 1 < line.Length) && (line[i + 1] == QUOTE))
                        {
                            field.Append(QUOTE);
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == _ColumnDelimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if ((c == QUOTE) && (field.Length == 0))
                {
                    inQuotes = true;
                }
                else
                {
                    field.Append(c);
                }
                i++;
            }
        }

        public void Dispose()
        {
            if (_Reader != null)
            {
                _Reader.Dispose();
                _Reader = null;
            }
        }
    }
}
