/*
 * Holds a static, process-wide list of attribute types: AddExcludedFromParseAttribute appends to
 * it without checking for duplicates, and ExcludedFromParseAttributes exposes that same live list
 * for enumeration.
 */
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage
{
   public static class EntityMirrorParserConfiguration
   {
      public static IEnumerable<Type> ExcludedFromParseAttributes => _ExcludedFromParseAttributes ;

      static readonly List<Type> _ExcludedFromParseAttributes = new List<Type>();


      public static void AddExcludedFromParseAttribute( Type type )
      {
         _ExcludedFromParseAttributes.Add( type );
      }
   }
}
