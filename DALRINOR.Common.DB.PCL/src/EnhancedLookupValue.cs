using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.DB.PCL
{
  /// <summary>
  /// The base class for all EnhancedLookup classes.
  /// Handles:
  /// 	Id
  /// 	Name
  /// 	Abbreviation
  /// 	Description
  /// 	LookupDescription
  /// Provides:
  /// 	Validity check (duplicated description)
  /// 	Inuse check.
  /// 	Blank record detection
  /// 	Too Long detection
  /// </summary>
  [Description("Edit values in lookup table")]
  [DebuggerDisplay("Description={Description}, Abbreviation={Abbreviation}, ID={ID}")]
  public abstract class EnhancedLookupValue : LookupValue, IEquatable<EnhancedLookupValue>, ILookupValue, IEnhancedLookupValue
  {
    #region Static stuff

    /// <summary>
    /// Commonly used to locate a description of the lookup
    /// which is an attribute of the IEnhancedLookup instance.
    /// </summary>
    public const string LOOKUP_ATTRIBUTE_DESCRIPTION = "LookupDescription";

    #endregion

    /// <summary>
    /// Commonly used to indicate whether a lookup value was
    /// defined by a user.
    /// </summary>
    private bool _UserDefined;

    /// <summary>
    /// Currently consistent across the codebase, but
    /// may be set/changed if need be.
    /// </summary>
    private const int _DEFAULT_ID = -1;
    /// <summary>
    /// Only used for lookups which retrieve their values
    /// from an underlying database.  This may be overridden
    /// in EnhancedLookupValue objects as needed.
    /// </summary>
    private const string _LOOKUP_DESCRIPTION = "Edit values in lookup table.";

    /// <summary>
    /// Holds the Abbreviation string
    /// </summary>
    private string _Abbreviation = "";
    /// <summary>
    /// Holds the Description string
    /// </summary>
    private string _Description = "";
    /// <summary>
    /// Holds the Name string
    /// </summary>
    private string _Name = "";
    /// <summary>
    /// Hook up to the Enhanced Lookup and change descriptions to match.
    /// </summary>
    private IEnhancedLookup<EnhancedLookupValue> _LookupHookup;

    /// <summary>
    /// A protected EnhancedLookupValue constructor is required.
    /// </summary>
    protected EnhancedLookupValue()
    {

    }

    /// <summary>
    /// All EnhancedLookupValue constructors must delegate
    /// their construction to this constructor.
    /// </summary>
    /// <param name="id">int value, unique identity for Lookup item, index into database table.</param>
    /// <param name="name">string value, non-empty, not NULL</param>
    /// <param name="abbreviation">string value, non-empty, not NULL</param>
    /// <param name="desc">string value, non-empty, not NULL - by default ALL END USERS SHOULD SEE THIS AND NOTHING ELSE.</param>
    /// <param name="userDefined">flag identifying whether this lookup value was a predefined one or an user defined one.</param>
    protected EnhancedLookupValue(int id, string name, string abbreviation, string desc, bool userDefined) : base(id, name)
    {
      // Runs the Name setter, so a non-empty name also becomes base.Description and raises
      // PropertyChanged during construction; an empty name changes nothing, because _Name starts
      // empty.
      Name = name;
      this._Abbreviation = abbreviation;
      this._UserDefined = userDefined;
      this._Description = desc;

      // base.Description is the inherited property, separate from the Description declared here.
      // desc only fills it when it is still empty after the base constructor and the Name setter,
      // which with a non-empty name it is not.
      if (base.Description.IsNullOrEmpty())
      {
        base.Description = this._Description;
      }
    }

    #region Informational Description Stuff - Identification Information

    /// <summary>
    /// An unique identity for the lookup item, index into the database table.
    /// </summary> 
    /// <returns>int value, unique</returns>
    [Browsable(false)]
    [DisplayName("Code")]
    [System.ComponentModel.DataAnnotations.Display(Order = 0)]
    public override int ID
    {
      get { return base.ID; }
      set { base.ID = value; }
    }

    /// <summary>
    /// Long description for the lookup value.  End users should see this and
    /// nothing else.
    /// </summary> 
    /// <returns>string value</returns>
    [Browsable(true)]
    [DisplayName("Description")]
    [Description("A long description of lookup value, purpose or reason for being, max 100 characters.")]
    [System.ComponentModel.DataAnnotations.Display(Order = 1)]
    public virtual string Description
    {
      get
      {
        return this._Description;
      }

      set
      {
        // The inequality test keeps PropertyChanged from firing when the same text is assigned
        // again.
        if (value != this._Description)
        {
          this._Description = value;

          // base.Description normally follows Name; the long description only fills it while it is
          // still empty.
          if (base.Description.IsNullOrEmpty())
          {
            base.Description = this._Description;
          }

          OnPropertyChanged("Description");
        }
      }
    }

    /// <summary>
    /// A string, non-empty, used as description to the lookup(s)
    /// themselves.
    /// </summary>
    [Browsable(false)]
    [DisplayName("LookupDescription")]
    [Description("LookupDescription")]
    public virtual string LookupDescription
    {
      get { return _LOOKUP_DESCRIPTION; }
    }

    /// <summary>
    /// The identifying name of the lookup value.  Setting it also
    /// sets the underlying base description.
    /// </summary> 
    /// <returns>string value, non-empty, not NULL</returns> 
    [Browsable(true)]
    [DisplayName("Name")]
    [Description("Name, the identifying name of the lookup type, this will be displayed in dropdowns and other things, max 50 characters, short name will be applied to empty description and abbreviation.")]
    [System.ComponentModel.DataAnnotations.Display(Order = 2)]
    public virtual string Name
    {
      get { return this._Name; }
      set
      {
        if (value != this._Name)
        {
          // From here base.Description always follows Name, overwriting anything copied into it
          // from the long description.
          this._Name = value;

          // Name is the fundemental identity of the group
          base.Description = this._Name;
          OnPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// A short abbreviation, mainly used in reporting.
    /// </summary>
    [Browsable(true)]
    [DisplayName("Abbreviation")]
    [Description("Short abbreviation for reports, max 20 characters.  Abbreviation will be applied to empty name and description.")]
    [System.ComponentModel.DataAnnotations.Display(Order = 3)]
    public virtual string Abbreviation
    {
      get { return this._Abbreviation; }
      set
      {
        if (value != this._Abbreviation)
        {
          this._Abbreviation = value;
          OnPropertyChanged("Abbreviation");
        }
      }
    }
    #endregion

    #region Informational Description Stuff - Related Information

    /// <summary>
    /// Helps make decorating objects less awkward.
    /// Note that this is not to replace the use of
    /// the "this" keyword, just to simplify code sometimes.
    /// </summary>
    [Browsable(false)]
    public EnhancedLookupValue Self
    {
      get { return this; }
    }

    /// <summary>
    /// Tells whether this lookup value was a row in
    /// a default or user configuration (for those
    /// lookup values which have that ability).
    /// </summary>
    [Browsable(false)]
    public bool UserDefined
    {
      get { return this._UserDefined; }
      set { this._UserDefined = value; }
    }

    /// <summary>
    /// Standardizes what default id means to the lookup.
    /// </summary> 
    /// <returns>-1 (ID)</returns> 
    [Browsable(false)]
    public static int DefaultID
    {
      get { return _DEFAULT_ID; }
    }

    #endregion

    #region Informational Description Stuff - Sets Empties

    /// <summary>
    /// Fills empty Name, Abbreviation or Description values from
    /// the one that was just changed.
    /// </summary>
    /// <param name="nameOfChanged">not prefixed with "_", calling property name</param>
    private void SetEmpties(string nameOfChanged)
    {
      // Writes the backing fields directly, so no PropertyChanged is raised and base.Description
      // is reset only where a new Name is written. Copies into Abbreviation and Name are cut to
      // their maximum lengths, while copies into Description are not. Example: with
      // AbbreviationMaxLength 20, a 30-character Name leaves its first 20 characters in an empty
      // Abbreviation. Any other property name throws NotImplementedException.
      if (nameOfChanged == "Abbreviation")
      {
        if (Description == string.Empty)
          this._Description = this._Abbreviation;

        if (Name == string.Empty)
        {
          this._Name = this._Abbreviation;
          base.Description = this._Name;
        }
      }
      else if (nameOfChanged == "Description")
      {
        if (Abbreviation == string.Empty)
        {
          if (base.Description.Length > AbbreviationMaxLength)
          {
            this._Abbreviation = this._Description.Substring(0, AbbreviationMaxLength);
          }
          else
          {
            this._Abbreviation = this._Description;
          }
        }
        if (Name == string.Empty)
        {
          if (base.Description.Length > NameMaxLength)
          {
            this._Name = this._Description.Substring(0, NameMaxLength);
          }
          else
          {
            this._Name = this._Description;
          }
          base.Description = this._Name;
        }
      }
      else if (nameOfChanged == "Name")
      {
        if (Description == string.Empty)
          this._Description = this._Name;

        if (Abbreviation == string.Empty)
        {
          if (this._Name.Length > AbbreviationMaxLength)
          {
            this._Abbreviation = this._Name.Substring(0, AbbreviationMaxLength);
          }
          else
          {
            this._Abbreviation = this._Name;
          }
        }
      }
      else
        throw new NotImplementedException();
    }
    #endregion

    #region Informational Description Stuff - Validation

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary> 
    /// <returns>an integer defining the maximum length before some string no longer fits the field</returns>
    [Browsable(false)]
    public abstract int AbbreviationMaxLength { get; }

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary> 
    /// <returns>an integer defining the maximum length before some string is not fit for the field</returns>
    [Browsable(false)]
    public abstract int DescriptionMaxLength { get; }

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary> 
    /// <returns>It isn't necessary to make a new List, just override this property with a backing readonly static</returns>
    [Browsable(false)]
    public abstract List<KeyValuePair<string, string>> Dependencies { get; }

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary> 
    /// <returns>an integer defining the maximum length before some string is not fit for the field</returns>
    [Browsable(false)]
    public abstract int NameMaxLength { get; }

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary>
    /// <returns>the table of the lookup/validation - basically providing things are setup correctly</returns>
    [Browsable(false)]
    public abstract string Table { get; }

    /// <summary>
    /// Yes, I need these constants here too, sorry here they are.
    /// </summary>
    /// <returns>the underlying lookup of the LookupValue</returns>
    [Browsable(false)]
    public abstract IEnhancedLookup Lookup { get; }

    /// <summary>
    /// Verifies that no other value in the lookup has the same description.
    /// </summary>
    /// <returns>false if another value with a different ID has the same description</returns>  
    public virtual bool IsValid()
    {
      // lkpValue is typed LookupValue, so it is viewed as EnhancedLookupValue to compare the long
      // description declared here on both sides. A value is skipped by
      // ID, so it never conflicts with itself.
      foreach (LookupValue lkpValue in Lookup.ToArray())
      {
        EnhancedLookupValue enhValue = lkpValue as EnhancedLookupValue;
        if ((this.ID != lkpValue.ID) && (enhValue != null) && (enhValue.Description == this.Description))
          return false;
      }

      return true;
    }

    #endregion

    #region Value Stuff - Values

    /// <summary>
    /// Hides the EnhancedLookup::Values, the base class derivatives also
    /// implement ILookup/IListing, so this will make public consumption of
    /// values more typesafe. 
    /// </summary>
    /// <returns>a list of EnhancedLookupValue derived objects, non-empty, not NULL</returns>
    [Browsable(false)]
    public virtual IEnhancedLookup<EnhancedLookupValue> Values
    {
      get 
      {
        // Throws InvalidCastException when the lookup does not implement
        // IEnhancedLookup<EnhancedLookupValue>.
        IEnhancedLookup<EnhancedLookupValue> lookup = (IEnhancedLookup<EnhancedLookupValue>)this.Lookup;
        
        // The first lookup read is kept and subscribed to, and later changes to Lookup are not
        // followed. LookupRefreshed only starts firing after this property has been read once.
        if (LookupHookup == null)
          LookupHookup = lookup;

        return LookupHookup; 
      }
    }

    /// <summary>
    /// Helps make getting the values enumeration from the interface simpler.
    /// </summary> 
    /// <returns>an enumeration of the underlying lookup values</returns>
    IEnumerable<ILookupValue> IEnhancedLookupValue.Values
    {
      get
      {
        foreach (EnhancedLookupValue value in Values)
        {
          yield return value;
        }
      }
    }

    /// <summary>
    /// This lookup should be a reference to the Enhanced Lookup instance,
    /// or more specifically the enhanced lookup instance which this Value
    /// belongs to.
    /// </summary>
    protected IEnhancedLookup<EnhancedLookupValue> LookupHookup
    {
      get { return this._LookupHookup; }
      set
      {
        // Unsubscribing before replacing keeps one handler per value and stops the old lookup from
        // holding and notifying this value.
        if (this._LookupHookup != null)
          this._LookupHookup.Refreshed -= _LookupHookup_Refreshed;

        this._LookupHookup = value;

        if (this._LookupHookup != null)
          this._LookupHookup.Refreshed += _LookupHookup_Refreshed;
      }
    }

    /// <summary>
    /// Passed along from the lookup.
    /// </summary> 
    /// <param name="sender">An object</param> 
    /// <param name="e">redundant EventArgs</param>
    private void _LookupHookup_Refreshed(object sender, EventArgs e)
    {
      OnRefreshed();
    }

    /// <summary>
    /// Calls the underlying lookup Refresh method.
    /// </summary>
    protected virtual void RefreshLookup()
    {
      this.Lookup.Refresh();
    }

    /// <summary>
    /// Triggered when the underlying lookup reloads the values
    /// from a persistent representation.
    /// </summary>
    public event EventHandler LookupRefreshed;

    /// <summary>
    /// Indicates the lookup has refreshed, therefore this item should
    /// be considered refreshed.
    /// </summary>
    protected void OnRefreshed()
    {
      if(LookupRefreshed != null)
        LookupRefreshed(this, EventArgs.Empty);
    }

    #endregion

    #region Value Stuff - InUse/Blank/TooLong

    /// <summary>
    /// 1. A Dependency is a KeyValuePair of TABLE.COLUMN.
    /// 2. We need to know, the lookup that the table name maps to, so we can get
    /// the value of the ID.
    /// 3. We then take TABLE.COLUMN and replace COLUMN with the ID (referential integrity is guaranteed
    /// so far).
    /// 4. Now we know the TABLE.ID that this lookup is paired with, essentially PARENT.CHILD, understanding
    /// then, that the ID we have, which is for table TABLE, may be present in more than one lookup
    /// with the same name in this dependency, we can check all of these to see if a TABLE.ID exists in
    /// any of them that have the specified name.  If so the lookup is in use, otherwise, the coast is clear.
    /// </summary>
    /// <returns>a boolean, can someone use this?</returns>
    public virtual bool IsInUse()
    {
      // nothing depends on tables of this type, so don't hold them hostage
      if (Dependencies.Count == 0)
      {
        // With no dependencies the value is never in use, even when it is the last one in the
        // lookup.
        return false;
      }

      foreach (KeyValuePair<string, string> dependency in Dependencies)
      {
        // If we fall apart after this, it is because the TABLE or COLUMN don't exist...
        // this would happen if someone was testing, or were misusing this library, TABLE
        // is the table name, COLUMN is the Lookup ID they are using.  Whatever it is, it
        // will not have a TABLE matching this->Table and COLUMN matching THIS->ID, unless
        // one of them was malformed or missing.
        string table = dependency.Key;
        string column = dependency.Value;
        // Key is the referencing table and Value its column, both spliced into the SQL as given,
        // always under the dbo schema. Example: Key "Orders", Value "Prefix_ID", ID 3 gives SELECT
        // COUNT(Prefix_ID) FROM dbo.Orders WHERE Prefix_ID = 3.
        string query = "SELECT COUNT(" + column + ") FROM dbo." + table +
                       " WHERE " + column + " = " + this.ID;
        int rows = System.Convert.ToInt32(
                                            DALUtils.Inline.GetScalar(this.Lookup.ConnectionProvider, query)
                                         );

        // The first dependency with a referencing row ends the search, and later ones are not
        // queried. When none match, the value still counts as in use if it is the only one left,
        // so this check never lets the lookup be emptied.
        if(rows > 0)
          return true;
      }

      // Last, is it the last one?
      return Lookup.Count <= 1;
    }

    /// <summary> 
    /// Checks whether the description, or a browsable abbreviation or name, is empty.
    /// </summary> 
    /// <returns>the antithetical opinion to NotBlank, a boolean</returns> 
    public virtual bool IsBlank()
    {
      // Abbreviation and Name only count when IsBrowsable reports them browsable on the runtime
      // type, so a derived class exempts a field by marking its override [Browsable(false)]. The
      // fields must be non-null, as Length is read directly.
      return Description.Length == 0
             || (
                    Abbreviation.Length == 0 && GetType().GetRuntimeProperty("Abbreviation")
                                                         .IsBrowsable()
                )
             ||
                (
                  Name.Length == 0 && GetType().GetRuntimeProperty("Name")
                                               .IsBrowsable()
                );
    }

    /// <summary>
    /// Checks whether the description, or a browsable abbreviation or name, exceeds its maximum length.
    /// </summary> 
    /// <returns>the boolean indicating whether a given instance of this type can fit within our plugged in datasource or database</returns>
    public virtual bool IsTooLong()
    {
      // Same browsable rule as IsBlank; Description is always checked. A length equal to its
      // maximum passes.
      return Description.Length > DescriptionMaxLength
             || (
                    Abbreviation.Length > AbbreviationMaxLength && GetType().GetRuntimeProperty("Abbreviation")
                                                                            .IsBrowsable()
                )
             ||
                (
                  Name.Length > NameMaxLength && GetType().GetRuntimeProperty("Name")
                                                          .IsBrowsable()
                );
    }

    #endregion

    #region EqualsIComparer<T> And operator== and operator!= Overrides

    /// <summary>
    /// Auto-generated Equals implementation  
    /// </summary> 
    /// <param name="other">another object</param>
    /// <returns>a yes or no</returns>
    public bool Equals(EnhancedLookupValue other)
    {
      if (ReferenceEquals(other, null))
        return false;

      // Values of different derived types are never equal, even with the same ID. Otherwise
      // equality is by ID alone, ignoring names and descriptions.
      if (other.GetType() != this.GetType())
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return this.ID == other.ID;
    }

    /// <summary>
    /// Auto-generated Equals implementation  
    /// </summary> 
    /// <param name="obj">another object</param>
    /// <returns>a yes or no</returns>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(obj, null))
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      if (obj.GetType() != this.GetType())
      {
        return false;
      }

      return Equals((EnhancedLookupValue)obj);
    }

    /// <summary>
    /// Auto-generated Equals implementation  
    /// </summary> 
    /// <returns>something(s)</returns>
    public override int GetHashCode()
    {
      return base.GetHashCode() * this.ID;
    }

    /// <summary>
    /// Auto-generated Equals implementation  
    /// </summary> 
    /// <param name="a">EnhancedLookupValue</param> 
    /// <param name="b">EnhancedLookupValue</param>
    /// <returns>a yes or no</returns>
    public static bool operator ==(EnhancedLookupValue a, EnhancedLookupValue b)
    {
      // If both are null, or both are same instance, return true.
      if (ReferenceEquals(a, b))
      {
        return true;
      }

      // If one is null, but not both, return false.
      if ((ReferenceEquals(a, null)) || (ReferenceEquals(b, null)))
      {
        return false;
      }

      // Matches Equals: the same runtime type and the same ID.
      if (a.GetType() != b.GetType())
        return false;

      // Return true if the fields match:
      return a.ID == b.ID;
    }

    /// <summary>
    /// Auto-generated Equals implementation  
    /// </summary> 
    /// <param name="a">EnhancedLookupValue</param> 
    /// <param name="b">EnhancedLookupValue</param>
    /// <returns>a yes or no</returns>
    public static bool operator !=(EnhancedLookupValue a, EnhancedLookupValue b)
    {
      return !(a == b);
    }

    #endregion
  }
}
