/*
 * Base for single-value records; ToString shows the value in log output.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public abstract class RplValueRec<T> : RplRec
    {
        public T Value;

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
