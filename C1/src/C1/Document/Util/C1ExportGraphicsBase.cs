/*
 * Supplies shared helpers for export drawing surfaces that work at a fixed 96 DPI: rescaling
 * rectangles between resolutions, finding the background colour a fragment inherits from its
 * ancestors, and painting a brush into a bitmap. Each native image created through it is wrapped
 * and kept in a list. On disposal the list is walked and then emptied.
 */
using System;
using System.Collections.Generic;
using C1.Interop;

using SD = System.Drawing;


namespace C1.Document.Util
{
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public abstract class C1ExportGraphicsBase : C1Graphics
  {
    /// <summary>
    /// Holds every wrapper returned by InternalCreateImage so that Dispose can reach them all.
    /// </summary>
    private List<INativeImage> _imageList;

    public C1ExportGraphicsBase()
    {
      _imageList = new List<INativeImage>();

      // The layout is created with DpiX, which is 96 here.
      m_TextLayout = CreateTextLayout();
    }


    /// <summary>
    /// Divides each value by its source DPI and multiplies it by the target DPI; for example, X =
    /// 96 at 96 DPI becomes 72 at 72 DPI.
    /// </summary>
    protected Rect Convert(Rect value, double fromDpiX, double fromDpiY, double toDpiX, double toDpiY)
    {
      return new Rect(value.X / fromDpiX * toDpiX, value.Y / fromDpiY * toDpiY,
        value.Width / fromDpiX * toDpiX, value.Height / fromDpiY * toDpiY);
    }

    protected SD.Color GetBackColor(RenderFragment rf)
    {
      // The search starts at the parent, so the fragment's own style is never checked. The first
      // ancestor with an opaque BackColor or an opaque solid brush decides the result.
      while (rf.ParentFragment != null)
      {
        rf = rf.ParentFragment;
        var style = rf.RenderObject.Style;

        var bc = style.BackColor;
        if (!C1Colors.IsTransparent(bc)) return bc;

        var br = style.Brush;
        if (br != null)
        {
          var solidBrush = br as C1SolidBrush;
          // A brush that is not solid has no single colour, so the search stops here with
          // transparent instead of climbing further.
          if (solidBrush == null) return C1Colors.Transparent;
          // A transparent solid brush does not decide the result, and the climb continues to the
          // next ancestor.
          if (!C1Colors.IsTransparent(solidBrush.Color)) return solidBrush.Color;
        }
      }

      return C1Colors.Transparent;
    }


    [CLSCompliant(false)]
    protected GrapeCity.Documents.Drawing.IImage GetBrushImage(C1Brush brush, Point dpi, Size size)
    {
      // Width and height are truncated to whole pixels; for example, 10.7 by 5.2 gives a 10 by 5
      // bitmap.
      var image = new GrapeCity.Documents.Imaging.GcBitmap((int)size.Width, (int)size.Height, false,
        96f, 96f, false);

      using (var g = image.CreateGraphics(SD.Color.Transparent))
      {
        GrapeCity.Documents.Drawing.Brush brush2 = null;

        var solidBrush = brush as C1SolidBrush;
        if (solidBrush != null)
        {
          brush2 = new GrapeCity.Documents.Drawing.SolidBrush(solidBrush.Color);
        }
        else
        {
          var gradientBrush = brush as C1GradientBrush;
          if (gradientBrush != null)
          {
            // Only the two colours are passed, with no start or end points.
            brush2 = new GrapeCity.Documents.Drawing.LinearGradientBrush(gradientBrush.Color1, gradientBrush.Color2);
          }
          else
          {
            var linearBrush = brush as C1LinearBrush;
            if (linearBrush != null)
            {
              brush2 = new GrapeCity.Documents.Drawing.LinearGradientBrush(linearBrush.StartColor, linearBrush.StartPoint.ToPointF(),
                linearBrush.EndColor, linearBrush.EndPoint.ToPointF());
            }
          }
        }

        // The rectangle starts at the origin and has the bitmap's size, so it covers the whole
        // image.
        g.FillRectangle(new Rect(Utils.ZeroPoint, size).ToRectangle(), brush2);
      }

      return image;
    }
    [CLSCompliant(false)]
    protected override INativeImage InternalCreateImage(GrapeCity.Documents.Drawing.IImage image)
    {
      var w = new IImageWrapper(image);
      _imageList.Add(w);
      return w;
    }

    [CLSCompliant(false)]
    protected override INativeImage InternalCreateImage(GrapeCity.Documents.Imaging.GcBitmap image)
    {
      // The cast sends bitmaps through the IImage overload, so they are tracked in the same list.
      return InternalCreateImage((GrapeCity.Documents.Drawing.IImage)image);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      // The list is walked and cleared only on an explicit dispose.
      if (disposing)
      {
        foreach (var image in _imageList)
        {
          if (image != null)
          {
            ((IImageWrapper)image).Release();
          }
        }
        _imageList.Clear();
      }
    }

    public override C1TextLayout CreateTextLayout()
    {
      return new C1ExportTextLayout(DpiX);
    }

    public override double DpiX
    {
      get { return 96; }
    }

    public override double DpiY
    {
      get { return 96; }
    }
  }
}
