/*
 * Read always throws NotSupportedException, so this record cannot parse itself from a stream.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class ValueRec : RplRec
    {
        protected override void Read(RplReader rr)
        {
            throw new NotSupportedException();
        }
    }
}
