/*
 * Value record holding the Int32 returned by m_c.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class Int32Rec : RplValueRec<Int32>
    {
        protected override void Read(RplReader rr)
        {
            Value = rr.m_c();
        }
    }
}
