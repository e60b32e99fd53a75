/*
 * Parses a section whose children are section properties, header, footer, body areas, measurements
 * and nested sections. Its Read repeats ReportElementBase.Read with one exception: an end byte may
 * appear among the children, but only right before the measurements record.
 */
namespace C1.Ssrs.RplReader.Recs
{
    // The RPL reference calls this record Body; it is named Section here.
    public class Section : ReportElementBase
    {
        public const byte c_SectionProperties = 22;
        public const byte c_BodyAreaElement = 20;
        public const byte c_PageFooterElement = 5;
        public const byte c_PageHeaderElement = 4;
        public const byte c_Section = 21;
        public static readonly RecTable ChildTable;

        static Section()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_SectionProperties, () => new SectionProperties(), null);
            ChildTable.Add(c_BodyAreaElement, () => new BodyAreaElement(), null);
            ChildTable.Add(c_PageFooterElement, () => new PageFooterElement(), null);
            ChildTable.Add(c_PageHeaderElement, () => new PageHeaderElement(), null);
			ChildTable.Add(Measurements.c_Measurements, () => new Measurements(), null);
            // Type 21 maps back to Section, so sections can nest inside sections.
            ChildTable.Add(c_Section, () => new Section(), null);
        }

        protected override RecTable Table
        {
            get { return ChildTable; }
        }

		/// <summary>
		/// ChildReaded still runs after each child is stored. As in the base, a stream that ends
		/// before the 0xfe marker throws.
		/// </summary>
		protected override void Read(RplReader rr)
		{
			while (!rr.Eof)
			{
				var c = rr.ReadByte();
				if (c == c_ReportElementEnd)
					break;
				if (c == c_End)
				{
					// An end marker may only be followed by the measurements record
					c = rr.ReadByte();
					if (c != Measurements.c_Measurements)
						throw new RplParsingException();
				}

				RecTableItem it;
				if (!Table.TryGetValue(c, out it))
					throw new RplParsingException(Strings.RplReaderInvalidChildRecord, c);
				var r = it.CreateMethod();
				r.RecType = c;
				r.ReadRec(rr);
				Children.Add(r);
				ChildReaded(rr, r);
			}
			if (rr.Eof)
				throw new RplParsingException();
			End = new ReportElementEnd();
			End.ReadRec(rr);
		}

    }
}
