using DALRINOR.Common.PCL;
namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// An interface used to centrally control legacy objects that claim that a custom field exists, but don't.
    /// </summary>
    public interface ICustomFieldImplementor
    {
        /// <summary>
        /// Set the value of some property.
        /// </summary>
        /// <param name="property">The property to set the value with.</param>
        /// <param name="val">The value to set.</param>
        void SetValue(PropertyInstanceBase property, object val);

        /// <summary>
        /// Get the property value.
        /// </summary>
        /// <param name="property">The property to get the value from.</param>
        /// <returns>The value of the property.</returns>
        object GetValue(PropertyInstanceBase property);
    }
}
