using System.Collections;
using System.Collections.Generic;

namespace C1.Excel
{
    /// <summary>
    /// Represents a collection of <see cref="XLExternalBook"/> instances for book.
    /// </summary>
    public class XLExternalBookCollection: IEnumerable
    {
        C1XLBook _book;
        readonly List<XLExternalBook> _items;

        internal XLExternalBookCollection(C1XLBook book)
        {
            _book = book;
            _items = new List<XLExternalBook>();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Gets a parent book.
        /// </summary>
        public C1XLBook Book
        {
            get { return _book; }
        }

        /// <summary>
        /// Gets the number of ExternalBooks in the collection.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Adds external book to collection.
        /// </summary>
        public XLExternalBook Add(XLExternalBook exBook)
        {
            return Insert(Count, exBook);
        }

        /// <summary>
        /// Adds external book by file to collection.
        /// </summary>
        public XLExternalBook Add(string fileName)
        {
            return Add(new XLExternalBook(fileName));
        }

        /// <summary>
        /// Inserts external book to collection by index.
        /// </summary>
        public XLExternalBook Insert(int index, XLExternalBook exBook)
        {
            // Duplicates are matched by file name without regard to case; when one exists, the
            // stored book is returned and the argument is not inserted.
            int i = IndexOf(exBook.FileName);
            if (i != -1)
                return _items[i];
            _items.Insert(index, exBook);
            return exBook;
        }

        /// <summary>
        /// Inserts external book by file to collection
        /// </summary>
        public XLExternalBook Insert(int index, string fileName)
        {
            return Insert(index, new XLExternalBook(fileName));
        }

        /// <summary>
        /// Determines whether the external book is in the collection.
        /// </summary>
        public bool Contains(XLExternalBook exBook)
        {
            return _items.Contains(exBook);
        }

        /// <summary>
        /// Determines whether the external file is in the collection.
        /// </summary>
        public bool Contains(string fileName)
        {
            return IndexOf(fileName) > -1;
        }

        /// <summary>
        /// Gets location of external book in collection.
        /// </summary>
        public int IndexOf(XLExternalBook sheet)
        {
            return _items.IndexOf(sheet);
        }

        /// <summary>
        /// Gets location of external book in collection by file.
        /// </summary>
        public int IndexOf(string fileName)
        {
            foreach (var item in _items)
            {
                // Returns the first match, so Insert's file-name check keeps at most one entry per
                // name even if names differ only in case.
                if (string.Compare(item.FileName, fileName, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    return _items.IndexOf(item);
            }
            return -1;
        }

        /// <summary>
        /// Removes external book from collection.
        /// </summary>
        public void Remove(XLExternalBook exBook)
        {
            InsertRemoveCheck(exBook);
            _items.Remove(exBook);
        }

        /// <summary>
        /// Removes external book by file from collection.
        /// </summary>
        public void Remove(string fileName)
        {
            int ind = IndexOf(fileName);
            // A missing name throws IndexOutOfRangeException rather than returning quietly.
            if (ind < 0)
                throw new System.IndexOutOfRangeException();
            RemoveAt(ind);
        }

        /// <summary>
        /// Removes external book, at the specified index, from the collection.
        /// </summary>
        public void RemoveAt(int index)
        {
            InsertRemoveCheck(_items[index]);
            _items.RemoveAt(index);
        }

        /// <summary>
        /// Removes all external books from collection
        /// </summary>
        public void Clear()
        {
            foreach (XLExternalBook exBook in _items)
            {
                InsertRemoveCheck(exBook);
            }
            _items.Clear();
        }

        /// <summary>
        /// Provides indexed access to the external books in the collection.
        /// </summary>
        public XLExternalBook this[int index]
        {
            get { return _items[index]; }
        }
        
        /// <summary>
        /// Gets an XLExternalBook by file from collection.
        /// </summary>
        public XLExternalBook this[string fileName]
        {
            get
            {
                int ind = IndexOf(fileName);
                if (ind < 0)
                    throw new System.IndexOutOfRangeException();
                return _items[ind];
            }
        }

        void InsertRemoveCheck(XLExternalBook exBook)
        {
        }

        /// <summary>
        /// Deep copy: each book, and through Duplicate each sheet and its data list, is new, so
        /// edits to the clone do not reach this collection.
        /// </summary>
        internal XLExternalBookCollection Clone(C1XLBook book)
        {
            var tempColl = new XLExternalBookCollection(book);
            for (int i = 0; i < Count; i++)
            {
                var item = this[i].Duplicate();
                tempColl._items.Add(item);
            }
            return tempColl;
        }
    }

    /// <summary>
    /// Represents external book link for formulas.
    /// </summary>
    public class XLExternalBook
    {
        string _fileName;
        List<XLExternalSheet> _sheetNames;

        /// <summary>
        /// Create external book link for formulas.
        /// </summary>
        /// <param name="fileName">Path to excel file.</param>
        public XLExternalBook(string fileName)
        {
            Sheets = new List<XLExternalSheet>();
            FileName = fileName;
        }

        /// <summary>
        /// Returns path of external book (can be file or http).
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; }
        }

        /// <summary>
        /// Collection of external sheets.
        /// </summary>
        public List<XLExternalSheet> Sheets
        {
            get { return _sheetNames; }
            private set { _sheetNames = value; }
        }

        /// <summary>
        /// Method to read sheets from existing external file.
        /// </summary>
        /// <param name="path">Internal path used to serialization(calculated internaly, can be set as NULL).</param>
        /// <returns>Count of sheets loaded from external file.</returns>
        public int ReadSheets(string path = null)
        {
            // With a path given, FileName is taken as relative to that path's folder; with null or
            // blank, FileName is used as it stands.
            string s = string.IsNullOrWhiteSpace(path) ? FileName : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), FileName);
            // A missing file loads nothing and leaves Sheets unchanged; the return is then the
            // existing count.
            if (System.IO.File.Exists(s))
            {
                using (var book = new C1XLBook())
                {
                    book.Load(s, false);
                    foreach (XLSheet sheet in book.Sheets)
                    {
                        // Sheets are appended, not replaced, so calling this twice lists each
                        // sheet twice.
                        Sheets.Add(new XLExternalSheet(sheet.Name));
                    }
                }
            }
            return Sheets.Count;
        }

        /// <summary>
        /// Writes one ExternBook record naming the file and its sheets, then for each sheet with
        /// cached values an Xct header followed by one Crn record per value.
        /// </summary>
        internal void Serialize(BiffWriter stream)
        {
            byte ifmt = 0;
            // Every backslash becomes the 0x03 separator before any prefix test, so all the tests
            // below match against 0x03, not '\'.
            string fName = FileName.Replace(@"\", "\x03").Trim();
            // The length counts one byte beyond the name; each branch below adjusts it to match
            // what it strips or adds.
            int len = fName.Length + 1;
            string exeFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location).Replace(@"\", "\x03");

            // The checks run in order and only the first match applies; a path under the
            // executable folder is tested before the UNC and drive forms.
            if (fName.StartsWith(@"http://") || fName.StartsWith(@"https://"))
            {
                len++;
                ifmt = 5;
            }
            else if (fName.StartsWith(exeFolder))
            {
                // A path under the executable folder is stored relative to that folder; the
                // separator after the folder name stays at the start of the result.
                fName = fName.Substring(exeFolder.Length);
                len = fName.Length + 1;
                ifmt = 6;
            }
            else if (fName.Contains("\u0003Custom Office Templates\u0003"))
            {
                var ind = fName.IndexOf("\u0003Custom Office Templates\u0003");
                // 24 is the length of the marker searched for above, so only the part after it is
                // kept.
                fName = fName.Substring(ind + 24);
                len = fName.Length + 2;
                ifmt = 8;
            }
            else if (len > 3 && fName[0] == '\x03' && fName[1] == '\x03') // two '\' means UNC
            {
                fName = "@" + fName.Substring(2); // @ means UNC
                ifmt = 1;
            }
            else if (fName.IndexOf(":\x03") == 1 && char.IsLetter(fName, 0)) // abs windows path
            {
                // Drops the colon and separator after the drive letter: "C\x03:\x03dir" style
                // input "C:\x03dir" becomes "Cdir" with 0x03 kept between folders; len drops by
                // one since one more byte follows.
                fName = fName[0] + fName.Substring(3);
                len -= 1;
                ifmt = 1;
            }
            else if (len > 2 && fName[0] == '\x03') // one '\' mean curr drive abs path
            {
                fName = fName.Substring(1);
                ifmt = 2;
            }
            else if (fName.StartsWith("..\x03"))
            {
                // Strips one leading "..\x03"; any further parent steps stay in the name.
                fName = fName.Substring(3);
                len -= 2;
                ifmt = 4;
            }
            
            stream.BeginRecord(RecordKind.ExternBook);
            stream.WriteInt16((short)Sheets.Count);

            // UTF-8 byte count exceeds the character count only when a non-ASCII character is
            // present, which selects two-byte characters.
            bool useUnicode = System.Text.Encoding.UTF8.GetBytes(fName).Length > fName.Length;
            // The length is written before the encoding flag and cast to 16 bits, so names over
            // 65535 characters wrap.
            stream.WriteUInt16((ushort)len);
            stream.WriteByte((byte)(useUnicode ? 1 : 0));

            stream.WriteByte(1);

            if (useUnicode)
                stream.WriteByte(0);

            if (ifmt != 0)
            {
                stream.WriteByte(ifmt);

                if (useUnicode)
                    stream.WriteByte(0);
                // Only the URL form writes its own length after the format byte.
                if (ifmt == 5)
                {
                    if (useUnicode)
                        stream.WriteUInt16((ushort)fName.Length);
                    else
                        stream.WriteByte((byte)fName.Length);
                }
            }

            stream.WriteRawString(fName, useUnicode);
            
            for (int i = 0; i < Sheets.Count; i++)
            {
                stream.WriteString(Sheets[i].SheetName);
            }
            stream.EndRecord();

            for (int i = 0; i < Sheets.Count; i++)
            {
                XLExternalSheet sheet = Sheets[i];
                if (sheet.Items.Count != 0)
                {
                    stream.BeginRecord(RecordKind.Xct);
                    stream.WriteInt16((short)sheet.Items.Count);
                    // The sheet index written is the position in Sheets, so Sheets order must
                    // match the names written in the ExternBook record above.
                    stream.WriteInt16((short)i);
                    stream.EndRecord();
                    for (int j = 0; j < sheet.Items.Count; j++)
                    {
                        XLExternalData item = sheet.Items[j];
                        stream.BeginRecord(RecordKind.Crn);
                        // Columns are cut to one byte and the row to 16 bits; larger indexes wrap
                        // silently.
                        stream.WriteByte((byte)item.ColumnFirst);
                        stream.WriteByte((byte)item.ColumnLast);
                        stream.WriteUInt16((ushort)item.Row); // writing only 16 bit of value

                        object val = item.Value;
                        // Any numeric type outside these four, and null, writes only the column
                        // and row with no type byte.
                        if (val is double || val is float || val is long || val is int)
                        {
                            stream.WriteByte(1);
                            stream.WriteDouble(System.Convert.ToDouble(val));
                        }
                        else if (val is string)
                        {
                            stream.WriteByte(2);
                            stream.WriteString((string)val);
                        }
                        else if (val is bool)
                        {
                            bool b = (bool)val;
                            stream.WriteByte(4);
                            // Booleans and errors are padded to the same eight bytes after the
                            // type byte as a double.
                            stream.WriteByte((byte)(b ? 1 : 0));
                            stream.WriteUInt32(0);
                            stream.WriteUInt16(0);
                            stream.WriteByte(0);
                        }
                        else if (val is System.Exception)
                        {
                            stream.WriteByte(16);
                            stream.WriteByte(XLCell.o((System.Exception)val));
                            stream.WriteUInt32(0);
                            stream.WriteUInt16(0);
                            stream.WriteByte(0);
                        }
                        stream.EndRecord();
                    }
                }
            }
        }

        internal XLExternalBook Duplicate()
        {
            // The file name is shared; only the sheet list and its data are rebuilt.
            var tmp = (XLExternalBook)MemberwiseClone();
            tmp.Sheets = new List<XLExternalSheet>();
            for (int i = 0; i < Sheets.Count; i++)
            {
                tmp.Sheets.Add(Sheets[i].Clone());
            }
            return tmp;
        }
    }


    /// <summary>
    /// Represents a external sheet refering to external book.
    /// </summary>
    public class XLExternalSheet
    {
        string _name;
        List<XLExternalData> _items;

        /// <summary>
        /// Create external sheet refering to external book.
        /// </summary>
        /// <param name="sheetName">Name of sheet.</param>
        public XLExternalSheet(string sheetName)
        {
            Items = new List<XLExternalData>();
            SheetName = sheetName;
        }

        /// <summary>
        /// Returns name of sheet.
        /// </summary>
        public string SheetName
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// Collection of external data.
        /// </summary>
        public List<XLExternalData> Items
        {
            get { return _items; }
            private set { _items = value; }
        }
        
        internal XLExternalSheet Clone()
        {
            var tmp = (XLExternalSheet)MemberwiseClone();
            tmp.Items = new List<XLExternalData>();
            for (int i = 0; i < Items.Count; i++)
            {
                tmp.Items.Add(Items[i].Clone());
            }
            return tmp;
        }
    }


    /// <summary>
    /// Represents data from external sheet refering to external book.
    /// </summary>
    public struct XLExternalData
    {
        int _colFirst;
        int _colLast;
        int _row;
        object _val;

        /// <summary>
        /// Create external data from external sheet refering to external book.
        /// </summary>
        /// <param name="colFirst">Zero-based index of first column.</param>
        /// <param name="colLast">Zero-based index of last column.</param>
        /// <param name="row">Zero-based index of row.</param>
        /// <param name="value">Value to store.</param>
        public XLExternalData(int colFirst, int colLast, int row, object value)
        {
            // A struct constructor must assign every field before the property setters may be
            // called.
            _colFirst = 0;
            _colLast = 0;
            _row = 0;
            _val = null;
            ColumnFirst = colFirst;
            ColumnLast = colLast;
            Row = row;
            Value = value;
        }

        /// <summary>
        /// Zero-based column number of first column.
        /// </summary>
        public int ColumnFirst
        {
            get { return _colFirst; }
            private set { _colFirst = value; }
        }

        /// <summary>
        /// Zero-based column number of last column.
        /// </summary>
        public int ColumnLast
        {
            get { return _colLast; }
            private set { _colLast = value; }
        }

        /// <summary>
        /// Zero-based row number.
        /// </summary>
        public int Row
        {
            get { return _row; }
            private set { _row = value; }
        }

        /// <summary>
        /// Value to store.
        /// </summary>
        public object Value
        {
            get { return _val; }
            private set { _val = value; }
        }

        internal XLExternalData Clone()
        {
           // The struct is already copied on return, so this yields an independent copy; Value is
           // shared by reference.
           return (XLExternalData)MemberwiseClone();
        }
    }
}
