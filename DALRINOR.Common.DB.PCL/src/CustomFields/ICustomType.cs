using System;
using System.Collections.Generic;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    /// <summary>
    /// Custom field type interface, definition for lookup
    /// </summary>
    public partial interface ICustomType
    {
        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Column definition used for fields of this type.
        /// </summary>
        ColumnAttribute ColumnAttribute
        {
            get;
        }

        bool IsNew
        {
            get;
            set;
        }

        bool IsDeleted
        {
            get;
            set;
        }

        /// <summary>
        /// Unsigned, so negative ids cannot be stored.
        /// </summary>
        UInt32 CustomTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// Is the attribute valid for this DB context?
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        bool IsValidFor(ColumnAttribute fieldType);

        /// <summary>
        /// Command for deleting this custom type
        /// </summary>
        ICTTCommand DeleteCommand { get; }

        /// <summary>
        /// Validations that apply to fields of this type.
        /// </summary>
        IEnumerable<ICustomColumnValidation> Validations
        {
            get;
        }
    }
}
