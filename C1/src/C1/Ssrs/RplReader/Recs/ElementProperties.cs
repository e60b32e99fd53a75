/*
 * Parses element properties given as marked sections that end with an end byte: a reference to
 * shared properties read earlier, an inline shared block, or a non-shared block. Inline shared
 * blocks are registered with the reader by offset, so later references reuse their Shared list.
 * Lookups check NonShared first, so per-instance values override shared ones.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;


    public abstract class ElementProperties : RplRec
    {
        const byte c_UseShared = 2;
        const byte c_SharedProperties = 0;
        const byte c_NonSharedProperties = 1;

        /// <summary>
        /// Offset of the shared block this instance refers to, or -1 when the shared block was read
        /// inline here.
        /// </summary>
        long m_offset;
        public RplRecs Shared
        {
            get { return m_shared; }
        }

        RplRecs m_shared;

        public RplRecs NonShared
        {
            get { return m_nonShared; }
        }

        RplRecs m_nonShared;
        protected abstract RecTable SharedTable
        {
            get;
        }
        protected abstract ElementProperties CreateSame();
        protected virtual RecTable NonSharedTable
        {
            get { return SharedTable;}
        }
        
        protected override void Read(RplReader rr)
        {
            long offset = rr.Offset;
            for (; ; )
            {
                byte b = rr.ReadByte();
                if (b == RplRec.c_End)
                    break;
                switch (b)
                {
                    // A use-shared section holds only an Int64 offset. The properties found there
                    // are fetched from the reader with a fresh instance of the concrete subclass
                    // from CreateSame. Only their Shared list is taken over, and NonShared stays
                    // this record's own.
                    case c_UseShared:
                        {
                            var use = new UseSharedElementProperties();
                            use.ReadRec(rr);
                            m_offset = use.Offset;
                            var ep = rr.ReadSharedProperties(m_offset, CreateSame());
                            m_shared = ep.m_shared;
                        }
                        break;
                    case c_SharedProperties:
                        {
                            // -1 marks that the shared block lives in this record. Its children
                            // run to the next end byte, and then the record registers itself under
                            // the offset one byte before Read began, so a later use-shared section
                            // carrying that offset can find it.
                            m_offset = -1;
                            m_shared = new RplRecs();
                            ReadChildren(rr, Shared, SharedTable, c_End);
                            rr.AddSharedProperties(offset-1, this);
                        }
                        break;
                    case c_NonSharedProperties:
                        // NonSharedTable returns SharedTable unless a subclass overrides it, so by
                        // default both sections accept the same child types.
                        m_nonShared = new RplRecs();
                        ReadChildren(rr, NonShared, NonSharedTable, c_End);
                        break;
                    default:
                        throw RplReader.CreateUnexpectedRecordException(RecType, new[] { c_UseShared, c_SharedProperties, c_NonSharedProperties });
                }

            }
        }


        public ElementStyle GetSharedStyle(byte styleRecType)
        {
            if (Shared == null)
                return null;
            return Shared.FindByRecType(styleRecType) as ElementStyle;
        }

        public ElementStyle GetNonSharedStyle(byte styleRecType)
        {
            if (NonShared == null)
                return null;
            return NonShared.FindByRecType(styleRecType) as ElementStyle;
        }

        public RplRec GetChild(byte childRecType)
        {
            if (NonShared != null)
            {
                var rec = NonShared.FindByRecType(childRecType);
                if (rec != null)
                    return rec;
            }
            if (Shared != null)
                return Shared.FindByRecType(childRecType);
            return null;
        }

        /// <summary>
        /// Follows GetChild's order. A record of the wrong value type throws rather than falling
        /// back to Shared, and defValue is returned only when neither list holds the type.
        /// </summary>
        public T GetValue<T>(byte childRecType, T defValue)
        {
            if (NonShared != null)
            {
                var rec = NonShared.FindByRecType(childRecType);
                if (rec != null)
                {
                    var v = rec as RplValueRec<T>;
                    if (v == null)
                        throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
                    return v.Value;
                }
            }
            if (Shared != null)
            {
                var rec = Shared.FindByRecType(childRecType);
                if (rec != null)
                {
                    var v = rec as RplValueRec<T>;
                    if (v == null)
                        throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
                    return v.Value;
                }
            }
            return defValue;
        }
    }
}
