/*
 * Declares a validation rule for one custom field, identified by CustomFieldID. It pairs a
 * validation type with a DataAnnotations ValidationAttribute and adds new, deleted and updated
 * tracking flags.
 */
using System.ComponentModel.DataAnnotations;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomColumnValidation
    {
        int CustomFieldID { get; set; }

        ICustomValidationType ValidationType { get; set; }

        ValidationAttribute ValidationAttribute { get; }

        bool IsNew { get; set; }

        bool IsDeleted { get; set; }

        bool IsUpdated { get; set; }
        string Guid { get; set; }
        string DisplayValue { get; }
    }
}
