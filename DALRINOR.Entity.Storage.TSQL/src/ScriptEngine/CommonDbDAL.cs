/*
 * Groups four data-access helpers behind one object. Each property builds its helper on first
 * read, passing the connection provider held by the base class. It keeps the helper in a field, so
 * later reads return that same instance.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using Scripts = DALRINOR.Entity.Storage.TSQL.ScriptEngine;


namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    public class CommonDbDAL : DALBase, ICommonDAL
    {
        public CommonDbDAL( IDBConnectionProvider connectionProvider ) : base( connectionProvider ) { }

        private ICommonDbDAL _DbDAL;
        public ICommonDbDAL Db {
            get {
                // Null means the helper has not been built yet; nothing here sets the field back
                // to null.
                if ( _DbDAL == null )
                    this._DbDAL = new CommonDbUtilsDAL( this.ConnectionProvider );
                return this._DbDAL;
            }
        }

        private IScriptEngineDAL _ScriptEngineDAL;
        public IScriptEngineDAL ScriptEngine
        {
            get
            {
                if ( _ScriptEngineDAL == null )
                    this._ScriptEngineDAL = new ScriptEngineDAL( this.ConnectionProvider );
                return this._ScriptEngineDAL;
            }
        }

        /// <summary>
        /// This field is public, so a value stored in it from outside is returned instead of a
        /// newly built helper.
        /// </summary>
        public IDbAppVersionDAL _AppVersionDAL;
        public IDbAppVersionDAL AppVersion
        {
            get
            {
                if ( this._AppVersionDAL == null )
                    this._AppVersionDAL = new AppVersionDAL( this.ConnectionProvider );
                return this._AppVersionDAL;
            }
        }

        public IDbScriptsDAL _DbScriptsDAL;
		public IDbScriptsDAL DbScripts
		{
			get
			{
				if ( _DbScriptsDAL == null )
					this._DbScriptsDAL = new Scripts.DbScripts( this.ConnectionProvider );
				return this._DbScriptsDAL;
			}
		}
    }
}
