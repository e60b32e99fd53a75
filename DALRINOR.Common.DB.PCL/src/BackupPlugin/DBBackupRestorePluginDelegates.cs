using System;
namespace DALRINOR.Common.DB.PCL.BackupPlugin
{
    /// <summary>
    /// Method to map a backup file path into a bool, where the bool indicates scrutinized
    /// acceptance in the DAL.
    /// </summary>
    /// <param name="backupDescription"></param>
    public delegate bool BackupVersionIsOkToRestoreDelegate(string backupDescription);

    /// <summary>
    /// Mapping the .bak file in the BAKFiles folder index to a
    /// descriptive name for backup.
    /// </summary>
    /// <param name="dbConnectionInfo"></param>
    public delegate string BackupNameDelegate(IDBConnectionProvider dbConnectionInfo);

    /// <summary>
    /// Given the make-up of a filename, could you tell us
    /// what the given name is for?
    /// </summary>
    /// <param name="dbConnectioninfo"></param>
    /// <returns></returns>
    public delegate string DatabaseDescriptionDelegate(IDBConnectionProvider dbConnectioninfo);

    /// <summary>
    /// Default backup name
    /// </summary>
    /// <param name="dbConnectionInfo"></param>
    /// <returns></returns>
    public delegate string DefaultBackupFilenameDelegate(IDBConnectionProvider dbConnectionInfo);

    /// <summary>
    /// Interface to backup and restore the special databases,
    /// to permit you to customize the experience of getting at
    /// the resources.
    ///
    /// Within this plugin implementation for a given app instance,
    /// you would implement the plugin throwing out your own hooks,
    /// abiding by the assumption that DatabaseEdition is Sqlite,
    /// the path is only relevant as far as you know, INI, WIN_CFG whatever,
    /// related environment setup issues.
    ///
    /// And, of course, you get to manhandle backup and restoration logic within
    /// your plugin implementation.
    /// </summary>
    /// <remarks>
    ///
    /// Some of this is very specific to Sqlite, which should "only" be used for
    /// special purpose, and not for any actual data work.  As such, its like a
    /// configuration wrapper bundled up in Sqlite.
    ///
    /// You should have a great deal of effort avoiding use of this plugin.  Backup
    /// and restore is an application assurance activity, not something that should
    /// be otherwise interspersed throughout your application.
    ///
    /// Any foreseeable moving about of the special database should be accomplished
    /// through DAL methods other than this mechanism, the lifetime model is highly
    /// difficult to deal with...especially around file locking issues and ORM issues
    /// that are related to having a database permanently specified in a configuration
    /// file, that doesn't change until you change it.
    /// </remarks>
    public interface IDBBackupRestorePlugin
    {
        /// <summary>
        /// Delegate to give back name
        /// </summary>
        BackupNameDelegate BackupName { get; }

        /// <summary>
        /// Verify that a backup file is in a state that satisfies
        /// that the assumptions can be made that it comes from a 
        /// semantically and/or syntactically compatible database.
        /// 
        /// The predicate is invoked for validation based on selector
        /// box change event, for pre-validation, and at actual process of
        /// restore.
        /// </summary>
        BackupVersionIsOkToRestoreDelegate BackupOkToRestore { get; }

        /// <summary>
        /// Based on a connection string for the DAL,
        /// what would be a human readable description
        /// of that DAL instance.  This should provide
        /// enough context to distinguish customizations,
        /// one instance to another, in each layer of the
        /// ORM.
        /// </summary>
        DatabaseDescriptionDelegate DatabaseDescription { get; }

        /// <summary>
        /// Something to advise for a given connection setup
        /// </summary>
        DefaultBackupFilenameDelegate DefaultBackupFilename { get; }

        /// <summary>
        /// Has to specify "dalrinor_blueprint" at least.  This 
        /// plugin interface doesn't exist in a vacuum, it is defined
        /// because we need to be able to deal with our own environment
        /// setup issues raised by the fact that we don't know if consumers
        /// start with a blank database, or one full of customizations.
        ///
        /// So if you can avoid it, use this, because you get to stick a
        /// lot of stuff into a defined interface to make it easy for a given
        /// instance.
        ///
        /// Interface moved from dalmods to dal, for plugin access
        /// </summary>
        Predicate<string> IsValidDB { get; }

        /// <summary>
        /// Username
        /// </summary>
        string DBOwnerUserName { get; }

        /// <summary>
        /// Password
        /// </summary>
        string DBOwnerReversableEncryptedPassword { get; }
    }
}
