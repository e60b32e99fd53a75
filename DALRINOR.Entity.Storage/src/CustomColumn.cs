/*
 * Models a user-defined custom field both as a row of the CustomFields schema's CustomColumn table
 * and as an item edited in a property grid. Column attributes map the stored properties, while
 * View, Dependency and Display attributes choose the editors and buttons the grid shows and when
 * they appear. Setters raise change notifications, including for derived flags such as IsArchived
 * and ShowDeleteCommand, so the grid re-evaluates visibility and labels. For a new column, setting
 * DisplayName also generates the stored Name. Delete, archive and unarchive run through commands
 * built in the parameterless constructor, and equality rests on Name, ID and CreatedDate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Entity.View.Core;
using DALRINOR.Entity.View.Core.MessageHelpers;
using DALRINOR.Common.Extensions.PCL;
using System.Text;

namespace DALRINOR.Entity.Storage
{
    [DisplayName("Custom Field")]
    [Table("CustomColumn", "CustomFields", IncludeSettingsTable = false)]
    public sealed class CustomColumn : DatabaseEntity, IEntityModel, IDisplayModel, INotifyPropertyChanged, IEquatable<ICustomColumn>, ICustomColumn
    {
        /// <summary>
        /// Lookup-table descriptor rebuilt from _LookupTableName and _LookupTableSchema whenever
        /// either of their setters runs; it stays null until one of those setters or LookupTable is
        /// assigned.
        /// </summary>
        private TableAttribute _LookupTable;
        private bool _IsNew;
        private bool _IsDeleted;
        /// <summary>
        /// Has no initializer; the PropertyName getter fills it from the display name on first read
        /// if it is still empty.
        /// </summary>
        private string _PropertyName;

        //construct a new instance
        public CustomColumn(bool isNew)
            : this()
        {
            // Runs after this() so the commands already exist; assigning through the property
            // rather than _IsNew also raises IsNew and ShowDeleteCommand notifications.
            IsNew = isNew;
        }

		#region Events
        public event EventHandler DeleteRequested;
		#endregion

        #region Private Members
        private string _DisplayName = "";
        private string _Name = "";
        private string _Table = "";
        private string _Schema = "";
        private string _AbbreviatedName = "";
        private string _Description = "";
        private string _LookupTableSchema = "";
        /// <summary>
        /// Starts at CustomType.Default so DbType, DisplayValue and RandomValue have a type to read
        /// before the user picks one.
        /// </summary>
        private ICustomType _CustomType = DALRINOR.Entity.Storage.CustomType.Default;
        private bool _IsActive = true;
        private string _LookupTableName = "";
        #endregion


		#region Public Properties

        /// <summary>
        /// Defaults to today's date with no time part, and is one of the three values that Equals
        /// and GetHashCode compare.
        /// </summary>
        [DALRINOR.Common.Extensions.PCL.ReadOnly]
        [Column("CreatedDate", SqlDbType.SmallDateTime)]
        [DisplayName("Created Date"),Display(Order = 9)]
        public DateTime CreatedDate { get; set; } = DateTime.Today;

		private readonly Random _Random = new Random();

        public CustomColumn()
        {
            // Deletion only goes ahead on a Yes answer; the column just flags itself as deleted
            // and raises DeleteRequested, leaving any further work to that event's handlers.
            DeleteCommand = new WinCommand(o =>
            {
                var result = UIHelper.MessageBox.Show("This action is final and cannot be undone, all data associated with this field will be gone, continue?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    IsDeleted = true;
                    OnDeleteRequested();
                }
            }, o => true);

            // Archiving only clears IsActive; DisplayValue is raised here because the IsActive
            // setter does not notify it.
            ArchiveCommand = new WinCommand(o =>
            {
                IsActive = false;
                OnPropertyChanged("DisplayValue");
            }, o => true);

            // Mirror of ArchiveCommand, setting IsActive back to true and refreshing DisplayValue.
            UnArchiveCommand = new WinCommand(o =>
            {
                IsActive = true;
                OnPropertyChanged("DisplayValue");
            }, o => true);
        }

        [Browsable(false)]
        public bool IsArchived { get { return !IsActive; } }
    
        [DisplayName("Delete")]
        [View(ViewType.Button, PropertyGridAppendRule.Current, 3)]
        [Display(Order = 10)]
        [Dependency("ShowDeleteCommand", PropertyDependency.Visible)]
        public ICTTCommand DeleteCommand { get; }

        [Browsable(true)]
        [DisplayName("Archive")]
        [View(ViewType.Button, PropertyGridAppendRule.Current, 3)]
        [Display(Order = 1)]
        [Dependency("ShowArchiveCommand", PropertyDependency.Visible)]
        public ICTTCommand ArchiveCommand { get; }

        [DisplayName("UnArchive")]
        [View(ViewType.Button, PropertyGridAppendRule.Current, 3)]
        [Display(Order = 1)]
        [Dependency("IsArchived", PropertyDependency.Visible)]
        public ICTTCommand UnArchiveCommand { get; }

        /// <summary>
        /// Drives the Delete button's visibility through its Dependency attribute, so a column that
        /// has not been saved yet shows no Delete button.
        /// </summary>
        [Browsable(false)]
        public bool ShowDeleteCommand { get { return (IsNew == false); } }

        /// <summary>
        /// Archive is offered only for a saved column that is still active; UnArchive uses
        /// IsArchived instead, so at most one of the two buttons is visible.
        /// </summary>
        [Browsable(false)]
        public bool ShowArchiveCommand { get { return NotArchived && !IsNew; } }

        [Browsable(false)]
        public bool NotArchived { get { return IsActive; } }

        [Browsable(false)]
        [Column("Name", SqlDbType.VarChar, 50)]
        [DALRINOR.Common.Extensions.PCL.ReadOnly]
        [DisplayName("Field Identifier"),Display(Order = 8)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [Browsable(false)]
        public ColumnAttribute Attribute
        {
            get
            {
                // Builds a new attribute on each read, so the SQL type follows whatever CustomType
                // currently holds; precision 19 and scale 4 are always attached, whatever the
                // type.
                return new ColumnAttribute(Name, DbType)
                {
                    Precision = 19,
                    Scale = 4
                };
            }
        }

        [StringLength(50)]
        [Required(AllowEmptyStrings = false)]
        [Column("DisplayName", SqlDbType.VarChar, 50)]
        [DisplayName("Label"), Display(Order = 1), Editable(true)]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                // Name is regenerated only while the column is new; after that a label change
                // leaves the stored identifier alone.
                if (IsNew)
                {
                    //like getting the "Name" filled on the same page as the "Display Name"
                    var safeName = _DisplayName.ToDatabaseSafeName();
                    var ticks = (DateTime.Now.Ticks).ToString();
                    // Keeps the name within the VarChar(50) column by cutting the safe name to 50
                    // minus the tick digits, then appending the ticks. With 18 tick digits, a
                    // 40-character safe name is cut to 32, giving 50 in all. Math.Max stops the
                    // length going negative.
                    Name = safeName.Substring(0, Math.Min(safeName.Length, Math.Max(0, 50 - ticks.Length))) + ticks;
                }
                OnPropertyChanged("DisplayName");
            }
        }

        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Column("PropertyName", SqlDbType.VarChar, 100)]
        [Dependency("IsNew", PropertyDependency.Editable)]
        [DisplayName("Property Name"), Display(Order = 2)]
        [Browsable(false)]
        public string PropertyName
        {
            get
            {
                // Derives the property name lazily from the current display name and stores it, so
                // later label changes do not alter it once it has been read.
                if (_PropertyName.IsNullOrEmpty())
                    _PropertyName = _DisplayName.ToDatabaseSafeName();
                return _PropertyName;
            }
            set
            {
                _PropertyName = value;
                OnPropertyChanged("PropertyName");
            }
        }

        [Browsable(false)]
        [Column("Table", SqlDbType.VarChar, 127)]
        public string Table
        {
            get { return _Table; }
            set
            {
                _Table = value;
                OnPropertyChanged("Table");
            }
        }

        [Browsable(false)]
        [Column("Schema", SqlDbType.VarChar, 127)]
        public string Schema
        {
            get { return _Schema; }
            set
            {
                _Schema = value;
                OnPropertyChanged("Schema");
            }
        }

        [Browsable(false)]
        [Column("IsActive", SqlDbType.Bit)]
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                OnPropertyChanged("IsActive");
                OnPropertyChanged("IsArchived");
                OnPropertyChanged("ShowArchiveCommand");
                OnPropertyChanged("DisplayName"); //the property grids name, the access name doesn't change but for the user interface in the property grid it needs to update.
            }
        }

        [Required]
        [StringLength(8, MinimumLength = 1)]
        [Column("AbbreviatedName", SqlDbType.VarChar, 10)]
        [DisplayName("Abbreviated Name"), Display(Order = 2), Editable(true)]
        public string AbbreviatedName
        {
            get { return _AbbreviatedName; }
            set
            {
                _AbbreviatedName = value;
                OnPropertyChanged("AbbreviatedName");
            }
        }

        [StringLength(500)]
        [Column("Description", SqlDbType.VarChar, 500)]
        [View(ViewType.MultiLine, PropertyGridAppendRule.Current, 3)]
        [DisplayName("Description"), Display(Order = 3), Editable(true), Description("Context sensitive description of the field being added.")]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        [Browsable(false)]
        [Column("LookupTableSchema", SqlDbType.VarChar, 127)]
        public string LookupTableSchema
        {
            get { return _LookupTableSchema; }
            set
            {
                _LookupTableSchema = value;
                // The descriptor is rebuilt from both backing fields, so after setting name and
                // schema in either order it reflects both values.
                _LookupTable = new TableAttribute(_LookupTableName, _LookupTableSchema) { IncludeSettingsTable=false, IncludeCustomFieldsTable=false };
                OnPropertyChanged("LookupTableSchema");
            }
        }

        [Browsable(false)]
        [Column("LookupTableName", SqlDbType.VarChar, 127)]
        public string LookupTableName
        {
            get { return _LookupTableName; }
            set
            {
                _LookupTableName = value;
                // Same rebuild as LookupTableSchema, using the newly set name.
                _LookupTable = new TableAttribute(_LookupTableName, _LookupTableSchema) { IncludeSettingsTable = false, IncludeCustomFieldsTable = false };
                OnPropertyChanged("LookupTableName");
            }
        }

        [Browsable(false)]
        public TableAttribute LookupTable
        {
            get { return _LookupTable; }
            set
            {
                _LookupTable = value;
                // Writes the backing fields directly, so LookupTableName and LookupTableSchema
                // raise no notifications of their own and the descriptor is not rebuilt.
                _LookupTableName = value.Name;
                _LookupTableSchema = value.Schema;
                OnPropertyChanged("LookupTable");
            }
        }

        /// <summary>
        /// Not stored; read from the selected custom type each time.
        /// </summary>
        [Browsable(false)]
        public SqlDbType DbType { get { return _CustomType.DbType; } }

        [Foreign("E1A09AE8-FE26-44FE-A0C4-1B6F322A9051", "CustomType", ForeignAttribute.TableAttributeSource.Primary, Actions = ForeignAttribute.RelationalAction.Select)] //fk_CustomColumn_CustomType
        [LookupProperty("CustomTypeLookup", false)]
        [View(ViewType.Selection, PropertyGridAppendRule.Current, 3)]
        [Dependency("IsNew", PropertyDependency.Editable)]
        [DisplayName("Custom Type"), Display(Order = 0)]
        public ICustomType CustomType
        {
            get { return _CustomType; }
            set
            {
                _CustomType = value;
                OnPropertyChanged("CustomType");
                // DisplayName is raised too so the grid refreshes the column's label when its type
                // changes.
                OnPropertyChanged("DisplayName");
            }
        }

        [Browsable(false)] 
        public IEnumerable<ICustomType> CustomTypeLookup
        {
            // Supplies the choices for the Custom Type selection editor named in the
            // LookupProperty attribute.
            get { return DALRINOR.Entity.Storage.CustomType.TypeValues; }
        }

        [DisplayName("Is New")]
        [Column("IsNew", SqlDbType.Bit)]
        [Browsable(false)]
        public bool IsNew
        {
            get { return _IsNew; }
            set 
            { 
                // Raising ShowDeleteCommand along with IsNew makes the Delete button appear once a
                // new column is marked as saved.
                _IsNew = value;
                OnPropertyChanged("IsNew");
                OnPropertyChanged("ShowDeleteCommand");
            }
        }

        [DisplayName("Is Updated")]
        [Column("IsUpdated", SqlDbType.Bit)]
        [Browsable(false)]
        public bool IsUpdated { get; set; }

        [DisplayName("Is Deleted")]
        [Column("IsDeleted", SqlDbType.Bit)]
        [Browsable(false)]
        public bool IsDeleted
        {
            get { return _IsDeleted; }
            set
            {
                _IsDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        [Browsable(false)]
        public override string DisplayValue
        {
            get 
            {
                StringBuilder val = new StringBuilder();
                // Produces text such as "Label [TypeName]  Deleted", and keeps the two trailing
                // spaces when the column is not deleted.
                var statuses = (IsDeleted ? "Deleted" : "");
                val.Append(DisplayName);
                val.Append(" [" + CustomType.DisplayName + "]  " + statuses);
                return val.ToString(); 
            }
        } 
		#endregion

        private void OnDeleteRequested()
        {
            // Copies the delegate to a local so a handler that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            var handler = DeleteRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A random value of the column's type, within the type's validations.
        /// </summary>
        public object RandomValue(ICustomEntityInstance entityInstance)
        {
            // Delegates to the column's type, passing that type's own validations so the generated
            // value stays within them.
            return CustomType.Random(CustomType.Validations);
        }

        //used by instance factories to set the custom data value
        public void SetValue(IInstanceDataEntity entity, object value)
        {
            // Finds the entity's custom field by matching its Label to this column's DisplayName,
            // not its Name; First throws InvalidOperationException if no field matches.
            var pib = entity.CustomData.CustomFields.First(pib2 => pib2.Label == DisplayName);
            pib.ValueAsObject = value;
        }

        #region Equality members
        public bool Equals(ICustomColumn other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Two columns are equal when Name, ID and CreatedDate all match, so two unsaved
            // columns with the same generated name, ID and date compare equal.
            return string.Equals(_Name, other.Name) &&
                   ID == other.ID &&
                   CreatedDate.Equals(other.CreatedDate);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;
            // Only a CustomColumn can match through this overload, while Equals(ICustomColumn)
            // accepts any implementation of the interface.
            return obj is CustomColumn && Equals((ICustomColumn)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // ReSharper disable once NonReadonlyMemberInGetHashCode
                int hashCode = (_Name != null ? _Name.GetHashCode() : 0);
                // Combines the same three values Equals compares, using the 397 multiplier inside
                // unchecked so overflow wraps. Because Name changes when a new column's
                // DisplayName is set, the hash shifts with it.
                hashCode = (hashCode * 397) ^ ID;
                hashCode = (hashCode * 397) ^ CreatedDate.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(CustomColumn left, CustomColumn right)
        {
            // Calls the static object.Equals, which handles null on either side before reaching
            // the virtual Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(CustomColumn left, CustomColumn right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
