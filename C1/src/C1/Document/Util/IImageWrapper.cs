/*
 * Wraps a drawing-library image so that export graphics can hand it out as a native image, report
 * its size and draw it into a rectangle.
 */
using System;

using C1.Interop;


namespace C1.Document.Util
{
  public class IImageWrapper : INativeImage, IDisposable
  {
    private GrapeCity.Documents.Drawing.IImage _image;

    [CLSCompliant(false)]
    public IImageWrapper(GrapeCity.Documents.Drawing.IImage image)
    {
      _image = image;
    }

    internal void Release()
    {
    }

    public void Dispose()
    {
    }

    public Size GetSize()
    {
      return new Size(_image.Width, _image.Height);
    }

    [CLSCompliant(false)]
    public GrapeCity.Documents.Drawing.IImage Instance
    {
      get { return _image; }
    }

    [CLSCompliant(false)]
    public void Draw(GrapeCity.Documents.Drawing.GcGraphics graphics, Rect dstRect)
    {
      // Uses the StretchImage alignment at full opacity, so the image fills dstRect.
      graphics.DrawImage(_image, dstRect.ToRectangleF(), dstRect.ToRectangleF(),
        GrapeCity.Documents.Drawing.ImageAlign.StretchImage, 1f);
    }
  }
}
