/*
 * Builds the table layout for a database view from an entity initializer. The entity's own columns
 * whose properties carry attribute T form the FROM table. Entities reached through relationships,
 * and each base initializer up the inheritance chain, are walked recursively into the inner-join
 * list, and each brings its own T-marked columns. The public getters run the lazy Initialize
 * before returning anything.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    public abstract class ViewInitializer : SQLInitializer
    {
        /// <summary>
        /// The getter runs EnsureInitialized, so the table is built before it is read.
        /// </summary>
        public JoinTable FromTable
        {
            get
            {
                EnsureInitialized();
                return _FromTable;
            }
            protected set { _FromTable = value; }
        }

        private JoinTable _FromTable;

        /// <summary>
        /// Unlike the other properties, reading this does not run EnsureInitialized.
        /// </summary>
        public IEnumerable<ColumnAttribute> IncludedColumns { get; protected set; }

        public List<JoinTable> InnerJoinedEntities
        {
            get
            {
                EnsureInitialized();
                return _InnerJoinedEntities;
            }
        }

        public List<JoinTable> LeftJoinedEntities
        {
            get
            {
                EnsureInitialized();
                return _LeftJoinedEntities;
            }
        }

        public List<SelectField> SelectFields
        {
            get
            {
                EnsureInitialized();
                return _SelectFields;
            }
        }

        /// <summary>
        /// These are protected so a subclass's Initialize can add to the lists the getters expose;
        /// readonly keeps each list instance fixed.
        /// </summary>
        protected readonly List<JoinTable> _InnerJoinedEntities = new List<JoinTable>();
        protected readonly List<JoinTable> _LeftJoinedEntities = new List<JoinTable>();

        private readonly List<SelectField> _SelectFields = new List<SelectField>();

        /// <summary>
        /// Stands for one table in the view: the initializer for its entity, optionally the
        /// initializer it is joined against, and the fields selected from it.
        /// </summary>
        public class JoinTable
        {
            public List<SelectField> SelectFields { get; } = new List<SelectField>();

            public JoinTable(EntityDBInitializer initializer, EntityDBInitializer foreignInitializer, IRelationshipResolver foreignRelationship)
            {
                Initializer = initializer;
                ForeignRelationship = foreignRelationship;
                ForeignInitializer = foreignInitializer;
            }

            public JoinTable(EntityDBInitializer initializer)
            {
                Initializer = initializer;
            }

            /// <summary>
            /// This is used for joined tables, where ForeignInitializer holds the table this one
            /// joins to rather than the table's own initializer.
            /// </summary>
            public JoinTable(IEntityDBInitializer initializer, IEntityDBInitializer foreignInitializer)
            {
                Initializer = initializer;
                ForeignInitializer = foreignInitializer;
            }

            public IEntityDBInitializer ForeignInitializer { get; }

            public IRelationshipResolver ForeignRelationship { get; }

            public IEntityDBInitializer Initializer { get; }

            public void AddProperty(PropertyInfo pi, ColumnAttribute colAttr, string displayName, IEnumerable<DBViewArgument> arguments)
            {
                SelectFields.Add(new SelectField(pi, colAttr, displayName, arguments));
            }

            public void AddProperty(SelectField selectField)
            {
            }
        }

        /// <summary>
        /// Stands for one column chosen for the view, holding the property it maps, a display label
        /// and the view arguments taken from the marking attribute.
        /// </summary>
        public class SelectField
        {
            private readonly string _DisplayName;

            public SelectField(PropertyInfo propertyInfo, ColumnAttribute column, string displayName, IEnumerable<DBViewArgument> arguments)
            {
                PropertyInfo = propertyInfo;
                Column = column;
                _DisplayName = displayName;
                Arguments = arguments;
            }

            public IEnumerable<DBViewArgument> Arguments { get; }

            public ColumnAttribute Column { get; }

            /// <summary>
            /// An empty display name falls back to the column name, so "" with a column named
            /// "Price" shows "Price"; a null display name is returned as null.
            /// </summary>
            public string DisplayName => _DisplayName == "" ? Column.Name : _DisplayName;

            public int Order { get; private set; }
            public PropertyInfo PropertyInfo { get; }
        }
    }

    /// <summary>
    /// T is the attribute that marks which entity properties appear in this view.
    /// </summary>
    public class ViewInitializer<T> : ViewInitializer
        where T : Attribute, IDBViewInitializerAttribute<T>
    {
        private readonly EntityDBInitializer _Initializer;

        public ViewInitializer(EntityDBInitializer initializer)
        {
            _Initializer = initializer;
        }

        protected override void Initialize()
        {
            List<SelectField> tableProperties = new List<SelectField>();

            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> kvp in _Initializer.ColumnAttributes)
            {
                PropertyInfo propInfo = kvp.Key;
                // Only properties carrying T, including declarations it inherits, become selected
                // fields; the entity's other mapped columns are left out of the view.
                T attr = propInfo.GetCustomAttribute<T>(true);
                if (attr != null)
                {
                    tableProperties.Add(new SelectField(propInfo, kvp.Value, attr.DisplayName, attr.Arguments));
                }
            }

            var fromTable = new JoinTable(_Initializer);

            fromTable.SelectFields.AddRange(tableProperties);
            FromTable = fromTable;

            // Each directly related entity starts a recursive walk, with the view's own entity as
            // the table it joins to.
            foreach (IRelationshipResolver relationshipResolver in _Initializer.RelationshipResolvers)
            {
                InitializeEntityLayer(_InnerJoinedEntities, _LeftJoinedEntities, relationshipResolver.ForeignInitializer, _Initializer);
            }
            // Next the inheritance chain is climbed: with Derived, Base and Root, Base joins to
            // Derived and Root joins to Base, and each layer also walks its own relationships.
            IEntityDBInitializer baseInitializer = _Initializer.BaseInitializer;
            IEntityDBInitializer relationshipInitializer = _Initializer;

            // The walk stops at the first initializer whose BaseInitializer is null.
            while (baseInitializer != null)
            {
                InitializeEntityLayer(_InnerJoinedEntities, _LeftJoinedEntities, baseInitializer, relationshipInitializer);
                relationshipInitializer = baseInitializer;
                baseInitializer = baseInitializer.BaseInitializer;
            }
        }

        /// <summary>
        /// Adds one inner-joined table for initializer, joined to relatedInitializer, then recurses
        /// depth first into that entity's relationships.
        /// </summary>
        private void InitializeEntityLayer(List<JoinTable> innerJoinedEntities, List<JoinTable> leftJoinedEntities, IEntityDBInitializer initializer, IEntityDBInitializer relatedInitializer)
        {
            var tableProperties = new List<SelectField>();

            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> kvp in initializer.ColumnAttributes)
            {
                PropertyInfo propInfo = kvp.Key;
                T attr = propInfo.GetCustomAttribute<T>(true);
                if (attr != null)
                {
                    tableProperties.Add(new SelectField(propInfo, kvp.Value, attr.DisplayName, attr.Arguments));
                }
            }

            var joinTable = new JoinTable(initializer, relatedInitializer);

            joinTable.SelectFields.AddRange(tableProperties);
            // The table is added before recursing, so a relationship that leads back to a table
            // already in the list is skipped by the check below instead of looping.
            innerJoinedEntities.Add(joinTable);

            foreach (IRelationshipResolver foreignRelationship in initializer.RelationshipResolvers)
            {
                // Initializers are compared by reference, so a table counts as present only when
                // the same initializer instance was already added.
                if (innerJoinedEntities.Any(jt => jt.Initializer == foreignRelationship.ForeignInitializer))
                {
                    // When two tables reference the same third table we would be adding too many tables to our inner joined query.
                    // This check prevents this from happening by ensuring we skip adding the 3rd table a second time. 
                    continue;
                }

                InitializeEntityLayer(innerJoinedEntities, leftJoinedEntities, foreignRelationship.ForeignInitializer, initializer);
            }
        }
    }
}
