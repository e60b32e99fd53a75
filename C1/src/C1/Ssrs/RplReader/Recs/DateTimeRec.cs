/*
 * Value record whose DateTime comes from RplReader.ReadDateTime, where non-positive ticks become
 * DateTime.MinValue.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class DateTimeRec : RplValueRec<DateTime>
    {
        protected override void Read(RplReader rr)
        {
            this.Value = rr.ReadDateTime();
        }
    }
}
