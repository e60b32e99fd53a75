/*
 * Builds T-SQL command text for inserts, upserts, deletes, table creation, selects and updates
 * against a table described by a TableAttribute and a map from properties to ColumnAttribute. Each
 * method walks the column map and joins column names and @-prefixed parameter placeholders. It
 * trims the trailing ", " and wraps the result around the schema-qualified table name, using "dbo"
 * when Schema is null. Values are never inlined, so callers must bind one parameter per column
 * Name. The key pair names the primary key column, and an IdentityAttribute on its property
 * decides how the key is generated or returned.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage.TSQL
{
    public static class TsqlScriptDefinitionsOriginal
    {
        const string DBO = "dbo";

        public static string BuildCreate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                         KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, bool keyIsIdentity)
        {
            // Column names and placeholders are appended in the same dictionary enumeration, so
            // their positions always line up in the INSERT.
            string cols = "";
            string vals = "";

            foreach (var columnAttribute in columnAttributes)
            {
                // An identity key is left out so the database generates it. The match is by
                // property name, not column name.
                if (keyIsIdentity && columnAttribute.Key.Name == keyPair.Key.Name) continue;

                var propertyInfo = columnAttribute.Key;
                var attr = columnAttribute.Value;
                cols += "[" + attr.Name + "], ";
                vals += "@" + attr.Name + ", ";
            }

            // Trim strips commas and spaces from both ends, so "@A, @B, " becomes "@A, @B". An
            // empty map leaves both empty, giving "() VALUES()".
            vals = vals.Trim(new char[] { ',', ' ' });
            cols = cols.Trim(new char[] { ',', ' ' });

            var result = "INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + cols + ") VALUES(" + vals + "); " + Environment.NewLine;

            // Attributes inherited from base members count too. A key with no IdentityAttribute is
            // treated as identity, while IsIdentity false makes the batch return '-1' as the key.
            var it = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);
            if (it.Any())
            {
                if (it.First().IsIdentity)
                {
                    result += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";
                }
                else
                {
                    result += "SELECT '-1' AS [" + keyPair.Value.Name + "];";
                }
            }
            else
            {
                result += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";
            }
            return result;
        }

        public static string BuildCreateOrUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                                 KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, bool keyIsIdentity)
        {
            string cols = "";
            string vals = "";
            string updatecols = "";

            foreach (var columnAttribute in columnAttributes)
            {
                if (keyIsIdentity && columnAttribute.Key.Name == keyPair.Key.Name) continue;

                var propertyInfo = columnAttribute.Key;
                var attr = columnAttribute.Value;
                // Only columns flagged Update go into the SET list, but every column that is not
                // skipped goes into the INSERT branch.
                if (attr.Update)
                {
                    updatecols += "[" + attr.Name + "]=@" + attr.Name + ", ";
                }
                cols += attr.Name + ", ";
                vals += "@" + attr.Name + ", ";
            }

            updatecols = updatecols.Trim(new char[] { ',', ' ' });
            vals = vals.Trim(new char[] { ',', ' ' });
            cols = cols.Trim(new char[] { ',', ' ' });

            // The batch looks for a row matching @key. If one exists, it updates that row and
            // returns the key with Created 0. Otherwise it inserts and returns SCOPE_IDENTITY()
            // with Created 1. The key parameter must therefore be bound even when an identity key
            // is left out of the insert columns.
            var result = @"
            IF EXISTS (SELECT * FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] WHERE [" + keyPair.Value.Name + "]=@"+keyPair.Value.Name+@")
               BEGIN
                  UPDATE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] SET " + updatecols + " WHERE [" + keyPair.Value.Name + "]=@"+ keyPair.Value.Name + @"
                  SELECT (SELECT [" + keyPair.Value.Name + "] FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + @") 
                             AS [" + keyPair.Value.Name + @"], CAST(0 AS BIT) AS [Created];
               END
            ELSE
               BEGIN
                  INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + cols + ") VALUES(" + vals + @"); 
                  SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + @"], CAST(1 AS BIT) AS [Created];
               END";

            return result;
        }

        public static string BuildDelete(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                        KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {

            // Only the key parameter is needed, and columnAttributes is not read.
            var result = @"DELETE FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name;
            return result;
        }

        public static string BuildInitializeTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                                  KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, bool inheritProperties = true)
        {
            string columns = "";
            foreach (var columnAttribute in columnAttributes)
            {
                // The key is skipped unconditionally here because it is emitted separately as the
                // first column definition.
                if (columnAttribute.Key.Name == keyPair.Key.Name) continue;

                var propertyInfo = columnAttribute.Key;
                var attr = columnAttribute.Value;
                columns += TsqlLanguageService.Current.CreateColumnDefinition(attr, propertyInfo) + ", " + Environment.NewLine;
            }

            var it = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);
            string idCol = "";
            // The key becomes IDENTITY(1,1) NOT NULL when inheritProperties is true and the key
            // has no IdentityAttribute or has one with IsIdentity set. Its SQL type is the
            // lowercased ToString of the column Type, so a value printing "Int" gives [int].
            // Otherwise the language service defines it like any other column.
            if ((!it.Any() || it.First().IsIdentity) && inheritProperties)
            {
                idCol = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] IDENTITY(1,1) NOT NULL";
            }
            else
            {
                idCol = TsqlLanguageService.Current.CreateColumnDefinition(keyPair.Value, keyPair.Key);
            }

            // Each column definition ends with ", " and a newline, so the last one runs straight
            // into the constraint, which is named pk_schema_table_key.
            string result = "CREATE TABLE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"] (
             " + idCol + ", \r\n             " + columns + @"
                   CONSTRAINT [pk_" + (ta.Schema ?? DBO) + "_" + ta.Name + "_" + keyPair.Value.Name + @"] PRIMARY KEY CLUSTERED ([" + keyPair.Value.Name + @"] ASC)
                   WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));";

            return result;
        }

        public static string BuildRetrive(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (var columnAttribute in columnAttributes)
            {
                var propertyInfo = columnAttribute.Key;
                var attr = columnAttribute.Value;
                cols += attr.Name + ", ";
            }

            cols = cols.Trim(new char[] { ',', ' ' });

            // There is no WHERE clause, so the query reads every row and includes the key column.
            var result = "SELECT " + cols + " FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";
            return result;
        }

        public static string BuildUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (var columnAttribute in columnAttributes)
            {
                // The key never appears in SET because it is used in the WHERE clause. If no
                // column has Update set, SET is left empty.
                if (columnAttribute.Key.Name == keyPair.Key.Name) continue;
                var propertyInfo = columnAttribute.Key;
                var attr = columnAttribute.Value;
                if (attr.Update)
                {
                    cols += "[" + attr.Name + "]=@" + attr.Name + ", ";
                }
            }

            cols = cols.Trim(new char[] { ',', ' ' });

            var result = "UPDATE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] SET " + cols + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
            return result;
        }
    }
}
