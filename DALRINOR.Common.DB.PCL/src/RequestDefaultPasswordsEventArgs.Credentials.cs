using System;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Asks handlers for the default credentials for the given SQL dialect.
    /// </summary>
    public delegate void RequestDefaultPasswordsEventHandler(RequestDefaultPasswordsEventArgs e);

    /// <summary>
    /// RequestDefaultPasswordsEventArgs
    /// </summary>
    public partial class RequestDefaultPasswordsEventArgs : EventArgs
    {

        /// <summary>
        /// Flag to indicate that no default passwords are available
        /// </summary>
        public void NoPasswordsAvailable()
        {
            // Once this is called the flag stays false, because nothing in the class sets it back
            // to true.
            this.PasswordsAreAvailable = false;
        }

        public SqlImplementation Language { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Starts as true, so a handler that does nothing counts as saying passwords are available.
        /// </summary>
        public bool PasswordsAreAvailable { get; private set; } = true;
    }
}
