/*
 * Float value record; the cast binds the call to ReaderBase's m_f.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class FloatRec : RplValueRec<float>
    {
        protected override void Read(RplReader rr)
        {
            Value = ((ReaderBase)rr).m_f();
        }
    }
}
