using DALRINOR.Common.PCL;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	public interface IValidationTypeStrategy
	{
		/// <summary>
		/// Builds the editable view model of a validation's arguments; the overload with serialized
		/// arguments fills it from text made by SerializeValidationViewModel.
		/// </summary>
		DynamicPropertyListBase BuildAttributeViewModel(Type imitationType);
		DynamicPropertyListBase BuildAttributeViewModel(Type imitationType, string serializedArguments);
		string SerializeValidationViewModel(DynamicPropertyListBase model);

		//The run-time aspect of the validation type (e.g., actually building a validation attribute to use in testing values for validity)
		ValidationAttribute BuildAttribute(Type imitationType, string serializedArguments);
		/// <summary>
		/// Both overloads must give the same attribute for a model and its serialized form so
		/// stored validations behave like edited ones.
		/// </summary>
		ValidationAttribute BuildAttribute(Type imitationType, DynamicPropertyListBase model);

	}
}
