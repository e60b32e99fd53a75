/*
 * Byte-array record: an m_c count is checked against the stream's remaining length, then m_g reads
 * that many.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class BytesRec : RplValueRec<byte[]>
    {
        protected override void Read(RplReader rr)
        {
            int count = rr.m_c();
            rr.EnsureAvailable(count);
            Value = rr.m_g(count);
        }
    }
}
