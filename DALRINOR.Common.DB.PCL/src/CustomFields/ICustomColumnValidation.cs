/*
 * Declares one validation rule on a custom field: the field's ID, the validation type, the
 * DataAnnotations ValidationAttribute it yields, new, deleted and updated flags, and a Guid.
 */
using System;
using DALRINOR.Common.PCL;
using System.ComponentModel.DataAnnotations;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	/// <summary>
	/// Custom field column validation representation
	/// </summary>
	public interface ICustomColumnValidation
	{
		int CustomFieldID
		{
			get;
			set;
		}

		ICustomValidationType ValidationType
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

		bool IsUpdated
		{
			get;
			set;
		}

		string Guid
		{
			get;
			set;
		}

		string DisplayValue
		{
			get;
		}
	}
}
