/*
 * Represents one laid-out page: its size, margins, preview position, numbering and a tree of
 * render fragments. Drawing scales the page to pixels and hands each top-level fragment its pixel
 * bounds. Hit testing first labels the point with a margin zone or the body. It then asks the
 * topmost top-level fragment under the point for details. If no text position results, a
 * depth-first walk over text-bearing fragments picks the nearest line instead. The Enumerate
 * helpers build page coordinates by adding each parent's origin and child offset as they descend.
 */
using C1.Document.Util;
using C1.Interop;
using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.Document
{
    /// <summary>
    /// Stores information about a single page in a C1Document.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1Page : IPageObject, ICloneableObject, IC1KeyedItem<int>
    {
        // ** fields

        IC1PageOwner owner;
        /// <summary>
        /// Set by the constructor and replaced by AssignFrom; Draw reads its MeasurementUnits to
        /// convert page and fragment sizes to pixels.
        /// </summary>
        C1Document document;
        /// <summary>
        /// Returned as the keyed-collection key; AssignFrom does not copy it, so a copied page
        /// keeps its own index.
        /// </summary>
        int pageIndex;
        int pageNo, pageCount, x, y;
        double fullWidth, fullHeight;
        Thickness margins;
        /// <summary>
        /// Stays null until the Fragments getter first runs; code that must not allocate checks
        /// HasFragments instead.
        /// </summary>
        RenderFragmentCollection fragments;

        // ** ctor

        /// <summary>
        /// Initializes a new instance of the C1Page class.
        /// </summary>
        /// <param name="document">C1Document object where page is located.</param>
        public C1Page(C1Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Tests eight margin rectangles clockwise from the top-left corner and stops at the first
        /// match; the inclusive body check and then None come last. With fullWidth and fullHeight
        /// 100 and all margins 10, the rectangles are (0,0,10,10), (10,0,80,10), (90,0,10,10),
        /// (90,10,10,80), (90,90,10,10), (10,90,80,10), (0,90,10,10) and (0,10,10,80). So (50,95)
        /// gives MarginBottom and (50,50) gives PageBody.
        /// </summary>
        void CalcPageArea(HitTestInfo hti, C1.Interop.Point point)
        {
            C1.Interop.Rect r = new C1.Interop.Rect(0, 0, this.margins.Left, this.margins.Top);
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginLeftTop;
                return;
            }
            // Each step changes only X/Width or only Y/Height of the previous rectangle, so
            // reordering these blocks would test the wrong zones.
            r.X = this.margins.Left;
            r.Width = this.fullWidth - this.margins.Left - this.margins.Right;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginTop;
                return;
            }
            r.X = this.fullWidth - this.margins.Right;
            r.Width = this.margins.Right;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginRightTop;
                return;
            }
            r.Y = this.margins.Top;
            r.Height = this.fullHeight - this.margins.Top - this.margins.Bottom;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginRight;
                return;
            }
            r.Y = this.fullHeight - this.margins.Bottom;
            r.Height = this.margins.Bottom;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginRightBottom;
                return;
            }
            r.X = this.margins.Left;
            r.Width = this.fullWidth - this.margins.Left - this.margins.Right;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginBottom;
                return;
            }
            r.X = 0;
            r.Width = this.margins.Left;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginLeftBottom;
                return;
            }
            r.Y = this.margins.Top;
            r.Height = this.fullHeight - this.margins.Top - this.margins.Bottom;
            if (r.Contains(point))
            {
                hti.PageArea = PageArea.MarginLeft;
                return;
            }
            // Comparisons here are inclusive, so a point exactly on the page edge that missed
            // every margin rectangle still counts as body.
            if (point.X >= 0 && point.X <= this.fullWidth && point.Y >= 0 && point.Y <= this.fullHeight)
            {
                hti.PageArea = PageArea.PageBody;
                return;
            }
            hti.PageArea = PageArea.None;
        }

        /// <summary>
        /// Horizontal gap from value to the [min, max] span: min - value or value - max, chosen by
        /// the FC checks, and 0 otherwise. It serves as the primary distance for same-band
        /// candidates and as the tie-breaker for the others.
        /// </summary>
        double GetOutsideDistance(double value, double min, double max)
        {
            if (FC.L(value, min))
                return min - value;
            if (FC.G(value, max))
                return value - max;
            return 0;
        }

        /// <summary>
        /// Sorts one text fragment into one of three candidate slots in data: its vertical band
        /// holds the point, it lies below the point, or it lies above it. Within a slot, the
        /// nearest fragment wins.
        /// </summary>
        private bool VisitTextFragment(C1.Document.Util.IC1TextMeasurementContext graphics, C1.Interop.Point point, FragmentVisitor p, double offsX, double offsY, HitSearchState data)
        {
            // Fragments without text are ignored; returning true keeps the walk going.
            if (!p.HasText(graphics))
                return true;
            // Bounds are relative to the parent, so the accumulated offsets move them into page
            // coordinates before comparing with point.
            C1.Interop.Rect r = p.ped.Bounds;
            r.X += offsX;
            r.Y += offsY;
            if (FC.LEQ(r.Top, point.Y) && FC.GEQ(r.Bottom, point.Y))
            {
                double d = GetOutsideDistance(point.X, r.Left, r.Right);
                // The first candidate is always taken; later ones replace it only when the FC
                // comparison favours the new horizontal gap d.
                if (data.containingHit.target == null || FC.G(data.containingDistance, d))
                {
                    data.containingHit.target = p;
                    data.containingHit.offsetX = offsX;
                    data.containingHit.offsetY = offsY;
                    data.containingDistance = d;
                }
            }
            else if (FC.G(r.Top, point.Y))
            {
                // Fragment below the point: d is the vertical gap down to its top and e its
                // horizontal gap. When d ties, the smaller-side test on e decides.
                double d = r.Top - point.Y;
                double e = GetOutsideDistance(point.X, r.Left, r.Right);
                if (data.belowHit.target == null
                    || FC.G(data.belowDistance, d)
                    || FC.EQ(data.belowDistance, d) && FC.G(data.belowSide, e))
                {
                    data.belowHit.target = p;
                    data.belowHit.offsetX = offsX;
                    data.belowHit.offsetY = offsY;
                    data.belowDistance = d;
                    data.belowSide = e;
                }
            }
            else
            {
                // Otherwise the fragment ends above the point; d runs up to its bottom and is
                // stored as aboveDistance.
                double d = point.Y - r.Bottom;
                double e = GetOutsideDistance(point.X, r.Left, r.Right);
                if (data.aboveHit.target == null
                    || FC.G(data.aboveDistance, d)
                    || FC.EQ(data.aboveDistance, d) && FC.G(data.aboveSide, e))
                {
                    data.aboveHit.target = p;
                    data.aboveHit.offsetX = offsX;
                    data.aboveHit.offsetY = offsY;
                    data.aboveDistance = d;
                    data.aboveSide = e;
                }
            }
            // Always true, so a hit search never cuts the enumeration short.
            return true;
        }

        /// <summary>
        /// Accumulates the best containing, above and below candidates across one fallback search
        /// in HitTest. Each HitCandidate keeps the fragment and the page offsets that
        /// GetNearestTextPosition needs.
        /// </summary>
        private class HitSearchState
        {
            public HitCandidate containingHit;
            public double containingDistance;
            public HitCandidate aboveHit;
            public double aboveDistance;
            public double aboveSide;
            public HitCandidate belowHit;
            public double belowDistance;
            public double belowSide;

            public struct HitCandidate
            {
                public FragmentVisitor target;
                public double offsetX;
                public double offsetY;
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk: a fragment of type T is passed to the callback before its
        /// children are visited. A false return from the callback aborts the whole walk, including
        /// the enclosing levels, and the method itself then returns false.
        /// </summary>
        private bool EnumerateFragments<T>(RenderFragmentCollection fragments, double offsetX, double offsetY, Callback<T> enumerator)
            where T : class
        {
            foreach (RenderFragment rf in fragments)
            {
                T fr = rf as T;
                if (fr != null)
                {
                    if (!enumerator(fr, offsetX, offsetY))
                        return false;
                }

                // Children are offset by the parent's offset, its origin and its child offset; for
                // example, offset 0, Bounds.X 20 and child offset 5 give children offsetX 25.
                if (rf.HasChildFragments)
                {
                    C1.Interop.Point offs = rf.GetTopLeftChildrenOffset();
                    double x = offsetX + rf.Bounds.X + offs.X;
                    double y = offsetY + rf.Bounds.Y + offs.Y;
                    if (!EnumerateFragments<T>(rf.ChildFragments, x, y, enumerator))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same walk as EnumerateFragments, but a fragment and its whole subtree are skipped unless
        /// FC.AreIntersecting accepts it against bounds, which stays expressed in the current
        /// level's coordinates.
        /// </summary>
        private bool EnumerateFragmentsInBounds<T>(RenderFragmentCollection fragments, C1.Interop.Rect bounds, double offsetX, double offsetY, Callback<T> enumerator)
            where T : class
        {
            C1.Interop.Rect r = bounds;
            foreach (RenderFragment rf in fragments)
            {
                if (FC.AreIntersecting(bounds, rf.Bounds))
                {
                    T fr = rf as T;
                    if (fr != null)
                    {
                        if (!enumerator(fr, offsetX, offsetY))
                            return false;
                    }

                    if (rf.HasChildFragments)
                    {
                        C1.Interop.Point offs = rf.GetTopLeftChildrenOffset();
                        double x = offsetX + rf.Bounds.X + offs.X;
                        double y = offsetY + rf.Bounds.Y + offs.Y;
                        // Shifts the search rectangle into the children's coordinate space while
                        // keeping its size. For bounds.X 0, rf.Bounds.X 20 and child offset 5, r.X
                        // becomes -25. The X and Y values are recomputed from bounds for each
                        // sibling, so no shift leaks between them.
                        r.X = bounds.X - (rf.Bounds.X + offs.X);
                        r.Y = bounds.Y - (rf.Bounds.Y + offs.Y);
                        if (!EnumerateFragmentsInBounds<T>(rf.ChildFragments, r, x, y, enumerator))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// No collection is created for an empty page, because HasFragments is checked before the
        /// Fragments getter runs.
        /// </summary>
        internal void ForEachFragment<T>(Callback<T> enumerator)
            where T : class
        {
            if (HasFragments)
                EnumerateFragments<T>(Fragments, 0, 0, enumerator);
        }
        internal void ForEachFragmentIn<T>(C1.Interop.Rect bounds, Callback<T> enumerator)
            where T : class
        {
            if (HasFragments)
                EnumerateFragmentsInBounds<T>(Fragments, bounds, 0, 0, enumerator);
        }

        // ** IRenderObject-Like methods

        /// <summary>
        /// Draws the content of the page in the specified <see cref="C1Graphics"/> instance.
        /// </summary>
        /// <param name="graphics">C1Graphics object used for drawing.</param>
        /// <param name="pointPx">Point at which the drawing begins, in pixels.</param>
        /// <param name="visibilityRectPx">If not null, limits the clip rect of the drawing, in pixels.</param>
        /// <param name="highlightingManager">Text highlighting manager.</param>
        /// <param name="drawAttrs">Attributes of the drawing (fill color).</param>
        public virtual void Draw(C1Graphics graphics, C1.Interop.Point pointPx, C1.Interop.Rect? visibilityRectPx, IC1HighlightingManager highlightingManager, DrawAttrs drawAttrs)
        {
            // The page rectangle in pixels starts at pointPx and is sized from FullWidth and
            // FullHeight in the document's units. It is used for both the visibility cull and the
            // background fill.
            C1.Interop.Rect r = new C1.Interop.Rect(pointPx.X, pointPx.Y,
                graphics.ToPixelsX(FullWidth, this.Document.MeasurementUnits), graphics.ToPixelsY(FullHeight, this.Document.MeasurementUnits));
            if (visibilityRectPx != null)
            {
                if (!visibilityRectPx.Value.IntersectsWith(r))
                    return;
            }
            // A transparent fill colour skips painting entirely.
            if (!C1Colors.IsTransparent(drawAttrs.FillColor))
                graphics.FillRectangle(drawAttrs.FillColor, r);
            if (!HasFragments)
                return;
            foreach (RenderFragment f in this.fragments)
            {
                // Only top-level fragments are drawn here, each with its unit bounds converted to
                // pixels and shifted by pointPx.
                C1.Interop.Rect bounds = ((IC1TextMeasurementContext)graphics).ToPixels(f.Bounds, Document.MeasurementUnits);
                bounds.X += pointPx.X;
                bounds.Y += pointPx.Y;
                f.Draw(graphics, bounds, visibilityRectPx, highlightingManager);
            }
        }

        /// <summary>
        /// Performs hit testing. Determines whether a specific point is located inside this page and whether it is over some page element.
        /// </summary>
        /// <param name="tmc">Text measurment context that can be used to specify graphics for hit-testing in design mode.</param>
        /// <param name="point">Point to be checked.</param>
        /// <returns>The <see cref="HitTestInfo"/> object containing the result info.</returns>
        public HitTestInfo HitTest(C1.Document.Util.IC1TextMeasurementContext tmc, C1.Interop.Point point)
        {
            // The page area is always set, even when the point hits no fragment.
            HitTestInfo hti = new HitTestInfo();
            CalcPageArea(hti, point);
            if (HasFragments)
            {
                C1.Interop.Rect r = Bounds;
                // Scans from last to first, so a later fragment overlapping an earlier one gets
                // the hit; only one top-level fragment is asked.
                for (int i = this.fragments.Count - 1; i >= 0; --i)
                {
                    RenderFragment f = this.fragments[i];
                    if (f.Bounds.Contains(point))
                    {
                        f.CalcHitTest(tmc, hti, point, r, 0, 0);
                        break;
                    }
                }
                // When the direct hit gives no text position, the search falls back to the nearest
                // text anywhere within the page bounds.
                if (hti.TextPosition == null)
                {
                    HitSearchState data = new HitSearchState();
                    ForEachFragmentIn<FragmentVisitor>(r, (p, x, y) => VisitTextFragment(tmc, point, p, x, y, data));
                    // Priority is a line whose band holds the point, then the nearest text above,
                    // then the nearest below.
                    var candidate = data.containingHit;
                    if (candidate.target == null) candidate = data.aboveHit;
                    if (candidate.target == null) candidate = data.belowHit;
                    if (candidate.target != null)
                    {
                        hti.TextPosition = candidate.target.GetNearestTextPosition(tmc, point, candidate.offsetX, candidate.offsetY);
                        // Marks the position as snapped to nearby text rather than lying under the
                        // point.
                        hti.IsInsideText = false;
                    }
                }
            }
            return hti;
        }

        // ** object model

        /// <summary>
        /// Gets the owner of this page.
        /// </summary>
        public IC1PageOwner Owner
        {
            get { return this.owner; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { this.owner = value; }
        }

        /// <summary>
        /// Gets the owner C1Document object.
        /// </summary>
        public C1Document Document
        {
            get { return this.document; }
        }

        /// <summary>
        /// Gets or sets the index of this page in the document.
        /// </summary>
        public int PageIndex
        {
            get { return this.pageIndex; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { this.pageIndex = value; }
        }

        /// <summary>
        /// Gets or sets the physical width of the page, including margins, in document units.
        /// </summary>
        public double FullWidth
        {
            get { return this.fullWidth; }
            set { this.fullWidth = value; }
        }
        /// <summary>
        /// Gets or sets the physical height of the page, including margins, in document units.
        /// </summary>
        public double FullHeight
        {
            get { return this.fullHeight; }
            set { this.fullHeight = value; }
        }
        /// <summary>
        /// Gets or sets the measurements of this page's margins in document units.
        /// </summary>
        public Thickness Margins
        {
            get { return this.margins; }
            set { this.margins = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this page has any fragments.
        /// </summary>
        public bool HasFragments
        {
            // Never allocates, unlike the Fragments getter.
            get { return this.fragments != null && this.fragments.Count > 0; }
        }
        /// <summary>
        /// Gets the collection of <see cref="RenderFragment"/> objects that this page contains.
        /// </summary>
        public RenderFragmentCollection Fragments
        {
            get
            {
                // Lazily created; p_a is set to this page.
                if (this.fragments == null)
                    this.fragments = new RenderFragmentCollection() { p_a = this };
                return this.fragments;
            }
        }

        /// <summary>
        /// Gets the bounds of this page.
        /// </summary>
        public C1.Interop.Rect Bounds
        {
            // Origin is always (0,0), the same space used for fragment bounds and hit-test points.
            get { return new C1.Interop.Rect(0, 0, FullWidth, FullHeight); }
        }

        // preview
        /// <summary>
        /// Gets or sets the x-coordinate of this page on the preview window.
        /// </summary>
        public int X
        {
            get { return this.x; }
            set { this.x = value; }
        }
        /// <summary>
        /// Gets or sets the y-coordinate of this page on the preview window.
        /// </summary>
        public int Y
        {
            get { return this.y; }
            set { this.y = value; }
        }
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        public int PageNo
        {
            get { return this.pageNo; }
            set { this.pageNo = value; }
        }
        /// <summary>
        /// Gets or sets the number of pages.
        /// </summary>
        public int PageCount
        {
            get { return this.pageCount; }
            set { this.pageCount = value; }
        }

        /// <summary>
        /// Returns null, which makes the page the top of the IPageObject parent chain.
        /// </summary>
        IPageObject IPageObject.Parent
        {
            get { return null; }
        }

        // ** ICloneableObject
        object ICloneableObject.CreateSame()
        {
            // Only the document is set; the remaining state is left at its defaults.
            return new C1Page(this.document);
        }

        void ICloneableObject.AssignFrom(object value)
        {
            // The cast throws if value is not a C1Page. Owner and pageIndex are not copied, while
            // fragments go through RenderFragmentCollection.m_a.
            C1Page p = (C1Page)value;
            this.document = p.document;
            this.pageNo = p.pageNo;
            this.pageCount = p.pageCount;
            this.x = p.x;
            this.y = p.y;
            this.fullWidth = p.fullWidth;
            this.fullHeight = p.fullHeight;
            this.margins = p.margins;
            RenderFragmentCollection.m_a(this, p.fragments, ref this.fragments);
        }

        // ** IC1KeyedItem<int> members
        int IC1KeyedItem<int>.GetKey() { return this.pageIndex; }
    }
}
