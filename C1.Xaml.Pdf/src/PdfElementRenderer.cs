using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PointF = System.Drawing.PointF;
using Pen = GrapeCity.Documents.Drawing.Pen;
using PenLineCap = GrapeCity.Documents.Drawing.PenLineCap;
using PenLineJoin = GrapeCity.Documents.Drawing.PenLineJoin;

namespace C1.Xaml.Pdf
{
    class PdfElementRenderer
    {
        /// <summary>
        /// fontScale is not used; text is drawn at the element's own font size.
        /// </summary>
        public static void Render(C1PdfDocument pdf, FrameworkElement e, double fontScale)
        {
            RenderVisualTree(pdf, e, e);
        }

        static Point _pointEmpty = new Point(0, 0);

        /// <summary>
        /// 3.125 is passed to drawing handlers as a resolution scale; this class does not apply it.
        /// </summary>
        static ScaleTransform _resXform = new ScaleTransform { ScaleX = 3.125, ScaleY = 3.125 };
        static void RenderVisualTree(C1PdfDocument pdf, FrameworkElement e, FrameworkElement root)
        {
            // check visibility
            if (e.Visibility != Visibility.Visible || e.Opacity < 0.1)
                return;

            // get element bounds
            var rc = GetBounds(e, root);

            // allow controlling how elements are drawn
            var args = new DrawingElementEventArgs(e, root, rc, _resXform);
            
            // Handlers can draw the element themselves and set Handled. The whole subtree,
            // including its children, is then skipped.
            pdf.OnDrawingElement(args);
            if (args.Handled)
                return;

            // clip to element bounds on demand
            bool clip = e.Clip != null && e.ClipToBounds;
            if (clip)
            {
                // The clip bounds are relative to the element, so they are shifted by the
                // element's position in root coordinates.
                var rcClip = C1PdfDocument.ToPoints(e.Clip.Bounds);
                rcClip.X += rc.Left;
                rcClip.Y += rc.Top;
                pdf.SetClipRect(rcClip);
            }

            // render element and its children
            RenderElement(pdf, e, root, rc);
            // Each entry keeps the child index so that equal ZIndex values fall back to
            // visual-tree order. List.Sort is not stable, so the index acts as the tiebreak.
            var children = new List<KeyValuePair<FrameworkElement, int>>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
            {
                // add FrameworkElement to child list
                var child = VisualTreeHelper.GetChild(e, i) as FrameworkElement;
                if (child != null)
                {
                    children.Add(new KeyValuePair<FrameworkElement, int>(child, i));
                }

                // add and nested FrameworkElements to child list
                var containerVisual = VisualTreeHelper.GetChild(e, i) as ContainerVisual;
                if (containerVisual != null)
                {
                    foreach (var visual in containerVisual.Children)
                    {
                        child = visual as FrameworkElement;
                        if (child != null)
                        {
                            // Elements nested one level inside a ContainerVisual share the index
                            // of that container.
                            children.Add(new KeyValuePair<FrameworkElement, int>(child, i));
                        }
                    }
                }
            }

            // zIndex allows to change the childrenorder
            children.Sort((lhs, rhs) =>
            {
                int res = Panel.GetZIndex(lhs.Key).CompareTo(Panel.GetZIndex(rhs.Key));
                if (res == 0)
                {
                    res = lhs.Value.CompareTo(rhs.Value);
                }
                return res;
            });

            foreach (var child in children)
            {
                // render child
                RenderVisualTree(pdf, child.Key, root);
            }

            // done with clip
            if (clip)
            {
                // Every SetClipRect above is paired with this reset once the children are drawn.
                pdf.ResetClipRect();
            }
        }
        static void RenderElement(C1PdfDocument pdf, FrameworkElement e, FrameworkElement root, Rect rc)
        {
            // skip if not visible
            if (e.Opacity < 0.8 || e.Visibility != Visibility.Visible) return;

            // element info
            var type = e.GetType();
            var transform = System.Windows.Media.Matrix.Identity;
            var wpfWidth = rc.Width;
            var wpfHeight = rc.Height;
            float pdfWidth = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(e.ActualWidth);
            float pdfHeight = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(e.ActualHeight);

            // In WPF and UWP, Shape.RenderedGeometry is influenced by Shape.GeometryTransform.
            // So, when the Shape is subject to Shape.GeometryTransform, we need to cancel it.
            var shape = e as Shape;
            if (shape != null && shape.GeometryTransform != Transform.Identity)
            {
                transform = shape.GeometryTransform.Value;
                // GeometryTransform is one of the following kind.
                // (1) m11=m22=1,offset=correctPostion
                // (2) other than (1)
                // However, UWP pays attention only to m11 and m22, and ignores offset. 
                // Consequently, in UWP, the value of M11 and M22 in (1) go to (2) and adjust the offset with the scale ((2) in this explanation).
                // And if it is judged that the shape did not do the correct transformation, do the adjustment.
                // Instead,we only need to adjust the offset of GeometryTransform.
                var offsetX = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(transform.OffsetX);
                var offsetY = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(transform.OffsetY);
                // The offset is corrected by the part of the scale that is applied around the
                // origin rather than around the element's position. With M11 = 2 and rc.X = 10,
                // this subtracts 10 from OffsetX.
                transform.OffsetX = offsetX + rc.X * (1 - transform.M11);
                transform.OffsetY = offsetY + rc.Y * (1 - transform.M22);
            }

            // skip rotated rectangles (include rotated letters)
            if (e is TextBlock && Math.Round(wpfHeight / wpfWidth, 3) == Math.Round(pdfWidth / pdfHeight, 3))
            {
                // The element's own size in points matches its on-screen bounds with width and
                // height swapped, which is what a quarter-turn rotation produces. For example,
                // 20x100 bounds from a 100x20 element is treated as a rotated TextBlock. The
                // rectangle is rebuilt with the swapped size, centred on the original horizontal
                // midpoint.
                rc = new Rect(
                    rc.Left + rc.Width / 2 - rc.Height / 2, 
                    rc.Top + rc.Height / 2 - rc.Width / 2,
                    rc.Height,
                    rc.Width);
            }
            else if (wpfWidth > 0 && pdfWidth > 0 && wpfHeight > 0 && pdfHeight > 0 &&
                Math.Round(wpfWidth / pdfWidth, 3) != Math.Round(wpfHeight / pdfHeight, 3))
            {
                // (CodePlex 23699) non-square scaling; handle rotation
                double distSrc = Math.Sqrt(pdfWidth * pdfWidth + pdfHeight * pdfHeight);
                double distDst = Math.Sqrt(wpfWidth * wpfWidth + wpfHeight * wpfHeight);
                double angSrc = Math.Asin(pdfWidth / distSrc) * 180 / Math.PI;
                double angDst = Math.Asin(wpfWidth / distDst) * 180 / Math.PI;
                float center = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(root.RenderSize.Width / 2);
                double angle = rc.X > center ? angSrc + angDst : angSrc - angDst;
                transform.RotateAt(angle, rc.X, rc.Y);

                // replace it with a non-rotated rectangle
                var ratio = distDst / distSrc;
                rc.Width = ratio * pdfWidth;
                rc.Height = ratio * pdfHeight;
            }

            // apply transform (if any)
            if (!transform.IsIdentity)
            {
                // "q" saves the PDF graphics state so the transform below stays local. It must be
                // matched by the "Q" written at the end of this method.
                pdf.Write("q\r\n");
                pdf.SetTransform(transform);
            }

            // special-handling for some common types
            var specialTypes = new List<string> { "BulletChrome" };

            var rectangle = e as Rectangle;
            if (rectangle != null)
            {
                var th = new Thickness(rectangle.StrokeThickness);
                StrokeFillRect(pdf, e, rc, rectangle.Fill, rectangle.Stroke, th, new Size(0, 0));
            }
            else if (e is Ellipse)
            {
                var el = e as Ellipse;
                pdf.FillEllipse(GetColor(el.Fill), rc);
                if (el.StrokeThickness > 0)
                {
                    var p = GetPen(el);
                    pdf.DrawEllipse(p, rc);
                }
            }
            else if (e is Border)
            {
                // skip very small borders
                var ee = e as Border;
                // A Border returns here, so the closing "Q" is written first when a transform was
                // pushed above.
                if (rc.Width < 2 && rc.Height < 2)
                {
                    if (!transform.IsIdentity)
                        pdf.Write("Q\r\n");
                    return;
                }

                // calculate corner rx/ry values
                var sc = GetScaleTransform(ee, root);
                // Only the top-left corner radius is used, scaled by the average of the X and Y
                // scale factors.
                double r = ee.CornerRadius.TopLeft * (sc.X + sc.Y) / 2;
                var dim = new Size(r, r);

                // draw rectangle background (PDF userSpceUnit may need to adjust here)
                if (ee.Opacity == 1)
                {
                    // search tree for opaque backgrounds
                    var pnl = ee.Parent as FrameworkElement;
                    while (pnl != null)
                    {
                        var brd = pnl as Border;
                        if (brd != null && brd.Background != null)
                        {
                            pdf.FillRectangle(GetColor(brd.Background), rc);
                            break;
                        }
                        pnl = pnl.Parent as FrameworkElement;
                    }
                }

                // no luck, go to the default operation and draw the border
                StrokeFillRect(pdf, e, rc, ee.Background, ee.BorderBrush, ee.BorderThickness, dim);
            }
            else if (e is TextBlock)
            {
                pdf.DrawString(e as TextBlock, rc);
            }
            else if (e.GetType().Name == "TextBoxView")
            {
                // The text host has no TextBox properties of its own, so the nearest TextBox
                // ancestor supplies the text and font settings.
                var parent = VisualTreeHelper.GetParent(e);
                TextBox tb = null;
                while (parent != null)
                {
                    tb = parent as TextBox;
                    if (tb != null) { break; }
                    parent = VisualTreeHelper.GetParent(parent);
                }

                if (tb != null)
                {
                    // create a textblock with the same properties as the textbox
                    var tblock =
                        new TextBlock()
                        {
                            HorizontalAlignment = tb.HorizontalAlignment,
                            VerticalAlignment = tb.VerticalAlignment,
                            Clip = tb.Clip,
                            Text = tb.Text,
                            TextAlignment = tb.TextAlignment,
                            TextWrapping = tb.TextWrapping,
                            FontFamily = tb.FontFamily,
                            FontSize = tb.FontSize,
                            FontWeight = tb.FontWeight,
                            FontStretch = tb.FontStretch,
                            FontStyle = tb.FontStyle,
                            Foreground = tb.Foreground,
                        };
                    pdf.DrawString(tblock, rc);
                }
            }
            else if (e is System.Windows.Controls.Image)
            {
                // grab the image (some images are children of a container control)
                var imgCtl = e as System.Windows.Controls.Image;
                var bmp = imgCtl.Source as BitmapSource;
                // A bitmap whose Image sits in a parent element is drawn against the parent's
                // bounds. Any failure while copying or drawing it is ignored, so the image is then
                // skipped.
                var con = bmp != null ? imgCtl.Parent as FrameworkElement : null;
                if (con != null)
                {
                    var rcCon = GetBounds(con, root);
                    try
                    {
                        var img = new WriteableBitmap(bmp);
                        pdf.DrawImage(img, rc, rcCon);
                    }
                    catch
                    {

                    }
                }
                else if (bmp != null)
                {
                    var img = new WriteableBitmap(bmp);
                    pdf.DrawImage(img, rc);
                }
                else if (imgCtl.Source is DrawingImage)
                {
                    var draw = imgCtl.Source as DrawingImage;
                    if (draw.Drawing is GeometryDrawing)
                    {
                        var geo = (draw.Drawing as GeometryDrawing).Geometry;
                        if (geo is StreamGeometry)
                        {
                            var g = (StreamGeometry)geo;
                            var outline = g.GetOutlinedPathGeometry();
                            var xf = GetScaleTransform(e, root);
                            var gdraw = draw.Drawing as GeometryDrawing;
                            DrawPathGeometry(outline, pdf, xf.X, xf.Y, rc, GetColor(gdraw.Brush), gdraw.Pen != null ? GetPen(gdraw.Pen) : null);
                        }
                    }
                }
            }
            else if (e is Panel)
            {
                var p = e as Panel;
                pdf.FillRectangle(GetColor(p.Background), rc);
            }
            else if (e is System.Windows.Shapes.Path)
            {
                var path = e as System.Windows.Shapes.Path;
                DrawPath(path, pdf, rc, root);
            }
            else if (e is System.Windows.Shapes.Polygon)
            {
                var polygon = e as System.Windows.Shapes.Polygon;
                DrawPolygon(polygon, pdf, rc, root);
            }
            else if (e is Polyline)
            {
                // http://msdn.microsoft.com/en-us/library/system.windows.shapes.polyline.aspx
                var polyline = e as Polyline;
                DrawPolyline(polyline, pdf, rc, root);
            }
            else if (e is Line)
            {
                // https://docs.microsoft.com/en-us/dotnet/api/system.windows.shapes.line
                var line = e as Line;
                var pen = GetPen(line);

                var start = ToPoints(e, root, new System.Windows.Point(line.X1, line.Y1));
                var end = ToPoints(e, root, new System.Windows.Point(line.X2, line.Y2));

                pdf.DrawLine(pen, start.X, start.Y, end.X, end.Y);
            }
            else if (specialTypes.Contains(type.Name))
            {
                // get element background (ComboBox, etc)
                var b = type.GetProperty("Background").GetValue(e, null) as Brush;
                var thickness = new Thickness(1);
                StrokeFillRect(pdf, e, rc, b ?? Brushes.White, type.GetProperty("BorderBrush").GetValue(e, null) as Brush ?? Brushes.Black, thickness, new Size(0, 0));

                // bullet
                if (type.Name == "BulletChrome")
                {
                    bool? isChecked = (bool?)type.GetProperty("IsChecked").GetValue(e, null);
                    if (isChecked == true)
                    {
                        // The check mark is a fixed geometry drawn in black. The temporary Canvas
                        // is measured and arranged so that the Path gets a layout size before
                        // DrawPath reads ActualWidth and ActualHeight.
                        var pth = new System.Windows.Shapes.Path()
                        {
                            Opacity = 1,
                            Margin = new Thickness(1),
                            Stretch = Stretch.None,
                            Fill = Brushes.Black,
                            SnapsToDevicePixels = true,
                            Data = Geometry.Parse("F1 M 9.97498,1.22334L 4.6983,9.09834L 4.52164,9.09834L 0,5.19331L 1.27664,3.52165L 4.255,6.08833L 8.33331,1.52588e-005L 9.97498,1.22334 Z"),
                        };
                        var panel = new System.Windows.Controls.Canvas()
                        {
                            Width = e.ActualWidth,
                            Height = e.ActualHeight,
                            Children = { pth },
                        };
                        panel.Measure(e.RenderSize);
                        panel.Arrange(new Rect(e.RenderSize));

                        // center bullet
                        double dx = -1.5;
                        // Inflating by -1.5 times the 1-unit margin shrinks the rectangle by 1.5
                        // on every side, to centre the mark.
                        rc.Inflate(pth.Margin.Left * dx, pth.Margin.Top * dx);

                        // render bullet
                        DrawPath(pth, pdf, rc, root);
                    }
                    else if (isChecked == null) // draw the indeterminate bullet
                    {
                        // An indeterminate check box draws a black square inset by 2 units,
                        // stroked with the box background.
                        rc.Inflate(-2, -2);
                        StrokeFillRect(pdf, e, rc, Brushes.Black, b, thickness, new Size(0, 0));
                    }
                }
            }
            else if (VisualTreeHelper.GetChildrenCount(e) == 0 && pdf.DrawPreferences == DrawElementPreferences.Pixels)
            {
                // if there are no children then just draw the item
                DrawElement(e, pdf, rc);
            }

            // done with transform
            if (!transform.IsIdentity)
            {
                pdf.Write("Q\r\n");
            }
        }
        /// <summary>
        /// Render WPF path object.
        /// Used to draw doughnut and pie chart shapes.
        /// </summary>
        /// <param name="path">WPF path.</param>
        /// <param name="pdf">Destination PDF file.</param>
        /// <param name="bounds">Destination bounds.</param>
        static void DrawPath(System.Windows.Shapes.Path path, C1PdfDocument pdf, Rect bounds, FrameworkElement root = null)
        {
            if (pdf.DrawPreferences == DrawElementPreferences.Pixels)
            {
                DrawElement(path, pdf, bounds);
                return;
            }

            // calculate scale so we apply right size for line thickness
            double xc, yc;
            // The scale is taken from the bounds compared with the layout size. The render
            // transform is used only when either size is zero.
            if (bounds.Width > 0 && path.ActualWidth > 0 && bounds.Height > 0 && path.ActualHeight > 0)
            {
                // get scale directly from bounds dimensions
                xc = bounds.Width / path.ActualWidth;
                yc = bounds.Height / path.ActualHeight;
            }
            else
            {
                // get thickness scale from renderTransform
                var sct = GetScaleTransform(path, root);
                xc = sct.X;
                yc = sct.Y;
            }

            var dashed = path.StrokeDashArray.Count > 0;
            var clr = GetColor(path.Fill);

            // path data: either PathGeometry or StreamGeometry
            PathGeometry geom = null;
            var pathGeom = path.Data as PathGeometry;
            if (pathGeom != null)
            {
                geom = pathGeom;
            }
            else
            {
                var streamGeom = path.Data as StreamGeometry;
                if (streamGeom != null)
                {
                    // A flattened geometry keeps only lines, so the point list below never
                    // contains arcs or curves.
                    geom = streamGeom.GetFlattenedPathGeometry();

                    // if we have a dashed path, flatten then create a new stream
                    if (geom != null & dashed)
                    {
                        // create background to hide chart axis
                        DrawPathGeometry(geom, pdf, xc, yc, bounds, clr);

                        // create a new path from the dash line
                        var pen = new System.Windows.Media.Pen { Brush = path.Stroke, Thickness = path.StrokeThickness, DashStyle = new System.Windows.Media.DashStyle(path.StrokeDashArray, path.StrokeDashOffset) };
                        geom = streamGeom.GetWidenedPathGeometry(pen).GetOutlinedPathGeometry();

                        clr = Color.FromArgb(0, 255, 255, 255); // hide dashed line; we only need the path
                    }
                }
            }

            // now render path geometry
            if (geom != null)
            {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                // A scale of exactly 1 means device units, which are converted to points. Any
                // other scale multiplies the thickness by the average of the two factors.
                var thickness = xc == 1 && yc == 1 ? C1.Pdf.C1PdfDocumentBase.ToPoints(path.StrokeThickness) : path.StrokeThickness * (xc + yc) / 2;
                var pen = GetPen(path.Stroke, thickness);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.

                DrawPathGeometry(geom, pdf, xc, yc, bounds, clr, pen, dashed);
            }
            else
            {
                // didn't find data, draw path's bitmap
                DrawElement(path, pdf, bounds);
            }
        }
        static void DrawPathGeometry(PathGeometry geometry, C1PdfDocument pdf, double xc, double yc, Rect bounds, Color clr, Pen pen = null, bool dashed = false)
        {
            // for each path
            var points = new List<PointF>();
            var types = new List<byte>();
            // Every point gets a type code: 0 starts a figure, 1 is a line, 2 is a quadratic
            // point, and 3 is a cubic Bezier point. The lambda returns the unscaled point, and
            // ArcToBezier needs it as the arc start.
            Func<Point, byte, PointF> add = (point, type) =>
            {
                var pointF = (xc == 1 && yc == 1)
                    ? new PointF((float)C1.Pdf.C1PdfDocumentBase.ToPoints(point.X), (float)C1.Pdf.C1PdfDocumentBase.ToPoints(point.Y))
                    : new PointF((float)(xc * point.X), (float)(yc * point.Y));
                pointF.X += (float)bounds.X;
                pointF.Y += (float)bounds.Y;
                points.Add(pointF);
                types.Add(type);
                return C1PdfDocument.ToPoint(point);
            };
            foreach (PathFigure figure in geometry.Figures)
            {
                points.Clear();
                types.Clear();
                PointF start = add(figure.StartPoint, 0);
                bool close = figure.IsClosed;
                bool fill = figure.IsFilled;

                // for each segment
                foreach (PathSegment segment in figure.Segments)
                {
                    var line = segment as LineSegment;
                    if (line != null)
                    {
                        start = add(line.Point, 1);
                        continue;
                    }

                    var quadratic = segment as QuadraticBezierSegment;
                    if (quadratic != null)
                    {
                        add(quadratic.Point1, 2);
                        start = add(quadratic.Point2, 2);
                        continue;
                    }

                    var bz = segment as BezierSegment;
                    if (bz != null)
                    {
                        add(bz.Point1, 3);
                        add(bz.Point2, 3);
                        start = add(bz.Point3, 3);
                        continue;
                    }

                    // special handling for PolylineSegment and PolyBezierSegment classes; can have many vertices (global line thickness)
                    var polyline = segment as PolyLineSegment;
                    if (polyline != null)
                    {
                        foreach (var pt in polyline.Points)
                        {
                            start = add(pt, 1);
                        }
                        continue;
                    }
                    var polyquad = segment as PolyQuadraticBezierSegment;
                    if (polyquad != null)
                    {
                        foreach (var pt in polyquad.Points)
                        {
                            start = add(pt, 2);
                        }
                        continue;
                    }
                    var polybz = segment as PolyBezierSegment;
                    if (polybz != null)
                    {
                        foreach (var pt in polybz.Points)
                        {
                            start = add(pt, 3);
                        }
                        continue;
                    }

                    // special handling for ArcSegments
                    var arc = segment as ArcSegment;
                    if (arc != null)
                    {
                        var bp = ArcToBezier(start, arc);
                        foreach (var pt in bp)
                        {
                            start = add(pt, 3);
                        }
                    }
                }

                // points and types are cleared at the start of each figure, so each figure's
                // output contains only its own points.
                var pts = points.ToArray();
                var tps = types.ToArray();
                if (pts.Length > 1)
                {
                    // close path
                    tps[tps.Length - 1] |= 128;

                    if (dashed)
                    {
                        // we're asked to fill only (dashes);
                        // the path is drawn separately using the stroke color and width
                        pdf.FillPath(pen.Color, pts, tps, true);
                    }
                    else
                    {
                        // set fill color
                        if (fill && clr.A > 0)
                        {
                            pdf.FillPath(C1PdfDocument.ToColor(clr), pts, tps, true);
                        }

                        // render it
                        if (pen != null)
                            pdf.DrawPath(pen, pts, tps, close);
                    }
                }
            }
        }
        static System.Windows.Point[] ArcToBezier(PointF start, ArcSegment arcSegment)
        {
            var pp = C1.Util.GraphicsRendering.ArcToBezier(start, C1PdfDocument.ToPoint(arcSegment.Point), C1PdfDocument.ToSize(arcSegment.Size)
                , arcSegment.RotationAngle, arcSegment.SweepDirection == SweepDirection.Clockwise);
            var pp2 = new System.Windows.Point[pp.Length];
            for (var i = 0; i < pp2.Length; i++)
            {
                pp2[i] = new System.Windows.Point(pp[i].X, pp[i].Y);
            }

            return pp2;
        }
        /// <summary>
        /// Render WPF polyline object.
        /// </summary>
        /// <param name="polyline">WPF polyline.</param>
        /// <param name="pdf">Destination PDF file.</param>
        /// <param name="bounds">Destination bounds.</param>
        static void DrawPolyline(Polyline polyline, C1PdfDocument pdf, Rect bounds, FrameworkElement root = null)
        {
            // draw polygon outline
            var pen = GetPen(polyline);
            var ptsf = new List<PointF>();
            foreach (var pt in polyline.Points)
            {
                var p = ToPoints(polyline, root, pt);
                ptsf.Add(new PointF((float)p.X, (float)p.Y));
            }
            var pts = ptsf.ToArray();
            // A single point, or none, cannot form a line, so a bitmap snapshot is drawn instead.
            if (pts.Length > 1)
            {
                pdf.DrawLines(pen, pts);
            }
            else
            {
                // didn't find data, draw path's bitmap
                DrawElement(polyline, pdf, bounds);
            }
        }
        /// <summary>
        /// Render WPF polygon object.
        /// </summary>
        /// <param name="polygon">WPF polygon.</param>
        /// <param name="pdf">Destination PDF file.</param>
        /// <param name="bounds">Destination bounds.</param>
        static void DrawPolygon(Polygon polygon, C1PdfDocument pdf, Rect bounds, FrameworkElement root = null)
        {
            // fill and draw polygon outline
            var pen = GetPen(polygon);
            var fill = GetColor(polygon.Fill);
            var pts = new List<System.Windows.Point>();
            foreach (var pt in polygon.Points)
            {
                pts.Add(ToPoints(polygon, root, pt));
            }
            var ptsf = pts.ToArray();
            // At least three points are needed for a polygon. Anything less falls back to a
            // snapshot.
            if (ptsf.Length > 2)
            {
                pdf.FillPolygon(fill, ptsf, GrapeCity.Documents.Drawing.FillMode.Winding);
                pdf.DrawPolygon(pen, ptsf);
            }
            else
            {
                // didn't find data, draw path's bitmap
                DrawElement(polygon, pdf, bounds);
            }
        }
        /// <summary>
        /// Render WPF element snapshot.
        /// Used as a last resort.
        /// </summary>
        /// <param name="e">WPF element.</param>
        /// <param name="pdf">Destination PDF file.</param>
        /// <param name="bounds">Destination bounds.</param>
        static void DrawElement(FrameworkElement e, C1PdfDocument pdf, Rect bounds)
        {
            var bmp = CreateBitmap(e);
            var img = new WriteableBitmap(bmp);
            pdf.DrawImage(img, bounds);
        }
        /// <summary>
        /// Create a bitmap for the element.
        /// </summary>
        /// <param name="element">Element to turn into a bitmap.</param>
        /// <returns>Bitmap of the element.</returns>
        static BitmapSource CreateBitmap(FrameworkElement element)
        {
            int bmpWidth = (int)Math.Ceiling(element.ActualWidth);
            int bmpHeight = (int)Math.Ceiling(element.ActualHeight);

            // incase an empty element snuck through
            bmpWidth = bmpWidth == 0 ? 1 : bmpWidth;
            bmpHeight = bmpHeight == 0 ? 1 : bmpHeight;

            // 96 DPI makes one pixel equal one WPF unit.
            var retBmp = new RenderTargetBitmap(bmpWidth, bmpHeight, 96, 96, PixelFormats.Default);
            retBmp.Render(element);
            return retBmp;
        }
        /// <summary>
        /// Transform a WPF point into a PDF point.
        /// </summary>
        /// <param name="e">WPF element parent.</param>
        /// <param name="root">WPF element root.</param>
        /// <param name="pt">Point to transform (WPF units).</param>
        /// <returns>PDF point from WPF point.</returns>
        static System.Windows.Point ToPoints(FrameworkElement e, FrameworkElement root, System.Windows.Point pt)
        {
            pt = e.TransformToVisual(root).Transform(pt);
            return new Point(C1.Pdf.C1PdfDocumentBase.ToPoints(pt.X), C1.Pdf.C1PdfDocumentBase.ToPoints(pt.Y));
        }
        /// <summary>
        /// Get a <see cref="Rect"/> bounds object in device coordinates for an element.
        /// </summary>
        /// <param name="e">Element.</param>
        /// <param name="root">Root element (reference for bounds; usually our container).</param>
        /// <returns>Element bounds.</returns>
        static Rect GetBounds(FrameworkElement e, FrameworkElement root)
        {
            return GetBounds(e, root, e.RenderSize);
        }
        /// <summary>
        /// Get a <see cref="Rect"/> bounds object in device coordinates for an element.
        /// </summary>
        /// <param name="e">Element.</param>
        /// <param name="root">Root element (reference for bounds; usually our container).</param>
        /// <param name="sz">Element size in WPF units.</param>
        /// <returns>Element bounds (in WPF/PDF units)</returns>
        static Rect GetBounds(FrameworkElement e, FrameworkElement root, Size sz)
        {
            // get WPF element bounds
            var tl = e.TransformToVisual(root).Transform(_pointEmpty);
            var br = e.TransformToVisual(root).Transform(new Point(sz.Width, sz.Height));
            var rc = new Rect(
                tl.X,
                tl.Y,
                System.Math.Abs(br.X - tl.X),
                System.Math.Abs(br.Y - tl.Y));

            // swap sides for RightToLeft controls
            if (e.FlowDirection == FlowDirection.RightToLeft)
            {
                // Mirrored elements are reflected across the root's width. The unconverted element
                // size is used here because the result is converted to points afterwards.
                rc.X = root.RenderSize.Width - rc.X - sz.Width;
            }

            // return rectangle in PDF units
            return C1PdfDocument.ToPoints(rc);
        }
        /// <summary>
        /// Check whether element has a rotation transform. If so, return the rotation angle in degrees.
        /// </summary>
        /// <param name="e">Element to check.</param>
        /// <returns>Rotation value in degrees (or 0 for elements with no rotation transform).</returns>
        internal static double GetAngleTransform(FrameworkElement e, FrameworkElement root = null)
        {
            // we're only interested in rotation, not scaling
            var mx = GetTransform(e);
            var angle = System.Math.Atan2(mx.M21, mx.M11) * 180 / System.Math.PI;
            return angle;
        }
        /// <summary>
        /// Get scaling from a FrameworkElement.RenderTransform property.
        /// </summary>
        /// <param name="e">WPF element.</param>
        /// <returns>WPF renderTransform scaling transform.</returns>
        internal static Point GetScaleTransform(FrameworkElement e, FrameworkElement root = null)
        {
            var mx = GetTransform(e);

            // we're only interested in scaling, no rotation
            if (System.Math.Atan2(mx.M21, mx.M11) != 0)
            {
                mx = Matrix.Identity;
            }
            return new Point(mx.M11, mx.M22);
        }
        /// <summary>
        /// Gets the <see cref="System.Windows.Media.Matrix"/> value that transforms 
        /// this <see cref="System.Windows.UIElement"/> to its parent element.
        /// </summary>
        /// <param name="e">WPF element.</param>
        /// <returns>WPF renderTransform matrix transform.</returns>
        internal static System.Windows.Media.Matrix GetTransform(FrameworkElement e, FrameworkElement root = null)
        {
            var mx = System.Windows.Media.Matrix.Identity;
            if (e != null && e.Parent != null)
            {
                try
                {
                    // This only works when TransformToVisual returns a MatrixTransform. Any other
                    // result, or a failure, falls back to identity.
                    mx = ((MatrixTransform)((e.TransformToVisual(root ?? e.Parent as FrameworkElement)))).Matrix;
                }
                catch
                {
                }
            }
            return mx;
        }
        /// <summary>
        /// Create a PDF pen from a WPF pen.
        /// </summary>
        /// <param name="p">WPF pen.</param>
        /// <returns>The pen converted into Pdf object.</returns>
        static Pen GetPen(System.Windows.Media.Pen p)
        {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
            var pen = GetPen(p.Brush, C1.Pdf.C1PdfDocumentBase.ToPoints(p.Thickness));
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
            // Only the start cap is copied. The end cap and the dash cap are not read.
            switch (p.StartLineCap)
            {
                case System.Windows.Media.PenLineCap.Flat:
                    pen.LineCap = PenLineCap.Flat;
                    break;
                case System.Windows.Media.PenLineCap.Round:
                    pen.LineCap = PenLineCap.Round;
                    break;
                case System.Windows.Media.PenLineCap.Square:
                    pen.LineCap = PenLineCap.Square;
                    break;
            }

            switch (p.LineJoin)
            {
                case System.Windows.Media.PenLineJoin.Bevel:
                    pen.LineJoin = PenLineJoin.Bevel;
                    break;
                case System.Windows.Media.PenLineJoin.Round:
                    pen.LineJoin = PenLineJoin.Round;
                    break;
                case System.Windows.Media.PenLineJoin.Miter:
                    pen.LineJoin = PenLineJoin.Miter;
                    break;
            }

            if (p.DashStyle != null && p.DashStyle.Dashes.Count > 0)
            {
                // WPF dash lengths are copied unchanged here. In GetPen(Shape), by contrast, the
                // offset is converted to points.
                pen.DashOffset = (float)p.DashStyle.Offset;
                var dashes = new List<float>();
                foreach (var dash in p.DashStyle.Dashes)
                {
                    dashes.Add((float)dash);
                }

                pen.DashPattern = dashes.ToArray();
            }

            return pen;
        }
        /// <summary>
        /// Create a PDF pen from a WPF shape.
        /// </summary>
        /// <param name="shape">WPF shape.</param>
        /// <returns>The pen converted into PDF object.</returns>
        static Pen GetPen(Shape shape)
        {
            var thickness = C1.Pdf.C1PdfDocumentBase.ToPoints(shape.StrokeThickness);
            var pen = GetPen(shape.Stroke, thickness);
            if (shape.StrokeDashArray.Count > 0)
            {
                // ref: http://msdn.microsoft.com/en-us/library/system.drawing.pen.dashpattern(VS.80).aspx
                var da = shape.StrokeDashArray.ToArray();
                pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
                pen.DashOffset = (float)C1.Pdf.C1PdfDocumentBase.ToPoints(shape.StrokeDashOffset);

                // scale dash amounts
                var dashes = new float[da.Length];
                for (int i = 0; i < da.Length; i++)
                {
                    dashes[i] = (float)da[i];
                }
                pen.DashPattern = dashes;
            }
            return pen;
        }
        /// <summary>
        /// Create a PDF pen from a WPF Brush and thickness.
        /// </summary>
        /// <param name="brush">WPF brush.</param>
        /// <param name="thickness">Pen thickness.</param>
        /// <returns>The pen converted into PDF object.</returns>
        internal static Pen GetPen(Brush brush, double thickness)
        {
            return new Pen(C1PdfDocument.ToColor(GetColor(brush)), (float)thickness);
        }
        /// <summary>
        /// Get color from a WPF brush.
        /// </summary>
        /// <param name="br">WPF brush.</param>
        /// <returns>The brush converted into Color object.</returns>
        internal static Color GetColor(Brush br)
        {
            SolidColorBrush sbr = br as SolidColorBrush;
            if (sbr != null)
            {
                return sbr.Color;
            }
            LinearGradientBrush gbr = br as LinearGradientBrush;
            if (gbr != null)
            {
                return GetColor(gbr.GradientStops);
            }
            RadialGradientBrush rbr = br as RadialGradientBrush;
            if (rbr != null)
            {
                return GetColor(rbr.GradientStops);
            }
            DrawingBrush dbr = br as DrawingBrush;
            if (dbr != null)
            {
                return GetColor(dbr.Drawing);
            }
            return Colors.Transparent;
        }
        /// <summary>
        /// Get an average color from a set of gradients.
        /// </summary>
        /// <param name="gsc">Gradient structure collection.</param>
        /// <returns>Simple color average from a gradient.</returns>
        static Color GetColor(GradientStopCollection gsc)
        {
            // The stops are averaged equally, ignoring their offsets and alpha; the result is
            // always opaque. For example, red (255,0,0) and blue (0,0,255) give (127,0,127). An
            // empty collection divides by zero.
            int r = 0, g = 0, b = 0;
            foreach (var gr in gsc)
            {
                var clr = gr.Color;
                r += clr.R;
                g += clr.G;
                b += clr.B;
            }
            return Color.FromArgb(0xff, (byte)(r / gsc.Count), (byte)(g / gsc.Count), (byte)(b / gsc.Count));
        }
        /// <summary>
        /// Get an average color from a Drawing object (from <see cref="DrawingGroup"/>).
        /// </summary>
        /// <param name="drawing">Gradient structure collection.</param>
        /// <returns>Simple color average from a gradient.</returns>
        static Color GetColor(Drawing drawing)
        {
            int n = 0, a = 0, r = 0, g = 0, b = 0;
            var group = drawing as DrawingGroup;
            if (group != null)
            {
                // Only direct GeometryDrawing children that have a brush are counted. Nested
                // groups contribute nothing, and with no matches the result is transparent.
                for (int i = 0; i < group.Children.Count; i++)
                {
                    var gdraw = group.Children[i] as GeometryDrawing;
                    if (gdraw != null && gdraw.Brush != null)
                    {
                        var clr = GetColor(gdraw.Brush);
                        a += clr.A;
                        r += clr.R;
                        g += clr.G;
                        b += clr.B;
                        n++;
                    }
                }
            }
            if (n > 0)
            {
                return Color.FromArgb((byte)(a / n), (byte)(r / n), (byte)(g / n), (byte)(b / n));
            }
            return Colors.Transparent;
        }
        /// <summary>
        /// Stroke and fill a rectangle in user space coordinates.
        /// </summary>
        /// <param name="pdf">Destination PDF file.</param>
        /// <param name="e">WPF element.</param>
        /// <param name="rc">Bounds rectangle.</param>
        /// <param name="fill">Fill brush.</param>
        /// <param name="stroke">Stroke brush.</param>
        /// <param name="thickness">Stroke thickness.</param>
        /// <param name="corners">Rotation radius for corners.</param>
        static void StrokeFillRect(C1PdfDocument pdf, FrameworkElement e, Rect rc, Brush fill, Brush stroke, Thickness thickness, Size corners)
        {
            var xc = GetScaleTransform(e);

            // fill the rectangle
            pdf.FillRectangle(GetColor(fill), rc, corners);

            // handle regular border case (same pen)
            Thickness th = thickness;
            // When all four sides are equal, one stroked rectangle is drawn and it keeps the
            // corner radius. Otherwise each side is filled as a separate square-cornered strip.
            if (th.Top == th.Bottom && th.Top == th.Left && th.Top == th.Right)
            {
                // stroke rectangle to scale
                if (th.Top > 0)
                {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var thickness1 = C1.Pdf.C1PdfDocumentBase.ToPoints(th.Left * xc.X);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var pen = GetPen(stroke, thickness1);
                    pdf.DrawRectangle(pen, rc, corners);
                }
            }
            else
            {
                // special handling for Border with uneven (or zero) thickness
                var sc = GetColor(stroke);

                // left
                if (th.Left > 0)
                {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var thickness1 = C1.Pdf.C1PdfDocumentBase.ToPoints(th.Left * xc.X);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    pdf.FillRectangle(sc, CreateSafeRect(rc.X, rc.Y, thickness1, rc.Height));
                }

                // top
                if (th.Top > 0)
                {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var thickness1 = C1.Pdf.C1PdfDocumentBase.ToPoints(th.Top * xc.Y);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    pdf.FillRectangle(sc, CreateSafeRect(rc.X, rc.Y, rc.Width, thickness1));
                }

                // right
                if (th.Right > 0)
                {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var thickness1 = C1.Pdf.C1PdfDocumentBase.ToPoints(th.Right * xc.X);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    // The right and bottom strips sit inside the rectangle, ending at its far
                    // edge.
                    pdf.FillRectangle(sc, CreateSafeRect(rc.Right - thickness1, rc.Y, thickness1, rc.Height));
                }

                // bottom
                if (th.Bottom > 0)
                {
#pragma warning disable CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    var thickness1 = C1.Pdf.C1PdfDocumentBase.ToPoints(th.Bottom * xc.Y);
#pragma warning restore CS0618 // 형식 또는 멤버가 사용되지 않습니다.
                    pdf.FillRectangle(sc, CreateSafeRect(rc.X, rc.Bottom - thickness1, rc.Width, thickness1));
                }
            }
        }
        /// <summary>
        /// Create a rectangle with the same dimensions, but safe.
        /// </summary>
        /// <param name="x">X destination.</param>
        /// <param name="y">Y destination.</param>
        /// <param name="w">Width.</param>
        /// <param name="h">Height.</param>
        /// <returns>Safe rectangle.</returns>
        static Rect CreateSafeRect(double x, double y, double w, double h)
        {
            // A negative width is turned positive and the rectangle moves left by that amount, so
            // it covers the same span. For example, x=10 and w=-4 becomes x=6 and w=4.
            if (w < 0)
            {
                w = -w;
                x -= w;
            }
            return new Rect(x, y, w, h);
        }
    }
}
