/*
 * Hands the grid-setup callback the DataTableForm and its grid. Both are required and set once in
 * the constructor, and only subclasses can set them again.
 */
using System;
using System.Windows.Forms;

namespace DALRINOR.Common.WinForms
{
    public class DataTableFormInitializeEventArgs : EventArgs
    {
        private Form _ParentForm;
        private DataGridView _Grid;

        /// <exception cref="ArgumentNullException"></exception>
        public DataTableFormInitializeEventArgs(Form parentForm, DataGridView grid)
        {
            // The null checks run in order, so a call with both arguments null reports parentForm.
            if (parentForm == null)
            {
                throw new ArgumentNullException(nameof(parentForm));
            }

            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }

            ParentForm = parentForm;
            Grid = grid;
        }

        public DataGridView Grid { get => _Grid; protected set => _Grid = value; }
        public Form ParentForm { get => _ParentForm; protected set => _ParentForm = value; }
    }
}
