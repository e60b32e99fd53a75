using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    public static class DataGridViewExtensions
    {
        /// <summary>
        /// Finds the index of the first row after the current row in a grid whose cell specified with the colIndex contains the specified search string.
        /// If the search string is not found and search does not start from the beginning of the grid, the search wraps around.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="colIndex">an index of the column where the search is done</param>
        /// <param name="searchString">a string that is searched for</param>
        /// <param name="dontWrapAround">if true, the search does not wrap around</param>
        /// <param name="caseSensitive">if true, the search is case sensitive</param>
        /// <returns></returns>
        static int FindGridRowIndex(DataGridView grid, int colIndex, string searchString, bool dontWrapAround, bool caseSensitive)
        {
            // some exceptional cases
            if (grid.CurrentRow == null) { return -1; }
            // A null or empty search string finds nothing, and so does a column index past the
            // last column.
            if (string.IsNullOrEmpty(searchString)) { return -1; }
            if (colIndex > grid.ColumnCount - 1) { return -1; }

            // this is the index of the row where the searched string was found
            int row_index = -1;

            // when not searching case sensitive, compare in lower case
            if (!caseSensitive)
            {
                // Both the search text and each cell text are lowered with the current culture, so
                // they are compared the same way.
                searchString = searchString.ToLower();
            }

            // The search starts on the row after the current one. From the last row it restarts at
            // row 0 unless wrapping is turned off, so the whole grid is scanned, current row included.
            int index = grid.CurrentRow.Index + 1;
            if (index >= grid.Rows.Count && !dontWrapAround) index = 0;

            for (int rowIndex = index; rowIndex < grid.Rows.Count; rowIndex++)
            {
                // Null cells read as empty text, which never contains a non-empty search string.
                string s = grid.Rows[rowIndex].Cells[colIndex].Value?.ToString() ?? string.Empty;
                if (!caseSensitive) s = s.ToLower();

                if (s.Contains(searchString))
                {
                    row_index = rowIndex;
                    break;
                }
            }

            // search for wraping around
            if (row_index < 0 && grid.CurrentRow.Index > 0 && !dontWrapAround)
            {
                // The wrap stops before the current row. Example: 5 rows, current row 3: rows 4,
                // then 0 to 2 are tried; row 3 is never matched.
                int bottom = grid.CurrentRow.Index;

                for (int rowIndex = 0; rowIndex < bottom; rowIndex++)
                {
                    string s = grid.Rows[rowIndex].Cells[colIndex].Value?.ToString() ?? string.Empty;
                    if (!caseSensitive) s = s.ToLower();

                    if (s.Contains(searchString))
                    {
                        row_index = rowIndex;
                        break;
                    }
                }
            }
            return row_index;
        }

        public static int FindRowIndex(
            this DataGridView grid, int colIndex, string searchString, bool dontWrapAround, bool caseSensitive)
        {
            return FindGridRowIndex(grid, colIndex, searchString, dontWrapAround, caseSensitive);
        }

        public static int FindRowIndex(
            this DataGridView grid, int colIndex, string searchString)
        {
            return FindGridRowIndex(grid, colIndex, searchString, false, false);
        }


        /// <summary>
        /// Validate a datagrid row. This seems to fire change events...
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="rowIndex"></param>
        public static void ForceRowValidation(this DataGridView gridView, int rowIndex)
        {
            // A row index at or past the row count does nothing.
            if (rowIndex >= gridView.Rows.Count)
            {
                return;
            }

            // Created before the loop: it commits any open edit and clears the current cell, so
            // the first cell visited is a real move.
            var helper = new ForceValidationHelper(gridView);

            for (var columnIndex = 0; columnIndex < gridView.Columns.Count; columnIndex++)
            {
                // Each visit makes that cell current; moving to the next one raises validation for
                // the cell just left.
                ForceCellValidation_implementation(gridView, rowIndex, columnIndex);
            }

            // Restoring the saved cell moves away from the last visited cell, validating it too,
            // and returns the user to where they were; null is restored if no cell was current.
            gridView.CurrentCell = helper.CurrentCell;
        }




        /// <summary>
        /// Validate a datagrid column. This seems to fire change events...
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="columnIndex"></param>
        public static void ForceColumnValidation(this DataGridView gridView, int columnIndex)
        {
            if (columnIndex >= gridView.Columns.Count)
            {
                return;
            }

            var helper = new ForceValidationHelper(gridView);

            for (int rowIndex = 0; rowIndex < gridView.Rows.Count; rowIndex++)
            {
                ForceCellValidation_implementation(gridView, rowIndex, columnIndex);
            }

            gridView.CurrentCell = helper.CurrentCell;
        }



        /// <summary>
        /// Force a cell validation
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        public static void ForceCellValidation(this DataGridView gridView, int rowIndex, int columnIndex)
        {
            if (rowIndex >= gridView.Rows.Count || columnIndex >= gridView.Columns.Count)
            {
                return;
            }

            var helper = new ForceValidationHelper(gridView);
            ForceCellValidation_implementation(gridView, rowIndex, columnIndex);
            gridView.CurrentCell = helper.CurrentCell;
        }

        private static void ForceCellValidation_implementation(DataGridView gridView, int rowIndex, int columnIndex)
        {
            // Validation comes from changing the current cell, not from a direct call, which is
            // why the callers clear and restore CurrentCell around this.
            gridView.CurrentCell = gridView.Rows[rowIndex].Cells[columnIndex];
        }



        /// <summary>
        /// Returns true if any of the cells within this row has error text
        /// </summary>
        /// <param name="Row"></param>
        /// <returns></returns>
        public static bool HasCellErrorText(this DataGridViewRow Row)
        {
            var result = false;

            foreach (DataGridViewCell cell in Row.Cells)
            {
                if (!string.IsNullOrEmpty(cell.ErrorText))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }




        /// <summary>
        /// Returns true if any of the cells within this row are selected
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static bool HasSelectedCells(this DataGridViewRow row)
        {
            foreach (DataGridViewCell cell in row.Cells)
            {
                if (cell.Selected)
                    return true;
            }

            return false;
        }



        /// <summary>
        /// Pastes the clipboard text into the grid, starting at the first selected cell.
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="columnDelimiter"></param>
        public static void PasteFromClipboard(this DataGridView gridView, char[] columnDelimiter = null)
        {
            if (gridView.SelectedCells == null || gridView.SelectedCells.Count <= 0)
            {
                return;
            }

            // With no text on the clipboard this is an empty string, so nothing is pasted.
            var clipboardText = Clipboard.GetText(TextDataFormat.Text);
            var separator = new char[] { '\r', '\n' };
            // Blank lines are dropped and take up no grid row: "a\r\n\r\nb" fills two consecutive
            // rows.
            var rows = clipboardText.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            // The first selection corner is the origin of the paste
            int selectedRowIndex = gridView.SelectedCells[0].RowIndex;
            int selectedColumnIndex = gridView.SelectedCells[0].ColumnIndex;

            // Iterate over the clipboard returning by rows
            for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
            {
                var targetRowIndex = selectedRowIndex + rowIndex;

                // Clipboard rows and columns past the grid's end are dropped, not added.
                if (targetRowIndex >= gridView.RowCount)
                {
                    break;
                }

                // With no delimiter given, fields are split at tabs, as spreadsheets copy them, so
                // values keep their spaces. Example: "1\t2\r\n3\t4" pasted at row 2, column 1
                // fills (2,1)=1, (2,2)=2, (3,1)=3, (3,2)=4.
                var columns = rows[rowIndex].Split(columnDelimiter ?? new[] { '\t' });

                for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    var targetColumnIndex = selectedColumnIndex + columnIndex;

                    if (targetColumnIndex >= gridView.ColumnCount)
                    {
                        break;
                    }

                    var cell = gridView.Rows[targetRowIndex].Cells[targetColumnIndex];

                    // Only copy values to non-ReadOnly cells
                    if (cell.ReadOnly == false)
                    {
                        // The raw string is assigned; each forced validation then ends editing and
                        // puts the current cell back where it was.
                        cell.Value = columns[columnIndex];

                        // This is odd as heck.  MPLS-15715 says the validation doesn't occur
                        // when copying values from the cell.  Force validation.
                        ForceCellValidation(gridView, targetRowIndex, targetColumnIndex);
                    }
                }
            }
        }




        public static void SelectNextEditableCell(this DataGridView dataGridView)
        {
            var nextCell = GetNextEditableCell(dataGridView);

            if (nextCell != null)
            {
                dataGridView.CurrentCell = nextCell;
                nextCell.Selected = true;
            }
        }


        public static DataGridViewCell GetNextEditableCell(this DataGridView dataGridView)
        {
            // An empty grid has no next cell.
            if (dataGridView.Rows.Count <= 0) return null;

            var startRowIndex = 0;
            var startColumnIndex = 0;

            // Without a current cell the search starts as if from cell (0,0), so row 0 column 1 is
            // tried first.
            var currentCell = dataGridView.CurrentCell;
            if (currentCell != null)
            {
                startRowIndex = currentCell.RowIndex;
                startColumnIndex = currentCell.ColumnIndex;
            }

            return GetNextEditableCell(dataGridView, startRowIndex, startColumnIndex);
        }


        public static DataGridViewCell GetNextEditableCell(this DataGridView dataGridView, int startRowIndex, int startColumnIndex)
        {
            if (dataGridView.ReadOnly)
            {
                return null;
            }

            if (startRowIndex >= dataGridView.Rows.Count && startRowIndex >= 0)
            {
                return null;
            }

            var cell = dataGridView.Rows[startRowIndex].GetNextEditableCell(startColumnIndex);
            // The row search wraps within the row, so a result at or left of the start column
            // means nothing editable lies to its right; that result is kept as the last resort.
            if (cell != null && cell.ColumnIndex > startColumnIndex)
            {
                return cell;
            }

            for (var rowIndex = startRowIndex + 1; rowIndex < dataGridView.Rows.Count; rowIndex++)
            {
                // Passing the last column makes the row search start past the end and wrap to
                // column 0, giving the row's first editable cell. Example: 4 columns, start 3: the
                // first loop runs from 4 and finds nothing, the second scans 0 to 3.
                var nextCell = dataGridView.Rows[rowIndex].GetNextEditableCell(dataGridView.Columns.Count - 1);
                if (nextCell != null)
                {
                    return nextCell;
                }
            }

            // Rows above the start come last, top down, so the search wraps past the bottom of the
            // grid.
            for (var rowIndex = 0; rowIndex < startRowIndex; rowIndex++)
            {
                var nextCell = dataGridView.Rows[rowIndex].GetNextEditableCell(dataGridView.Columns.Count - 1);
                if (nextCell != null)
                {
                    return nextCell;
                }
            }

            // Only the start row is left: a cell at or left of the start column, possibly the
            // start cell itself, or null.
            return cell;
        }


        public static DataGridViewCell GetNextEditableCell(this DataGridViewRow row, int startColumnIndex)
        {
            if (row.ReadOnly)
            {
                return null;
            }

            for (var columnIndex = startColumnIndex + 1; columnIndex < row.Cells.Count; columnIndex++)
            {
                if (!row.Cells[columnIndex].ReadOnly)
                {
                    return row.Cells[columnIndex];
                }
            }

            // This pass includes the start column, so the start cell itself is returned when it is
            // the row's only editable cell.
            for (var columnIndex = 0; columnIndex <= startColumnIndex; columnIndex++)
            {
                if (!row.Cells[columnIndex].ReadOnly)
                {
                    return row.Cells[columnIndex];
                }
            }

            return null;
        }



        public static void SelectPreviousEditableCell(this DataGridView dataGridView)
        {
            var previousCell = GetPreviousEditableCell(dataGridView);

            if (previousCell != null)
            {
                dataGridView.CurrentCell = previousCell;
                previousCell.Selected = true;
            }
        }

        public static DataGridViewCell GetPreviousEditableCell(this DataGridView dataGridView)
        {
            if (dataGridView.Rows.Count <= 0) return null;

            var startRowIndex = 0;
            var startColumnIndex = 0;

            var currentCell = dataGridView.CurrentCell;
            if (currentCell != null)
            {
                startRowIndex = currentCell.RowIndex;
                startColumnIndex = currentCell.ColumnIndex;
            }

            return GetPreviousEditableCell(dataGridView, startRowIndex, startColumnIndex);
        }


        public static DataGridViewCell GetPreviousEditableCell(this DataGridView dataGridView, int startRowIndex, int startColumnIndex)
        {
            if (dataGridView.ReadOnly)
            {
                return null;
            }

            if (startRowIndex >= dataGridView.Rows.Count)
            {
                return null;
            }

            var cell = dataGridView.Rows[startRowIndex].GetPreviousEditableCell(startColumnIndex);
            // A result at or right of the start column came from the in-row wrap; it is kept as
            // the last resort.
            if (cell != null && cell.ColumnIndex < startColumnIndex)
            {
                return cell;
            }

            for (var rowIndex = startRowIndex - 1; rowIndex >= 0; rowIndex--)
            {
                // Passing 0 skips the first loop, which starts at -1, and scans from the last
                // column down, giving the row's last editable cell.
                var previousCell = dataGridView.Rows[rowIndex].GetPreviousEditableCell(0);
                if (previousCell != null)
                {
                    return previousCell;
                }
            }

            // Rows below the start come last, bottom up, so the search wraps past the top of the
            // grid.
            for (var rowIndex = dataGridView.Rows.Count - 1; rowIndex > startRowIndex; rowIndex--)
            {
                var previousCell = dataGridView.Rows[rowIndex].GetPreviousEditableCell(0);
                if (previousCell != null)
                {
                    return previousCell;
                }
            }

            return cell;
        }



        public static DataGridViewCell GetPreviousEditableCell(this DataGridViewRow row, int startColumnIndex)
        {
            if (row.ReadOnly)
            {
                return null;
            }

            for (var columnIndex = startColumnIndex - 1; columnIndex >= 0; columnIndex--)
            {
                if (!row.Cells[columnIndex].ReadOnly)
                {
                    return row.Cells[columnIndex];
                }
            }

            // This pass includes the start column, so the start cell itself can come back when
            // nothing else in the row is editable.
            for (var columnIndex = row.Cells.Count - 1; columnIndex >= startColumnIndex; columnIndex--)
            {
                if (!row.Cells[columnIndex].ReadOnly)
                {
                    return row.Cells[columnIndex];
                }
            }

            return null;
        }


        /// <summary>
        /// Turns double buffering of the control on or off
        /// </summary>
        /// <param name="control"></param>
        /// <param name="set"></param>
        /// <see cref="https://stackoverflow.com/a/7944108"/>
        public static void SetDoubleBuffered(this Control control, bool set)
        {
            // DoubleBuffered is protected on Control, so it is set through reflection.
            control.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(control, set, null);
        }



        public static void UpdateFirstCellHighlight(this DataGridViewRow row)
        {
            if (row.Cells.Count <= 0)
            {
                return;
            }

            var cell = row.Cells[0];

            if (HasSelectedCells(row))
            {
                // The highlight is a style of the cell's own, copied from the inherited one with
                // the selection colour as background. Any style already set on the first cell
                // counts as the highlight: it is left alone while the row has a selection and
                // removed when it has none.
                if (!cell.HasStyle)
                {
                    var style = new DataGridViewCellStyle(cell.InheritedStyle);
                    style.BackColor = cell.InheritedStyle.SelectionBackColor;
                    cell.Style = style;
                }
            }
            else
            {
                if (cell.HasStyle)
                {
                    cell.Style = null;
                }
            }
        }




        /// <summary>
        /// Saves and clears the current cell on creation; callers restore it from CurrentCell when
        /// they are done.
        /// </summary>
        class ForceValidationHelper
        {
            private DataGridViewCell _CurrentCell;

            /// <summary>
            /// Ends the current edit and remembers the current cell
            /// </summary>
            /// <param name="dataGridView"></param>
            /// <see cref="http://stackoverflow.com/a/25218"/>
            public ForceValidationHelper(DataGridView dataGridView)
            {
                // Any pending edit is committed before the current cell is cleared.
                dataGridView.EndEdit();
                _CurrentCell = dataGridView.CurrentCell;
                dataGridView.CurrentCell = null;
            }

            public DataGridViewCell CurrentCell
            {
                get { return _CurrentCell; }
            }
        }
    }
}
