using System.Runtime.InteropServices;

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// The COM face of SMO: its instance members kept for legacy COM callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B0F5C2E-3A7D-4E0B-9C55-2D7E1B8F4A61")]
    public interface ISMO
    {
        /// <summary>
        /// Members use only strings, bool and the non-generic IEnumerable, because COM cannot
        /// expose generic types. SMO implements each of them through its own static members.
        /// </summary>
        void AddUserToDatabaseRoleCOM(string server, string database, string saPassword, string username, string role);
        void BindLoginCOM(string server, string serverLogin, string saPassword, string database);
        void CreateServerLoginCOM(string server, string saPassword, string username, string password);
        bool DbUserExistsCOM(string server, string serverLogin, string saPassword, string database);
        bool DbUserHasRoleCOM(string server, string database, string saPassword, string username, string role);
        System.Collections.IEnumerable ListAvailableDatabasesForSqlServerCOM(string serverName);
        System.Collections.IEnumerable ListAvailableSqlServersCOM(bool localOnly);
        bool ServerLoginExistsCOM(string server, string saPassword, string username);
    }
}
