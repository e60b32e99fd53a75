namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// The extension forms of PortableUtils' enum description helpers, as VELVATEC.ZENMEDOR.Core's callers write them
    /// (value.GetEnumDescription(), text.GetEnumValueFromDescription&lt;T&gt;() giving null for no match).
    /// </summary>
    public static class EnumDescriptionExtensions
    {
        public static string GetEnumDescription<T>(this T value) where T : struct
        {
            return PortableUtils.GetEnumDescription(value);
        }

        /// <summary>
        /// The member whose description (or name) is description; null when none is.
        /// </summary>
        public static T? GetEnumValueFromDescription<T>(this string description) where T : struct
        {
            foreach (T value in System.Enum.GetValues(typeof(T)))
            {
                if (PortableUtils.GetEnumDescription(value) == description)
                {
                    return value;
                }
            }
            T parsed;
            return System.Enum.TryParse(description, out parsed) ? parsed : null;
        }
    }
}
