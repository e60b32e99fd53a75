using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// DALRINOR default storage model for settings.
    /// </summary>
    public class DBSetSetting : IEntityModel
    {
        /// <summary>
        /// Stays null until first read or first assignment, so a new instance has no GUID until
        /// someone asks for it.
        /// </summary>
        private string _Guid;

        /// <summary>
        /// GUID of the record
        /// </summary>
        [Browsable(false)]
        [Column("Guid", SqlDbType.VarChar, 36)]
        public string Guid
        {
            get
            {
                // A GUID is generated lazily on first read, so reading Guid before loading from
                // the database fixes a new value that a later set will reject.
                if (_Guid.IsNullOrEmpty())
                    _Guid = System.Guid.NewGuid()
                        .ToString();
                return _Guid;
            }
            set
            {
                // Write-once: any assignment after a value exists throws, including assigning the
                // same value again.
                if (!_Guid.IsNullOrEmpty())
                    throw new System.Exception("Guid cannot be updated after it has been set.");
                _Guid = value;
            }
        }

        /// <summary>
        /// Primary key. Auto-updated by underlying DBSet<Setting> instance.
        /// </summary>
        [Key]
        [Identity(true)]
        [Column("ID", SqlDbType.Int)]
        public int ID { get; set; }

        /// <summary>
        /// Indicates that the database state loading has been initialized.
        /// </summary>
        public void DatabaseStateInitialized()
        {
        }

        /// <summary>
        /// If the database state has been initialized.
        /// </summary>
        public bool IsDatabaseStateInitialized { get; }

        /// <summary>
        /// Database value for holding setting key name.
        /// </summary>
        [Column("Key", SqlDbType.VarChar, 250)]
        public string Key { get; set; } = "";

        /// <summary>
        /// Database value for holding setting value.
        /// </summary>
        [Column("Value", SqlDbType.VarChar)]
        public object Value { get; set; } = "";
    }
}
