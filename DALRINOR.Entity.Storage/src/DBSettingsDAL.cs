/*
 * Stores and reads per-user key/value settings in a UserAppSettings table under a configurable
 * schema, and can create that table. IsInitialized asks the schema helper once whether the table
 * exists and caches the answer. Initialize creates the table when it is missing and updates the
 * same cache. GetCustomSetting and SetCustomSetting accept only primitive or string types and key
 * every row by setting key plus the current user's ID. Neither of them calls Initialize, so the
 * table has to exist before they run.
 */
using System;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage
{
   /// <summary>
   /// Use this class to access standard UserInfo Settings
   /// </summary>
   public class DBSettingsDAL : DALBase, ICTTSettings
   {
      /// <summary>
      /// Provides the table-existence check behind IsInitialized and runs the CREATE TABLE batch in
      /// Initialize.
      /// </summary>
      private readonly ISchemaDAL _SchemaUtils;
      private readonly IUserInfo _UserInfo;
      /// <summary>
      /// Cached result of the existence check; it only means something once _WasChecked is true.
      /// </summary>
      private bool _IsInitialized;
      /// <summary>
      /// Set by the first IsInitialized call or by Initialize and never cleared, so each instance
      /// queries for the table at most once.
      /// </summary>
      private bool _WasChecked;
      private readonly string _Schema;

      /// <param name="conn">The conn.</param>
      /// <param name="schemaUtils">The schema utils.</param>
      /// <param name="userInfo">The user info.</param>
      /// <param name="schema">This schema to work with. If null, will use [dbo]</param>
      public DBSettingsDAL( IDBConnectionProvider conn, ISchemaDAL schemaUtils, IUserInfo userInfo, string schema = "dbo") : base (conn)
      {
         _SchemaUtils = schemaUtils;
         _UserInfo = userInfo;
         _Schema = schema;
      }

      /// <summary>
      /// Doubles closing brackets so the name stays inside the [ ] delimiters; for example "my]s"
      /// becomes "my]]s". A null schema stays null.
      /// </summary>
      private string QuotedSchema => _Schema?.Replace( "]", "]]" );

      public bool IsInitialized
      {
         get
         {
            if( !_WasChecked )
            {
               _IsInitialized = _SchemaUtils.TableExists( ConnectionProvider, _Schema, "UserAppSettings"  );
               _WasChecked = true;
            }
            return _IsInitialized;
         }
      }

      /// <summary>
      /// Returns def when no row exists for this key and user or when the stored value is NULL.
      /// Otherwise Convert.ChangeType turns the stored text into T; for example "42" read with
      /// T=int gives 42, and text that cannot be converted throws.
      /// </summary>
      public T GetCustomSetting<T>( string key, T def )
      {
         if( !IsSettingsType(typeof(T)) )
         {
            throw new ArgumentException( "Default type must be a primitive type.", nameof( def ) );
         }

         string query = "SELECT Value FROM [" + QuotedSchema + "].[UserAppSettings] WHERE [Key]=@Key AND [UserID]=@UserID";

         object val = DALUtils.Inline.GetScalar( ConnectionProvider, query, "@Key", key, "@UserID", _UserInfo.ID );
         if( val != DBNull.Value && val != null )
            return (T)Convert.ChangeType( val, typeof( T ) );
         return def;
      }


      /// <summary>
      /// Creates the table with a primary key on Key and UserID, so each user holds at most one row
      /// per key. When the table is already known to exist, the call does nothing.
      /// </summary>
      public void Initialize()
      {
         if( !IsInitialized )
         {
            string sql = @"CREATE TABLE [" + QuotedSchema + @"].[UserAppSettings](
                                       [Key] [varchar](100) NOT NULL,
                                       [Value] [varchar](max),
                                       [UserID] [int] NOT NULL,
                                    PRIMARY KEY CLUSTERED 
                                    (
                                       [Key] ASC,
                                       [UserID]
                                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)
                                    )";
            _SchemaUtils.ExecuteSchemaChange( ConnectionProvider, sql );
            // Updating the cache here means IsInitialized does not query again. If
            // ExecuteSchemaChange throws, both flags keep their old values.
            _IsInitialized = true;
            _WasChecked = true;

         }
      }


      /// <summary>
      /// True for CLR primitives (bool, char, the integer types, float, double, IntPtr) and for
      /// string. Decimal, DateTime and enum types are not primitive, so they are rejected.
      /// </summary>
      public bool IsSettingsType( Type type )
      {

         return ( ( type.GetTypeInfo().IsPrimitive )) || type == typeof(string);
      }

      /// <summary>
      /// Sends one batch that updates this user's existing row for the key, or inserts a new row
      /// when there is none.
      /// </summary>
      public void SetCustomSetting<T>( string key, T value )
      {

         if( !IsSettingsType(typeof(T)) )
         {
            throw new ArgumentException( "Values must be a primitive type.", nameof( value ) );
         }

         string upsert = "IF EXISTS (SELECT * FROM [" + QuotedSchema + "].[UserAppSettings] WHERE [Key]=@Key AND UserID=@UserID)\r\n                              BEGIN\r\n                                 UPDATE [" + QuotedSchema + "].[UserAppSettings] SET Value=@Value WHERE [Key]=@Key AND UserID=@UserID\r\n                              END\r\n                           ELSE\r\n                              BEGIN\r\n                                 INSERT INTO [" + QuotedSchema + "].[UserAppSettings] ([Key], Value, UserID) VALUES(@Key, @Value, @UserID)\r\n                              END";
         // The Value column is varchar, so the value is held as text and GetCustomSetting converts
         // it back to T when read.
         DALUtils.Inline.ExecuteNonQuery( ConnectionProvider, upsert, "@Key", key, "@Value", value, "@UserID", _UserInfo.ID );

      }

   }
}
