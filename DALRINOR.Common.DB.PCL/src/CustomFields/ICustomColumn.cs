/*
 * Declares one user-defined column on an entity table: its names, owning table and schema, custom
 * type, SQL type, a lookup table, lifecycle flags and the commands that act on it. It joins entity
 * identity from IEntityModel, a display string and change notification from IDisplayModel, and
 * equality with other columns, so implementations can sit in bound collections and be matched
 * against each other. Browsable(false) keeps the commands, attribute and type members out of
 * property grids, while the naming and description members stay visible there.
 */
using DALRINOR.Common.PCL;
using System;
using System.ComponentModel;
using System.Data;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    public interface ICustomColumn : IEntityModel
		,IDisplayModel, INotifyPropertyChanged, IEquatable<ICustomColumn>
    {
        string AbbreviatedName
        {
            get;
            set;
        }

        [Browsable(false)]
        ICTTCommand ArchiveCommand { get; }

        [Browsable(false)]
        ColumnAttribute Attribute
        {
            get;
        }

        DateTime CreatedDate
        {
            get;
            set;
        }

        [Browsable(false)]
        ICustomType CustomType
        {
            get;
            set;
        }

        [Browsable(false)]
        System.Collections.Generic.IEnumerable<ICustomType> CustomTypeLookup
        {
            get;
        }

        SqlDbType DbType
        {
            get;
        }

        /// <summary>
        /// Command for deleting this custom column
        /// </summary>
        [Browsable(false)]
        ICTTCommand DeleteCommand { get; }

        string Description
        {
            get;
            set;
        }

        string DisplayName
        {
            get;
            set;
        }

        string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Active - is not archived, is not deleted
        /// </summary>
        bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Only a getter is declared here, unlike IsDeleted and IsNew; ArchiveCommand and
        /// UnArchiveCommand are the members shown that relate to archiving.
        /// </summary>
        bool IsArchived { get; }

        bool IsDeleted
        {
            get;
            set;
        }

        bool IsNew
        {
            get;
            set;
        }

        [Browsable(false)]
        TableAttribute LookupTable
        {
            get;
            set;
        }

        string LookupTableName
        {
            get;
            set;
        }

        string LookupTableSchema
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        bool NotArchived { get; }
        string Schema
        {
           get;
            set;
        }

        bool ShowArchiveCommand { get; }

        bool ShowDeleteCommand { get; }

        string Table
        {
            get;
            set;
        }

        /// <summary>
        /// Command for unarchiving this custom column
        /// </summary>
        [Browsable(false)]
        ICTTCommand UnArchiveCommand { get; }

        event EventHandler DeleteRequested;

        /// <summary>
        /// Redeclared beside IEquatable&lt;ICustomColumn&gt;; columns that compare equal must
        /// return the same hash code, or lookups in dictionaries and hash sets will miss them.
        /// </summary>
        int GetHashCode();

        void SetValue(IInstanceDataEntity entity, Object value);

        /// <summary>
        /// Random value for this entity
        /// </summary>
        /// <returns></returns>
        Object RandomValue(ICustomEntityInstance entityInstance);
    }
}
