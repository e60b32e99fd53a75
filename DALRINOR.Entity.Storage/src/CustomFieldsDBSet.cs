/*
 * Caches one database set per entity initializer for a table's user-defined custom columns and
 * builds the SQL and lookup data those columns need. GetCustomFieldsDBSet reuses the cached set
 * unless the connection string has changed. Initialize reads the table's active custom columns and
 * builds a lookup for each foreign-entity column. It then stores the column list and has
 * BuildQueries ask the language service for the SQL text. The CustomColumns and CustomLookupFields
 * getters start that initialization on first use. ToEntity and Default build table instances that
 * share the column list, the lookup map and the connection provider.
 */
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;

namespace DALRINOR.Entity.Storage
{
	public class CustomFieldsDBSet : DBSetInternal<CustomFieldTableInstance>, ICustomFieldsDBSet
	{
		/// <summary>
		/// Custom Field tables are each their own bag of sundries, meaning that they likely share a connection to the database
		/// with an immediately related database context. So their own DBSets for CustomFields must reference the same connection
		/// and work with the same full target entities.
		/// </summary>
		public static CustomFieldsDBSet GetCustomFieldsDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageProvider, IEntityDBInitializer entityInitializer)
		{
			// The cache key is the initializer object itself: the same initializer with the same
			// connection string returns the existing set.
			if (!_CustomDBSets.TryGetValue(entityInitializer, out CustomFieldsDBSet cfdbs))
			{
				cfdbs = new CustomFieldsDBSet(connectionProvider, languageProvider, entityInitializer);
				_CustomDBSets.Add(entityInitializer, cfdbs);
			}
			else
			{
				// A changed connection string replaces the cached entry, so the new set and its
				// lookup sets use the new connection; callers already holding the old instance
				// keep it.
				if (cfdbs.ConnectionProvider.ADONETConnectionString != connectionProvider.ADONETConnectionString)
				{
					_CustomDBSets.Remove(entityInitializer);
					cfdbs = new CustomFieldsDBSet(connectionProvider, languageProvider, entityInitializer);
					_CustomDBSets.Add(entityInitializer, cfdbs);
				}
			}

			return cfdbs;
		}

		/// <summary>
		/// The cache is shared by all callers; an entry is removed only to be replaced by a new
		/// one.
		/// </summary>
		private static readonly Dictionary<IEntityDBInitializer, CustomFieldsDBSet> _CustomDBSets = new Dictionary<IEntityDBInitializer, CustomFieldsDBSet>();

		private ISQLLanguageService _LanguageService;
		/// <summary>
		/// Rebuilt on every initialization and handed to each table instance and retrieve conductor
		/// created here.
		/// </summary>
		private readonly Dictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs> _CustomLookupFields = new Dictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs>();
		/// <summary>
		/// Set only for the duration of ReInitialize(DbTransaction), so the column query in
		/// Initialize runs inside that transaction.
		/// </summary>
		private DbTransaction _CurrentTransaction = null;

		internal CustomFieldForeignEntityEditEventArgs LoadCustomFieldLookupEditEventArgs(ICustomColumn custCol)
		{
			// Throws for any column that was not registered as a foreign-entity column on the last
			// initialization.
			if (!_CustomLookupFields.TryGetValue(custCol, out CustomFieldForeignEntityEditEventArgs forEntityArgs))
			{
				throw new Exception("Invalid CustomColumn. Lookup data not found.");
			}

			return forEntityArgs;
		}

		internal CustomFieldForeignEntityEditEventArgs TryLoadCustomFieldLookupEditEventArgs(ICustomColumn custCol)
		{
			// Returns null instead of throwing when the column has no lookup entry.
			_CustomLookupFields.TryGetValue(custCol, out CustomFieldForeignEntityEditEventArgs forEntityArgs);
			return forEntityArgs;
		}

		/// <summary>
		/// When true, Initialize returns the current queries without reading columns, so
		/// CustomColumns stays null unless it is supplied through ReInitialize(IEnumerable).
		/// </summary>
		public bool DisableInitialize { get; set; } = false;

		public override CustomFieldTableInstance ToEntity(DataRow dr, bool enforceColumnPropertyPresence = true)
		{
			// Reading CustomColumns here may trigger a database initialization first.
			CustomFieldTableInstance entity = new CustomFieldTableInstance(CustomColumns, _CustomLookupFields, ConnectionProvider);
			return RetrieveConductor.ToEntity(dr, enforceColumnPropertyPresence, entity);
		}

		private CustomFieldsDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEntityDBInitializer entityInitializer)
			:base(connectionProvider, languageService, entityInitializer)
		{
			_LanguageService = languageService;
		}

		/// <summary>
		/// For use in ModelCreation. Must be called before any other CustomFieldDBSet calls are made.
		/// </summary>
		public void ReInitialize(IEnumerable<ICustomColumn> customColumns)
		{
			_CustomLookupFields.Clear();
			// Elements are cast to CustomColumn, so any other ICustomColumn throws
			// InvalidCastException; a foreign-entity column whose imitation type is not
			// LookupValue throws NotSupportedException after the clear.
			foreach (CustomColumn col in customColumns.Where(col => col.CustomType.IsForeignEntity))
			{
				if (col.CustomType.ImitationType == typeof(LookupValue))
				{
					EntityMirrorLookup<CustomLookupValue> mirrorLookup = GetEntityMirrorLookup(col, out IDBSet cldbs);								
					_CustomLookupFields.Add(col, new CustomFieldForeignEntityEditEventArgs(mirrorLookup, col.DisplayName, cldbs));
				}
				else
				{
					throw new NotSupportedException();
				}			
			}

			// The columns must be set before BuildQueries; otherwise BuildQueries would read
			// CustomColumns while it is null, and its getter would start a database
			// initialization.
			CustomColumns = customColumns.ToList();

			BuildQueries();
		}

		public void ReInitialize(DbTransaction transaction = null)
		{
			_CurrentTransaction = transaction;

			Initialize();

			_CurrentTransaction = null;
		}

		private IEnumerable<ICustomColumn> _CustomColumns;
		public IEnumerable<ICustomColumn> CustomColumns
		{
			get
			{
				// The column list is loaded lazily: the first read with nothing set runs
				// Initialize outside any transaction.
				if (_CustomColumns == null)
					ReInitialize((DbTransaction)null);

				return _CustomColumns;
			}
			set
			{
				_CustomColumns = value;
			}
		}

		public IReadOnlyDictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs> CustomLookupFields
		{
			get
			{
				// The check uses the column list rather than the map, because an empty lookup map
				// is a valid result; the returned read-only wrapper reflects later rebuilds of the
				// same dictionary.
				if (_CustomColumns == null)
					ReInitialize((DbTransaction)null);

				return new ReadOnlyDictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs>(_CustomLookupFields);
			}
		}

		public IDBSetInternal HostDBSet { get; set; }

		/// <summary>
		/// The Initialize method gathers the custom fields stored in the database and performs some 
		/// pre-calcaulations that are used during serialization, so that reflection is not used.
		/// It also creates the select query for querying the table.
		/// </summary>		
		protected override QueryBag Initialize()
		{
			if(DisableInitialize)
			{
				return _Queries;
			}

			var ta = EntityInitializer.Table;

			// Only active columns whose table name and schema both match this initializer's table
			// are selected.
			var customFields = EntityStorageManager.CustomFieldDBContext.CustomColumns.Where(cc => cc.Table == ta.Name && cc.Schema == ta.Schema && cc.IsActive, _CurrentTransaction);			

			_CustomLookupFields.Clear();

			foreach (CustomColumn col in customFields.Where(col => col.CustomType.IsForeignEntity))
			{
				if (col.CustomType.ImitationType == typeof(LookupValue))
				{
					EntityMirrorLookup<CustomLookupValue> mirrorLookup = GetEntityMirrorLookup(col, out IDBSet cldbs);
					_CustomLookupFields.Add(col, new CustomFieldForeignEntityEditEventArgs(mirrorLookup, col.DisplayName, cldbs));
				}
				else
				{
					throw new NotSupportedException();
				}
			}			

			// Stores a list snapshot of the query result, which later reads of CustomColumns
			// return.
			CustomColumns = customFields.ToList();

			return BuildQueries();
		}

		/// <summary>
		/// Builds each statement from the initializer and the current columns: CreateEntity is
		/// called with false for create and with true for createDBVal and createDBRef, and adhoc
		/// stays empty.
		/// </summary>
		private QueryBag BuildQueries()
    	{
			string create;
			string adhoc = "";
			string retrieve;
			string update;
			string delete;
			string retrieveByID;
			string createDBVal;
			string createDBRef;

			create = _LanguageService.CreateEntity(EntityInitializer, false, CustomColumns);
			retrieve = _LanguageService.RetrieveEntities(EntityInitializer, false, CustomColumns);
			update = _LanguageService.UpdateEntity(EntityInitializer, CustomColumns);
			delete = _LanguageService.DeleteEntity(EntityInitializer, CustomColumns);
			retrieveByID = _LanguageService.RetrieveByID(EntityInitializer, CustomColumns);
			createDBVal = _LanguageService.CreateEntity(EntityInitializer, true, CustomColumns);
			createDBRef = _LanguageService.CreateEntity(EntityInitializer, true, CustomColumns);

			// The conductor properties below read _Queries each time they are accessed, so they
			// see this new bag.
			_Queries = new QueryBag(create, adhoc, retrieve, update, delete, retrieveByID, createDBVal, createDBRef);

			return _Queries;
		}
		
		/// <summary>
		/// Expression-bodied, so every access constructs a new conductor.
		/// </summary>
		protected override DBSetCreate<CustomFieldTableInstance> CreateConductor => new CustomFieldCreate(_Queries, this, ConnectionProvider, _LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

		protected override DBSetUpdate<CustomFieldTableInstance> UpdateConductor => new CustomFieldUpdate(_Queries, this, ConnectionProvider, _LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

		/// <summary>
		/// HostDBSet is passed as-is and stays null unless a caller sets it.
		/// </summary>
		protected override DBSetRetrieve<CustomFieldTableInstance> RetrieveConductor => new CustomFieldRetrieve(HostDBSet, ConnectionProvider, this, CustomColumns, _CustomLookupFields, _Queries, _LanguageService,CrudBuilders, EntityInitializer, CustomFields, DBContext);
		
		/// <summary>
		/// Retrieves a complete new instance of a CustomFieldsTableInstance where all the internal custom lookup data, all custom columns, and all custom data is initialized.
		/// </summary>
		public CustomFieldTableInstance Default()
		{
			EnsureInitialized();

			CustomFieldTableInstance cfti = new CustomFieldTableInstance(CustomColumns, _CustomLookupFields, ConnectionProvider) { ID = -1, CustomColumns = CustomColumns, CustomDBSet = this };
			// Select is deferred, so CustomFields re-reads DataPairs each time it is enumerated.
			cfti.CustomFields = cfti.DataPairs.Select(de => de.Data);

			return cfti;
		}

		/// <summary>
		/// An immutable pairing of a custom column definition with its value holder.
		/// </summary>
		internal class DefDataPair
		{
			public DefDataPair(ICustomColumn def, PropertyInstanceBase data)
			{
				Definition = def;
				Data = data;
			}

			public ICustomColumn Definition { get; }

			public PropertyInstanceBase Data { get; }
		}		
		
		/// <summary>
		/// Defines the lookup values for the referenced custom lookup field
		/// </summary>
		public IEntityDBInitializer LookupInitializer(ICustomColumn lookupColumn)
		{
			// Uses the same GetOrCreate arguments as GetEntityMirrorLookup, so the initializer is
			// resolved the same way as for the lookup's own set.
			TableAttribute ta = lookupColumn.LookupTable;
			EntityDBInitializer edi = EntityDBInitializer.GetOrCreate(typeof(CustomLookupValue), _LanguageService, null, ta);
			return edi;
		}

		/// <summary>
		/// Creates the lookup of selectable values for a custom lookup field, backed by its own DBSet.
		/// </summary>
		private EntityMirrorLookup<CustomLookupValue> GetEntityMirrorLookup(CustomColumn pairDefinition, out IDBSet dbSet)
		{
			TableAttribute ta = pairDefinition.LookupTable;
			EntityDBInitializer edi = EntityDBInitializer.GetOrCreate(typeof(CustomLookupValue), _LanguageService, null, ta);
			// Each call creates a separate lookup set that shares this set's connection provider.
			DBSet<CustomLookupValue> lookupDBSet = new DBSet<CustomLookupValue>(ConnectionProvider, _LanguageService, edi);
			dbSet = lookupDBSet;

			EntityMirrorLookup<CustomLookupValue> lookup = new EntityMirrorLookup<CustomLookupValue>(lookupDBSet);
			lookup.LookupName = pairDefinition.DisplayName;

			// Values present now are linked back to this lookup at once, and the Refreshed handler
			// repeats this so that values present after each refresh also point back to it.
			foreach (CustomLookupValue value in lookup)
			{
				value.SetValues(lookup);
			}

			lookup.Refreshed += (sender, args) =>
			{
				foreach (CustomLookupValue value in lookup)
				{
					value.SetValues(lookup);
				}
			};

			return lookup;
		}
		
		public bool DataRowContainsCustomFields(DataRow dr)
		{
			EnsureInitialized();
			// Stops at the first column name missing from the row's table; with no custom columns
			// the result is true.
			foreach (CustomColumn column in CustomColumns)
			{
				if(!dr.Table.Columns.Contains(column.Name))
					return false;
			}

			return true;
		}
		
		#region ICustomFieldsDBSet Implementation

		/// <summary>
		/// Forwards to the public method so that the concrete instance is returned through the
		/// interface type.
		/// </summary>
		ICustomFieldTableInstance ICustomFieldsDBSet.ToEntity(DataRow dr, bool enforceColumnPropertyPresence)
		{
			return ToEntity(dr, enforceColumnPropertyPresence);
		}

		ICustomFieldTableInstance ICustomFieldsDBSet.Default()
		{
			return Default();
		}

		#endregion

	}
}
