// Stand-in for the C1.Win.C1FlexGrid library: the grid control, written from the program's
// callers on a plain WinForms DataGridView. It keeps its own rows and named columns; the first
// Rows.Fixed rows are the header (shown as the column headers), the rest are shown unless a
// collapsed outline node above them hides them. A click on a node's +/- symbol in the tree column
// raises BeforeCollapse, then folds or unfolds the node.
//
// ColumnInfo (the designer sets it from the form's resources) lists the columns, separated by ';':
// "Name", "Name=Caption", and a leading '-' for a hidden column, e.g. "Description=Contract;-ContractID".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class GridTree
    {
        private readonly C1FlexGrid _Grid;
        private int _Column;
        private int _Indent = 16;

        internal GridTree(C1FlexGrid grid)
        {
            _Grid = grid;
        }

        /// <summary>The column that shows the outline.</summary>
        public int Column
        {
            get { return _Column; }
            set { _Column = value; _Grid.Changed(); }
        }

        public int Indent
        {
            get { return _Indent; }
            set { _Indent = value; _Grid.Changed(); }
        }

        public Image NodeImageCollapsed { get; set; }

        public Image NodeImageExpanded { get; set; }

        /// <summary>
        /// Stored only and never drawn in this stub, unlike C1FlexGrid, which draws the outline's
        /// connecting lines in this dash style.
        /// </summary>
        public DashStyle LineStyle { get; set; }

        public TreeStyleFlags Style { get; set; } = TreeStyleFlags.Symbols;
    }

    public class C1FlexGrid : UserControl, System.ComponentModel.ISupportInitialize
    {
        private const int SymbolSize = 9;
        internal readonly List<Row> RowList = new List<Row>();
        private readonly Dictionary<Tuple<Row, Column>, Image> _Images = new Dictionary<Tuple<Row, Column>, Image>();
        private readonly DataGridView _View;
        private string _ColumnInfo;
        private int _UpdateCount;
        private bool _RefreshPending;
        private bool _Rebuilding;
        private Row _CurrentRow;
        private bool _AllowEditing = true;
        private bool _ExtendLastCol;
        private SelectionModeEnum _SelectionMode;

        public C1FlexGrid()
        {
            Rows = new RowCollection(this);
            Cols = new ColumnCollection();
            Tree = new GridTree(this);
            Cols.Reset(new[] { new Column(this, string.Empty, string.Empty) });
            RowList.Add(new Row(this));
            _View = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window,
                BorderStyle = BorderStyle.None,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
            };
            Controls.Add(_View);
            _View.CellPainting += View_CellPainting;
            _View.CellMouseClick += View_CellMouseClick;
            _View.CellValueChanged += View_CellValueChanged;
            _View.SelectionChanged += View_SelectionChanged;
            _View.CellDoubleClick += (s, e) => OnDoubleClick(e);
            _View.DataError += (s, e) => e.ThrowException = false;
            // Made now: a binding context made later makes the DataGridView re-bind and lose its current cell.
            BindingContext = new BindingContext();
        }

        #region Settings

        /// <summary>
        /// Stored only in this stub, unlike C1FlexGrid, which lets the user drag columns or rows as
        /// this value allows.
        /// </summary>
        public AllowDraggingEnum AllowDragging { get; set; }

        public AllowSortingEnum AllowSorting { get; set; }

        /// <summary>
        /// Stored only and ignored in this stub, unlike C1FlexGrid, which changes its editing
        /// behaviour by these flags.
        /// </summary>
        public EditFlags EditOptions { get; set; }

        public bool AllowEditing
        {
            get { return _AllowEditing; }
            set { _AllowEditing = value; Changed(); }
        }

        public bool ExtendLastCol
        {
            get { return _ExtendLastCol; }
            set { _ExtendLastCol = value; Changed(); }
        }

        /// <summary>
        /// In this stub, every mode but ListBox selects one whole row, unlike C1FlexGrid, whose
        /// Cell and Range modes select cells.
        /// </summary>
        public SelectionModeEnum SelectionMode
        {
            get { return _SelectionMode; }
            set { _SelectionMode = value; _View.MultiSelect = value == SelectionModeEnum.ListBox; }
        }

        public string ColumnInfo
        {
            get { return _ColumnInfo; }
            set
            {
                _ColumnInfo = value;
                var columns = new List<Column>();
                foreach (var entry in (value ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var text = entry.Trim();
                    bool hidden = text.StartsWith("-");
                    if (hidden)
                        text = text.Substring(1);
                    var parts = text.Split(new[] { '=' }, 2);
                    var column = new Column(this, parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim());
                    column.Visible = !hidden;
                    columns.Add(column);
                }
                if (columns.Count == 0)
                    columns.Add(new Column(this, string.Empty, string.Empty));
                Cols.Reset(columns);
                Changed();
            }
        }

        public GridTree Tree { get; }

        public RowCollection Rows { get; }

        public ColumnCollection Cols { get; }

        #endregion

        #region Events

        public event EventHandler SelChange;

        public event RowColEventHandler BeforeCollapse;

        #endregion

        #region Cells and rows

        public object this[int row, int col]
        {
            get { return RowList[row][col]; }
            set { RowList[row][col] = value; }
        }

        public object this[int row, string colName]
        {
            get { return RowList[row][colName]; }
            set { RowList[row][colName] = value; }
        }

        /// <summary>The index of the current row, or -1 when there is none.</summary>
        public int Row
        {
            get
            {
                if (_CurrentRow == null || !RowList.Contains(_CurrentRow))
                    _CurrentRow = RowList.Skip(Rows.Fixed).FirstOrDefault(IsShown);
                return _CurrentRow == null ? -1 : _CurrentRow.Index;
            }
        }

        /// <summary>Adds a row at the end; the item's tab-separated parts fill the cells from the first column.</summary>
        public Row AddItem(string item)
        {
            return AddItem(item, RowList.Count);
        }

        public Row AddItem(string item, int index)
        {
            var row = new Row(this);
            RowList.Insert(index, row);
            var parts = (item ?? string.Empty).Split('\t');
            for (int i = 0; i < parts.Length && i < Cols.Count; i++)
                row[i] = parts[i];
            Changed();
            return row;
        }

        public void RemoveItem(int index)
        {
            Rows.RemoveRange(index, 1);
        }

        public void SetCellImage(int row, int col, Image image)
        {
            var key = Tuple.Create(RowList[row], Cols[col]);
            if (image == null)
                _Images.Remove(key);
            else
                _Images[key] = image;
            Changed();
        }

        private Image GetCellImage(Row row, Column col)
        {
            return _Images.TryGetValue(Tuple.Create(row, col), out var image) ? image : null;
        }

        /// <summary>Widens the columns col1 to col2 to fit their contents plus extraSpace pixels.</summary>
        public void AutoSizeCols(int col1, int col2, int extraSpace)
        {
            for (int c = Math.Max(0, col1); c <= col2 && c < Cols.Count; c++)
            {
                var column = Cols[c];
                int width = TextRenderer.MeasureText(column.Caption, Font).Width;
                foreach (var row in RowList)
                {
                    int w = TextRenderer.MeasureText(Convert.ToString(row[c]), Font).Width;
                    var image = GetCellImage(row, column);
                    if (image != null)
                        w += image.Width + 2;
                    if (c == Tree.Column && row.Node != null)
                        w += (row.Node.Level + 1) * Tree.Indent;
                    width = Math.Max(width, w);
                }
                column.Width = width + extraSpace;
            }
        }

        /// <summary>Makes each row tall enough for its text and images.</summary>
        public void AutoSizeRows()
        {
            _AutoSizeRows = true;
            Changed();
        }
        private bool _AutoSizeRows;

        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        public void EndUpdate()
        {
            if (_UpdateCount > 0)
                _UpdateCount--;
            if (_UpdateCount == 0 && _RefreshPending)
                RebuildNow();
        }

        internal IEnumerable<Row> SelectedRows()
        {
            if (_SelectionMode == SelectionModeEnum.ListBox)
                return _View.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => r.Tag as Row).Where(r => r != null && RowList.Contains(r));
            var current = Row;
            return current < 0 ? Enumerable.Empty<Row>() : new[] { RowList[current] };
        }

        #endregion

        #region Showing

        internal void Changed()
        {
            if (_RefreshPending)
                return;
            _RefreshPending = true;
            if (IsHandleCreated && _UpdateCount == 0)
                BeginInvoke(() => { if (_UpdateCount == 0) RebuildNow(); });
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RebuildNow();
        }

        /// <summary>A row is shown when it is not a header row and no collapsed node above it hides it.</summary>
        private bool IsShown(Row row)
        {
            int index = RowList.IndexOf(row);
            if (index < Rows.Fixed)
                return false;
            int level = row.Node?.Level ?? int.MaxValue;
            for (int i = index - 1; i >= Rows.Fixed && level > 0; i--)
            {
                var node = RowList[i].Node;
                if (node == null || node.Level >= level)
                    continue;
                if (node.Collapsed)
                    return false;
                level = node.Level;
            }
            return true;
        }

        private bool HasChildren(Row row)
        {
            int index = RowList.IndexOf(row);
            if (row.Node == null || index + 1 >= RowList.Count)
                return false;
            var next = RowList[index + 1].Node;
            return next == null || next.Level > row.Node.Level;
        }

        private void RebuildNow()
        {
            _RefreshPending = false;
            if (IsDisposed || _Rebuilding)
                return;
            _Rebuilding = true;
            var before = _CurrentRow;
            try
            {
                if (_View.IsCurrentCellInEditMode)
                    _View.EndEdit();
                int firstShown = _View.FirstDisplayedScrollingRowIndex;
                _View.Rows.Clear();
                if (_View.Columns.Count != Cols.Count)
                {
                    _View.Columns.Clear();
                    for (int c = 0; c < Cols.Count; c++)
                        _View.Columns.Add(new DataGridViewTextBoxColumn());
                }
                int lastVisible = -1;
                for (int c = 0; c < Cols.Count; c++)
                {
                    var column = Cols[c];
                    var viewColumn = _View.Columns[c];
                    viewColumn.Name = column.Name;
                    var header = Rows.Fixed > 0 && RowList.Count > 0 ? RowList[0][c] : null;
                    viewColumn.HeaderText = header != null ? Convert.ToString(header) : column.Caption;
                    viewColumn.Visible = column.Visible;
                    viewColumn.SortMode = AllowSorting == AllowSortingEnum.None ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Automatic;
                    viewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
                    if (column.Width > 0)
                        viewColumn.Width = column.Width;
                    if (column.Visible)
                        lastVisible = c;
                }
                if (ExtendLastCol && lastVisible >= 0)
                    _View.Columns[lastVisible].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                _View.ColumnHeadersVisible = Rows.Fixed > 0;
                _View.ReadOnly = !AllowEditing;
                _View.RowTemplate.Height = Rows.DefaultSize;

                foreach (var row in RowList)
                {
                    if (!IsShown(row))
                        continue;
                    var viewRow = new DataGridViewRow { Tag = row, Height = Rows.DefaultSize };
                    int height = Rows.DefaultSize;
                    for (int c = 0; c < Cols.Count; c++)
                    {
                        viewRow.Cells.Add(new DataGridViewTextBoxCell { Value = row[c] });
                        var image = GetCellImage(row, Cols[c]);
                        if (image != null)
                            height = Math.Max(height, image.Height + 2);
                    }
                    if (_AutoSizeRows)
                        height = Math.Max(height, Font.Height + 6);
                    viewRow.Height = height;
                    _View.Rows.Add(viewRow);
                }
                if (firstShown >= 0 && firstShown < _View.Rows.Count)
                    _View.FirstDisplayedScrollingRowIndex = firstShown;
                var current = Row >= 0 ? RowList[Row] : null;
                var currentView = _View.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == current);
                if (currentView != null)
                {
                    int col = Enumerable.Range(0, Cols.Count).FirstOrDefault(c => Cols[c].Visible);
                    _View.CurrentCell = currentView.Cells[col];
                }
                else
                {
                    _View.ClearSelection();
                }
            }
            finally
            {
                _Rebuilding = false;
            }
            if (before != _CurrentRow)
                SelChange?.Invoke(this, EventArgs.Empty);
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            if (_Rebuilding)
                return;
            var row = _View.CurrentRow?.Tag as Row;
            if (row != null)
                _CurrentRow = row;
            SelChange?.Invoke(this, EventArgs.Empty);
        }

        private void View_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_Rebuilding || e.RowIndex < 0)
                return;
            if (_View.Rows[e.RowIndex].Tag is Row row)
                row.Values[Cols[e.ColumnIndex]] = _View.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        }

        private void View_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != Tree.Column || e.Button != MouseButtons.Left)
                return;
            var row = _View.Rows[e.RowIndex].Tag as Row;
            if (row?.Node == null || !HasChildren(row))
                return;
            int symbolLeft = 2 + row.Node.Level * Tree.Indent;
            if (e.X < symbolLeft - 2 || e.X > symbolLeft + SymbolSize + 4)
                return;
            BeforeCollapse?.Invoke(this, new RowColEventArgs(row.Index));
            if (RowList.Contains(row))
                row.Node.Collapsed = !row.Node.Collapsed;
        }

        private void View_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            var row = _View.Rows[e.RowIndex].Tag as Row;
            if (row == null)
                return;
            var column = Cols[e.ColumnIndex];
            var image = GetCellImage(row, column);
            bool tree = e.ColumnIndex == Tree.Column && row.Node != null;
            if (!tree && image == null)
                return;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var bounds = e.CellBounds;
            using (var back = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor))
                e.Graphics.FillRectangle(back, bounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
            int x = bounds.Left + 2;
            if (tree)
            {
                x += row.Node.Level * Tree.Indent;
                if (HasChildren(row) && (Tree.Style & TreeStyleFlags.Symbols) != 0)
                {
                    var symbol = row.Node.Collapsed ? Tree.NodeImageCollapsed : Tree.NodeImageExpanded;
                    var box = new Rectangle(x, bounds.Top + (bounds.Height - SymbolSize) / 2, SymbolSize, SymbolSize);
                    // A plain +/- box, under the tree's own symbol image when it has one.
                    e.Graphics.FillRectangle(SystemBrushes.Window, box);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, box);
                    int mid = box.Top + SymbolSize / 2;
                    e.Graphics.DrawLine(SystemPens.ControlText, box.Left + 2, mid, box.Right - 2, mid);
                    if (row.Node.Collapsed)
                        e.Graphics.DrawLine(SystemPens.ControlText, box.Left + SymbolSize / 2, box.Top + 2, box.Left + SymbolSize / 2, box.Bottom - 2);
                    if (symbol != null)
                        e.Graphics.DrawImage(symbol, box);
                }
                x += SymbolSize + 4;
            }
            if (image != null)
            {
                e.Graphics.DrawImage(image, x, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                x += image.Width + 2;
            }
            var textBounds = new Rectangle(x, bounds.Top, Math.Max(0, bounds.Right - x), bounds.Height);
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, textBounds,
                                  selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            e.Handled = true;
        }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        #endregion
    }
}
