using System;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Use this attribute to indicate that a property should have a foreign relation.
    /// Right now this is used if you need to overide the AttributeColumnName etc. You would
    /// specify a foreign lookup attribute when you want to overide something like the foreign column name to avoid 
    /// naming conflicts or you want to overide the TableName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [Obsolete("Moving to the ForeignLookupAttribute in the Core.Beta namespace.")]
    public sealed class ForeignLookupAttribute : Attribute
    {
        /// <summary>
        /// Leaves BriefLookupName null and PursueProperty false.
        /// </summary>
        public ForeignLookupAttribute()
        {
        }

        /// <summary>
        /// Will throw InvalidOperationException on schema migration if the specified relationship does not exist in the ServiceObjectTypeDefinitionCollection provided.
        /// </summary>
        /// <param name="briefLookupName">Name of an object of that type in the MasterLists or the holding properties name if pursueProperty is true.</param>
        public ForeignLookupAttribute(string briefLookupName)
        {
            BriefLookupName = briefLookupName;
        }

        /// <summary>
        /// When pursueProperty is true, property names the holding property rather than a
        /// MasterLists entry.
        /// </summary>
        public ForeignLookupAttribute(string property, bool pursueProperty)
        {
            BriefLookupName = property;
            PursueProperty = pursueProperty;
        }

        /// <summary>
        /// Default to the __[PropertyName]__ if PursueProperty is true and there cannot be a ForeignKey attribute.
        /// In the case there is a ForeignKey attribute it will defult to the [TableName].[ID], unless specified.
        /// </summary>
        public string ForeignColumnName { get; set; }

        /// <summary>
        /// Default to the PK, can be overriden in this property
        /// </summary>
        public string TableName { get; set; }

        public string BriefLookupName { get; }

        public bool PursueProperty { get; }
    }
}
