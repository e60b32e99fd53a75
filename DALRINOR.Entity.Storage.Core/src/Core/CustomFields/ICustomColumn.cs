/*
 * Declares a user-defined column. It covers the column's names and description, its owning table
 * and schema, a custom type chosen from a lookup of types, an optional lookup table, and its SQL
 * type. It also covers active, new, deleted and archived flags, along with commands to archive,
 * unarchive and delete it. Because it extends IEntityModel, it carries an ID and a Guid, raises
 * property-change notifications and can be compared with other columns for equality. Members
 * marked Browsable(false) stay hidden from property grids.
 */
using DALRINOR.Entity.Core;
using System;
using System.ComponentModel;
using System.Data;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomColumn : IEntityModel, IDisplayModel, INotifyPropertyChanged, IEquatable<ICustomColumn>
    {
        string AbbreviatedName { get; set; }

        [Browsable(false)]
        ICTTCommand ArchiveCommand { get; }

        [Browsable(false)]
        ColumnAttribute Attribute { get; }

        DateTime CreatedDate { get; set; }


        [Browsable(false)]
        ICustomType CustomType { get; set; }

        [Browsable(false)]
        System.Collections.Generic.IEnumerable<ICustomType> CustomTypeLookup { get; }

        SqlDbType DbType { get; }

        [Browsable(false)]
        ICTTCommand DeleteCommand { get; }

        string Description { get; set; }


        string DisplayName { get; set; }

        int GetHashCode();

        string PropertyName { get; set; }

        bool IsActive { get; set; }
        bool IsArchived { get; }


        bool IsDeleted { get; set; }

        bool IsNew { get; set; }

        [Browsable(false)]
        TableAttribute LookupTable { get; set; }

        string LookupTableName { get; set; }

        string LookupTableSchema { get; set; }

        string Name { get; set; }

        bool NotArchived { get; }

        string Schema { get; set; }

        bool ShowArchiveCommand { get; }

        bool ShowDeleteCommand { get; }

        string Table { get; set; }

        [Browsable(false)]
        ICTTCommand UnArchiveCommand { get; }

        /// <summary>
        /// Writes a value for this column onto an entity that holds instance data.
        /// </summary>
        void SetValue(IInstanceDataEntity entity, object value);

        /// <summary>
        /// Declared as a plain EventHandler, so listeners get only the sender and empty event
        /// arguments.
        /// </summary>
        event EventHandler DeleteRequested;
    }
}
