namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    using System;
    using System.Text.RegularExpressions;

    using System.IO;

    using DALRINOR.Common.PCL.RelativeFilePath;
    using DALRINOR.Common.Extensions.PCL;

    /// <summary>
    /// Generic script, where subclasses can be IManagedSqlScript or IUnmanagedSqlScript
    /// </summary>
    public abstract class Script
    {
        /// <summary>
        /// Special constant version number for unknown db versions, eg for unmanaged scripts which wont ever be run though they may modify the database.
        /// </summary>
        public static readonly Version UNKNOWNVERSION = new Version(0, 0, 0, 0);

        private RelativeFilePath _RelativePath;
        private Version _DBVersion;
        private string _Contents;

        /// <summary>
        /// USE [schema]
        /// </summary>
        private static readonly Regex UseStatementRegex = new Regex(@"^\s*use\s+\[?\w+\]?\s*;?", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);


        #region managed by the ScriptEngine library - interface methods are specialised in subclasses


        /// <summary>
        /// Contents of the script, with USE statements removed
        /// </summary>
        public string Contents
        {
            // Loaded lazily. An empty file is read again on every access, because empty content
            // looks the same as not yet loaded.
            get
            {
                if (string.IsNullOrEmpty(_Contents))
                {
                    _Contents = GetContents();
                }

                return _Contents;
            }
        }

        /// <summary>
        /// gets version of db
        /// </summary>
        public Version DBVersion
        {
            get
            {
                if (_DBVersion == null)
                {
                    _DBVersion = GetDBVersion();
                }

                return _DBVersion;
            }

            // Setting a different version clears the cached contents, so they are reloaded from
            // GetContents on the next access.
            protected internal set
            {
                if (_DBVersion != value)
                {
                    _DBVersion = value;
                    SetDBVersion(_DBVersion);
                    _Contents = string.Empty;
                }
            }
        }

        protected abstract Version GetDBVersion();

        protected internal abstract void SetDBVersion(Version version);
        #endregion

        /// <summary>
        /// inherited by all scripts, which is the conventional 'construct' for a script because you cannot override constructors
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="fullPath"></param>
        internal void Initialize(string basePath, string fullPath)
        {
            // Must be called before RelativePath, Name, ToString or Equals are used, because they
            // dereference _RelativePath.
            this._RelativePath = new RelativeFilePath(basePath, fullPath, PathType.File);
        }

        /// <summary>
        /// RelativeFilePath to script file.
        /// </summary>
        public RelativeFilePath RelativePath => _RelativePath;

        /// <summary>
        /// name of script
        /// </summary>
        public string Name => Path.GetFileName(this.RelativePath.RelativePath);

        /// <summary>
        /// people often need to know what version of the db they are before they run a script
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return DBVersion.ToString() + " " + this._RelativePath.RelativePath;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Script);
        }
        public bool Equals(Script other)
        {
            if (other == null) return false;
            // Two scripts are equal when their relative paths are equal.
            return this._RelativePath.Equals(other._RelativePath);
        }

        public static bool operator ==(Script lhs, Script rhs)
        {
            if (lhs is null)
            {
                return rhs is null;
            }

            return lhs.Equals(rhs);
        }
        public static bool operator !=(Script lhs, Script rhs) => !(lhs == rhs);

        public override int GetHashCode()
        {
            // Uses the relative path, consistent with Equals.
            return this._RelativePath.GetHashCode();
        }
        /// <summary>
        /// gets contents
        /// </summary>
        /// <returns></returns>
        protected virtual string GetContents()
        {
            string contents = this.GetRawContents();
            contents = RemoveUseStatements(contents);
            
            return contents;
        }

        /// <summary>
        /// specialised method to get the contents of the script
        /// </summary>
        /// <returns></returns>
        protected string GetRawContents()
        {
            return File.ReadAllText(_RelativePath.AbsolutePath);
        }


        /// <summary>
        /// Use statements must be removed because ScriptEngine maintains a stack of opened connection which differ in Db
        /// </summary>
        /// <param name="scriptContents"></param>
        /// <returns></returns>
        public static string RemoveUseStatements(string scriptContents)
        {
            // The pattern is anchored with ^ and uses the Multiline option, so a USE at the
            // start of any line is removed, along with any leading whitespace.
            string result = UseStatementRegex.Replace(scriptContents, string.Empty);
            return result;
        }
    }
}
