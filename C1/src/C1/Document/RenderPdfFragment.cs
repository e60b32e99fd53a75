/*
 * Presents one PDF page as a document fragment: it draws the page, exposes its text through a
 * cached text map, and answers hit-tests, caret, word, range and search queries, and link lookups.
 * The PDF library works in 96-DPI pixels while the document uses MeasurementUnits. Each query
 * therefore converts the page point to pixels relative to the content bounds, then converts the
 * caret results back and offsets them into page space. PdfPage must be set before drawing or
 * before the first read of TextMap or Links, since both cache their result. Results are nested
 * position, range and hit types that point back to the owning fragment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using C1.Document.Util;
using C1.Interop;
using System.Drawing;
using Point = C1.Interop.Point;
using Color = System.Drawing.Color;

namespace C1.Document
{
    /// <summary>
    /// The class is also its own FragmentVisitor, so text queries from the document are answered by
    /// the explicit interface members below.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RenderPdfFragment : RenderFragment, FragmentVisitor
    {
        /// <summary>
        /// The PDF page that this fragment draws and queries; it is assigned through PdfPage.
        /// </summary>
        private GrapeCity.Documents.Pdf.Page page;
        /// <summary>
        /// Cached text map, built on the first access to TextMap.
        /// </summary>
        private GrapeCity.Documents.Pdf.TextMap.ITextMap _textMap;
        /// <summary>
        /// Cached link entries, built on the first access to Links.
        /// </summary>
        private LinkCollection _linksCache;

        public RenderPdfFragment(RenderPdf renderObject) : base(renderObject)
        {
        }

        /// <summary>
        /// Converts each coordinate from unit to 96-DPI pixels; the _PixelsToUnits overloads
        /// reverse this so hit results come back in document units.
        /// </summary>
        private Rect _UnitsToPixels(Rect rect, UnitTypeEnum unit)
        {
            return new Rect(Unit.Convert(rect.X, unit, 96.0), Unit.Convert(rect.Y, unit, 96.0), Unit.Convert(rect.Width, unit, 96.0), Unit.Convert(rect.Height, unit, 96.0));
        }
        private Point _UnitsToPixels(Point pt, UnitTypeEnum unit)
        {
            return new Point(Unit.Convert(pt.X, unit, 96.0), Unit.Convert(pt.Y, unit, 96.0));
        }
        private Point _PixelsToUnits(Point pt, UnitTypeEnum unit)
        {
            return new Point(Unit.Convert(pt.X, 96.0, unit), Unit.Convert(pt.Y, 96.0, unit));
        }
        private C1CaretCoords _PixelsToUnits(C1CaretCoords coords, UnitTypeEnum unit)
        {
            return new C1CaretCoords(_PixelsToUnits(coords.Min, unit), _PixelsToUnits(coords.Max, unit));
        }
        private C1CaretCoords _PixelsToUnits(Point min, Point max, UnitTypeEnum unit)
        {
            return new C1CaretCoords(_PixelsToUnits(min, unit), _PixelsToUnits(max, unit));
        }
        /// <summary>
        /// Sets a fully opaque color's alpha to 128 and keeps its RGB, so a highlight fill lets the
        /// page underneath show through; translucent colors pass through unchanged.
        /// </summary>
        private Color _MakeSemiOpaqueIfOpaque(Color clr)
        {
            if (C1Colors.IsOpaque(clr))
                return C1Colors.FromArgb(128, clr.R, clr.G, clr.B);
            return clr;
        }

        /// <summary>
        /// Returns the text position nearest the top-left corner of the page bounds, or null when
        /// the page has no text or no line is hit.
        /// </summary>
        private PdfTextPosition GetFirstTextPosition()
        {
            Rect pgb = GetPageBounds();
            return ((FragmentVisitor)this).GetNearestTextPosition(null, new Point(pgb.X, pgb.Y), pgb.X, pgb.Y) as PdfTextPosition;
        }

        /// <summary>
        /// Does the same lookup at the bottom-right corner, which gives the last text position on
        /// the page.
        /// </summary>
        private PdfTextPosition GetLastTextPosition()
        {
            Rect pgb = GetPageBounds();
            return ((FragmentVisitor)this).GetNearestTextPosition(null, new Point(pgb.Right, pgb.Bottom), pgb.X, pgb.Y) as PdfTextPosition;
        }

        /// <summary>
        /// Handles the point itself when the page has text and the point lies inside the content
        /// bounds clipped to clipRectPage; otherwise it defers to the base hit-test.
        /// </summary>
        protected internal override void CalcHitTest(IC1TextMeasurementContext tmc, HitTestInfo hti, Point ptPage, Rect clipRectPage, double xOffs, double yOffs)
        {
            {

                var tm = TextMap;
                if (tm.Count > 0)
                {
                    Rect contentBounds = GetContentBounds();
                    // The content bounds are shifted by the offsets so they share the page space
                    // of ptPage and clipRectPage.
                    contentBounds.X += xOffs;
                    contentBounds.Y += yOffs;

                    Rect clip = clipRectPage;
                    clip.Intersect(contentBounds);
                    if (clip.Contains(ptPage))
                    {
                        UnitTypeEnum unit = Document.MeasurementUnits;
                        // Despite its name this rectangle is in pixels; subtracting its origin
                        // from the point gives the content-relative pixel point that the text map
                        // expects.
                        Rect contentInUnits = _UnitsToPixels(contentBounds, unit);
                        Point ptCont = _UnitsToPixels(ptPage, unit);
                        hti.Hyperlink = null;
                        var hhti = tm.HitTest((float)(ptCont.X - contentInUnits.X), (float)(ptCont.Y - contentInUnits.Y));
                        // A negative line index means no text line was hit, so only the hyperlink
                        // and the fragment are set.
                        if (hhti.Pos.LineIndex >= 0)
                        {
                            hti.IsInsideText = hhti.IsInside;
                            var caretCoords = _PixelsToUnits(hhti.ToCaretCoords(), unit);
                            // Caret coordinates come back in content-relative pixels; they are
                            // converted to units and shifted by the content origin to become page
                            // coordinates.
                            caretCoords.Offset(contentBounds.X, contentBounds.Y);
                            hti.TextPosition = new PdfTextPosition { Fragment = this, MapPosition = hhti.Pos, CaretCoords = caretCoords };
                        }
                        // Link bounds are stored in the same content-relative pixel space, so the
                        // same relative point is tested; a miss sets Hyperlink to null.
                        hti.Hyperlink = Links.HitTestLink(new Point(ptCont.X - contentInUnits.X, ptCont.Y - contentInUnits.Y));
                        hti.Fragment = this;
                        // Returning here skips the base hit-test for points inside the page
                        // content.
                        return;
                    }
                }
            }
            base.CalcHitTest(tmc, hti, ptPage, clipRectPage, xOffs, yOffs);
        }

        /// <summary>
        /// Draws the page into the content rectangle, then fills highlight shapes for any ranges
        /// that the highlighting manager reports for this fragment.
        /// </summary>
        protected override void DrawContent(C1Graphics graphics, ref FragmentDrawParams fdp)
        {
            RectangleF contentsRect = new RectangleF((float)fdp.ContentBoundsPx.X, (float)fdp.ContentBoundsPx.Y, (float)fdp.ContentBoundsPx.Width, (float)fdp.ContentBoundsPx.Height);
            if (graphics.NativeGraphics == null)
            {
                // set up pdf rendering
                int ratio = (int)Math.Round(2000f / (contentsRect.Width + contentsRect.Height)) + 1;
                RectangleF target = new RectangleF(0, 0, ratio * contentsRect.Width, ratio * contentsRect.Height);

                float dpiX = 96.0f;
                float dpiY = 96.0f;

                using (var gcb = new GrapeCity.Documents.Imaging.GcBitmap((int)target.Width, (int)target.Height, false, dpiX, dpiY, false))
                {
                    using (var gcbg = gcb.CreateGraphics(null))
                    {
                        // The bitmap is cleared before the page is drawn onto it, and its graphics
                        // object is disposed before the bitmap is copied to the target.
                        gcb.Clear(0x00FFFFFFu, null);
                        page.Draw(gcbg, target, true, true, RenderObject._RC, false, true);
                    }
                    graphics.DrawImage(gcb, contentsRect, target, ImageAlign.StretchImage, 1f);
                }
            }
            else
            {
                // With native graphics, the library draws the page straight into the content
                // rectangle and no bitmap is used.
                page.Draw(graphics.NativeGraphics, contentsRect, true, true, null, false, true);
            }
            if (fdp.HighlightingManager != null)
            {
                var lfh = fdp.HighlightingManager.GetFragmentHighlight(this);
                if (lfh != null && lfh.Count >= 0)
                {
                    var tm = TextMap;
                    foreach (var fh in lfh)
                    {
                        // Highlight ranges for this fragment are text map fragments, as produced
                        // by the range and search types below.
                        var tmf = (GrapeCity.Documents.Pdf.TextMap.TextMapFragment)fh.Range;
                        using (var g = graphics.CreatePath())
                        {
                            using (var pgs = g.Open())
                            {
                                foreach (var tlf in tmf)
                                {
                                    // Each line piece becomes a closed quadrilateral B, C, D, A;
                                    // all pieces of one highlight share one path and one fill.
                                    var q = tm.GetCoords(tlf);
                                    pgs.BeginFigure((Point)q.B.ToPointF(), C1.Document.Util.FigureBegin.Filled);
                                    pgs.AddLine((Point)q.C.ToPointF());
                                    pgs.AddLine((Point)q.D.ToPointF());
                                    pgs.AddLine((Point)q.A.ToPointF());
                                    pgs.EndFigure(C1.Document.Util.FigureEnd.Closed);
                                }
                                pgs.Close();
                                graphics.FillPath(_MakeSemiOpaqueIfOpaque(fh.Attrs.BackColor), g);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built once at 96 DPI. If building throws, an empty map is cached instead, so Count is 0
        /// and the page acts as having no text for hit-testing, selection and search.
        /// </summary>
        internal GrapeCity.Documents.Pdf.TextMap.ITextMap TextMap
        {
            get
            {
                if (_textMap == null)
                {
                    try
                    {
                        _textMap = page.GetTextMap(96.0f, 96.0f, true);
                    }
                    catch
                    {
                        _textMap = GrapeCity.Documents.Pdf.Page.CreateEmptyTextMap();
                    }
                }
                return _textMap;
            }
        }
        /// <summary>
        /// Loaded from the page's link annotations on first access and kept for the life of the
        /// fragment.
        /// </summary>
        internal LinkCollection Links
        {
            get
            {
                if (_linksCache == null)
                {
                    _linksCache = new LinkCollection();
                    _linksCache.LoadLinks(page);
                }
                return _linksCache;
            }
        }
        internal GrapeCity.Documents.Pdf.Page PdfPage
        {
            get { return page; }
            set { page = value; }
        }

        public override RenderFragment CreateSame()
        {
            return new RenderPdfFragment(RenderObject);
        }

        public RenderPdf RenderObject { get { return (RenderPdf)base.RenderObject; } }

        /// <summary>
        /// The visitor members below answer document-wide text queries for this page.
        /// </summary>
        RenderFragment FragmentVisitor.Fragment => this;

        bool FragmentVisitor.HasText(IC1TextMeasurementContext tmc)
        {
            return TextMap.Count > 0;
        }

        /// <summary>
        /// Returns null when the page has no text, the content bounds are empty, or the point maps
        /// to no line; otherwise the position carries the map position and page-space caret
        /// coordinates.
        /// </summary>
        C1DocumentTextPosition FragmentVisitor.GetNearestTextPosition(IC1TextMeasurementContext tmc, Point ptPage, double xOffs, double yOffs)
        {
            {
                var tm = TextMap;
                if (tm.Count <= 0) return null;
                var contentBounds = GetContentBounds();
                if (contentBounds.Width <= 0 || contentBounds.Height <= 0)
                    return null;

                contentBounds.X += xOffs;
                contentBounds.Y += yOffs;
                UnitTypeEnum unit = Document.MeasurementUnits;
                Rect contentBoundsPx = _UnitsToPixels(contentBounds, unit);
                Point ptPagePx = _UnitsToPixels(ptPage, unit);
                var hti = tm.HitTest((float)(ptPagePx.X - contentBoundsPx.X), (float)(ptPagePx.Y - contentBoundsPx.Y));
                if (hti.Pos.LineIndex < 0)
                    return null;
                var caretCoords = _PixelsToUnits(hti.ToCaretCoords(), unit);
                caretCoords.Offset(contentBounds.X, contentBounds.Y);
                return new PdfTextPosition { Fragment = this, MapPosition = hti.Pos, CaretCoords = caretCoords };
            }
        }

        /// <summary>
        /// Both positions must be PDF positions on one fragment. Positions on the same line give a
        /// single-line PdfTextRange, which is null when they coincide. Positions on different lines
        /// go to PdfMultiPageRange.CreateRange, whose same-fragment branch does not use the null
        /// document.
        /// </summary>
        C1DocumentRange FragmentVisitor.GetRange(C1DocumentTextPosition one, C1DocumentTextPosition another, IC1TextMeasurementContext tmc)
        {
            {
                var fone = one as PdfTextPosition;
                var fanother = another as PdfTextPosition;
                if (fone == null || fanother == null || fone.Fragment != fanother.Fragment)
                    return null;

                if (fone.MapPosition.LineIndex == fanother.MapPosition.LineIndex)
                    return PdfTextRange.Create(fone, fanother);

                return PdfMultiPageRange.CreateRange(fone, fanother, null);
            }
        }

        /// <summary>
        /// Asks the text map for the word around the position: offs and wordLength locate the word
        /// within its line, and tlfq bounds it.
        /// </summary>
        C1DocumentRange FragmentVisitor.GetWord(C1DocumentTextPosition pos, IC1TextMeasurementContext tmc)
        {
            {
                var pt = pos as PdfTextPosition;
                if (pt == null || pt.Fragment != this)
                    return null;
                int offs, wordLength;
                GrapeCity.Documents.Common.Quadrilateral tlfq;
                TextMap.GetWord(pt.MapPosition, out offs, out wordLength, out tlfq);
                UnitTypeEnum unit = Document.MeasurementUnits;
                Point ptOffs = GetTopLeftChildrenOffsetRelativeToPage();

                // The start is leading on the first character, with its caret along B to A. The
                // end is trailing on character offs + wordLength - 1, with its caret along C to D.
                // For offs 4 and length 3 that runs from char 4 leading to char 6 trailing.
                PdfTextPosition tp1 = new PdfTextPosition
                {
                    Fragment = this,
                    MapPosition = new GrapeCity.Documents.Pdf.TextMap.MapPos
                    {
                        LineIndex = pt.MapPosition.LineIndex,
                        CharIndex = offs,
                        IsTrailing = false
                    },
                    CaretCoords = _PixelsToUnits((Point)tlfq.B.ToPointF(), (Point)tlfq.A.ToPointF(), unit)
                };

                // The quad is in content-relative pixels, so after conversion the caret is shifted
                // by the fragment's top-left offset on the page.
                tp1.CaretCoords.Offset(ptOffs.X, ptOffs.Y);

                PdfTextPosition tp2 = new PdfTextPosition
                {
                    Fragment = this,
                    MapPosition = new GrapeCity.Documents.Pdf.TextMap.MapPos
                    {
                        LineIndex = pt.MapPosition.LineIndex,
                        CharIndex = offs + wordLength - 1,
                        IsTrailing = true
                    },
                    CaretCoords = _PixelsToUnits((Point)tlfq.C.ToPointF(), (Point)tlfq.D.ToPointF(), unit)
                };
                tp2.CaretCoords.Offset(ptOffs.X, ptOffs.Y);

                return PdfTextRange.Create(tp1, tp2);
            }
        }

        /// <summary>
        /// Word and paragraph selection through a selection builder are not supported for PDF
        /// pages; both members throw.
        /// </summary>
        void FragmentVisitor.SelectWord(IC1TextSelectionBuilder tsb)
        {
            throw new NotSupportedException();
        }

        void FragmentVisitor.SelectParagraph(IC1TextSelectionBuilder tsb)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs the PDF library search with the caller's text, whole-word and case options at 96
        /// DPI, and reports each hit through callback as soon as it is found.
        /// </summary>
        object FragmentVisitor.FindText(IC1TextMeasurementContext tb, C1FindTextParams ftp, FindTextCallback callback)
        {
            var fc = callback;

            var result = new GrapeCity.Documents.Pdf.TextMap.TextMapFragment();
            UnitTypeEnum unit = Document.MeasurementUnits;
            var ptOffs = GetTopLeftChildrenOffsetRelativeToPage();
            GrapeCity.Documents.Pdf.FindTextParams opts = new GrapeCity.Documents.Pdf.FindTextParams(ftp.Text, ftp.WholeWord, ftp.MatchCase, 96.0f, 96.0f, true, false);
            TextMap.FindText(opts, (fp) =>
            {
                // A hit can span several line pieces and bound quads; the first piece and quad
                // give the start position, and the last ones give the end.
                var f = fp.TextMapFragment[0];
                var l = fp.TextMapFragment[fp.TextMapFragment.Count - 1];
                var fq = fp.Bounds[0];
                var lq = fp.Bounds[fp.Bounds.Length - 1];


                var fpos = new PdfTextPosition
                {
                    Fragment = this,
                    MapPosition = new GrapeCity.Documents.Pdf.TextMap.MapPos
                    {
                        LineIndex = f.LineIndex,
                        CharIndex = f.StartIndex,
                        IsTrailing = false
                    },
                    CaretCoords = _PixelsToUnits((Point)fq.B.ToPointF(), (Point)fq.A.ToPointF(), unit)
                };

                // The end is trailing on the last matched character; a piece that starts at 10
                // with length 4 ends at char 13.
                var lpos = new PdfTextPosition
                {
                    Fragment = this,
                    MapPosition = new GrapeCity.Documents.Pdf.TextMap.MapPos
                    {
                        LineIndex = l.LineIndex,
                        CharIndex = l.StartIndex + l.Length - 1,
                        IsTrailing = true
                    },
                    CaretCoords = _PixelsToUnits((Point)lq.C.ToPointF(), (Point)lq.D.ToPointF(), unit)
                };

                fpos.CaretCoords.Offset(ptOffs.X, ptOffs.Y);
                lpos.CaretCoords.Offset(ptOffs.X, ptOffs.Y);

                var pos = new PdfFoundPosition(Page, fpos, lpos, fp.NearText, fp.PositionInNearText, fp.TextMapFragment);
                fc(pos);
                // Only the first line piece of each hit is collected; the method returns null when
                // nothing matched and the collected pieces otherwise.
                result.Add(pos.MapFragment[0]);
            });
            return result.Count > 0 ? result : null;
        }

        #region Implementation
        /// <summary>
        /// A link annotation, its bounds in 96-DPI content pixels, and the hyperlink built from it.
        /// </summary>
        internal class LinkEntry
        {
            public GrapeCity.Documents.Pdf.Annotations.AnnotationBase Annotation;
            public Rect Bounds;
            public C1Hyperlink Link;
        }

        internal class LinkCollection : List<LinkEntry>
        {
            /// <summary>
            /// Queries annotations over the page's full render size at 96 DPI and keeps only link
            /// annotations whose action or destination resolves to a non-null target.
            /// </summary>
            public void LoadLinks(GrapeCity.Documents.Pdf.Page p)
            {
                var sz = p.GetRenderSize(96f, 96f);
                var lt = p.GetAnnotations(new System.Drawing.RectangleF(0, 0, sz.Width, sz.Height), 96, 96);
                foreach (var t in lt)
                {
                    if (t.Item1 is GrapeCity.Documents.Pdf.Annotations.LinkAnnotation la)
                    {
                        C1LinkTargetBase lt1 = C1PdfDocumentSource._GetHyperLinkTarget(p.Doc, la.Action, la.Dest);
                        if (lt1 != null)
                        {
                            Add(new LinkEntry { Annotation = la, Bounds = (Rect)t.Item2.ToRectangleF(), Link = new C1Hyperlink(lt1, la.Contents) });
                        }
                    }
                }
            }
            /// <summary>
            /// Checks entries in load order and returns the first link whose bounds contain pt,
            /// which must be in the same content-relative pixel space; returns null when none
            /// match.
            /// </summary>
            public C1Hyperlink HitTestLink(Point pt)
            {
                for (int i = 0; i < Count; i++)
                {
                    var o = this[i];
                    if (o != null && FC.Contains(o.Bounds, pt))
                        return o.Link;
                }
                return null;
            }
        }

        /// <summary>
        /// A caret position on one PDF page: the owning fragment, the position in its text map, and
        /// the caret coordinates in document units on the page.
        /// </summary>
        internal class PdfTextPosition : C1DocumentTextPosition
        {
            public RenderPdfFragment Fragment;
            public GrapeCity.Documents.Pdf.TextMap.MapPos MapPosition;
            public C1CaretCoords CaretCoords;

            /// <summary>
            /// Equal only when the fragment is the same instance and both the map position and the
            /// caret coordinates are equal; GetHashCode combines the same three values.
            /// </summary>
            public override bool Equals(object obj)
            {
                PdfTextPosition other = obj as PdfTextPosition;
                if (other == null)
                    return false;

                return
                    Fragment == other.Fragment &&
                    MapPosition.Equals(other.MapPosition) &&
                    CaretCoords.Equals(other.CaretCoords);
            }

            public override int GetHashCode()
            {
                return Fragment.GetHashCode() ^ MapPosition.GetHashCode() ^ CaretCoords.GetHashCode();
            }

            public override RenderFragment RenderFragment
            {
                get
                {
                    return Fragment;
                }
            }

            public override C1CaretCoords PageCoords
            {
                get
                {
                    return CaretCoords;
                }
            }
        }

        /// <summary>
        /// A range inside one line of one page, created only through Create.
        /// </summary>
        internal class PdfTextRange : C1DocumentRange
        {
            public PdfTextPosition Start;
            public PdfTextPosition End;
            public GrapeCity.Documents.Pdf.TextMap.TextMapFragment Fragments;

            private PdfTextRange()
            {
            }

            /// <summary>
            /// Returns the line piece only for the fragment the range starts on; every other
            /// fragment gets null.
            /// </summary>
            public override object GetFragmentRange(RenderFragment fragment)
            {
                if (fragment != Start.Fragment)
                    return null;
                return Fragments;
            }

            /// <summary>
            /// Reads the text of the single line piece from the start fragment's text map.
            /// </summary>
            public override string GetText()
            {
                return Start.Fragment.TextMap.GetText(Fragments[0]);
            }

            public override void GetPositions(out C1DocumentTextPosition start, out C1DocumentTextPosition end)
            {
                start = Start;
                end = End;
            }

            /// <summary>
            /// Orders the two positions by PosInLine and covers the span between them on the line
            /// of one. For 7 and 3 the start is another, and the piece starts at 3 with length 4.
            /// Equal positions give null.
            /// </summary>
            public static PdfTextRange Create(PdfTextPosition one, PdfTextPosition another)
            {
                var charIndex1 = one.MapPosition.PosInLine;
                var charIndex2 = another.MapPosition.PosInLine;
                if (charIndex1 == charIndex2)
                    return null;

                PdfTextRange result = new PdfTextRange();
                if (charIndex1 > charIndex2)
                {
                    result.Start = another;
                    result.End = one;
                    result.Fragments = new GrapeCity.Documents.Pdf.TextMap.TextMapFragment(
                        new GrapeCity.Documents.Pdf.TextMap.TextLineFragment { LineIndex = one.MapPosition.LineIndex, StartIndex = charIndex2, Length = charIndex1 - charIndex2 });
                }
                else
                {
                    result.Start = one;
                    result.End = another;
                    result.Fragments = new GrapeCity.Documents.Pdf.TextMap.TextMapFragment(
                        new GrapeCity.Documents.Pdf.TextMap.TextLineFragment { LineIndex = one.MapPosition.LineIndex, StartIndex = charIndex1, Length = charIndex2 - charIndex1 });
                }
                return result;
            }
        }

        /// <summary>
        /// A search hit: the page, the start and end positions, the nearby text with the hit's
        /// offset in it, and the matched text map pieces.
        /// </summary>
        internal class PdfFoundPosition : C1FoundPosition
        {
            private C1Page _page;
            private PdfTextPosition _start;
            private PdfTextPosition _end;
            private GrapeCity.Documents.Pdf.TextMap.TextMapFragment _fragment;
            private string _nearText;
            private int _posNearText;
            public PdfFoundPosition(C1Page page, PdfTextPosition start, PdfTextPosition end, string nearText, int posNearText, GrapeCity.Documents.Pdf.TextMap.TextMapFragment fragment)
            {
                _page = page;
                _start = start;
                _end = end;
                _nearText = nearText;
                _posNearText = posNearText;
                _fragment = fragment;
            }
            public override C1Page GetPage() { return _page; }
            public override C1DocumentTextPosition GetStart() { return _start; }
            public override C1DocumentTextPosition GetEnd() { return _end; }
            /// <summary>
            /// Pieces are returned only for the fragment that holds the start position.
            /// </summary>
            public override object GetFragmentRange(RenderFragment fragment)
            {
                if (_start.RenderFragment != fragment)
                    return null;
                return _fragment;
            }
            public GrapeCity.Documents.Pdf.TextMap.TextMapFragment MapFragment
            {
                get { return _fragment; }
            }
            public override string NearText
            {
                get { return _nearText; }
            }
            public override int PositionInNearText
            {
                get { return _posNearText; }
            }
        }

        /// <summary>
        /// A range that can span pages: fdc maps each covered page fragment to its text map piece,
        /// and text holds the concatenated text of all pieces.
        /// </summary>
        internal class PdfMultiPageRange : C1DocumentRange
        {
            PdfTextPosition start;
            PdfTextPosition end;
            Dictionary<RenderPdfFragment, GrapeCity.Documents.Pdf.TextMap.TextMapFragment> fdc = new Dictionary<RenderPdfFragment, GrapeCity.Documents.Pdf.TextMap.TextMapFragment>();
            string text;

            private PdfMultiPageRange()
            {
            }
            /// <summary>
            /// Each page used here is expected to carry exactly one fragment, the PDF fragment,
            /// which is cast directly.
            /// </summary>
            private static RenderPdfFragment _GetFragment(C1Page page)
            {
                Debug.Assert(page.Fragments.Count == 1);
                return (RenderPdfFragment)page.Fragments[0];
            }

            public override object GetFragmentRange(RenderFragment fragment)
            {
                GrapeCity.Documents.Pdf.TextMap.TextMapFragment v;
                if (fdc.TryGetValue((RenderPdfFragment)fragment, out v))
                    return v;
                return null;
            }

            public override void GetPositions(out C1DocumentTextPosition start1, out C1DocumentTextPosition end1)
            {
                start1 = start;
                end1 = end;
            }

            public override string GetText()
            {
                return text;
            }

            /// <summary>
            /// The start and end fields keep the caller's order, even when the local positions are
            /// swapped by page index so the pages can be walked forward.
            /// </summary>
            public static PdfMultiPageRange CreateRange(PdfTextPosition one, PdfTextPosition another, C1PdfDocumentSource doc)
            {
                PdfMultiPageRange res = new PdfMultiPageRange();
                res.start = one;
                res.end = another;
                if (one.Fragment != another.Fragment)
                {
                    if (one.Fragment.Page.PageIndex > another.Fragment.Page.PageIndex)
                        Utils.Swap(ref one, ref another);

                    RenderPdfFragment rpf = one.Fragment;
                    GrapeCity.Documents.Pdf.TextMap.TextMapFragment f;
                    string text;

                    // The first page contributes text from one's position onward, the pages in
                    // between contribute all their text, and the last page contributes text up to
                    // another's position. The pieces are joined with nothing between them.
                    rpf.TextMap.GetFragmentFromPos(one.MapPosition, out f, out res.text);
                    res.fdc.Add(rpf, f);
                    // doc is read only here, for the pages strictly between the two ends.
                    for (int i = one.Fragment.Page.PageIndex + 1; i <= another.Fragment.Page.PageIndex - 1; i++)
                    {
                        rpf = _GetFragment(doc.GetPage(i));
                        rpf.TextMap.GetFragment(out f, out text);
                        res.text += text;
                        res.fdc.Add(rpf, f);
                    }
                    rpf = another.Fragment;
                    rpf.TextMap.GetFragmentToPos(another.MapPosition, out f, out text);
                    res.text += text;
                    res.fdc.Add(rpf, f);
                }
                else
                {
                    // When both positions are on one page, the text map returns the piece between
                    // them directly.
                    RenderPdfFragment rpf = one.Fragment;
                    GrapeCity.Documents.Pdf.TextMap.TextMapFragment f;

                    rpf.TextMap.GetFragment(one.MapPosition, another.MapPosition, out f, out res.text);
                    res.fdc.Add(rpf, f);
                }
                return res;
            }

            /// <summary>
            /// Covers all text on one page, or returns null when no first or last text position is
            /// found.
            /// </summary>
            public static PdfMultiPageRange CreateFromPage(C1Page page)
            {
                RenderPdfFragment rpf = _GetFragment(page);
                var start = rpf.GetFirstTextPosition();
                if (start == null)
                    return null;

                var end = rpf.GetLastTextPosition();
                if (end == null)
                    return null;

                PdfMultiPageRange result = new PdfMultiPageRange();
                result.start = start;
                result.end = end;
                GrapeCity.Documents.Pdf.TextMap.TextMapFragment f;
                rpf.TextMap.GetFragment(out f, out result.text);
                result.fdc.Add(rpf, f);
                return result;
            }

            /// <summary>
            /// Finds the first page with text by scanning forward and the last by scanning
            /// backward, then takes the full text of every page between them, both ends included;
            /// returns null when no page has text.
            /// </summary>
            public static PdfMultiPageRange CreateFullDocument(C1PdfDocumentSource doc)
            {
                int count = doc.PageCount;
                PdfTextPosition start = null;
                for (int i = 0; i < count; i++)
                {
                    if ((start = _GetFragment(doc.GetPage(i)).GetFirstTextPosition()) != null)
                        break;
                }
                if (start == null)
                    return null;

                PdfTextPosition end = null;
                for (int i = count - 1; i >= 0; i--)
                {
                    if ((end = _GetFragment(doc.GetPage(i)).GetLastTextPosition()) != null)
                        break;
                }
                if (end == null)
                    return null;

                PdfMultiPageRange res = new PdfMultiPageRange();
                res.start = start;
                res.end = end;
                // Pages in between that have no text are still visited and added with whatever
                // their text map returns.
                for (int i = start.Fragment.Page.PageIndex; i <= end.Fragment.Page.PageIndex; i++)
                {
                    var rpf = _GetFragment(doc.GetPage(i));
                    GrapeCity.Documents.Pdf.TextMap.TextMapFragment f;
                    string text;
                    rpf.TextMap.GetFragment(out f, out text);
                    res.fdc.Add(rpf, f);
                    res.text += text;
                }
                return res;
            }
        }

        #endregion
    }
}
