using System.ComponentModel.DataAnnotations;

using DALRINOR.Common.Extensions.PCL;
using VisualHint.SmartPropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    /// <summary>
    /// The grid form of InvalidLookupSelectionAttribute: refuses a value that is one of those
    /// listed by the bound object's property named invalidValuesProperty.
    /// </summary>
    public class InvalidLookupSelectionPropertyValidator : PropertyValidatorBase
    {
        private readonly InvalidLookupSelectionAttribute _Attribute;

        public InvalidLookupSelectionPropertyValidator(string invalidValuesProperty)
        {
            _Attribute = new InvalidLookupSelectionAttribute(invalidValuesProperty);
        }

        public override bool Check(PropertyEnumerator propEnum, object value, bool modifyValue)
        {
            var context = new ValidationContext(PropertyValidationAttributeValidator.GetModel(propEnum, null));
            return _Attribute.GetValidationResult(value, context) == ValidationResult.Success;
        }
    }
}
