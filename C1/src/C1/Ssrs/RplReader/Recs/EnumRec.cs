/*
 * Reads an enum value according to its underlying type: byte-backed enums through m_b, int-backed
 * enums through m_c, and any other underlying type throws NotSupportedException.
 */
using System;

namespace C1.Ssrs.RplReader.Recs
{
    public class EnumRec<T> : RplValueRec<T>
        where T : struct
    {
        protected override void Read(RplReader rr)
        {
            Type type = Enum.GetUnderlyingType(typeof(T));
            if (type == typeof(byte))
            {
                this.Value = (T)(object)rr.m_b();
            }
            else if (type == typeof(int))
            {
                this.Value = (T)(object)rr.m_c();
            }
            else
            {
                throw new NotSupportedException();
            }
        }
    }
}
