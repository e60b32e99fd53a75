/*
 * Describes one relationship between a host entity and a foreign entity and hands its work to a
 * strategy object. GetResolver picks that strategy from a ForeignAttribute and wraps the host
 * initializer, property, attribute and strategy type in a RelationshipInputData. EnsureInitialized
 * then asks the strategy once for RelData and the foreign initializer, and subclasses forward join
 * building and loading to the same strategy. Relationship values are read and written through a
 * CLR property on the host or, when there is none, through a custom entity instance. A static
 * registry holds identifier-to-type pairs added by AddResolver.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
   /// <summary>
   /// ForeignInitializer stays null until EnsureInitialized has run, so the debugger shows no
   /// foreign key before that.
   /// </summary>
   [System.Diagnostics.DebuggerDisplay("Entity={InputData.HostInitializer.TableKey}, Foreign={ForeignInitializer.TableKey}")]
   public abstract class RelationshipResolver : IRelationshipResolver, IRelationshipCrudOps
   {
      #region Fields

      ISQLLanguageService _LanguageService;
      bool _IsInitialized;

      /// <summary>
      /// Shared by every resolver in the process; AddResolver fills it.
      /// </summary>
      static readonly Dictionary<string,Type> _UserResolvers = new Dictionary<string, Type>();
      /// <summary>
      /// Only the two-argument constructor sets this, so it is null on resolvers built through
      /// GetResolver.
      /// </summary>
      readonly CustomEntityRelationship _CustomRelationship;

      #endregion Fields

      public abstract string BuildInnerJoin( string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false );

      public abstract string BuildJoin( JoinType joinType = JoinType.Standard, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false );
      public abstract string BuildLeftOuterJoin( string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false );
      public abstract bool DoesHostHaveRelationshipToForeignValue( DALRINOR.Common.DB.PCL.IDBConnectionProvider connectionProvider, IEntityModel foreignEntity );
      public abstract Dictionary<int, List<object>> InstanceForeignRelationships( IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id );
      public abstract override string   ToString();

      [Obsolete]
      public abstract Dictionary<int, List<object>> InstanceForeignRelationships( IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id );


      [Obsolete( "Please directly use the InputData.RelationshipType. If there is some common use case then we can do something else." )]
      protected CustomEntityRelationshipType RelationshipType
      {
         get { return InputData.RelationshipType; }
      }


      [Obsolete( "Please directly use the InputData.IsCustomRelationship. If there is some common use case then we can do something else." )]
      public bool IsCustomRelationship
      {
         get { return InputData.IsCustomRelationship; }
      }


      [Obsolete( "Please directly use the InputData.ShowCollectionForm. If there is some common use case then we can do something else." )]
      public bool ShowCollectionForm
      {
         get { return InputData.ShowCollectionForm; }
      }


      [Obsolete( "Please directly use the InputData.PropertyDisplayName. If there is some common use case then we can do something else." )]
      public string PropertyDisplayName
      {
         get { return InputData.PropertyDisplayName; }
      }


      [Obsolete( "Please directly use the InputData.IsCollection. If there is some common use case then we can do something else." )]
      public bool IsCollection
      {
         get { return InputData.IsCollection; }
      }

      /// <summary>
      /// Uses the CLR property when the relationship maps to one. Otherwise it asks a custom entity
      /// instance for the value, passing this resolver as the lookup key. Any other host throws
      /// NotImplementedException.
      /// </summary>
      public object GetRelationshipValue( IEntityModel host )
      {
         if( PropertyOnHost != null )
         {
            return PropertyOnHost.GetValue( host );
         }
         if( host is ICustomEntityInstance model )
         {
            var customFieldHost = model;

            return customFieldHost.GetRelationshipValue( this );
         }
         throw new NotImplementedException();
      }

      /// <summary>
      /// Follows the same order as GetRelationshipValue: CLR property first, then a custom entity
      /// instance, otherwise NotImplementedException.
      /// </summary>
      public void SetRelationshipValue( IEntityModel host, object rel )
      {
         if( PropertyOnHost != null )
         {
            PropertyOnHost.SetValue( host, rel );
            return;
         }
         if( host is ICustomEntityInstance model )
         {
            var customFieldHost = model;

            customFieldHost.SetRelationshipValue( this, rel );
            return;
         }
         throw new NotImplementedException();
      }

      public T GetCustomAttribute<T>() where T : Attribute
      {
         return InputData.GetCustomAttribute<T>();
      }

      public Attribute GetCustomAttribute( Type attributeType )
      {
         return InputData.GetCustomAttribute( attributeType );
      }


      protected PropertyInfo PropertyOnHost
      {
         get { return InputData.PropertyOnHost; }
      }

      /// <summary>
      /// Initialization runs lazily. If Initialize throws, _IsInitialized stays false and the next
      /// call tries again.
      /// </summary>
      public void EnsureInitialized()
      {
         if( !_IsInitialized )
         {
            Initialize();
            _IsInitialized = true;
         }
      }


      /// <summary>
      /// The strategy fills hostEntity from the row and data set; this resolver is passed in so the
      /// strategy can read InputData and RelData.
      /// </summary>
      public void AssignDataFromDataSet( IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects )
      {
         InputData.RelationshipType.Strategy.AssignDataFromDataSet( this, hostEntity, hostEntityDataRow, dataSet, foreignObjects );
      }


      /// <summary>
      /// The ref strings and paramCount pass through to the strategy, which appends this
      /// relationship's columns, values and parameters to the host's INSERT.
      /// </summary>
      public void AppendForeignEntityInsertElements( IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols, ref int paramCount )
      {
         InputData.RelationshipType.Strategy.AppendForeignInsertQueryElementsToHostInsert( this, model, ref insertColNames, ref insertColValues, tempParms, addedCols, ref paramCount );
      }


      /// <summary>
      /// Set by subclass constructors. Almost every member here dereferences it, so it must be
      /// assigned before any other call.
      /// </summary>
      public RelationshipInputData InputData { get; protected set; }


      /// <summary>
      /// Exposes the concrete input data through the interface type.
      /// </summary>
      IRelationshipInputData IRelationshipResolver.InputData
      {
         get { return InputData; }
      }




      [Obsolete( "Please directly use the InputData.ForeignAttribute. If there is some common use case then we can do something else." )]
      public ForeignAttribute ForeignAttribute
      {
         get { return InputData.ForeignAttribute; }
      }


      /// <summary>
      /// Asks the strategy to derive the relationship data from the host initializer, foreign
      /// property type, attribute, custom table and relationship name, then keeps the foreign
      /// initializer from the result for direct access.
      /// </summary>
      void Initialize()
      {
         RelData = InputData.RelationshipType.Strategy.Initialize( InputData.HostInitializer, InputData.ForeignRelationshipPropertyType, InputData.ForeignAttribute, InputData.CustomTableAttribute, InputData.RelationshipName );
         ForeignInitializer = RelData.ForeignInitializer;
      }


      /// <summary>
      /// Used by RelationshipResolverAll; _CustomRelationship stays null on this path.
      /// </summary>
      protected internal RelationshipResolver( ISQLLanguageService languageService )
      {
         _LanguageService = languageService;
      }

      protected RelationshipResolver( ISQLLanguageService languageService, CustomEntityRelationship customRelationship )
      {
         _LanguageService = languageService;
         _CustomRelationship = customRelationship;
      }


      /// <summary>
      /// Null until EnsureInitialized has run.
      /// </summary>
      public RelationshipTypeData RelData { get; protected set; }


      public TableAttribute CustomTableAttribute { get; set; }


      [Obsolete( "Please directly use the InputData.ForeignRelationshipPropertyType. If there is some common use case then we can do something else." )]
      public Type ForeignRelationshipPropertyType
      {
         get { return InputData.ForeignRelationshipPropertyType; }
      }

      [Obsolete( "Please directly use the InputData.HostInitializer. If there is some common use case then we can do something else." )]
      public IEntityDBInitializer HostInitializer
      {
         get { return InputData.HostInitializer; }
      }


      public IEntityDBInitializer ForeignInitializer { get; protected set; }

      /// <summary>
      /// Adding the same identifier again with the same type does nothing; adding it with a
      /// different type throws.
      /// </summary>
      public static void AddResolver( string resolverIdentifier, Type type )
      {
         if( !_UserResolvers.TryGetValue( resolverIdentifier, out var strategy ) )
            _UserResolvers.Add( resolverIdentifier, type );
         else
         {
            if( type != strategy )
               throw new Exception( "A RelationshipResolver with that identifier key and a different type has already been added." );
         }
      }

      /// <summary>
      /// Works out which entity type a relationship property points at. For a generic collection
      /// property the element type is used; for example List&lt;Order&gt; gives Order. Otherwise
      /// the declared property type is used, unless hostInitializerType is given, in which case a
      /// host instance decides.
      /// </summary>
      public static Type GetForeignType( Type hostInitializerType, PropertyInfo property )
      {
         Type retVal;

         var propType = property.PropertyType;
         var propTypeInfo = propType.GetTypeInfo();

         // Both the property type and one of its interfaces must be generic, and that interface
         // must be built from ICollection<>.
         if( propTypeInfo.IsGenericType && propTypeInfo.ImplementedInterfaces.Any( ii => ( ii.GetTypeInfo().IsGenericType && typeof( ICollection<> ) == ii.GetTypeInfo().GetGenericTypeDefinition() ) ) )
         {
            TypeInfo typeInfoLocal = propTypeInfo;
            while( !typeInfoLocal.IsGenericType )
            {
               if( typeInfoLocal.BaseType == null )
               {
                  typeInfoLocal = null;
                  break;
               }
               typeInfoLocal = typeInfoLocal.BaseType.GetTypeInfo();
            }
            // GenericTypeArguments[0] is the first type argument of the generic type found.
            if( typeInfoLocal != null )
               retVal = typeInfoLocal.GenericTypeArguments[ 0 ];
            else
               retVal = property.PropertyType;
         }
         else
         {
            retVal = property.PropertyType;
            if( hostInitializerType != null )
            {
               // Needs a public parameterless constructor on hostInitializerType, because the
               // property is read from a fresh host instance.
               IEntityModel model = (IEntityModel)Activator.CreateInstance( hostInitializerType );
               Type type;
               try
               {
                  var obj = property.GetValue( model );
                  // The runtime type of the default value wins, so a property declared as an
                  // interface but initialized with a concrete object resolves to that concrete
                  // type.
                  if( obj != null )
                     type = obj.GetType();
                  else if( !property.PropertyType.IsInterface && !property.PropertyType.IsAbstract )
                     type = property.PropertyType;
                  else
                     throw new Exception( "A ForeignAttribute must be applied to a property whose type is instanceable(not an interface or abstract) or the value must be set to an instance of the property." );

               }
               catch( Exception ex )
               {
                  // Any failure, including the non-instanceable case above, is rethrown with the
                  // property and host type names and the original exception as the inner
                  // exception.
                  var message = $"Failed to get property {property.Name} on type {hostInitializerType}";
                  throw new Exception( message, ex );
               }
               ( model as IDisposable )?.Dispose();
               retVal = type;
            }
         }
         return retVal;
      }
      /// <summary>
      /// Builds a resolver for a property marked with a ForeignAttribute; foreignTable is passed on
      /// as the relationship's custom table attribute.
      /// </summary>
      public static RelationshipResolver GetResolver( ForeignAttribute foreignAttribute, PropertyInfo property, EntityDBInitializer entityInitializer, ISQLLanguageService languageService, TableAttribute foreignTable = null )
      {
         // Both arguments are dereferenced below, so a null is reported here as
         // NullReferenceException.
         if( foreignAttribute == null )
            throw new NullReferenceException( nameof( foreignAttribute ) + " must not be null." );
         if( entityInitializer == null )
            throw new NullReferenceException( nameof( entityInitializer ) + " must not be null." );

         RelationshipResolver retVal;
         CustomEntityRelationshipType defType;
         // Default relationships map each Relationships value to a fixed strategy identifier.
         // First throws InvalidOperationException if that strategy is not registered in
         // Strategies.
         if( foreignAttribute.IsDefaultRelationship )
         {
            switch( foreignAttribute.Relationship )
            {
               case ForeignAttribute.Relationships.Parent:
                  defType = CustomEntityRelationshipType.Strategies.First( kvp => kvp.Key.Guid == "0B2D4AC0-A80A-4F9D-A73F-384EF983C20E" ).Key;
                  break;

               case ForeignAttribute.Relationships.Collection:
                  defType = CustomEntityRelationshipType.Strategies.First( kvp => kvp.Key.Guid == "3FE39F68-295D-42A1-BF08-8FE7CE371705" ).Key;
                  break;

               case ForeignAttribute.Relationships.OneToOne:
                  defType = CustomEntityRelationshipType.Strategies.First( kvp => kvp.Key.Guid == "BB772DAE-5B88-448C-A87E-1DD78133585B" ).Key;
                  break;

               case ForeignAttribute.Relationships.HierarchyParent:
                  defType = CustomEntityRelationshipType.Strategies.First( kvp => kvp.Key.Guid == "3EE4C5BA-D44F-475A-AE7C-581A5B71D29C" ).Key;
                  break;

               case ForeignAttribute.Relationships.HierarchyCollection:
                  defType = CustomEntityRelationshipType.Strategies.First( kvp => kvp.Key.Guid == "7C6DE3D7-267D-46AC-9A69-B996BFCE70B7" ).Key;
                  break;


               // Any Relationships value without a case above ends here.
               default:
                  throw new ArgumentOutOfRangeException();
            }

            var inputRel = new RelationshipInputData(
               entityInitializer,
               property,
               foreignAttribute,
               defType,
               foreignTable );


            retVal = new RelationshipResolverAll( inputRel, languageService );
         }
         else
         {

            // When no strategy has this identifier, FirstOrDefault yields a default pair whose Key
            // is null, which leads to the NotImplementedException below.
            var defValue = CustomEntityRelationshipType.Strategies.FirstOrDefault( kvp => kvp.Key.Guid == foreignAttribute.RelationshipIdentifier ).Key;
            if( defValue != null )
            {
               var inputRel = new RelationshipInputData( entityInitializer,
                  property,
                  foreignAttribute,
                  defValue,
                  foreignTable );

               retVal = new RelationshipResolverAll( inputRel, languageService );
            }
            else
            {
               throw new NotImplementedException();
            }
         }

         return retVal;
      }

   }

}
