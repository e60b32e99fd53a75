/*
 * Produces the SQL for one foreign key described by a ForeignKeySource, using the supplied
 * language service. The script is generated on the first read of CreateSqlScript, DropSqlScript or
 * ConstraintName and reused after that. A single CreateForeignKey call fills all three values at
 * once.
 */
using System.Data;

namespace DALRINOR.Common.DB.PCL
{
    public class ForeignKeyInitializer
    {
        private readonly ForeignKeySource _Source;
        private readonly ISQLLanguageService _LanguageService;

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
        /// Every public getter goes through here, so DropSqlScript and ConstraintName are filled
        /// even when read before CreateSqlScript.
        /// </summary>
        private void EnsureInitialized()
        {
            if (!_IsInitialized)
            {
                Initialize();
                _IsInitialized = true;
            }
        }

        private void Initialize()
        {
            _ForeignKeySqlStatement = CreateForeignKeyUpdate();
        }

        private string _ConstraintName;
        private string _ForeignKeySqlStatement;
        private bool _IsInitialized = false;
        private string _DropSqlScript;

        /// <summary>
        /// The referencing column is described as an int column named after the source. The
        /// language service returns the alter script and hands back the drop script and constraint
        /// name through out parameters, which are stored here; the check script and temp table
        /// outputs are not kept.
        /// </summary>
        private string CreateForeignKeyUpdate()
        {
            string s = _Source.ColumnName;
            ColumnAttribute rCol = new ColumnAttribute(s, SqlDbType.Int);
            var alterScript = _LanguageService.CreateForeignKey(_Source.ReferencingTable, rCol, _Source.ReferencedTableTable,
                                              _Source.ReferencedColumn, true, out var dropScript, out var constr,
                                              out var checkScript, out var tempTable);
            _DropSqlScript = dropScript;
            _ConstraintName = constr;
            return alterScript;
        }

        public ForeignKeyInitializer(ForeignKeySource source, ISQLLanguageService languageService)
        {
            _Source = source;
            _LanguageService = languageService;
        }
    }

    /// <summary>
    /// Immutable description of a foreign key: the table and column that hold the key, and the
    /// table and column it points at.
    /// </summary>
    public class ForeignKeySource
    {
        public TableAttribute ReferencingTable { get; }
        public string ColumnName { get; }
        public TableAttribute ReferencedTableTable { get; }
        public ColumnAttribute ReferencedColumn { get; }

        public ForeignKeySource (TableAttribute referencingTable, string colName, TableAttribute referencedTable, ColumnAttribute referencedColumn)
        {
            ReferencingTable = referencingTable;
            ColumnName = colName;
            ReferencedTableTable = referencedTable;
            ReferencedColumn = referencedColumn;
        }
    }
}
