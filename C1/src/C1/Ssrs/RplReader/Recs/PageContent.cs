/*
 * Defines two layouts of page content. PageContent_10_3 is table-driven and reads body areas,
 * pages and measurements through ReportElementBase.Read. PageContent_10_6 parses a fixed order by
 * hand and stores each part in a typed field and also in Children, so the inherited measurement
 * lookups still work.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using System.Collections.Generic;


    public abstract class PageContentBase : ReportElementBase
    {
    }

    public class PageContent_10_3 : PageContentBase
    {
        public const byte c_BodyAreaElement = 20;
        public const byte c_Page = 1;
        public static readonly RecTable ChildTable;

        static PageContent_10_3()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_BodyAreaElement, () => new BodyAreaElement(), null);
            ChildTable.Add(c_Page, () => new Page(), null);
            ChildTable.Add(Measurements.c_Measurements, () => new Measurements(), null);
        }
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }

	public class PageContent_10_6 : PageContentBase
	{
		public const byte c_PageLayout = 3;
		public const byte c_Section = 21;
		public PageLayout PageLayoutStart;
        public Measurements Measurements;
		public List<Section> Sections = new List<Section>();
		public PageLayout PageLayoutEnd;

        /// <summary>
        /// Enforced order: optional PageLayout, any number of Sections, optional Measurements,
        /// optional trailing PageLayout, then the element end marker. Each step reads the next type
        /// byte before the following check.
        /// </summary>
        protected override void Read(RplReader rr)
        {
			byte recType = rr.ReadByte();
			if (recType == c_PageLayout)
			{
				PageLayoutStart = new PageLayout();
				PageLayoutStart.RecType = recType;
				PageLayoutStart.ReadRec(rr);
				Children.Add(PageLayoutStart);
				recType = rr.ReadByte();
			}
			// Sections repeat until a non-section type byte appears or the stream ends.
			while (!rr.Eof)
			{
				if (recType != Section.c_Section)
					break;
				Section s = new Section();
				s.RecType = recType;
				s.ReadRec(rr);
				Sections.Add(s);
				Children.Add(s);
				recType = rr.ReadByte();
			};
            //Continue for Measurements(255+16)
			if (recType == c_End || recType == Measurements.c_Measurements)
			{
                // An end byte is tolerated only directly before the measurements record; any other
                // type after it throws.
                if (recType == c_End)
                {
                    recType = rr.ReadByte();
                    if (recType != Measurements.c_Measurements)
                        throw new RplParsingException();
                }
				Measurements = new Measurements();
				Measurements.RecType = recType;
				Measurements.ReadRec(rr);
				Children.Add(Measurements);
				recType = rr.ReadByte();
			}
			if (recType == c_PageLayout)
			{
				PageLayoutEnd = new PageLayout();
				PageLayoutEnd.RecType = recType;
				PageLayoutEnd.ReadRec(rr);
				Children.Add(PageLayoutEnd);
				recType = rr.ReadByte();
			}
			// Anything left at this point, such as an unknown type or a section after the
			// measurements, fails parsing.
			if (recType != c_ReportElementEnd)
				throw new RplParsingException();
			End = new ReportElementEnd();
			End.ReadRec(rr);
        }
		protected override RecTable Table
		{
            //Not used !
			get { return null; }
		}
    }

}
