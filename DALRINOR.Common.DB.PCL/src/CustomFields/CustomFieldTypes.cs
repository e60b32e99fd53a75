/*
 * Enumerates the kinds of value a custom field can hold; values run from 1 to 8, so zero matches
 * no member.
 */
using System;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    /// <summary>
    /// Custom fields supported types.
    /// </summary>
    [Obsolete("After all references are for sure removed from package consumers, *MOVE* this enum to the CustomType.DefaultCustomTypes static class.")]
    public enum CustomFieldTypes
	{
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
