/*
 * Declares a section's properties: an ID string, a column count and a column spacing. Type bytes
 * are local to this table, so 0 here means ID, while SectionElementProperties uses 0 for
 * UniqueName.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;

    public class SectionProperties : RplContainerRec
    {
		public const byte c_ID = 0;
		public const byte c_ColumnCount = 1;
		public const byte c_ColumnSpacing = 2;

		public static readonly RecTable ChildTable;

        static SectionProperties()
        {
            ChildTable = new RecTable();
			ChildTable.Add(c_ID, () => new StringRec(), string.Empty);
			ChildTable.Add(c_ColumnCount, () => new Int32Rec(), 0);
			ChildTable.Add(c_ColumnSpacing, () => new FloatRec(), 0);
		}
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }
}
