/*
 * Base for report elements whose children run until an element-end marker. Read parses them by
 * type byte through the subclass table. The measurement lookups pair a child with the Measurements
 * item indexed by how many ReportElementBase children precede it.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class ReportElementBase : RplRec
    {
        public const byte c_ReportElementEnd = 0xfe;
        public ReportElementEnd End;

		protected abstract RecTable Table
		{
			get;
		}

		public RplRecs Children = new RplRecs();

		protected virtual void ChildReaded(RplReader rr, RplRec child)
		{
		}
		/// <summary>
		/// An unknown type byte throws with that byte, and reaching the end of the stream before
		/// the 0xfe marker throws too, so a truncated element never returns.
		/// </summary>
		protected override void Read(RplReader rr)
		{
			while (!rr.Eof)
			{
				var c = rr.ReadByte();
				if (c == c_ReportElementEnd)
					break;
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

        /// <summary>
        /// Example: for children [P, H, F, M], where only H and F are ReportElementBase and M is
        /// the Measurements record, asking for F counts H and returns Items[1], while asking for P
        /// returns Items[0]. Returns null when there is no Measurements child or no match.
        /// </summary>
        public ChildInfo GetChildInfo(byte recType)
        {
			Measurements measurements = Children.FindByRecType(Measurements.c_Measurements) as Measurements;
			if (measurements == null)
				return null;
			int measurementIndex = 0;
			for (int i = 0; i < Children.Count; i++ )
			{
				if (Children[i].RecType == recType)
					return new ChildInfo()
					{
						Child = Children[i],
						Measurement = measurements.Items[measurementIndex]
					};
				var reb = Children[i] as ReportElementBase;
				if (reb != null)
					measurementIndex++;
			}
			return null;
        }

        /// <summary>
        /// Uses the same counting but yields each child whose type is in recTypes, lazily as the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<ChildInfo> GetChildren(params byte[] recTypes)
        {
			Measurements measurements = Children.FindByRecType(Measurements.c_Measurements) as Measurements;
			if (measurements == null)
				yield break;
			int measurementIndex = 0;
			for (int i=0; i < Children.Count; i++)
			{
				if (recTypes.Any(v => v == Children[i].RecType))
					yield return new ChildInfo()
					{
						Child = Children[i],
						Measurement = measurements.Items[measurementIndex]
					};
				var reb = Children[i] as ReportElementBase;
				if (reb != null)
					measurementIndex++;
			}
        }
    }
}
