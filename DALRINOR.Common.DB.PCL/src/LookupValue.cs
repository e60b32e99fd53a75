using System.Runtime.CompilerServices;

namespace DALRINOR.Common.DB.PCL
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Data;
	using System.Diagnostics;
	using System.Runtime.Serialization;

	/// <summary>
	/// 	Encapsulation of an entry in a lookup table. LookupValues have a title and an unique ID, 
	/// and represent qualitative comparitive values (like bicycle frame size: small, medium, large)
	/// about various entities.
	/// </summary>
	[DebuggerDisplay("Description={Description}, ID={ID}")]
	public class LookupValue : ILookupValue, INotifyPropertyChanged
	{
		/// <summary>
		/// Empty LookupValue instance.
		/// </summary>
		public static readonly LookupValue Empty = new LookupValue();

		/// <summary>
		/// The ID for the Null ('empty') value
		/// </summary>
		public const int EMPTYID = -1;

		/// <summary>
		/// The Description for the Null ('empty') value
		/// </summary>
		public static readonly string EMPTYDESCRIPTION = string.Empty;

		/// <summary>
		/// Constructor for the empty value
		/// </summary>
		public LookupValue() : this(EMPTYID, EMPTYDESCRIPTION)
		{
		}

		/// <summary>
		/// Only the constructor and the Description setter assign this field. The constructor turns
		/// null into an empty string.
		/// </summary>
		private string _Description;

		/// <summary>
		/// Every constructor overwrites this initializer, because the parameterless one chains to
		/// LookupValue(int, string).
		/// </summary>
		private int _ID = EMPTYID;

		/// <summary>
		/// Create a lookup value instance with the specified id and description.
		/// </summary>
		/// <param name="id">The id of the lookup value</param>
		/// <param name="description">The description of the lookup value</param>
		public LookupValue(int id, string description)
		{
			_ID = id;
			// A null description becomes an empty string, so a newly built value never starts with
			// null.
			_Description = description ?? "";
		}

		/// <value>
		/// User consumable description of the value
		/// </value>
		[DataMember]
		public virtual string Description
		{
			[DebuggerStepThrough]
			get { return _Description; }
			set
			{
				// An equal value returns early, so PropertyChanged fires only on an actual change.
				if( _Description == value )
					return;
				_Description = value;
				// CallerMemberName fills in "Description" as the property name.
				OnPropertyChanged();
			}
		}

		/// <value>
		/// Unique Value Identifier
		/// </value>
		[Key]
		[Column("Code", SqlDbType.Int)]
		[DataMember]
		public virtual int ID
		{
			[DebuggerStepThrough]
			get { return _ID; }
			set
			{
				if( _ID == value )
					return;
				_ID = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Seed the lookup value table with the values.
		/// </summary>
		/// <returns>The value to seed with</returns>
		public virtual IEnumerable<LookupValue> SeedValues()
		{
			// The base type seeds no rows. Derived lookups override this to supply their fixed
			// entries.
			return new LookupValue[0];
		}

		/// <summary>
		/// Gets the key used to order the lookup value by default.
		/// </summary>
		/// <param name="lv">The lookup value to order</param>
		/// <param name="sortOrder">The sort direction</param>
		/// <returns>The key to order by</returns>
		public virtual string DefaultOrder( LookupValue lv, ListSortDirection sortOrder )
		{
			return OrderHelper.OrderByDescription( lv, sortOrder );
		}

		/// <summary>
		/// Check whether Enum filter contains the specified string
		/// </summary>
		/// <param name="filterKey">The filter key to check for</param>
		/// <returns>True if the specified enum filter has this filter key</returns>
		public virtual bool IsInFilter( string filterKey )
		{
			// The base type accepts every filter key, so unfiltered lookups show all values.
			return true;
		}

		#region Native class method overrides

		/// <summary>
		/// Override the equals method
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>True if the specified object is equal to this one</returns>
		public override bool Equals( object obj )
		{
			return Equals( obj as LookupValue );
		}
		public bool Equals( LookupValue other )
		{
			// Equality uses only the runtime type and the ID; the description is ignored. (5,
			// "Small") equals (5, "S") of the same type, but two types with ID 5 are unequal.
			return other != null && GetType() == other.GetType() && ID == other.ID;
		}

		/// <summary>
		/// Overrride the == and != operators for this object
		/// </summary>
		/// <param name="lhs">The left hand side of the comparison</param>
		/// <param name="rhs">The right hand side of the comparison</param>
		/// <returns>True if the left hand side and right hand side are equal</returns>
		public static bool operator ==( LookupValue lhs, LookupValue rhs )
		{
			// Two nulls are equal, and a null left side never reaches Equals.
			if (lhs is null) return rhs is null;
			return lhs.Equals(rhs);
		}

		/// <summary>
		/// Overrride the == and != operators
		/// </summary>
		/// <param name="lhs">The left hand side of the comparison</param>
		/// <param name="rhs">The right hand side of the comparison</param>
		/// <returns>True if the left hand side and right hand side are not equal</returns>
		public static bool operator !=( LookupValue lhs, LookupValue rhs )
		{
			return !( lhs == rhs );
		}

		/// <summary>
		/// Overload the GetHashCode method
		/// </summary>
		/// <returns>Hash code for this object</returns>
		public override int GetHashCode()
		{
			// The hash uses only the ID, to stay consistent with Equals. Values of different types
			// with the same ID collide but still compare unequal.
			return 397 ^ ID.GetHashCode();
		}

		/// <summary>
		/// Overload the toString method
		/// </summary>
		/// <returns>The description of the lookup value</returns>
		public override string ToString()
		{
			return ToString( false );
		}

		/// <summary>
		/// Return the string-format of the LookupValue
		/// </summary>
		/// <param name="includeID">True if the id should be included in the string.</param>
		/// <returns>The description, optionally prefixed by the id</returns>
		public string ToString( bool includeID )
		{
			string s = _Description;

			if( includeID )
			{
				// With ID 3 and "Large" this gives "(3) Large".
				s = "(" + ID.ToString() + ") " + s;
			}

			return s;
		}

		#endregion
		#region Implementation of INotifyPropertyChanged

		/// <summary>
		///	Event fired when a property has changed.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 	Fires the OnPropertyChanged event for the specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion

		/// <summary>
		/// Helper functions in case derrived classes want different outputs
		/// </summary>
		protected static class OrderHelper
		{
			public static string OrderByDescription( LookupValue lv, ListSortDirection sortOrder )
			{
				// Unknown and Undefined get a key that puts them after ordinary entries in ordinal
				// order. Ascending they sort under "zzz"; descending they sort under "'", which
				// falls before digits and letters. Example, ascending: Large, Small, Unknown.
				if( lv.Description == "Unknown" || lv.Description == "Undefined" )
				{
					switch( sortOrder )
					{
						case ListSortDirection.Ascending:
							return "zzz";
						case ListSortDirection.Descending:
							return "'";
						default:
							// Only the two defined sort directions are accepted.
							throw new ArgumentOutOfRangeException( nameof(sortOrder), sortOrder, null );
					}
				}

				return lv.Description;
			}

			public static string OrderByID( LookupValue lv, ListSortDirection sortOrder )
			{
				if( lv.Description == "Unknown" || lv.Description == "Undefined" )
				{
					switch( sortOrder )
					{
						case ListSortDirection.Ascending:
							return "zzz";
						case ListSortDirection.Descending:
							return "'";
						default:
							throw new ArgumentOutOfRangeException( nameof(sortOrder), sortOrder, null );
					}
				}

				// IDs compare as text, so "10" sorts before "9".
				return lv.ID.ToString();
			}
		}
	}
}
