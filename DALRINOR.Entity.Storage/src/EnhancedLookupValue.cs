using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A look up value that has more that 2 fields
    /// </summary>
    [Description("Edit values in lookup table")]
    [DebuggerDisplay("Description={Description}, Abbreviation={Abbreviation}, ID={ID}")]
    public abstract class EnhancedLookupValue : LookupValue, IEquatable<EnhancedLookupValue>, IEnhancedLookupValue
    {
        /// <summary>
        /// Defines the one-line description of the this EnhancedLookupValue
        /// The value is 'LookupDescription'
        /// </summary>
        public const string LOOKUP_ATTRIBUTE_DESCRIPTION = "LookupDescription";

        /// <summary>
        /// Set by the constructor or the UserDefined property; nothing else in this class reads it.
        /// </summary>
        private bool _UserDefined;

        /// <summary>
        /// ID for a new instance
        /// </summary>
        const int _DEFAULT_ID = -1;

        /// <summary>
        /// Cached typed view of Lookup, filled on the first read of Values. It also holds this
        /// value's subscription to the lookup's Refreshed event.
        /// </summary>
        private IEnhancedLookup<EnhancedLookupValue> _LookupHookup;

        /// <summary>
        /// These start as empty strings, not null, so the Length checks in IsBlank and IsTooLong
        /// work on an instance built by the parameterless constructor.
        /// </summary>
        string _Abbreviation = "";
        string _Description = "";
        string _Name = "";
        const string _LOOKUP_DESCRIPTION = "Edit values in lookup table.";

        #region constructors

        /// <summary>
        /// This constructor is for use by serialization engines
        /// </summary>
        protected EnhancedLookupValue()
        {
        }

        /// <summary>
        /// This constructor is for use by in the the code
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="abbreviation"></param>
        /// <param name="desc"></param>
        /// <param name="userDefined"></param>
        protected EnhancedLookupValue(int id, string name, string abbreviation, string desc, bool userDefined)
            : base(id, name)
        {
            // Name goes through its setter, which also copies it into base.Description. The other
            // fields are written directly and raise no PropertyChanged.
            Name = name;
            _Abbreviation = abbreviation;
            _UserDefined = userDefined;
            _Description = desc;

            // If the base description is not set yet and the internal _Description is set then set it.
            if (base.Description.IsNullOrEmpty())
                base.Description = _Description;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the abbreviation length maximum.
        /// </summary>
        /// <value>The length of the abbreviation maximum.</value>
        [Browsable(false)]
        public abstract int AbbreviationMaxLength { get; }

        /// <summary>
        /// Gets the description length maximum.
        /// </summary>
        /// <value>The length of the description maximum.</value>
        [Browsable(false)]
        public abstract int DescriptionMaxLength { get; }

        /// <summary>
        /// Gets the dependencies.
        /// </summary>
        /// <value>The dependencies.</value>
        /// <remarks>
        /// Collection of table name   \  column name where foreign key
        /// For example for table
        ///     Person                     \  is  StateCode
        /// </remarks>
        [Browsable(false)]
        public abstract List<KeyValuePair<string, string>> Dependencies { get; }

        /// <summary>
        /// Gets the name length maximum.
        /// </summary>
        /// <value>The length of the name maximum.</value>
        [Browsable(false)]
        public abstract int NameMaxLength { get; }

        ///<summary>
        /// Defines the table for this LookupValue
        ///</summary>
        [Browsable(false)]
        public abstract string Table { get; }

        /// <summary>
        /// Gets the lookup this value belongs to.
        /// </summary>
        [Browsable(false)]
        public abstract IEnhancedLookup Lookup { get; }

        /// <summary>
        /// The Category's value unique ID
        /// </summary>
        [Browsable(false)]
        [DisplayName("Code")]
        [Display(Order = 0)]
        public override int ID
        {
            // Overridden only to carry the display attributes; the value is stored in the base.
            get { return base.ID; }
            set { base.ID = value; }
        }

        /// <summary>
        /// The Category's Description, a description of the type represented
        /// </summary>        
        [Browsable(true)]
        [DisplayName("Description")]
        [Description("A long description of lookup value, purpose or reason for being, max 100 characters.")]
        [Display(Order = 1)]
        public virtual string Description
        {
            get { return _Description; }
            set
            {
                // Only a real change writes and notifies, so assigning the same string raises no
                // PropertyChanged.
                if (value != _Description)
                {
                    _Description = value;
                    // base.Description normally holds Name. The long description fills it only
                    // while it is still empty. For example, Name "" and Description "Texas state"
                    // give base.Description "Texas state"; setting Name to "TX" later replaces it.
                    if (string.IsNullOrEmpty(base.Description))
                        base.Description = _Description;

                    OnPropertyChanged("Description");
                }
            }
        }

        ///<summary>
        /// Gets a one-line description (a label for UI purposes) of this lookup
        ///</summary>
        [Browsable(false)]
        [DisplayName("LookupDescription")]
        [Description("LookupDescription")]
        public virtual string LookupDescription
        {
            // The same label for every instance unless a derived class overrides it.
            get { return _LOOKUP_DESCRIPTION; }
        }

        /// <summary>
        /// The Category's Name.  Is a short name for the type that represented
        /// </summary>
        [Browsable(true)]
        [DisplayName("Name")]
        [Description("Name, the identifying name of the lookup type, this will be displayed in dropdowns and other things, max 50 characters, short name will be applied to empty description and abbreviation.")]
        [Display(Order = 2)]
        public virtual string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    // base.Description always follows Name after a change, replacing any text
                    // copied from Description.
                    base.Description = _Name;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// The Category's Abbreviation, this is a short name for this value
        /// </summary>
        [Browsable(true)]
        [DisplayName("Abbreviation")]
        [Description("Short abbreviation for reports, max 20 characters.  Abbreviation will be applied to empty name and description.")]
        [Display(Order = 3)]
        public virtual string Abbreviation
        {
            get { return _Abbreviation; }
            set
            {
                // Unlike Name, the abbreviation is never copied into base.Description.
                if (value != _Abbreviation)
                {
                    _Abbreviation = value;
                    OnPropertyChanged("Abbreviation");
                }
            }
        }

        /// <summary>
        /// Gets the self contained.
        /// </summary>
        /// <value>The self contained.</value>
        [Browsable(false)]
        public EnhancedLookupValue Self { get { return this; } }

        /// <summary>
        /// Defines if the item is user defined or has the user changed it from the default
        /// </summary>
        [Browsable(false)]
        public bool UserDefined
        {
            get { return _UserDefined; }
            set { _UserDefined = value; }
        }

        /// <summary>
        /// Gets the default ID for a new instance that is not stored in the database yet
        /// </summary>
        [Browsable(false)]
        public static int DefaultID
        {
            // -1 marks a value not stored yet. EntityMirrorLookup.Undefined uses 0, so the two
            // markers differ.
            get { return _DEFAULT_ID; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets the empties.
        /// </summary>
        /// <param name="nameOfChanged">The name of property that was changed.</param>
        private void SetEmpties(string nameOfChanged)
        {
            // Fills blank fields from the one just changed. Fields are written directly, so no
            // PropertyChanged is raised for them. Any other property name throws
            // NotImplementedException.
            if (nameOfChanged == "Abbreviation")
            {
                if (Description == string.Empty)
                    _Description = _Abbreviation;
                // The name mirror into base.Description is kept here, as in the Name setter.
                if (Name == string.Empty)
                {
                    _Name = _Abbreviation;
                    base.Description = _Name;
                }
            }
            else if (nameOfChanged == "Description")
            {
                if (Abbreviation == string.Empty)
                {
                    if (base.Description.Length > AbbreviationMaxLength)
                        _Abbreviation = _Description.Substring(0, AbbreviationMaxLength);
                    else
                        _Abbreviation = _Description;
                }
                if (Name == string.Empty)
                {
                    // Max lengths are set in derived classes.
                    if (base.Description.Length > NameMaxLength)
                        _Name = _Description.Substring(0, NameMaxLength);
                    else
                        _Name = _Description;
                    base.Description = _Name;
                }
            }
            else if (nameOfChanged == "Name")
            {
                if (Description == string.Empty)
                    _Description = _Name;
                if (Abbreviation == string.Empty)
                {
                    // Copies are cut to the limit. With AbbreviationMaxLength 20, a 30-character
                    // name gives its first 20 characters.
                    if (_Name.Length > AbbreviationMaxLength)
                        _Abbreviation = _Name.Substring(0, AbbreviationMaxLength);
                    else
                        _Abbreviation = _Name;
                }
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// Checks the description is unique for this lookup value
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            // Works on a snapshot of the lookup. The match is exact, case-sensitive string
            // equality, and the value's own ID is skipped so it never clashes with itself.
            foreach (LookupValue lookup in Lookup.ToArray())
            {
                if ((ID != lookup.ID) && (Description == (lookup is EnhancedLookupValue ? ((EnhancedLookupValue)lookup).Description : lookup.Description)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Defines the set of enhanced lookup values this look up value belongs to
        /// </summary>
        [Browsable(false)]
        public virtual IEnhancedLookup<EnhancedLookupValue> Values
        {
            get
            {
                // Throws InvalidCastException if Lookup does not implement the generic interface.
                // Once cached, the hookup is not taken from Lookup again.
                var lookupHookup = (IEnhancedLookup<EnhancedLookupValue>)Lookup;
                // The first read subscribes to Refreshed through the LookupHookup setter.
                if (LookupHookup == null)
                   LookupHookup = lookupHookup;
                return LookupHookup;
            }
        }

        /// <summary>
        /// Defines the set of lookup values this look up value belongs to
        /// </summary>
        IEnumerable<ILookupValue> IEnhancedLookupValue.Values
        {
            // Enumerates Values afresh each time this sequence is iterated.
            get { foreach (var value in Values) yield return value; }
        }

        /// <summary>
        /// Gets the lookup hookup.
        /// </summary>
        /// <value>The lookup hookup.</value>
        protected IEnhancedLookup<EnhancedLookupValue> LookupHookup
        {
            get { return _LookupHookup; }
            set
            {
                // Unsubscribe from the old lookup before replacing it. Otherwise it would keep
                // raising Refreshed to this value and keep this value referenced through its
                // event.
                if (_LookupHookup != null)
                    _LookupHookup.Refreshed -= _LookupHookup_Refreshed;

                _LookupHookup = value;

                if (_LookupHookup != null)
                    _LookupHookup.Refreshed += _LookupHookup_Refreshed;
            }
        }

        /// <summary>
        /// Handles the Refreshed event of the lookup hookup
        /// </summary>
        private void _LookupHookup_Refreshed(object sender, EventArgs e)
        {
            // Relays the lookup's refresh. LookupRefreshed fires only after Values has been read
            // once, because the subscription is made there.
            OnRefreshed();
        }

        /// <summary>
        /// Refreshes the EnhancedLookup
        /// </summary>
        protected virtual void RefreshLookup()
        {
            Lookup.Refresh();
        }

        /// <summary>
        /// Raised when the associated lookup Values collection has been refreshed
        /// </summary>
        public event EventHandler LookupRefreshed;

        /// <summary>
        /// Raises the Refreshed event.
        /// </summary>
        protected void OnRefreshed()
        {
            if (LookupRefreshed != null)
                LookupRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether this instance is in use.
        /// Checks the dependencies collection 
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is in use; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsInUse()
        {
            // A table with no dependencies is never in use, even when this is its last value.
            if (Dependencies.Count == 0)
                return false;
            foreach (var table in Dependencies)
            {
                var tableName = table.Key;
                var columnName = table.Value;
                // One COUNT query per dependency, stopping at the first hit. For example,
                // ("Person", "StateCode") with ID 5 gives "SELECT COUNT(StateCode) FROM dbo.Person
                // WHERE StateCode = 5".
                var checkSql = $"SELECT COUNT({columnName}) FROM dbo.{tableName} WHERE {columnName} = {ID.ToString()}";
                var count = Convert.ToInt32(DALUtils.Inline.GetScalar(Lookup.ConnectionProvider, checkSql));
                if (count > 0)
                    return true;
            }
            // With no referencing rows, the value still counts as in use when the lookup holds at
            // most one value, so the last value is kept.
            return Lookup.Count <= 1;
        }

        /// <summary>
        /// Determines whether this instance is blank.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is blank; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsBlank()
        {
            // Blank unless Description has text and both Abbreviation and Name have text or are
            // not browsable on the runtime type. Description is always required.
            if (Description.Length > 0)
            {
                if (Abbreviation.Length > 0 || !(GetType().GetRuntimeProperty("Abbreviation").IsBrowsable()))
                {
                    if ((Name.Length > 0) || !(GetType().GetRuntimeProperty("Name").IsBrowsable()))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether anyof the user editable values are too long.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the 1 or more of the user editable values are too long i.e. > length; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsTooLong()
        {
            // Limits are inclusive: with NameMaxLength 50, a 50-character name passes and 51
            // fails. Non-browsable Abbreviation and Name are exempt; Description never is.
            if (Description.Length <= DescriptionMaxLength)
            {
                if (Abbreviation.Length <= AbbreviationMaxLength || !(GetType().GetRuntimeProperty("Abbreviation").IsBrowsable()))
                {
                    if ((Name.Length <= NameMaxLength) || !(GetType().GetRuntimeProperty("Name").IsBrowsable()))
                        return false;
                }
            }
            return true;
        }

        #endregion

        #region object

        public bool Equals(EnhancedLookupValue other)
        {
            if ((object)other == null)
            {
                return false;
            }
            // The runtime types must match exactly, so values of two derived classes with the same
            // ID are not equal.
            if (other.GetType() != GetType())
            {
                return false;
            }
            // Equality is by ID alone within a type, so two unsaved values, both at -1, compare
            // equal.
            return ReferenceEquals(this, other) || ID == other.ID; // short circuit if possible
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((EnhancedLookupValue)obj);
        }

        public override int GetHashCode()
        {
            // Every value with ID 0 hashes to 0.
            return base.GetHashCode() * ID;
        }

        public static bool operator ==(EnhancedLookupValue a, EnhancedLookupValue b)
        {
            // Two nulls are equal. Otherwise this follows Equals: same runtime type and same ID.
            if (ReferenceEquals(a, b)) return true;
            if (((object)a == null) || ((object)b == null)) return false;
            if (a.GetType() != b.GetType()) return false;
            return a.ID == b.ID;
        }

        public static bool operator !=(EnhancedLookupValue a, EnhancedLookupValue b)
        {
            return !(a == b);
        }

        #endregion
    }
}
