/*
 * Describes a body area. ReportElementBase.Read accepts only body elements (type 6) and the
 * measurements record as its children and throws on any other type byte.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class BodyAreaElement : SectionElementBase
    {
        public const byte c_BodyElement = 6;

        public static readonly RecTable ChildTable;

        static BodyAreaElement()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_BodyElement, () => new BodyElement(), null);
            ChildTable.Add(Measurements.c_Measurements, () => new Measurements(), null);
        }
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }
}
