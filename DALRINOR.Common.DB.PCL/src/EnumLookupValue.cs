namespace DALRINOR.Common.DB.PCL
{
	using System;
	using System.Runtime.CompilerServices;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel;
	using System.Data;
	using System.Runtime.Serialization;

	/// <summary>
	/// Encapsulation of an entry in an enum converted to a lookup table.
	/// </summary>
	/// <remarks>
	/// This was needed due to JSON serialization of value types that changed the actual instance of the lookup value being tracked by the DBContext.
	///	This class handles the serialization of an enum value's value and its corresponding description after deserialization.
	/// </remarks>
	public class EnumLookupValue : LookupValue
	{
		/// <summary>
		/// This private enum exists only to supply EMPTYENUMVALUE. Undefined is -1, matching
		/// EMPTYID.
		/// </summary>
		enum Default {
			Undefined = -1
		}

		/// <summary>
		///	Empty Enum LookupValue instance.
		/// </summary>
		public static readonly Enum EMPTYENUMVALUE = Default.Undefined;

		/// <summary>
		/// Creates a lookup for a specified enum type.
		/// </summary>
		/// <param name="enumType">The underlying type of the enum.</param>
		/// <returns>A a lookup for the enum value</returns>
		public static Lookup<EnumLookupValue> LookupFor( Type enumType )
		{
			var lookup = new Lookup<EnumLookupValue>( enumType );

			return lookup;
		}

		/// <summary>
		/// The _LookupLocked is used to prevent the id and descriptions from changing for the enum type.
		/// </summary>
		private readonly bool _LookupLocked;

		/// <summary>
		/// Creates an instance of EnumLookupValue
		/// </summary>
		public EnumLookupValue() : base(EMPTYID, EMPTYDESCRIPTION)
		{
		}

		/// <summary>
		/// The constructor that creates a lookup value, locked to the specified id and description.
		/// </summary>
		public EnumLookupValue( int id, string description ) : base( id, description )
		{
			// Instances created with an explicit id and description are locked. The ID and Description
			// setters below then never change what the base constructor stored.
			_LookupLocked = true;
		}

		/// <summary>
		/// Unique Value Identifier. This cannot be changed in the enum lookup values.
		/// </summary>
		[Key]
		[Column("Code", SqlDbType.Int)]
		[DataMember]
		public override int ID
		{
			get { return base.ID; }
			set
			{
				// Once locked, assignments are silently dropped rather than throwing. Instances
				// from the parameterless constructor stay unlocked so deserialization can set
				// the ID.
				if( _LookupLocked == false )
					base.ID = value;
			}
		}

		/// <summary>
		/// 	User consumable description of the value 
		/// Cannot be changed in the enum lookup values
		/// </summary>
		[DataMember]
		public override string Description
		{
			get { return base.Description; }
			set
			{
				// Same lock as ID: the description fixed at construction cannot be replaced.
				if (_LookupLocked == false)
					base.Description = value;
			}
		}
	}
}
