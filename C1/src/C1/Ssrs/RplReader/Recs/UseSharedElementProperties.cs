/*
 * Reads a single Int64 offset, which ElementProperties uses to look up earlier shared properties.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;

    public class UseSharedElementProperties : RplRec
    {
        public long Offset;

        protected override void Read(RplReader rr)
        {
            Offset = rr.ReadInt64();
        }
    }
}
