// Stands in for SQL Server: its catalog. Stored procedures, schemas and named constraints are
// kept in tables of each SQLite file; the sys.* and INFORMATION_SCHEMA views are SQLite views
// computed from the file's own schema (sqlite_master and the table_info pragmas).
namespace SqlServerStandIn
{
   /// <summary>
   /// Every create and modify date in these views is one fixed value, where SQL Server records the
   /// real times. Every index is reported as nonclustered (type 2), where SQL Server makes a
   /// primary key clustered by default. A foreign key holds one column here, so
   /// constraint_column_id is always 1, where SQL Server allows several. is_computed is always 0,
   /// though SQL Server reports computed columns as 1.
   /// </summary>
   internal static class Catalog
   {
      public const string MetadataTables = @"
CREATE TABLE IF NOT EXISTS standin_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT NOT NULL, created TEXT, modified TEXT, type TEXT NOT NULL DEFAULT 'P');
CREATE TABLE IF NOT EXISTS standin_schemas (name TEXT PRIMARY KEY COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS standin_constraints (name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT NOT NULL, table_name TEXT COLLATE NOCASE,
   column_name TEXT COLLATE NOCASE, ref_table TEXT COLLATE NOCASE, ref_column TEXT COLLATE NOCASE, definition TEXT, on_delete INTEGER DEFAULT 0);
";

      // Physical names: a table in dbo is stored under its own name, one in schema S as 'S.Name'.
      public const string Views = @"
CREATE TEMP VIEW IF NOT EXISTS sys_schemas AS
   SELECT 1 AS schema_id, 'dbo' AS name, 1 AS principal_id
   UNION ALL SELECT 100 + rowid, name, 1 FROM main.standin_schemas WHERE name <> 'dbo';

CREATE TEMP VIEW IF NOT EXISTS standin_objects AS
   SELECT m.rowid AS object_id, tsql_basename(m.name) AS name, m.name AS physical,
          CASE m.type WHEN 'table' THEN 'U' ELSE 'V' END AS type,
          CASE m.type WHEN 'table' THEN 'USER_TABLE' ELSE 'VIEW' END AS type_desc,
          tsql_schemaname(m.name) AS schema_name, 0 AS parent_object_id, m.sql AS definition
     FROM main.sqlite_master m
    WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%' AND m.name NOT LIKE 'standin%'
   UNION ALL
   SELECT 1000000 + p.rowid, tsql_basename(p.name), p.name, p.type,
          CASE p.type WHEN 'P' THEN 'SQL_STORED_PROCEDURE' WHEN 'FN' THEN 'SQL_SCALAR_FUNCTION' WHEN 'IF' THEN 'SQL_INLINE_TABLE_VALUED_FUNCTION'
                      ELSE 'SQL_TABLE_VALUED_FUNCTION' END, tsql_schemaname(p.name), 0, p.definition
     FROM main.standin_procedures p
   UNION ALL
   SELECT 3000000 + t.rowid, t.name, t.name, 'U', 'USER_TABLE', 'dbo', 0, t.sql
     FROM temp.sqlite_master t WHERE t.type = 'table' AND t.name LIKE '#%'
   UNION ALL
   SELECT 2000000 + c.rowid, tsql_basename(c.name), c.name, c.type,
          CASE c.type WHEN 'F' THEN 'FOREIGN_KEY_CONSTRAINT' WHEN 'D' THEN 'DEFAULT_CONSTRAINT' WHEN 'PK' THEN 'PRIMARY_KEY_CONSTRAINT'
                      WHEN 'UQ' THEN 'UNIQUE_CONSTRAINT' ELSE 'CHECK_CONSTRAINT' END,
          tsql_schemaname(c.table_name), (SELECT t.rowid FROM main.sqlite_master t WHERE t.name = c.table_name), c.definition
     FROM main.standin_constraints c;

-- For OBJECT_ID, OBJECT_NAME and the like: column names that no query of the program uses, so that
-- an unqualified column in the function's argument still means the caller's column.
CREATE TEMP VIEW IF NOT EXISTS standin_names AS
   SELECT object_id AS standin_oid, name AS standin_name, physical AS standin_physical, type AS standin_type, definition AS standin_definition FROM standin_objects;

CREATE TEMP VIEW IF NOT EXISTS standin_colprops AS
   SELECT object_id AS standin_oid, name AS standin_name, column_id AS standin_column_id, is_nullable AS standin_is_nullable,
          is_identity AS standin_is_identity, tsql_precision(decl) AS standin_precision, tsql_scale(decl) AS standin_scale
     FROM standin_columns;

CREATE TEMP VIEW IF NOT EXISTS sys_objects AS
   SELECT o.object_id, o.name, o.type, o.type_desc, s.schema_id, o.parent_object_id, 0 AS principal_id,
          0 AS is_ms_shipped, '2000-01-01 00:00:00.000' AS create_date, '2000-01-01 00:00:00.000' AS modify_date
     FROM standin_objects o LEFT JOIN sys_schemas s ON s.name = o.schema_name;

CREATE TEMP VIEW IF NOT EXISTS sys_tables AS
   SELECT * FROM sys_objects WHERE type = 'U';

CREATE TEMP VIEW IF NOT EXISTS sys_views AS
   SELECT * FROM sys_objects WHERE type = 'V';

CREATE TEMP VIEW IF NOT EXISTS sys_procedures AS
   SELECT * FROM sys_objects WHERE type = 'P';

CREATE TEMP VIEW IF NOT EXISTS standin_columns AS
   SELECT o.object_id, o.name AS table_name, o.schema_name, o.type AS table_type, p.cid + 1 AS column_id, p.name, p.type AS decl,
          CASE WHEN p.""notnull"" OR p.pk THEN 0 ELSE 1 END AS is_nullable,
          CASE WHEN p.pk = 1 AND upper(p.type) = 'INTEGER' AND o.definition LIKE '%AUTOINCREMENT%' THEN 1 ELSE 0 END AS is_identity,
          p.dflt_value
     FROM standin_objects o JOIN pragma_table_info(o.physical) p
    WHERE o.type IN ('U', 'V');

CREATE TEMP VIEW IF NOT EXISTS sys_columns AS
   SELECT c.object_id, c.name, c.column_id, tsql_typeid(c.decl) AS system_type_id, tsql_typeid(c.decl) AS user_type_id,
          tsql_maxlength(c.decl) AS max_length, tsql_precision(c.decl) AS precision, tsql_scale(c.decl) AS scale,
          c.is_nullable, c.is_identity, 0 AS is_computed,
          COALESCE((SELECT 2000000 + d.rowid FROM main.standin_constraints d
                     WHERE d.type = 'D' AND d.table_name = (SELECT physical FROM standin_objects WHERE object_id = c.object_id)
                       AND d.column_name = c.name), 0) AS default_object_id
     FROM standin_columns c;

CREATE TEMP VIEW IF NOT EXISTS syscolumns AS
   SELECT c.object_id AS id, c.name, c.column_id AS colid, tsql_typeid(c.decl) AS xtype, tsql_typeid(c.decl) AS xusertype,
          tsql_maxlength(c.decl) AS length, tsql_precision(c.decl) AS prec, tsql_scale(c.decl) AS scale, c.is_nullable AS isnullable
     FROM standin_columns c;

CREATE TEMP VIEW IF NOT EXISTS sysobjects AS
   SELECT object_id AS id, name, type AS xtype, type, schema_id AS uid, parent_object_id AS parent_obj, create_date AS crdate
     FROM sys_objects;

CREATE TEMP VIEW IF NOT EXISTS sys_foreign_keys AS
   SELECT o.object_id, o.name, o.schema_id, o.parent_object_id, 'F' AS type, 'FOREIGN_KEY_CONSTRAINT' AS type_desc,
          (SELECT t.rowid FROM main.sqlite_master t WHERE t.name = c.ref_table) AS referenced_object_id,
          c.on_delete AS delete_referential_action, 0 AS is_disabled
     FROM main.standin_constraints c JOIN sys_objects o ON o.object_id = 2000000 + c.rowid
    WHERE c.type = 'F';

CREATE TEMP VIEW IF NOT EXISTS sys_foreign_key_columns AS
   SELECT 2000000 + c.rowid AS constraint_object_id, 1 AS constraint_column_id,
          (SELECT t.rowid FROM main.sqlite_master t WHERE t.name = c.table_name) AS parent_object_id,
          (SELECT k.column_id FROM standin_columns k WHERE k.table_name = tsql_basename(c.table_name) AND k.schema_name = tsql_schemaname(c.table_name) AND k.name = c.column_name) AS parent_column_id,
          (SELECT t.rowid FROM main.sqlite_master t WHERE t.name = c.ref_table) AS referenced_object_id,
          (SELECT k.column_id FROM standin_columns k WHERE k.table_name = tsql_basename(c.ref_table) AND k.schema_name = tsql_schemaname(c.ref_table) AND k.name = c.ref_column) AS referenced_column_id
     FROM main.standin_constraints c WHERE c.type = 'F';

CREATE TEMP VIEW IF NOT EXISTS sys_default_constraints AS
   SELECT o.object_id, o.name, o.schema_id, o.parent_object_id, 'D' AS type, 'DEFAULT_CONSTRAINT' AS type_desc,
          (SELECT k.column_id FROM standin_columns k WHERE k.table_name = tsql_basename(c.table_name) AND k.schema_name = tsql_schemaname(c.table_name) AND k.name = c.column_name) AS parent_column_id,
          c.definition
     FROM main.standin_constraints c JOIN sys_objects o ON o.object_id = 2000000 + c.rowid
    WHERE c.type = 'D';

CREATE TEMP VIEW IF NOT EXISTS sys_indexes AS
   SELECT o.object_id, i.name, i.seq + 1 AS index_id, 2 AS type, 'NONCLUSTERED' AS type_desc, i.""unique"" AS is_unique,
          CASE WHEN i.origin = 'pk' THEN 1 ELSE 0 END AS is_primary_key
     FROM standin_objects o JOIN pragma_index_list(o.physical) i WHERE o.type = 'U';

CREATE TEMP VIEW IF NOT EXISTS sysindexes AS
   SELECT object_id AS id, name, index_id AS indid FROM sys_indexes;

CREATE TEMP VIEW IF NOT EXISTS information_schema_tables AS
   SELECT tsql_db_name() AS TABLE_CATALOG, schema_name AS TABLE_SCHEMA, name AS TABLE_NAME,
          CASE type WHEN 'U' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE
     FROM standin_objects WHERE type IN ('U', 'V');

CREATE TEMP VIEW IF NOT EXISTS information_schema_views AS
   SELECT tsql_db_name() AS TABLE_CATALOG, schema_name AS TABLE_SCHEMA, name AS TABLE_NAME, definition AS VIEW_DEFINITION,
          'NONE' AS CHECK_OPTION, 'NO' AS IS_UPDATABLE
     FROM standin_objects WHERE type = 'V';

CREATE TEMP VIEW IF NOT EXISTS information_schema_columns AS
   SELECT tsql_db_name() AS TABLE_CATALOG, c.schema_name AS TABLE_SCHEMA, c.table_name AS TABLE_NAME, c.name AS COLUMN_NAME,
          c.column_id AS ORDINAL_POSITION, c.dflt_value AS COLUMN_DEFAULT, CASE c.is_nullable WHEN 1 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE,
          tsql_typename(c.decl) AS DATA_TYPE, tsql_charlength(c.decl) AS CHARACTER_MAXIMUM_LENGTH,
          CASE WHEN tsql_precision(c.decl) > 0 THEN tsql_precision(c.decl) END AS NUMERIC_PRECISION,
          CASE WHEN tsql_precision(c.decl) > 0 THEN tsql_scale(c.decl) END AS NUMERIC_SCALE
     FROM standin_columns c;

CREATE TEMP VIEW IF NOT EXISTS information_schema_routines AS
   SELECT tsql_db_name() AS ROUTINE_CATALOG, schema_name AS ROUTINE_SCHEMA, name AS ROUTINE_NAME, CASE type WHEN 'P' THEN 'PROCEDURE' ELSE 'FUNCTION' END AS ROUTINE_TYPE,
          name AS SPECIFIC_NAME, definition AS ROUTINE_DEFINITION, '2000-01-01 00:00:00.000' AS CREATED, '2000-01-01 00:00:00.000' AS LAST_ALTERED
     FROM standin_objects WHERE type IN ('P', 'FN', 'TF', 'IF');
";
   }
}
