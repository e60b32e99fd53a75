using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using DALRINOR.Common.PCL;
using VisualHint.SmartPropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    /// <summary>
    /// Runs a row's data-annotation validators on a value before the grid commits it. The
    /// validators see the model as their ValidationContext instance: the PropertyInstanceBase when
    /// one was given, else the object the row is bound to, else the row's Tag. ErrorMessage holds
    /// the message of the first validator that failed the last Check, or is empty.
    /// </summary>
    public class PropertyValidationAttributeValidator : PropertyValidatorBase
    {
        private readonly IEnumerable<ValidationAttribute> _Validators;
        private readonly PropertyInstanceBase _PropertyInstance;
        private ValidationAttribute _FailedValidator;

        public PropertyValidationAttributeValidator(IEnumerable<ValidationAttribute> validators)
            : this(validators, null)
        {
        }

        public PropertyValidationAttributeValidator(IEnumerable<ValidationAttribute> validators, PropertyInstanceBase propertyInstance)
        {
            _Validators = validators ?? new List<ValidationAttribute>();
            _PropertyInstance = propertyInstance;
        }

        public string ErrorMessage { get; private set; } = "";

        public override bool Check(PropertyEnumerator propEnum, object value, bool modifyValue)
        {
            ErrorMessage = "";
            _FailedValidator = null;
            var context = new ValidationContext(GetModel(propEnum, _PropertyInstance));
            foreach (var validator in _Validators)
            {
                if (validator.GetValidationResult(value, context) != ValidationResult.Success)
                {
                    _FailedValidator = validator;
                    BuildErrorMessage(propEnum, value, modifyValue, PropertyValue.ValueValidationResult.ValidatorFailed);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets ErrorMessage for the validator that failed, named after the row's display name;
        /// when none failed the last Check, the first validator that fails value is used.
        /// </summary>
        public void BuildErrorMessage(PropertyEnumerator propEnum, object value, bool modifyValue, PropertyValue.ValueValidationResult result)
        {
            var failed = _FailedValidator;
            if (failed == null)
            {
                var context = new ValidationContext(GetModel(propEnum, _PropertyInstance));
                foreach (var validator in _Validators)
                {
                    if (validator.GetValidationResult(value, context) != ValidationResult.Success)
                    {
                        failed = validator;
                        break;
                    }
                }
            }
            ErrorMessage = failed == null ? "" : failed.BuildErrorMessage(propEnum.Property.DisplayName);
        }

        internal static object GetModel(PropertyEnumerator propEnum, PropertyInstanceBase propertyInstance)
        {
            if (propertyInstance != null)
            {
                return propertyInstance;
            }
            return propEnum.Property.Value.TargetInstance ?? propEnum.Property.Tag ?? propEnum.Property;
        }
    }
}
