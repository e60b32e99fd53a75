/*
 * A concrete resolver that forwards join building, relationship checks, loading of foreign
 * relationships and ToString to the strategy attached to InputData.RelationshipType. It passes
 * itself in on each call, so the strategy works from this resolver's InputData and RelData.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Entity.Storage
{
   /// <summary>
   /// RelationshipResolver.GetResolver creates these; code outside this assembly cannot construct
   /// one.
   /// </summary>
   internal sealed class RelationshipResolverAll : RelationshipResolver
   {
      public override string BuildInnerJoin( string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false )
      {
         return InputData.RelationshipType.Strategy.BuildInnerJoin( this, foreignAlias, hostAlias, inverted, skipHostToJoinTable );
      }

      public override string BuildJoin( JoinType joinType = JoinType.Standard, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false )
      {
         return InputData.RelationshipType.Strategy.BuildJoin( this, joinType, foreignAlias, hostAlias, inverted, skipHostToJoinTable );
      }

      public override string BuildLeftOuterJoin( string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false )
      {
         return InputData.RelationshipType.Strategy.BuildLeftOuterJoin( this, foreignAlias, hostAlias, inverted, skipHostToJoinTable );
      }

      public override bool DoesHostHaveRelationshipToForeignValue( IDBConnectionProvider connectionProvider, IEntityModel foreignEntity )
      {
         return InputData.RelationshipType.Strategy.DoesHostHaveRelationshipToForeignValue( this, connectionProvider, foreignEntity );
      }

      /// <summary>
      /// The recursion shield passes through unchanged, so the strategy can check resolvers already
      /// being loaded before following this one.
      /// </summary>
      public override Dictionary<int, List<object>> InstanceForeignRelationships( IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id )
      {
         return InputData.RelationshipType.Strategy.InstanceForeignRelationships( this, dbContext, populateAdditionalCollections, recursionShield, transaction, id );
      }

      [Obsolete]
      public override Dictionary<int, List<object>> InstanceForeignRelationships( IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id )
      {
         return InputData.RelationshipType.Strategy.InstanceForeignRelationships( this, dbContext, populateAdditionalCollections, transaction, id );
      }
      

      /// <summary>
      /// The text comes from the strategy alone, so resolvers that share a strategy print the same
      /// string.
      /// </summary>
      public override string ToString()
      {
         return InputData.RelationshipType.Strategy.ToString();
      }

      /// <summary>
      /// InputData is assigned before any forwarding call can run. This uses the one-argument base
      /// constructor, so no custom relationship is attached.
      /// </summary>
      internal RelationshipResolverAll( RelationshipInputData inputRelData, ISQLLanguageService languageService ) : base( languageService )
      {
         InputData = inputRelData;
      }
   }

}
