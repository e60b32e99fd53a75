/*
 * Keeps one custom-field helper per entity type and table, lets users add, edit and delete
 * user-defined columns through dialogs, and writes those changes to the database. Helpers are
 * obtained through a lock on a static list. The constructor may create the custom-field store,
 * subscribes to a static change event, and refuses a second helper for the same table. Edits flow
 * from the dialogs or AddCustomField into the outer ApplyCustomFieldChanges, which opens a
 * connection and transaction and calls the transactional overload to update records, alter the
 * custom-field table and create or drop lookup tables. Afterwards the set's column list is
 * replaced and, unless initialization is disabled, every helper of the same T reinitializes and
 * change listeners are notified.
 */
#region

using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using DALRINOR.Entity.View.Core;
using MessageHelpers = DALRINOR.Entity.View.Core.MessageHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

#endregion

namespace DALRINOR.Entity.Storage {
    public class CustomFieldHelperBase {
        /// <summary>
        /// Forwards to the shared context held by EntityStorageManager, so the old and new access
        /// paths reach the same object.
        /// </summary>
        [Obsolete("Use EntityStorageManager")]
        public static CustomFieldDBContext CustomFields => EntityStorageManager.CustomFieldDBContext;
    }

    /// <summary>
    /// The debugger evaluates Count for this display, which enumerates the custom columns through
    /// CustomFieldsDBSet.
    /// </summary>
    [DebuggerDisplay("Entity={CustomFieldsDBSet.EntityInitializer.Table.Schema}.{CustomFieldsDBSet.EntityInitializer.Table.Name}, Count={Count}")]
    public class CustomFieldHelper<T> : CustomFieldHelperBase, ICustomFieldHelper where T : IEntityModel, new() {
        /// <summary>
        /// Static inside a generic class, so each closed T has its own registry. Both
        /// GetCustomFieldHelper overloads search it by table under a lock, and the constructor adds
        /// to it. Nothing in this class removes entries.
        /// </summary>
        private static readonly List<CustomFieldHelper<T>> _CreatedHelpers = new List<CustomFieldHelper<T>>();
        private readonly DBSetInternal<T> _OwnerDBSet;
        private readonly ISQLLanguageService _LanguageService;

        public IDBSet HostDBSet {
            get {
                return _OwnerDBSet;
            }
        }

        /// <summary>
        /// Private, and reached only from the GetCustomFieldHelper overloads, which call it while
        /// holding the lock on _CreatedHelpers.
        /// </summary>
        private CustomFieldHelper(DBSetInternal<T> ownerDBSet, ISQLLanguageService languageService) {
            Trace.WriteLine("CustomFieldHelper Created For Type: " + typeof(T).FullName);
            _OwnerDBSet = ownerDBSet;
            _LanguageService = languageService;

            // The store is created only when all three hold: the owner set uses a different
            // connection string from the custom-field context, that context does not exist yet,
            // and the owner's implementation is not None. When the connection strings match, the
            // existence check is not made at all.
            if (_OwnerDBSet.ConnectionProvider.ADONETConnectionString != EntityStorageManager.CustomFieldDBContext.ConnectionProvider.ADONETConnectionString &&
                !(EntityStorageManager.CustomFieldDBContext.Exists()) && _OwnerDBSet.ConnectionProvider.Implementation != SqlImplementation.None) {
                var dbcontextm = new DBContextManager(EntityStorageManager.CustomFieldDBContext, languageService);
                dbcontextm.EnsureDBContextExists();
            }

            // Each helper subscribes to the static event, so one apply on any helper of T makes
            // every helper of T, including this one, reinitialize its custom-field set with no
            // transaction.
            InstanceColumnsChanged += (sender, args) => {
                Trace.WriteLine("Consistency Handler Called For Type: " + typeof(T).FullName);
                CustomFieldsDBSet.ReInitialize((DbTransaction)null);
            };

            if (_CreatedHelpers.Count != 0) {
                // Tables are compared with the == operator of the table attribute type, the same
                // test the lookup in GetCustomFieldHelper uses.
                var possibleDuplicate = _CreatedHelpers.Any(cust => cust.HostDBSet.EntityInitializer.Table == ownerDBSet.EntityInitializer.Table);

                if (possibleDuplicate) {
                    var errorMessage = "There should only be one custom helper per type and table: " + typeof(T).FullName + " with table " +
                                        ownerDBSet.EntityInitializer.Table.Schema + "." + ownerDBSet.EntityInitializer.Table.Name + ".";
                    throw new Exception(errorMessage);
                }
            }
            _CreatedHelpers.Add(this);
        }
        /// <remarks>
        /// This obsolete method uses the connection provider language service therefore, will not receive a language service suplied by the DBSet.
        /// This means it is best to avoid this method  unless the language service will alredy be set correctly, such as in plugins.
        /// </remarks>
        [Obsolete("Use LanguageService implementation")]
        public static CustomFieldHelper<T> GetCustomFieldHelper(DBSetInternal<T> ownerDBSet) {
            // A direct cast, so a provider whose language service is not an ISQLLanguageService
            // throws InvalidCastException here instead of yielding null.
            var languageService = (ISQLLanguageService)ownerDBSet.ConnectionProvider.LanguageService;

            CustomFieldHelper<T> h = null;

            // The lock is taken on the shared helper list, so calls that pass different set
            // objects for the same table wait for each other and make one helper.
            lock (_CreatedHelpers) {
                h = _CreatedHelpers.FirstOrDefault(cust => cust.HostDBSet.EntityInitializer.Table == ownerDBSet.EntityInitializer.Table);
                if (h == null) {
                    h = new CustomFieldHelper<T>(ownerDBSet, languageService);
                }
            }
            return h;
        }

        public static CustomFieldHelper<T> GetCustomFieldHelper(DBSetInternal<T> ownerDBSet, ISQLLanguageService languageService) {
            CustomFieldHelper<T> h = null;

            lock (_CreatedHelpers) {
                // The lookup is by table only, so a later call for the same table returns the
                // first helper. In that case the ownerDBSet and languageService passed to it are
                // ignored.
                h = _CreatedHelpers.FirstOrDefault(cust => cust.HostDBSet.EntityInitializer.Table == ownerDBSet.EntityInitializer.Table);
                if (h == null) {
                    h = new CustomFieldHelper<T>(ownerDBSet, languageService);
                }
            }
            return h;
        }

        public int Count {
            get {
                // Enumerates the column list on every call and needs CustomFieldsDBSet to be
                // assigned.
                return CustomFieldsDBSet.CustomColumns.Count();
            }
        }

        /// <summary>
        /// Assigned from outside this class. HasCustomFields, Count, HasCustomField and every apply
        /// path read it.
        /// </summary>
        private ICustomFieldsDBSet _CustomFieldsDBSet;

        public ICustomFieldsDBSet CustomFieldsDBSet {
            get {
                return _CustomFieldsDBSet;
            }
            set {
                _CustomFieldsDBSet = value;
            }
        }

        public bool HasCustomFields {
            get {
                // Only tests whether a set has been assigned, not whether it holds any columns.
                return CustomFieldsDBSet != null;
            }
        }

        /// <summary>
        /// One event per closed T, shared by all helpers of that T; OnInstanceColumnsChanged raises
        /// it with a null sender.
        /// </summary>
        private static event EventHandler InstanceColumnsChanged;

        public async Task EditCustomFields() {
            try {
                if (!HasCustomFields) {
                    throw new NotImplementedException("Custom fields are not available for this type.");
                }
                var ta = CustomFieldsDBSet.EntityInitializer.Table;
                // Loads every record for this schema and table, inactive ones included, and
                // filters in memory after Retrieve. AddCustomField, by contrast, keeps only active
                // ones.
                var colsdb = EntityStorageManager.CustomFieldDBContext.CustomColumns.Retrieve().Where(cc => cc.Table == ta.Name && cc.Schema == ta.Schema);
                var cols = new ObservableCollection<CustomColumn>(colsdb);

                foreach (CustomColumn cu in cols) {
                    // A delete request on an existing column applies the whole list at once
                    // instead of waiting for the list dialog to close.
                    cu.DeleteRequested += (sender, args) => ApplyCustomFieldChanges(cols, ta);
                }
                // The add command builds a column flagged IsNew, attaches the storage context and
                // runs the edit loop. Its can-execute always returns true, and its errors are
                // displayed instead of propagated.
                var cmd0 = new WinCommand(
                                          async (o) => {
                                              try {
                                                  var newCol = new CustomColumn {
                                                      IsNew = true
                                                  };
                                                  newCol.InitializeStorageContext(EntityStorageManager.CustomFieldDBContext);
                                                  await ShowCustomColumnEditWindow(newCol, cols);
                                              }
                                              catch (Exception ex) {
                                                  PortableUtils.DisplayException(ex);
                                              }
                                          }, (o) => {
                                              return true;
                                          });
                var clvm = new ModelListViewModel<CustomColumn>(cols, cmd0);
                var res = await UIHelper.EditModelList("Edit " + _OwnerDBSet.EntityInitializer.Type.DisplayName() + " Custom Fields", clvm);
            }
            catch (Exception ex) {
                PortableUtils.DisplayException(ex);
            }
        }

        /// <summary>
        /// Reopens the item editor until the name passes CanAddColumn or the user leaves with
        /// anything other than OK or Apply. For example, a duplicate name shows a warning and
        /// reopens the editor; a later Cancel returns Cancel and leaves the collection unchanged.
        /// </summary>
        private async Task<DialogResult> ShowCustomColumnEditWindow(CustomColumn customCol, ObservableCollection<CustomColumn> columnCollection) {
            DialogResult res = DialogResult.Cancel;
            var isValidOrCancelled = false;
            while (!isValidOrCancelled) {
                var itemres = await UIHelper.EditItem(customCol);
                res = itemres;
                if (res == DialogResult.OK || res == DialogResult.Apply) {
                    if (CanAddColumn(columnCollection, customCol, out string reason)) {
                        // Schema and table are copied from the custom-field set only after
                        // validation, so the stored record belongs to that table.
                        customCol.Schema = CustomFieldsDBSet.EntityInitializer.Table.Schema;
                        customCol.Table = CustomFieldsDBSet.EntityInitializer.Table.Name;
                        // The column joins the collection before the apply, because the apply
                        // writes the whole collection.
                        columnCollection.Add(customCol);
                        isValidOrCancelled = true;
                        // A failed apply takes the column out of the list again and reports it as
                        // not added.
                        if (!ApplyCustomFieldChanges(columnCollection, CustomFieldsDBSet.EntityInitializer.Table)) {
                            columnCollection.Remove(customCol);
                            res = DialogResult.Cancel;
                        }
                        customCol.DeleteRequested += (sender, args) => {
                            ApplyCustomFieldChanges(columnCollection, CustomFieldsDBSet.EntityInitializer.Table);
                        };
                    }
                    else {
                        // The reason comes from CanAddColumn. For an empty name it is the
                        // empty-name message; otherwise it is the message of the last check that
                        // failed.
                        var message = "Column name is invalid for " + _OwnerDBSet.EntityInitializer.Type.DisplayName() + "." + Environment.NewLine;
                        message += reason + Environment.NewLine + "Please change the field name in order to save the new field.";
                        UIHelper.MessageBox.Show(message, "Invalid Column Name",
                            MessageHelpers.MessageBoxButtons.OK, MessageHelpers.MessageBoxIcon.Warning);
                    }
                }
                else {
                    isValidOrCancelled = true;
                }
            }

            return res;
        }

        public async Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false) {
            // Seeds a new column whose display name is seedName and attaches it to the
            // custom-field context before the shared add path runs.
            var col = new CustomColumn(true) { DisplayName = seedName };
            col.InitializeStorageContext(EntityStorageManager.CustomFieldDBContext);
            return await AddCustomField(col, noInterface);
        }

        public async Task<ICustomColumn> AddCustomField(ICustomColumn newColumn, bool noInterface = false) {
            try {
                // Setting IsNew makes the apply create this record and include the column in the
                // alter script.
                newColumn.IsNew = true;
                var customFieldsTA = CustomFieldsDBSet.EntityInitializer.Table;
                var colsdb = EntityStorageManager.CustomFieldDBContext.CustomColumns.Retrieve().Where(cc => cc.Table == customFieldsTA.Name
                                                                                                   && cc.Schema == customFieldsTA.Schema && cc.IsActive);
                var cols = new ObservableCollection<CustomColumn>(colsdb);
                if (!noInterface) {
                    // A direct cast, so an ICustomColumn that is not a CustomColumn throws here
                    // and is wrapped by the catch below.
                    var itemres = await ShowCustomColumnEditWindow((CustomColumn)newColumn, cols);
                    var res = itemres;
                    if (res == DialogResult.OK || res == DialogResult.Apply) {
                        // On OK or Apply the edit window has already applied the new column and
                        // cleared its IsNew flag. This second apply finds nothing new or deleted,
                        // so it rewrites the records without an alter script and raises the change
                        // events again.
                        ApplyCustomFieldChanges(cols, customFieldsTA);
                        return newColumn;
                    }
                }
                else {
                    // This path skips CanAddColumn and does not fill Schema or Table from the set;
                    // the column goes into the list exactly as the caller built it.
                    cols.Add((CustomColumn)newColumn);
                    if (ApplyCustomFieldChanges(cols, customFieldsTA)) {
                        return newColumn;
                    }
                }
            }
            catch (Exception er) {
                // The outer apply displays its own errors and returns false instead of throwing,
                // so this catch mainly receives errors from loading, casting or the dialog.
                throw new Exception("Failed to create the custom field.", er);
            }

            // Reached only when the dialog returns something other than OK or Apply, or the change
            // was not applied, so null means the field was not added.
            return null;
        }

        /// <summary>
        /// Opens its own connection and transaction for one apply. The error is shown to the user
        /// and not rethrown; the result tells whether the change was committed.
        /// </summary>
        private bool ApplyCustomFieldChanges(IList<CustomColumn> cols, TableAttribute customFieldsTA) {
            var applied = false;
            try {
                // Starts empty and is replaced only on a successful commit, so after a failure the
                // changed event reports no new fields.
                IEnumerable<ICustomColumn> newFields = new List<ICustomColumn>();

                using (var dbConnection = CustomFieldsDBSet.ConnectionProvider.CreateConnection()) {
                    dbConnection.Open();
                    using (var dbTransaction = dbConnection.BeginTransaction()) {
                        try {
                            newFields = ApplyCustomFieldChanges(cols, customFieldsTA, dbTransaction);
                            dbTransaction.Commit();
                            applied = true;
                        }
                        catch (Exception e) {
                            dbTransaction.Rollback();
                            PortableUtils.DisplayException(e);
                            UIHelper.MessageBox.Show("Please close the module and reopen it to avoid further errors.");
                        }

                        // Assigned whether or not the commit succeeded. After a rollback the set
                        // holds the list as the transactional overload left it.
                        CustomFieldsDBSet.CustomColumns = cols.ToList();
                    }
                }
                // With DisableInitialize set, neither notification runs. Otherwise both run even
                // after a rollback.
                if (!CustomFieldsDBSet.DisableInitialize) {
                    OnInstanceColumnsChanged(); //Propagate columns changed to all instances using custom fields
                    OnCustomFieldsDefinitionChanged(newFields);
                }
            }
            catch (Exception ex) {
                PortableUtils.DisplayException(ex);
            }
            return applied;
        }


        private IEnumerable<ICustomColumn> ApplyCustomFieldChanges(IList<CustomColumn> cols, TableAttribute customFieldsTA, DbTransaction dbTransaction) {
            try {

                // Every record in the list is updated first; new records are then created and
                // deleted ones removed, all within the one transaction.
                foreach (CustomColumn cc in cols) {
                    EntityStorageManager.CustomFieldDBContext.CustomColumns.Update(cc, dbTransaction);
                }

                // Both lists are materialized with ToList so that later removals from cols do not
                // change them.
                var newCols = cols.Where(col => col.IsNew).ToList(); //To cover updating/deleting existing columns;
                var removedCols = cols.Where(col => col.IsDeleted).ToList();

                foreach (var nc in newCols) {
                    if (nc.CustomType.IsForeignEntity) {
                        // A foreign-entity column gets its lookup table attribute before Create,
                        // so the stored record holds it and CreateTableForLookup can use it after
                        // the alter.
                        nc.LookupTable = nc.CustomType.BuildForeignTableAttribute(customFieldsTA, nc);
                    }
                    EntityStorageManager.CustomFieldDBContext.CustomColumns.Create(nc, dbTransaction);
                }

                foreach (var nc in removedCols) {
                    EntityStorageManager.CustomFieldDBContext.CustomColumns.Delete(nc, dbTransaction);
                }

                // Lookup tables of removed foreign-entity columns are dropped before the
                // custom-field table is altered.
                foreach (var removedLookupField in removedCols.Where(col => col.CustomType.IsForeignEntity)) {
                    RemoveTableForLookup(removedLookupField, dbTransaction);
                }

                // The alter script is built from the entity initializer and the whole list, and
                // only when some column is new or deleted. One new column among unchanged ones
                // runs one script; a list with only renamed display names runs none.
                if (cols.Any(col => col.IsDeleted || col.IsNew)) {
                    var script = _LanguageService.CreateAlterTable(CustomFieldsDBSet.EntityInitializer, cols);
                    try {
                        DALUtils.Inline.ExecuteNonQuery(dbTransaction, script);
                    }
                    catch (Exception e) {
                        // The table key and full script text are included so a failing statement
                        // can be identified. The outer method rolls back on this exception.
                        throw new Exception("Failed to alter the custom field table: " + CustomFieldsDBSet.EntityInitializer.TableKey + " in script '" + script + "'", e);
                    }
                }

                // Lookup tables for new columns are created after the alter has run.
                foreach (var newLookupField in newCols.Where(col => col.CustomType.IsForeignEntity)) {
                    CreateTableForLookup(newLookupField, dbTransaction);
                }
                // Handlers receive the same transaction, so their writes commit or roll back
                // together with the schema change.
                OnCustomFieldsDefinitionChanging(newCols, removedCols, dbTransaction);
                //Update here because the event will update the model collection and remove the newly and removed already processed fields!
                foreach (var removedReColumn in removedCols) {
                    cols.Remove(removedReColumn);
                }

                foreach (var newReColumn in newCols) {
                    // Clearing IsNew and storing it keeps a later apply on the same list from
                    // creating or altering for this column again.
                    newReColumn.IsNew = false;
                    EntityStorageManager.CustomFieldDBContext.CustomColumns.Update(newReColumn, dbTransaction);
                }

                // Iterates a copy, since removing from cols while enumerating it would fail.
                // Inactive columns leave the in-memory list, but their records remain.
                var colsToFilterOut = cols.ToList();
                foreach (var c in colsToFilterOut) {
                    if (!c.IsActive) {
                        cols.Remove(c);
                    }
                }

                return newCols;
            }
            catch (Exception e) {
                // Any failure is wrapped here and propagates to the outer overload, which rolls
                // back and displays it.
                throw new Exception("Failed to create custom field.", e);
            }
        }

        private void CreateTableForLookup(ICustomColumn newLookupField, DbTransaction dbTransaction) {
            // Maps CustomLookupValue onto the column's LookupTable, runs its create script inside
            // the transaction, then inserts the Undefined value row through a set on the same
            // connection provider.
            var lookupValueEI = EntityDBInitializer.GetOrCreate(typeof(CustomLookupValue), _LanguageService, null, newLookupField.LookupTable);
            DALUtils.Inline.ExecuteNonQuery(dbTransaction, lookupValueEI.CreateSqlScript);
            var lookupValueDBSet = new DBSet<CustomLookupValue>(CustomFieldsDBSet.ConnectionProvider, _LanguageService, lookupValueEI);
            ((IDBSetInternal)lookupValueDBSet).Create(dbTransaction, CustomLookupValue.Undefined(null));
        }

        private void RemoveTableForLookup(ICustomColumn removedLookupField, DbTransaction dbTransaction) {
            var lookupTable = removedLookupField.LookupTable;
            // The drop uses the lookup table stored on the removed column, the same one that was
            // built for it when it was created.
            var lookupValueEI = EntityDBInitializer.GetOrCreate(typeof(CustomLookupValue), _LanguageService, null, lookupTable);

            DALUtils.Inline.ExecuteNonQuery(dbTransaction, lookupValueEI.DropSqlScript);
        }

        /// <summary>
        /// Raised inside the open transaction before commit; CustomFieldsDefinitionChanged is
        /// raised after the outer apply finishes.
        /// </summary>
        public event EventHandler<CustomFieldsDefinitionChangingEventArgs> CustomFieldsDefinitionChanging;

        /// <summary>
        /// Forwards to an instance backing event, so only subscribers of this helper hear it,
        /// unlike the static InstanceColumnsChanged.
        /// </summary>
        public event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged {
            add {
                PrivateCustomFieldsDefinitionChanged += value;
            }

            remove {
                PrivateCustomFieldsDefinitionChanged -= value;
            }
        }

        private event EventHandler<CustomFieldsDefinitionChangedEventArgs> PrivateCustomFieldsDefinitionChanged;

        private bool CanAddColumn(IList<CustomColumn> columnCollection, ICustomColumn customCol, out string reason) {
            // An empty name returns at once. Otherwise all three checks run, valid stays false
            // once any of them matches, and reason holds the message of the last match.
            var valid = !customCol.DisplayName.IsNullOrEmpty();
            if (!valid) {
                reason = "Column name cannot be empty.";
                return valid;
            }
            reason = "";
            var columnAttributesKeys = _OwnerDBSet.EntityInitializer.ColumnAttributes.Keys;
            foreach (PropertyInfo n in columnAttributesKeys) {
                // Compares the display name with each mapped property's display name.
                if (customCol.DisplayName == n.DisplayName()) {
                    valid = false;
                    reason = "Column name cannot be a duplicate of built in column names.";
                }
            }
            foreach (var rr in _OwnerDBSet.EntityInitializer.RelationshipResolvers) {
                if (rr.RelData.HasForeignColumnsInHostTable) {
                    foreach (var rr2 in rr.RelData.RelationshipColumns) {
                        // This check compares Name, not DisplayName, with the relationship columns
                        // stored in the host table.
                        if (customCol.Name == rr2.Name) {
                            valid = false;
                            reason = "Column name cannot be a duplicate of built in column names.";
                        }
                    }
                }
            }
            foreach (CustomColumn cu in columnCollection) {
                // Compares against the list being edited. From EditCustomFields that list includes
                // inactive columns, so their names are refused too; from AddCustomField it holds
                // only active ones.
                if (cu.DisplayName == customCol.DisplayName) {
                    valid = false;
                    reason = "Column name cannot be a duplicate of built in column names.";
                }
            }

            return valid;
        }

        /// <summary>
        /// Raises both notifications with an empty new-column list and does no database work.
        /// Unlike the apply path, it does not check DisableInitialize.
        /// </summary>
        public void CallCustomFieldUpdateTriggers() {
            OnInstanceColumnsChanged(); //Propagate columns changed to all instances using custom fields

            var newcols = new List<CustomColumn>();
            OnCustomFieldsDefinitionChanged(newcols);
        }

        public bool HasCustomField(PropertyInfo propi, out ICustomColumn cust) {
            // A property matches only when both its name and its type equal the column's
            // PropertyName and the ImitationType of its custom type.
            cust = CustomFieldsDBSet.CustomColumns.FirstOrDefault(cc => propi.Name == cc.PropertyName && propi.PropertyType == cc.CustomType.ImitationType);
            return cust != null;
        }

        protected virtual void OnCustomFieldsDefinitionChanged(IEnumerable<ICustomColumn> newCols) {
            PrivateCustomFieldsDefinitionChanged?.Invoke(this, new CustomFieldsDefinitionChangedEventArgs(newCols));
        }

        protected virtual void OnCustomFieldsDefinitionChanging(IEnumerable<ICustomColumn> newColumns, IEnumerable<ICustomColumn> removedColumns, DbTransaction dbTransaction) {
            CustomFieldsDefinitionChanging?.Invoke(this, new CustomFieldsDefinitionChangingEventArgs(newColumns, removedColumns, dbTransaction, this));
        }

        private static void OnInstanceColumnsChanged() {
            // Static, so the sender is null, and every subscribed helper of this T receives the
            // call.
            InstanceColumnsChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
