/*
 * Reads a background image as one marker value followed by a nested ImageDataProperties record,
 * which does the actual parsing.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class BackgroundImage : RplRec
    {
        public const byte c_ImageDataProperties = 0x2A;//42;

        public ImageDataProperties ImageDataProperties;
        protected override void Read(RplReader rr)
        {
            // Any marker other than c_ImageDataProperties throws RplParsingException.
            if (rr.m_b() != c_ImageDataProperties)
            {
                throw new RplParsingException();
            }
            ImageDataProperties = new ImageDataProperties();
            ImageDataProperties.ReadRec(rr);
        }
    }
}
