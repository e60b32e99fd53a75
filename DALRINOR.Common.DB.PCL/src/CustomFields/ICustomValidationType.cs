/*
 * Declares a kind of validation for custom fields: a description, the DataAnnotations
 * ValidationAttribute it supplies, new and deleted flags, and a 16-bit ID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    public partial interface ICustomValidationType
	{
        string Description
        {
            get;
            set;
        }

        ValidationAttribute ValidationAttribute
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

        UInt16 CustomTypeValidationID
        {
            get;
            set;
        }

    }
}
