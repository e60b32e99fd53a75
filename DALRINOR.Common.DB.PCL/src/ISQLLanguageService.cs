/*
 * Declares a SQL dialect's script builder, covering schemas and tables, adding and removing
 * columns, foreign keys, entity insert, select, update and delete, joins, counts, and existence
 * checks. All of its members return text except GenericSQLDAL. Most of them take TableAttribute
 * and ColumnAttribute metadata, or an IEntityDBInitializer that bundles a type's table, columns
 * and key. That lets each implementation express the same model in its own language.
 * StatementDelimiter gives the dialect's separator for combining several statements into one
 * script.
 */
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DALRINOR.Common.DB.PCL
{
    public interface ISQLLanguageService : ILanguageService
    {
        string CreateAlterTableAddColumn(TableAttribute ta, ColumnAttribute ca, string defaultValue, bool applyDefault = false);

        string CreateAlterTableRemoveColumn(TableAttribute ta, ColumnAttribute col);

        string EnsureSchemaDropped(string schemaName);

        string CreateParameterDefinition(ColumnAttribute ca, PropertyInfo pi = null);

        string CreateAlterTable(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols);

        string CreateAlterTable(DBContextUpdate update);

        string TableKey(TableAttribute table);

        /// <summary>
        /// Returns the same table key as TableKey, without the bracket quoting, for places where a
        /// bare name is needed.
        /// </summary>
        string TableKeyMinusBrackets(TableAttribute table);

        string TableExists(TableAttribute table);

        string EnsureSchemaExists(string schemaName);

        string CreateTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes
            , KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, IEntityDBInitializer baseType, bool inheritProperties = true);

        string CreateJunctionTable(TableAttribute ta, List<ColumnAttribute> junctionCols, List<ColumnAttribute> keyColumns);

        string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, IEnumerable<ICustomColumn> customColumns = null);

        string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null);

        string CreateColumnDefinition(ColumnAttribute ca, ValidationAttribute[] vals);

        string CreateOrUpdateEntity(TableAttribute tiTable, Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes
            , KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair, IEntityDBInitializer tiBaseInitializer);

        string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false, IEnumerable<ICustomColumn> customColumns = null
            , IEnumerable<Type> excludeAttributeTypes = null);

        string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey, TableAttribute customColumnTable = null);

        string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer, bool byKey
            , Dictionary<string, string> columnNameToCaption, IEnumerable<ICustomColumn> customColumns = null
            , TableAttribute customTable = null, bool onlyBrowsable = false, IEnumerable<Type> excludeAttributeTypes = null);

        string JoinWithBaseType(IEntityDBInitializer entityInitializer);

        string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null);

        string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols = null);

        string DropTable(TableAttribute tableAttribute);

        /// <summary>
        /// Besides the create script, the out parameters return the matching drop script, the
        /// constraint name, and a pair of scripts that test whether the key is present or absent.
        /// Callers can use these to guard creation and removal.
        /// </summary>
        string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn, TableAttribute referencedTable, ColumnAttribute referencedColumn, bool cascade, out string dropScript
            , out string keyName, out string isForeignKeyPresent, out string isForeignKeyNotPresent);

        string RetrieveForeignJunction(IEntityDBInitializer entityInitializer, JunctionTableDefinition junction);

        string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null);

        string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer);

        string Count(TableAttribute table);

        string StatementDelimiter { get; }

        /// <summary>
        /// The one member that returns an object rather than text: a DAL for lookup values of type
        /// T. T must implement ILookupValue and have a parameterless constructor.
        /// </summary>
        GenericDAL<T> GenericSQLDAL<T>(IDBConnectionProvider connectionProvider) where T : ILookupValue, new();

        string ForeignKeyExists(TableAttribute fromTable, TableAttribute toTable);

        string ColumnExists(TableAttribute entityInitializerTable, ColumnAttribute colAttr);

        string RemoveColumn(TableAttribute ta, ColumnAttribute columnAttribute);

        /// <summary>
        /// Present and not-present tests for a column come as a separate pair, as they do for
        /// foreign keys.
        /// </summary>
        string IsColumnNotPresent(TableAttribute ta, ColumnAttribute columnAttribute);

        string IsColumnPresent(TableAttribute ta, ColumnAttribute columnAttribute);

        string IsTableNotPresent(TableAttribute ta);

        string IsSchemaPresent(string schema);

        string DropDefaultConstraintOnColumn(TableAttribute objectTable, ColumnAttribute column);
    }
}
