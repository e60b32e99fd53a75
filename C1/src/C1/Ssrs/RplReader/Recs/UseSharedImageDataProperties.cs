/*
 * Holds the offset, read through m_d, of the shared image record it refers to.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class UseSharedImageDataProperties : RplRec
    {
        public long Offset;

        protected override void Read(RplReader rr)
        {
            Offset = rr.m_d();
        }
    }
}
