/*
 * Builds a Rect from four consecutive m_c values, read in the order x, y, cx, cy.
 */
using C1.Interop;

namespace C1.Ssrs.RplReader.Recs
{
    public class ImageConsolidationOffsetsRec : RplValueRec<Rect>
    {
        protected override void Read(RplReader rr)
        {
            int x = rr.m_c();
            int y = rr.m_c();
            int cx = rr.m_c();
            int cy = rr.m_c();
            this.Value = new Rect(x, y, cx, cy);
        }
    }
}
