// Stand-in for the Skybound.VisualTips library: the renderers that set the colours of a tip.
using System.Drawing;

namespace Skybound.VisualTips.Rendering
{
    public abstract class VisualTipRenderer
    {
        internal abstract Color BackColor { get; }
    }

    public enum VisualTipOfficePreset
    {
        XPSilver,
    }

    public enum VisualTipOfficeBackgroundEffect
    {
        None,
    }

    public class VisualTipOfficeRenderer : VisualTipRenderer
    {
        public VisualTipOfficePreset Preset { get; set; }

        public VisualTipOfficeBackgroundEffect BackgroundEffect { get; set; }

        internal override Color BackColor => Preset == VisualTipOfficePreset.XPSilver ? Color.Gainsboro : SystemColors.Info;
    }
}
