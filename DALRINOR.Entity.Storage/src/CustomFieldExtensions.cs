/*
 * Maps a custom column to the validation attributes of its custom type, kept as an obsolete shim.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Extensions for custom field columns.
    /// </summary>
    public static class CustomFieldExtensions
    {

        [System.Obsolete("Use CustomType.DefaultAttributes() instead.")]
        public static IEnumerable<ValidationAttribute> ToAttributes(this ICustomColumn customColumn)
        {
            // A column yields exactly the attributes of its type.
            return customColumn.CustomType.DefaultAttributes();
        }
    }
}
