/*
 * Base for header, footer and body elements. m_Table maps the report items they may contain, plus
 * measurements, and subclasses merge it with their properties entry.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public abstract class SectionElementBase : ReportElementBase
    {
        public const byte c_ElementProperties = 15;
        protected static readonly RecTable m_Table;

        static SectionElementBase()
        {
            m_Table = new RecTable();

            // Types 11, 12, 13, 14 and 21 map to NotSupportedRec, so they pass the child lookup
            // instead of raising the invalid-child error.
            m_Table.Add(8, () => new Line(), null);
            m_Table.Add(9, () => new Image(), null);
            m_Table.Add(10, () => new Rectangle(), null);
            m_Table.Add(7, () => new RichTextBox(), null);
            m_Table.Add(11, () => new NotSupportedRec(), null);
            m_Table.Add(21, () => new NotSupportedRec(), null);
            m_Table.Add(14, () => new NotSupportedRec(), null);
            m_Table.Add(12, () => new NotSupportedRec(), null);
            m_Table.Add(13, () => new NotSupportedRec(), null);
            m_Table.Add(Measurements.c_Measurements, () => new Measurements(), null);
        }

        /// <summary>
        /// Literal 15 equals c_ElementProperties; returns null when that child is absent or of
        /// another type.
        /// </summary>
        public SectionElementProperties GetProperties()
        {
            return Children.FindByRecType(15) as SectionElementProperties;
        }
    }
}
