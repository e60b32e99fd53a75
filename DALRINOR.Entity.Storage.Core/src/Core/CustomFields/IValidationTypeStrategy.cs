using System;
using System.ComponentModel.DataAnnotations;

using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomValidationType
    {
        IValidationTypeStrategy Strategy { get; }
    }

    public interface IValidationTypeStrategy
    {
        /// <summary>
        /// Builds an editable view model of a rule's arguments; the overload with arguments fills
        /// it from a serialized form.
        /// </summary>
        DynamicPropertyListBase BuildAttributeViewModel(Type imitationType);

        DynamicPropertyListBase BuildAttributeViewModel(Type imitationType, string serializedArguments);

        /// <summary>
        /// Output is meant to round-trip through BuildAttributeViewModel and BuildAttribute with
        /// serializedArguments.
        /// </summary>
        string SerializeValidationViewModel(DynamicPropertyListBase model);

        /// <summary>
        ///     This method encapsulates the knowledge of how to construct a specifiec
        ///     <see cref="System.ComponentModel.DataAnnotations.ValidationAttribute" />
        ///     subclass instance from the viewmodels delivered by <see cref="BuildAttributeViewModel(Type)" />. This should be
        ///     the only knowledge about
        ///     serialized attributes that a consumer of this method needs - and even this knowledge could be improved.
        /// </summary>
        ValidationAttribute BuildAttribute(Type imitationType, string serializedArguments);

        ValidationAttribute BuildAttribute(Type imitationType, DynamicPropertyListBase model);
    }
}
