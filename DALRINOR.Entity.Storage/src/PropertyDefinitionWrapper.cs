using System.Reflection;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// One editable field of an entity: either a declared property or a custom field column.
    /// </summary>
    public class PropertyDefinitionWrapper
    {
        public PropertyDefinitionWrapper(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;
        }

        public PropertyDefinitionWrapper(CustomColumn customColumn)
        {
            CustomColumn = customColumn;
        }

        public PropertyInfo PropertyInfo { get; }

        public CustomColumn CustomColumn { get; }

        public bool IsCustom => CustomColumn != null;

        /// <summary>
        /// A custom field's value is read from the entity's custom data.
        /// </summary>
        public object GetValue(object entity)
        {
            if (IsCustom)
            {
                return ((IInstanceDataEntity)entity).CustomData.FieldInstanceForColumn(CustomColumn).ValueAsObject;
            }

            return PropertyInfo.GetValue(entity);
        }
    }
}
