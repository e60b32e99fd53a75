using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Class defining a Vendor, (also Payee)
    /// </summary>
    [DataContract]
    public class Vendor : System.ComponentModel.INotifyPropertyChanged, IEquatable<Vendor>
    {
        #region Private Fields

        [DataMember]
        private string _Address;
        [DataMember]
        private string _Address2;
        [DataMember]
        private string _Address3;
        [DataMember]
        private string _City;
        [DataMember]
        private string _Contact;
        [DataMember]
        private string _Email;
        [DataMember]
        private string _Extension;
        [DataMember]
        private string _Fax;
        [DataMember]
        private string _ID;
        [DataMember]
        private bool _Inactive;
        [DataMember]
        private string _Name;
        [DataMember]
        private string _Phone;
        [DataMember]
        private string _State;
        [DataMember]
        private string _Zip;
        /// <summary>
        /// Not a DataMember, so it is not serialized. DataContractSerializer does not run
        /// constructors, so a deserialized vendor has this false and Save will update rather than
        /// insert.
        /// </summary>
        private bool _NewVendor;

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Create a new Vendor in an _unsaved state.
        /// </summary>
        /// <returns>A new <see cref="Vendor">Vendor</see> object.</returns>
        public static Vendor CreateNew()
        {
            return new Vendor();
        }

        /// <summary>
        /// Delete a User-Defined Vendor from the database.
        /// </summary>
        /// <param name="id">The ID to delete.</param>
        /// <returns>Result of the delete.
        /// An empty string if success, else an error message describing the problem.</returns>
        public static string Delete(string id)
        {
            //system predefined vendor ids are numbers.
            int vID = 0;
            // Same rule as Save: only non-numeric IDs are user-defined and deletable. For example,
            // "15" is refused, while "_15" goes to the procedure.
            if (int.TryParse(id, out vID))
                return "Not a User-Defined Vendor--cannot delete.";
            else
            {
                try
                {
                    int resultCode = 0;
                    const string storedProcName = "dbo.VENDOR_Delete";
                    var dParams = new List<IDbDataParameter>();

                    var retValParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                    retValParam.Direction = ParameterDirection.ReturnValue;
                    retValParam.Value = 0;
                    dParams.Add(retValParam);

                    DALUtils.Procs.ExecuteNonQueryWithOutput(CoreDBUtils.DBConnectionProvider,
                        storedProcName, dParams, "@ID", id);

                    // The procedure reports its outcome through the return value. 0 means deleted,
                    // 1 means the vendor is still referenced, and anything else becomes an error
                    // message.
                    int.TryParse(retValParam.Value.ToSafeString(), out resultCode);

                    switch (resultCode)
                    {
                        case 0: //success
                            return string.Empty;
                        case 1: //vendor in use
                            return "Vendor is in use.";
                        default:
                            return "Delete Failed, Invalid Return value: " + resultCode;
                    }
                }
                catch (Exception ex)
                {
                    // Database failures surface as CoreException, while expected outcomes come
                    // back as message strings.
                    throw new CoreException("Exception trying to delete User-Defined Vendor.", ex);
                }
            }
        }

        /// <summary>
        /// Load a Vendor
        /// </summary>
        /// <param name="vendorID">Identifier for the vendor.</param>
        /// <returns>A <see cref="Vendor">Vendor</see> object, or null is the vendorID is not found in the database.</returns>
        public static Vendor Load(string vendorID)
        {
            Vendor result = null;
            using (var localTx = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                // If no row is found, null is returned before Complete is called.
                var row = DALUtils.Procs.GetDataRow(localTx,"dbo.VENDOR_Select", "@VendorID", vendorID);
                if (row == null)
                    return null;

                // The public constructor leaves the vendor marked as not new, so a later Save runs
                // the update procedure.
                result = new Vendor(
                    vendorID,
                    row["Name"].ToSafeString(),
                    row["Address"].ToSafeString(),
                    row["City"].ToSafeString(),
                    row["State"].ToSafeString(),
                    row["Zip"].ToSafeString(),
                    row["Contact"].ToSafeString(),
                    row["Phone"].ToSafeString(),
                    row["Extension"].ToSafeString(),
                    row["Fax"].ToSafeString(),
                    row["Email"].ToSafeString(),
                    (bool) row["Inactive"],
                    row["Address2"].ToSafeString(),
                    row["Address3"].ToSafeString());
                localTx.Complete();
            }
            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Street address 1
        /// </summary>
        public string Address
        {
            [DebuggerStepThrough]
            get { return _Address; }
            set
            {
                // The event is raised only on a real change; string != compares values ordinally,
                // so case-only edits still count as changes.
                if (this._Address != value)
                {
                    this._Address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Street address 2
        /// </summary>
        public string Address2
        {
            [DebuggerStepThrough]
            get { return _Address2; }
            set
            {
                if (this._Address2 != value)
                {
                    this._Address2 = value;
                    this.OnPropertyChanged("Address2");
                }
            }
        }

        /// <summary>
        /// Street address 3
        /// </summary>
        public string Address3
        {
            [DebuggerStepThrough]
            get { return _Address3; }
            set
            {
                if (this._Address3 != value)
                {
                    this._Address3 = value;
                    this.OnPropertyChanged("Address3");
                }
            }
        }

        /// <summary>
        /// Vendor City
        /// </summary>
        public string City
        {
            [DebuggerStepThrough]
            get { return _City; }
            set
            {
                if (this._City != value)
                {
                    this._City = value;
                    this.OnPropertyChanged("City");
                }
            }
        }

        /// <summary>
        /// Contact name
        /// </summary>
        public string Contact
        {
            [DebuggerStepThrough]
            get { return _Contact; }
            set
            {
                if (this._Contact != value)
                {
                    this._Contact = value;
                    this.OnPropertyChanged("Contact");
                }
            }
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            [DebuggerStepThrough]
            get { return _Email; }
            set
            {
                if (this._Email != value)
                {
                    this._Email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        /// <summary>
        /// Phone extension
        /// </summary>
        public string Extension
        {
            [DebuggerStepThrough]
            get { return _Extension; }
            set
            {
                if (this._Extension != value)
                {
                    this._Extension = value;
                    this.OnPropertyChanged("Extension");
                }
            }
        }

        /// <summary>
        /// Fax
        /// </summary>
        public string Fax
        {
            [DebuggerStepThrough]
            get { return _Fax; }
            set
            {
                if (this._Fax != value)
                {
                    this._Fax = value;
                    this.OnPropertyChanged("Fax");
                }
            }
        }

        /// <summary>
        /// Vendor ID/Payee ID
        /// </summary>
        public string ID
        {
            [DebuggerStepThrough]
            get { return _ID; }
            set
            {
                if (this._ID != value)
                {
                    this._ID = value;
                    this.OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Inactive status
        /// </summary>
        public bool Inactive
        {
            [DebuggerStepThrough]
            get { return _Inactive; }
            set
            {
                if (this._Inactive != value)
                {
                    this._Inactive = value;
                    this.OnPropertyChanged("Inactive");
                }
            }
        }

        /// <summary>
        /// Vendor Name
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough]
            get { return _Name; }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Phone
        /// </summary>
        public string Phone
        {
            [DebuggerStepThrough]
            get { return _Phone; }
            set
            {
                if (this._Phone != value)
                {
                    this._Phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }

        /// <summary>
        /// State 2-char State code.
        /// </summary>
        public string State
        {
            [DebuggerStepThrough]
            get { return _State; }
            set
            {
                if (this._State != value)
                {
                    this._State = value;
                    this.OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Returns if this is a user-defined vendor.
        /// </summary>
        /// <returns>If this is a user-defined vendor.</returns>
        public bool UserVendor
        {
            get
            {
                int vID = 0;
                // A null or empty ID does not parse, so such a vendor counts as user-defined.
                return !int.TryParse(this._ID, out vID);
            }
        }

        /// <summary>
        /// ZIP Code
        /// </summary>
        public string Zip
        {
            [DebuggerStepThrough]
            get { return _Zip; }
            set
            {
                if (this._Zip != value)
                {
                    this._Zip = value;
                    this.OnPropertyChanged("Zip");
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">ID of the Vendor</param>
        /// <param name="name">Name of the Vendor</param>
        public Vendor(string id, string name)
        {
            // Fields are set directly so that constructing a vendor never raises PropertyChanged.
            this._ID = id;
            this._Name = name;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">ID of the Vendor</param>
        /// <param name="name">Name of the Vendor</param>
        /// <param name="address">Street address</param>
        /// <param name="city">City</param>
        /// <param name="state">2-character State Code</param>
        /// <param name="zip">ZIP code</param>
        /// <param name="contact">Contact name</param>
        /// <param name="phone">Phone number</param>
        /// <param name="extension">Phone number extension</param>
        /// <param name="fax">Fax</param>
        /// <param name="email">EMail</param>
        /// <param name="inactive">Inactive</param>
        /// <param name="address2">Street address 2</param>
        /// <param name="address3">Street address 3</param>
        public Vendor(string id, string name, string address, string city, string state, string zip, string contact, string phone, string extension, string fax, string email, bool inactive, string address2, string address3)
            : this(id, name)
        {
            this._Address = address;
            this._City = city;
            this._State = state;
            this._Zip = zip;
            this._Contact = contact;
            this._Phone = phone;
            this._Extension = extension;
            this._Fax = fax;
            this._Email = email;
            this._Inactive = inactive;
            this._Address2 = address2;
            this._Address3 = address3;
        }

        /// <summary>
        /// Constructor for an _unsaved state for internal use only.
        /// </summary>
        internal Vendor()
        {
            // Only this constructor, reached through CreateNew, marks a vendor as unsaved, which
            // makes Save prefix the ID and insert.
            this._NewVendor = true;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Produce data for FldMgrExport file.
        /// </summary>
        internal string GetDataForFldMgrExport(string contractNumber)
        {
            var buf = new StringBuilder();

            //vendor
            buf.AppendLine(
                //type,cn,vendorid,name
                string.Format("CURRENT_VENDOR,{0},{1},{2}",
                    contractNumber,
                    this._ID,
                    CoreUtils.FixStringForCSVExport(this._Name)));

            //vendor addr
            buf.AppendLine(
                //type,cn,vendorid,add1,add2,city,state,zip
                string.Format("CURR_VENDOR_ADDR,{0},{1},{2},,{3},{4},{5}",
                    contractNumber,
                    this._ID,
                    CoreUtils.FixStringForCSVExport(this._Address),
                    this._City,
                    this._State,
                    this._Zip));

            return buf.ToString();
        }

        #endregion

        #region Save()

        /// <summary>
        /// Save the Vendor.
        /// </summary>
        /// <returns>
        /// An empty string if the save was successful,<br/>
        /// else an error message describing any problem.
        /// </returns>
        public string Save()
        {
            return Save(false);
        }

        /// <summary>
        /// Save the Vendor.
        /// </summary>
        /// <returns>
        /// An empty string if the save was successful,<br/>
        /// else an error message describing any problem.
        /// </returns>
        public string Save(bool forceSave)
        {
            string id = this._ID;
            // New vendors get a leading underscore so their ID can never parse as a number. For
            // example, "123" is sent as "_123", while "_123" is left as it is. Loaded vendors keep
            // their stored ID unchanged.
            if (this._NewVendor && !id.StartsWith("_"))
                id = "_" + id;

            //system predefined vendor IDs are numbers.
            //user-defined vendor IDs must not be numbers.
            int vID = 0;
            // A numeric ID marks a predefined vendor. int.TryParse also accepts surrounding spaces
            // and a sign, so " 42" and "-7" count as predefined and are refused here.
            if (int.TryParse(id, out vID))
                return "Not a User-Defined Vendor--nothing to save.";
            else
            {
                //values common to insert/update
                var ptvs = new List<object>(24);
                // Parameters are passed as alternating name and value entries, so every name must
                // be followed by its value.
                ptvs.Add("@VendorID");
                ptvs.Add(id);
                ptvs.Add("@Name");
                ptvs.Add(this._Name);
                ptvs.Add("@Address");
                ptvs.Add(this._Address.ToSafeString());
                ptvs.Add("@City");
                ptvs.Add(this._City.ToSafeString());
                ptvs.Add("@State");
                ptvs.Add(this._State.ToSafeString());
                ptvs.Add("@Zip");
                ptvs.Add(this._Zip.ToSafeString());
                ptvs.Add("@Contact");
                ptvs.Add(this._Contact.ToSafeString());
                ptvs.Add("@Phone");
                ptvs.Add(this._Phone.ToSafeString());
                ptvs.Add("@Extension");
                ptvs.Add(this._Extension.ToSafeString());
                ptvs.Add("@Fax");
                ptvs.Add(this._Fax.ToSafeString());
                ptvs.Add("@Email");
                ptvs.Add(this._Email.ToSafeString());
                ptvs.Add("@Address2");
                ptvs.Add(this._Address2.ToSafeString());
                ptvs.Add("@Address3");
                ptvs.Add(this._Address3.ToSafeString());

                // Insert is the default; it is used for new vendors and for any forced save.
                string storedProcName = "dbo.VENDOR_Insert";

                //add "inactive" and change sp name if updating.
                if (!this._NewVendor && !forceSave)
                {
                    //update
                    storedProcName = "dbo.VENDOR_Update";
                    ptvs.Add("@Inactive");
                    ptvs.Add(this._Inactive);
                }

                try
                {
                    int resultCode = 0;
                    var dParams = new List<IDbDataParameter>();

                    // The return value parameter travels separately from the name/value pairs so
                    // its value can be read once the call has finished.
                    var retValParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                    retValParam.Direction = ParameterDirection.ReturnValue;
                    retValParam.Value = 0;
                    dParams.Add(retValParam);

                    using (var localTx = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
                    {
                        DALUtils.Procs.ExecuteNonQueryWithOutput(localTx, storedProcName, dParams, ptvs.ToArray());
                        localTx.Complete();
                    }

                    // The return value is read after the transaction scope has been completed and
                    // disposed. A nonzero code only selects the message; it does not stop Complete
                    // from being called.
                    int.TryParse(retValParam.Value.ToSafeString(), out resultCode);

                    switch (resultCode)
                    {
                        case 0: //success
                            // The prefixed ID and the saved state are stored only on success.
                            // After a failed insert the vendor stays new with its original ID, and
                            // a retry adds the underscore again only if the ID lacks one, so it
                            // never becomes "__123". The fields are written directly, so no
                            // PropertyChanged is raised for ID.
                            this._ID = id;
                            this._NewVendor = false;
                            return string.Empty;
                        case 1: //duplicate name
                            return "Insert Failed, Duplicate Name";
                        case 2: //duplicate id
                            return "Insert Failed, Duplicate ID";
                        default:
                            return "Insert Failed, Invalid Return value: " + resultCode;
                    }
                }
                catch (Exception ex)
                {
                   throw new CoreException("Exception trying to save User-Defined Vendor.", ex);
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Create the OnPropertyChanged method to raise the event
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so that a subscriber removed between the check and the
            // call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IEquatable<Vendor> Members

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <returns><c>true</c> if the specified object is equal to the current object;
        /// otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Vendor);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Vendor"/> is equal to the current object.
        /// </summary>
        /// <param name="other">The Vendor to compare with the current object.</param>
        /// <returns><c>true</c> if the specified Vendor is equal to the current object;
        /// otherwise, <c>false</c>.</returns>
        public bool Equals(Vendor other)
        {
            // Two vendors are equal when both ID and Name match exactly (ordinal, case-sensitive).
            // Address, contact and the Inactive flag are ignored.
            return !ReferenceEquals(other, null) &&
                   ( this.ID == other.ID &&
                     this.Name == other.Name );
        }

        /// <summary>
        /// Implements the == (equality) operator.
        /// </summary>
        /// <param name="lhs">The left-hand side Vendor object to compare for equality.</param>
        /// <param name="rhs">The right-hand side Vendor object to compare for equality.</param>
        /// <returns><c>true</c> if the two objects are equal, otherwise <c>false</c>.</returns>
        public static bool operator ==(Vendor lhs, Vendor rhs)
        {
            // Null is handled before calling Equals, so null == null is true and a null left side
            // does not throw.
            if (ReferenceEquals(lhs, null))
            {
                return ReferenceEquals(rhs, null);
            }
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Implements the != (inequality) operator.
        /// </summary>
        /// <param name="lhs">The left-hand side Vendor object to compare for inequality.</param>
        /// <param name="rhs">The right-hand side Vendor object to compare for inequality.</param>
        /// <returns><c>true</c> if the two objects are not equal, otherwise <c>false</c>.</returns>
        public static bool operator !=(Vendor lhs, Vendor rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((this._ID == null ? 0 : this._ID.GetHashCode()) * 397) ^
                       (this._Name == null ? 0 : this._Name.GetHashCode());
            }
        }

        #endregion

        #region ToString()

        /// <summary>
        /// Returns the ID and Name.
        /// </summary>
        /// <returns>The ID and Name.</returns>
        public override string ToString()
        {
            return string.Format("ID: {0}, Name: {1}", this.ID, this.Name);
        }

        /// <summary>
        /// Returns the a text string of the Vendor object.
        /// </summary>
        /// <param name="formatted">
        /// If <c>true</c>, includes the Name, Address, City, State and Zip.<br/>
        /// Otherwise, same as <see cref="ToString()">ToString()</see>.
        /// </param>
        /// <returns>
        /// If <c>formatted</c> is <c>true</c>, the Vendor's Name (with
        /// "&amp;" converted to "&amp;&amp;" to prevent underscoring), Address, next line
        /// City, State ZIP; otherwise, the result of calling <see cref="ToString()">ToString()</see>.
        /// </returns>
        public string ToString(bool formatted)
        {
            // Unformatted text looks like "ID: _A, Name: North Supply".
            string result = this.ToString();

            if (formatted)
            {
                string CityStateZip = string.Empty;
                // With no City, the third line is empty and State and Zip are left out, even if
                // they are set.
                if (!this._City.IsNullOrEmpty())
                    CityStateZip = string.Format("{0}, {1} {2}", this._City, this.State, this.Zip);
                // Doubling "&" stops Windows Forms labels from treating it as a mnemonic marker,
                // so "A&B" shows as written. The layout is three lines: Name, Address, then
                // City/State/Zip.
                result = string.Format("{1}{0}{2}{0}{3}", Environment.NewLine, this._Name.Replace("&", "&&"), this._Address, CityStateZip);
            }

            return result;
        }

        /// <summary>
        /// Returns the a text string of the Vendor object.
        /// </summary>
        /// <param name="formatted">
        /// If <c>true</c>, includes the Name, Address, City, State and Zip.<br/>
        /// Otherwise, same as <see cref="ToString()">ToString()</see>.
        /// </param>
        /// <param name="includeVendorID">If <c>true</c>, includes the VendorID
        /// as a header in the Vendor string,<br/>
        /// else returns the result as if <c>formatted</c> was <c>true</c>.</param>
        /// <returns>
        /// The result of calling <see cref="ToString(bool)">ToString(true)</see>,
        /// prefixed with the Vendor ID (with Environment.NewLine inserted in between)
        /// if <c>includeVendorID</c> is <c>true</c>.
        /// </returns>
        public string ToString(bool formatted, bool includeVendorID)
        {
            // The formatted argument is not read here; both branches use the formatted text.
            if (!includeVendorID)
                return this.ToString(true);

            // For example: "Vendor: _A", a newline, then the three formatted lines.
            return string.Format("Vendor: {0}{1}{2}", this._ID, Environment.NewLine, this.ToString(true));
        }
        #endregion
    }
}
