/*
 * Defines SQL objects that fill themselves in on first use. Reading Name or CreateSqlScript runs
 * the subclass's Initialize once, and Initialize sets those values through the protected setters.
 * The stored-procedure variant throws when it is initialized.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Initializes a Stored Procedure for Querying or Creation
    /// </summary>
    public class StoredProcInitializer : SQLInitializer
    {
        protected override void Initialize()
        {
            throw new NotImplementedException();
        }
    }

    public abstract class SQLInitializer
    {
        private string _CreateSqlScript;
        private bool _IsInitialized;
        private string _Name;

        public string CreateSqlScript
        {
            get
            {
                EnsureInitialized();

                return _CreateSqlScript;
            }
            protected set { _CreateSqlScript = value; }
        }

        public string Name
        {
            get
            {
                EnsureInitialized();

                return _Name;
            }

            protected set { _Name = value; }
        }

        public void EnsureInitialized()
        {
            if (!_IsInitialized)
            {
                Initialize();
                // The flag is set only after Initialize returns, so if Initialize throws, the flag
                // stays false and the next property read runs it again.
                _IsInitialized = true;
            }
        }

        protected abstract void Initialize();
    }
}
