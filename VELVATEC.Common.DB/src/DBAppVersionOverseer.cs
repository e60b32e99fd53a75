using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using DALRINOR.Common;
using DALRINOR.Common.DB;
using DALRINOR.Common.DB.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.Security;
using DALRINOR.Entity.Storage.TSQL;

namespace VELVATEC.Common.DB
{

	#region DBAppVersionOverseer

	/// <summary>
	/// Compares the versions of the currently loaded assemblies against the versions the DB expects.
	/// </summary>
	public class DBAppVersionOverseer : IDisposable
		{
		#region SessionInfo

		/// <summary>
		/// Contains information about the user's current application session including
		/// the user's ID, and workstation and a serialized collection of all the loaded assembly ver/rev numbers.
		/// </summary>
		public sealed class SessionInfo
			{
			#region SessionInfo implementation

			private List<AssemblyVersionInfo> _AssemblyVersionInfoList;
			private string _WorkstationName;
			private string _WindowsUserID;
			private IUserInfo _UserInfo;

			/// <summary>Parameterless constructor used for the XML serialization constructs.</summary>
			public SessionInfo()
				{
				}

			/// <summary>
			/// Create a <c>SessionInfo</c> out of the current state of Application.
			/// </summary>
			/// <param name="userinfo"></param>
			/// <param name="versionProvider"></param>
			public SessionInfo(IUserInfo userinfo, IVersionInfoProvider versionProvider)
				{
				// Both arguments are required because the serialized properties read from them.
				if (userinfo == null)
					throw new ArgumentNullException("userinfo");

				if (versionProvider == null)
					throw new ArgumentNullException("versionProvider");

				_UserInfo = userinfo;
				_AssemblyVersionInfoList = GetAssemblyVersionInfo(versionProvider);
				_WorkstationName = Environment.MachineName;
				_WindowsUserID = Environment.UserDomainName + "\\" + Environment.UserName;
				}

			/// <summary>
			/// A collection of <c>AssemblyVersionInfo</c> objects. This collection is intended to be 
			/// serialized out and within the TSQL version checking storedproc xquery logic.
			/// </summary>
			public List<AssemblyVersionInfo> AssemblyVersionInfoList
				{
				get { return _AssemblyVersionInfoList; }
				set
					{
					if (_AssemblyVersionInfoList != value)
						_AssemblyVersionInfoList = value;
					}
				}

			/// <summary>
			/// XmlSerializer writes only public properties that have both a getter and a setter, so
			/// the no-op setter keeps SessionID in the XML. The value always comes from the user
			/// info, so it is only usable on instances built with the two-argument constructor.
			/// </summary>
			public System.Guid SessionID
				{
				get
					{
					return _UserInfo.SessionID;
					}
				set { 
					/*no-op*/ }
				}

			/// <summary>
			/// Get-only, so XmlSerializer skips it. It has an interface type, which XmlSerializer
			/// cannot serialize, so it has to stay get-only.
			/// </summary>
			public IUserInfo UserInfo
				{
				get { return _UserInfo; }
				}

			/// <summary>The logged-in user's ID. This is intended to be serialized out.</summary>
			public int UserID
				{
				// Read from the user info on each access, and likewise only available when the
				// two-argument constructor supplied it.
				get
					{
					return _UserInfo.ID;
					}
				set
					{
					/*no-op*/
					}
				}

			/// <summary>The user's Windows account ID. This is intended to be serialized out.</summary>
			public string WindowsUserID
				{
				get { return _WindowsUserID; }
				set
					{
					if (_WindowsUserID != value)
						_WindowsUserID = value;
					}
				}

			/// <summary>The user's workstation name. This is intended to be serialized out.</summary>
			public string WorkstationName
				{
				get { return _WorkstationName; }
				set
					{
					if (_WorkstationName != value)
						_WorkstationName = value;
					}
				}

			/// <summary>
			/// Creates a List of <c>AssemblyVersionInfo</c> objects out of the currently loaded
			/// assemblys in the app domain.
			/// </summary>
			/// <param name="versionProvider"></param>
			/// <returns></returns>
			internal static List<AssemblyVersionInfo> GetAssemblyVersionInfo(IVersionInfoProvider versionProvider)
				{
				// Entries with the same full name collapse to the first one. Two loads of one
				// simple name with different full names (for example different versions) both
				// stay. The list is sorted by simple name, and an empty provider gives an empty
				// list.
				var verInfos = versionProvider.GetVersionInfos()
					.GroupBy(item => item.AssemblyFullName)
					.Select(groupedItem => groupedItem.First())
					.OrderBy(uniqueItem => uniqueItem.AssemblyName)
					.Select(item => new AssemblyVersionInfo(item.AssemblyName, item.AssemblyVersion, item.FileVersion, item.PublicKeyTokenString))
					;

				var assemblyList = new List<AssemblyVersionInfo>(verInfos);
				return assemblyList;
				}

			#region AssemblyVersionInfo

			/// <summary>
			/// Contains information about an assembly's current version/revision and also the assembly's file version.
			/// </summary>
			public sealed class AssemblyVersionInfo
				{
				#region AssemblyVersionInfo implementation

				private string _PublicKeyTokenString;
				private XmlVersionHelper _AssemblyVersion;
				private XmlVersionHelper _FileVersion;

				/// <summary>Parameterless constructor used for the XML serialization constructs.</summary>
				public AssemblyVersionInfo()
					{
					}

				/// <summary>
				/// Parameterized constructor for an <c>AssemblyVersionInfo</c>. 
				/// </summary>
				/// <param name="assemblyName"></param>
				/// <param name="assemblyVersion"></param>
				/// <param name="fileVersion"></param>
				/// <param name="publicKeyTokenString"></param>
				public AssemblyVersionInfo(string assemblyName, Version assemblyVersion, Version fileVersion, string publicKeyTokenString)
					{
					_AssemblyVersion = new XmlVersionHelper(assemblyName, assemblyVersion);
					_FileVersion = new XmlVersionHelper(assemblyName, fileVersion);
					_PublicKeyTokenString = publicKeyTokenString;
					}

				/// <summary>Current version for the assembly.</summary>
				public XmlVersionHelper AssemblyVersion
					{
					get { return _AssemblyVersion; }
					// No-op setter for the same reason: XmlSerializer only writes read/write
					// properties.
					set
						{
						/* no-op */
						}
					}

				/// <summary>Version for the assembly's corresponding file.</summary>
				public XmlVersionHelper FileVersion
					{
					get { return _FileVersion; }
					set
						{
						/* no-op */
						}
					}

				/// <summary>32 character hex string representing an assembly's public key token.</summary>
				public string PublicKeyTokenString
					{
					get
						{
						return _PublicKeyTokenString;
						}
					set
						{
						if (_PublicKeyTokenString != value)
							_PublicKeyTokenString = value;
						}
					}

				#region XmlVersionHelper

				/// <summary>
				/// Helps with xml serialization of assembly version information.
				/// </summary>
				public sealed class XmlVersionHelper
					{
					#region XmlVersionHelper implementation

					private Version _Version;
					private String _AssemblyName;

					/// <summary>Parameterless constructor used for the XML serialization constructs.</summary>
					public XmlVersionHelper()
						{
						}

					/// <summary>
					/// Parameterized constructor for an <c>XmlVersionHelper</c>.
					/// </summary>
					/// <param name="asmName"></param>
					/// <param name="version"></param>
					public XmlVersionHelper(string asmName, Version version)
						{
						_Version = version;
						_AssemblyName = asmName;
						}

					/// <summary>The name of the assembly whose version is being serialized.</summary>
					[XmlAttribute]
					public string AssemblyName
						{
						get { return _AssemblyName; }
						set
							{
							/* no-op */
							}
						}

					/// <summary>The assembly's first version number.</summary>
					[XmlAttribute]
					public string Major
						{
						// Version components that were never set read as -1. For example, new
						// Version(1, 2) serializes as Major="1" Minor="2" Build="-1"
						// Revision="-1".
						get { return _Version.Major.ToString(); }
						set
							{
							// Each setter rebuilds the Version from the current one, so _Version
							// must already be set. The value must parse as an int in the current
							// culture. Every component must be 0 or more, because the four-part
							// Version constructor throws ArgumentOutOfRangeException for -1.
							_Version = new Version(int.Parse(value), _Version.Minor, _Version.Build, _Version.Revision);
							}
						}

					/// <summary>The assembly's second version number.</summary>
					[XmlAttribute]
					public string Minor
						{
						get { return _Version.Minor.ToString(); }
						set
							{
							_Version = new Version(_Version.Major, int.Parse(value), _Version.Build, _Version.Revision);
							}
						}

					/// <summary>The assembly's third version number.</summary>
					[XmlAttribute]
					public string Build
						{
						get { return _Version.Build.ToString(); }
						set
							{
							_Version = new Version(_Version.Major, _Version.Minor, int.Parse(value), _Version.Revision);
							}
						}

					/// <summary>The assembly's fourth version number.</summary>
					[XmlAttribute]
					public string Revision
						{
						get { return _Version.Revision.ToString(); }
						set
							{
							_Version = new Version(_Version.Major, _Version.Minor, _Version.Build, int.Parse(value));
							}
						}

					#endregion XmlVersionHelper implementation
					}

				#endregion XmlVersionHelper

				/// <summary>
				/// Highlight of the <c>AssemblyVersionInfo</c> instance.
				/// </summary>
				/// <returns></returns>
				public override String ToString()
					{
					// A null or empty token is shown as NONE.
					return string.Format("{0} : ASMVer: {1}.{2}.{3}.{4} FileVer: {5}.{6}.{7}.{8} PublicKeyToken: {9}",
						_AssemblyVersion.AssemblyName,
						_AssemblyVersion.Major, _AssemblyVersion.Minor, _AssemblyVersion.Build, _AssemblyVersion.Revision,
						_FileVersion.Major, _FileVersion.Minor, _FileVersion.Build, _FileVersion.Revision,
						string.IsNullOrEmpty(_PublicKeyTokenString) ? "NONE" : _PublicKeyTokenString
					);
					}

				#endregion AssemblyVersionInfo implementation
				}

			#endregion AssemblyVersionInfo
			#endregion SessionInfo implementation
			}

		#endregion SessionInfo

		#region Public static members

		/// <summary>Version of the VELVATEC.Common.DB assembly.</summary>
		public static Version Version { get { return _Version; } }

		/// <summary>
		/// Enforced by the CheckInterval setter.
		/// </summary>
		public static readonly TimeSpan MinimumCheckInterval = TimeSpan.FromMinutes(1); // no less than 1 minute intervals for the intermittent checking.
		public static readonly TimeSpan DefaultCheckInterval = TimeSpan.FromMinutes(10); // default interval is 10 minutes.

		/// <summary>
		/// Written into the database version function during bootstrap. Raising it makes any
		/// database that reports an older engine go through UpgradeEngine on the next bootstrap.
		/// </summary>
		private static readonly Version _Version = new Version(1, 5, 0, 1);
		private static readonly Version VersionOneFive = new Version(1, 5, 0, 0);
		private static readonly Version VersionOne = new Version(1, 0, 0, 0);

		/// <summary>
		/// Bootstraps the DB's apvers schema with the appropriate tables, procedures and functions.
		/// </summary>
		/// <param name="connectionProvider"></param>
		public static void BootstrapDB(IDBConnectionProvider connectionProvider)
			{
			if (connectionProvider == null)
				throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");

			using (var connection = connectionProvider.CreateConnection(dtcSafeConnection: true))
				{
				connection.Open();
				using (var transaction = connection.BeginTransaction()) // Defaults to read committed isolation level.
				{
				try
					{
					// All creation and replacement steps share one transaction. The commit below
					// is reached only when every step succeeded.
					BootstrapDB(connectionProvider, transaction);
					}
				catch (Exception ex)
					{
					// Any failure rolls back every step taken so far, and the cause is kept as the
					// inner exception.
					transaction.Rollback();
					throw new Exception("Failed to bootstrap App-Versioning DB-structures.", ex);
					}
				transaction.Commit();
				}
				connection.Close();
				}
			}

		/// <summary>
		/// Bootstraps the DB's apvers schema with the appropriate tables, procedures and functions.
		/// </summary>
		/// <param name="connectionProvider"></param>
		/// <param name="transaction"></param>
		private static void BootstrapDB(IDBConnectionProvider connectionProvider, DbTransaction transaction)
			{
			// Make sure the DB engine version function exists and is current.
			bool engineUpdateChecked = false;

			// Loop until the version function exists and reports a version no older than _Version.
			// When the function is missing it is created with the current numbers and the loop
			// stops. When the database reports an older engine, UpgradeEngine must leave the
			// function dropped, or this loop never ends. When the database reports a newer engine,
			// nothing is changed.
			while (!engineUpdateChecked)
				{
				if (!CommonDBUtils.FunctionExists(transaction, Properties.Resources.DBAppVersion_000VersionFunctionName))
					{
					// The resource SQL is a format string with {0} to {3} for major, minor, build
					// and revision. Any literal braces in it must be doubled.
					var sql = string.Format(Properties.Resources.DBAppVersion_000VersionFunctionSQL, _Version.Major, _Version.Minor, _Version.Build, _Version.Revision);
					DAL.Inline.ExecuteNonQuery(transaction, sql);
					engineUpdateChecked = true;
					}
				else
					{
					// The engine version is read through the provider's own connection, not
					// through this transaction.
					var dbEngine = GetDBEngineVersion(connectionProvider);

					if (dbEngine < _Version)
						UpgradeEngine(transaction, dbEngine);
					else
						engineUpdateChecked = true;
					}
				}

			// Each of these objects is created only when absent. Existing tables, functions and
			// views are left as they are even when their resource SQL has changed. Only the two
			// procedures below are replaced.
			if (!CommonDBUtils.TableExists(transaction, Properties.Resources.DBAppVersion_00SessionsTableName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_00SessionsTableSQL);

			if (!CommonDBUtils.TableExists(transaction, Properties.Resources.DBAppVersion_01SessionAssemblyInfoTableName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_01SessionAssemblyInfoTableSQL);

			if (!CommonDBUtils.FunctionExists(transaction, Properties.Resources.DBAppVersion_02BigintVersionToStringFunctionName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_02BigintVersionToStringFunctionSQL);

			if (!CommonDBUtils.FunctionExists(transaction, Properties.Resources.DBAppVersion_03VersionAsStringFunctionName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_03VersionAsStringFunctionSQL);

			if (!CommonDBUtils.FunctionExists(transaction, Properties.Resources.DBAppVersion_04VersionAsBigintFunctionName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_04VersionAsBigintFunctionSQL);

			if (!CommonDBUtils.ViewExists(transaction, Properties.Resources.DBAppVersion_05AssemblyVersionsViewName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_05AssemblyVersionsViewSQL);

			if (!CommonDBUtils.ViewExists(transaction, Properties.Resources.DBAppVersion_06LatestAssemblyVersionViewName))
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_06LatestAssemblyVersionViewSQL);

			if (!CommonDBUtils.StoredProcedureExists(transaction, Properties.Resources.DBAppVersion_07SessionUpsertProcName))
				{
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_07SessionUpsertProcSQL);
				}
			else
				{// Check to see if it's the latest version.
				// Existing procedures are compared by the hash of their current script against the
				// hash of the resource SQL, ignoring case in the hash strings. Whenever the text
				// differs, the procedure is dropped and recreated.
				var currentScript = CommonDBUtils.GetProcedureScript(transaction, Properties.Resources.DBAppVersion_07SessionUpsertProcName);
				string currentStoredProcHash = Security.CreateHashString(currentScript);
				string newConstantProcHash = Security.CreateHashString(Properties.Resources.DBAppVersion_07SessionUpsertProcSQL);

				if (!currentStoredProcHash.Equals(newConstantProcHash, StringComparison.OrdinalIgnoreCase))
					{
					//Drop it.
					using (var command = transaction.CreateCommand())
						{
						// Guarded by IF EXISTS so the drop does not fail when the object is
						// already gone. It runs inside the bootstrap transaction, so a failure
						// later in the bootstrap rolls the drop back as well.
						var dropStatement = "IF EXISTS (SELECT *  "
						                    + "FROM dbo.sysobjects  "
						                    + "WHERE id = OBJECT_ID(N'" + Properties.Resources.DBAppVersion_07SessionUpsertProcName + "')    AND OBJECTPROPERTY(id,N'IsProcedure') = 1)  "
						                    + "DROP PROCEDURE " + Properties.Resources.DBAppVersion_07SessionUpsertProcName;
						command.CommandType = CommandType.Text;
						command.CommandText = dropStatement;
						command.ExecuteNonQuery();
						}

					// Create it.
					DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_07SessionUpsertProcSQL);
					}
				}

			if (!CommonDBUtils.StoredProcedureExists(transaction, Properties.Resources.DBAppVersion_08SessionGETProcName))
				{
				DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_08SessionGETProcSQL);
				}
			else
				{// Check to see if it's the latest version.
				var currentScript = CommonDBUtils.GetProcedureScript(transaction, Properties.Resources.DBAppVersion_08SessionGETProcName);
				string currentStoredProcHash = Security.CreateHashString(currentScript);
				string newConstantProcHash = Security.CreateHashString(Properties.Resources.DBAppVersion_08SessionGETProcSQL);

				if (!currentStoredProcHash.Equals(newConstantProcHash, StringComparison.OrdinalIgnoreCase))
					{
					//Drop it.
					using (var command = transaction.CreateCommand())
						{
						var dropStatement = "IF EXISTS (SELECT *  "
						                    + "FROM dbo.sysobjects  "
						                    + "WHERE id = OBJECT_ID(N'" + Properties.Resources.DBAppVersion_08SessionGETProcName + "')    AND OBJECTPROPERTY(id,N'IsProcedure') = 1)  "
						                    + "DROP PROCEDURE " + Properties.Resources.DBAppVersion_08SessionGETProcName;
						command.CommandType = CommandType.Text;
						command.CommandText = dropStatement;
						command.ExecuteNonQuery();
						}

					// Create it.
					DAL.Inline.ExecuteNonQuery(transaction, Properties.Resources.DBAppVersion_08SessionGETProcSQL);
					}
				}
			}

		/// <summary>
		/// Clears out all session information rows off of the apVers (App Version) DB. 
		/// Helpful in forcing a version upgrade change, etc.
		/// </summary>
		/// <param name="connectionInfo"></param>
		public static void ClearVersionInformation(SqlDBConnectionInfo connectionInfo)
			{
			if (connectionInfo == null)
				throw new ArgumentNullException("connectionInfo");

			using (var connection = new SqlConnection(connectionInfo.ADONETDTCSafeConnectionString))
				{
				connection.Open();

				using (SqlCommand command = connection.CreateCommand())
					{
					command.CommandType = CommandType.Text;
					// No WHERE clause, so every session row of every user is deleted.
					command.CommandText = "DELETE FROM " + Properties.Resources.DBAppVersion_00SessionsTableName;
					command.ExecuteNonQuery();
					// Reached only after the delete succeeded.
					System.Media.SystemSounds.Beep.Play();
					}
				connection.Close();
				}
			}

		public static DataTable GetActiveSessions(IDBConnectionProvider connectionProvider)
			{
			return GetActiveSessions(connectionProvider, null);
			}

		public static DataTable GetActiveSessions(IDBConnectionProvider connectionProvider, UserInfo excludedUser)
			{
			// Name and value pairs for the procedure call. The value stays null when excludedUser
			// is null.
			var _params = new object[] { "@excludeID", null, };
			if (excludedUser != null)
				_params[1] = excludedUser.ID;
			var dt = DAL.Procs.GetDataTable(connectionProvider, "Sessions_GET", _params);
			return dt;
			}

		public static Version GetDBEngineVersion(IDBConnectionProvider connectionProvider)
			{
			if (connectionProvider == null) throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");

			var sql = "SELECT [major], [minor], [build], [revision] FROM " + Properties.Resources.DBAppVersion_000VersionFunctionName + "()";

			int major, minor, build, revision;
			using (var dt = DAL.Inline.GetDataTable(connectionProvider, sql))
				{
				// Exactly one row is required; zero rows or several rows are both treated as
				// failure.
				if (dt == null || dt.Rows.Count != 1)
					throw new Exception(Properties.Resources.DBAppVersion_000VersionFunctionName + " failed to return version information.");

				var row = dt.Rows[0];

				// The casts need the function to return non-null int columns. Any other SQL type,
				// or NULL, throws InvalidCastException.
				major = (int)row["major"];
				minor = (int)row["minor"];
				build = (int)row["build"];
				revision = (int)row["revision"];
				}
			return new Version(major, minor, build, revision);
			}

		public static void GetRequiredVersionInfoDataTable(SqlDBConnectionInfo connectionInfo, DataTable expectedVersionsTable)
			{
			using (var cn = new SqlConnection(connectionInfo.ADONETDTCSafeConnectionString))
				{
				cn.Open();
				using (var cmd = cn.CreateCommand())
					{
					cmd.CommandType = CommandType.Text;
					cmd.CommandText = "SELECT * FROM " + Properties.Resources.DBAppVersion_06LatestAssemblyVersionViewName;
					using (var da = new SqlDataAdapter(cmd))
						{
						// Fill appends to the caller's table, so rows already in it are kept.
						da.Fill(expectedVersionsTable);
						}
					}
				cn.Close();
				}
			}

		/// <summary>
		/// Generate a DataTable containing the user's currently loaded assemblies and versions.
		/// </summary>
		/// <returns></returns>
		public static DataTable GetVersionInfoDataTable()
			{
			return GetVersionInfoDataTable(new SimpleVersionProvider());
			}

		public static DataTable GetVersionInfoDataTable(Assembly assembly)
			{
			return GetVersionInfoDataTable(new SimpleVersionProvider(assembly));
			}

		public static DataTable GetVersionInfoDataTable(IVersionInfoProvider versionProvider)
			{
			var list = SessionInfo.GetAssemblyVersionInfo(versionProvider);
			var dt = new DataTable();

			dt.Columns.Add("Assembly", typeof(string));
			dt.Columns.Add("Assembly Version", typeof(string));
			dt.Columns.Add("File Version", typeof(string));

			foreach (var item in list)
				{
				var row = dt.NewRow();
				row["Assembly"] = item.AssemblyVersion.AssemblyName;
				// Undefined components print as -1. For example, Version 1.2 shows as "1.2.-1.-1".
				row["Assembly Version"] = string.Format("{0}.{1}.{2}.{3}", item.AssemblyVersion.Major, item.AssemblyVersion.Minor, item.AssemblyVersion.Build, item.AssemblyVersion.Revision);
				row["File Version"] = string.Format("{0}.{1}.{2}.{3}", item.FileVersion.Major, item.FileVersion.Minor, item.FileVersion.Build, item.FileVersion.Revision);
				dt.Rows.Add(row);
				}
			return dt;
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="userinfo"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, out DataTable mismatchedVersionsTable)
			{
			// These overloads default readOnly and ignoreFrameworkFileVersionDifferences to false
			// and use a SimpleVersionProvider unless a provider or assembly is given.
			return IsAppUpToDate(connectionInfo, false, userinfo, new SimpleVersionProvider(), false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(), false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="userinfo"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, false, userinfo, new SimpleVersionProvider(), ignoreFrameworkFileVersionDifferences, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(), ignoreFrameworkFileVersionDifferences, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="userinfo"></param>
		/// <param name="assembly"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, Assembly assembly, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, false, userinfo, new SimpleVersionProvider(assembly), false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="assembly"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, Assembly assembly, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(assembly), false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="userinfo"></param>
		/// <param name="assembly"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, Assembly assembly, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, false, userinfo, new SimpleVersionProvider(assembly), ignoreFrameworkFileVersionDifferences, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="assembly"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, Assembly assembly, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(assembly), ignoreFrameworkFileVersionDifferences, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="userinfo"></param>
		/// <param name="versionInfoProvider"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, false, userinfo, versionInfoProvider, false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="versionInfoProvider"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, versionInfoProvider, false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="userinfo"></param>
		/// <param name="versionInfoProvider"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			return IsAppUpToDate(connectionInfo, false, userinfo, versionInfoProvider, ignoreFrameworkFileVersionDifferences, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="versionInfoProvider"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences, out DataTable mismatchedVersionsTable)
			{
			// ignoreMissingAssemblies defaults to false, so rows reported as Missing are kept.
			return IsAppUpToDate(connectionInfo, readOnly, userinfo, versionInfoProvider, ignoreFrameworkFileVersionDifferences, false, out mismatchedVersionsTable);
			}

		/// <summary>
		/// Polls the db server to see if the currently loaded assemblies match what the db server knows about.
		/// </summary>
		/// <param name="connectionInfo">The DB connection string.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo"></param>
		/// <param name="versionInfoProvider"></param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		/// <param name="ignoreMissingAssemblies"></param>
		/// <param name="mismatchedVersionsTable">Output: contains rows describing what was out of date or missing.</param>
		public static bool IsAppUpToDate(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences, bool ignoreMissingAssemblies, out DataTable mismatchedVersionsTable)
			{
			var upToDate = false;

			// Constructing the overseer bootstraps the database before Attest runs the upsert
			// procedure.
			using (var overseer = new DBAppVersionOverseer(connectionInfo, readOnly, userinfo, versionInfoProvider, ignoreFrameworkFileVersionDifferences, ignoreMissingAssemblies))
				{
				upToDate = overseer.Attest();

				// We need to Clone() the data table because it's being dispose off in the Dispose() method.
				// We don't want to return a disposed object.
				mismatchedVersionsTable = overseer.MismatchedVersionsTable.Clone();
				// Rows are copied by value through ItemArray into the cloned schema, so the
				// returned table does not depend on the overseer's table, which is disposed with
				// the overseer.
				foreach (DataRow row in overseer.MismatchedVersionsTable.Rows)
					{
					mismatchedVersionsTable.Rows.Add(row.ItemArray);
					}
				}
			return upToDate;
			}

		private static void UpgradeEngine(DbTransaction transaction, Version dbEngineVersion)
			{
			if (dbEngineVersion.Equals(VersionOne))
				if (Version.Equals(VersionOneFive))
					CommonDBUtils.DropStoredProcedure(transaction, Properties.Resources.DBAppVersion_07SessionUpsertProcName);

			// Just blow away the DB-Version UDF and recreate it.
			CommonDBUtils.DropFunction(transaction, Properties.Resources.DBAppVersion_000VersionFunctionName);
			}

		/// <summary>Raised whenever an assembly's version information doesn't match what the DB is aware of.</summary>
		public event DBAppOutOfDateEventHandler OutOfDate;
		protected virtual void OnOutOfDate()
			{
			// The handler is copied to a local so the null check and the call use the same
			// delegate, even if a subscriber detaches on another thread. Reading
			// MismatchedVersionsTable here can start a database query when no check has run yet.
			var handler = OutOfDate;
			if (handler != null)
				handler(this, MismatchedVersionsTable);
			}

		#endregion Public static members
		#region Private members

		private SqlDBConnectionInfo _ConnectionInfo;
		private IUserInfo _UserInfo;
		private IVersionInfoProvider _VersionProvider;

		private bool _CheckIntermittently;
		private TimeSpan _CheckInterval;
		private bool _ReadOnly;
		private bool _IgnoreFrameworkFileVersionChanges;
		private bool _IgnoreMissingFiles;

		/// <summary>
		/// A Windows Forms timer, so Tick is raised on the UI thread. It is replaced rather than
		/// reconfigured whenever the interval or the on/off state changes.
		/// </summary>
		private System.Windows.Forms.Timer _CheckTimer;
		private DataTable _MismatchedVersionsTable;

		#endregion Private members
		#region Constructors

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo) : this(connectionInfo, false, userinfo, new SimpleVersionProvider(), false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo) : this(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(), false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, false, userinfo, new SimpleVersionProvider(), ignoreFrameworkFileVersionDifferences)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences"></param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(), ignoreFrameworkFileVersionDifferences)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="assembly">The assembly to verify.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, Assembly assembly) : this(connectionInfo, false, userinfo, new SimpleVersionProvider(assembly), false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="assembly">The assembly to verify.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, Assembly assembly) : this(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(assembly), false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="assembly">The assembly to verify.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences">Do not alert if the file version contains VELVATEC corporate version number.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, Assembly assembly, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, false, userinfo, new SimpleVersionProvider(assembly), ignoreFrameworkFileVersionDifferences)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="assembly">The assembly to verify.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences">Do not alert if the file version contains VELVATEC corporate version number.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, Assembly assembly, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, readOnly, userinfo, new SimpleVersionProvider(assembly), ignoreFrameworkFileVersionDifferences)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="versionInfoProvider">Provides the information about the assembly's information.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider) : this(connectionInfo, false, userinfo, versionInfoProvider, false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="versionInfoProvider">Provides the information about the assembly's information.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider) : this(connectionInfo, readOnly, userinfo, versionInfoProvider, false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="versionInfoProvider">Provides the information about the assembly's information.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences">Do not alert if the file version contains VELVATEC corporate version number.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, false, userinfo, versionInfoProvider, ignoreFrameworkFileVersionDifferences)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="versionInfoProvider">Provides the information about the assembly's information.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences">Do not alert if the file version contains VELVATEC corporate version number.</param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences) : this(connectionInfo, readOnly, userinfo, versionInfoProvider, ignoreFrameworkFileVersionDifferences, false)
			{
			}

		/// <summary>
		/// Constructs a new instance of a <c>DBAppVersionOverseer</c> giving it the provided 
		/// connection string and user-info, as well as signing it up for events.
		/// </summary>
		/// <param name="connectionInfo">Connection string used to return data to compare against.</param>
		/// <param name="readOnly"></param>
		/// <param name="userinfo">Information about the currently logged-in user.</param>
		/// <param name="versionInfoProvider">Provides the information about the assembly's information.</param>
		/// <param name="ignoreFrameworkFileVersionDifferences">Do not alert if the file version contains VELVATEC corporate version number.</param>
		/// <param name="ignoreMissingFiles"></param>
		public DBAppVersionOverseer(SqlDBConnectionInfo connectionInfo, bool readOnly, IUserInfo userinfo, IVersionInfoProvider versionInfoProvider, bool ignoreFrameworkFileVersionDifferences, bool ignoreMissingFiles)
			{
			if (connectionInfo == null)
				throw new ArgumentNullException("connectionInfo");

			if (userinfo == null)
				throw new ArgumentNullException("userinfo");

			if (versionInfoProvider == null)
				throw new ArgumentNullException("versionInfoProvider");

			_ConnectionInfo = connectionInfo;
			_UserInfo = userinfo;
			_VersionProvider = versionInfoProvider;
			_IgnoreFrameworkFileVersionChanges = ignoreFrameworkFileVersionDifferences;
			_ReadOnly = readOnly;
			_IgnoreMissingFiles = ignoreMissingFiles;

			// _CheckInterval starts as TimeSpan.Zero, so assigning the default is always a change
			// and passes the one-minute minimum. CheckIntermittently is already false, so setting
			// it creates no timer.
			CheckInterval = DefaultCheckInterval;
			CheckIntermittently = false;

			// Bootstrap runs last, after all fields are set. Every construction checks, and may
			// alter, the database objects, and a bootstrap failure makes the constructor throw.
			BootstrapDB();
			}

		/// <summary>
		/// Initialized at the declaration, which runs before the constructor body. This lets the
		/// CheckInterval and CheckIntermittently assignments in the constructor lock it.
		/// </summary>
		private object _TimerLock = new object();
		#endregion Constructors
		#region Private methods

		private void _CheckTimer_Tick(object sender, EventArgs e)
			{
			// Captured here, while still on the UI thread where the Windows Forms timer ticks. On
			// the pool thread SynchronizationContext.Current is null, so the out-of-date event
			// could not be sent back to the UI without this capture.
			var uiContext = SynchronizationContext.Current;

			// Co-opt a worker thread.
			ThreadStart doCheck = () =>
				{
				// This is the same lock the CheckIntermittently and CheckInterval setters take, so
				// the timer cannot be replaced or torn down while a check is in progress.
				lock (_TimerLock)
					{
					if (_CheckTimer == null)
						return;
					try
						{
						// Pause timer while checking.
						_CheckTimer.Enabled = false;

						if (!Attest())
							{
							// Return to UI thread.
							SendOrPostCallback resultContext = _ => OnOutOfDate();
							// Post is asynchronous, so OutOfDate handlers run later on the UI
							// thread and may touch controls. The worker does not wait for them.
							uiContext.Post(resultContext, null);
							}
						}
					finally
						{
						// Reset timer.
						_CheckTimer.Enabled = true;
						}
					}
				};

			// EndInvoke completes the asynchronous call, and any exception thrown inside doCheck
			// surfaces here on the pool thread.
			AsyncCallback callback = ar =>
			{
			// We're done processing.
			try
				{
				doCheck.EndInvoke(ar);  // Required!
				}
			catch (Exception exc)
				{
				Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") during the intermittent version check: " + exc.ToHumanReadableString(), typeof(DBAppVersionOverseer).Name);
				}
			};
			// Delegate BeginInvoke runs doCheck on a thread pool thread, so the database call in
			// Attest does not block the UI thread. This form of asynchronous delegate call works
			// on .NET Framework but not on .NET Core.
			doCheck.BeginInvoke(callback, null);
			}

		#endregion Private methods
		#region Public properties

		/// <summary>
		/// When set to true this instance of a <c>DBAppVersionOverseer</c> will
		/// automatically check after a little while (<see cref="CheckInterval"/>) for any
		/// version/revision changes to the data tables within the SQL Server DB.
		/// </summary>
		public bool CheckIntermittently
			{
			get { return _CheckIntermittently; }
			set
				{
				lock (_TimerLock)
					{
					// Acts only on a change. ToggleTimer always tears down any existing timer
					// before it creates a new one.
					if (_CheckIntermittently != value)
						{
						_CheckIntermittently = value;
						ToggleTimer(_CheckIntermittently);
						}
					}
				}
			}

		/// <summary> When <c>CheckIntermittently</c> is true the value represents
		/// the amount of time to wait until the next check. NOTE: Anything less than
		/// 1 minute is inadequate. Anything over 2 hours is a waste. 10 minutes is the
		/// default when intermittent checking is active.</summary>
		public TimeSpan CheckInterval
			{
			get { return _CheckInterval; }
			set
				{
				lock (_TimerLock)
					{
					if (_CheckInterval != value)
						{
						// Exactly one minute is accepted; only shorter intervals throw. For
						// example, 59 seconds throws and 60 seconds is accepted. No upper bound is
						// enforced.
						if (value < MinimumCheckInterval)
							{
							var ex = new ArgumentOutOfRangeException("CheckInterval must be greater than the minimum of " + MinimumCheckInterval.TotalMinutes + " minutes.");
							throw ex;
							}
						_CheckInterval = value;
						if (CheckIntermittently)
							{
							// The timer is stopped and started again so the new interval takes
							// effect at once. The countdown restarts from zero.
							ToggleTimer(false);
							ToggleTimer(true);
							}
						}
					}
				}
			}

		/// <summary>Encapsulates the DB's connection data.</summary>
		public SqlDBConnectionInfo ConnectionInfo
			{
			get { return _ConnectionInfo; }
			}

		/// <summary>
		/// Takes effect on the next check only; the current table is not refiltered.
		/// </summary>
		public bool IgnoreFrameworkFileVersionChanges
			{
			get { return _IgnoreFrameworkFileVersionChanges; }
			set
				{
				if (_IgnoreFrameworkFileVersionChanges != value)
					{
					_IgnoreFrameworkFileVersionChanges = value;
					}
				}
			}

		/// <summary>When not null returns a <c>DataTable</c> containing each of the 
		/// assemblies who's version doesn't match the DB's expectations.</summary>
		public DataTable MismatchedVersionsTable
			{
			get
				{
				// Lazy: the first read runs the upsert procedure against the database.
				if (_MismatchedVersionsTable == null)
					UpdateDataTable();

				return _MismatchedVersionsTable;
				}
			}

		public bool ReadOnly
			{
			get { return _ReadOnly; }
			set
				{
				if (_ReadOnly != value)
					{
					_ReadOnly = value;
					}
				}
			}

		/// <summary>Encapsulates user information.</summary>
		public IUserInfo UserInfo
			{
			get { return _UserInfo; }
			}

		/// <summary>Encapsulates version information (assembly-version number and file-version number).</summary>
		public IVersionInfoProvider VersionProvider
			{
			get { return _VersionProvider; }
			}

		/// <summary>Returns a Boolean value indicating whether there were any
		/// mismatches or not.</summary>
		public bool Attest()
			{
			UpdateDataTable();
			// True only when the procedure, after filtering, reported no rows. Every call queries
			// the database again.
			return (_MismatchedVersionsTable.Rows.Count <= 0);
			}

		private void BootstrapDB()
			{
			BootstrapDB(_ConnectionInfo);
			}

		private void ToggleTimer(bool enableTimer)
			{
			if (_CheckTimer != null)
				{
				// The timer is disabled and unhooked before disposal so the old instance cannot
				// raise another tick.
				_CheckTimer.Enabled = false;
				_CheckTimer.Tick -= _CheckTimer_Tick;
				_CheckTimer.Dispose();
				_CheckTimer = null;
				}

			// A Windows Forms timer ticks only while the thread that created it pumps messages.
			// This means CheckIntermittently should be turned on from the UI thread.
			if (enableTimer)
				{
				_CheckTimer = new System.Windows.Forms.Timer();
				_CheckTimer.Tick += new EventHandler(_CheckTimer_Tick);
				// Timer.Interval is an int of milliseconds. For example, the 10 minute default
				// becomes 600000.
				_CheckTimer.Interval = (int)_CheckInterval.TotalMilliseconds;
				_CheckTimer.Enabled = true;
				}
			}

		private void UpdateDataTable()
			{
			// A fresh SessionInfo is built on every check, so assemblies loaded since the previous
			// check are included.
			var sinfo = new SessionInfo(_UserInfo, _VersionProvider);

			// Renaming this root element or any serialized property changes the XML the upsert
			// procedure receives.
			var xmlRootAtt = new XmlRootAttribute("SessionInformation");
			var xSerializer = new XmlSerializer(typeof(SessionInfo), xmlRootAtt);
			var memstream = new MemoryStream();
			xSerializer.Serialize(memstream, sinfo);
			var xml = Encoding.UTF8.GetString(memstream.ToArray());

			// A table handed out earlier by MismatchedVersionsTable is disposed here once a new
			// check starts.
			if (_MismatchedVersionsTable != null)
				_MismatchedVersionsTable.Dispose();

			_MismatchedVersionsTable = new DataTable();

			using (var cn = new SqlConnection(_ConnectionInfo.ADONETDTCSafeConnectionString))
				{
				using (var cmd = cn.CreateCommand())
					{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = Properties.Resources.DBAppVersion_07SessionUpsertProcName;

					var p = new SqlParameter("@versionInfoXml", SqlDbType.Xml);
					p.Value = xml;
					cmd.Parameters.Add(p);

					p = new SqlParameter("@readonly", SqlDbType.Bit);
					// Read on each call, so changing ReadOnly affects the next check.
					p.Value = ReadOnly;
					cmd.Parameters.Add(p);

					using (var dt = new DataTable())
						{
						cn.Open();
						dt.Load(cmd.ExecuteReader());
						cn.Close();

						if (_IgnoreMissingFiles)
							{
							// Exclude any rows reporting a <Missing> entry under Your File Version.
							_MismatchedVersionsTable = dt.Clone();
							// Requires the procedure result to contain a [Your File Version]
							// column. Rows whose value there is the text Missing are dropped.
							var mismatchedRows = dt.Select("[Your File Version]<>'Missing'");
							foreach (var row in mismatchedRows)
								{
								_MismatchedVersionsTable.ImportRow(row);
								}
							}
						else // Otherwise, copy entire results.
							_MismatchedVersionsTable = dt.Copy();
						}
					}
				}

			// After all that, if we're dealing with assembly versions that are strings with links in the versions string then usually we'll be told
			// that the assembly isn't in sync because it's not lock-step with the database.
			if (_IgnoreFrameworkFileVersionChanges && _MismatchedVersionsTable.Rows.Count > 0)
				{
				// Keeps only rows whose Assembly value, trimmed and lower-cased, starts with
				// "velvatec". For example, " VELVATEC.Common.DB" stays and "System.Data" is
				// removed. The rows to remove are collected with ToList first, because removing
				// rows while enumerating the collection throws. The Assembly column must hold a
				// non-null string.
				var removeList = _MismatchedVersionsTable.AsEnumerable().Where(row => !((string)row["Assembly"]).Trim().ToLower().StartsWith("velvatec")).ToList();
				foreach (var item in removeList)
					{
					_MismatchedVersionsTable.Rows.Remove(item);
					}
				}
			}

		#endregion Public properties
		#region Overridden methods & Event Handling Code

		#region IDisposable Implementation
		/// <summary>Raised when object has completed the Dispose operation.</summary>
		[field: NonSerialized]
		public event EventHandler Disposed;

		/// <summary>Raised when the instance of an object is about to be disposed of.</summary>
		[field: NonSerialized]
		public event EventHandler Disposing;

		/// <summary>
		/// Gets a value indicating whether this instance is disposed.
		/// </summary>
		/// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
		[Browsable(false)]
		public bool IsDisposed
			{
			get { return _Disposed; }
			}

		/// <summary>
		/// Gets a value indicating whether this instance is in the process of disposing.
		/// </summary>
		/// <value><c>true</c> if this instance is disposing; otherwise, <c>false</c>.</value>
		[Browsable(false)]
		public bool IsDisposing
			{
			get
				{
				return _IsDisposing;
				}
			protected set
				{
				_IsDisposing = value;
				}
			}

		[NonSerialized]
		private bool _Disposed;
		[NonSerialized]
		private bool _IsDisposing;
		[NonSerialized]
		private Object _DisposeLock;

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
			{
			Dispose(true);
			// No finalizer is declared in this class; the call stops finalizers of derived types
			// from running after disposal.
			GC.SuppressFinalize(this);
			}

		void IDisposable.Dispose()
			{
			Dispose();
			}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
			{
			if (disposing)
				{
				// A second Dispose returns at once. Dispose(false) does nothing here.
				if (Equals(_Disposed, true))
					return;

				// Creates the lock object only once, even when two threads race to dispose.
				Interlocked.CompareExchange(ref _DisposeLock, new Object(), null);
				lock (_DisposeLock)
					{
					IsDisposing = true;

					// ---- Dispose of other contained disposable objects.
					OnDisposing();

					try
						{
						// Setting this to false runs ToggleTimer, which unhooks and disposes the
						// timer.
						CheckIntermittently = false; // will dispose of the timer.
						}
					catch (Exception exc)
						{
						// Exceptions are only traced, so the table below is still released and the
						// Disposed event is still raised.
						Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") disabling the intermittent timer: " + exc.ToHumanReadableString(), typeof(DBAppVersionOverseer).Name);
						}

					try
						{
						if (_MismatchedVersionsTable != null)
							_MismatchedVersionsTable.Dispose();

						_MismatchedVersionsTable = null;
						}
					catch (Exception exc)
						{
						Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") disposing of the mismatched versions info table: " + exc.ToHumanReadableString(), typeof(DBAppVersionOverseer).Name);
						}

					_Disposed = true;
					IsDisposing = false;

					// ---- Raise Event
					OnDisposed();
					}
				}
			}

		/// <summary>
		/// Called when this instance has completed all disposing operations.
		/// </summary>
		protected virtual void OnDisposed()
			{
			var handler = Disposed;
			if (handler != null)
				handler(this, EventArgs.Empty);
			}

		[NonSerialized]
		private bool _OnDisposingRaised = false;

		/// <summary>
		/// Called when this instance is about to be disposed.
		/// </summary>
		protected virtual void OnDisposing()
			{
			// The event can't be raised more than once.
			if (_OnDisposingRaised) return;
			// ---- Raise Event
			var handler = Disposing;
			if (handler != null)
				handler(this, EventArgs.Empty);

			// The flag is set after the handlers have run.
			_OnDisposingRaised = true;
			}
		#endregion IDisposable Implementation
		#endregion Overridden methods & Event Handling Code
		}

	#endregion DBAppVersionOverseer
	}
