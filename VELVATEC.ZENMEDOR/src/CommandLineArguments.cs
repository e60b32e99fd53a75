using System;
using System.Collections.Generic;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The switches the program was started with (Utils.InitializeCommandLineArgs builds it from Main's args).
    /// A switch is given as /NAME, -NAME or NAME, in any case.
    /// </summary>
    internal sealed class CommandLineArguments
    {
        #region Private Locals

        private readonly HashSet<string> _Switches = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #endregion

        internal CommandLineArguments(string[] args)
        {
            foreach (string arg in args)
            {
                if (string.IsNullOrWhiteSpace(arg)) { continue; }
                this._Switches.Add(arg.Trim().TrimStart('/', '-'));
            }
        }

        #region Internal Properties

        /// <summary>
        /// Technical support's debug switch: shows the Settings / Debug menu (trace console, assembly versions).
        /// </summary>
        internal bool TDGDBG { get { return this._Switches.Contains("TDGDBG"); } }

        #endregion
    }
}
