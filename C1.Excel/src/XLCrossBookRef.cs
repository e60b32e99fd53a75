/*
 * Maps spreadsheet references between index form and text. ExternalReference entries pair a book
 * index with a first and last sheet and live in the book's pa list. Callers get an entry's
 * position from GetOrAddIndex, which reuses a matching entry or appends a new one. DefinedName is
 * built either from a BIFF reader or from formula text, and Write emits the same leading fields
 * the reader consumes. CellReference turns A1 or R1C1 address text into zero-based row and column
 * numbers with absolute or relative flags, and formats them back. AreaReference splits a
 * colon-separated address into CellReferences and tests cells against the resulting rectangle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using C1.Excel;

/// <summary>
/// All three indexes are held as 16-bit values; the constructor casts from int, so callers must
/// keep them within the short range.
/// </summary>
internal readonly struct ExternalReference
{
    public readonly short BookIndex;
    public readonly short FirstSheet;
    public readonly short LastSheet;
    public readonly XLExternalBook ExternalBook; // external book: if null, then current book
    private ExternalReference(int bookIndex, int firstSheet, int lastSheet, XLExternalBook exBook = null)
    {
        this.BookIndex = (short)bookIndex;
        this.FirstSheet = (short)firstSheet;
        this.LastSheet = (short)lastSheet;
        this.ExternalBook = exBook;
    }
    /// <summary>
    /// A single-sheet entry is simply one whose first and last sheet are equal.
    /// </summary>
    public static short GetSheetIndex(C1XLBook book, int symShIndex, XLExternalBook exBook = null)
    {
        return GetOrAddIndex(book, symShIndex, symShIndex, exBook);
    }
    /// <summary>
    /// Searches pa linearly and returns the position of the first entry with the same book and
    /// sheet pair. ExternalBook is compared by reference, so an equal-looking but separate
    /// XLExternalBook does not match. If nothing matches, a new entry is appended and its position
    /// returned; with two non-matching entries, the result is 2.
    /// </summary>
    public static short GetOrAddIndex(C1XLBook book, int symShIndex, int symShIndexOther, XLExternalBook exBook = null)
    {
        for (int i = 0; i < book.pa.Count; i++)
        {
            var ixti = book.pa[i];
            if (ixti.ExternalBook == exBook && ixti.FirstSheet == symShIndex && ixti.LastSheet == symShIndexOther)
            {
                return (short)i;
            }
        }
        // The position is taken before Add, so it is the index the new entry receives.
        short result = (short)book.pa.Count;
        // An external book is given its position in ExternalBooks; with three external books, the
        // first has index 0. The current book (null) is given ExternalBooks.Count, one past the
        // last external book, so 3 in that case. An external book not in the collection gets -1.
        int srBook = exBook != null ? book.ExternalBooks.IndexOf(exBook) : book.ExternalBooks.Count;
        var item = new ExternalReference(srBook, symShIndex, symShIndexOther, exBook);
        book.pa.Add(item);
        return result;
    }
    /// <summary>
    /// Inserts before the first entry whose BookIndex is greater than bookIndex, so it lands after
    /// existing entries with the same index. For BookIndex values [0,0,2], inserting 1 goes to
    /// position 2. Later entries shift, so positions obtained earlier from GetOrAddIndex for them
    /// no longer point to them.
    /// </summary>
    public static void InsertEntry(C1XLBook book, int bookIndex, int firstSheet, int lastSheet, XLExternalBook exBook = null)
    {
        int res = book.pa.Count;
        for (int i = 0; i < book.pa.Count; i++)
        {
            if (book.pa[i].BookIndex > bookIndex)
            {
                res = i;
                break;
            }
        }
        book.pa.Insert(res, new ExternalReference(bookIndex, firstSheet, lastSheet, exBook));
    }
    /// <summary>
    /// For a null book or an out-of-range index, a detached entry is returned: book 0, both sheets
    /// set to ind, no external book. It is not added to pa.
    /// </summary>
    public static ExternalReference GetEntry(C1XLBook book, int ind)
    {
        if (book == null || ind < 0 || ind >= book.pa.Count)
            return new ExternalReference(0, (short)ind, (short)ind, null);
        return book.pa[ind];
    }
}

internal class DefinedName
{
    short _index;
    string _name;
    bool _isBuiltIn;
    C1XLBook _book;
    Stack<fd> _items = new Stack<fd>();
    /// <summary>
    /// Reads fields in record order: a 16-bit index, a skipped 32-bit field, then the name. If
    /// bytes remain, a 16-bit length is read, followed by that many formula bytes. Otherwise _items
    /// keeps the empty stack from its initializer.
    /// </summary>
    public DefinedName(C1XLBook book, BiffReader br, bool isBuiltIn)
    {
        _index = br.ReadInt16();
        br.ReadInt32();
        _name = br.ReadByteLengthString(true);
        if (br.Remaining > 0)
        {
            int cce = br.ReadUInt16();
            _items = az.k(br.ReadBytes(cce), book);
        }
        _isBuiltIn = isBuiltIn;
        _book = book;
    }

    /// <summary>
    /// Index is left at 0, and names built this way are always marked built-in.
    /// </summary>
    public DefinedName(C1XLBook book, string xname, string data)
    {
        _items = az.s(book, data, ba.g);
        _isBuiltIn = true;
        _name = xname;
        _book = book;
    }

    public short Index
    {
        get { return _index; }
        set { _index = value; }
    }
    public string Name
    {
        get { return _name; }
        private set { _name = value; }
    }
    public bool IsBuiltIn
    {
        get { return _isBuiltIn; }
        private set { _isBuiltIn = value; }
    }
    public C1XLBook Book
    {
        get { return _book; }
        private set { _book = value; }
    }
    /// <summary>
    /// Returns an empty string when there are no items.
    /// </summary>
    public string Formula
    {
        get
        {
            if (_items != null && _items.Count > 0)
                return az.v(_items);
            return string.Empty;
        }
    }

    /// <summary>
    /// Writes the index and a zero 32-bit value in the same positions the reading constructor reads
    /// and skips them.
    /// </summary>
    public void Write(BiffWriter stm)
    {
        stm.BeginRecord(RecordKind.ExternName);
        stm.WriteInt16(_index);
        stm.WriteInt32(0);
        stm.WriteUnicodeString(_name);
        byte[] data = az.o(_items);
        stm.WriteBytes(data);
        stm.EndRecord();
    }
}

/// <summary>
/// Row and column are zero-based, and -1 means that part is absent. For example, "A" gives column 0
/// and row -1, and ToString prints just "A".
/// </summary>
internal class CellReference
{
    int _rows;
    int _cols;
    XLReferenceType _rowInd;
    XLReferenceType _colInd;
    XLReferenceMode _mode;
    /// <summary>
    /// _mode keeps the caller's mode, not the detected one, so output can use a different notation
    /// than the input. For example, "R2C3" passed with mode A1 is detected as R1C1 and parsed to
    /// row 1, column 2, yet ToString gives "C2".
    /// </summary>
    public CellReference(string addr, XLReferenceMode mode)
    {
        _rowInd = _colInd = XLReferenceType.Relative;
        _rows = _cols = -1;
        _mode = mode;
        mode = DetectMode(addr, mode);

        if (mode == XLReferenceMode.A1)
        {
            // ParseA1 splits "$B$3" into "$B" and "$3", so the column is absolute 1 and the row is
            // absolute 2.
            var pair = ParseA1(addr);
            string colName = pair[0];
            if (colName.Length > 1 && colName[0] == '$')
            {
                _colInd = XLReferenceType.Absolute;
                colName = colName.Substring(1);
            }
            if (colName.Length > 0)
                _cols = ColumnNumber(colName);

            string rowIndex = pair.Length > 1 ? pair[1].Trim() : string.Empty;
            if (rowIndex.Length > 1 && rowIndex[0] == '$')
            {
                _rowInd = XLReferenceType.Absolute;
                rowIndex = rowIndex.Substring(1);
            }
            // The row text must be digits; Convert.ToInt32 throws a FormatException otherwise.
            if (rowIndex.Length > 0)
                _rows = Convert.ToInt32(rowIndex) - 1;
        }
        else
        {
            // In R1C1 text, a '$' before R marks the row absolute, and a '$' ending the row
            // segment (just before C) marks the column absolute. For "$R2$C3", the split gives
            // "$", "2$" and "3", so both parts are absolute, with row 1 and column 2. This is the
            // form ToString writes.
            var pair = addr.Split(new[] { 'R', 'C' });
            string rowIndex = pair[0].Trim();
            if (rowIndex.Length > 0 && rowIndex[0] == '$')
                _rowInd = XLReferenceType.Absolute;
            rowIndex = pair.Length > 1 ? pair[1].Trim() : string.Empty;
            if (rowIndex.Length > 1 && rowIndex.EndsWith("$"))
            {
                _colInd = XLReferenceType.Absolute;
                rowIndex = rowIndex.TrimEnd('$', ' ');
            }
            if (rowIndex.Length > 0)
                _rows = Convert.ToInt32(rowIndex) - 1;
            rowIndex = pair.Length > 2 ? pair[2].Trim() : string.Empty;
            if (rowIndex.Length > 0)
                _cols = Convert.ToInt32(rowIndex.Trim()) - 1;
        }
    }
    /// <summary>
    /// _mode is left at the enum's default value.
    /// </summary>
    public CellReference(int row, int col)
    {
        _rowInd = _colInd = XLReferenceType.Relative;
        _rows = row;
        _cols = col;
    }
    public CellReference(int row, int col, XLReferenceType rowInd, XLReferenceType colInd)
    {
        _rows = row;
        _cols = col;
        _rowInd = rowInd;
        _colInd = colInd;
    }
    public XLReferenceMode Mode
    {
        get { return _mode; }
        set { _mode = value; }
    }
    public int Row
    {
        get { return _rows; }
        set { _rows = value; }
    }
    public int Column
    {
        get { return _cols; }
        set { _cols = value; }
    }
    public XLReferenceType RowType
    {
        get { return _rowInd; }
        set { _rowInd = value; }
    }
    public XLReferenceType ColumnType
    {
        get { return _colInd; }
        set { _colInd = value; }
    }

    /// <summary>
    /// Converts R1C1 text to A1 text. The row part lies between R and the first C after it; the
    /// column part follows that C. Bracketed parts are offsets added to the zero-based _lastRow and
    /// _lastCol; plain parts are one-based absolutes and get a '$'. With base row 4 and column 2,
    /// "R[1]C[-1]" gives "B6", while "R2C3" gives "$C$2".
    /// </summary>
    public static string OffsetAddress(string addr, int _lastRow, int _lastCol)
    {
        int ind = addr.IndexOf('C', 1);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        if (ParseRC(addr.Substring(ind + 1), out var c))
            c += _lastCol;
        else
        {
            c -= 1;
            sb.Append('$');
        }
        sb.Append(ColumnLetters(c));

        if (ParseRC(addr.Substring(1, ind - 1), out var r))
            r = r + _lastRow;
        else
        {
            r -= 1;
            sb.Append('$');
        }
        sb.Append(r + 1);

        return sb.ToString();
    }

    /// <summary>
    /// Relative parts are written as a bracketed offset from the given row or column, and a zero
    /// offset becomes "[]"; absolute parts are written one-based. With row 4 relative, column 1
    /// absolute and base row 2, the result is "R[2]C2".
    /// </summary>
    public string ToR1C1(int row, int column)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append('R');
        if (_rowInd == XLReferenceType.Relative)
        {
            sb.Append('[');
            int dir = _rows - row;
            if (dir != 0)
                sb.Append(dir);
            sb.Append(']');
        }
        else
        {
            sb.Append(_rows + 1);
        } 
        sb.Append('C');
        if (_colInd == XLReferenceType.Relative)
        {
            sb.Append('[');
            int dir = _cols - column;
            if (dir != 0)
                sb.Append(dir);
            sb.Append(']');
        }
        else
            sb.Append(_cols + 1);

        return sb.ToString();
    }

    /// <summary>
    /// The '$' goes before each absolute part, and negative parts are skipped; row 2 and column 1,
    /// both absolute, give "$B$3" in A1.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        if (_mode == XLReferenceMode.A1)
        {
            if (_cols >= 0)
            {
                if (_colInd == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append(ColumnLetters(_cols));
            }
            if (_rows >= 0)
            {
                if (_rowInd == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append(_rows + 1);
            }
        }
        else
        {
            if (_rows >= 0)
            {
                if (_rowInd == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append('R').Append(_rows + 1);
            }
            if (_cols >= 0)
            {
                if (_colInd == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append('C').Append(_cols + 1);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Text with two integers left after removing '$', 'R' and 'C' is treated as R1C1. A1 is
    /// returned only when every character is '$', a letter or a digit, no letter follows a digit,
    /// and the letters are all one case. "$B$3" and "AB" give A1; "Ab3", "B3C" and "$A" fall back
    /// to the caller's mode. An empty string gives A1.
    /// </summary>
    internal static XLReferenceMode DetectMode(string cstr, XLReferenceMode mode)
    {
        var strs = cstr.Split(new[] { '$', 'R', 'C' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (strs.Length == 2 && int.TryParse(strs[0], out var _) && int.TryParse(strs[1], out var _))
            return XLReferenceMode.R1C1;

        int len = 0;
        int ii = 0;
        int upp = 0;
        bool onlyLetters = true;
        for (int i = 0; i < cstr.Length; i++)
        {
            if (cstr[i] == '$')
                len++;
            else if (onlyLetters && char.IsLetter(cstr, i))
            {
                if (char.IsLower(cstr, i))
                    ii++;
                if (char.IsUpper(cstr, i))
                    upp++;
                len++;
            }
            else
            {
                onlyLetters = false;
                if (char.IsDigit(cstr, i))
                    len++;
            }
        }
        if (len == cstr.Length)
        {
            if (!onlyLetters || upp == len || ii == len)
            {
                if (upp == 0 || ii == 0)
                    return XLReferenceMode.A1;
            }
        }
        return mode;
    }

    /// <summary>
    /// Splits at the first digit, or at a '$' that is not the first character or is directly
    /// followed by a digit. "$3" splits into "" and "$3", which gives a row-only reference.
    /// </summary>
    static string[] ParseA1(string formula)
    {
        string[] res = new string[2];
        char[] chars = formula.ToCharArray();
        int i = 0;
        bool first = true;
        for (; i < chars.Length; i++)
        {
            if (char.IsDigit(chars[i]) || chars[i] == '$' && (!first || (i + 1 < chars.Length && char.IsDigit(chars[i + 1]))))
                break;
            first = false;
        }

        res[0] = formula.Substring(0, i);
        res[1] = formula.Substring(i);
        return res;
    }
    /// <summary>
    /// "[-3]" gives -3 and true; "5" gives 5 and false.
    /// </summary>
    static bool ParseRC(string word, out int rowCol) // returns true if relative mode is set
    {
        bool relative = false;
        if (word[0] == '[')
        {
            relative = true;
            word = word.Substring(1, word.Length - 2);
        }
        rowCol = Convert.ToInt32(word);
        return relative;
    }
    /// <summary>
    /// Converts in bijective base 26: 0 gives "A", 25 gives "Z", and 26 gives "AA". The decrement
    /// after each division removes the missing zero digit; for 27, the remainder 1 gives 'B', then
    /// 1 minus 1 gives 'A', so the result is "AB".
    /// </summary>
    internal static string ColumnLetters(int num)
    {
        int div = num;
        StringBuilder retval = new StringBuilder();

        while (true)
        {
            char c = (char)((div % 26) + 65);
            retval.Insert(0, new string(c, 1));
            div = div / 26;
            if (div == 0)
                break;
            div--;
        }
        return retval.ToString();
    }

    /// <summary>
    /// The argument holds column letters, and the result is zero-based; an empty string yields -1,
    /// the same marker used for an absent part.
    /// </summary>
    internal static int ColumnNumber(string row)
    {
        int result = 0;
        int pr = 1;
        int len = row.Length;
        for (int j = len - 1; j > -1; j--)
        {
            int i = (int)char.ToUpperInvariant(row[j]);
            // Letters are read as upper case; "AB" gives 1*26 + 2 - 1 = 27, the inverse of
            // ColumnLetters.
            result += (i - 64) * pr;
            pr *= 26;
        }
        return result - 1;
    }
}

// collection of cell references for name references
internal class AreaReference
{
    /// <summary>
    /// One element stands for a single cell, and two for a range's start and end corners.
    /// TryGetOffset reads only the first two.
    /// </summary>
    CellReference[] _items;

    /// <summary>
    /// Each colon-separated part is parsed on its own, with mode detection done per part.
    /// </summary>
    public AreaReference(string source, XLReferenceMode cstrMode)
    {
        var colls = GetForPolymorph(source);
        int count = colls.Length;
 
        _items = new CellReference[count];
        for (int i = 0; i < count; i++)
        {
            _items[i] = new CellReference(colls[i], cstrMode);
        }
    }
    public AreaReference(CellReference[] refs)
    {
        _items = refs;
    }

    public int Count
    {
        get { return _items.Length; }
    }
    public CellReference[] Cells
    {
        get { return _items; }
        set { _items = value; }
    }

    public bool Contains(int r, int c)
    {
        return TryGetOffset(r, c, out var _);
    }

    /// <summary>
    /// A single cell must match exactly. A range assumes that start is the top-left corner and end
    /// the bottom-right, otherwise no cell falls inside. result stays int.MaxValue when nothing
    /// matches, including when there are no parts.
    /// </summary>
    public bool TryGetOffset(int r, int c, out int result)
    {
        result = int.MaxValue;
        if (_items.Length == 1)
        {
            var col = _items[0];
            if (r == col.Row && c == col.Column)
            {
                result = 0;
                return true;
            }
        }
        else if (_items.Length > 1)
        {
            var start = _items[0];
            var end = _items[1];
            if (r >= start.Row && r <= end.Row && c >= start.Column && c <= end.Column)
            {
                // The offset is the cell's row-major position in the rectangle; in B2:C3, C2
                // gives 1 and B3 gives 2.
                result = (r - start.Row) * (end.Column - start.Column + 1) + (c - start.Column);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each part prints in its own stored mode.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < Count; i++)
        {
            if (i > 0)
                sb.Append(':');
            sb.Append(_items[i].ToString());
        }

        return sb.ToString();
    }

    /// <summary>
    /// There is no trimming, and text without ':' yields a single part.
    /// </summary>
    static string[] GetForPolymorph(string source)
    {
        return source.Split(new[] { ':' });
    }
}
