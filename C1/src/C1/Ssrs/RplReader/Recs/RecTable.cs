/*
 * Maps a one-byte child code to the factory for its record and the default used when that child is
 * missing.
 */
namespace C1.Ssrs.RplReader.Recs
{
    public class RecTableItem
    {
        public CreateRplRec CreateMethod;
        public object DefaultValue;
    }


    public class RecTable : System.Collections.Generic.Dictionary<byte, RecTableItem>
    {
        /// <summary>
        /// Copies every entry of another table; a code that is already present makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public void Add(RecTable table)
        {
            foreach (var kv in table)
            {
                this.Add(kv.Key, kv.Value);
            }
        }

        public RecTableItem Add(byte recType, CreateRplRec createMethod, object defaultValue)
        {
            RecTableItem result = new RecTableItem()
            {
                CreateMethod = createMethod,
                DefaultValue = defaultValue
            };
            Add(recType, result);
            return result;
        }
    }
}
