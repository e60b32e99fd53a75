using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Fails when the chosen value is one of the values listed by the model's property named
    /// InvalidValuesProperty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InvalidLookupSelectionAttribute : ValidationAttribute
    {
        public InvalidLookupSelectionAttribute(string invalidValuesProperty)
        {
            InvalidValuesProperty = invalidValuesProperty;
        }

        public string InvalidValuesProperty { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var model = validationContext?.ObjectInstance;
            // A missing property, a null value, or a value that is not IEnumerable leaves
            // invalidValues null, and then the value passes.
            var invalidValues = model?.GetType().GetRuntimeProperty(InvalidValuesProperty)?.GetValue(model) as IEnumerable;
            // The static object.Equals is used, so a null value matches a null entry and other
            // values use their own Equals override.
            if (invalidValues != null && invalidValues.Cast<object>().Any(v => Equals(v, value)))
            {
                return new ValidationResult(ErrorMessage);
            }
            return ValidationResult.Success;
        }
    }
}
