using System.Runtime.CompilerServices;
using C1.Interop;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf.TextMap;
using C1.Document;
using C1.Document.Util;
using System.Numerics;
using System;
using System.Drawing;
using System.Collections.Generic;

/// <summary>
/// Converts a hit-test result from the text map into a caret line in the other drawing model.
/// </summary>
internal static class HitTestInfoExtensions
{
    public static C1CaretCoords ToCaretCoords(this HitTestInfo info)
    {
        // A trailing hit puts the caret on the far edge of the glyph bounds, using corners C to D.
        // A leading hit uses the near edge, from B to A. Swapping the two cases moves the caret by
        // one character.
        if (info.Pos.IsTrailing)
        {
            return new C1CaretCoords(info.Bounds.C.ToPointF(), info.Bounds.D.ToPointF());
        }
        return new C1CaretCoords(info.Bounds.B.ToPointF(), info.Bounds.A.ToPointF());
    }
}

internal static class ArcSegmentExtensions
{
    /// <summary>
    /// Copies every arc field across one by one. Any arc field added later has to be added here
    /// too, or it will be lost silently.
    /// </summary>
    public static C1.Document.Util.ArcSegment ToArcSegment(this GrapeCity.Documents.Drawing.ArcSegment arc)
    {
        return new C1.Document.Util.ArcSegment()
        {
            ArcSize = arc.ArcSize,
            Point = arc.Point.ToPointF(),
            RotationAngle = arc.RotationAngle,
            Size = arc.Size.ToSizeF(),
            SweepDirection = arc.SweepDirection,
        };
    }
}

/// <summary>
/// These identity conversions keep call sites the same while both drawing models share the
/// System.Drawing types. If one model ever gets its own point or size type, only these bodies need
/// to change.
/// </summary>
internal static class PointFExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PointF ToPointF(this PointF point)
    {
        return point;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PointF? ToNullablePointF(this PointF? point)
    {
        return point;
    }
}

internal static class SizeFExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SizeF ToSizeF(this SizeF size)
    {
        return size;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SizeF? ToNullableSizeF(this SizeF? size)
    {
        return size;
    }
}

internal static class RectangleFExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static RectangleF ToRectangleF(this RectangleF rect)
    {
        return rect;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static RectangleF? ToNullableRectangleF(this RectangleF? rect)
    {
        return rect;
    }
}

internal static class ColorExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Color PassThroughColor(Color color)
    {
        return color;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Color ToDrawingColor(this Color color)
    {
        return color;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Color? ToNullableColor(this Color? color)
    {
        return color;
    }
}

/// <summary>
/// Converts a System.Numerics affine matrix into the six-value Matrix used by the external path.
/// </summary>
internal static class Matrix3x2Extensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Matrix ToMatrix(this Matrix3x2 matrix)
    {
        // The arguments are in row order (M11, M12, M21, M22, M31, M32). The third row holds the
        // translation, so a matrix with M31 = 5 and M32 = 7 moves points by (5, 7).
        return new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Matrix? ToNullableMatrix(this Matrix3x2? matrix)
    {
        // A null matrix stays null and is never turned into an identity matrix.
        if (!matrix.HasValue)
        {
            return default(Matrix?);
        }
        return matrix.Value.ToMatrix();
    }
}

namespace GrapeCity.Documents.Drawing
{
    /// <summary>
    /// Aggregates information about a complex geometry, 
    /// which consists of lines, ellipses, text, etc.
    /// </summary>
    /// <remarks>
    /// PathEx allows you to
    /// express a complex geometry, which can later be drawn by
    /// <see cref="GcGraphics.Draw(Pen, PathEx, Matrix3x2)"/> or
    /// filled by <see cref="GcGraphics.Fill(Brush, PathEx, Matrix3x2)"/> methods.
    /// The geometry can be created using functions such as
    /// <see cref="BeginFigure(PointF)"/> and <see cref="AddLine(PointF)"/>,
    /// or by creating text using <see cref="GcGraphics.CreateTextFigure"/> method.
    /// </remarks>
    public partial class PathEx : IDisposable
    {
        /// <summary>
        /// Holds the segments of the figure being built. Nothing is sent to PathSink until
        /// EndFigure, so CancelFigure can throw the figure away without a trace.
        /// </summary>
        private List<PathSegment> _segments = new List<PathSegment>();
        private PointF _startPoint;
        /// <summary>
        /// Set by BeginFigure and cleared by EndFigure and CancelFigure. It records state only; the
        /// Add methods do not check it.
        /// </summary>
        private bool _figureStarted;
        /// <summary>
        /// Becomes true only when EndFigure sends a figure that has at least one segment. GetBounds
        /// depends on it to avoid querying an empty path.
        /// </summary>
        private bool _hasFigures;
        /// <summary>
        /// Guards Close, so PathSink.Close runs at most once.
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// An external <see cref="C1.Document.Util.IPath"/>.
        /// </summary>
        public IPath Path;

        /// <summary>
        /// An external <see cref="C1.Document.Util.IPathSink"/> associated with <see cref="Path"/>.
        /// </summary>
        public IPathSink PathSink;

        /// <summary>
        /// Initializes a new instance of the <see cref="PathEx"/> class.
        /// </summary>
        /// <param name="path">The underlying external path object.</param>
        public PathEx(IPath path)
        {
            // The sink is opened once here, so a PathEx can never be built without a live sink.
            // This instance owns both the path and the sink and disposes them.
            Path = path;
            PathSink = path.Open();
        }

        /// <summary>
        /// Finalizer of <see cref="PathEx"/>.
        /// </summary>
        ~PathEx()
        {
            // Finalization passes false, and only managed work happens when disposing is true. So
            // the finalizer never touches Path or PathSink, which may already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and, optionally, managed resources.
        /// </summary>
        /// <param name="disposing">if true, releases both managed and unmanaged resources; false - releases only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose can be called more than once. Setting PathSink to null makes any later
                // call do nothing. The sink is disposed before the path it came from.
                if (PathSink != null)
                {
                    PathSink.Dispose();
                    PathSink = null;
                    Path.Dispose();
                    Path = null;
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Gets a value indicating whether the underlying 
        /// path sink is closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is an
        /// figure started in the path.
        /// </summary>
        public bool FigureStarted
        {
            get
            {
                return _figureStarted;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the 
        /// current figure has any segments.
        /// </summary>
        public bool FigureHasSegments
        {
            get
            {
                return _segments.Count > 0;
            }
        }

        /// <summary>
        /// Closes the underlying path sink.
        /// </summary>
        /// <remarks>
        /// Close method is called automatically by
        /// <see cref="GcGraphics.Draw(Pen, PathEx, Matrix3x2)"/> and
        /// <see cref="GcGraphics.Fill(Brush, PathEx, Matrix3x2)"/>, so
        /// users usually don't need to call it explicitly.
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Close")]
        public void Close()
        {
            if (!_isClosed)
            {
                PathSink.Close();
                _isClosed = true;
            }
        }

        /// <summary>
        /// Gets the path's bounds.
        /// </summary>
        /// <param name="worldTransform">A matrix that defines the world transform.</param>
        /// <returns>The path bounds.</returns>
        public RectangleF GetBounds(Matrix3x2 worldTransform)
        {
            // A path with no finished figures reports RectangleF.Empty instead of asking the
            // external path for bounds.
            if (_hasFigures)
            {
                var bounds = Path.GetBounds(worldTransform.ToMatrix());
                // The external bounds are narrowed to float, so very large or very precise values
                // lose precision.
                return new RectangleF((float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
            }
            return RectangleF.Empty;
        }

        /// <summary>
        /// Specifies how the interior of the figure is determined.
        /// </summary>
        /// <param name="fillMode">The new fill rule.</param>
        [CLSCompliant(false)]
        public void SetFillMode(FillMode fillMode)
        {
            PathSink.SetFillMode(fillMode);
        }

        /// <summary>
        /// Starts a new figure.
        /// </summary>
        /// <param name="point">Specifies a start point for the figure.</param>
        public void BeginFigure(PointF point)
        {
            // Only records the start point. The sink does not see it until EndFigure. Calling
            // BeginFigure again before EndFigure just replaces the start point and keeps the
            // segments already added.
            _startPoint = point;
            _figureStarted = true;
        }

        /// <summary>
        /// Ends the current figure; optionally close it.
        /// </summary>
        /// <param name="figureEnd">Determines whether the figure should be closed
        /// (<see cref="GrapeCity.Documents.Drawing.FigureEnd.Closed"/>)
        /// or open (<see cref="FigureEnd.Open"/>).</param>
        [CLSCompliant(false)]
        public void EndFigure(FigureEnd figureEnd)
        {
            // A figure with no segments is dropped entirely. Nothing reaches the sink and
            // _hasFigures does not change, but the figure is still marked as ended.
            var segments = _segments.Count;
            if (segments > 0)
            {
                // Every figure is sent as filled. Whether it is closed depends only on figureEnd.
                PathSink.BeginFigure(_startPoint.ToPointF(), FigureBegin.Filled);
                for (int i = 0; i < segments; i++)
                {
                    // The segments are replayed in the order they were added. A segment type not
                    // listed here is skipped silently.
                    switch (_segments[i])
                    {
                        case LineSegment ls:
                            PathSink.AddLine(ls.Point.ToPointF());
                            break;
                        case BezierSegment bz:
                            PathSink.AddBeizer(bz.ControlPoint1.ToPointF(), bz.ControlPoint2.ToPointF(), bz.EndPoint.ToPointF());
                            break;
                        case QuadraticBezierSegment qbz:
                            PathSink.AddQuadraticBeizer(qbz.ControlPoint.ToPointF(), qbz.EndPoint.ToPointF());
                            break;
                        case ArcFigureSegment arc:
                            PathSink.AddArc(arc.Segment.ToArcSegment());
                            break;

                    }
                }
                PathSink.EndFigure(figureEnd);
                _hasFigures = true;
                // The segments are cleared only after the sink has the whole figure, so the same
                // instance can then build the next figure.
                _segments.Clear();
            }
            _figureStarted = false;
        }

        /// <summary>
        /// Cancels creation of the current figure;
        /// removes all segments.
        /// </summary>
        public void CancelFigure()
        {
            _segments.Clear();
            _figureStarted = false;
        }

        /// <summary>
        /// Adds an elliptical arc to the current figure.
        /// </summary>
        /// <param name="arcSegment">An arc to add.</param>
        [CLSCompliant(false)]
        public void AddArc(ArcSegment arcSegment)
        {
            // Segments are only collected here. They reach the sink when EndFigure runs.
            _segments.Add(new ArcFigureSegment { Segment = arcSegment });
        }

        /// <summary>
        /// Adds a path segment to the current figure.
        /// </summary>
        /// <param name="pointTo">Specifies the end point of the line in the current coordinate space.</param>
        public void AddLine(PointF pointTo)
        {
            _segments.Add(new LineSegment { Point = pointTo });
        }

        /// <summary>
        /// Adds a bezier segment to the current figure.
        /// </summary>
        /// <param name="p1">The first control point defined in the current coordinate space.</param>
        /// <param name="p2">The second control point defined in the current coordinate space.</param>
        /// <param name="endPoint">The end point of the bezier, defined in the current coordinate space.</param>
        public void AddBezier(PointF p1, PointF p2, PointF endPoint)
        {
            _segments.Add(new BezierSegment { ControlPoint1 = p1, ControlPoint2 = p2, EndPoint = endPoint });
        }

        /// <summary>
        /// Adds a quadratic bezier segment to the current figure.
        /// </summary>
        /// <param name="p1">The control point of the bezier segment to draw, defined in the current coordinate space.</param>
        /// <param name="endPoint">The end point of the bezier, defined in the current coordinate space.</param>
        public void AddQuadraticBezier(PointF p1, PointF endPoint)
        {
            _segments.Add(new QuadraticBezierSegment { ControlPoint = p1, EndPoint = endPoint });
        }

        /// <summary>
        /// Private segment records that stay in memory until EndFigure replays them.
        /// </summary>
        private class LineSegment : PathSegment
        {
            public PointF Point;
        }

        private class BezierSegment : PathSegment
        {
            public PointF ControlPoint1;
            public PointF ControlPoint2;
            public PointF EndPoint;
        }

        private class QuadraticBezierSegment : PathSegment
        {
            public PointF ControlPoint;
            public PointF EndPoint;
        }

        private class ArcFigureSegment : PathSegment
        {
            public ArcSegment Segment;
        }
    }
}
