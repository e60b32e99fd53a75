/*
 * Reads a style container whose children are property blocks under type 0 (shared) or type 1
 * (non-shared), both parsed as StyleProps.
 */
namespace C1.Ssrs.RplReader.Recs
{
    using C1.Ssrs.RplReader.Recs;

    public class Style : RplContainerRec
    {
        public const byte c_SharedStyleProperties = 0;
        public const byte c_NonSharedStyleProperties = 1;

        public static readonly RecTable ChildTable;

        static Style()
        {
            ChildTable = new RecTable();
            ChildTable.Add(0, () => new StyleProps(), null);
            ChildTable.Add(1, () => new StyleProps(), null);

        }

        protected override RecTable Table
        {
            get { return ChildTable; }
        }

        /// <summary>
        /// Prefers the shared block, falls back to the non-shared one, and returns null when
        /// neither was read.
        /// </summary>
        public StyleProps GetProps()
        {
            var props = Children.FindByRecType(c_SharedStyleProperties) as StyleProps;
            if (props != null)
                return props;
            return Children.FindByRecType(c_NonSharedStyleProperties) as StyleProps;

        }
    }
}
