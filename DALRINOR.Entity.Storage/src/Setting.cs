using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Attribute = System.Attribute;

namespace DALRINOR.Entity.Storage
{
   /// <summary>
   /// Use this class to access standard UserInfo Settings
   /// </summary>
   public class Setting : IEntityModel
   {
      /// <summary>
      /// Length 200 here, while the table created by DBSettingsDAL declares [Key] as varchar(100).
      /// </summary>
      [Column( "Key", SqlDbType.VarChar, 200 )]
      public string Key { get; set; }

      /// <summary>
      /// Use to map the UserID database row to the UserIdentifier property.
      /// The LogonToken database row is ignored in this class.
      /// Use the UserID property to access or set the user info
      /// </summary>
      [Column( "UserID", SqlDbType.Int)]
      public int UserIdentifier
      {
         // -1 means "not set explicitly", so the getter falls back to UserID.ID. UserID must then
         // be non-null or the getter throws.
         get => _UserIdentifier != -1 ? _UserIdentifier : UserID.ID;
         set => _UserIdentifier = value;
      }

      int _UserIdentifier = -1;

      public IUserInfo UserID { get; set; }

      /// <summary>
      /// Mapped as VarBinary, while the created table declares [Value] as varchar(max).
      /// </summary>
      [Column( "Value", SqlDbType.VarBinary )]
      public object Value { get; set; }


      [Key]
      [Column( "ID", SqlDbType.Int )]
      public int ID { get; set; }

      [Browsable(false)]
      public string Guid { get; set; } = "";


      public void DatabaseStateInitialized()
      {

      }

      public bool IsDatabaseStateInitialized { get; }
   }
}
