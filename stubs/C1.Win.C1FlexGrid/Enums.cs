// Stand-in for the C1.Win.C1FlexGrid library: the option enums and the row/column event the
// program uses.
using System;

namespace C1.Win.C1FlexGrid
{
    public enum AllowDraggingEnum
    {
        None,
    }

    public enum AllowSortingEnum
    {
        None,
    }

    [Flags]
    public enum EditFlags
    {
        None = 0,
    }

    public enum SelectionModeEnum
    {
        /// <summary>One whole row at a time.</summary>
        Row,
        /// <summary>Whole rows, several at a time (Ctrl/Shift click).</summary>
        ListBox,
    }

    [Flags]
    public enum TreeStyleFlags
    {
        Lines = 1,
        Symbols = 2,
        Leaf = 4,
    }

    public enum NodeTypeEnum
    {
        LastChild,
    }

    public class RowColEventArgs : EventArgs
    {
        public RowColEventArgs(int row)
        {
            Row = row;
        }

        public int Row { get; }
    }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);
}
