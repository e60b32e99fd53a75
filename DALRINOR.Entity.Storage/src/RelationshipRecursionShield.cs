/*
 * Records resolvers that have already been visited, so a caller can check before acting on one of
 * them again.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage
{
   public class RelationshipRecursionShield : IRelationshipRecursionShield
   {
      private readonly List<IRelationshipResolver> _Resolvers = new List<IRelationshipResolver>();
      public void AddRelationship( IRelationshipResolver resolver )
      {
         _Resolvers.Add( resolver );
      }


      public bool WillCauseRecursiveAction( IRelationshipResolver resolver )
      {
         // List.Contains compares with Equals, which is reference identity unless the resolver
         // type overrides it.
         return _Resolvers.Contains( resolver );
      }
   }
}
