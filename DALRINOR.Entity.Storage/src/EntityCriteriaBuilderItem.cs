/*
 * Describes one filterable property, with its display type, its range or single value and whether
 * it is enabled. BuildEntityCriteriaModel turns the view model of an entity type into these items.
 * Custom fields are included when the bound entity implements IInstanceDataEntity. Properties
 * whose type maps to no display type are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    public class EntityCriteriaBuilderItem<TProperty>
    {
        private object _MaxValue;
        private object _MinValue;

        public EntityCriteriaBuilderItem(PropertyMetaData propertyMetaData, PropertyDefinitionWrapper propertyDefinition, EntityCriteriaDisplayType type)
        {
            PropertyMetaData = propertyMetaData;
            PropertyDefinition = propertyDefinition;
            DisplayType = type;
        }

        public TProperty CurrentSmartProperty { get; set; }

        public EntityCriteriaDisplayType DisplayType { get; }

        /// <summary>
        /// Starts false, so a new item filters nothing until it is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        public object MaxValue { get => _MaxValue; set => _MaxValue = value; }

        public object MinValue { get => _MinValue; set => _MinValue = value; }

        public PropertyDefinitionWrapper PropertyDefinition { get; }

        public PropertyMetaData PropertyMetaData { get; }

        /// <summary>
        /// Shares its backing field with MaxValue, so setting Value also changes MaxValue, and
        /// setting MaxValue also changes Value.
        /// </summary>
        public object Value { get => _MaxValue; set => _MaxValue = value; }
    }

    public static class EntityCriteriaBuilderItemExtensions
    {
        public static List<EntityCriteriaBuilderItem<TProperty>> BuildEntityCriteriaModel<TProperty>(this Type entityType, object boundEntity)
        {
            DynamicPropertyListBase model = entityType.BuildModelForView(false);

            IEnumerable<ICustomColumn> ccs = null;

            // Adds the instance's custom fields to the model and keeps their columns so that
            // custom entries can be matched below.
            if (boundEntity is IInstanceDataEntity ide)
            {
                model.InstanceProperties = ide.CustomData.CustomFields;
                ccs = ide.CustomData.CustomColumns;
            }

            var items = new List<EntityCriteriaBuilderItem<TProperty>>();

            foreach (var propToModel in model)
            {
                Type pt;
                PropertyDefinitionWrapper propd;
                EntityCriteriaDisplayType type;

                if (propToModel is PropertyInstanceBase pib)
                {
                    // A custom entry is matched to its column by display name; First throws if no
                    // column has that name.
                    var cc = ccs.First(cc2 => cc2.DisplayName == propToModel.Name);
                    pt = cc.CustomType.ImitationType;
                    propd = new PropertyDefinitionWrapper((CustomColumn)cc);
                }
                else
                {
                    // Looked up by name on the runtime type of the entity; a model entry with no
                    // matching property is skipped.
                    var prop = boundEntity.GetType().GetRuntimeProperty(propToModel.Property);
                    if (prop == null) continue;
                    pt = prop.PropertyType;
                    propd = new PropertyDefinitionWrapper(prop);
                }

                // DateTime and numeric types filter by range, plain strings with the default
                // editor become search text, and bool and LookupValue types match a single value.
                // For example, a string shown with another editor gets no item.
                if (pt == typeof(DateTime))
                {
                    type = EntityCriteriaDisplayType.Range;
                }
                else if (pt.IsNumeric())
                {
                    type = EntityCriteriaDisplayType.Range;
                }
                else if (pt == typeof(string) && propToModel.Editor == ViewType.Default)
                {
                    type = EntityCriteriaDisplayType.SearchField;
                }
                else if (pt == typeof(bool))
                {
                    type = EntityCriteriaDisplayType.Value;
                }
                else if (typeof(LookupValue).GetTypeInfo().IsAssignableFrom(pt.GetTypeInfo()))
                {
                    type = EntityCriteriaDisplayType.Value;
                }
                else
                {
                    continue;
                }

                // Changes the shared model entry itself: it becomes read-only in pickers, loses
                // its child nodes and is no longer required.
                propToModel.PickerEditable = false;
                propToModel.ChildNodes.Clear();
                propToModel.IsRequired = false;
                items.Add(new EntityCriteriaBuilderItem<TProperty>(propToModel, propd, type));
            }

            return items;
        }
    }
}
