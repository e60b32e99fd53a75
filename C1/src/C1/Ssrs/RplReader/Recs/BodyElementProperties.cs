/*
 * Body element properties parse both shared and non-shared parts against the plain
 * section-properties table; CreateSame supplies a new instance for shared lookups.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class BodyElementProperties : SectionElementProperties
    {
        protected override ElementProperties CreateSame()
        {
            return new BodyElementProperties();
        }
        protected override RecTable SharedTable
        {
            get { return SectionElementProperties.m_Table; }
        }
    }
}
