using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Defines a collection of EntityMirrorLookupValue objects that correspond to T objects in the DBSet
    /// This class must be created by DBSet.Lookup to guarantee the appripriate PagingSql and QuerySql arguments
    /// </summary>
    /// <typeparam name="T">EntityMirrorLookupValue class type</typeparam>
    [DebuggerDisplay("Lookup={LookupName}, Type={TypeName}")]
    public class EntityMirrorLookup<T> : EnhancedLookup<T>, IEquatable<EntityMirrorLookup<T>>
        where T : EntityMirrorLookupValue<T>, IEntityModel, IDatabaseEntity, new()
    {
        #region properties

        /// <summary>
        /// Gets the database set.
        /// </summary>
        /// <value>The database set.</value>
        public IDBSet DBSet { get; }

        /// <summary>
        /// Gets the undefined.
        /// </summary>
        /// <value>The undefined.</value>
        public static T Undefined
        {
            get
            {
                // A new instance is built on every read, so changes to it are not kept.
                var result = new T();
                result.Description = "Undefined";
                // 0 differs from EnhancedLookupValue.DefaultID (-1), which marks unsaved values.
                result.ID = 0;
                return result;
            }
        }

        /// <summary>
        /// Gets the full name of the type.
        /// </summary>
        /// <value>The full name of the type.</value>
        private string TypeName
        {
            get { return typeof(T).FullName; }
        }

        #endregion 

        #region methods

        private static string Format(DBSet<T> dbSet)
        {
            // Finds the description column by mapped column name or by property name. If T has
            // neither, descKVP is the default pair and the next line throws
            // NullReferenceException.
            var descKVP = dbSet.EntityInitializer.ColumnAttributes.FirstOrDefault(kvp => kvp.Value.Name == "Description" || kvp.Key.Name == "Description");
            // The three placeholder texts sort after all other values, then everything else sorts
            // by description. The resulting order is, for example, "Texas", "Unknown",
            // "[Undefined]", "Undefined". The leading space lets this be appended directly to the
            // select text.
            var orderBy = $" ORDER BY CASE WHEN [{descKVP.Value.Name}] = 'Undefined' THEN 2 ELSE 1 END, CASE WHEN [{descKVP.Value.Name}] = '[Undefined]' THEN 2 ELSE 1 END, CASE WHEN [{descKVP.Value.Name}] = 'Unknown' THEN 2 ELSE 1 END, [{descKVP.Value.Name}]";

            return orderBy;
        }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMirrorLookup{T}" /> class.
        /// </summary>
        /// <param name="dbSet">The database set.</param>
        public EntityMirrorLookup(DBSet<T> dbSet)
            : this(dbSet, dbSet.SelectString, Format(dbSet), dbSet.ConnectionProvider)
        {
            DBSet = dbSet;
            Table = "[" + DBSet.EntityInitializer.Table.Schema + "].[" + DBSet.EntityInitializer.Table.Name + "]";
            Refreshed += EntityMirrorLookup_Refreshed;
        }

        void EntityMirrorLookup_Refreshed(object sender, EventArgs e)
        {
            // After each refresh, every item in the collection is pointed at this lookup's DBSet.
            foreach (var item in this)
            {
                item.DBSet = DBSet;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMirrorLookup{T}" /> class.
        /// </summary>
        /// <param name="dbSet">The database set.</param>
        /// <param name="whereClause">The query string (with WHERE clause) where clause.</param>
        protected internal EntityMirrorLookup(DBSet<T> dbSet, string whereClause)
            : this(dbSet, dbSet.SelectString + " " + whereClause, Format(dbSet), dbSet.ConnectionProvider)
        {
            DBSet = dbSet;
            Table = "[" + DBSet.EntityInitializer.Table.Schema + "].[" + DBSet.EntityInitializer.Table.Name + "]";
            Refreshed += EntityMirrorLookup_Refreshed;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMirrorLookup{T}" /> class.
        /// </summary>
        /// <param name="dbSet">The database set.</param>
        /// <param name="selectSql">The sql string.</param>
        /// <param name="orderBySql">The "ORDER BY" clause.</param>
        /// <param name="connectionProvider">The connection provider.</param>
        public EntityMirrorLookup(IDBSet dbSet, string selectSql, string orderBySql, IDBConnectionProvider connectionProvider)
            : base(selectSql, orderBySql, connectionProvider)
        {
            DBSet = dbSet;
            // Table is the bracketed, schema-qualified name. For example, schema dbo and table
            // State give "[dbo].[State]".
            Table = "[" + DBSet.EntityInitializer.Table.Schema + "].[" + DBSet.EntityInitializer.Table.Name + "]";
            Refreshed += EntityMirrorLookup_Refreshed;
        }

        #endregion

        #region EnhancedLookup

        /// <summary>
        /// Defines the table name associated with the Lookup
        /// </summary>
        public override string Table { get; }

        /// <summary>
        /// Ensures the value exists.
        /// </summary>
        /// <param name="value">The value.</param>
        public void EnsureValueExists(T value)
        {
            // Containment is decided by the base collection. Nothing is written when the value is
            // already present.
            if (!Contains(value))
            {
                // Any ID already on the value is overwritten with the highest current ID plus one.
                // For example, IDs 1, 2 and 5 give 6.
                value.ID = this.Select(w => w.ID).MaxOrDefault() + 1;
                DBSet.Create(value);
                // Reloads so the new row appears in the collection and every item gets DBSet
                // again.
                Refresh();
            }
        }

        /// <summary>
        /// Stores a new value through the DBSet and reloads the lookup.
        /// </summary>
        public override T Create(ref T val)
        {
            DBSet.Create(val);
            Refresh();
            return val;
        }

        /// <summary>
        /// Defines a default generic instance of the ModelObject type
        /// This function is used to determine what a new instance of T should look like by
        /// other object related functions
        /// </summary>
        /// <returns></returns>
        public override T Default()
        {
            var value = new T();
            // The new instance carries DBSet so it can be saved through this lookup's set.
            value.DBSet = DBSet;
            return value;
        }

        /// <summary>
        /// Delete an instance of the EnhancedLookup with an underlying store
        /// </summary>
        /// <param name="val"></param>
        public override void Delete(T val)
        {
            // Deletion does not consult IsInUse; LookupValueInUse is the separate check for that.
            DBSet.Delete(val);
            Refresh();
            foreach(var lookupValue in this)
            {
                lookupValue.DBSet = DBSet;
            }
        }

        /// <summary>
        /// Determines if the enhanced lookup value can be deleted
        /// </summary>
        /// <param name="eLookupValue"></param>
        /// <returns></returns>
        public override bool LookupValueInUse(EnhancedLookupValue eLookupValue)
        {
            // Throws InvalidCastException for a value that is not an EntityMirrorLookupValue<T>.
            return ((EntityMirrorLookupValue<T>)eLookupValue).IsInUse();
        }

        /// <summary>
        /// Defines what must be done to update an instance of the EntityMirrorLookup.
        /// </summary>
        /// <param name="val"></param>
        public override void Update(T val)
        {
            // Unlike Create and Delete, an update does not refresh the collection.
            DBSet.Update(val);
        }

        #endregion

        #region object

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public virtual bool Equals(EntityMirrorLookup<T> other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Equality is by DBSet and Table only, so two lookups over the same set and table are
            // equal even with different WHERE clauses.
            if (!Equals(DBSet, other.DBSet))
            {
                return false;
            }
            return string.Equals(this.Table, other.Table);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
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
            // The runtime types must match exactly, so a derived lookup never equals its base
            // type.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((EntityMirrorLookup<T>)obj);
        }

        /// <summary>
        /// Serves as a hash function for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object" />.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ (DBSet != null ? DBSet.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Table != null ? Table.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>Compares two <see cref="EntityMirrorLookup{T}" /> instances.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns></returns>
        public static bool operator ==(EntityMirrorLookup<T> left, EntityMirrorLookup<T> right)
        {
            // Resolves to the static object.Equals: two nulls are equal, one null is not, and
            // otherwise the virtual Equals decides.
            return Equals(left, right);
        }

        /// <summary>
        /// Compares two <see cref="EntityMirrorLookup{T}" /> instances.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns></returns>
        public static bool operator !=(EntityMirrorLookup<T> left, EntityMirrorLookup<T> right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
