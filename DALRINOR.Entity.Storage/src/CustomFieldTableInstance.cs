/*
 * Holds one set of custom-field values for an entity and tracks whether they have been edited. The
 * internal constructor fills DataPairs by pairing each custom column with an editor field that the
 * column's custom type creates. Assigning CustomFields moves the PropertyChanged subscription onto
 * the new fields, so that any value change sets IsDirty, and IsDirty raises DirtyStateChanged only
 * when it actually flips. Adding or editing columns goes through CustomDBSet.HostDBSet's helper
 * and then reinitializes CustomDBSet, so CustomDBSet must be set before those calls.
 */
using DALRINOR.Common.Extensions;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Entity.View.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace DALRINOR.Entity.Storage
{
    [DebuggerDisplay("Source={SourceTable.Schema}.{SourceTable.Name}, Count={Count}")]
    public class CustomFieldTableInstance : IEntityModel, System.ComponentModel.INotifyPropertyChanged, ICustomFieldTableInstance
    {
        private bool _IsDirty;
        /// <summary>
        /// Starts as an empty list rather than null, so the unsubscribe loop in the CustomFields
        /// setter has something to enumerate on the first assignment.
        /// </summary>
        private IEnumerable<PropertyInstanceBase> _CustomFields = new List<PropertyInstanceBase>();


        [System.ComponentModel.Browsable( false )]
        [Column("Guid", SqlDbType.VarChar, 36)]
        public string Guid { get; set; } = System.Guid.NewGuid().ToString();

        public CustomFieldTableInstance()
        {
            // InstanceKey is a fresh random GUID for each object, separate from the Guid column
            // value, which is also randomised at construction.
            this.InstanceKey = System.Guid.NewGuid().ToString();
            this.DataPairs = new List<CustomFieldsDBSet.DefDataPair>();
        }

        /// <summary>
        /// One editor field per custom column, paired with its column; a lookup column's field
        /// lists the lookup's values and asks for the lookup to be edited through
        /// LookupEditRequested.
        /// </summary>
        internal CustomFieldTableInstance(IEnumerable<ICustomColumn> customColumns, Dictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs> customLookupFields, IDBConnectionProvider connectionProvider)
            : this()
        {
            this.CustomColumns = customColumns;
            foreach (var column in customColumns)
            {
                // When the column has no lookup entry, lookupArgs stays null, and the command's
                // can-execute check then returns false, so only lookup columns can request an
                // edit.
                customLookupFields.TryGetValue(column, out CustomFieldForeignEntityEditEventArgs lookupArgs);
                // lookupArgs is declared inside the loop, so each command captures its own
                // column's arguments rather than those of the last column.
                var editLookupCommand = new WinCommand(o => this.OnLookupEditRequested(lookupArgs), o => lookupArgs != null);
                var data = column.CustomType.CreatePropertyInstance(column, lookupArgs, editLookupCommand);
                this.DataPairs.Add(new CustomFieldsDBSet.DefDataPair(column, data));
            }
        }

        public IEnumerable<ICustomColumn> CustomColumns { get; internal set; }

        public IEnumerable<PropertyInstanceBase> CustomFields
        {
            get
            {
                return _CustomFields;
            }
            set
            {
                // Detach the old fields first so they no longer mark this instance dirty; a null
                // value would throw in the second loop after _CustomFields has already been
                // replaced.
                foreach(var currentValue in _CustomFields)
                    currentValue.PropertyChanged -= this.Custom_PropertyChanged;

                _CustomFields = value;

                foreach(var newValue in _CustomFields)
                    newValue.PropertyChanged += this.Custom_PropertyChanged;

                OnPropertyChanged();
            }
        }

        [System.ComponentModel.DataAnnotations.Key]
        [Identity( false )]
        [Column("ID", SqlDbType.Int)]
        public int ID { get; set; }

        public string InstanceKey { get; }

        public bool IsDirty
        {
            get
            {
                return _IsDirty;
            }
            set
            {
                // Repeated edits while already dirty raise nothing; DirtyStateChanged fires only
                // on a false-to-true or true-to-false transition.
                if(_IsDirty != value)
                {
                    _IsDirty = value;

                    OnDirtyStateChanged();
                }
            }
        }

        public TableAttribute SourceTable { get; set; }

        internal CustomFieldsDBSet CustomDBSet { get; set; }

        internal List<CustomFieldsDBSet.DefDataPair> DataPairs { get; }

        /// <summary>
        /// Used by DebuggerDisplay; it counts CustomFields, not DataPairs.
        /// </summary>
        private int Count => this._CustomFields.Count();

        int IEntityModel.ID
        {
            get => ID;
            set => ID = value;
        }

        public async Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false)
        {
            var returnValue = await CustomDBSet.HostDBSet.CustomFieldHelper.AddCustomField(seedName, noInterface);
            // A null result means no column was added, so CustomDBSet is reinitialized, with no
            // transaction, only when a column was actually created.
            if(returnValue != null)
            {
                CustomDBSet.ReInitialize((System.Data.Common.DbTransaction)null);
            }

            return returnValue;
        }

        public ICustomLookupValue CreateLookupValue(ICustomColumn propInfoCustomColumn, string fieldName)
        {
            // The abbreviation is capped at 15 characters: a 20-character name keeps its first 15,
            // "Color" stays "Color", and an empty name gives an empty abbreviation.
            var abbreviationLength = fieldName.Length > 15 ? 15 : fieldName.Length;
            var abbreviation = fieldName.Substring(0, abbreviationLength);
            var newValue = new CustomLookupValue
            {
                Description = fieldName,
                Abbreviation = abbreviation
            };

            var customForeignEntityArgs = CustomDBSet.LoadCustomFieldLookupEditEventArgs(propInfoCustomColumn);
            // The lookup must be an EntityMirrorLookup<CustomLookupValue>, otherwise the cast
            // throws; the value returned by Create replaces the local one.
            newValue = ((EntityMirrorLookup<CustomLookupValue>)customForeignEntityArgs.Lookup).Create(ref newValue);

            return newValue;
        }

        public event EventHandler<CustomFieldForeignEntityEditEventArgs> LookupEditRequested;
        public event EventHandler DirtyStateChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void DatabaseStateInitialized()
        {
        }

        public bool IsDatabaseStateInitialized { get; }

        public async Task EditCustomFields()
        {
            await CustomDBSet.HostDBSet.CustomFieldHelper.EditCustomFields();
            // Reinitializes unconditionally once the helper's edit completes, so column changes
            // are picked up.
            CustomDBSet.ReInitialize((System.Data.Common.DbTransaction)null);
        }

        public PropertyInstanceBase FieldInstanceForColumn(ICustomColumn custColumn)
        {
            // Matches the field's label against the column's display name, not the column itself,
            // and throws InvalidOperationException when no label matches.
            return _CustomFields.First(cf => cf.Label == custColumn.DisplayName);
        }

        public object this[string propertyName]
        {
            // Fields are matched by PropertyName; with duplicates the first one wins, and an
            // unknown name throws InvalidOperationException for both get and set.
            get => _CustomFields.First(pib => pib.PropertyName == propertyName).ValueAsObject;
            set => _CustomFields.First(pib => pib.PropertyName == propertyName).ValueAsObject = value;
        }

        public CustomFieldForeignEntityEditEventArgs LoadCustomFieldLookupEditEventArgs(CustomColumn propInfoCustomColumn)
        {
            return CustomDBSet.LoadCustomFieldLookupEditEventArgs(propInfoCustomColumn);
        }

        public CustomFieldForeignEntityEditEventArgs TryLoadCustomFieldLookupEditEventArgs(ICustomColumn propInfoCustomColumn)
        {
            return CustomDBSet.TryLoadCustomFieldLookupEditEventArgs(propInfoCustomColumn);
        }

        private void Custom_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only value changes mark the instance dirty; other property changes on a field are
            // ignored, and nothing here resets IsDirty to false.
            if(e.PropertyName == nameof(PropertyInstanceBase.ValueAsObject))
            {
                this.IsDirty = true;
            }
        }

        protected virtual void OnDirtyStateChanged()
        {
            DirtyStateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnLookupEditRequested(CustomFieldForeignEntityEditEventArgs e)
        {
            LookupEditRequested?.Invoke(this, e);
        }

        /// <summary>
        /// CallerMemberName supplies the caller's name, so the call from the CustomFields setter
        /// reports "CustomFields".
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
