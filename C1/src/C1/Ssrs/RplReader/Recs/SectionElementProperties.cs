/*
 * Holds the property children common to section elements: ID and UniqueName strings and an
 * ElementStyle, in a protected table that subclasses use directly or extend.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public abstract class SectionElementProperties : ElementProperties
    {
        public const byte c_ID = 1;
        public const byte c_Style = 6;
        public const byte c_UniqueName = 0;
        protected static readonly RecTable m_Table;
        static SectionElementProperties()
        {
            m_Table = new RecTable();
            m_Table.Add(c_ID, () => new StringRec(), null);
            m_Table.Add(c_Style, () => new ElementStyle(), null);
            m_Table.Add(c_UniqueName, () => new StringRec(), null);
        }
    }
}
