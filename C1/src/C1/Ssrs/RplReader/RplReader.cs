/*
 * Parses an RPL stream. Init checks the "RPLIF" prefix, the version, the report and
 * report-properties markers, and the report properties. After that, each ReadPage call returns one
 * page until the last-page marker. Records parse themselves against this reader and share its
 * state: caches of shared images and shared element properties keyed by stream offset, the report
 * item collection, and the page offsets. Shared records are read by seeking to their offset and
 * then restoring the position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.Ssrs.RplReader.Recs;

namespace C1.Ssrs.RplReader
{
    public class RplReader : ReaderBase
    {
        #region Fields

        private const string c_rplif = "RPLIF";

        internal const byte c_ReportRecType = 0;
        internal const byte c_ReportPropertiesRecType = 2;

        internal const byte c_PageContentRecType = 19;
        /// <summary>
        /// ReadPage accepts only these two codes: 19 starts a page and 18 ends the sequence.
        /// </summary>
        internal const byte c_LastPageContentRecType = 18;

        internal const byte c_finish = 0xFE;


        private System.Version m_version;
        private string m_description;
        private string m_location;
        private string m_language;
        private DateTime m_executionTime;
        private string m_author;
        private int m_autoRefresh;
        private string m_reportName;

        /// <summary>
        /// Once set, ReadPage returns null without touching the stream.
        /// </summary>
        private bool m_isLastPage = false;

        /// <summary>
        /// Start offset of each page's content, added only after that page parses successfully.
        /// </summary>
        private List<long> m_offsets;
        private bool m_consumeContainerWhiteSpace;


        /// <summary>
        /// Keyed by offset so that a shared image is parsed once, however many records refer to it;
        /// ImageDataProperties also adds inline definitions here.
        /// </summary>
        private Dictionary<long, ImageDataProperties> m_sharedImages =
            new Dictionary<long, ImageDataProperties>();

        private Dictionary<long, ElementProperties> m_sharedProperties =
            new Dictionary<long, ElementProperties>();

        private ReportItemCollection m_reportItems =
            new ReportItemCollection();

        #endregion

        public RplReader(Stream stream, IReaderLog log)
            : base(stream, log)
        {
        }

        #region Init

        /// <summary>
        /// The format fixes this order, and a wrong prefix or marker byte throws before any
        /// properties are read.
        /// </summary>
        protected override void Init()
        {
            m_offsets = new List<long>();
            {
                string s = m_a();
                if (s != c_rplif)
                {
                    throw new RplParsingException(Strings.RplReaderInvalidStreamPrefix, c_rplif);
                }
            }
            {
                Recs.Version r = new Recs.Version();
                r.ReadRec(this);
                m_version = r.ToVersion();
            }
            if (m_b() != c_ReportRecType)
            {
                throw new RplParsingException(Strings.RplReaderReportRecNotFound);
            }
            if (m_b() != c_ReportPropertiesRecType)
            {
                throw new RplParsingException(Strings.RplReaderReportPropertiesRecNotFound);
            }
            {
                ReportProperties r = new ReportProperties();
                r.ReadRec(this);
                // Missing properties take their table defaults: null strings, DateTime.MinValue,
                // and 0.
                m_description = r.GetValue<string>(ReportProperties.c_Description);
                m_location = r.GetValue<string>(ReportProperties.c_Location);
                m_language = r.GetValue<string>(ReportProperties.c_Language);
                m_executionTime = r.GetValue<DateTime>(ReportProperties.c_ExecutionTime);
                m_author = r.GetValue<string>(ReportProperties.c_Author);
                m_autoRefresh = r.GetValue<int>(ReportProperties.c_AutoRefresh);
                m_reportName = r.GetValue<string>(ReportProperties.c_ReportName);
                // Any nonzero byte counts as true.
                m_consumeContainerWhiteSpace = 
                    r.GetValue<byte>(ReportProperties.c_ConsumeContainerWhiteSpace) != 0;
            }
        }

        #endregion
        /// <summary>
        /// Formats the allowed codes as hex; for example, valid 19 and 18 become "0x13, 0x12". At
        /// least one code is required, because valid[0] is read unconditionally.
        /// </summary>
        internal static RplParsingException CreateUnexpectedRecordException(byte curRec, params byte[] valid)
        {
            StringBuilder sb = new StringBuilder(string.Format("0x{0:X2}", valid[0]));
            for (int i = 1; i < valid.Length; i++)
            {
                sb.Append(", ");
                sb.Append(string.Format("0x{0:X2}", valid[i]));
            }
            return new RplParsingException(Strings.RplReaderUnexpectedRecord, curRec, sb.ToString());
        }

        #region Shared Stroage & Element


        /// <summary>
        /// The first registration wins, and a later value for the same offset is ignored.
        /// </summary>
        internal void AddSharedProperties(long offset, ElementProperties value)
        {
            if (m_sharedProperties.ContainsKey(offset) == true)
            {
                return;
            }
            m_sharedProperties.Add(offset, value);
        }
        /// <summary>
        /// Returns the cached record if this offset has been seen. Otherwise it seeks there, reads
        /// into the caller's instance and caches it. The finally restores the position even if
        /// parsing throws, and in that case nothing is cached.
        /// </summary>
        internal ElementProperties ReadSharedProperties(long offset, ElementProperties value)
        {
            ElementProperties result;
            if (m_sharedProperties.TryGetValue(offset, out result) == true)
            {
                return result;
            }
            long current = Stream.Position;
            try
            {
                Stream.Position = offset;
                value.ReadRec(this);
                m_sharedProperties.Add(offset, value);
                return value;
            }
            finally
            {
                Stream.Position = current;
            }
        }

        /// <summary>
        /// Same pattern as ReadSharedProperties, except that it creates the ImageDataProperties
        /// itself.
        /// </summary>
        internal ImageDataProperties ReadSharedImage(long offset)
        {
            ImageDataProperties result;
            if (m_sharedImages.TryGetValue(offset, out result) == true)
            {
                return result;
            }
            long current = Stream.Position;
            try
            {
                Stream.Position = offset;
                result = new ImageDataProperties();
                result.ReadRec(this);
                m_sharedImages.Add(offset, result);
                return result;
            }
            finally
            {
                Stream.Position = current;
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Throws when fewer than value bytes remain between the current position and the stream's
        /// length.
        /// </summary>
        internal void EnsureAvailable(int value)
        {
            if (Stream.Length - Stream.Position < value)
            {
                throw new RplParsingException();
            }
        }
        internal DateTime ReadDateTime()
        {
            Int64 ticks = m_Br.ReadInt64();
            // Zero or negative ticks map to MinValue; positive ticks beyond
            // DateTime.MaxValue.Ticks make the constructor throw ArgumentOutOfRangeException.
            if (ticks <= 0)
            {
                return DateTime.MinValue;
            }
            return new DateTime(ticks);
        }



        public Dictionary<long, ElementProperties> SharedProperties
        {
            get
            {
                return m_sharedProperties;
            }
        }
        public Dictionary<long, ImageDataProperties> SharedImages
        {
            get
            {
                return m_sharedImages;
            }
        }


        /// <summary>
        /// Only these two versions are readable. System.Version equality compares every part, so
        /// version 10.3 with build 1 is rejected as unsupported.
        /// </summary>
        static readonly System.Version _ver_10_3 = new System.Version("10.3.0");
        static readonly System.Version _ver_10_6 = new System.Version("10.6.0");
        #endregion

        #region Read PageCotent

        public PageContentBase ReadPage()
        {
            if (m_isLastPage == true)
            {
                return null;
            }
            byte code = m_b();
            if (code == c_PageContentRecType)
            {
                // Captured after the page code has been read and before the page content is read.
                long offset = Offset;
                PageContentBase result;

                if (m_version == _ver_10_3)
                {
                    result = new PageContent_10_3();
                }
                else if (m_version == _ver_10_6)
                {
                    result = new PageContent_10_6();
                }
                else
                {
                    throw new RplParsingException(Strings.RplReaderUnsupportedRPLVersion, m_version);
                }
                result.ReadRec(this);
                // Recorded only after ReadRec returns, so a page that fails to parse leaves no
                // offset.
                m_offsets.Add(offset);
                // After each page, every item whose ToggleItem names another item in the
                // collection marks that item as a toggle, if it is a RichTextBox.
                foreach (ReportItem item in m_reportItems)
                {
                    ReportItem subReport;
                    if (item.Properties != null && 
                        string.IsNullOrEmpty(item.Properties.ToggleItem) == false &&
                        m_reportItems.TryGetValue(item.Properties.ToggleItem, out subReport) == true)
                    {
                        RichTextBox rtb = subReport as RichTextBox;
                        if (rtb != null)
                        {
                            rtb.IsToggle = true;
                        }
                    }
                }
                return result;
            }
            else if (code == c_LastPageContentRecType)
            {
                m_isLastPage = true;
                return null;
            }
            else
            {
                // Any other code throws, and the message lists both accepted codes.
                throw CreateUnexpectedRecordException(code, c_PageContentRecType, c_LastPageContentRecType);
            }
        }

        public ReportItemCollection ReportItems
        {
            get
            {
                return m_reportItems;
            }
        }


        #endregion
    }
}
