/*
 * Defines the tree node used by the layout passes and two specialised nodes, a grid cell and a
 * grid. A node carries its source fragment and render object, its bounds, kind, a style, a stacked
 * flag, and parent and child links. The passes keep these links consistent by hand, and no
 * constructor adds the new node to its parent's Children. The cell and grid classes reuse
 * inherited member names with new properties of other types. The same name therefore reads the
 * base value through a LayoutNode reference and the derived value through a SpannedCell or
 * LayoutGrid reference.
 */
using System;
using System.Collections.Generic;

partial class PageLayoutBuilder
{
    internal class LayoutNode
    {
        private C1.Document.RenderObject _render;

        private C1.Document.RenderFragment _fragment;

        private C1.Interop.Rect _bounds;

        private NodeKind _kind;

        /// <summary>
        /// Set from a render style when LayoutColumns turns a whole node into a grid; compared by
        /// reference in IsSameKindAndStyle.
        /// </summary>
        private C1.Document.Style _layoutStyle;

        /// <summary>
        /// Written by StackVertically and read by WrapInGrid.
        /// </summary>
        private bool _isStacked;

        private LayoutNode _parent;

        private System.Collections.Generic.List<LayoutNode> _children;

        /// <summary>
        /// Empty kind with a fresh child list; SpannedCell and LayoutGrid run this constructor
        /// first through the implicit base call.
        /// </summary>
        public LayoutNode()
        {
             Kind = NodeKind.Empty;
             Children = new System.Collections.Generic.List<LayoutNode>();
             Parent = null;
             IsStacked = false;
        }
        /// <summary>
        /// Sets Parent but does not add the node to parent.Children; callers add it themselves, as
        /// AddFragment does for Break nodes.
        /// </summary>
        public LayoutNode(NodeKind kind, C1.Interop.Rect bounds, LayoutNode parent, C1.Document.RenderObject render = null)
        {
             Kind = kind;
             Bounds = bounds;
             Parent = parent;
             Render = render;
             Children = new System.Collections.Generic.List<LayoutNode>();
        }
        /// <summary>
        /// Chains to the parameterless constructor so Children exists. Kind comes from the render
        /// object's type: areas and sections use their Tag, paragraphs become Paragraph, the other
        /// listed types become Content, and anything else, including a null render, is Empty. The
        /// tests run in order, so a RenderParagraph is classified before the RenderTextBase test is
        /// reached.
        /// </summary>
        public LayoutNode(C1.Document.RenderFragment fragment) : this()
        {
            C1.Document.RenderObject render = fragment.RenderObject;
             Bounds = fragment.Bounds;
             Render = render;
             Fragment = fragment;
            NodeKind kind = NodeKind.Empty;
            if (render is C1.Document.RenderArea)
            {
                kind = KindFromTag(render.Tag);
            }
            else if (render is C1.Document.RenderSection)
            {
                kind = KindFromTag(render.Tag);
            }
            else if (render is C1.Document.RenderImage)
            {
                kind = NodeKind.Content;
            }
            else if (render is C1.Document.RenderParagraph)
            {
                kind = NodeKind.Paragraph;
            }
            else if (render is C1.Document.RenderRtf)
            {
                kind = NodeKind.Content;
            }
            else if (render is C1.Document.RenderTextBase)
            {
                kind = NodeKind.Content;
            }
            else if (render is C1.Document.RenderShape)
            {
                kind = NodeKind.Content;
            }
            else if (render is C1.Document.RenderBarCode)
            {
                kind = NodeKind.Content;
            }
            else
            {
                kind = NodeKind.Empty;
            }
             Kind = kind;
        }

        /// <summary>
        /// Only a boxed int Tag is read, cast to TagKind. HeaderArea and FooterArea map to Header
        /// and Footer; any other value, or a non-int tag, gives Empty.
        /// </summary>
        private NodeKind KindFromTag(object tag)
        {
            if (tag != null && tag is int)
            {
                TagKind tagKind = (TagKind)(int)tag;
                if (tagKind == TagKind.HeaderArea)
                {
                    return NodeKind.Header;
                }
                if (tagKind == TagKind.FooterArea)
                {
                    return NodeKind.Footer;
                }
            }

            return NodeKind.Empty;
        }

        public C1.Document.RenderObject Render
        {
            get
            {
                return _render;
            }
            set
            {
                _render = value;
            }
        }

        public C1.Document.RenderFragment Fragment
        {
            get
            {
                return _fragment;
            }
            set
            {
                _fragment = value;
            }
        }

        public C1.Interop.Rect Bounds
        {
            get
            {
                return _bounds;
            }
            set
            {
                _bounds = value;
            }
        }

        public NodeKind Kind
        {
            get
            {
                return _kind;
            }
            set
            {
                _kind = value;
            }
        }

        public C1.Document.Style LayoutStyle
        {
            get
            {
                return _layoutStyle;
            }
            set
            {
                _layoutStyle = value;
            }
        }

        public bool IsStacked
        {
            get
            {
                return _isStacked;
            }
            set
            {
                _isStacked = value;
            }
        }

        public LayoutNode Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public System.Collections.Generic.List<LayoutNode> Children
        {
            get
            {
                return _children;
            }
            set
            {
                _children = value;
            }
        }

        /// <summary>
        /// Checks each pair of children once, since j starts after i, and stops at the first
        /// intersecting pair; with fewer than two children it returns false.
        /// </summary>
        public virtual bool HasOverlap()
        {
            bool overlap = false;
            for (int i = 0; i < Children.Count && !overlap; i++)
            {
                C1.Interop.Rect bounds = Children[i].Bounds;
                for (int j = i + 1; j < Children.Count && !overlap; j++)
                {
                    overlap = bounds.IntersectsWith(Children[j].Bounds);
                }
            }

            return overlap;
        }
        /// <summary>
        /// The object casts make this a reference comparison, so two separate style instances never
        /// match even if their settings agree.
        /// </summary>
        public bool IsSameKindAndStyle(LayoutNode other)
        {
            if (Kind != other.Kind)
            {
                return false;
            }
            if ((object)LayoutStyle != (object)other.LayoutStyle)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// One cell of a LayoutGrid. Render and Fragment hide the base members as int column span and
    /// row span. GridBuilder stores zero or negative values in covered cells to point back to the
    /// spanning cell.
    /// </summary>
    internal class SpannedCell : LayoutNode
    {
        private int _columnSpan;

        private int _rowSpan;

        /// <summary>
        /// Render and Fragment here set the int spans; the base render and fragment stay null.
        /// </summary>
        public SpannedCell(int columnSpan = 1, int rowSpan = 1)
        {
             Kind = NodeKind.Span;
             Render = columnSpan;
             Fragment = rowSpan;
        }

        public new int Render
        {
            get
            {
                return _columnSpan;
            }
            set
            {
                _columnSpan = value;
            }
        }

        public new int Fragment
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                _rowSpan = value;
            }
        }

        /// <summary>
        /// True for any cell that is not a plain 1x1 cell. Covered cells are also true, since their
        /// spans are zero or negative.
        /// </summary>
        public new bool Bounds
        {
            get
            {
                return Render != 1 || !(Fragment == 1);
            }
        }
    }
    /// <summary>
    /// Hides base members with grid data: Render is the column-layout flag, Fragment the column
    /// count, Bounds the row count, Kind the column widths, LayoutStyle the row heights and
    /// IsStacked the per-row styles. The grid's own rectangle and NodeKind are reached through base
    /// or a LayoutNode cast.
    /// </summary>
    internal class LayoutGrid : LayoutNode
    {
        private bool _isColumnLayout;

        private int _columnCount;

        private int _rowCount;

        private double[] _columnWidths;

        private double[] _rowHeights;

        private C1.Document.Style[] _rowStyles;

        /// <summary>
        /// Cells are stored row-major, with cell (row, column) at row * columnCount + column, each
        /// 1x1 and parented to the grid. base.Kind is needed because Kind on this class is the
        /// width array. Widths and heights start at 0 and row styles at null.
        /// </summary>
        public LayoutGrid(int rowCount, int columnCount, bool isColumnLayout = false)
        {
             base.Kind = NodeKind.Grid;
             Bounds = rowCount;
             Fragment = columnCount;
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    SpannedCell cell = new SpannedCell(1, 1);
                    cell.Parent = this;
                     Children.Add(cell);
                }
            }

             Kind = new double[columnCount];
             LayoutStyle = new double[rowCount];
             IsStacked = new C1.Document.Style[rowCount];
             Render = isColumnLayout;
        }

        public new bool Render
        {
            get
            {
                return _isColumnLayout;
            }

            private set
            {
                _isColumnLayout = value;
            }
        }

        public new int Fragment
        {
            get
            {
                return _columnCount;
            }

            internal set
            {
                _columnCount = value;
            }
        }

        public new int Bounds
        {
            get
            {
                return _rowCount;
            }

            internal set
            {
                _rowCount = value;
            }
        }

        public new double[] Kind
        {
            get
            {
                return _columnWidths;
            }

            internal set
            {
                _columnWidths = value;
            }
        }

        public new double[] LayoutStyle
        {
            get
            {
                return _rowHeights;
            }

            internal set
            {
                _rowHeights = value;
            }
        }

        public new C1.Document.Style[] IsStacked
        {
            get
            {
                return _rowStyles;
            }

            internal set
            {
                _rowStyles = value;
            }
        }

        /// <summary>
        /// Grids match only with the same column count, the same Parent instance and exactly equal
        /// column widths; row counts may differ.
        /// </summary>
        public static bool HaveSameShape(LayoutGrid first, LayoutGrid second)
        {
            if (first == null || second == null)
            {
                return false;
            }
            if (first.Fragment != second.Fragment || (object)first.Parent != (object)second.Parent)
            {
                return false;
            }
            for (int column = 0; column < first.Fragment; column++)
            {
                if (first.Kind[column] != second.Kind[column])
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Appends other's rows below this grid's. Both grids have the same column count, so
        /// appending other's cells keeps the row-major order. Row heights and styles are
        /// concatenated, e.g. heights [20] and [30] give [20, 30]. The grid's rectangle is then
        /// passed to InflateRect with the difference of the two bottoms. other is not removed from
        /// its parent here.
        /// </summary>
        public bool MergeRows(LayoutGrid other)
        {
            if (!HaveSameShape(this, other))
            {
                return false;
            }
            int rowCount = Bounds;
             Bounds += other.Bounds;
            double[] rowHeights = new double[Bounds];
            C1.Document.Style[] rowStyles = new C1.Document.Style[Bounds];
            for (int i = 0; i < other.Children.Count; i++)
            {
                // Cells are reparented before being appended, so no moved cell still points at
                // other.
                other.Children[i].Parent = this;
            }

             Children.AddRange(other.Children);
            LayoutStyle.CopyTo(rowHeights, 0);
            other.LayoutStyle.CopyTo(rowHeights, rowCount);
            IsStacked.CopyTo(rowStyles, 0);
            other.IsStacked.CopyTo(rowStyles, rowCount);
             LayoutStyle = rowHeights;
             IsStacked = rowStyles;
             base.Bounds = PageLayoutBuilder.InflateRect(base.Bounds, 0.0, ((LayoutNode)other).Bounds.Bottom - base.Bounds.Bottom);
            return true;
        }
    }
}
