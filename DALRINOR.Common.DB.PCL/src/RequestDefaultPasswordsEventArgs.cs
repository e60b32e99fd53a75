/*
 * Event data pairing a connection provider with an initially empty password list that handlers can
 * add to.
 */
using System;
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL
{
    public partial class RequestDefaultPasswordsEventArgs:EventArgs
    {
        private readonly List<string> _Passwords;

        private readonly IDBConnectionProvider _ConnectionInfo;

        public RequestDefaultPasswordsEventArgs(IDBConnectionProvider connectionInfo)
        {
            _ConnectionInfo = connectionInfo;
            _Passwords = new List<string>();
        }

        public IDBConnectionProvider ConnectionInfo
        {
            get { return _ConnectionInfo; }
        }

        /// <summary>
        /// The field is readonly but the list is not, so entries added through this property are
        /// seen by whoever raised the event.
        /// </summary>
        public List<string> Passwords
        {
            get { return _Passwords; }
        }
    }
}
