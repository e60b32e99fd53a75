/*
 * Abstract base for validation strategies. It declares each IValidationTypeStrategy member as
 * abstract, so every subclass must supply all five: building an empty or filled view model,
 * serializing a view model to a string, and building a ValidationAttribute from either form.
 */
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.PCL;
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace DALRINOR.Entity.Storage
{
	public abstract class ValidationTypeStrategy : IValidationTypeStrategy
	{
		#region Constructor

		protected ValidationTypeStrategy()
		{ }
		#endregion


		#region IValidationStrategy Methods
		public abstract DynamicPropertyListBase BuildAttributeViewModel(Type imitationType);
		public abstract DynamicPropertyListBase BuildAttributeViewModel(Type imitationType, String serializedArguments);

		public abstract string SerializeValidationViewModel(DynamicPropertyListBase model);
		public abstract ValidationAttribute BuildAttribute(Type imitationType, String serializedArguments);
		public abstract ValidationAttribute BuildAttribute(Type imitationType, DynamicPropertyListBase model);
		#endregion
	}
}
