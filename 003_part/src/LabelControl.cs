/*
 * Holds a settable text string; its reset, bounds and layout members leave that state unchanged.
 */
using System.Drawing;

class LabelControl : ControlBase, IDisplayable, ElementBase
{
    /// <summary>
    /// Only the context's aj value reaches the base constructor; the context itself is not stored.
    /// </summary>
    internal LabelControl(object owner, HostContext context) : base(owner, context.aj)
    {
    }

    public override void Reset()
    {
    }

    public override void SetBounds(RectangleF bounds)
    {
    }

    public void Apply(LayoutInfo layout)
    {
    }

    string m_text;
    public string Text
    {
        get { return m_text; }
        set { m_text = value; }
    }
}
