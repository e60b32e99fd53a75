using System;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    /// <summary>
    ///     Information on how to work with the data is stored inside the Custom Types table(s).
    /// </summary>
    /// <remarks>
    ///     By design this table should never change as custom types are built entirely using script.
    /// </remarks>
    [Obsolete("After all references are for sure removed from package consumers, *MOVE* this enum to the CustomType.DefaultCustomTypes static class.")]
    public enum CustomFieldTypes
    {
        /// <summary>
        /// Values are explicit and start at one, so zero matches no field type.
        /// </summary>
        Lookup = 1,
        Integer = 2,
        RealNumber = 3,
        String = 4,
        Calculation = 5,
        LongNote = 6,
        DateTime = 7,
        Boolean = 8
    }
}
