/*
 * Reads a report-state value, a count, and then that many Int64 page-content offsets.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class OffsetsArrayElement : RplRec
    {
        public Int64 ReportState;
        public Int32 Count;
        public Int64[] OffsetsPageContent;
        protected override void Read(RplReader rr)
        {
            ReportState = rr.m_d();
            Count = rr.m_c();
            // The upper bound keeps Count * 8 within int: int.MaxValue / 8 is 268435455, and
            // 268435456 * 8 would overflow before EnsureAvailable checks it.
            if (Count < 0 || Count > int.MaxValue / sizeof(Int64))
            {
                throw new RplParsingException();
            }
            rr.EnsureAvailable(Count * sizeof(Int64));
            OffsetsPageContent = new Int64[Count];
            for (int i = 0; i < Count; i++)
            {
                OffsetsPageContent[i] = rr.m_d();
            }
        }
    }
}
