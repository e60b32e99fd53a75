/*
 * Copies an entity's default values to and from a per-DBSet settings store, using keys made of
 * "Default" plus the column or custom-column name. SaveDefaultable writes the included plain
 * columns, the ID of each direct foreign relationship (0 when none is set) and the custom field
 * values. ApplyDefaultValues reads the same keys back, converts them to the property types and
 * skips values that DefaultValueHasData treats as empty. Both methods must build the same key
 * names, or a saved default is never found again.
 */
using System;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
    public static class DefaultableHelper
    {
        /// <summary>
        /// Save default values.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValues"></param>
        /// <param name="settings"></param>
        /// <param name="dbSet"></param>
        public static void SaveDefaultable<T>(IDefaultableType defaultValues, IDBSetSettings settings, DBSetInternal<T> dbSet) where T : IEntityModel, new()
        {
            // A column is saved only when its property is browsable, writable and marked as
            // included in defaults; ApplyDefaultValues uses the same three checks, so each saved
            // key is the one read back.
            foreach (var keyValuePair in dbSet.EntityInitializer.ColumnAttributes)
            {
                //Go through every type and get properties that should be saved to db
                if (keyValuePair.Key.IsBrowsable() && !keyValuePair.Key.IsReadOnly() && keyValuePair.Key.IsDefaultIncluded()) settings.SetValue("Default" + keyValuePair.Value.Name, keyValuePair.Key.GetValue(defaultValues));
            }

            // Only relationships whose foreign key columns sit in this entity's own table are
            // stored, each under its first relationship column's name, as the related entity's ID.
            var foreigns = dbSet.EntityInitializer.RelationshipResolvers.Where(fr => fr.RelData.HasForeignColumnsInHostTable);
            foreach (var fr in foreigns)
            {
                //Direct Foreign Relationship
                var fv = (IEntityModel)fr.GetRelationshipValue(defaultValues);
                var at = fr.RelData.RelationshipColumns.First();
                settings.SetValue("Default" + at.Name, fv?.ID ?? 0);
            }

            if (defaultValues is IInstanceDataEntity instanceDataEntity1)
            {
                foreach (var customColumn in instanceDataEntity1.CustomData.CustomColumns)
                {
                    // Foreign-entity custom fields are turned into their database column value
                    // before storing; other custom fields are stored as they are.
                    if (customColumn.CustomType.IsForeignEntity)
                        settings.SetValue("Default" + customColumn.Name,
                            customColumn.CustomType.ImitationTypeToDBColumnValue(instanceDataEntity1.CustomData.FieldInstanceForColumn(customColumn).ValueAsObject));
                    else
                        settings.SetValue("Default" + customColumn.Name, instanceDataEntity1.CustomData.FieldInstanceForColumn(customColumn).ValueAsObject);
                }
            }
        }

        /// <summary>
        /// Apply default values to an instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValues"></param>
        /// <param name="settings"></param>
        /// <param name="dbSet"></param>
        public static void ApplyDefaultValues<T>(IDefaultableType defaultValues, IDBSetSettings settings, DBSetInternal<T> dbSet) where T : IEntityModel, new()
        {
            foreach (var kvp in dbSet.EntityInitializer.ColumnAttributes)
            {
                //Go through every type and get properties that are saved in db
                if (kvp.Key.IsBrowsable() && !kvp.Key.IsReadOnly() && kvp.Key.IsDefaultIncluded())
                {
                    // The property's current value is the fallback, so a missing setting leaves
                    // the property as it was. stringVersion is taken before conversion, so the
                    // empty check sees the stored form.
                    object defaultValue = settings.GetValue("Default" + kvp.Value.Name, kvp.Key.GetValue(defaultValues));
                    var stringVersion = defaultValue.ToSafeString();

                    // A stored value can come back as a different type than the property. Enums
                    // and bools are first converted to int, so a stored 2 becomes the enum member
                    // with value 2, and any non-zero number becomes true.
                    if (defaultValue != null && defaultValue.GetType() != kvp.Key.PropertyType)
                    {
                        if (kvp.Key.PropertyType.GetTypeInfo().IsEnum)
                        {
                            defaultValue = Convert.ChangeType(defaultValue, typeof(int));
                            defaultValue = Enum.ToObject(kvp.Key.PropertyType, defaultValue);
                        }
                        else if (kvp.Key.PropertyType == typeof(bool))
                        {
                            defaultValue = Convert.ChangeType(defaultValue, typeof(int));
                            defaultValue = (int)defaultValue != 0;
                        }
                        else
                        {
                            defaultValue = Convert.ChangeType(defaultValue, kvp.Key.PropertyType);
                        }
                    }

                    // Because DefaultValueHasData rejects 0 and 1900-01-01, a saved default of
                    // false, zero or that date is never applied and the current value stays.
                    if (DefaultValueHasData(stringVersion)) kvp.Key.SetValue(defaultValues, defaultValue);
                }
            }

            var foreigns = dbSet.EntityInitializer.RelationshipResolvers.Where(fr => fr.RelData.HasForeignColumnsInHostTable);
            foreach (var fr in foreigns)
            {
                //Direct Foreign Relationship
                var fv = (IEntityModel)fr.GetRelationshipValue(defaultValues);
                var at = fr.RelData.RelationshipColumns.First();

                // The stored ID falls back to the currently related entity's ID, or 0; only a
                // positive ID leads to a lookup.
                var id = (int)Convert.ChangeType(settings.GetValue("Default" + at.Name, fv?.ID ?? 0), typeof(int));

                if (id > 0)
                {
                    // All rows of the related DBSet are retrieved and cast to LookupValue; if none
                    // has the stored ID, the first retrieved row is set instead.
                    var otherDbSet = dbSet.DBContext.GetDBSet(fr.ForeignInitializer);
                    var val = otherDbSet.Retrieve().Select(ob => (LookupValue)ob);
                    var defVal = val.FirstOrDefault(it => it.ID == id);
                    if (defVal != null)
                        fr.SetRelationshipValue(defaultValues, defVal);

                    else
                        fr.SetRelationshipValue(defaultValues, val.First());
                }
            }

            if (defaultValues is IInstanceDataEntity instanceDataEntity)
            {
                foreach (var customColumn in instanceDataEntity.CustomData.CustomColumns)
                {
                    // Loading custom defaults is handed to each column's custom type, along with
                    // the lookup-edit arguments taken from CustomData, which this cast requires to
                    // be a CustomFieldTableInstance.
                    var cData = instanceDataEntity.CustomData.FieldInstanceForColumn(customColumn);
                    var loadCustomFieldLookupEditEventArgs =
                        ((CustomFieldTableInstance)instanceDataEntity.CustomData)
                        .TryLoadCustomFieldLookupEditEventArgs(customColumn);
                    customColumn.CustomType.LoadDefaultFromSettings(settings, customColumn, cData, loadCustomFieldLookupEditEventArgs);
                }
            }
        }

        /// <summary>
        /// Check if the value has data.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool DefaultValueHasData(string val)
        {
            // Checks run in order: date, then number, then emptiness. A date of 1900-01-01, any
            // number equal to 0 and an empty string count as no data; any other text, such as
            // "abc", counts as data.
            if (DateTime.TryParse(val, out var defaultDate))
            {
                //If the value was stored in the default setting button and is null... it will be saved as this arbitrary system default.
                if (defaultDate.Year == 1900 && defaultDate.Month == 1 && defaultDate.Day == 1) return false;
            }
            else if (double.TryParse(val, out var defaultDouble))
            {
                if (defaultDouble == 0) return false;
            }
            else if (val.Length == 0)
            {
                return false;
            }
            return true;
        }
    }
}
