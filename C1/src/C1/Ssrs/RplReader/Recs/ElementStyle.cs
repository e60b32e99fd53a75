/*
 * Reads a style wrapped in one leading marker byte that must be 0 (shared) or 1 (non-shared).
 * Either way the following StyleProps record is parsed the same way, and the marker is not kept.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;

    public class ElementStyle : RplRec
    {
        public const byte c_SharedStyleProperties = 0;
        public const byte c_NonSharedStyleProperties = 1;

        public StyleProps Props;

        protected override void Read(RplReader rr)
        {
            byte r = rr.ReadByte();
            if (r != c_SharedStyleProperties && r != c_NonSharedStyleProperties)
                throw RplReader.CreateUnexpectedRecordException(RecType, new[] { c_SharedStyleProperties, c_NonSharedStyleProperties });
            Props = new StyleProps();
            Props.ReadRec(rr);
        }
    }
}
