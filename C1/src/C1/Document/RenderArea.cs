using System.ComponentModel;
using C1.Document.Util;

namespace C1.Document
{
  /// <summary>
  /// Plain container with no extra behavior; CreateSame returns an empty instance without children.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RenderArea : RenderContainer
  {

    /// <summary>
    /// Overrides RenderObject.CreateSame() method.
    /// </summary>
    public override object CreateSame()
    {
      return new RenderArea();
    }
    /// <summary>
    /// Initializes new instance of the RenderArea class
    /// </summary>
    public RenderArea() { }

  }
}
