/*
 * Builds the page footer's child table from the shared section-element table plus an
 * element-properties entry read as PageFooterElementProperties.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class PageFooterElement : SectionElementBase
    {
        public static readonly RecTable ChildTable;
        static PageFooterElement()
        {
            ChildTable = new RecTable();
            ChildTable.Add(SectionElementBase.m_Table);
            ChildTable.Add(c_ElementProperties, () => new PageFooterElementProperties(), null);
        }
        protected override RecTable Table { get { return ChildTable; } }
    }
}
