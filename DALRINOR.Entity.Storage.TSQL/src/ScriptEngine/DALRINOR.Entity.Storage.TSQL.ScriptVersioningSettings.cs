/*
 * Holds a scripts folder, an assembly path and a version list, stored as a data contract in one
 * file under the local app data folder. GetSettings reads that file, or returns defaults when it
 * is missing. Save serializes the whole object back over it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
	[DataContract]
	internal class ScriptVersioningSettings
	{
		#region Private members

		string _AssemblyPath;
		string _ScriptsPath;
		List<Version> _Versions;

		#endregion

		#region Properties
		internal static string SerializationPath
		{
			get { return Path.Combine(PortableUtils.LocalAppDataPath, "ScriptVersioningSettings.dat"); }
		}

		#endregion

		#region Save/Load

		/// <summary>
		/// When the file is missing, the result has null paths, and its first read of Versions
		/// gives a list holding only UNKNOWNVERSION.
		/// </summary>
		internal static ScriptVersioningSettings GetSettings()
		{
			if (!File.Exists(SerializationPath))
			{
				return new ScriptVersioningSettings();
			}
			else
			{
				byte[] buffer = File.ReadAllBytes(SerializationPath);
				return PortableUtils.DeserializeByteArray<ScriptVersioningSettings>(buffer);
			}
		}

		#endregion

		#region Public Members

		[DataMember]
		public string AssemblyPath
		{
			[DebuggerStepThrough()]
			get { return this._AssemblyPath; }
			set
			{
				if (this._AssemblyPath != value)
				{
					this._AssemblyPath = value;
				}
			}
		}

		/// <summary>
		/// Returns false for a null or empty path; otherwise returns whether the file exists.
		/// </summary>
		public bool AssemblyPathExists()
		{
			if (string.IsNullOrEmpty(this.AssemblyPath))
			{
				return false;
			}
			else
			{
				return File.Exists(this.AssemblyPath);
			}
		}

		[DataMember]
		public string ScriptsPath
		{
			[DebuggerStepThrough()]
			get { return this._ScriptsPath; }
			set
			{
				if (this._ScriptsPath != value)
				{
					this._ScriptsPath = value;
				}
			}
		}

		/// <summary>
		/// Returns false for a null or empty path; otherwise returns whether the directory exists.
		/// </summary>
		public bool ScriptsPathExists()
		{
			if (String.IsNullOrEmpty(this.ScriptsPath))
			{
				return false;
			}
			else
			{
				return Directory.Exists(this.ScriptsPath);
			}
		}

		[DataMember]
		public List<Version> Versions
		{
			[DebuggerStepThrough()]
			get
			{
				// The getter never returns null. A null field, whether from construction,
				// deserialization or the setter, is replaced by a list holding UNKNOWNVERSION.
				if (this._Versions == null)
				{
					this._Versions = new List<Version>(new Version[] { Script.UNKNOWNVERSION });
				}
				return this._Versions;
			}
			set
			{
				if (!object.ReferenceEquals(this._Versions, value))
				{
					this._Versions = value;
				}
			}
		}

		/// <summary>
		/// Replaces the whole file. File.WriteAllBytes throws if the app data folder does not
		/// exist.
		/// </summary>
		public void Save()
		{
			byte[] buffer = PortableUtils.SerializeToByteArray(this);
			File.WriteAllBytes(SerializationPath, buffer);
		}
		#endregion
	}
}
