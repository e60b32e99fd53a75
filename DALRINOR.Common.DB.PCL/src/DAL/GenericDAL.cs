namespace DALRINOR.Common.DB.PCL.DAL
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using DALRINOR.Common.Extensions.PCL;


	/// <summary>
	/// Base class for a data access layer of entities of a specific type.
	/// </summary>
	/// <typeparam name="T">The entity type</typeparam>
	public abstract class GenericDAL<T> : DALBase, IEntityDAL<T>
	{
		/// <summary>
		/// Update the specified item in this entity set into the database.
		/// </summary>
		/// <param name="item">The item to update in the database</param>
		/// <param name="transaction">A transaction to commit the query in</param>
		public abstract void Update(T item, DbTransaction transaction = null);
		/// <summary>
		/// Isolate the business logic of the SqlDataAccessLayer from the rest of the model classes into a model agnostic class
		/// </summary>
		/// <returns>a List of type T for all matching results</returns>
		public abstract List<T> Retrieve();

		/// <summary>
		/// A call with no arguments binds to the parameterless Retrieve, because C# prefers the
		/// overload that needs no defaulted parameters. Retrieve(null) binds here.
		/// </summary>
		public abstract List<T> Retrieve(DbTransaction transaction = null);

		/// <summary>
		/// Delete the specified item from the database
		/// </summary>
		/// <param name="item">The item to delete</param>
		/// <param name="transaction">A transaction to commit the query in</param>
		public abstract void Delete(T item, DbTransaction transaction = null);
		/// <summary>
		/// Create the specified item in the database if it doesn't already exist.
		/// </summary>
		/// <param name="item">the item to create in the database</param>
		/// <param name="transaction">a db transaction to commit this in.</param>
		/// <returns>the id of the created or updated item</returns>
		/// <exception cref="InvalidOperationException">The primary key of the specified item already exists in the database.</exception>
		public abstract int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null);
		/// <summary>
		/// Create the specified item in the database if an item doesn't exists with the same keys (including primary key(s))
		/// </summary>
		/// <param name="item">the item to create in the database</param>
		/// <param name="transaction">a db transaction to commit this in.</param>
		/// <returns>the id of the created item</returns>
		/// <exception cref="InvalidOperationException">The primary key of the specified item already exists in the database.</exception>
		public abstract int Create(T item, DbTransaction transaction = null);

		/// <summary>
		/// Initializes a GenericDAL
		/// </summary>
		/// <param name="connectionProvider">db connection provider</param>
		protected GenericDAL(IDBConnectionProvider connectionProvider) : base(connectionProvider)
		{
		}

		/// <summary>
		/// This method is used internally to convert SQL data types to .Net equivalents
		/// </summary>
		/// <param name="value">the value to convert</param>
		/// <param name="dbType">data type of the value as returned from the database</param>
		/// <param name="piPropertyType">the .Net type of the property being set</param>
		/// <returns>the converted value</returns>
		protected object ToDotNet(object value, SqlDbType dbType, Type piPropertyType)
		{
			// All DALs share the single conversion in SQLConvert. For example, Int with DBNull
			// gives 0, an unparseable DateTime gives 1/1/1900, and Udt throws
			// ArgumentOutOfRangeException.
			return SQLConvert.ToDotNet(value, dbType, piPropertyType);
		}
	}
}
