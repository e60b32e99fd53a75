using C1.Document;
using C1.Document.Util;
using System;
using System.ComponentModel;
using System.Text;
using C1.Interop;

namespace C1.Document
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RenderSectionFragment : RenderContainerFragment
  {
    /// <summary>
    /// Initializes new instance of RenderSectionFragment class.
    /// </summary>
    /// <param name="renderObject">Reference to the RenderSection object.</param>
	public RenderSectionFragment(RenderSection renderObject)
      : base(renderObject)
    {
    }

    /// <summary>
    /// Override for RenderFragment.CreateSame().
    /// </summary>
    /// <returns>New instance of RenderSectionFragment class.</returns>
    public override RenderFragment CreateSame()
    {
      // The copy shares the same RenderSection rather than cloning it.
      return new RenderSectionFragment(this.RenderObject);
    }
    /// <summary>
    /// Reference to the RenderSection object.
    /// </summary>
    public RenderSection RenderObject
    {
      get { return (RenderSection)base.RenderObject; }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RenderShapeFragment : RenderFragment
  {
    /// <summary>
    /// Initializes new instance of RenderShapeFragment class.
    /// </summary>
    /// <param name="renderObject">Reference to the RenderShape object.</param>
	public RenderShapeFragment(RenderShape renderObject)
      : base(renderObject)
    {
    }

    /// <summary>
    /// Draws nothing when the shape is unset; the clip below keeps the shape inside the drawing and
    /// content bounds.
    /// </summary>
    protected override void DrawContent(C1Graphics graphics, ref FragmentDrawParams fdp)
    {
      if (this.RenderObject.Shape == null)
      {
        return;
      }

      using (graphics.SetClip(fdp.DrawingBoundsPx, fdp.ContentBoundsPx))
      {
        ILine shpLn = this.RenderObject.Style.ShapeLine;
        // A fill brush in the style takes precedence over the fill color; a solid brush is made
        // from the color only when no brush is set.
        C1Brush shpFBr =
          (this.RenderObject.Style.ShapeFillBrush ?? new C1SolidBrush(this.RenderObject.Style.ShapeFillColor));
        // Line width is stored in twips and converted to 96 DPI pixels, so 15 twips becomes 1
        // pixel.
        this.RenderObject.Shape.Draw(graphics, fdp.ContentBoundsPx, shpLn.Color, Unit.Convert(shpLn.Width, UnitTypeEnum.Twip, 96), 
          shpLn.Style, shpFBr);
      }
    }

    /// <summary>
    /// Override for RenderFragment.CreateSame().
    /// </summary>
    /// <returns>New instance of RenderShapeFragment class.</returns>
    public override RenderFragment CreateSame()
    {
      return new RenderShapeFragment(this.RenderObject);
    }
    /// <summary>
    /// Reference to the RenderShape object.
    /// </summary>
    public RenderShape RenderObject
    {
      get { return (RenderShape)base.RenderObject; }
    }
  }
}
