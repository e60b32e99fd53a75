/*
 * Event data that hands a handler the parent form, its grid and whether the grid is data-bound;
 * the constructor rejects a null form or grid. Handled works as a one-way flag that handlers can
 * raise but not clear.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace DALRINOR.Common.WinForms
{
    public class GridFormInitializeEventArgs : EventArgs
    {
        private readonly Form _ParentForm;
        private readonly DataGridView _Grid;
        private readonly bool _GridDataBound;
        private bool _Handled;

        public GridFormInitializeEventArgs(Form parentForm, DataGridView grid, bool gridDataBound)
        {
            if (parentForm == null)  
            {
                throw new ArgumentNullException("parentForm");
            }
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            _ParentForm = parentForm;
            _Grid = grid;
            _GridDataBound = gridDataBound;
        }

        public DataGridView Grid
        {
            [DebuggerStepThrough]
            get { return _Grid; }
        }

        public bool GridDataBound
        {
            [DebuggerStepThrough]
            get { return _GridDataBound; }
        }

        public bool Handled
        {
            [DebuggerStepThrough]
            get { return _Handled; }
            [DebuggerStepThrough]
            set
            {
                // Only a change to true is stored, so once Handled is true, setting false is
                // ignored and it stays true.
                if (_Handled != value)
                {
                    if (value)
                    {
                        _Handled = value;
                    }
                }
            }
        }

        public Form ParentForm
        {
            [DebuggerStepThrough]
            get { return _ParentForm; }
        }
    }
}
