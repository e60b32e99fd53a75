/*
 * Adds no members to ForeignRelationshipResolver and only forwards its input data, so the sealed
 * type alone marks junction table relationships.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using DALRINOR.Common.PCL.Extensions;
using System.Collections.Concurrent;

namespace DALRINOR.Common.DB.PCL
{
    public sealed class JunctionTableForeignRelationshipResolver : ForeignRelationshipResolver
    {

        public JunctionTableForeignRelationshipResolver(IRelationshipInputData data)
            : base(data)
        {
        }
    }
}
