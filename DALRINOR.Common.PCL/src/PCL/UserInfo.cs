using System;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// A user's sign-in. Each program stores users its own way, so checking a new credential and
    /// saving are left to the derived class.
    /// </summary>
    public abstract class UserInfo : IUserInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int ID { get; set; }
        public Guid SessionID { get; protected set; } = Guid.NewGuid();

        /// <summary>
        /// False, with the reason in message, when userName may not take password.
        /// </summary>
        public abstract bool ValidateNewCredential(string userName, string password, out string message);

        public abstract void Save();
    }
}
