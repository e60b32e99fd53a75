using System;
using System.Collections.Generic;
using System.Data.Common;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core.DAL
{
	/// <summary>
	/// This is a class for doing common database functions.
	/// </summary>
	public abstract class GenericDAL<T> : DALBase, IEntityDAL<T>
	{
		#region Properties

		#endregion

		#region Methods

		public abstract void Update(T item, DbTransaction transaction = null);

	    /// <summary>
	    /// A call to Retrieve() with no arguments binds to this overload rather than the one with
	    /// an optional transaction, because C# prefers the candidate with no omitted optional
	    /// parameters.
	    /// </summary>
	    public abstract List<T> Retrieve();

		public abstract List<T> Retrieve(DbTransaction transaction = null);

	    public abstract void Delete(T item, DbTransaction transaction = null);

	    public abstract int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null);

		public abstract int Create(T item, DbTransaction transaction = null);

		protected GenericDAL(IDBConnectionProvider connectionProvider) : base(connectionProvider)
		{
		}

	    protected object ToDotNet(object value, System.Data.SqlDbType dbType, Type piPropertyType)
	    {
			return SQLConvert.ToDotNet(value, dbType, piPropertyType);
	    }

		#endregion
	}
}
