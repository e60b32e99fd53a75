#if GRAPECITY
using C1.Interop;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using Point = C1.Interop.Point;

namespace C1.Document.Util
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1ExportTextLayout : C1TextLayout
    {
        TextLayout m_nativeLayout;

        public C1ExportTextLayout(double resolution) : base()
        {
            m_nativeLayout = new TextLayout((float)resolution);
        }

        internal class ExportTextRange : C1TextLayoutRange
        {
            public ExportTextRange(string text, IC1TextFormat format) : base(text, format) { }
        }

        protected override C1TextLayoutRange CreateTextRange(string text, IC1TextFormat format)
        {
            return new ExportTextRange(text == null ? string.Empty : text, format);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Highlight = null;
        }

        public override void Clear()
        {
            base.Clear();
            m_nativeLayout.Clear();
        }

        private void DoMeasure(double zoom = 1)
        {
            m_nativeLayout.Clear();
            for (var i = 0; i < TextRanges.Count; i++)
            {
                var format = TextRanges[i].Format;
                m_nativeLayout.Append(
                        TextRanges[i].Text, 
                        new TextFormat() {
                            FontName = format.FontName,
                            FontSize = format.FontSize * (float)zoom,
                            FontBold = (format.FontWeight & C1FontWeight.Bold) == C1FontWeight.Bold,
                            FontItalic = (format.FontStyle & C1FontStyle.Italic) == C1FontStyle.Italic,
                            ForeColor = format.ForeColor,
                            BackColor = format.BackColor,
                            Underline = (format.TextDecoration & C1TextDecoration.Underline) == C1TextDecoration.Underline,
                            Strikethrough = (format.TextDecoration & C1TextDecoration.Strikeout) == C1TextDecoration.Strikeout
                        }).Format.ResolveFontName();
            }

            m_nativeLayout.FlowDirection = WritingMode == WritingMode.Horizontal ? FlowDirection.LeftToRight
                : WritingMode == WritingMode.VerticalLeftToRight ? FlowDirection.TopToBottomLeftToRight
                : FlowDirection.TopToBottomRightToLeft;

            m_nativeLayout.LineSpacingScaleFactor = (float)this.LineSpacing;
            m_nativeLayout.MaxHeight = (float?)MaxHeight;
            m_nativeLayout.MaxWidth = (float?)MaxWidth;
            m_nativeLayout.RightToLeft = RightToLeft;
            m_nativeLayout.WrapMode = WordWrap ? WrapMode.WordWrap : WrapMode.NoWrap;
            m_nativeLayout.FirstLineIsStartOfParagraph = NewParagraph;
            m_nativeLayout.ParagraphAlignment = LinesAlign == AlignVertEnum.Center ? ParagraphAlignment.Center
                        : LinesAlign == AlignVertEnum.Top ? ParagraphAlignment.Near
                        : LinesAlign == AlignVertEnum.Bottom ? ParagraphAlignment.Far
                        : ParagraphAlignment.Justified;
            m_nativeLayout.TextAlignment = TextAlign == AlignHorzEnum.Near ? TextAlignment.Leading
                        : TextAlign == AlignHorzEnum.Center ? TextAlignment.Center
                        : TextAlign == AlignHorzEnum.Far ? TextAlignment.Trailing
                        : TextAlignment.Justified;
            if (TextFitMode == TextFitMode.AutoCharSpacing)
            {
                m_nativeLayout.TextAlignment = TextAlignment.Distributed;
                m_nativeLayout.JustifiedTextExtension = 1000f;
                m_nativeLayout.JustifiedSpaceExtension = 0f;
            }
            else if (TextFitMode == C1.Document.TextFitMode.AutoEllipsis)
            {
                m_nativeLayout.Truncate(TrimmingGranularity.Character);
            }
            // zero line spacing for pdfexport
            m_nativeLayout.MinimalLineSpacing = 0f;

            m_nativeLayout.PerformLayout(false);
            Width = m_nativeLayout.ContentWidthIncludingTrailingWhitespace;
            Height = m_nativeLayout.ContentHeightIncludingTrailingWhitespace;
            if (zoom == 1 && MaxWidth != null && MaxHeight != null)
            {
                if (TextFitMode == TextFitMode.AutoFontSize || TextFitMode == TextFitMode.AutoFontShrinkOnly || TextFitMode == TextFitMode.AutoFontGrowOnly)
                {
                    var zoomW = MaxWidth / Width;
                    var zoomH = MaxHeight / Height;
                    zoom = Math.Min(zoomW.Value, zoomH.Value);
                    if (zoom > 1 && TextFitMode == TextFitMode.AutoFontShrinkOnly)
                        return;
                    if (zoom < 1 && TextFitMode == TextFitMode.AutoFontGrowOnly)
                        return;
                    if (Math.Abs(zoom - 1) < 0.0001)
                        return;
                    if (zoom != 1)
                        DoMeasure(zoom);
                }
            }
        }

        public override void MeasureAutoSize()
        {
            DoMeasure();
        }

        public override void MeasureLayout()
        {
            DoMeasure();
        }

        protected virtual void DrawSvg(C1Graphics graphics, string svg, RectangleF rect)
        {
            if (graphics is C1HtmlGraphics html)
            {
                html.SvgWriter.WriteRaw(svg);
            }
            if (graphics is C1PdfGraphics pdf)
            {
                pdf.BeginTransform();
                pdf.DrawSvg(svg, rect);
                pdf.EndTransform();
            }
        }

        public override void Draw(C1Graphics graphics, double x, double y)
        {
            var nativeGraphics = graphics.NativeGraphics as GcGraphics;
            GcSvgGraphics svgGcGraphics = null;
            if (nativeGraphics == null)
            {
                svgGcGraphics = new GcSvgGraphics(0f, 0f);
                svgGcGraphics.DrawTextAsPath = !(graphics is C1HtmlGraphics) && !(graphics is C1PdfGraphics);
                nativeGraphics = svgGcGraphics;
            }

            if (nativeGraphics != null)
            {
                // use native gcGraphics
                m_nativeLayout.Resolution = nativeGraphics.Resolution;

                DoMeasure();

                var transformPrev = nativeGraphics.Transform;
                if (svgGcGraphics != null)
                {
                    var pt = new PointF((float)x, (float)y);
                    var trans = graphics.GetPathTransform(); 
                    if (trans != System.Numerics.Matrix3x2.Identity)
                    {
                        svgGcGraphics.Transform = trans;
                        pt = GrapeCity.Documents.Drawing.Extensions.Transform(trans, (float)x, (float)y);
                    }
                    var margin = Math.Max(Width, Height);
                    svgGcGraphics.Width = (float)(m_nativeLayout.ContentX + pt.X + margin);
                    svgGcGraphics.Height = (float)(m_nativeLayout.ContentY + pt.Y + margin);
                }
                var center = new System.Numerics.Vector2((float)(m_nativeLayout.ContentX + x + Width / 2), (float)(m_nativeLayout.ContentY + y + Height / 2));
                nativeGraphics.Transform = nativeGraphics.Transform * System.Numerics.Matrix3x2.CreateRotation((float)(-TextAngle / 180 * Math.PI), center);
                nativeGraphics.DrawTextLayout(m_nativeLayout, graphics is C1PdfGraphics ? PointF.Empty : new PointF((float)x , (float)y));
                nativeGraphics.Transform = transformPrev;

                if (svgGcGraphics != null)
                {
                    var builder = new StringBuilder();
                    string svg;
                    using(var doc = svgGcGraphics.ToSvgDocument())
                    {
                        doc.Save(builder, new XmlWriterSettings() { OmitXmlDeclaration = true });
                    }
                    svg = builder.ToString();
                    DrawSvg(graphics, svg, new RectangleF((float)x, (float)y, (float)Width, (float)Height));
                }
            }
            else
            {
                if (graphics is C1HtmlGraphics html)
                {
                    foreach(var range in TextRanges)
                    {
                        var format = range.Format;
                        html.DrawText(
                            new C1.Interop.Point((float)x, (float)(m_nativeLayout.ContentY + y + Height / 2)),
                            range.Text,
                            format.FontName,
                            format.FontSize / 0.75f,
                            format.FontWeight,
                            format.FontStretch,
                            format.FontStyle == C1FontStyle.Italic,
                            format.TextDecoration,
                            format.ForeColor);
                    }
                }
            }

            // highlight
            var highlight = this.Highlight;
            if (highlight != null && highlight.Count >= 0)
            {
                foreach (var frag in highlight)
                {
                    var range = (C1TextBlockRange)frag.Range;

                    using (var path = graphics.CreatePath())
                    using (var sink = path.Open())
                    {
                        foreach (var range1 in range)
                        {
                            var tb = m_nativeLayout.GetTextRects(range1.StartPosition, range1.Length, true);
                            foreach(var t in tb)
                            {
                                sink.BeginFigure(new Point(t.Left + x, t.Top + y), FigureBegin.Filled);
                                sink.AddLine(new Point(t.Right + x, t.Top + y));
                                sink.AddLine(new Point(t.Right + x, t.Bottom + y));
                                sink.AddLine(new Point(t.Left + x, t.Bottom + y));
                                sink.EndFigure(FigureEnd.Closed);
                            }
                        }

                        sink.Close();

                        graphics.FillPath(ProcessBackColor(frag.Attrs.BackColor), path);
                    }
                }
            }
        }


        private System.Drawing.Color ProcessBackColor(System.Drawing.Color color)
        {
            if (C1Colors.IsOpaque(color))
            {
                return C1Colors.FromArgb((byte)128, color.R, color.G, color.B);
            }
            else
            {
                return color;
            }
        }

        #region implement IC1TextLayout
        public override HitTestInfo HitTest(double x, double y)
        {
            var pt = new PointF((float)x, (float)y);
            var ret = new HitTestInfo();
            foreach(var rect in m_nativeLayout.GetTextRects(0, m_nativeLayout.CodePointCount - 1, true))
            {
                var rc = rect.ToRectangleF();
                if (rc.Contains(pt))
                {
                    ret.IsInside = true;
                    ret.IsTrailingHit = false;
                    ret.TextPosition = rect.CodePointIndex;
                    ret.CaretCoordsBefore = new C1CaretCoords(new Point(rect.X, rect.Y), new Point(rect.Right, rect.Bottom));
                    return ret;
                }
            }
            return new HitTestInfo()
            {
                TextPosition = 0,
                IsInside = false,
                IsTrailingHit = false,
                Length = 0,
                CaretCoordsBefore = C1CaretCoords.Zero,
                CaretCoordsAfter = C1CaretCoords.Zero
            };
        }

        public override C1CaretCoords GetCaretCoords(int textIndex, bool isTrailing)
        {
            var rects = m_nativeLayout.GetTextRects(textIndex, 1, true);
            if (rects == null || rects.Count == 0)
            {
                return new C1CaretCoords(Utils.ZeroPoint, Utils.ZeroPoint);
            }
            var rect = rects[0];
            return new C1CaretCoords(new Point(rect.X, rect.Y), new Point(rect.Right, rect.Bottom));
        }

        public override bool GetSplitPosition(double pos, int minOrphanLines, out SplitPositionInfo spi)
        {
            throw new NotSupportedException();
        }

        public override void BuildSelection(IC1TextSelectionBuilder ctx)
        {
            throw new NotSupportedException();
        }
        #endregion

        public override string GetText()
        {
            return string.Join(" ", TextRanges.Select(r => r.Text));
        }

        public char GetChar(int charIndex)
        {
            throw new NotSupportedException();
        }
    }
}
#endif
