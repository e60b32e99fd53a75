/*
 * Event data carrying a copy of a connection provider for a server where no usable database was
 * found, plus a Handled flag that starts false.
 */
using System;

namespace DALRINOR.Common.DB.PCL
{
    public partial class NoValidDatabasesEventArgs:EventArgs
    {
        private IDBConnectionProvider _ServerConnectionInfo;
        [Obsolete("This was removed to support a database agnostic aproach")]
        public NoValidDatabasesEventArgs(string server) : this(server, string.Empty, string.Empty) { }

        [Obsolete("This was removed to support a database agnostic aproach")]
        public NoValidDatabasesEventArgs(string server, string username, string password) {
            throw  new NotImplementedException();
        }


        public NoValidDatabasesEventArgs(IDBConnectionProvider provider)
        {
            // If either the username or the password is null or empty, the copy is made from the
            // server alone. Only when both are present are the credentials passed on to Clone.
            if (string.IsNullOrEmpty(provider.Username) || string.IsNullOrEmpty(provider.Password))
            {
                _ServerConnectionInfo = provider.Clone(provider.Server);
            }
            else
            {
                _ServerConnectionInfo = provider.Clone(provider.Server, provider.Username, provider.Password);
            }
            _Handled = false;
        }

        private bool _Handled;

        public bool Handled
        {
            get { return _Handled; }
            set { _Handled = value; }
        }

        public IDBConnectionProvider ServerConnectionInfo => _ServerConnectionInfo;
    }
}
