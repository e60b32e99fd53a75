/*
 * Reads the element-end record: it notes where its type byte sat, then reads an Int64 offset and
 * requires a closing end byte.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;

    public class ReportElementEnd : RplRec
    {
        public long RecOffset;
        public long Offset;

        protected override void Read(RplReader rr)
        {
            RecOffset = rr.Offset - 1;
            Offset = rr.ReadInt64();
            if (rr.ReadByte() != RplRec.c_End)
                throw new RplParsingException();
        }
    }
}
