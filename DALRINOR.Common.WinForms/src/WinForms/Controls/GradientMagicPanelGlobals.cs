/*
 * Holds the shared designer category name used by the gradient panel's properties.
 */
namespace DALRINOR.WinForms.Controls
{
    internal class GradientMagicPanelGlobals
    {
        public const string GradientCategory = "Gradient Panel";
    }
}
