/*
 * Routes the abstract export-graphics drawing calls to a C1PdfDocument. Each drawing override
 * wraps its document call in BeginTransform and EndTransform, which push the current Matrix to the
 * document when it is not identity and reset it afterwards. Shapes are built into a PdfPath
 * through PdfPathSink, which stores parallel lists of points and byte type codes (start, line,
 * quadratic, cubic Bezier, plus a close flag) and turns SVG-style elliptical arcs into cubic
 * Beziers; these arrays go straight to the document's FillPath, DrawPath and ClipPath. Images are
 * wrapped once per source object in a dictionary cache whose wrappers drop their images on
 * Dispose. Clip regions are a path or a rectangle, set through ClipPath and removed through
 * ClipStop, so set and remove calls must be paired.
 */
using C1.Util;
using C1.Interop;
using C1.Pdf;
using C1.Document.TrueTypeSupport;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.ComponentModel.Design.Serialization;
using System.Xml.Linq;
using System.ComponentModel;
using System.Numerics;

using GrapeCity.Documents.Drawing;

using Point = C1.Interop.Point;
using Size = C1.Interop.Size;
using Rect = C1.Interop.Rect;
using Matrix = C1.Interop.Matrix;

namespace C1.Document.Util
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1PdfGraphics : C1ExportGraphics
    {
        /// <summary>
        /// Degrees-to-radians factor used by PdfPathSink.AddArc for the arc's RotationAngle; for
        /// example 90 * PiOver180 = π/2.
        /// </summary>
        const double PiOver180 = Math.PI / 180.0;
        /// <summary>
        /// One full turn in radians; SweepAngle uses it to wrap negative differences, and AddArc
        /// adds or subtracts it to force the requested sweep direction.
        /// </summary>
        const double Pi2 = Math.PI * 2;

        /// <summary>
        /// Creates a new instance of the <see cref="C1PdfGraphics"/> class.
        /// </summary>
        /// <param name="pdf">The <see cref="C1PdfDocument"/> this graphics object will draw on.</param>
        [System.CLSCompliant(false)]
        public C1PdfGraphics(C1PdfDocument pdf)
            : base(null)
        {
            // Cache keyed by the source image object, so passing the same image twice reuses one
            // ImageWrapper; emptied in Dispose.
            m_imgDict = new System.Collections.Generic.Dictionary<object, INativeImage>();
            m_pdf = pdf;
            // Creates a text layout bound to the same document this object draws on.
            m_TextLayout = new PdfTextLayout(m_pdf);
        }

        /// <summary>
        /// Drops only the leading zeros of a dash pattern; zeros after the first non-zero entry are
        /// kept. Example: {0, 0, 3, 0, 2} becomes {3, 0, 2}, an all-zero pattern becomes an empty
        /// array, and null stays null.
        /// </summary>
        static float[] FilterZerosInDashArray(float[] dashPattern)
        {
            if (dashPattern == null)
            {
                return null;
            }

            List<float> filtered = new List<float>();
            for (int i = 0; i < dashPattern.Length; i++)
            {
                if (filtered.Count == 0 && dashPattern[i] == 0)
                {
                    // PDF viewer can display palin color if the first item of dash pattern is 0. Ignore zeros.
                    continue;
                }

                filtered.Add(dashPattern[i]);
            }

            return filtered.ToArray();
        }

        /// <summary>
        /// Maps the document's dash style to the GrapeCity pen style one to one; any other value,
        /// such as DashStyle.None which PenStyle sets when a custom pattern is given, throws
        /// NotImplementedException, so callers take the DashPattern branch first.
        /// </summary>
        static GrapeCity.Documents.Drawing.DashStyle FromDashStyle(Document.DashStyle dashStyle)
        {
            switch (dashStyle)
            {
                case DashStyle.Dash:
                    return GrapeCity.Documents.Drawing.DashStyle.Dash;

                case DashStyle.DashDot:
                    return GrapeCity.Documents.Drawing.DashStyle.DashDot;

                case DashStyle.DashDotDot:
                    return GrapeCity.Documents.Drawing.DashStyle.DashDotDot;

                case DashStyle.Dot:
                    return GrapeCity.Documents.Drawing.DashStyle.Dot;

                case DashStyle.Solid:
                    return GrapeCity.Documents.Drawing.DashStyle.Solid;

                default:
                    throw new NotImplementedException();
            }
        }

        #region overrides

        /// <summary>
        /// Creates a <see cref="PdfTextLayout"/> object for measuring text.
        /// </summary>
        /// <returns>A <see cref="PdfTextLayout"/> object for measuring text.</returns>
        public override C1TextLayout CreateTextLayout()
        {
            // Builds a new layout on every call instead of reusing the instance made in the
            // constructor.
            return new PdfTextLayout(m_pdf);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="C1ExportGraphics" />
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Base resources are released first; the image cache is then emptied only on managed
            // disposal.
            base.Dispose(disposing);

            if (disposing)
            {
                // Each cached ImageWrapper drops its image reference; entries of any other
                // INativeImage type are left as they are.
                foreach (KeyValuePair<object, INativeImage> kv in m_imgDict)
                {
                    ImageWrapper pdfImg = kv.Value as ImageWrapper;
                    if (pdfImg != null)
                    {
                        pdfImg.ReleaseImage();
                    }
                }
                this.m_imgDict.Clear();
            }
        }

        /// <summary>
        /// Fills from the path's own point and type arrays, with the winding flag taken from the
        /// FillMode set through PdfPathSink.SetFillMode. The cast requires the path to be a
        /// PdfPath, as CreatePath produces.
        /// </summary>
        protected override void InternalFillPath(C1Brush brush, IPath path)
        {
            BeginTransform();
            if (brush is C1SolidBrush)
            {
                PdfPath p = (PdfPath)path;
                m_pdf.FillPath(((C1SolidBrush)brush).Color, p.Points, p.Types, p.FillMode == FillMode.Winding);
            }
            EndTransform();
        }

        /// <summary>
        /// Solid brushes use the document's ellipse fill directly; any other brush is turned into
        /// an image and drawn under an elliptical clip.
        /// </summary>
        protected override void InternalFillEllipse(C1Brush brush, Rect bounds)
        {
            BeginTransform();

            if (brush is C1SolidBrush)
            {
                m_pdf.FillEllipse((brush as C1SolidBrush).Color, (float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
            }
            else
            {
                using (PdfPath path = new PdfPath())
                using (IPathSink sink = path.Open())
                {
                    // The figure starts at the left-middle point of the bounds and four 90-degree
                    // arc segments from EllipsePartShape are appended; each passes through AddArc,
                    // which turns it into cubic Beziers.
                    sink.BeginFigure(new Point(bounds.Left, bounds.Top + bounds.Height / 2.0), FigureBegin.Filled);
                    sink.AddArc(EllipsePartShape.GetArcSegment(bounds, 0, 90));
                    sink.AddArc(EllipsePartShape.GetArcSegment(bounds, 90, 180));
                    sink.AddArc(EllipsePartShape.GetArcSegment(bounds, 180, 270));
                    sink.AddArc(EllipsePartShape.GetArcSegment(bounds, 270, 360));
                    // Closing flags the last Bezier entry, so the clip outline is a closed shape.
                    sink.EndFigure(FigureEnd.Closed);

                    // The clip is set before the image is drawn and ClipStop runs in finally, so a
                    // failure while drawing still ends the clip.
                    m_pdf.ClipPath(path.Points, path.Types);
                    try
                    {
                        // The brush image is sized to the bounds and drawn onto the same bounds,
                        // leaving the clip set above to trim it to the ellipse; the using block
                        // disposes it after drawing.
                        using (GrapeCity.Documents.Drawing.IImage img = GetBrushImage(brush, new Point(96, 96), new Size(bounds.Width, bounds.Height)))
                        {
                            DrawImage(img, bounds, bounds, ImageAlign.Default);
                        }
                    }
                    finally
                    {
                        m_pdf.ClipStop();
                    }
                }
            }
            EndTransform();
        }

        /// <summary>
        /// Solid brushes fill directly; any other brush becomes an image the size of the bounds
        /// drawn over them, needing no extra clip because the image already matches the rectangle.
        /// </summary>
        protected override void InternalFillRectangle(C1Brush brush, Rect bounds)
        {
            BeginTransform();
            //// for solid brush
            if (brush is C1SolidBrush)
            {
                m_pdf.FillRectangle((brush as C1SolidBrush).Color, (float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
            }
            // for other brushes
            else
            {
                using (var img = GetBrushImage(brush, new Point(96, 96), new Size(bounds.Width, bounds.Height)))
                {
                    DrawImage(img, bounds, bounds, ImageAlign.Default);
                }
            }
            EndTransform();
        }

        /// <summary>
        /// A non-null DashPattern takes priority over DashStyle and goes to the pen as a Custom
        /// pattern; otherwise the enum is mapped by FromDashStyle, which throws for unmapped
        /// styles. Coordinates and width are narrowed to float.
        /// </summary>
        protected override void InternalDrawLine(double x1, double y1, double x2, double y2, System.Drawing.Color lineColor, double lineWidth, PenStyle penStyle)
        {
            BeginTransform();
            GrapeCity.Documents.Drawing.Pen pen = new GrapeCity.Documents.Drawing.Pen(lineColor, (float)lineWidth);

            if (penStyle.DashPattern != null)
            {
                // PDF does not support offset for dash pattern
                pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
                pen.DashPattern = penStyle.DashPattern;
            }
            else
            {
                pen.DashStyle = FromDashStyle(penStyle.DashStyle);
            }

            m_pdf.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
            EndTransform();
        }

        /// <summary>
        /// Pen setup follows InternalDrawLine; the bounds go through m_c before reaching the
        /// document.
        /// </summary>
        protected override void InternalDrawEllipse(Rect bounds, System.Drawing.Color color, double lineWidth, PenStyle penStyle)
        {
            BeginTransform();
            GrapeCity.Documents.Drawing.Pen pen = new GrapeCity.Documents.Drawing.Pen(color, (float)lineWidth);
            if (penStyle.DashPattern != null)
            {
                // PDF does not support offset for dash pattern
                pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
                pen.DashPattern = penStyle.DashPattern;
            }
            else
            {
                pen.DashStyle = FromDashStyle(penStyle.DashStyle);
            }
            m_pdf.DrawEllipse(pen, m_c(bounds));
            EndTransform();
        }

        /// <summary>
        /// Pen setup follows InternalDrawLine; the bounds go through m_c before reaching the
        /// document.
        /// </summary>
        protected override void InternalDrawRectangle(Rect bounds, System.Drawing.Color color, double lineWidth, PenStyle penStyle)
        {
            BeginTransform();
            GrapeCity.Documents.Drawing.Pen pen = new GrapeCity.Documents.Drawing.Pen(color, (float)lineWidth);
            if (penStyle.DashPattern != null)
            {
                // PDF does not support offset for dash pattern
                pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
                pen.DashPattern = penStyle.DashPattern;
            }
            else
            {
                pen.DashStyle = FromDashStyle(penStyle.DashStyle);
            }
            m_pdf.DrawRectangle(pen, m_c(bounds));
            EndTransform();
        }

        /// <summary>
        /// Leading zeros are stripped from a custom pattern (see FilterZerosInDashArray) before it
        /// reaches the pen. The path is stroked from its stored point and type arrays; its FillMode
        /// is not consulted here.
        /// </summary>
        protected override void InternalDrawPath(IPath path, System.Drawing.Color color, double lineWidth, PenStyle penStyle)
        {
            BeginTransform();
            GrapeCity.Documents.Drawing.Pen pen = new GrapeCity.Documents.Drawing.Pen(color, (float)lineWidth);
            if (penStyle.DashPattern != null)
            {
                // PDF does not support offset for dash pattern
                pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
                pen.DashPattern = FilterZerosInDashArray(penStyle.DashPattern);
            }
            else
            {
                pen.DashStyle = FromDashStyle(penStyle.DashStyle);
            }

            // The cast requires a PdfPath, as CreatePath produces.
            PdfPath p = (PdfPath)path;
            m_pdf.DrawPath(pen, p.Points, p.Types, false);
            EndTransform();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void BeginTransform()
        {
            // Pushes the current Matrix only when it is not identity, so untransformed drawing
            // makes no transform calls; every drawing override pairs this with EndTransform around
            // its document call.
            if (this.Matrix != System.Numerics.Matrix3x2.Identity)
            {
                m_pdf.SetTransform(Matrix);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void EndTransform()
        {
            // Resets to identity rather than restoring an earlier matrix. Matrix must not change
            // between BeginTransform and EndTransform, because the reset decision reads it again.
            if (this.Matrix != System.Numerics.Matrix3x2.Identity)
            {
                m_pdf.SetTransform(System.Numerics.Matrix3x2.Identity);
            }
        }

        /// <summary>
        /// The clip is not wrapped in BeginTransform; its points are transformed here by Matrix
        /// instead, so the stored outline does not depend on the document's transform state.
        /// Regions of any other type are ignored.
        /// </summary>
        protected override void InternalSetClip(IClipRegion clipRegion)
        {
            if (clipRegion is PathClipRegion)
            {
                var path = ((PathClipRegion)clipRegion).Path;
                var points = new PointF[path.Points.Length];
                for (var i = 0; i < points.Length; i++)
                {
                    var pt = path.Points[i];
                    points[i] = new PointF(pt.X, pt.Y);
                }

                if (this.Matrix != System.Numerics.Matrix3x2.Identity)
                {
                    points = TransformPoints(points);
                }

                m_pdf.ClipPath(points, path.Types);
            }
            else if (clipRegion is RectClipRegion)
            {
                var rect = ((RectClipRegion)clipRegion).Bounds;
                // Type codes for a closed rectangle: a start point, three line points and a fifth
                // line point back at the top-left carrying the 0x80 close flag, matching PdfPath's
                // constants.
                var types = new byte[] { 0, 1, 1, 1, 1 | 0x80 };

                var points = new PointF[5];
                points[0] = rect.TopLeft.ToPointF();
                points[1] = rect.TopRight.ToPointF();
                points[2] = rect.BottomRight.ToPointF();
                points[3] = rect.BottomLeft.ToPointF();
                points[4] = rect.TopLeft.ToPointF();
                if (this.Matrix != System.Numerics.Matrix3x2.Identity)
                {
                    points = TransformPoints(points);
                }

                m_pdf.ClipPath(points, types);
            }
        }

        /// <summary>
        /// Applies Matrix to each point in order and returns a new array of the same length; the
        /// input array is not changed.
        /// </summary>
        PointF[] TransformPoints(PointF[] pts)
        {
            var newPts = new List<PointF>();
            foreach (var pt in pts)
            {
                newPts.Add(this.Matrix.Transform(pt));
            }

            return newPts.ToArray();
        }

        /// <summary>
        /// The argument is not used; each call ends a clip through ClipStop, so every
        /// InternalSetClip needs exactly one matching removal.
        /// </summary>
        protected override void InternalRemoveClip(IClipRegion clipRegion)
        {
            m_pdf.ClipStop();
        }

        /// <summary>
        /// Only images created by this class, which derive from NativeImageBase, are accepted; the
        /// cast fails for others. Drawing happens under the current Matrix.
        /// </summary>
        protected override void InternalDrawImage(INativeImage image, Rect dstRect)
        {
            BeginTransform();
            ((NativeImageBase)image).DrawTo(m_pdf, dstRect);
            EndTransform();
        }

        [System.CLSCompliant(false)]
        protected override INativeImage InternalCreateImage(IImage image)
        {
            // Returns the cached wrapper when this same object was seen before. An image that
            // Utils.ToImage turns into null yields null and is not cached, so the conversion is
            // tried again on the next call.
            if (m_imgDict.ContainsKey(image))
            {
                return m_imgDict[image];
            }

            var dotNetImage = image != null ? Utils.ToImage(image) : null;
            if (dotNetImage == null)
            {
                return null;
            }

            var i = new ImageWrapper(dotNetImage);
            m_imgDict.Add(image, i);
            return i;
        }

        [System.CLSCompliant(false)]
        protected override INativeImage InternalCreateImage(GrapeCity.Documents.Imaging.GcBitmap image)
        {
            if (m_imgDict.ContainsKey(image))
            {
                return m_imgDict[image];
            }

            var dotNetImage = image != null ? Utils.ToImage(image) : null;
            ImageWrapper i = new ImageWrapper(dotNetImage);
            m_imgDict.Add(image, i);
            return i;
        }

        /// <summary>
        /// Draws an image from an SVG formatted string.
        /// </summary>
        /// <param name="svgString">Svg string.</param>
        /// <param name="dstRect">Absolute position.</param>
        internal void DrawSvg(string svgString, RectangleF dstRect)
        {
            // Draws at the rectangle's top-left with Normal size mode; unlike the other drawing
            // methods this call is not wrapped in BeginTransform and EndTransform.
            m_pdf.DrawSvg(svgString, dstRect, C1.Util.ContentAlignment.TopLeft, C1.Util.ImageSizeMode.Normal);
        }
        #endregion

        #region unsupported methods

        /// <summary>
        /// Unsupported. Throw <see cref="System.NotImplementedException"/> exeception.
        /// </summary>
        public override void DrawGlyphRun(
            double baselineOriginX, double baselineOriginY, int glyphCount, nint glyphIndices, nint glyphAdvances, nint glyphOffsets, nint charMap,
            System.Drawing.Color foreColor, IC1TextRangeBase format, C1TextLayout textLayout, string text)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region abstract methods in ExportGraphics
        /// <summary>
        /// Fills the interior of a path.
        /// </summary>
        /// <param name="color">
        /// Color of the brush.
        /// </param>
        /// <param name="path">
        /// Path to be filled.
        /// </param>
        public override void FillPath(System.Drawing.Color color, IPath path)
        {
            // Same path as the solid-brush branch of InternalFillPath, with the color given
            // directly.
            BeginTransform();
            PdfPath p = (PdfPath)path;
            m_pdf.FillPath(color, p.Points, p.Types, p.FillMode == FillMode.Winding);
            EndTransform();
        }

        /// <summary>
        /// Creates a new <see cref="PathClipRegion"/> from the specified path.
        /// </summary>
        /// <param name="graphicsPath">The path of the clip region.</param>
        /// <returns>The new clip region.</returns>
        public override IClipRegion CreateClipRegion(IPath graphicsPath)
        {
            return new PathClipRegion(graphicsPath);
        }

        /// <summary>
        /// Creates a new <see cref="RectClipRegion"/> from the specified rectangle.
        /// </summary>
        /// <param name="bounds">The rectangular bounds.</param>
        /// <returns>The new clip region.</returns>
        public override IClipRegion CreateClipRegion(Rect bounds)
        {
            return new RectClipRegion(bounds);
        }

        /// <summary>
        /// Creates a new path.
        /// </summary>
        /// <returns>The new path.</returns>
        public override IPath CreatePath()
        {
            // Paths made here are PdfPath instances, which the fill, draw and clip methods cast
            // to.
            return new PdfPath();
        }

        /// <summary>
        /// Fills the interior of an ellipse.
        /// </summary>
        /// <param name="color">Color of the brush.</param>
        /// <param name="bounds">Bounds.</param>
        public override void FillEllipse(System.Drawing.Color color, Rect bounds)
        {
            BeginTransform();
            m_pdf.FillEllipse(color, (float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
            EndTransform();
        }

        /// <summary>
        /// Fills the interior of a rectangle.
        /// </summary>
        /// <param name="color">Color of the brush.</param>
        /// <param name="bounds">Bounds.</param>
        public override void FillRectangle(System.Drawing.Color color, Rect bounds)
        {
            BeginTransform();
            m_pdf.FillRectangle(color, (float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
            EndTransform();
        }

        /// <summary>
        /// Writes a bookmark.
        /// </summary>
        /// <param name="bookmark">The bookmark.</param>
        /// <param name="bounds">The bounds.</param>
        public override void WriteBookmark(string bookmark, Rect bounds)
        {
            m_pdf.AddTarget(bookmark, m_b(bounds));
        }

        /// <summary>
        /// Writes a hyperlink.
        /// </summary>
        /// <param name="hyperlink">The hyperlink.</param>
        /// <param name="bounds">The bounds.</param>
        public override void WriteHyperlink(C1Hyperlink hyperlink, Rect bounds)
        {
            // Bookmark targets become links to "#" plus the bookmark name, pairing with the
            // targets WriteBookmark adds. File targets are linked only when no directory is set
            // and the command contains "open" in any letter case, so "Open" matches; other target
            // types and commands add no link.
            if (hyperlink.LinkTarget is C1LinkTarget)
            {
                string bookmark = ((C1LinkTarget)hyperlink.LinkTarget).Bookmark;
                m_pdf.AddLink(string.Format("#{0}", bookmark), m_b(bounds));
            }
            else if (hyperlink.LinkTarget is C1LinkTargetFile)
            {
                C1LinkTargetFile tf = (C1LinkTargetFile)hyperlink.LinkTarget;
                string fileName = tf.FileName;
                if (tf.Directory == null && tf.Command.ToLower().Contains("open"))
                {
                    m_pdf.AddLink(fileName, m_b(bounds));
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Keys are source image objects compared with the dictionary's default equality; values
        /// are ImageWrapper instances.
        /// </summary>
        readonly Dictionary<object, INativeImage> m_imgDict;

        /// <summary>
        /// The document every drawing, clip and link call goes to; visible to derived classes and
        /// the assembly.
        /// </summary>
        [System.CLSCompliant(false)]
        protected internal C1PdfDocument m_pdf;

        #endregion

        #region nested types

        /// <summary>
        /// Base for the native images this class creates; DrawTo lets InternalDrawImage hand
        /// drawing back to the image itself.
        /// </summary>
        abstract class NativeImageBase : INativeImage
        {
            public abstract Size GetSize();

            public abstract void Dispose();

            public abstract void DrawTo(C1PdfDocument pdf, Rect bounds);
        }

        class ImageWrapper : NativeImageBase
        {
            /// <summary>
            /// Pixel size captured at construction; GetSize still needs _img for the resolution.
            /// </summary>
            Size _sizeInPixel;
            GrapeCity.Documents.Drawing.Image _img;

            public ImageWrapper(GrapeCity.Documents.Drawing.Image image)
            {
                _img = image;
                _sizeInPixel = new Size(_img.Width, _img.Height);
            }

            /// <summary>
            /// Drops the image reference; afterwards GetSize returns a zero size and DrawTo draws
            /// nothing.
            /// </summary>
            internal void ReleaseImage()
            {
                _img = null;
            }

            public override Size GetSize()
            {
                if (_img == null)
                {
                    return new Size(0, 0);
                }

                // Converts pixels to 1/96-inch units using the image resolution, treating a
                // resolution of 0 as 96. Example: 300 pixels at 150 gives 300 * 96 / 150 = 192,
                // rounded to four decimals.
                float hr = _img.HorizontalResolution;
                float vr = _img.VerticalResolution;
                double width = _sizeInPixel.Width;
                double height = _sizeInPixel.Height;
                if (hr == 0f) hr = 96;
                if (vr == 0f) vr = 96;
                double inchWidth = Math.Round(width * 96 / hr, 4);
                double inchHeight = Math.Round(height * 96 / vr, 4);
                return new Size(inchWidth, inchHeight);
            }

            public override void Dispose()
            {
            }

            public override void DrawTo(C1PdfDocument pdf, Rect bounds)
            {
                var r = bounds.ToRectangleF();

                if (_img != null)
                {
                    pdf.DrawImage(_img, r, r);
                }
            }
        }

        /// <summary>
        /// Represents a <see cref="PathClipRegion"/> used for clipping.
        /// </summary>
        public class PathClipRegion : IClipRegion
        {
            IPath _path;

            /// <summary>
            /// Initializes a new instance of the <see cref="PathClipRegion"/> based on a path object.
            /// </summary>
            /// <param name="path">The path of the clip region.</param>
            public PathClipRegion(IPath path)
            {
                _path = path;
            }

            /// <summary>
            /// Gets the <see cref="PdfPath"/> of this <see cref="PathClipRegion"/> object.
            /// </summary>
            public PdfPath Path
            {
                get
                {
                    // The cast throws for paths that are not PdfPath, although CreateClipRegion
                    // accepts any IPath; only PdfPath instances work here.
                    return (PdfPath)_path;
                }
            }

            /// <summary>
            /// Releases the unmanaged resources used by the <see cref="PathClipRegion"/> and optionally releases the managed resources.
            /// </summary>
            public void Dispose()
            {
                // do nothing
            }
        }

        /// <summary>
        /// Represents a <see cref="RectClipRegion"/> used for clipping.
        /// </summary>
        public class RectClipRegion : IClipRegion
        {
            private Rect _bounds;

            /// <summary>
            /// Initializes a new instance of the <see cref="RectClipRegion"/> based on a <see cref="Rect"/> object.
            /// </summary>
            /// <param name="bounds">The <see cref="Rect"/> object to return.</param>
            public RectClipRegion(Rect bounds)
            {
                _bounds = bounds;
            }

            /// <summary>
            /// Gets the <see cref="Rect"/> of this <see cref="RectClipRegion"/> object.
            /// </summary>
            public Rect Bounds { get { return _bounds; } }

            /// <summary>
            /// Releases the unmanaged resources used by the <see cref="RectClipRegion"/> and optionally releases the managed resources.
            /// </summary>
            public void Dispose()
            {
                // After Dispose, Bounds reads Rect.Empty.
                if (_bounds != Rect.Empty)
                {
                    _bounds = Rect.Empty;
                }
            }
        }

        /// <summary>
        /// Stores a path as two parallel lists with one point and one type code per entry, the
        /// layout the document's path methods take. A figure begins with one type-0 entry, a cubic
        /// Bezier adds three type-3 entries (two control points and the end), and a quadratic adds
        /// two type-2 entries.
        /// </summary>
        public class PdfPath : IPath
        {
            internal const byte PdfPathPointTypeStart = 0;
            internal const byte PdfPathPointTypeLine = 1;
            internal const byte PdfPathPointTypeQuadratic = 2;
            internal const byte PdfPathPointTypeBezier = 3;
            /// <summary>
            /// Flag ORed into the last type of a figure to close it; a closing line is 1 | 0x80 =
            /// 0x81.
            /// </summary>
            internal const byte PdfClosePath = 0x80;

            List<Point> _points;
            List<byte> _types;

            public PdfPath()
            {
                _points = new List<Point>();
                _types = new List<byte>();
            }

            public void Dispose()
            {
                _points.Clear();
                _types.Clear();
            }

            /// <summary>
            /// Returns a fresh copy on every read; changing it does not affect the path.
            /// </summary>
            public byte[] Types { get { return _types.ToArray(); } }

            public FillMode FillMode { get; internal set; }

            public System.Drawing.PointF[] Points
            {
                get
                {
                    var points = new System.Drawing.PointF[_points.Count];
                    for (int i = 0; i < points.Length; i++)
                    {
                        points[i] = _points[i].ToPointF();
                    }

                    return points;
                }
            }

            /// <summary>
            /// Set by each BeginFigure, so with several figures it reflects the one begun last.
            /// </summary>
            public bool Fill { get; internal set; }

            public IPathSink Open()
            {
                return new PdfPathSink(this);
            }

            /// <summary>
            /// Transforms every stored point, control points included, and returns the box around
            /// them, so for curves the result can be larger than the drawn outline.
            /// </summary>
            public Rect GetBounds(Matrix matrix)
            {
                double left = double.MaxValue, top = double.MaxValue;
                double right = double.MinValue, bottom = double.MinValue;
                foreach (var pt1 in _points)
                {
                    var pt = matrix.Transform(pt1);
                    left = Math.Min(left, pt.X);
                    top = Math.Min(top, pt.Y);
                    right = Math.Max(right, pt.X);
                    bottom = Math.Max(bottom, pt.Y);
                }

                return new Rect(left, top, right - left, bottom - top);
            }

            public int Count
            {
                get { return _points.Count; }
            }

            public void Add(Point pt, byte type)
            {
                _points.Add(pt);
                _types.Add(type);
            }

            /// <summary>
            /// Flags the last entry only if it is a line or cubic Bezier point and the path holds
            /// more than two entries; a quadratic end is left unflagged. Calling it twice changes
            /// nothing, because a flagged type no longer equals 1 or 3.
            /// </summary>
            public void Close(Point startPt)
            {
                if (_types.Count > 2)
                {
                    int i = _types.Count - 1;
                    if (_types[i] == PdfPath.PdfPathPointTypeLine)
                    {
                        _types[i] = PdfPath.PdfPathPointTypeLine | PdfPath.PdfClosePath;
                    }
                    else if (_types[i] == PdfPath.PdfPathPointTypeBezier)
                    {
                        _types[i] = PdfPath.PdfPathPointTypeBezier | PdfPath.PdfClosePath;
                    }
                }
            }
        }

        /// <summary>
        /// Turns IPathSink calls into PdfPath entries, tracking the current end point so each arc
        /// knows where it starts and keeping the figure start for Close.
        /// </summary>
        class PdfPathSink : IPathSink
        {
            Point _currFigureStart, _lastPoint;
            PdfPath _path;
            byte _lastType;

            public PdfPathSink(PdfPath path)
            {
                _path = path;
            }

            public void SetFillMode(FillMode fillMode)
            {
                _path.FillMode = fillMode;
            }

            /// <summary>
            /// Each figure begins with a type-0 entry; the start becomes both the figure start and
            /// the current point.
            /// </summary>
            public void BeginFigure(Point start, FigureBegin figureBegin)
            {
                Point pt = start;

                _lastType = PdfPath.PdfPathPointTypeStart;
                _currFigureStart = _lastPoint = pt;
                _path.Add(pt, _lastType);
                _path.Fill = figureBegin == FigureBegin.Filled;
            }

            /// <summary>
            /// Closed flags the last entry through PdfPath.Close; an open figure adds nothing to
            /// the path.
            /// </summary>
            public void EndFigure(FigureEnd figureEnd)
            {
                switch (figureEnd)
                {
                    case FigureEnd.Closed:
                        _path.Close(_currFigureStart);
                        _lastType = PdfPath.PdfPathPointTypeStart;
                        break;

                    case FigureEnd.Open:
                        _lastType = PdfPath.PdfPathPointTypeStart;
                        break;
                }
            }

            /// <summary>
            /// Returns the angle from vector (dx0, dy0) to (dx, dy) in radians, measured toward
            /// increasing Atan2 angle and always in [0, 2π). Example: from (1,0) to (0,1) gives π/2
            /// - 0 = π/2; from (0,1) to (1,0) gives 2π - π/2 = 3π/2.
            /// </summary>
            static double SweepAngle(double dx0, double dy0, double dx, double dy)
            {
                double a0 = Math.Atan2(dy0, dx0), a1 = Math.Atan2(dy, dx);

                if (a1 >= a0)
                    return (a1 - a0);
                else
                    return (Pi2 - (a0 - a1));
            }

            /// <summary>
            /// Converts an SVG-style endpoint arc, from the current point to arc.Point, into cubic
            /// Beziers by finding the ellipse centre and angles, following the implementation notes
            /// cited below.
            /// </summary>
            public void AddArc(ArcSegment arc)
            {
                Point pt1 = _lastPoint, pt2 = arc.Point;

                // A zero-length arc adds nothing, not even a line.
                if (pt1 == pt2)
                {
                    return;
                }

                double rx = arc.Size.Width, ry = arc.Size.Height;

                // Both radii zero degrade to a straight line to the end point.
                if (rx == 0 && ry == 0)
                {
                    _path.Add(pt2, PdfPath.PdfPathPointTypeLine);
                    _lastPoint = pt2;
                    return;
                }

                double cosPhi = Math.Cos(arc.RotationAngle * PiOver180);
                double sinPhi = Math.Sin(arc.RotationAngle * PiOver180);

                // http://www.w3.org/TR/SVG11/implnote.html#ArcImplementationNotes
                //  F.6 Ellipse curve implementation notes

                double x1 = (pt1.X - pt2.X) * 0.5, y1 = (pt1.Y - pt2.Y) * 0.5;
                // (x2, y2) is half the vector from end to start, rotated into the ellipse's own
                // axes by minus RotationAngle.
                double x2 = cosPhi * x1 + sinPhi * y1, y2 = -sinPhi * x1 + cosPhi * y1;
                double t;
                // A negative d means the radii are too small to span the chord, so both are scaled
                // by sqrt(1 - d/(rx²ry²)) and the centre sits on the chord midpoint (t = 0).
                // Example: start (0,0), end (4,0), rx = ry = 1 gives x2 = -2, d = -3, factor 2,
                // radii 2, centre (2,0).
                double d = rx * rx * ry * ry - rx * rx * y2 * y2 - ry * ry * x2 * x2;
                float fixRx = (float)rx, fixRy = (float)ry;
                if (d < 0)
                {
                    var fix = (float)Math.Sqrt(1 - d / (rx * rx * ry * ry));
                    fixRx *= fix;
                    fixRy *= fix;
                    t = 0;
                }
                else
                {
                    // Picks which of the two possible centres is used: large with clockwise or
                    // small with counterclockwise give -1, the other pairs +1.
                    t = ((arc.ArcSize == ArcSize.Large && arc.SweepDirection == SweepDirection.Clockwise) ||
                        (arc.ArcSize == ArcSize.Small && arc.SweepDirection == SweepDirection.CounterClockwise) ? -1 : 1) *
                        Math.Sqrt(d / (rx * rx * y2 * y2 + ry * ry * x2 * x2));
                }
                // (cx1, cy1) is the centre in the rotated frame; rotating it back and adding the
                // chord midpoint gives (cx, cy).
                double cx1 = t * fixRx * y2 / fixRy, cy1 = -t * fixRy * x2 / fixRx;

                double cx = cosPhi * cx1 - sinPhi * cy1 + (pt1.X + pt2.X) * 0.5;
                double cy = sinPhi * cx1 + cosPhi * cy1 + (pt1.Y + pt2.Y) * 0.5;
                // theta1 is the start angle of the unit vector from the centre to the start point;
                // deltaTheta is the sweep to the end point, first in [0, 2π) and then adjusted
                // below for direction.
                double theta1 = SweepAngle(1, 0, (x2 - cx1) / fixRx, (y2 - cy1) / fixRy);
                double deltaTheta = SweepAngle((x2 - cx1) / fixRx, (y2 - cy1) / fixRy, (-x2 - cx1) / fixRx, (-y2 - cy1) / fixRy);

                // Counterclockwise needs a negative sweep and clockwise a positive one, so a full
                // turn is subtracted or added when the sign disagrees.
                if (arc.SweepDirection == SweepDirection.CounterClockwise && deltaTheta > 0)
                {
                    deltaTheta -= Pi2;
                }
                else if (arc.SweepDirection == SweepDirection.Clockwise && deltaTheta < 0)
                {
                    deltaTheta += Pi2;
                }
                // The sweep is cut into pieces of at most 90 degrees; a sweep of -3π/2 yields 3
                // segments of -π/2 each.
                int segments = (int)Math.Ceiling(Math.Abs(deltaTheta / (Math.PI * 0.5)));
                double delta2 = deltaTheta / (double)segments;
                // Tangent length factor for one cubic spanning delta2:
                // (8/3)·sin²(delta2/4)/sin(delta2/2), equal to (4/3)·tan(delta2/4); for a quarter
                // turn it is about 0.5523.
                double t1 = ((8.0 / 3.0) * Math.Sin(delta2 / 4.0) * Math.Sin(delta2 / 4.0) / Math.Sin(delta2 / 2.0));
                double x = pt1.X, y = pt1.Y;
                for (int i = 0; i < segments; ++i)
                {
                    double cosTheta1 = Math.Cos(theta1);
                    double sinTheta1 = Math.Sin(theta1);
                    double sn = theta1 + delta2;
                    double cosTheta2 = Math.Cos(sn);
                    double sinTheta2 = Math.Sin(sn);
                    double endp_x = cosPhi * fixRx * cosTheta2 - sinPhi * fixRy * sinTheta2 + cx;
                    double endp_y = sinPhi * fixRx * cosTheta2 + cosPhi * fixRy * sinTheta2 + cy;
                    double dx1 = t1 * (-cosPhi * fixRx * sinTheta1 - sinPhi * fixRy * cosTheta1);
                    double dy1 = t1 * (-sinPhi * fixRx * sinTheta1 + cosPhi * fixRy * cosTheta1);
                    double dxe = t1 * (cosPhi * fixRx * sinTheta2 + sinPhi * fixRy * cosTheta2);
                    double dye = t1 * (sinPhi * fixRx * sinTheta2 - cosPhi * fixRy * cosTheta2);
                    _lastType = PdfPath.PdfPathPointTypeBezier;
                    // Each segment adds three Bezier entries: a control point offset from the
                    // segment start along its tangent, one offset back from the segment end, then
                    // the end point.
                    _path.Add(new Point((float)(x + dx1), (float)(y + dy1)), _lastType);
                    _path.Add(new Point((float)(endp_x + dxe), (float)(endp_y + dye)), _lastType);
                    _path.Add(new Point((float)endp_x, (float)endp_y), _lastType);
                    _lastType = PdfPath.PdfPathPointTypeLine;
                    theta1 = sn;
                    // The next segment starts from the float-rounded end point, matching what was
                    // stored in the path.
                    x = (float)endp_x;
                    y = (float)endp_y;
                }
                // The current point becomes the computed end of the last segment rather than
                // arc.Point, so later segments continue from where the curve actually ends.
                _lastPoint = new Point(x, y);
            }

            public void AddLine(Point pt)
            {
                _lastType = PdfPath.PdfPathPointTypeLine;
                _path.Add(pt, _lastType);
                _lastPoint = pt;
            }

            /// <summary>
            /// Adds both control points and the end as three type-3 entries, the layout
            /// PdfPath.Close recognises when flagging a closing Bezier.
            /// </summary>
            public void AddBeizer(Point cp1, Point cp2, Point end)
            {
                _lastType = PdfPath.PdfPathPointTypeBezier;
                _path.Add(cp1, _lastType);
                _path.Add(cp2, _lastType);
                _path.Add(end, _lastType);
                _lastPoint = end;
            }

            /// <summary>
            /// Adds the control and end points as two type-2 entries; PdfPath.Close does not flag a
            /// figure that ends with one.
            /// </summary>
            public void AddQuadraticBeizer(Point cp, Point end)
            {
                _lastType = PdfPath.PdfPathPointTypeQuadratic;
                _path.Add(cp, _lastType);
                _path.Add(end, _lastType);
                _lastPoint = end;
            }

            /// <summary>
            /// Flags the last entry of the current figure, as EndFigure with Closed does.
            /// </summary>
            public void Close()
            {
                _path.Close(_currFigureStart);
            }

            /// <summary>
            /// The sink holds no data of its own; the entries it wrote stay in the PdfPath.
            /// </summary>
            public void Dispose()
            {
                //do nothing
            }
        }
        #endregion
    }
}
