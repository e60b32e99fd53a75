namespace DALRINOR.Common.DB.PCL
{
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using DALRINOR.Common.DB.PCL.Beta;
	using DALRINOR.Common.DB.PCL.CustomFields;

	using System;


	/// <summary>
	/// An interface for queryable and peristable data sets.
	/// </summary>
	public interface IDBSet : IDAL
	{
		/// <summary>
		/// Instantiates a list of objects for this entity set from the specified data set.
		/// </summary>
		/// <param name="dataSet">The data set to get the objects from.</param>
		/// <returns>An instantiated list of objects for this entity set.</returns>
		IEnumerable<object> FromDataSet(DataSet dataSet);

		/// <summary>
		/// Build the select query into the DataSetQueryBuilder to support DataSet retrieval
		/// </summary>
		/// <param name="dsqb">the dataset query builder to build the query into</param>
		/// <param name="parentBuilder">the query builder for the parent (relatable) entity</param>
		/// <param name="foreign">the relationship resolever to the parent (relatable) entity</param>
		void BuildDataSetQuery(DataSetQueryBuilder dsqb, QueryBuilder parentBuilder, IRelationshipResolver foreign);

		/// <summary>
		/// Builds a dataset for this DBSet
		/// </summary>
		/// <param name="id">the main entity ID to build the model for</param>
		DataSet AsDataSet(int id);

		/// <summary>
		/// Add a builder to the front of the builder chain; evaluated before any builders already added to this entity set.
		/// </summary>
		/// <param name="crudMechanic">the crud mechanic to add</param>
		void AddBuilder(CrudMechanic crudMechanic);

		/// <summary>
		/// Gets the CrudBuilders that are in use for this entity dbSet
		/// </summary>
		IEnumerable<CrudMechanic> CrudBuilders { get; }


		/// <summary>
		/// Gets the DBSet associated with the property.
		/// </summary>
		/// <param name="associationProperty">The association property.</param>
		/// <returns>The DBSet for associated entity.</returns>
		IDBSet GetAssociatedDBSet(PropertyInfo associationProperty);

		/// <summary>
		/// Gets the current select for this entity set.
		/// </summary>
		string SelectString { get; }

		/// <summary>
		/// Gets the select for any associations where the association types are fully instantiated - for Views to minimize roundtrips
		/// </summary>
		/// <param name="attributeTypeExclusions">the attribute types to exclude</param>
		/// <returns>the select string</returns>
		string SelectStringMinusExcludes(IEnumerable<Type> attributeTypeExclusions);

		/// <summary>
		/// Gets the entity initializer for this dbset
		/// </summary>
		IEntityDBInitializer EntityInitializer { get; }

		/// <summary>
		/// Gets and sets the DBContext
		/// </summary>
		IStorageContext DBContext { get; set; }

		/// <summary>
		/// Create the_Adapter_ entity in this entity set in the database.
		/// </summary>
		/// <param name="item">The entity to create in the database</param>
		/// <returns>the created entry's primary key (id)</returns>
		/// <remarks>
		/// The key can <i>not</i> be set to a value that already exists in the database of the primary key for this
		/// object.
		/// </remarks>
		/// <exception cref="InvalidOperationException">The primary key of the specified item already exists in the database.</exception>
		int Create(object item);

		/// <summary>
		/// Create the_Adapter_ entity in this entity set in the database.
		/// <para><b>Warning: </b> 
		/// this method <b>sets the primary key</b> for this item - use with caution!
		/// </para>
		/// </summary>
		/// <param name="item">The entity to create in the database</param>
		/// <param name="useIdentityInsert">Whether to use identity insert (if an identity primary key is used).</param>
		/// <param name="transaction">db transaction to commit to, NULL if one isn't needed</param>
		/// <returns>the ID of the created item</returns>
		/// <remarks>
		/// The key can <i>not</i> be set to a value that already exists in the database of the primary key for this
		/// object.
		/// </remarks>
		/// <exception cref="InvalidOperationException">The primary key of the specified item already exists in the database.</exception>
		int Create(object item, bool useIdentityInsert, DbTransaction transaction = null);

		/// <summary>
		/// Create the_Adapter_ entity in this entity set in the database.
		/// </summary>
		/// <param name="item">The entity to create in the database</param>
		/// <param name="transaction">db transaction to commit to, NULL if one isn't needed</param>
		/// <returns>the created entry's primary key (id)</returns>
		/// <remarks>
		/// The key can <i>not</i> be set to a value that already exists in the database of the primary key for this
		/// object.
		/// </remarks>
		/// <exception cref="InvalidOperationException">The primary key of the specified item already exists in the database.</exception>
		int Create(object item, DbTransaction transaction = null);

		/// <summary>
		/// Create the the item if it doesn't exist in the database; update it if it does
		/// </summary>
		/// <param name="item">the item to create (if its primary key doesn't exist in the database)</param>
		/// <param name="wasCreated">out value to store if the item actually created</param>
		/// <returns>the id of the created or update item</returns>
		int CreateOrUpdate(object item, out bool wasCreated);

		/// <summary>
		/// Delete the item from this entity set in the database.
		/// </summary>
		/// <param name="item">The item to delete.</param>
		void Delete(object item);

		/// <summary>
		/// Returns all items in this entity set from the database.
		/// </summary>
		/// <returns>An IEnumerable&lt;object&gt; of all the items in this entitiy set</returns>
		IEnumerable<object> Retrieve();

		/// <summary>
		/// Retrieves the item from this entity set from the database whose primary key matches the specified key.
		/// </summary>
		/// <param name="id">The entity's primary key.</param>
		/// <returns>The entity with the matching primary key .</returns>
		object Retrieve(int id);

		/// <summary>
		/// Update the specified item in this entity set into the database.
		/// </summary>
		/// <param name="item">The item to update in the database.</param>
		void Update(object item);

		/// <summary>
		/// Update the item in this entity set into the database; commits into the specified transaction (if any)
		/// </summary>
		/// <param name="item">The item ot update to the database.</param>
		/// <param name="transaction">the transaction to commit this into; pass null if there isn't one</param>
		void Update(object item, DbTransaction transaction);

		/// <summary>
		/// Gets the custom field helper
		/// </summary>
		ICustomFieldHelper CustomFieldHelper { get; }

		/// <summary>
		/// This will return a Dictionary of the entity initializers that this dbset depends on as well as the 
		/// relationship type that links them to this.
		/// </summary>
		/// <param name="relationships">a list of relationships this entity has with other entities</param>
		/// <returns>Dictionary of EntityInitializers of dependent tables with relationship types</returns>
		Dictionary<IEntityDBInitializer, IDBSet> BuildDependentEntityInitializerList(out List<IRelationshipResolver> relationships);

		/// <summary>
		/// Gets an entity from the primary database via item_Fixup and resets the state to the item to the state it
		/// was in before the transform changed it.
		/// </summary>
		/// <param name="item">The item to revert</param>
		void Revert(object item);

		/// <summary>
		/// Returns a count of items in this entity set from the database.
		/// </summary>
		/// <returns>Integer of all the items in this entity set</returns>
		int Count();

		/// <summary>
		/// Return the number of items matching the certain criteria
		/// </summary>
		/// <param name="where">the criteria</param>
		/// <example>
		/// CountWhere(My_TableDBSet, "FirstName = 'John'")
		/// </example>
		/// <code>
		/// var tableEntity = CountWhere(My_TableDBSet)
		/// </code>
		int CountWhere(string where);

		/// <summary>
		/// Return tableEntity(s) matching the certain criteria
		/// </summary>
		/// <param name="whereExpression">the criteria</param>
		/// <param name="whereArgs">the arguments for the python expression</param>
		/// <param name="transaction">a possible transaction to retrieve this in - null if nothing</param>
		/// <example>
		/// return Retrieve(My_TableDBSet, "FirstName = 'John'")
		/// </example>
		List<object> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null);

		/// <summary>
		/// Gets and returns the default value for this dbenity set
		/// </summary>
		/// <returns>a default value</returns>
		object Default();

		/// <summary>
		/// Returns the number of tableEntity(s) matching the lambda expression specified
		/// </summary>
		/// <typeparam name="T">the EntityType of the EntityDbSet</typeparam>
		/// <param name="selector">the lambda expression to match</param>
		/// <param name="transaction">the (optional) transaction to retrieve tick in</param>
		int Count<T>(Expression<Func<T, bool>> selector, DbTransaction transaction = null);

		///<summary>
		/// Returns the number of tableEntity(s) matching the lambda expression specified
		/// </summary>
		/// <typeparam name="T">the EntityType of the EntityDbSet</typeparam>
		/// <param name="selector">the lambda expression to match</param>
		/// <param name="transaction">the (optional) transaction to retrieve tick in</param>
		IEnumerable<T> Where<T>(Expression<Func<T, bool>> selector, DbTransaction transaction = null);

		/// <summary>
		/// Gets and sets a flag indicating whether to use any already-available cache.
		/// </summary>
		bool UseCachedValues { get; set; }

		/// <summary>
		/// Gets a Cache that office a built-in cache at the DBSet level
		/// </summary>
		IDBSetCache Cache { get; }
	}
}
