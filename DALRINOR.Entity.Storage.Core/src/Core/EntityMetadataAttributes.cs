using System;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Marks a change to the database context that takes place in a given version.
    /// </summary>
    public class DBContextUpdateAttribute : Attribute
    {
        /// <summary>
        /// Kept as the string passed in. It is not parsed or compared here.
        /// </summary>
        public string Version { get; }

        public UpdateType Type { get; }

        /// <summary>
        /// Marks a change to the database context that takes place in a given version.
        /// </summary>
        /// <param name="version">The version this takes place in.</param>
        public DBContextUpdateAttribute(string version, UpdateType type)
        {
            Version = version;
            Type = type;
        }

        public enum UpdateType
        {
            Add,
            Remove
        }
    }


    /// <summary>
    /// Inidicates if the property should be included in a SELECT statement by default or if you are going to explicitly include
    /// it into the select list.
    /// </summary>
    public sealed class DefaultIncludedAttribute : Attribute
    {
        public bool DefaultIncluded { get; } = true;

        public DefaultIncludedAttribute(bool defaultIncluded)
        {
            DefaultIncluded = defaultIncluded;
        }
    }

    /// <summary>
    /// Use this attribute to indicate that a property should have a foreign relationship that is different then what you
    /// can infer from the type. Right now this is used if you need to overide the AttributeColumnName etc. You would
    /// specify a foreign lookup attribute when you want to overide something like the foreign column name to avoid 
    /// naming conflicts or you want to overide the TableName.
    /// </summary>
    public sealed class ForeignAttribute : Attribute
    {
        public enum TableAttributeSource
        {
            ForeignType = 0,
            Property,
            CustomTableProvider
        }

        public TableAttributeSource TableSource { get; }

        [Obsolete("Use the contructor that takes the guid key.")]
        public Relationships Relationship { get; }

        /// <param name="typeWherePropertyIsDefined">The name of the EntityDBInitializer that holds this property.</param>
        /// <param name="propertyInfo">The PropertyInfo of this attributes parent property.</param>
        public TableAttribute GetCustomForeignTable(Type typeWherePropertyIsDefined, PropertyInfo propertyInfo)
        {
            switch (TableSource)
            {
                case TableAttributeSource.Property:
                    return propertyInfo.GetCustomAttribute<TableAttribute>();

                case TableAttributeSource.CustomTableProvider:

                    // CustomTableProvider needs a TableProviderAttribute on the property. Its
                    // class must have a parameterless constructor and implement ITableProvider, or
                    // the cast fails. A new provider is made on every call.
                    var tp = propertyInfo.GetCustomAttribute<TableProviderAttribute>();

                    var provider = (ITableProvider)Activator.CreateInstance(tp.TableProviderClass);

                    return provider.BuildTable(typeWherePropertyIsDefined, propertyInfo);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// By default this value is taken from the [PropertyName]ID. If for some reason you need to 
        /// overide this then specify the name here.
        /// </summary>
        public string OneToOneForeignColumnName { get; set; }

        public string LeafKeyPropertyName { get; set; }

        /// <summary>
        /// What features should this relationship have.
        /// </summary>
        public RelationshipFeature Features { get; set; } = RelationshipFeature.ImportExport | RelationshipFeature.Filter;

        /// <summary>
        /// If the schema is initialized and the foreign key does not exist it will be created.
        /// </summary>
        public bool CreateForeignKey { get; set; } = true;

        /// <summary>
        /// What actions will be allowed on this relationship.
        /// </summary>
        public RelationalAction Actions { get; set; } = RelationalAction.Create | RelationalAction.Retrieve | RelationalAction.Update |
                                                        RelationalAction.Delete;

        /// <summary>
        /// This will be used to create a relationship.
        /// </summary>
        /// <param name="relationship"></param>
        /// <param name="tableSource"></param>
        [Obsolete("All refernces to the Relationships enum should be removed and convert to using the strategy for all functions and behaviors.")]
        public ForeignAttribute(Relationships relationship, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            Relationship = relationship;
            // Only this constructor marks the relationship as the default one.
            IsDefaultRelationship = true;
        }


        /// <summary>
        /// Indicates that this prop defines a relationship that the service object type does not explicitly
        /// know about. Use this if you need to overide names or if the PropertyType is an interface or if you
        /// are accessing a custom relationship.
        /// </summary>
        /// <param name="relationshipTypeIdentifier"></param>
        /// <param name="tableSource"></param>
        [Obsolete("Switch to using the string, string, TableNameSource constructor and pass in the PropertyName + the string 'ID' as the relationshipName.")]
        public ForeignAttribute(string relationshipTypeIdentifier, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            RelationshipIdentifier = relationshipTypeIdentifier;
            IsDefaultRelationship = false;
        }

        public ForeignAttribute(string relationshipTypeIdentifier, string relationshipName, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            RelationshipIdentifier = relationshipTypeIdentifier;
            IsDefaultRelationship = false;
            RelationshipName = relationshipName;
        }

        public string RelationshipIdentifier { get; }

        public bool IsDefaultRelationship { get; }

        public string RelationshipName { get; set; }

        public static class Rel
        {
            /// <summary>
            /// Has the same flags as the default value of Features.
            /// </summary>
            public const RelationshipFeature ALL = RelationshipFeature.ImportExport | RelationshipFeature.Filter;

            public const RelationshipFeature ANNOTION_FILTER_REPORTS = RelationshipFeature.Filter;
        }

        [Flags]
        public enum RelationshipFeature
        {
            None = 1,
            Reports = 2,
            Annotation = 4,
            ImportExport = 8,
            Filter = 22,
        }

        [Flags]
        public enum RelationalAction
        {
            Create = 1,
            Retrieve = 2,
            Update = 4,
            Delete = 8,
        }


        [Obsolete("Rely on strategies based on the type.")]
        public enum Relationships
        {
            Undefined = 0,
            OneToOne,
            OneToManyLeaf,
            OneToManyJunction,
            ManyToMany,
            OneToOneLeaf
        }
    }

    /// <summary>
    /// This attribute can be used to say where the table resolver should resolve the table from. For example if you want to resolve
    /// the default relationship for a type that is defined and cannot edit and then be able to define the name of the table instead
    /// of getting the table name from the model type. This is where this attribute comes in. You specify the TableProviderClass to 
    /// give the resolver partial a class that will implement the interface that is supplied in one of the generics.
    /// </summary>
    public class TableProviderAttribute : Attribute
    {
        public Type TableProviderClass { get; }

        public TableProviderAttribute(Type tableProviderClass)
        {
            TableProviderClass = tableProviderClass;
        }
    }

    /// <summary>
    /// The new() constraint keeps the parameterless constructor that Activator.CreateInstance needs
    /// for provider classes.
    /// </summary>
    public abstract class TableProvider<T> : ITableProvider where T : TableProvider<T>, new()
    {
        public abstract TableAttribute BuildTable(Type typeWherePropertyIsDefined, PropertyInfo propertyInfo);
    }
}
