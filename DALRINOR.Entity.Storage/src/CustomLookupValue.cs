/*
 * Represents one row of a custom lookup table, whose ID, Description and Abbreviation map to
 * columns through attributes. It also holds a reference to the EntityMirrorLookup containing it,
 * which Values exposes. The InitializeStorageContext overloads attach it to a storage context and
 * a database set, either given directly or resolved from a table attribute.
 */
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
	public sealed class CustomLookupValue: EntityMirrorLookupValue<CustomLookupValue>, ICustomLookupValue
	{
		public CustomLookupValue()
		{

		}

		/// <summary>
		/// This constructor and the one below take the same values in a different order, for
		/// example ("Open", "O", 3) here and (3, "Open", "O") below.
		/// </summary>
		public CustomLookupValue(string description, string abbreviation, int id)
		{
			Description = description;
			Abbreviation = abbreviation;	
			ID = id;
		}

		/// <summary>
		/// Called by CustomFieldsDBSet after loading a lookup and again after each refresh.
		/// </summary>
		internal void SetValues(EntityMirrorLookup<CustomLookupValue> lookup)
		{
			LookupHookup = lookup;
		}

		public CustomLookupValue(int id, string description, string abbreviation)
		{
			Description = description;
			Abbreviation = abbreviation;
			ID = id;
		}
		
		public void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet)
		{
			StorageContext = storageContext;
			DBSet = dbSet;
		}
		
		public void InitializeStorageContext(IDBSet dbSet)
		{
			// Takes the context from the set's own DBContext.
			StorageContext = dbSet.DBContext;
			DBSet = dbSet;
		}

		public void InitializeStorageContext(IStorageContext storageContext)
		{
			StorageContext = storageContext;
			// Resolves the set from the TableAttribute on the runtime type; the next overload
			// takes the table explicitly.
			DBSet = storageContext.GetDBSet(GetType().GetCustomAttribute<TableAttribute>());
		}

		public void InitializeStorageContext(IStorageContext storageContext, TableAttribute table)
		{
			StorageContext = storageContext;
			DBSet = storageContext.GetDBSet(table);
		}

		/// <summary>
		/// Null until SetValues runs, or until Undefined is given a lookup.
		/// </summary>
		public override IEnhancedLookup<EnhancedLookupValue> Values => LookupHookup;

		public static CustomLookupValue Undefined(EntityMirrorLookup<CustomLookupValue> lookup = null)
		{
			// The placeholder uses ID 0, and the lookup argument is optional.
			return new CustomLookupValue() { ID = 0, Description = "Undefined", Abbreviation = "Undef", LookupHookup = lookup };
		}

		[Key]
		[Identity(true)]
		[Column("ID", SqlDbType.Int)]
		[Browsable(false)]
		public override int ID
		{
			get => base.ID;
			set => base.ID = value;
		}

		[Column("Description", SqlDbType.VarChar, 100)]
		public override string Description
		{
			get => base.Description;
			set => base.Description = value;
		}

		/// <summary>
		/// Fifteen characters is the limit for both the column size and validation; MinimumLength 0
		/// allows an empty abbreviation.
		/// </summary>
		[Browsable(true)]
		[Column("Abbreviation", SqlDbType.VarChar, 15)]
		[StringLength(15, MinimumLength = 0)]
		public override string Abbreviation
		{
			get => base.Abbreviation;
			set => base.Abbreviation = value;
		}

		public override void DatabaseStateInitialized()
		{			
		}

		#region IDatabaseEntity Implementation
		
		[Browsable(false)]
		public string DisplayValue => Description;

		public void Save(DbTransaction transaction)
		{			
		}

		public event EventHandler Saved;
		public void Save()
		{
		}

		public void Delete()
		{
		}

		public void Undo()
		{		
		}

		[Browsable(false)]
		public bool IsDirty { get; }

		[Browsable(false)]
		public IStorageContext StorageContext { get; private set; }

		[Browsable(false)]
		public bool ShowNonEditWindowFeatures { get; set; }

		#endregion IDatabaseEntity Implementation
		

		public void Dispose()
		{
		}
	}
}
