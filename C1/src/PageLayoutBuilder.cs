/*
 * Turns the render fragments of one page into a tree of LayoutNode objects, then reshapes that
 * tree through a fixed series of recursive passes. Items are nested inside enclosing shapes,
 * overlapping items are grouped, redundant single-child containers are dropped, side-by-side items
 * become column grids, equal adjacent grids are merged, vertical gaps are closed, and children
 * that do not stack are laid out on a grid. Every pass starts at Root and rewrites Children,
 * Parent and Bounds in place, often rebasing positions to a new container's top-left. The shared
 * comparers supply the top-first and left-first orders the passes sort by.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal partial class PageLayoutBuilder
{
    private LayoutNode _root;

    private TopOrderComparer _topComparer;

    private LeftOrderComparer _leftComparer;

    /// <summary>
    /// Root is an Empty node covering the page inside its margins. A width of 600 with left and
    /// right margins of 50 gives left 50 and width 500, and the height is reduced by the top and
    /// bottom margins the same way. Without page settings it uses a default rect.
    /// </summary>
    private PageLayoutBuilder(C1.Document.Export.ExportFilter filter)
    {
        C1.Document.C1PageSettings settings = filter.PageSettings;
        C1.Interop.Rect bounds;
        if (settings == null)
        {
            bounds = default(C1.Interop.Rect);
        }
        else
        {
            bounds = new C1.Interop.Rect(settings.LeftMargin.Value, settings.TopMargin.Value, settings.Width.Value - settings.RightMargin.Value - settings.LeftMargin.Value, settings.Height.Value - settings.BottomMargin.Value - settings.TopMargin.Value);
        }
        _root = new LayoutNode(NodeKind.Empty, bounds, null);
        _topComparer = new TopOrderComparer();
        _leftComparer = new LeftOrderComparer();
    }

    public LayoutNode Root
    {
        get
        {
            return _root;
        }
    }

    /// <summary>
    /// The order matters. Shapes claim their contained siblings before overlaps are grouped, so
    /// content lying on a shape is not merged into a group with it. LayoutColumns and
    /// StackVertically return at Group nodes, so the groups formed earlier keep their members in
    /// place. MergeCompatibleSiblings only sees the grids LayoutColumns created, and WrapInGrid
    /// reads the IsStacked flags that StackVertically sets.
    /// </summary>
    internal static PageLayoutBuilder Build(C1.Document.Export.ExportFilter filter, C1.Document.C1Page page)
    {
        PageLayoutBuilder builder = new PageLayoutBuilder(filter);

        foreach (C1.Document.RenderFragment fragment in page.Fragments)
        {
            builder.AddFragment(fragment, builder.Root);
        }
        builder.AttachShapes(builder.Root);
        builder.ResolveOverlaps(builder.Root);
        builder.CollapseSingleChild(builder.Root);
        builder.LayoutColumns(builder.Root);
        builder.MergeCompatibleSiblings(builder.Root);
        builder.StackVertically(builder.Root);
        builder.WrapInGrid(builder.Root);
        return builder;
    }

    /// <summary>
    /// Works depth first, so the tree mirrors the fragment nesting. Breaks become zero-size Break
    /// nodes at the fragment's top-left (before) or bottom-left (after). A leading break is skipped
    /// when parent has no children yet. It is added before the empty-bounds check, so it stays even
    /// when the fragment and its descendants are dropped.
    /// </summary>
    public void AddFragment(C1.Document.RenderFragment fragment, LayoutNode parent)
    {
        C1.Document.RenderObject render = fragment.RenderObject;
        if (HasBreakBefore(render) && parent != null && parent.Children.Count > 0)
        {
            LayoutNode breakBefore = new LayoutNode(NodeKind.Break, new C1.Interop.Rect(fragment.Bounds.Left, fragment.Bounds.Top, 0.0, 0.0), parent);
            parent.Children.Add(breakBefore);
        }
        LayoutNode node = new LayoutNode(fragment);
        if (node.Bounds.IsEmpty)
        {
            return;
        }

        node.Parent = parent;
        if (parent != null)
        {
            parent.Children.Add(node);
        }

        if (fragment.ChildFragments != null)
        {
            foreach (C1.Document.RenderFragment child in fragment.ChildFragments)
            {
                AddFragment(child, node);
            }
        }

        if (HasBreakAfter(render) && parent != null)
        {
            LayoutNode breakAfter = new LayoutNode(NodeKind.Break, new C1.Interop.Rect(fragment.Bounds.Left, fragment.Bounds.Bottom, 0.0, 0.0), parent);
            parent.Children.Add(breakAfter);
        }
    }
    /// <summary>
    /// Post-order. A node is spliced out only when it and its parent are both Empty nodes with
    /// exactly one child and it has an unfilled render. Its child then takes its place and is
    /// shifted by the removed node's top-left.
    /// </summary>
    public void CollapseSingleChild(LayoutNode node)
    {
        for (int i = 0; i < node.Children.Count; i++)
        {
            CollapseSingleChild(node.Children[i]);
        }
        if (CanCollapse(node))
        {
            LayoutNode parent = node.Parent;
            // Clear removes only this node, since CanCollapse required the parent to have exactly
            // one child.
            parent.Children.Clear();
            LayoutNode child = node.Children[0];
            parent.Children.Add(child);
            child.Parent = parent;
            if (node.Bounds.Top != 0.0 || node.Bounds.Left != 0.0)
            {
                OffsetNode(child, node.Bounds.Left, node.Bounds.Top);
            }
        }
    }

    /// <summary>
    /// Appends the child at index to target and removes it from source; target takes the child's
    /// old parent only if it has none. RemoveAt shifts later children down, so callers either walk
    /// indices from highest to lowest or keep taking index 0.
    /// </summary>
    private void MoveChild(LayoutNode source, int index, LayoutNode target)
    {
        LayoutNode child = source.Children[index];
        if (target.Parent == null)
        {
            target.Parent = child.Parent;
        }
        child.Parent = target;
        target.Children.Add(child);
        source.Children.RemoveAt(index);
    }
    /// <summary>
    /// Each rect is shifted by half of min(size, 2) and passed to InflateRect with the negated
    /// amount, so overlap is judged on adjusted rather than raw bounds. A pair where either
    /// adjusted rect is empty never merges. On overlap the lower-index child becomes, or already
    /// is, a Group, and its bounds grow to the union. The other child, or that group's members,
    /// then move into it, shrinking node.Children by one.
    /// </summary>
    private bool MergeIfOverlapping(LayoutNode node, int first, int second)
    {
        C1.Interop.Rect firstBounds = node.Children[first].Bounds;
        C1.Interop.Rect secondBounds = node.Children[second].Bounds;
        double dx = Math.Min(firstBounds.Width, 2.0);
        double dy = Math.Min(firstBounds.Height, 2.0);
        firstBounds = OffsetRect(firstBounds, dx / 2.0, dy / 2.0);
        firstBounds = InflateRect(firstBounds, -dx, -dy);
        dx = Math.Min(secondBounds.Width, 2.0);
        dy = Math.Min(secondBounds.Height, 2.0);
        secondBounds = OffsetRect(secondBounds, dx / 2.0, dy / 2.0);
        secondBounds = InflateRect(secondBounds, -dx, -dy);
        if (!firstBounds.IntersectsWith(secondBounds) || firstBounds.IsEmpty || secondBounds.IsEmpty)
        {
            return false;
        }
        // Making first the lower index keeps it valid after the entry at second is removed.
        if (first > second)
        {
            first ^= second;
            second ^= first;
            first ^= second;
        }
        LayoutNode group = node.Children[first];
        if (group.Kind != NodeKind.Group)
        {
            LayoutNode newGroup = new LayoutNode(NodeKind.Group, group.Bounds, group.Parent);
            newGroup.Children.Add(group);
            group.Parent = newGroup;
            node.Children[first] = newGroup;
            group = newGroup;
        }
        group.Bounds = UnionRect(group.Bounds, node.Children[second].Bounds);
        // An absorbed group is emptied into this one and its shell dropped, so groups do not nest
        // here.
        if (node.Children[second].Kind == NodeKind.Group)
        {
            while (node.Children[second].Children.Count > 0)
            {
                MoveChild(node.Children[second], 0, group);
            }
            node.Children.RemoveAt(second);
        }
        else
        {
            MoveChild(node, second, group);
        }

        return true;
    }
    public void ResolveOverlaps(LayoutNode node)
    {
        int index;
        for (int i = 0; i < node.Children.Count; i++)
        {
            ResolveOverlaps(node.Children[i]);
        }
        index = 0;
        for (; index < node.Children.Count; index++)
        {
            int merged = -1;
            for (int other = index + 1; other < node.Children.Count; other++)
            {
                // After a merge the list has shrunk and the group has grown, so other is reset to
                // -1 and the scan restarts from the first child, skipping the index just merged. A
                // merge with child 0 does not restart the scan.
                if (index != other && merged != other && MergeIfOverlapping(node, index, other) && other != 0)
                {
                    merged = other;
                    other = -1;
                }
            }
        }
        // Members are rebased to their group's top-left only after all merging, because merging
        // compares and unions bounds in node's coordinates.
        index = 0;
        for (; index < node.Children.Count; index++)
        {
            if (node.Children[index].Kind == NodeKind.Group)
            {
                LayoutNode group = node.Children[index];
                for (int k = 0; k < group.Children.Count; k++)
                {
                    OffsetNode(group.Children[k], 0.0 - group.Bounds.Left, 0.0 - group.Bounds.Top);
                }
            }
        }
    }


    internal static void TranslateNegative(LayoutNode node, C1.Interop.Point offset)
    {
        node.Bounds = OffsetRect(node.Bounds, 0.0 - offset.X, 0.0 - offset.Y);
    }

    internal static void OffsetNode(LayoutNode node, double dx, double dy)
    {
        node.Bounds = OffsetRect(node.Bounds, dx, dy);
    }

    internal static C1.Interop.Rect OffsetRect(C1.Interop.Rect rect, double dx, double dy)
    {
        rect.Offset(dx, dy);
        return rect;
    }

    /// <summary>
    /// dx and dy become the last two arguments of Rect.Inflate, with zero for the first two.
    /// </summary>
    internal static C1.Interop.Rect InflateRect(C1.Interop.Rect rect, double dx, double dy)
    {
        rect.Inflate(0.0, 0.0, dx, dy);
        return rect;
    }

    internal static C1.Interop.Rect UnionRect(C1.Interop.Rect first, C1.Interop.Rect second)
    {
        first = C1.Interop.Rect.Union(first, second);

        return first;
    }

    /// <summary>
    /// For each shape fragment among node's children, every sibling whose bounds lie inside the
    /// shape is rebased to the shape's top-left and moved into it. Indices are collected in
    /// ascending order and moved from the highest, so each removal leaves the rest valid. Recursion
    /// runs after the whole level, so moved nodes are visited inside their new shape.
    /// </summary>
    public void AttachShapes(LayoutNode node)
    {
        for (int i = 0; i < node.Children.Count; i++)
        {
            LayoutNode shape = node.Children[i];
            if (shape.Fragment is C1.Document.RenderShapeFragment)
            {
                System.Collections.Generic.List<int> contained = new System.Collections.Generic.List<int>();
                for (int j = 0; j < node.Children.Count; j++)
                {
                    if (i != j && shape.Bounds.Contains(node.Children[j].Bounds))
                    {
                        contained.Add(j);
                    }
                }
                for (int k = contained.Count - 1; k >= 0; k--)
                {
                    OffsetNode(node.Children[contained[k]], 0.0 - shape.Bounds.Left, 0.0 - shape.Bounds.Top);
                    MoveChild(node, contained[k], shape);
                }
                // An unfilled shape that received children keeps only its bounds and acts as a
                // plain container.
                if (contained.Count > 0 && shape.Render != null && !HasFill(shape.Render.Style))
                {
                    shape.Fragment = null;
                    shape.Render = null;
                }
            }
        }
        for (int i = 0; i < node.Children.Count; i++)
        {
            AttachShapes(node.Children[i]);
        }
    }

    private static bool HasBreakBefore(C1.Document.RenderObject render)
    {
        if (render == null)
        {
            return false;
        }
        C1.Document.LayoutBreak layoutBreak = render.LayoutBreak;
        switch (layoutBreak)
        {
            case C1.Document.LayoutBreak.Before:
            case C1.Document.LayoutBreak.BeforeAndAfter:
            case C1.Document.LayoutBreak.PageBefore:
            case C1.Document.LayoutBreak.PageBeforeAndAfter:
                return true;
        }

        return false;
    }

    private static bool HasBreakAfter(C1.Document.RenderObject render)
    {
        if (render == null)
        {
            return false;
        }
        C1.Document.LayoutBreak layoutBreak = render.LayoutBreak;
        return layoutBreak == C1.Document.LayoutBreak.After || layoutBreak == C1.Document.LayoutBreak.BeforeAndAfter || layoutBreak == C1.Document.LayoutBreak.PageAfter || layoutBreak == C1.Document.LayoutBreak.PageBeforeAndAfter;
    }

    /// <summary>
    /// A null style counts as filled, so such nodes are neither collapsed nor stripped of their
    /// render. Otherwise a back colour with nonzero alpha or any brush counts as a fill.
    /// </summary>
    private bool HasFill(C1.Document.Style style)
    {
        if (style == null)
        {
            return true;
        }

        return style.BackColor.A != 0 || style.Brush != null;
    }
    private bool IsSingleChildContainer(LayoutNode node)
    {
        return node != null && node.Kind == NodeKind.Empty && node.Children.Count == 1;
    }
    /// <summary>
    /// Requiring node.Render keeps nodes whose render AttachShapes has already cleared.
    /// </summary>
    private bool CanCollapse(LayoutNode node)
    {
        LayoutNode parent = node.Parent;
        if (IsSingleChildContainer(parent) && IsSingleChildContainer(node) && node.Render != null && !HasFill(node.Render.Style))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Walks backwards so a run of equal adjacent grids folds into the first: with A, B, C, B
    /// absorbs C, then A absorbs B, keeping rows in A, B, C order. Children are typed LayoutNode
    /// here, so Kind is the base NodeKind and not a grid's width array.
    /// </summary>
    public void MergeCompatibleSiblings(LayoutNode node)
    {

        System.Collections.Generic.List<LayoutNode> children = node.Children;
        for (int i = children.Count - 1; i > 0; i--)
        {
            if (children[i].Kind == NodeKind.Grid && children[i - 1].Kind == NodeKind.Grid)
            {
                LayoutNode previous = children[i - 1];
                LayoutNode current = children[i];
                if (((LayoutGrid)previous).MergeRows((LayoutGrid)current))
                {
                    children.RemoveAt(i);
                }
            }
        }
        for (int i = 0; i < children.Count; i++)
        {
            MergeCompatibleSiblings(children[i]);
        }
    }

    /// <summary>
    /// Post-order over nodes that are not groups or grids. Children sorted by top are cut into
    /// horizontal bands. A band of two or more items is replaced by a one-row LayoutGrid with one
    /// cell per column, and top advances by each band's extent. Example: tops/heights 0/20, 5/30
    /// and 40/10 give a two-item band of extent 35, then a single-item band of extent 50 - 35 = 15.
    /// </summary>
    public void LayoutColumns(LayoutNode node)
    {
        if (node.Kind == NodeKind.Group || node.Kind == NodeKind.Grid)
        {
            return;
        }
        for (int i = 0; i < node.Children.Count; i++)
        {
            LayoutColumns(node.Children[i]);
        }
        if (node.Children.Count < 2)
        {
            return;
        }
        node.Children.Sort(_topComparer);
        double top = 0.0;
        for (int i = 0; i < node.Children.Count; i++)
        {
            SpanRun rowRun = MeasureRowSpan(node.Children, i, top);
            if (rowRun.Count > 1)
            {
                bool fillsNode = false;
                // A band holding every child takes the node's full height instead of the measured
                // one.
                if (rowRun.Count == node.Children.Count)
                {
                    fillsNode = true;
                    rowRun.Extent = node.Bounds.Height;
                }
                System.Collections.Generic.List<LayoutNode> rowItems = new System.Collections.Generic.List<LayoutNode>();
                for (int k = 0; k < rowRun.Count; k++)
                {
                    rowItems.Add(node.Children[i + k]);
                }
                double gridTop = top;
                // The grid is later inserted at index i, so the next iteration continues after it.
                node.Children.RemoveRange(i, rowRun.Count);
                rowItems.Sort(_leftComparer);
                double gridLeft = rowItems[0].Bounds.Left;
                double gridWidth = rowItems[rowItems.Count - 1].Bounds.Right - gridLeft;
                System.Collections.Generic.List<LayoutNode> columns = new System.Collections.Generic.List<LayoutNode>();
                System.Collections.Generic.List<double> columnWidths = new System.Collections.Generic.List<double>();
                double left = 0.0;
                // rowItems is consumed from the front: RemoveRange and c-- keep c at 0. Items
                // spanning 0-100 and 120-200 give widths 110, up to the midpoint of the gap, and
                // 90.
                for (int c = 0; c < rowItems.Count; c++)
                {
                    SpanRun columnRun = MeasureColumnSpan(rowItems, c, left);
                    columnWidths.Add(columnRun.Extent);
                    LayoutNode column = new LayoutNode();
                    for (int k = 0; k < columnRun.Count; k++)
                    {
                        column.Children.Add(rowItems[c + k]);
                        OffsetNode(rowItems[c + k], 0.0 - left, 0.0 - top);
                    }
                    left += columnRun.Extent;
                    rowItems.RemoveRange(c, columnRun.Count);
                    c--;
                    columns.Add(column);
                }
                LayoutGrid grid = new LayoutGrid(1, columns.Count, true);
                ((LayoutNode)grid).Bounds = new C1.Interop.Rect(gridLeft, gridTop, gridWidth, rowRun.Extent);
                for (int k = 0; k < columns.Count; k++)
                {
                    grid.Children[k].Children.AddRange(columns[k].Children);
                }

                if (fillsNode && node.Parent != null)
                {
                    // IndexOf finds node itself, so node's own render style moves to the grid and
                    // node's render and fragment are cleared.
                    int index = node.Parent.Children.IndexOf(node);
                    if (node.Parent.Children[index].Render != null)
                    {
                        ((LayoutNode)grid).LayoutStyle = node.Parent.Children[index].Render.Style;
                    }
                    node.Parent.Children[index].Render = null;
                    node.Parent.Children[index].Fragment = null;
                }
                grid.Parent = node;
                node.Children.Insert(i, (LayoutNode)grid);
                // Through a LayoutGrid reference, LayoutStyle and Kind are the row-height and
                // column-width arrays.
                grid.LayoutStyle[0] = rowRun.Extent;
                double cellLeft = 0.0;
                for (int k = 0; k < grid.Children.Count; k++)
                {
                    grid.Kind[k] = columnWidths[k];
                    grid.Children[k].Bounds = new C1.Interop.Rect(cellLeft, 0.0, columnWidths[k], rowRun.Extent);
                    cellLeft += columnWidths[k];
                    for (int m = 0; m < grid.Children[k].Children.Count; m++)
                    {
                        grid.Children[k].Children[m].Parent = grid.Children[k];
                    }
                }
                // Only multi-column grids recurse into cells holding several items; cells are Span
                // nodes, so LayoutColumns does not skip them.
                if (grid.Children.Count > 1)
                {
                    for (int k = 0; k < grid.Children.Count; k++)
                    {
                        if (grid.Children[k].Children.Count > 1)
                        {
                            LayoutColumns(grid.Children[k]);
                        }
                    }
                }
            }
            top += rowRun.Extent;
        }
    }


    /// <summary>
    /// Post-order, skipping groups entirely and grids after their children. A node is stacked only
    /// if, sorted by top, no child starts above the previous child's bottom. Gaps are then closed,
    /// so children at 0-20 and 30-50 end at 0-20 and 20-40, while the first child keeps its place.
    /// Unstacked nodes are left as they are for WrapInGrid.
    /// </summary>
    public void StackVertically(LayoutNode node)
    {
        if (node.Kind == NodeKind.Group)
        {
            return;
        }
        for (int i = 0; i < node.Children.Count; i++)
        {
            StackVertically(node.Children[i]);
        }
        if (node.Kind == NodeKind.Grid)
        {
            return;
        }
        node.Children.Sort(_topComparer);
        node.IsStacked = true;
        for (int i = node.Children.Count - 1; i > 0; i--)
        {
            if (node.Children[i].Bounds.Top < node.Children[i - 1].Bounds.Bottom)
            {
                node.IsStacked = false;
            }
        }
        if (!node.IsStacked)
        {
            return;
        }
        // Works from the top down, so each child is moved against its predecessor's already
        // moved bottom.
        for (int i = 1; i < node.Children.Count; i++)
        {
            C1.Interop.Rect previous = node.Children[i - 1].Bounds;
            C1.Interop.Rect current = node.Children[i].Bounds;
            if (current.Top >= previous.Bottom)
            {
                OffsetNode(node.Children[i], 0.0, previous.Bottom - current.Top);
            }
            else
            {
                node.IsStacked = false;
            }
        }
    }
    /// <summary>
    /// Wraps each child that is neither grid nor group, is not stacked and has several children.
    /// BuildGrid removes every node from the list it gets, so child.Children ends up holding just
    /// the new grid. The node passed in is recursed through but never wrapped itself.
    /// </summary>
    public void WrapInGrid(LayoutNode node)
    {
        if (node.Kind == NodeKind.Group)
        {
            return;
        }
        for (int i = 0; i < node.Children.Count; i++)
        {
            LayoutNode child = node.Children[i];
            WrapInGrid(child);
            if (child.Kind != NodeKind.Grid && child.Kind != NodeKind.Group && !child.IsStacked && child.Children.Count > 1)
            {
                LayoutGrid grid = GridBuilder.BuildGrid(child.Children, 0);
                child.Children.Add(grid);
            }
        }
    }
    /// <summary>
    /// Needs nodes sorted by left. Counts the items from start whose left lies before the running
    /// right edge. The run then ends at the midpoint of the gap to the next item, or at its own
    /// right edge when it is last. Extent is measured from offset.
    /// </summary>
    private SpanRun MeasureColumnSpan(System.Collections.Generic.List<LayoutNode> nodes, int start, double offset)
    {
        double right = nodes[start].Bounds.Right;
        int end = start + 1;
        while (end < nodes.Count && nodes[end].Bounds.Left < right)
        {
            if (nodes[end].Bounds.Right > right)
            {
                right = nodes[end].Bounds.Right;
            }
            end++;
        }
        SpanRun run;
        run.Count = end - start;
        if (end < nodes.Count)
        {
            right = (right + nodes[end].Bounds.Left) / 2.0;
        }
        run.Extent = right - offset;
        return run;
    }
    /// <summary>
    /// Needs nodes sorted by top. Items join while their top lies more than 1 unit above the
    /// running bottom, so items touching or overlapping by at most 1 start a new band. Extent runs
    /// from offset to the lowest bottom, with no midpoint step.
    /// </summary>
    private SpanRun MeasureRowSpan(System.Collections.Generic.List<LayoutNode> nodes, int start, double offset)
    {
        double bottom = nodes[start].Bounds.Bottom;
        int end = start + 1;
        while (end < nodes.Count && nodes[end].Bounds.Top < bottom - 1.0)
        {
            if (nodes[end].Bounds.Bottom > bottom)
            {
                bottom = nodes[end].Bounds.Bottom;
            }
            end++;
        }
        SpanRun run;
        run.Count = end - start;
        run.Extent = bottom - offset;
        return run;
    }
}
