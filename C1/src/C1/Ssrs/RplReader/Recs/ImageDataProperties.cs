/*
 * Parses image data properties in one of three layouts, chosen by a leading type byte, and links
 * them to the reader's shared-image cache. An inline-shared record registers itself by offset. A
 * use-shared record resolves an offset to a record parsed elsewhere.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class ImageDataProperties : RplRec
    {
        public const byte c_UseSharedImageDataProperties = 0x2;
        public const byte c_InlineSharedImageDataProperties = 0x0;
        public const byte c_NonSharedImageDataProperties = 0x1;

        public byte ImagePropertiesType;
        public long Offset;


        /// <summary>
        /// Set only in the use-shared case, to the record found at the referenced offset.
        /// </summary>
        public ImageDataProperties SharedImageDataProperties;

        public UseSharedImageDataProperties UseSharedImageDataProperties;
        public InlineSharedImageDataProperties InlineSharedImageDataProperties;
        public NonSharedImageDataProperties NonSharedImageDataProperties;

        protected override void Read(RplReader rr)
        {
            // One less than the reader's Offset when reading starts; this is the key an
            // inline-shared record is stored under.
            Offset = rr.Offset - 1;
            ImagePropertiesType = rr.m_b();
            switch (ImagePropertiesType)
            {
                case c_UseSharedImageDataProperties:

                    UseSharedImageDataProperties = new UseSharedImageDataProperties();
                    UseSharedImageDataProperties.ReadRec(rr);
                    // ReadSharedImage seeks, parses and restores the position, so this read
                    // carries on right after the offset field.
                    SharedImageDataProperties = rr.ReadSharedImage(UseSharedImageDataProperties.Offset);
                    break;
                case c_InlineSharedImageDataProperties:


                    InlineSharedImageDataProperties = new InlineSharedImageDataProperties();
                    InlineSharedImageDataProperties.ReadRec(rr);

                    // Dictionary.Add throws on a key that is already present, so each inline
                    // record must be registered only once per reader.
                    rr.SharedImages.Add(Offset, this);

                    break;
                case c_NonSharedImageDataProperties:

                    NonSharedImageDataProperties = new NonSharedImageDataProperties();
                    NonSharedImageDataProperties.ReadRec(rr);
                    break;
                // Any other type value is a parse error.
                default:
                    throw new RplParsingException();
            }
        }
    }
}
