/*
 * Pairs a child record with the measurement entry that the measurement lookups matched to it.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class ChildInfo
    {
        public RplRec Child;
        public Measurement Measurement;
    }
}
