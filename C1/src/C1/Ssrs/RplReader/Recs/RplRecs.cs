/*
 * Record list whose FindByRecType returns the first record with a given code, or null; later
 * duplicates are ignored.
 */
using System.Collections.Generic;

namespace C1.Ssrs.RplReader.Recs
{
    public class RplRecs : List<RplRec>
    {
        public RplRec FindByRecType(byte recType)
        {
            foreach (RplRec item in this)
            {
                if (item.RecType == recType)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
