/*
 * Maps a lookup value (ID, Description, Abbreviation) to a database table, where the table and
 * schema come from a ForeignLookupAttribute found by reflection on a property that TRedirect
 * names. Reading Values builds a DB set and a Lookup over that table the first time, using the
 * custom field storage context's connection provider. It then passes the Lookup's Refreshed event
 * on as LookupRefreshed. A shared Undefined instance stands for ID 0, and equality compares
 * Description and ID.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using ForeignLookupAttribute = DALRINOR.Common.DB.PCL.Beta.ForeignLookupAttribute;

namespace DALRINOR.Entity.Storage
{
    [DebuggerDisplay("Description={Description}, Abbreviation={Abbreviation}, ID={ID}")]
    public sealed class EntityStorageLookupValue<TRedirect> : LookupValue, IEquatable<EntityStorageLookupValue<TRedirect>>, IEntityModel
           where TRedirect : EntityStorageLookupValue<TRedirect>.IPropertyNameRedirect, new()
    {

        /// <summary>
        /// Implemented by TRedirect to name the type and property whose ForeignLookupAttribute
        /// holds the lookup table's name and schema.
        /// </summary>
        public interface IPropertyNameRedirect
        {
            string PropertyName { get; }
            Type Type { get; }
        }

        private Lookup<EntityStorageLookupValue<TRedirect>> _Values;
        private bool _ListeningToRefreshed;

        private static EntityStorageLookupValue<TRedirect> _Undefined;
        public static EntityStorageLookupValue<TRedirect> Undefined
        {
            get
            {
                // Not threadsafe, but always returns same instance
                var instance = _Undefined;
                if (instance == null)
                {
                    // Two threads can each build an instance here; only the last one assigned
                    // stays in _Undefined.
                    instance = new EntityStorageLookupValue<TRedirect>();
                    instance.ID = 0;
                    instance.Description = "Undefined";
                    instance.Abbreviation = "Undef";
                    _Undefined = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Each read creates a new TRedirect and repeats the reflection lookup, because the result
        /// is not cached.
        /// </summary>
        private ForeignLookupAttribute ForeignLookupAttribute
        {
            get
            {
                var tr = new TRedirect();
                var fa = tr.Type.GetRuntimeProperty(tr.PropertyName).GetCustomAttribute<ForeignLookupAttribute>();
                return fa;
            }
        }
        public System.Collections.Generic.IEnumerable<LookupValue> Values
        {
            get
            {
                // The first read builds the Lookup, and later reads return that same Lookup.
                if (_Values == null)
                {
                    // IncludeCustomFieldsTable is false, so only the foreign lookup table is
                    // mapped and its custom field table is left out.
                    var ta = new TableAttribute(this.ForeignLookupAttribute.Table, this.ForeignLookupAttribute.Schema) { IncludeCustomFieldsTable = false };
                    // A DBSet assigned before the first read is reused, and only a missing one is
                    // created from the storage context.
                    if (this.DBSet == null)
                    {
                        var langService = (ISQLLanguageService)StorageContext.ConnectionProvider.LanguageService;
                        // Passes the attribute's table as the custom table, so this closed generic
                        // type maps to the foreign table rather than to a table derived from its
                        // own name.
                        var dbInitializer = EntityDBInitializer.GetOrCreate(typeof(EntityStorageLookupValue<TRedirect>), langService, customtableAttribute: ta);
                        this.DBSet = new DBContextSet<EntityStorageLookupValue<TRedirect>>(StorageContext.ConnectionProvider, langService, dbInitializer);
                    }
                    _Values = new Lookup<EntityStorageLookupValue<TRedirect>>(this.DBSet);
                    // The flag records the subscription so the else branch can subscribe again if
                    // the flag is cleared.
                    _Values.Refreshed += OnRefreshed;
                    _ListeningToRefreshed = true;
                }
                else if (!_ListeningToRefreshed)
                {
                    // DBSet's events may be cleared after query with that events was executed. So we need to set it on every get.
                    _Values.Refreshed += OnRefreshed;
                    _ListeningToRefreshed = true;
                }

                return _Values;
            }
        }

        public event EventHandler LookupRefreshed;

        /// <summary>
        /// Raises LookupRefreshed with this instance as the sender.
        /// </summary>
        private void OnRefreshed()
        {
            LookupRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches the EventHandler signature so it can be attached to Refreshed, then forwards to
        /// the parameterless overload.
        /// </summary>
        private void OnRefreshed(object sender, EventArgs e)
        {
            OnRefreshed();
        }

        string _Abbreviation = "";

        /// <summary>
        /// The overrides only add mapping attributes and pass reads and writes straight to the
        /// base. The identity column means the database assigns the ID.
        /// </summary>
        [Key, Identity(true), Column("ID", SqlDbType.Int), Browsable(false)]
        public override int ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }
        public bool IsDatabaseStateInitialized { get; }
        public void DatabaseStateInitialized() { }
        [Column("Description", SqlDbType.VarChar, 100), StringLength(100, MinimumLength = 1)]
        public override string Description
        {
            get { return base.Description; }
            set { base.Description = value; }
        }
        [Browsable(true), Column("Abbreviation", SqlDbType.VarChar, 20), DisplayName("Abbreviation"), Description(@"Short abbreviation for reports, max 20 characters.  Abbreviation will be applied to empty name and description."), Display(Order = 3), StringLength(20, MinimumLength = 0)]
        public string Abbreviation { get { return _Abbreviation; } set { _Abbreviation = value; OnPropertyChanged(nameof(Abbreviation)); } }
        public string Guid { get; set; } = "";  // With default value so the properties view will group by it, otherwise, is shows as an empty string, which is wrong
        /// <summary>
        /// Returns false for null and ignores Abbreviation and Guid. For example, two instances
        /// with ID 5 and Description "Red" but different abbreviations are equal.
        /// </summary>
        public bool Equals(EntityStorageLookupValue<TRedirect> other)
        {
            return !ReferenceEquals(other, null) && this.Description == other.Description && this.ID == other.ID;
        }
        public string DisplayValue { get; }
        public event EventHandler Saved;
        public IDBSet DBSet { get; set; }
        public bool IsDirty { get; }
        /// <summary>
        /// The custom field storage, which keeps the lookup tables of its entities.
        /// </summary>
        public DALRINOR.Common.DB.PCL.IStorageContext StorageContext => EntityStorageManager.CustomFieldDBContext;
        public bool ShowNonEditWindowFeatures { get; set; }
    }
}
