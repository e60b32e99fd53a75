/*
 * Builds the page header's child table from the shared section-element table plus an
 * element-properties entry read as PageHeaderElementProperties.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class PageHeaderElement : SectionElementBase
    {
        public static readonly RecTable ChildTable;
        static PageHeaderElement()
        {
            ChildTable = new RecTable();
            ChildTable.Add(SectionElementBase.m_Table);
            ChildTable.Add(c_ElementProperties, () => new PageHeaderElementProperties(), null);
        }
        protected override RecTable Table { get { return ChildTable; } }
    }
}
