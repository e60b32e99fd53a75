/*
 * Extends the inline image table with two codes; each reads an ImageConsolidationOffsetsRec and
 * defaults to Rect.Empty.
 */
using C1.Interop;


namespace C1.Ssrs.RplReader.Recs
{
    public class NonSharedImageDataProperties : InlineSharedImageDataProperties
    {
        #region Table

        public const byte c_ImageConsolidationOffsets_10_3_1 = 37;
        public const byte c_ImageConsolidationOffsets_10_6 = 49;

        /// <summary>
        /// This field hides the base ChildTable, and the Table override returns it, so instances
        /// look up children in the extended table.
        /// </summary>
        protected static readonly RecTable ChildTable;
        static NonSharedImageDataProperties()
        {
            ChildTable = new RecTable();

            // Naming the base field runs the base static constructor first, so its entries exist
            // before they are copied; a repeated code would make Add throw.
            ChildTable.Add(InlineSharedImageDataProperties.ChildTable);


            ChildTable.Add(c_ImageConsolidationOffsets_10_3_1,
                () => { return new ImageConsolidationOffsetsRec(); },
                Rect.Empty);
            ChildTable.Add(c_ImageConsolidationOffsets_10_6,
                () => { return new ImageConsolidationOffsetsRec(); },
                Rect.Empty);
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
