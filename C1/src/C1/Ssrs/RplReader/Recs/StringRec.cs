/*
 * Value record holding the string returned by the reader's m_a call.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class StringRec : RplValueRec<string>
    {
        protected override void Read(RplReader rr)
        {
            this.Value = rr.m_a();
        }
    }
}
