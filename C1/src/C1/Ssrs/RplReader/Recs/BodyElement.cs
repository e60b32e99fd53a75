/*
 * Builds the body element's child table from the shared section-element table plus an
 * element-properties entry read as BodyElementProperties; the inherited Read parses children
 * against it.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class BodyElement : SectionElementBase
    {
        public static readonly RecTable ChildTable;
        static BodyElement()
        {
            ChildTable = new RecTable();
            ChildTable.Add(SectionElementBase.m_Table);
            ChildTable.Add(c_ElementProperties, () => new BodyElementProperties(), null);
        }
        protected override RecTable Table { get { return ChildTable; } }
    }
}
