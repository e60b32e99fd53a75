/*
 * Builds a LayoutGrid from a list of positioned nodes and declares the enums, run struct and
 * comparers the layout passes share. The grid builder collects the distinct integer row and column
 * edges of all nodes and makes one row or column per gap between neighbouring edges. Each node is
 * placed in the cell at its top-left, with spans reaching its bottom-right edge. Placed nodes are
 * moved into their cell, rebased to it and removed from the input list, so the caller's list is
 * empty afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Interop;

internal partial class PageLayoutBuilder
{
    internal class GridBuilder
    {
        private int[] _rowEdges;

        private int[] _columnEdges;

        private GridBuilder.ToleranceComparer _comparer;

        private LayoutGrid _grid;

        /// <summary>
        /// Bounds are truncated to int, and a node with zero width or height after truncation is
        /// widened to 1 so it still covers one column or row. Example: nodes spanning 0-100 and
        /// 100-150 horizontally, both 0-20 high, give column edges 0, 100, 150 and row edges 0, 20.
        /// That makes one row and two columns of widths 100 and 50.
        /// </summary>
        private GridBuilder(System.Collections.Generic.List<LayoutNode> nodes, int tolerance)
        {
            this._comparer = new GridBuilder.ToleranceComparer(tolerance);
            System.Collections.Generic.List<int> rowEdges = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> columnEdges = new System.Collections.Generic.List<int>();
            for (int n = 0; n < nodes.Count; n++)
            {
                int left = (int)nodes[n].Bounds.Left;
                int right = (int)nodes[n].Bounds.Right;
                int top = (int)nodes[n].Bounds.Top;
                int bottom = (int)nodes[n].Bounds.Bottom;
                if (top == bottom)
                {
                    bottom++;
                }
                if (left == right)
                {
                    right++;
                }
                AddEdge(rowEdges, top);
                AddEdge(rowEdges, bottom);
                AddEdge(columnEdges, left);
                AddEdge(columnEdges, right);
            }
            this._rowEdges = rowEdges.ToArray();
            this._columnEdges = columnEdges.ToArray();
            int rowCount = this.RowEdges.Length - 1;
            int columnCount = this.ColumnEdges.Length - 1;
            LayoutGrid grid = new LayoutGrid(rowCount, columnCount);
            for (int row = 0; row < rowCount; row++)
            {
                grid.LayoutStyle[row] = (double)(RowEdges[row + 1] - RowEdges[row]);
            }
            for (int column = 0; column < columnCount; column++)
            {
                grid.Kind[column] = (double)(this.ColumnEdges[column + 1] - this.ColumnEdges[column]);
            }
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    // Cell rectangles are relative to the first edges, while the grid's own
                    // rectangle keeps the absolute first edges.
                    grid.Children[row * columnCount + column].Bounds = new C1.Interop.Rect((double)(this._columnEdges[column] - this._columnEdges[0]), (double)(this._rowEdges[row] - this._rowEdges[0]), grid.Kind[column], grid.LayoutStyle[row]);
                }
            }
            ((LayoutNode)grid).Bounds = new C1.Interop.Rect((double)this._columnEdges[0], (double)this._rowEdges[0], (double)(this._columnEdges[this._columnEdges.Length - 1] - this._columnEdges[0]), (double)(this._rowEdges[this._rowEdges.Length - 1] - this._rowEdges[0]));
            // Walking from the end lets RemoveAt(n) leave unvisited indices unchanged. If several
            // nodes start in the same cell, all are added to it and the spans of the last one
            // processed remain.
            for (int n = nodes.Count - 1; n >= 0; n--)
            {
                LayoutNode node = nodes[n];
                int firstColumn = this.FirstColumn(node.Bounds);
                int lastColumn = this.LastColumn(node.Bounds);
                int firstRow = this.FirstRow(node.Bounds);
                int lastRow = this.LastRow(node.Bounds);
                int cellIndex = firstRow * columnCount + firstColumn;
                SpannedCell cell = grid.Children[cellIndex] as SpannedCell;
                // Before the new spans are set, the cells covered by the new span of this anchor
                // get negative offsets that point back to it.
                for (int row = 0; row <= lastRow - firstRow; row++)
                {
                    for (int column = 0; column <= lastColumn - firstColumn; column++)
                    {
                        if (row == 0 && column == 0)
                        {
                            continue;
                        }
                        SpannedCell covered = grid.Children[cellIndex + row * columnCount + column] as SpannedCell;
                        // For an anchor at (1, 1) spanning 2x2, cell (1, 2) gets row value 0 and
                        // column value -1, and cell (2, 2) gets -1 and -1.
                        covered.Fragment = -row;
                        covered.Render = -column;
                    }
                }
                cell.Render = lastColumn - firstColumn + 1;
                cell.Fragment = lastRow - firstRow + 1;
                cell.Children.Add(nodes[n]);
                nodes[n].Parent = cell;
                // The two terms sum to the anchor cell's absolute left and top edges, so the node
                // ends up relative to its cell; a node at left 100 in a column starting at 100
                // gets left 0.
                PageLayoutBuilder.OffsetNode(nodes[n], -(((LayoutNode)grid).Bounds.Left + ((LayoutNode)cell).Bounds.Left), -(((LayoutNode)grid).Bounds.Top + ((LayoutNode)cell).Bounds.Top));
                nodes.RemoveAt(n);
            }
            this._grid = grid;
        }

        /// <summary>
        /// tolerance is the largest difference at which two edges count as one; WrapInGrid passes
        /// 0, so only identical edges merge.
        /// </summary>
        public static LayoutGrid BuildGrid(System.Collections.Generic.List<LayoutNode> nodes, int tolerance)
        {
            GridBuilder builder = new GridBuilder(nodes, tolerance);
            return builder.Grid;
        }

        public LayoutGrid Grid
        {
            get
            {
                return this._grid;
            }
        }

        public int[] RowEdges
        {
            get
            {
                return _rowEdges;
            }

            set
            {
                _rowEdges = value;
            }
        }

        public int[] ColumnEdges
        {
            get
            {
                return this._columnEdges;
            }

            set
            {
                this._columnEdges = value;
            }
        }
        /// <summary>
        /// Keeps edges sorted and inserts value only when no existing edge lies within the
        /// tolerance; ~index is the insertion point BinarySearch reports for a missing value.
        /// </summary>
        private void AddEdge(System.Collections.Generic.List<int> edges, int value)
        {
            int index = edges.BinarySearch(value, this._comparer);
            if (index < 0)
            {
                edges.Insert(~index, value);
            }
        }

        /// <summary>
        /// Returns the index of value or, when absent, of the nearest edge below it: edges [0, 100,
        /// 150] and value 120 give 1. A value below the first edge gives -1.
        /// </summary>
        private static int FindEdgeIndex(int[] edges, int value)
        {
            int index = System.Array.BinarySearch<int>(edges, value);
            if (index < 0)
            {
                index = ~index - 1;
            }
            return index;
        }

        private int FirstColumn(C1.Interop.Rect bounds)
        {
            return GridBuilder.FindEdgeIndex(this._columnEdges, (int)bounds.Left);
        }

        /// <summary>
        /// An edge equal to the right side starts the next column, so the index steps back: right
        /// 150 with edges [0, 100, 150] gives column 1, not 2.
        /// </summary>
        private int LastColumn(C1.Interop.Rect bounds)
        {
            int index = GridBuilder.FindEdgeIndex(this._columnEdges, (int)bounds.Right);
            if (this._columnEdges[index] == (int)bounds.Right)
            {
                index--;
            }
            return index;
        }
        private int FirstRow(C1.Interop.Rect bounds)
        {
            return GridBuilder.FindEdgeIndex(this.RowEdges, (int)bounds.Top);
        }

        /// <summary>
        /// Same rule as LastColumn, applied to the bottom edge.
        /// </summary>
        private int LastRow(C1.Interop.Rect bounds)
        {
            int index = GridBuilder.FindEdgeIndex(this.RowEdges, (int)bounds.Bottom);
            if (this.RowEdges[index] == (int)bounds.Bottom)
            {
                index--;
            }
            return index;
        }
        /// <summary>
        /// Treats ints within the tolerance as equal, so BinarySearch in AddEdge reports a nearby
        /// edge as a match; with tolerance 0 it orders by plain difference.
        /// </summary>
        private class ToleranceComparer : IComparer<int>
        {
            private int _tolerance;

            public ToleranceComparer(int tolerance = 0)
            {
                _tolerance = tolerance;
            }

            public int Compare(int x, int y)
            {
                int difference = x - y;
                if (System.Math.Abs(difference) <= _tolerance)
                {
                    return 0;
                }
                return difference;
            }
        }
    }
    /// <summary>
    /// KindFromTag casts integer Tag values to this enum; Invalid is -1 and the rest count up from
    /// 0.
    /// </summary>
    internal enum TagKind
    {
        Invalid = -1,
        None,
        Start,
        Middle,
        HeaderArea,
        FooterArea,
        Content,
        Sidebar,
        Column,
        Row,
        Cell,
        Group,
        Margin,
        Page
    }
    /// <summary>
    /// Grid is the first member and so the enum's default value.
    /// </summary>
    internal enum NodeKind
    {
        Grid,
        Span,
        Paragraph,
        Content,
        Empty,
        Header,
        Footer,
        Group,
        Break
    }
    /// <summary>
    /// Result of MeasureRowSpan or MeasureColumnSpan: how many sorted items form the run, and its
    /// length from the given offset.
    /// </summary>
    internal struct SpanRun
    {
        public int Count;
        public double Extent;
    }
    /// <summary>
    /// Orders by left edge only, with null before any node; equal lefts compare equal.
    /// </summary>
    private class LeftOrderComparer : IComparer<LayoutNode>
    {
        public int Compare(LayoutNode x, LayoutNode y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            return x.Bounds.Left.CompareTo(y.Bounds.Left);
        }
    }
    private class TopOrderComparer : IComparer<LayoutNode>
    {
        public int Compare(LayoutNode x, LayoutNode y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // On equal tops a zero-height node, such as a Break marker, is placed first, so a
            // break before a fragment sorts ahead of it.
            int result = x.Bounds.Top.CompareTo(y.Bounds.Top);
            if (result == 0)
            {
                if (x.Bounds.Height == 0.0)
                {
                    result = -1;
                }
                else if (y.Bounds.Height == 0.0)
                {
                    result = 1;
                }
            }
            return result;
        }
    }
}
