/*
 * Base of every parsed record. ReadRec wraps the subclass's Read with optional indented logging.
 * ReadChildren drives the code-prefixed child loop that container records use: each code is looked
 * up in a RecTable, the created record gets its RecType, and then it parses itself.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public abstract class RplRec
    {
        #region ReportItems

        public const byte c_Line = 0x8;
        public const byte c_Image = 0x9;
        public const byte c_Chart = 0xB;
        public const byte c_Map = 0x15;
        public const byte c_GaugePanel = 0xE;
        public const byte c_Rectangle = 0xA;
        public const byte c_SubReport = 0xC;
        public const byte c_RichTextBox = 0x7;
        public const byte c_Tablix = 0xD;

        public const byte c_Measurements = 16;

        public static readonly byte[] c_ReportItems = new byte[]{
             c_Line,
             c_Image,
             c_Chart,
             c_Map,
             c_GaugePanel,
             c_Rectangle,
             c_SubReport,
             c_SubReport,
             c_RichTextBox,
             c_Tablix,
        };
        #endregion

        #region RplRec

        /// <summary>
        /// Set by ReadChildren before the child reads; records that are constructed directly keep
        /// 0.
        /// </summary>
        public byte RecType;

        protected abstract void Read(RplReader rr);

        /// <summary>
        /// Stops at the finish code or at the end of the stream, and reaching Eof first ends the
        /// loop without an error. An unknown code throws RplParsingException naming that code.
        /// </summary>
        protected static void ReadChildren(RplReader rr, RplRecs children, RecTable table, byte finishCode)
        {
            while (rr.Eof == false)
            {
                byte code = rr.m_b();
                if (code == finishCode)
                {
                    break;
                }
                RecTableItem rti;
                if (table.TryGetValue(code, out rti) == false)
                {
                    throw new RplParsingException(Strings.RplReaderInvalidChildRecord, code);
                }
                RplRec child = rti.CreateMethod();
                // Assigned before ReadRec so that the log lines and FindByRecType both see the
                // code.
                child.RecType = code;
                child.ReadRec(rr);
                children.Add(child);
            }
        }

        public void ReadRec(RplReader rr)
        {
            if (rr.Log != null)
            {
                rr.Log.Log("READING: 0x{0:X2} {1}", this.RecType, this.GetType().Name);
                // The log indent grows by two for each nested record being read.
                rr.Log.Indent += 2;
            }
            this.Read(rr);
            if (rr.Log != null)
            {
                rr.Log.Indent -= 2;
                // The closing log line uses ToString, which value records override to show their
                // value.
                rr.Log.Log("READED : 0x{0:X2} {1} Value = {2}", this.RecType, this.GetType().Name, this.ToString());
            }
        }

        #endregion
    }
}
