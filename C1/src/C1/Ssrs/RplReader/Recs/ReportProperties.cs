/*
 * Container for report-level properties, which RplReader.Init reads right after the report header.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class ReportProperties : RplContainerRec
    {
        /// <summary>
        /// These are int constants; because they are compile-time constants that fit in a byte,
        /// they convert implicitly wherever a byte code is expected.
        /// </summary>
        public const int c_Description = 9;
        public const int c_Location = 10;
        public const int c_Language = 11;
        public const int c_ExecutionTime = 12;
        public const int c_Author = 13;
        public const int c_AutoRefresh = 14;
        public const int c_ReportName = 15;

        public const int c_ConsumeContainerWhiteSpace = 50;

        private static readonly RecTable _t = new RecTable();
        static ReportProperties()
        {
            // Absent string properties come back as null from GetValue.
            _t.Add(c_Description, () => { return new StringRec(); }, null);
            _t.Add(c_Location, () => { return new StringRec(); }, null);
            _t.Add(c_Language, () => { return new StringRec(); }, null);
            _t.Add(c_ExecutionTime, () => { return new DateTimeRec(); }, DateTime.MinValue);
            _t.Add(c_Author, () => { return new StringRec(); }, null);
            _t.Add(c_AutoRefresh, () => { return new Int32Rec(); }, 0);
            _t.Add(c_ReportName, () => { return new StringRec(); }, null);
            // The (byte) cast matters: GetValue<byte> unboxes this default, and a boxed int 0
            // would throw InvalidCastException.
            _t.Add(c_ConsumeContainerWhiteSpace, () => { return new ByteRec(); }, (byte)0);
        }

        protected override RecTable Table { get { return _t; } }

    }
}
