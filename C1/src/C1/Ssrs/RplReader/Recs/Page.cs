/*
 * Describes a page record as used by PageContent_10_3: page properties plus the page header and
 * footer elements, keyed by type byte in one static table exposed through Table.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class Page : RplContainerRec
    {
        //3       0x3       PageProperties  RplRec  see PageProperties
        public const byte c_PageProperties = 0x3;

        //4       0x4       PageHeaderElement       RplRec
        public const byte c_PageHeaderElement = 0x4;

        //5       0x5       PageFooterElement       RplRec
        public const byte c_PageFooterElement = 0x5;

        public static readonly RecTable ChildTable;
        /// <summary>
        /// Header and footer use the same classes and type bytes, 4 and 5, that Section maps.
        /// </summary>
        static Page()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_PageProperties, () => new PageProperties(), null);
            ChildTable.Add(c_PageHeaderElement, () => new PageHeaderElement(), null);
            ChildTable.Add(c_PageFooterElement, () => new PageFooterElement(), null);
        }
        protected override RecTable Table
        {
            get { return ChildTable; }
        }


    }
}
