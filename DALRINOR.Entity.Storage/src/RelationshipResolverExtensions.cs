using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.DB.PCL;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DALRINOR.Entity.Storage
{
   public static class RelationshipResolverExtensions
   {
      /// <summary>
      /// An AbbreviationAttribute wins. Otherwise names longer than 4 characters are cut to 3 plus
      /// a dot, for example "Category" becomes "Cat.". Names of 4 or fewer characters are returned
      /// unchanged.
      /// </summary>
      public static string Abbreviation( this IRelationshipResolver resolver)
      {
         
         var attr = resolver.GetCustomAttribute<AbbreviationAttribute>();
         if(attr != null)
         {
            return attr.Abbreviation;
         }
         if( resolver.InputData.PropertyDisplayName.Length > 4 )
         {
            return resolver.InputData.PropertyDisplayName.Substring( 0, 3 ) + ".";
         }
         return resolver.InputData.PropertyDisplayName;
      }
      /// <summary>
      /// Determines whether it is a foreign entity model with a unit PropertyOnHost.
      /// </summary>
      /// <param name="resolver">The resolver.</param>
      /// <param name="lookupProperties">The lookup properties.</param>
      /// <returns>
      ///   <c>true</c> if property is a foreign entity model with a unit PropertyOnHost; otherwise, <c>false</c>.
      /// </returns>
      public static bool HasUnitProperties( this IRelationshipResolver resolver, out List<IRelationshipResolver> lookupProperties )
      {
         lookupProperties = new List<IRelationshipResolver>();

         //First we find all properties with ParentAttribute where the parent is our current entity

         //Use a dictionary to store properties, once we have the parent properties ordered
         //We can add the child properties from the dictionary without needing to loop over all host entities properties again
         var originalList = new Dictionary<ParentAttribute, IRelationshipResolver>();
         foreach( var relData in resolver.InputData.HostInitializer.RelationshipResolvers )
         {
            if( relData.IsLookupValueProperty( out var _ ) )
            {
               var parentAttr = relData.GetCustomAttribute<ParentAttribute>();
               if( parentAttr != null && parentAttr.Parent == resolver.InputData.RelationshipName )
               {
                  // Keys are ParentAttribute instances, so duplicates are only caught if the
                  // attribute type defines equality. A duplicate is traced and dropped, and the
                  // first resolver found is kept.
                  if( !originalList.ContainsKey( parentAttr ) )
                  {
                     originalList.Add( parentAttr, relData );
                  }
                  else
                  {
                     Trace.WriteLine( "Found second parent attribute " );
                  }
               }
            }
         }


         lookupProperties.AddRange( originalList.OrderBy( kvp => kvp.Key.Index ).Select( kv => kv.Value ) );


         return lookupProperties.Any();
      }
      /// <summary>
      /// True only when a LookupPropertyAttribute is present. The attribute is returned through the
      /// out parameter, or null when absent.
      /// </summary>
      public static bool IsLookupValueProperty( this IRelationshipResolver propInfo, out LookupPropertyAttribute attribute )
      {
         attribute = propInfo.GetCustomAttribute<LookupPropertyAttribute>();
         return attribute != null;
      }
   }
}
