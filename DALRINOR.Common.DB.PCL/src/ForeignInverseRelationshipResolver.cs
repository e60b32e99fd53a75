using System.ComponentModel.DataAnnotations;
using System;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Provide interface to 3 categories of foreign key relationships:
    /// <list type=bullet>
    /// <item><description>
    ///     Has a and is structured one to /(none/one) or one to many/collection, for a many to many or other relationship to a single foreign object.
    /// </description></item>
    /// <item><description>
    ///     Has a junction table, and is structured many to many.
    /// </description></item>
    /// <item><description>WILL NOT -- have collection as an "additional column" like a member of a "column embodiment in additional column part of the additional tables data model" -- WILL NOT....we may eventually make a junction table relationship and resolver for this inverted lookup.</description>
    /// </item>
    /// </list>
    /// </summary>
    [Obsolete]
    public sealed class ForeignInverseRelationshipResolver : ForeignRelationshipResolver
    {
        /// <summary>
        /// Create the object.
        /// </summary>
        /// <param name="data"></param>
        public ForeignInverseRelationshipResolver(IRelationshipInputData data)
            : base(data)
        {
        }
    }
}
