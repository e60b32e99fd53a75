using System.Collections.Generic;
using System.Data;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    /// <summary>
    /// The database work of the script engine: its history table, and running scripts.
    /// </summary>
    public interface IScriptEngineDAL
    {
        void BootstrapDB(IDBConnectionProvider connectionStringProvider);
        void ExecuteScripts<T>(ScriptEngine<T> scriptEngine, IEnumerable<T> scripts) where T : Script, new();
        void EditHistoryTable(IDBConnectionProvider connectionProvider);
        DataTable GetHistoryTable(IDBConnectionProvider connectionStringProvider);
    }
}
