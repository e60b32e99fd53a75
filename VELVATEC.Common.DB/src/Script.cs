/*
 * Represents a database script file found under a base folder. Initialize records the file's path.
 * Contents reads the file on first use and strips `use` statements at line starts. DBVersion is
 * fetched from the subclass on first use. Setting a new DBVersion passes it to the subclass and
 * clears the cached contents. Equality, hashing and `==` compare only the relative path, so
 * Initialize must run before any of them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

using DALRINOR.Common.PCL.RelativeFilePath;

namespace VELVATEC.Common.DB
{
   public abstract class Script
   {
      public static readonly Version UNKNOWNVERSION = new Version(0, 0, 0, 0);

      #region Members
      private RelativeFilePath _RelativePath;
      private Version          _DBVersion;
      private string           _Contents;

      /// <summary>
      /// With Multiline, ^ anchors to the start of every line, so every use statement that starts
      /// a line is removed.
      /// </summary>
      private static readonly Regex UseStatementRegex = new Regex(@"^\s*use\s+\[?\w+\]?\s*;?"
                                                                 ,RegexOptions.IgnoreCase
                                                                     | RegexOptions.Multiline
                                                                     | RegexOptions.CultureInvariant);
      #endregion Members

      #region Abstract
      protected abstract Version GetDBVersion();

      protected abstract internal void SetDBVersion(Version version);
      #endregion Abstract

      #region Methods
      public static string RemoveUseStatements(string scriptContents)
      {
         // A line that starts with `use` followed by whitespace is removed regardless of case,
         // e.g. "USE [Master];\nSELECT 1" becomes "\nSELECT 1", while a line starting "users" is
         // kept.
         string retval = UseStatementRegex.Replace(scriptContents, string.Empty);
         return retval;
      }
      #endregion Methods

      #region Properties
      public string Contents
      {
         [DebuggerStepThrough]
         get
         {
            // An empty string counts as not loaded, so an empty file is re-read on every access;
            // the DBVersion setter uses this to force a reload.
            if (string.IsNullOrEmpty(_Contents))
            {
               _Contents = GetContents();
            }

            return _Contents;
         }
      }

      //
      // Package version this upgrade script will be deployed on.
      //
      public Version DBVersion
      {
         [DebuggerStepThrough]
         get
         {
            // Null means GetDBVersion has not been called yet.
            if (_DBVersion == null)
            {
               _DBVersion = GetDBVersion();
            }

            return _DBVersion;
         }

         internal set
         {
            // System.Version compares by value, so assigning an equal version keeps the cached
            // contents.
            if (_DBVersion != value)
            {
               _DBVersion = value;
               SetDBVersion(_DBVersion);
               // Clearing after SetDBVersion makes the next Contents read call GetContents again
               // under the new version.
               _Contents  = string.Empty;
            }
         }
      }

      public string Name
      {
         [DebuggerStepThrough]
         get
         {
            // For "upgrade/a.sql" this gives "a.sql".
            return Path.GetFileName(RelativePath.RelativePath);
         }
      }

      public RelativeFilePath RelativePath
      {
         [DebuggerStepThrough]
         get
         {
            return _RelativePath;
         }
      }
      #endregion Properties

      #region Functions
      protected virtual string GetContents()
      {
         string retval = GetRawContents();
         retval        = RemoveUseStatements(retval);
         return retval;
      }

      protected string GetRawContents()
      {
         // No caching here; Contents holds the cached result.
         return File.ReadAllText(_RelativePath.AbsolutePath);
      }

      internal void Initialize(string basePath, string fullPath)
      {
         _RelativePath = new RelativeFilePath(basePath, fullPath);
      }

      public override bool Equals(object obj)
      {
         // A non-Script object becomes null, which yields false.
         return Equals(obj as Script);
      }

      public bool Equals(Script other)
      {
         if (other != null)
         {
            return _RelativePath.Equals(other._RelativePath);
         }
         else
            return false;
      }

      [DebuggerStepThrough]
      public static bool operator == (Script lhs, Script rhs)
      {
         // ReferenceEquals avoids calling this operator again.
         if(ReferenceEquals(lhs,null))
         {
            return ReferenceEquals(rhs, null);
         }
         else
            return lhs.Equals(rhs);
      }

      [DebuggerStepThrough]
      public static bool operator != (Script lhs, Script rhs)
      {
         return ! (lhs == rhs);
      }
      [DebuggerStepThrough]
      public override int GetHashCode()
      {
         return _RelativePath.GetHashCode();
      }

      [DebuggerStepThrough]
      public override string ToString()
      {
         // Reading DBVersion may call GetDBVersion.
         return DBVersion.ToString() + " " + _RelativePath.RelativePath;
      }
      #endregion Functions
   }
}
