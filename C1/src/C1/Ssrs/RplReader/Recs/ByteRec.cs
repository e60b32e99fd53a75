/*
 * Value record holding the byte returned by the reader's m_b call.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class ByteRec : RplValueRec<byte>
    {
        protected override void Read(RplReader rr)
        {
            Value = rr.m_b();
        }
    }
}
