using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// This class is used to parse the key fields, column fields, and foreign object fields of the entity provided in the
    /// initialization of an instance of the class. This strategy makes use of initialization modifiers through
    /// the native .Net Attribute system. There are certain rules that need to be followed when using the cache.
    /// -There must be a property annotated with KeyAttribute()
    /// -There may exist a property named 'Id' if but does not exist in the entityDefinition
    /// </summary>
    internal static class EntityMirrorParser
    {
        /// <summary>
        /// Fills the caller's collections for one entity type and throws DALInitializationException
        /// when the key rule is broken. All dictionaries except foreignObjects are cleared first;
        /// foreignObjects is only appended to, so repeated calls accumulate entries there.
        /// </summary>
        internal static void ParseEntityDefinition(
            Type type,
            out KeyValuePair<PropertyInfo, ColumnAttribute> keyPair,
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
            Dictionary<string, PropertyInfo> colNamePropInfo,
            Dictionary<string, ColumnAttribute> colNameColAttributes,
            out bool keyIsIdentity,
            List<PropertyInfo> foreignObjects,
            bool inherit,
            List<PropertyInfo> lookupInitializers,
            Dictionary<PropertyInfo, ViewCalculatedColumnAttribute> viewCalculatedColumnAttributes=null)
        {
            // A null argument gets a local dictionary, so view-calculated columns found in that
            // case are discarded when the method returns.
            if (viewCalculatedColumnAttributes == null)
            {
                viewCalculatedColumnAttributes = new Dictionary<PropertyInfo, ViewCalculatedColumnAttribute>();
            }

            keyPair = default(KeyValuePair<PropertyInfo, ColumnAttribute>);
            keyIsIdentity = false;

            columnAttributes.Clear();
            colNamePropInfo.Clear();
            colNameColAttributes.Clear();
            lookupInitializers.Clear();
            viewCalculatedColumnAttributes.Clear();

            // Without inherit, only properties declared on this type are read, except that an
            // inherited property marked with KeyAttribute is still kept so the key can come from a
            // base class.
            var propertyInfos = inherit
                ? type.GetRuntimeProperties()
                : type.GetRuntimeProperties()
                    .Where(pi => pi.DeclaringType == type || pi.GetCustomAttributes<KeyAttribute>(false).Any());

            // A 'special' type is one that will generate a technically usefull layer class,
            // but that does not have a one to one mapping with the target datastore. An example
            // would be AuditLog which has nested/recusive references that are not natively supported
            // by ORMs, or Activity/History, where 2 classes are scapegoated to represent the same
            // datastore table. In these cases, we need to catch the case where a key is not found,
            // and throw a Exception that is non-specific to the key fields, since there will occur a
            // circular reference when an instance is initialized and it's lookups are setup.
            PropertyInfo suspectedKeyField = null;

            foreach (PropertyInfo info in propertyInfos)
            {
                bool excluded = false;
                // A property carrying any configured excluded attribute is skipped entirely,
                // including its key and column checks.
                foreach (var excludedAttribute in EntityMirrorParserConfiguration.ExcludedFromParseAttributes)
                {
                    if (info.GetCustomAttribute(excludedAttribute) != null)
                    {
                        excluded = true;
                        break;
                    }
                }
                if (excluded)
                    continue;

                var foreignLookupAttribute = info.GetCustomAttributes<ForeignLookupAttribute>(false);
                if (foreignLookupAttribute.Any())
                { lookupInitializers.Add(info); }

                var viewCalculatedColumns = info.GetCustomAttributes<ViewCalculatedColumnAttribute>(false);
                // Only a single ViewCalculatedColumnAttribute is recorded; two or more are ignored
                // without an error.
                if (viewCalculatedColumns.Count() == 1)
                {
                    viewCalculatedColumnAttributes.Add(info, viewCalculatedColumns.First());
                }

                var columns = info.GetCustomAttributes<ColumnAttribute>(false);
                if (columns.Count() == 1)
                {
                    columnAttributes.Add(info, columns.First());
                    // Column names are dictionary keys, so two properties mapped to the same
                    // column name throw ArgumentException from Add.
                    colNamePropInfo.Add(columns.First().Name, info);
                    colNameColAttributes.Add(columns.First().Name, columns.First());

                    var key = info.GetCustomAttributes<KeyAttribute>(false);
                    if (key.Any())
                    {
                        // Reached only on properties that also carry exactly one ColumnAttribute;
                        // a KeyAttribute without a column does not count as the key.
                        if (key.Count() > 1)
                            throw new DALInitializationException("Too many KeyAttribute's were found on " + info.Name + ".", type);

                        // keyPair.Key is set only once a key is found, so a second annotated
                        // property trips this check.
                        if (keyPair.Key != null)
                            throw new DALInitializationException("'KeyAttribute' property was found a second time on " + info.Name + ".", type);

                        keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(info, columns.First());

                        var identities = info.GetCustomAttributes<IdentityAttribute>(false);
                        if (identities.Any())
                        {
                            var ident = identities.First();
                            // keyIsIdentity stays false unless the key property has an
                            // IdentityAttribute saying otherwise.
                            keyIsIdentity = ident.IsIdentity;
                        }
                    }
                    else if (info.Name.EqualsIgnoreCase("id"))
                    {
                        // A column named "id" without KeyAttribute is remembered only to name it
                        // in the missing-key error message.
                        suspectedKeyField = info;
                    }
                }
                else if (info.GetCustomAttributes<ForeignAttribute>(false).Any())
                {
                    // Foreign properties count only when they have no single ColumnAttribute,
                    // because that branch is tested first.
                    foreignObjects.Add(info);
                }
                else if (columns.Count() > 1)
                {
                    // A property with more than one ColumnAttribute is accepted silently if it is
                    // foreign, since that branch runs earlier.
                    throw new DALInitializationException("Too many ColumnAttribute's were found on " + info.Name + ".", type);
                }
            }

            // An exception needs to be throw because there was not detected key.
            if (keyPair.Value == null)
            {
                if (suspectedKeyField == null)
                    throw new DALInitializationException("'KeyAttribute' property was not found.", type);
                else throw new DALInitializationException("'KeyAttribute' property was not found. Suspected key field: " + suspectedKeyField.Name, type);
            }
        }
    }
}
