/*
 * Turns a tree of PageLayoutBuilder.LayoutNode objects into calls on abstract writer hooks that
 * derived RTF or DOCX exporters implement. NormalizeLayout rewrites a tree in place: it recurses
 * into children first, then wraps awkward render objects in Group nodes, turns backgrounds and
 * empty areas into grids or paragraph spacers, and adds spacer rows for top and bottom gaps.
 * ExportNode walks a tree depth-first, choosing a hook by render object type or, for nodes without
 * one, by node kind, and brackets bookmarked objects with BeginBookmark and EndBookmark. The Paged
 * and OpenXml flags decide pagination support and which ExportProvider is reported. Static helpers
 * measure gaps, compare child sizes and shift node bounds.
 */
#region using

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using C1.Interop;

#endregion

namespace C1.Document.Export
{
    /// <summary>
    /// A base class for RTF and DOCX export classes of 
    /// <see cref="Document"/> component C1.Document.4.dll.
    /// The export is performed in two steps:
    /// 1. The structure filter is applied to the RenderTree and as the result
    /// the flat structure is created.
    /// 2. Each object of the structure is traversed to create the result document.
    /// This algorithm is provided by derived classes.
    /// The export supports ranges of document pages (see <see cref="StructureFilter.ExportProvider"/>).
    /// </summary>
    public abstract class RtfStructureFilter : Export.StructureFilter
    {
        internal const bool LegacyShapeMode = false;
        internal const int TwipsPerPoint = 20; //coeff of the points transformation into the twips.
        /// <summary>
        /// With 20 twips per point and 1440 twips per inch, one inch is 72 points.
        /// </summary>
        internal const int TwipsPerInch = 1440; //twips in inch.

        #region Fields

        /// <summary>
        /// Backs Paged; defaults to false, so output is not paginated unless set.
        /// </summary>
        bool paged;
        bool _bShapesWord2007Compatible = false;
        bool _bOpenXml = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the result should be paginated.
        /// </summary>
        public bool Paged
        {
            get { return paged; }
            set { paged = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the result should be generated in OpenXml format.
        /// </summary>
        public bool OpenXml
        {
            get { return _bOpenXml; }
            set { _bOpenXml = value; }
        }

        /// <summary>
        /// Gets/sets whether shapes should be compatible with MS Word 2007.
        /// If true DocX shapes should be compatible with MS Word 2007
        /// </summary>
        public bool ShapesWord2007Compatible
        {
            get
            {
                // Without OpenXml the stored flag is ignored, so RTF output always sees false even
                // if the setter was called with true.
                if (!OpenXml)
                {
                    return false;
                }
                return _bShapesWord2007Compatible;
            }
            set { _bShapesWord2007Compatible = value; }
        }

        #endregion

        #region UnitConvertor

        /// <summary>
        /// Uses the document's MeasurementUnits as the source unit, so v must be expressed in those
        /// units.
        /// </summary>
        internal float ConvertToPoints(double v, double defaultValue)
        {
            return RtfStructureFilter.ConvertToPointsSafe(Document.MeasurementUnits,
                v, defaultValue);
        }

        /// <summary>
        /// Converts the <paramref name="v"/> to the points.
        /// </summary>
        internal static float ConvertToPointsSafe(UnitTypeEnum unit,
            double v, double defaultValue)
        {
            try
            {
                // NaN means the value is unset, so it skips conversion and falls through to
                // defaultValue.
                if (!double.IsNaN(v))
                {
                    return (float)Unit.Convert(v, unit, UnitTypeEnum.Point);
                }
            }
            catch { }

            // Reached for NaN input and for any exception from Unit.Convert, so callers never see
            // a conversion failure, only the default.
            return (float)defaultValue;
        }

        #endregion

        //---------------------------------------------
        #region Flat structure implementations

        internal abstract void BeginBookmark(string bookmark);
        internal abstract void EndBookmark(string bookmark);
        internal abstract void WriteBreak();
        internal abstract void ExportArea(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportSection(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportText(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportParagraph(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportPage(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportRtf(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportImage(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportOther(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportShape(RenderShape shape, C1.Interop.Rect bounds, RenderFragment fragment = null);
        internal abstract void ExportContainer(PageLayoutBuilder.LayoutNode node);
        internal abstract void ExportEmpty(PageLayoutBuilder.LayoutNode node);

        #endregion

        //---------------------------------------------

        #region Overridden

        /// <summary>
        /// Determines whether the end-user can do paginated export according to <see cref="MultiDocumentExportProvider.EnablePagination"/> property.
        /// </summary>
        /// <returns>True if <see cref="Paged"/>, otherwise False.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsPaginated()
        {
            // Pagination support depends only on the Paged flag.
            return paged;
        }

        /// <summary>
        /// Gets a value indicating that the exporter supports a given range of document pages 
        /// and therefore can do paginated export.
        /// </summary>
        /// <param name="rangeType">The range of document pages.</param>
        /// <returns>True if <see cref="Paged"/> equals True, otherwise False.</returns>
        public override bool CanExportRange(OutputRangeType rangeType)
        {
            // The range type is not inspected; every range is accepted exactly when Paged is true.
            return Paged;
        }

        /// <summary>
        /// Gets the object that identifies file exporter type.
        /// </summary>
        public override ExportProvider ExportProvider
        {
            get
            {
                // OpenXml picks the DOCX provider, otherwise the RTF provider is reported.
                return OpenXml ? ExportProvider.DocxExportProvider : ExportProvider.RtfExportProvider;
            }
        }

        #endregion

        #region CreateFlat

        internal virtual void ExportNode(PageLayoutBuilder.LayoutNode node)
        {
            RenderObject ro = node.Render;
            if (ro != null)
            {
                // The bookmark opens before the object's own hook runs and closes right after it,
                // before ExportChildren at the end, so child nodes are written outside the
                // bookmark.
                if (!string.IsNullOrEmpty(ro.Bookmark))
                {
                    BeginBookmark(ro.Bookmark);
                }

                // The first matching type test wins, so this order decides which hook runs for a
                // type that satisfies more than one test, e.g. RenderParagraph is tested before
                // RenderTextBase.
                if (ro is RenderArea)
                {
                    ExportArea(node);
                }
                else if (ro is RenderSection)
                {
                    ExportSection(node);
                }
                else if (ro is RenderParagraph)
                {
                    ExportParagraph(node);
                }
                else if (ro is RenderTextBase)
                {
                    ExportText(node);
                }
                else if (ro is RenderImage)
                {
                    ExportImage(node);
                }
                else if (ro is RenderRtf)
                {
                    ExportRtf(node);
                }
                else if (ro is RenderShape)
                {
                    // Shapes get their render object, bounds and fragment directly rather than the
                    // node.
                    ExportShape((RenderShape)ro, node.Bounds, node.Fragment);
                }
                else
                {
                    ExportOther(node);
                }

                if (!string.IsNullOrEmpty(ro.Bookmark))
                {
                    EndBookmark(ro.Bookmark);
                }
            }
            else
            {
                // A render-less Paragraph node is a spacer created by InsertSpacer or
                // NormalizeLayout, and it is written through ExportPage.
                if (node.Kind == PageLayoutBuilder.NodeKind.Paragraph)
                {
                    ExportPage(node);
                }
                else if (node.Kind == PageLayoutBuilder.NodeKind.Group)
                {
                    ExportContainer(node);
                    // Returns before ExportChildren, so ExportContainer is responsible for any
                    // children of a Group node.
                    return;
                }
                else if (node.Kind == PageLayoutBuilder.NodeKind.Grid)
                {
                    ExportEmpty(node);
                    // As with groups, a Grid node's children are left to ExportEmpty and are not
                    // walked here.
                    return;
                }
                else if (node.Kind == PageLayoutBuilder.NodeKind.Break)
                {
                    WriteBreak();
                }
            }
            // Reached by every render node and by render-less nodes other than Group and Grid,
            // including Break nodes and nodes of any other kind.
            ExportChildren(node);
        }

        internal virtual void ExportChildren(PageLayoutBuilder.LayoutNode node)
        {
            // Visits children in list order, so sibling output order matches their order in
            // Children.
            for (
                int i = 0;
                i < node.Children.Count;
                i++)
            {
                ExportNode(node.Children[i]);
            }
        }

        #endregion

        #region Helpers

        internal static bool IsLastChild(PageLayoutBuilder.LayoutNode t)
        {
            // Requires t.Parent to be non-null; a node that is the only child counts as last.
            return t.Parent.Children.IndexOf(t) == t.Parent.Children.Count - 1;
        }

        /// <summary>
        /// Adds, for each ancestor step, the gap between the parent's width and the node's right
        /// edge, stopping at the root or at a Span node. Example: right 80 in a parent 100 wide
        /// gives 20, and that parent's right 150 in a grandparent 200 wide adds 50, returning 70. A
        /// Span node itself returns 0.
        /// </summary>
        internal static double GetRightSpace(PageLayoutBuilder.LayoutNode t)
        {
            PageLayoutBuilder.LayoutNode p = t;
            double w = 0;
            while (p.Parent != null && p.Kind != PageLayoutBuilder.NodeKind.Span)
            {
                w += p.Parent.Bounds.Width - p.Bounds.Right;
                p = p.Parent;
            }
            return w;
        }

        internal static double GetTopSpace(PageLayoutBuilder.LayoutNode t)
        {
            PageLayoutBuilder.LayoutNode p = t;
            double h = 0;
            // Zero or negative top, a root node or a Span node yields 0.
            if (t.Bounds.Top > 0 && t.Parent != null && t.Kind != PageLayoutBuilder.NodeKind.Span)
            {
                double top = 0;
                foreach (PageLayoutBuilder.LayoutNode r in t.Parent.Children)
                {
                    // Only siblings listed before t count; their lowest bottom is the reference
                    // line.
                    if (r == t) break;
                    top = Math.Max(top, r.Bounds.Bottom);
                }
                // Example: earlier siblings ending at 10 and 25 with t at top 40 give 15; an
                // overlap with an earlier sibling gives a negative result.
                h = p.Bounds.Top - top;
            }
            return h;
        }

        /// <summary>
        /// Follows a chain of single-child nodes down from row and returns the first Grid on it; a
        /// null row, a node with zero or several children, or a chain that ends without a Grid
        /// returns null.
        /// </summary>
        internal static PageLayoutBuilder.LayoutNode FindLeafContent(PageLayoutBuilder.LayoutNode row)
        {
            PageLayoutBuilder.LayoutNode p = row;
            while (p != null && p.Kind != PageLayoutBuilder.NodeKind.Grid)
            {
                if (p.Children.Count != 1)
                {
                    return null;
                }
                p = p.Children[0];
            }
            if (p == null || p.Kind != PageLayoutBuilder.NodeKind.Grid)
            {
                return null;
            }
            return p;
        }

        /// <summary>
        /// Inserts a render-less Paragraph node with bounds b at position i of g, shifting later
        /// children one place right; ExportNode sends such nodes to ExportPage.
        /// </summary>
        internal static void InsertSpacer(PageLayoutBuilder.LayoutNode g, int i, C1.Interop.Rect b)
        {
            PageLayoutBuilder.LayoutNode r = new PageLayoutBuilder.LayoutNode(PageLayoutBuilder.NodeKind.Paragraph, b, g, null);
            g.Children.Insert(i, r);
        }

        /// <summary>
        /// Checks t itself as well as every ancestor, so a Group node counts as being within a
        /// container.
        /// </summary>
        internal static bool IsWithinContainer(PageLayoutBuilder.LayoutNode t)
        {
            PageLayoutBuilder.LayoutNode p = t;
            while (p != null)
            {
                if (p.Kind == PageLayoutBuilder.NodeKind.Group)
                    return true;
                p = p.Parent;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when g or any of its ancestors is already a Group, so wrapping happens only
        /// at the outermost level.
        /// </summary>
        internal static void WrapInContainer(PageLayoutBuilder.LayoutNode g, int i)
        {
            if (IsWithinContainer(g))
                return;

            PageLayoutBuilder.LayoutNode r = g.Children[i];
            C1.Interop.Rect b = r.Bounds;
            // The new group takes the child's old bounds and the child's old parent.
            PageLayoutBuilder.LayoutNode c = new PageLayoutBuilder.LayoutNode(PageLayoutBuilder.NodeKind.Group, b, r.Parent, null);
            
            // Moves the child so its coordinates become relative to the group: a child at Left 10,
            // Top 20 ends at 0, 0 inside a group placed at 10, 20.
            MoveNode(r, -b.Left, -b.Top);
            r.Parent = c;

            c.Children.Add(r);
            // The group takes the child's slot, so sibling order is unchanged.
            g.Children[i] = c;
        }

        internal static void NormalizeLayout(PageLayoutBuilder.LayoutNode t)
        {
            if (t.Render != null)
            {
                if (HasBorders(t.Render.Style))
                {
                    // w is the sum of the left and right border widths; when borders are visible
                    // but both widths are 0, nothing is moved.
                    double w = t.Render.Style.Borders.Left.Width + t.Render.Style.Borders.Right.Width;
                    if (w != 0)
                    {
                        // Shifts the node right by twice the combined border width and then passes
                        // -4 * w as the horizontal change to InflateRect.
                        PageLayoutBuilder.OffsetNode(t, 2 * w, 0);
                        t.Bounds = PageLayoutBuilder.InflateRect(t.Bounds, -4 * w, 0);
                    }
                }
            }

            // Children are normalized before the current child is examined, so replacements below
            // see already rewritten subtrees; t.Children[i] may be replaced inside this loop.
            for (int i = 0; i < t.Children.Count; i++)
            {
                PageLayoutBuilder.LayoutNode p = t.Children[i];
                NormalizeLayout(p);
                RenderObject src = p.Render;

                if ((src is RenderArea) || (src is RenderSection))
                {
                    if (src is RenderSection)
                    {
                        RenderObject w1 = ((RenderSection)src).PageLayouts.Default.Watermark;
                        // Only value or image watermarks are added; they become a Header node 30
                        // high and as wide as the section, whose Content child holds the watermark
                        // object.
                        if ((w1 is RenderValue) || (w1 is RenderImage))
                        {
                            PageLayoutBuilder.LayoutNode col;
                            PageLayoutBuilder.LayoutNode str;

                            col = new PageLayoutBuilder.LayoutNode(PageLayoutBuilder.NodeKind.Header, new C1.Interop.Rect(0, 0, p.Bounds.Width, 30), p, null);
                            str = new PageLayoutBuilder.LayoutNode(PageLayoutBuilder.NodeKind.Content, new C1.Interop.Rect(0, 0, p.Bounds.Width, 30), col, w1);
                            col.Children.Add(str);
                            p.Children.Add(col);
                        }
                    }

                    // HasBackground is also true for visible borders, so bordered areas go through
                    // this branch as well.
                    if (HasBackground(src.Style))
                    {
                        // A single Grid child simply takes over the area's style, and the area
                        // loses its render object and fragment so it is no longer exported as an
                        // area.
                        if (p.Children.Count == 1 && p.Children[0].Kind == PageLayoutBuilder.NodeKind.Grid)
                        {
                            p.Children[0].LayoutStyle = p.Render.Style;
                            p.Render = null;
                            p.Fragment = null;
                        }
                        else
                        {
                            // Otherwise a 1x1 grid replaces the area: LayoutStyle[0] receives the
                            // height, Kind[0] the width, and its bounds and parent are copied from
                            // the area.
                            PageLayoutBuilder.LayoutGrid set = new PageLayoutBuilder.LayoutGrid(1, 1, false);
                            set.LayoutStyle[0] = p.Bounds.Height;
                            set.Kind[0] = p.Bounds.Width;
                            ((PageLayoutBuilder.LayoutNode)set).Bounds = p.Bounds;
                            set.Parent = p.Parent;
                            ((PageLayoutBuilder.LayoutNode)set).LayoutStyle = p.Render.Style;

                            for (int j = 0; j < p.Children.Count; j++)
                            {
                                // The area's children move under the grid's first child, whose
                                // bounds start at the origin with the area's size, so child
                                // coordinates stay relative to the same corner.
                                p.Children[j].Parent = set.Children[0];
                            }
                            set.Children[0].Children.AddRange(p.Children);
                            set.Children[0].Bounds = new C1.Interop.Rect(0, 0, p.Bounds.Width, p.Bounds.Height);
                            t.Children[i] = set;
                        }
                    }
                    else if (p.Children.Count == 0)
                    {
                        // Only empty areas with positive height change; zero-height empty areas
                        // are left as they are.
                        if (p.Bounds.Height > 0)
                        {
                            int ind = p.Parent.Children.IndexOf(p);
                            // Looks for a grid to continue, starting at the preceding sibling and
                            // descending through its last children until a single-child chain
                            // leads to a Grid.
                            PageLayoutBuilder.LayoutNode college = ind > 0 ? p.Parent.Children[ind - 1] : null;
                            FindLeafContent(college);
                            while (college != null && (college.Children.Count > 0 && FindLeafContent(college) == null))
                                college = college.Children[college.Children.Count - 1];

                            college = FindLeafContent(college);

                            if (college == null || college.Kind != PageLayoutBuilder.NodeKind.Grid)
                            {
                                // For the first child with no grid found, the preceding sibling of
                                // t is tried instead, but only if it is a Grid of the same kind
                                // and style as t.
                                if (i == 0 && t.Parent != null)
                                {
                                    int index = t.Parent.Children.IndexOf(t);
                                    if (index > 0)
                                    {
                                        PageLayoutBuilder.LayoutNode col = t.Parent.Children[index - 1];
                                        if (t.IsSameKindAndStyle(col) && col.Kind == PageLayoutBuilder.NodeKind.Grid)
                                        {
                                            college = col;
                                        }
                                    }
                                }
                            }

                            if (college != null && college.Kind == PageLayoutBuilder.NodeKind.Grid)
                            {
                                PageLayoutBuilder.LayoutGrid set = (PageLayoutBuilder.LayoutGrid)college;
                                // The empty area becomes a one-row grid that takes its Kind from
                                // the found grid, has the area's height in LayoutStyle[0], and
                                // keeps the area's bounds, parent and layout style.
                                PageLayoutBuilder.LayoutGrid str = new PageLayoutBuilder.LayoutGrid(1, set.Fragment, false);
                                ((PageLayoutBuilder.LayoutNode)str).Bounds = p.Bounds;
                                str.Kind = set.Kind;
                                str.LayoutStyle[0] = p.Bounds.Height;
                                str.Parent = p.Parent;
                                ((PageLayoutBuilder.LayoutNode)str).LayoutStyle = p.LayoutStyle;
                                p.Parent.Children[ind] = str;
                            }
                            else
                            {
                                // With no grid to join, the area becomes a render-less Paragraph
                                // spacer that keeps the area's style.
                                p.LayoutStyle = p.Render.Style;
                                p.Kind = PageLayoutBuilder.NodeKind.Paragraph;
                                p.Render = null;
                                p.Fragment = null;
                            }
                        }
                    }
                }
                else if (src is RenderImage)
                {
                    // images are kept as they are
                }
                else if (src is RenderParagraph)
                {
                    RenderParagraph rp = (RenderParagraph)src;
                    // A paragraph whose first content item is a value with no text is wrapped in a
                    // Group.
                    if (rp.HasContent && rp.Content[0] is RenderParagraphValue && ((RenderParagraphValue)rp.Content[0]).TextContentLength == 0)
                    {
                        WrapInContainer(t, i);
                    }
                }
                else if (src is RenderRtf)
                {
                    // RTF objects with null or empty text are wrapped in a Group.
                    if (string.IsNullOrEmpty(((RenderRtf)src).Rtf))
                    {
                        WrapInContainer(t, i);
                    }
                }
                else if (src is RenderTextBase)
                {
                    RenderValue rv = src as RenderValue;
                    
                    // Rotated text (TextAngle above 0) and RenderValue objects whose Value is null
                    // are wrapped in a Group.
                    if (src.Style.TextAngle > 0 || (rv != null && rv.Value == null))
                    {
                        WrapInContainer(t, i);
                    }
                }
                else if (src is RenderShape)
                {
                    // Shapes are always wrapped, subject to the no-op rule of WrapInContainer for
                    // nodes already inside a Group.
                    WrapInContainer(t, i);
                }
                else if (src != null)
                {
                    // Any other render type is wrapped too; nodes without a render object are left
                    // unchanged.
                    WrapInContainer(t, i);
                }
            }

            #region Margin
            
            // Only stacked nodes get top spacers; the loop runs backwards so inserting at i shifts
            // only rows that were already handled.
            if (t.IsStacked) //SIMPLE BLOCK
            {
                //TOP
                for (int i = t.Children.Count - 1; i >= 0; i--)
                {
                    PageLayoutBuilder.LayoutNode row = t.Children[i];
                    
                    // Only Group rows and image rows have their top offset turned into a spacer.
                    if ((row.Kind == PageLayoutBuilder.NodeKind.Group) || (row.Render is RenderImage))
                    {
                        if (row.Bounds.Top > 0)
                        {
                            PageLayoutBuilder.LayoutNode prev = i > 0 ? t.Children[i - 1] : null;

                            if (prev != null && prev.Kind == PageLayoutBuilder.NodeKind.Paragraph && prev.Render == null)
                            {
                                //previous row is empty row - add the second empty row
                                MoveNode(prev, 0, row.Bounds.Top);
                            }
                            else
                            {
                                //create new empty row and insert it before the first not empty
                                InsertSpacer(t, i, new C1.Interop.Rect(0, row.Bounds.Top, row.Bounds.Width, 0));
                            }

                            // After the gap is moved into a spacer, the row is shifted up by its
                            // own top so it starts at 0.
                            MoveNode(row, 0, -row.Bounds.Top);
                        }
                    }
                }
            }

            //BOTTOM
            int k = t.Children.Count;
            
            if (k > 0)
            {
                // A bottom spacer is considered only for stacked nodes whose bottom lies below the
                // last child's bottom.
                if (t.Bounds.Bottom > t.Children[k - 1].Bounds.Bottom && t.IsStacked)
                {
                    //Sum height of all childs
                    double h = 0;
                    for (int i = 0; i < k; i++)
                        h += t.Children[i].Bounds.Bottom;
                    // h adds up the bottoms of all children; example: bottoms 20 and 30 give 50,
                    // and a node bottom of 80 appends a spacer built from a gap of 30.
                    if (h < t.Bounds.Bottom)
                    {
                        InsertSpacer(t, t.Children.Count, new C1.Interop.Rect(0, t.Bounds.Bottom - h, t.Bounds.Width, 0));
                    }
                }
            }

            #endregion
        }
        #endregion

        #region Transform functions

        //Moves each p rect for (x,y)
        internal static void OffsetNode(PageLayoutBuilder.LayoutNode p, C1.Interop.Point o)
        {
            // Bounds is read into a local, offset and assigned back, so the change reaches the
            // node whatever Rect's type semantics.
            C1.Interop.Rect r = p.Bounds;
            r.Offset(o.X, o.Y);
            p.Bounds = r;
        }

        //Moves each p rect for (x,y)
        internal static void MoveNode(PageLayoutBuilder.LayoutNode p, double x, double y)
        {
            // Same read-offset-write pattern as OffsetNode, taking separate x and y values.
            C1.Interop.Rect r = p.Bounds;
            r.Offset(x, y);
            p.Bounds = r;
        }

        //Borders
        static bool HasBorder(ILine line)
        {
            // A border counts only if it has positive width, a style other than None and a
            // non-zero alpha; any one failing hides it.
            return line.Width > 0
                && line.Style != LineStyleEnum.None
                && line.Color.A != 0;
        }

        /// <summary>
        /// True when any one of the four sides has a visible border.
        /// </summary>
        static bool HasBorders(Style s)
        {
            return HasBorder(s.Borders.Left)
                || HasBorder(s.Borders.Top)
                || HasBorder(s.Borders.Right)
                || HasBorder(s.Borders.Bottom);
        }

        internal static bool HasBackground(Style s)
        {
            // A null style has no background; otherwise a visible back color, any brush or any
            // visible border counts.
            if (s == null) return false;
            return s.BackColor.A != 0 || s.Brush != null || HasBorders(s);
        }

        internal static bool HasSameHeightChild(PageLayoutBuilder.LayoutNode p)
        {
            // True only for exactly one child whose height fits, within HeightMatches' tolerance.
            return p.Children.Count == 1 && HeightMatches(p.Bounds, p.Children[0].Bounds);
        }

        internal static bool HasSameWidthChild(PageLayoutBuilder.LayoutNode p)
        {
            // True only for exactly one child whose width fits, within WidthMatches' tolerance.
            return p.Children.Count == 1 && WidthMatches(p.Bounds, p.Children[0].Bounds);
        }

        internal static bool HeightMatches(C1.Interop.Rect r1, C1.Interop.Rect r2)
        {
            // Assumes the child's top offset is repeated below it; example: parent height 100,
            // child top 5 and height 90 gives 100 - 90 - 10 = 0, a match; the difference must stay
            // under 3.
            return Math.Abs(r1.Height - r2.Height - r2.Top * 2) < 3;
        }

        internal static bool WidthMatches(C1.Interop.Rect r1, C1.Interop.Rect r2)
        {
            // Horizontal counterpart of HeightMatches: parent width 100, child left 4 and width 90
            // gives 100 - 90 - 8 = 2, still under 3 and so a match.
            return Math.Abs(r1.Width - r2.Width - r2.Left * 2) < 3;
        }

        #endregion
    }
}
