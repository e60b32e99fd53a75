/*
 * Base for records made of coded children. Read fills Children until the finish code and uses the
 * subclass's table to create each child. The getters find a child by code and return its typed
 * value. When the child is missing they fall back differently: a false result, the table default,
 * a caller default, or a second container.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public abstract class RplContainerRec : RplRec
    {
        public RplRecs Children = new RplRecs();

        protected abstract RecTable Table { get; }

        /// <summary>
        /// Virtual so that a subclass can end its children on a different code; the default here is
        /// 0xFF.
        /// </summary>
        protected virtual byte FinishCode
        {
            get
            {
                return 0xFF;
            }
        }
        protected override void Read(RplReader rr)
        {
            RplRec.ReadChildren(rr, Children, Table, FinishCode);
        }

        /// <summary>
        /// Returns false when the child is absent; a child of a different value type is an error,
        /// not a miss.
        /// </summary>
        public bool TryGetValue<T>(byte childRecType, out T value)
        {
            value = default(T);

            RplRec child = Children.FindByRecType(childRecType);
            if (child == null)
            {
                return false;
            }
            RplValueRec<T> valRec = child as RplValueRec<T>;
            if (valRec == null)
            {
                throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
            }
            value = valRec.Value;
            return true;
        }
        /// <summary>
        /// An absent child falls back to the table's default, and a code outside the table throws.
        /// The default must box exactly T, or the cast fails.
        /// </summary>
        public T GetValue<T>(byte childRecType)
        {
            RplRec child = Children.FindByRecType(childRecType);
            if (child == null)
            {
                RecTableItem item;
                if (this.Table.TryGetValue(childRecType, out item) == false)
                {
                    throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
                }
                return (T)item.DefaultValue;
            }
            RplValueRec<T> value = child as RplValueRec<T>;
            if (value == null)
            {
                throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
            }
            return value.Value;
        }

        /// <summary>
        /// The caller's default is used only when the child is absent, not when its type is wrong.
        /// </summary>
        public T GetValue<T>(byte childRecType, T defValue)
        {
            RplRec child = Children.FindByRecType(childRecType);
            if (child == null)
            {
                return defValue;
            }
            RplValueRec<T> value = child as RplValueRec<T>;
            if (value == null)
            {
                throw new RplParsingException(Strings.RplReaderValueNotExists, this.GetType().Name, childRecType);
            }
            return value.Value;
        }
        /// <summary>
        /// Checks rcr1 first, then rcr2, then defValue, and either container may be null; a value
        /// present only in rcr2 is taken from rcr2.
        /// </summary>
        public static T GetValue<T>(RplContainerRec rcr1, RplContainerRec rcr2, byte childRecType, T defValue)
        {
            T v;
            if (rcr1 != null && rcr1.TryGetValue<T>(childRecType, out v) == true)
            {
                return v;
            }
            if (rcr2 != null && rcr2.TryGetValue<T>(childRecType, out v) == true)
            {
                return v;
            }
            return defValue;
        }
    }
}
