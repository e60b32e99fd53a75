/*
 * Value record holding the Int64 returned by m_d.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class Int64Rec : RplValueRec<Int64>
    {
        protected override void Read(RplReader rr)
        {
            Value = rr.m_d();
        }
    }
}
