/*
 * Holds the T-SQL text used by the script engine and by the import. There are scripts that create
 * the history table and its CRU procedure, a template that calls the procedure, and a script that
 * empties a table. The history and procedure scripts build their SQL from
 * ScriptEngine_HistoryTableName, and the call template uses ScriptEngine_CRUProcName.
 */
namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    using DALRINOR.Common.DB.PCL;
    using static DALRINOR.Common.DB.PCL.DALUtils;


    public class DbScripts : DALBase, IDbScriptsDAL
    {

        #region constructor 
        public DbScripts(IDBConnectionProvider connectionProvider)
            : base(connectionProvider) { }
        #endregion

        #region ScriptEngine stuff
        public static string ScriptEngine_HistoryTableName => "[dbo].[ScriptEngineHistory]";
        /// <summary>
        /// The GO lines are client batch separators, not T-SQL, so this text must be split into
        /// batches before it runs.
        /// </summary>
        public static string ScriptEngine_HistoryTableSQL => $@"CREATE TABLE [dbo].[ScriptEngineHistory](
	[Path] [varchar](512) NOT NULL,
	[Version] [varchar](30) NOT NULL,
	[Executed] [datetime] NOT NULL
 CONSTRAINT [PK_ScriptEngineHistory] PRIMARY KEY CLUSTERED ([Path] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_ScriptEngineHistory] ON [dbo].[ScriptEngineHistory] ([Version] ASC)
GO

ALTER TABLE [dbo].[ScriptEngineHistory] ADD  CONSTRAINT [DF_ScriptEngineHistory_Executed]  DEFAULT (getdate()) FOR [Executed]
GO";

        

        public static string ScriptEngine_CRUProcName => $@"[dbo].[ScriptEngineCRU]";
        /// <summary>
        /// With both parameters null, the procedure returns every row. With only a path, it returns
        /// that path's row. With both, it updates the row's version and execution time, or inserts
        /// a new row whose Executed value comes from the column default.
        /// </summary>
        public static string ScriptEngine_CRUProcSQL => $@"CREATE PROCEDURE [dbo].[ScriptEngineCRU]
	@path [varchar](512) = NULL, 
	@version [varchar](30) = NULL
AS 
BEGIN 
	SET NOCOUNT ON; 
 
	-- if all parameters are null, select the entire table
	--
	-- if @version or @scriptContent is null, we're doing a READ
	-- else : 
	--    if row already exists, UPDATE
	--    else : INSERT
 
	IF (@path IS NULL AND @version IS NULL ) BEGIN
		SELECT * FROM {ScriptEngine_HistoryTableName}
	
	END ELSE BEGIN
	
		IF (@version is null) BEGIN
			-- read/select
			SELECT * FROM {ScriptEngine_HistoryTableName} WHERE [Path] = @path 
		
		END ELSE BEGIN 
			IF EXISTS(SELECT * FROM {ScriptEngine_HistoryTableName} WHERE [Path] = @path) BEGIN
				-- update
				UPDATE {ScriptEngine_HistoryTableName}
					SET [Version] = @version,
						[Executed]=getdate()
					WHERE [Path] = @path
				
			END ELSE BEGIN
				-- insert
				INSERT INTO {ScriptEngine_HistoryTableName} ([Path], [Version])
					VALUES (@path, @version)
				
			END
		END
	END

END";


        /// <summary>
        /// The doubled braces survive interpolation as {0} and {1}, which string.Format later fills
        /// with the path and version inside quoted literals.
        /// </summary>
        public static string ScriptEngine_CRUExec => $@"DECLARE @SQL NVARCHAR(MAX)
DECLARE @PARAMS NVARCHAR(MAX) 

SET @SQL = N'exec {ScriptEngine_CRUProcName} @path, @version'
SET @PARAMS = N'@path VARCHAR(512), @version VARCHAR(30)'

EXEC sp_executesql @SQL, @PARAMS, @path='{{0}}', @version='{{1}}'";
        #endregion


        /// <summary>
        /// {0} is filled with an already quoted table name. The script uses DELETE when foreign
        /// keys involve the table, because TRUNCATE is refused for a table referenced by a foreign
        /// key.
        /// </summary>
        public static string UtilEmptyTableSQL => @"DECLARE @tableName NVARCHAR(MAX)
                     SET @tableName = '{0}'
                     DECLARE @ID INT 
                     SET @ID = OBJECT_ID(@tableName) 

                     IF EXISTS(SELECT * FROM sys.foreign_key_columns as fkc WHERE fkc.[parent_object_id] = @ID OR fkc.[referenced_object_id] = @ID) BEGIN 
                        SET @tableName = 'DELETE FROM ' + @tableName
                     END ELSE BEGIN 
                        SET @tableName = 'TRUNCATE TABLE ' + @tableName
                     END

                     EXEC sp_executesql @tableName";

        /// <summary>
        /// Gives interface callers the same static script text.
        /// </summary>
        string IDbScriptsDAL.UtilEmptyTableSQL => UtilEmptyTableSQL;
    }
}
