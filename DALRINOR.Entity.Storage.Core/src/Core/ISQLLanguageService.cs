/*
 * Declares the SQL text generator for a database dialect. Most members return scripts or fragments
 * as strings, built from TableAttribute, ColumnAttribute and IEntityDBInitializer metadata. It
 * covers creating and dropping schemas and tables, adding and removing columns, foreign keys, and
 * entity select, insert, update and delete statements, with optional custom columns. It also
 * covers joins, counts and presence tests for schemas, tables, columns and keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;
using DALRINOR.Entity.Storage.Core.CustomFields;
using DALRINOR.Entity.Storage.Core.DAL;

namespace DALRINOR.Entity.Storage.Core
{
    public interface ISQLLanguageService : ILanguageService
    {
        /// <summary>
        /// defaultValue is always passed, alongside an applyDefault flag that defaults to false.
        /// </summary>
        string CreateAlterTableAddColumn(TableAttribute ta, ColumnAttribute ca, string defaultValue, bool applyDefault = false);

        string CreateAlterTableRemoveColumn(TableAttribute ta, ColumnAttribute col);

        string EnsureSchemaDropped(string schemaName);
        string CreateParameterDefinition(ColumnAttribute ca, PropertyInfo pi = null);

        /// <summary>
        /// There are two ways to build alter-table text: from an initializer plus custom columns,
        /// or from a single DBContextUpdate.
        /// </summary>
        string CreateAlterTable(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols);

        string CreateAlterTable(DBContextUpdate update);
        string TableKey(TableAttribute table);
        string TableKeyMinusBrackets(TableAttribute table);
        string TableExists(TableAttribute table);
        string EnsureSchemaExists(string schemaName);

        /// <summary>
        /// baseType is the initializer of the inherited type, and inheritProperties defaults to
        /// true.
        /// </summary>
        string CreateTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, IEntityDBInitializer baseType, bool inheritProperties = true);

        string CreateJunctionTable(TableAttribute ta, List<ColumnAttribute> junctionCols, List<ColumnAttribute> keyColumns);

        /// <summary>
        /// useIdentityInsert must be given, while customColumns may be left out, in which case it
        /// is null.
        /// </summary>
        string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, IEnumerable<ICustomColumn> customColumns = null);

        string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null);

        string CreateColumnDefinition(ColumnAttribute ca, ValidationAttribute[] vals);

        string CreateOrUpdateEntity(TableAttribute tiTable, Dictionary<PropertyInfo, ColumnAttribute>  tiColumnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair, IEntityDBInitializer tiBaseInitializer);

        /// <summary>
        /// byKey defaults to false, and both customColumns and excludeAttributeTypes default to
        /// null.
        /// </summary>
        string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false, IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes=null);

        string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey, TableAttribute customColumnTable = null);

        /// <param name="columnNameToCaption">Does not always provide desired columns. For example, when passed in as an empty dictionary, all valid columns are generated; additionally, embedded multi-column foreign keys are exploded into each column.</param>
        string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer, bool byKey, Dictionary<string, string> columnNameToCaption, IEnumerable<ICustomColumn> customColumns = null, TableAttribute customTable = null, bool onlyBrowsable = false, IEnumerable<Type> excludeAttributeTypes = null);

        string JoinWithBaseType(IEntityDBInitializer entityInitializer);

        string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns=null);

        string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols=null);

        string DropTable(TableAttribute tableAttribute);
        /// <summary>
        /// Besides the create script, it returns through out parameters the matching drop script,
        /// the key name, and two texts that test whether the key is present or absent. One call
        /// therefore yields everything needed to add the constraint or remove it.
        /// </summary>
        string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn, TableAttribute referencedTable, ColumnAttribute referencedColumn, bool cascade, out string dropScript, out string keyName, out string isForeignKeyPresent, out string isForeignKeyNotPresent);
        string RetrieveForeignJunction(IEntityDBInitializer entityInitializer, JunctionTableDefinition junction);
        string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null);

        string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer);

        string Count(TableAttribute table);

        /// <summary>
        /// What is used after a statement to indicate that the statement is done.
        /// </summary>
        /// <value>The statement delimiter.</value>
        string StatementDelimiter { get; }

        /// <summary>
        /// Unlike the other members, this returns a GenericDAL bound to a connection provider. Its
        /// type must be an ILookupValue with a parameterless constructor.
        /// </summary>
        GenericDAL<T> GenericSQLDAL<T>(IDBConnectionProvider connectionProvider) where T : ILookupValue, new();

        string ForeignKeyExists(TableAttribute fromTable, TableAttribute toTable);
        /// <summary>
        /// These presence checks return SQL text rather than a bool, so they give an answer only
        /// once that text is executed.
        /// </summary>
        string ColumnExists(TableAttribute entityInitializerTable, ColumnAttribute colAttr);
        string RemoveColumn(TableAttribute ta, ColumnAttribute columnAttribute);
        string IsColumnNotPresent(TableAttribute ta, ColumnAttribute columnAttribute);
        string IsColumnPresent(TableAttribute ta, ColumnAttribute columnAttribute);
        string IsTableNotPresent(TableAttribute ta);

        string IsSchemaPresent(string schema);


        /// <summary>
        /// Takes only table and column attributes, so no constraint name is passed in.
        /// </summary>
        string DropDefaultConstraintOnColumn(TableAttribute objectTable, ColumnAttribute column);
    }
}
