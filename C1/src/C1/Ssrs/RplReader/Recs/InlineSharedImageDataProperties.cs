/*
 * Container record for image properties. Its static table maps each child code to a record factory
 * and to the default that GetValue returns when the child is absent. Reading is inherited
 * unchanged, so children are parsed until the container's finish code.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class InlineSharedImageDataProperties : RplContainerRec
    {
        #region Table

        public const byte c_ImageMimeType = 0;
        public const byte c_ImageName = 1;
        public const byte c_ImageData = 2;
        public const byte c_Width = 3;
        public const byte c_Height = 4;

        public const byte c_HorizontalResolution = 5;
        public const byte c_VerticalResolution = 6;
        public const byte c_RawFormat = 7;

        /// <summary>
        /// Protected so that NonSharedImageDataProperties can copy these entries into its own
        /// table.
        /// </summary>
        protected static readonly RecTable ChildTable;
        static InlineSharedImageDataProperties()
        {
            ChildTable = new RecTable();

            ChildTable.Add(c_ImageMimeType,
                () => { return new StringRec(); },
                string.Empty);

            ChildTable.Add(c_ImageName,
                () => { return new StringRec(); },
                string.Empty);

            // Image data defaults to null, so callers must handle a missing payload.
            ChildTable.Add(c_ImageData,
                () => { return new BytesRec(); },
                null);

            // Each default is boxed as the exact type that GetValue later asks for: int 0 for
            // Int32 fields and 0f for floats. A mismatched box would make the unboxing cast fail.
            ChildTable.Add(c_Width,
                () => { return new Int32Rec(); },
                0);

            ChildTable.Add(c_Height,
                () => { return new Int32Rec(); },
                0);

            
            ChildTable.Add(c_HorizontalResolution,
                () => { return new FloatRec(); },
                0f);
            ChildTable.Add(c_VerticalResolution,
                () => { return new FloatRec(); },
                0f);
            // The raw format falls back to BMP when no child supplies one.
            ChildTable.Add(c_RawFormat,
                () => { return new EnumRec<ImageRawFormat>(); },
                ImageRawFormat.BMP);
        }
        #endregion
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
        protected override void Read(RplReader rr)
        {
            base.Read(rr);
        }
    }
}
