/*
 * Builds the create script, drop script and constraint name for one foreign key from a
 * ForeignKeySource. The work is deferred until any of the three properties is first read. The
 * language service is called once, and all three values come out of that one call.
 */
using System.Data;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage.Core
{
	public class ForeignKeyInitializer
	{
		private readonly ForeignKeySource _Source;
		private readonly ISQLLanguageService _LanguageService;
		private string _ConstraintName;
		private string _ForeignKeySqlStatement;
		private bool _IsInitialized;
		private string _DropSqlScript;

		public string CreateSqlScript
		{
			get
			{
				EnsureInitialized();
				return _ForeignKeySqlStatement;
			}
		}

		public string DropSqlScript
		{
			get
			{
				EnsureInitialized();
				return _DropSqlScript;
			}
		}

		public string ConstraintName
		{
			get
			{
				EnsureInitialized();
				return _ConstraintName;
			}
		}

		/// <summary>
		/// The drop script and constraint name are only filled as out parameters of
		/// CreateForeignKeyUpdate, so every getter must pass through here first.
		/// </summary>
		private void EnsureInitialized()
		{
			if (_IsInitialized)
				return;

			Initialize();
			_IsInitialized = true;
		}

		private void Initialize()
		{
			_ForeignKeySqlStatement = CreateForeignKeyUpdate();
		}

		private string CreateForeignKeyUpdate()
		{
			var referenceColumnName = _Source.ColumnName;
			// The referencing column is always described as Int, whatever the referenced column's
			// type. The update and insert scripts that the service returns are discarded.
			var referenceColumn = new ColumnAttribute(referenceColumnName, SqlDbType.Int);

			var createForeignKey = _LanguageService.CreateForeignKey(_Source.ReferencingTable,
				referenceColumn,
				_Source.ReferencedTableTable,
				_Source.ReferencedColumn,
				true,
				out _DropSqlScript,
				out _ConstraintName,
				out var updateSql,
				out var insertSql);

			return createForeignKey;
		}

		public ForeignKeyInitializer(ForeignKeySource source, ISQLLanguageService languageService)
		{
			_Source = source;
			_LanguageService = languageService;
		}
	}
}
