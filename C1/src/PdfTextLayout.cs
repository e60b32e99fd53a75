/*
 * Lays out and draws rich text for PDF output through an XLTextLayout that measures and draws
 * against the C1PdfDocument given at construction. DoMeasure maps alignment, angle, writing mode
 * and each range's format to layout settings and XLFont objects, then measures to set Width and
 * Height. For the auto font fit modes it re-runs once with a scaled font size. A flag makes later
 * calls skip the work until Clear resets it, so Draw after MeasureLayout reuses the same layout.
 * Hit testing, caret, split, selection and text retrieval throw NotSupportedException.
 */
using C1.Document;
using C1.Document.Util;
using C1.Util;
using System;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
class PdfTextLayout : C1TextLayout
{
    /// <summary>
    /// Set by any measure pass; while true, unzoomed calls return at once. Only Clear resets it.
    /// </summary>
    bool _measured;
    C1.Pdf.C1PdfDocument _pdfDoc;
    GrapeCity.Documents.Text.TextLayout _pdfTextLayout;
    XLTextLayout _xlTextLayout;

    internal PdfTextLayout(C1.Pdf.C1PdfDocument pdf) : base()
    {
        _pdfDoc = pdf;
        _pdfTextLayout = new GrapeCity.Documents.Text.TextLayout(96);
        _xlTextLayout = new XLTextLayout();
    }

    /// <summary>
    /// zoom scales every font size. Only the outer call uses 1, and a nested call with another zoom
    /// rebuilds the layout regardless of _measured.
    /// </summary>
    void DoMeasure(double zoom = 1)
    {
        if (_measured && zoom == 1)
            return;
        _measured = true;

        // Near and any value not listed below fall through to Left.
        TextAlignType alignHorz = TextAlignType.Left;
        switch (TextAlign)
        {
            case AlignHorzEnum.Center:
                alignHorz = TextAlignType.Center;
                break;
            case AlignHorzEnum.Far:
                alignHorz = TextAlignType.Right;
                break;
            case AlignHorzEnum.Justify:
            case AlignHorzEnum.JustifyChars:
                alignHorz = TextAlignType.Justify;
                break;
        }

        // Vertical alignment reuses TextAlignType: Top and unlisted values stay Left, Bottom maps
        // to Right.
        TextAlignType alignVert = TextAlignType.Left;
        switch (LinesAlign)
        {
            case AlignVertEnum.Center:
                alignVert = TextAlignType.Center;
                break;
            case AlignVertEnum.Bottom:
                alignVert = TextAlignType.Right;
                break;
            case AlignVertEnum.Justify:
                alignVert = TextAlignType.Justify;
                break;
        }

        float angle = (float)TextAngle;

        // rotateFont prefixes the font name with "@". VerticalRightToLeft also forces
        // right-to-left.
        bool rotateFont = false;
        bool isRightToLeft = false;
        if (WritingMode == WritingMode.VerticalLeftToRight)
        {
            rotateFont = true;
        }
        else if (WritingMode == WritingMode.VerticalRightToLeft)
        {
            isRightToLeft = rotateFont = true;
        }

        // A fresh layout replaces the previous one each pass, so the scaled pass does not append
        // onto the ranges of the unscaled pass. A missing MaxWidth or MaxHeight becomes
        // float.MaxValue, leaving that side unbounded.
        _xlTextLayout = new XLTextLayout()
        {
            HorizAlign = alignHorz,
            VertAlign = alignVert,
            WordWrap = WordWrap,
            Angle = -angle,
            Height = MaxHeight.HasValue ? (float)MaxHeight : float.MaxValue,
            Width = MaxWidth.HasValue ? (float)MaxWidth : float.MaxValue,
            LineSpacingScaling = (float)LineSpacing,
        };

        for (var i = 0; i < TextRanges.Count; i++)
        {
            var range = TextRanges[i];
            var format = range.Format;
            FontStyle style = FontStyle.Regular;
            if ((format.FontWeight & C1FontWeight.Bold) == C1FontWeight.Bold)
                style |= FontStyle.Bold;
            if ((format.FontStyle & C1FontStyle.Italic) == C1FontStyle.Italic)
                style |= FontStyle.Italic;
            if ((format.TextDecoration & C1TextDecoration.Strikeout) == C1TextDecoration.Strikeout)
                style |= FontStyle.Strikeout;
            if ((format.TextDecoration & C1TextDecoration.Underline) == C1TextDecoration.Underline)
                style |= FontStyle.Underline;

            // Any weight above 500 counts as bold: 600 gives true, 400 gives false.
            var weight = (int)format.FontWeight > 500;
            var styleItalic = (format.FontStyle & C1FontStyle.Italic) == C1FontStyle.Italic;
            var isDefaultStrikeout = (format.TextDecoration & C1TextDecoration.Strikeout) == C1TextDecoration.Strikeout;
            // isRightToLeft and rotateFont are not reset per range. Once one range turns either
            // on, every later range keeps it.
            if (!isRightToLeft)
            {
                if (format.RightToLeft.HasValue)
                {
                    if (format.RightToLeft.Value)
                        isRightToLeft = true;
                }
            }
            if (!rotateFont && VerticalLines != null && VerticalLines.Value)
                rotateFont = true;
            var underlineFocreStyle = ((format.TextDecoration & C1TextDecoration.Underline) == C1TextDecoration.Underline) ? C1.Excel.XLUnderlineStyle.Single : C1.Excel.XLUnderlineStyle.None;
            var scriptStyle = C1.Excel.XLFontScript.None;
            // Converts points to pixels at 96 DPI, then applies zoom. A 12 pt font becomes 16 at
            // zoom 1 and 8 at zoom 0.5.
            var fontSize = 96 * format.FontSize / 72 * (float)zoom;
            var xlFont = new C1.Excel.XLFont(rotateFont ? ("@" + format.FontName) : format.FontName, fontSize, 
                weight, styleItalic, isDefaultStrikeout, scriptStyle, underlineFocreStyle, format.ForeColor, 0
            )
            {
                RightToLeft = isRightToLeft
            };
            _xlTextLayout.Ranges.Add(new XLTextRange()
            {
                Font = xlFont,
                Text = range.Text
            });
        }

        var size = _xlTextLayout.Measure(_pdfDoc);

        Width = size.Width;
        Height = size.Height;
        if (zoom == 1 && MaxWidth != null && MaxHeight != null)
        {
            if (TextFitMode == TextFitMode.AutoFontSize || TextFitMode == TextFitMode.AutoFontShrinkOnly || TextFitMode == TextFitMode.AutoFontGrowOnly)
            {
                // Example: MaxWidth 100, Width 200, MaxHeight 50, Height 40 gives zoomW 0.5 and
                // zoomH 1.25. The smaller value, 0.5, becomes 0.4999, so the text is rebuilt at
                // that scale.
                var zoomW = MaxWidth / Width;
                var zoomH = MaxHeight / Height;
                zoom = Math.Min(zoomW.Value, zoomH.Value);
                // Lowers the scale slightly below the exact fit ratio.
                zoom -= 0.0001;
                // ShrinkOnly ignores growth and GrowOnly ignores shrinking; both keep the sizes
                // measured at zoom 1.
                if (zoom > 1 && TextFitMode == TextFitMode.AutoFontShrinkOnly)
                    return;
                if (zoom < 1 && TextFitMode == TextFitMode.AutoFontGrowOnly)
                    return;
                if (Math.Abs(zoom - 1) < 0.0001)
                    return;
                // The nested call overwrites Width and Height with the scaled sizes and cannot
                // recurse again, because its zoom is not 1.
                if (zoom != 1)
                    DoMeasure(zoom);
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        _measured = false;
    }

    public override void BuildSelection(IC1TextSelectionBuilder ctx)
    {
        throw new NotSupportedException();
    }

    public override void Draw(C1Graphics g, double x, double y)
    {
        // Measures only if needed; otherwise the layout from the previous pass is drawn unchanged.
        DoMeasure();

        var point = new System.Drawing.PointF((float)x, (float)y);
        // Drawing goes to _pdfDoc directly, not through g. Only C1PdfGraphics gets the
        // BeginTransform/EndTransform bracket.
        if (g is C1PdfGraphics)
        {
            (g as C1PdfGraphics).BeginTransform();
        }
        _xlTextLayout.Draw(_pdfDoc, point);
        if (g is C1PdfGraphics)
        {
            (g as C1PdfGraphics).EndTransform();
        }
    }

    public override C1CaretCoords GetCaretCoords(int textIndex, bool isTrailing)
    {
        throw new NotSupportedException();
    }

    public override bool GetSplitPosition(double pos, int minOrphanLines, out SplitPositionInfo spi)
    {
        throw new NotSupportedException();
    }

    public override string GetText()
    {
        throw new NotSupportedException();
    }

    public override HitTestInfo HitTest(double x, double y)
    {
        throw new NotSupportedException();
    }

    public override void MeasureAutoSize()
    {
        DoMeasure();
    }

    public override void MeasureLayout()
    {
        DoMeasure();
    }

    protected override C1TextLayoutRange CreateTextRange(string text, IC1TextFormat format)
    {
        // Reuses the export layout's range type and stores null text as an empty string.
        return new C1ExportTextLayout.ExportTextRange(text == null ? string.Empty : text, format);
    }
}
