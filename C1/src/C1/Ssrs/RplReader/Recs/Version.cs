/*
 * Reads the format version as two byte parts and a build number after checking that six bytes
 * remain; ToVersion turns 10, 3, 0 into 10.3.0 for RplReader's version check.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class Version : RplRec
    {
        public byte MajorVersion;
        public byte MinorVersion;
        public Int32 Build;
        protected override void Read(RplReader rr)
        {
            rr.EnsureAvailable(6);
            MajorVersion = rr.m_b();
            MinorVersion = rr.m_b();
            Build = rr.m_c();
        }
        public System.Version ToVersion()
        {
            return new System.Version(MajorVersion, MinorVersion, Build);
        }
    }
}
