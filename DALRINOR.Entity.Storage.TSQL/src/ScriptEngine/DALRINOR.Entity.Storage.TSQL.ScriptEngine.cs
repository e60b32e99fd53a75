/*
 * Finds every .sql file under a root folder, wraps each in a TScript and runs those newer than the
 * database's current version. When a connection provider is given, the constructor first creates
 * the history table and procedure if they are absent. It then parses the folder into _Scripts,
 * sorted by version and then by path. ExecuteScripts picks the pending scripts through
 * GetScriptsToRun and hands them to the common DAL, which calls back into OnProgressChanged and
 * OnAsyncException as it works. BeginExecuteScripts runs the same work on a task and clears
 * _SyncContext afterwards.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.DataStructures;
using DALRINOR.Common.PCL.UtilityTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
	public sealed class ScriptEngine<TScript> : IScriptEngine<TScript>, IPathProvider where TScript : Script, new()
	{
		#region Public/Internal Methods

		/// <summary>
		/// Needs no engine instance: it hands history-table editing to the ScriptEngine of
		/// DbDAL.Common.
		/// </summary>
		public static void EditHistoryTable(IDBConnectionProvider connectionProvider)
		{
			((CommonDbDAL)DbDAL.Common).ScriptEngine.EditHistoryTable(connectionProvider);
		}

		/// <summary>
		/// Gives every script in the sequence the same DBVersion, replacing what each one held.
		/// </summary>
		public static void SetScriptVersions(IEnumerable<TScript> scripts, Version version)
		{
			foreach (TScript script in scripts)
			{
				script.DBVersion = version;
			}
		}

		#endregion

		#region IScriptEngine members

		public event ExceptionOccuredEventHandler AsyncException;

		/// <summary>
		/// The handler list is copied to a local so that an unsubscribe between the null check and
		/// the call cannot null it. Send blocks until the handlers return. When no context is set
		/// or current, a new default SynchronizationContext runs them on the calling thread.
		/// </summary>
		public void OnAsyncException(Exception ex)
		{
			var handlers = AsyncException;
			if (handlers != null)
			{
				SynchronizationContext sc = _SyncContext != null ? _SyncContext : (SynchronizationContext.Current ?? new SynchronizationContext());
				sc.Send(delegate
				{
					handlers(this, ex);
				}, null);
			}
		}


		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Starts a task running ExecuteScripts() and awaits it, then on the thread pool posts the
		/// start of finished. finished must not be started yet, because Task.Start throws on a
		/// started task. If ExecuteScripts throws, the await rethrows, so finished never starts and
		/// _SyncContext is not cleared.
		/// </summary>
		public async Task BeginExecuteScripts(Task finished)
		{
			Task executeScripts = new Task(ExecuteScripts);

			Action<IAsyncResult> executeScriptsFinished = delegate (IAsyncResult ar)
			{
				try
				{
					// Post falls back to the default context when _SyncContext is null. Exceptions
					// thrown by Post are reported through OnAsyncException.
					(_SyncContext ?? new SynchronizationContext()).Post(delegate
					{
						if (finished != null)
						{
							finished.Start();
						}
					}, null);
				}
				catch (Exception ex)
				{
					this.OnAsyncException(ex);
				}
				finally
				{
					// After one completed run, events go to the caller's current context or a
					// default one instead of the context given to the constructor.
					_SyncContext = null;
				}
			};

			executeScripts.Start();
			await executeScripts;
			await Task.Run(() => executeScriptsFinished(executeScripts));
		}


		/// <summary>
		/// Turns current/max into a truncated percentage: current 3 of max 8 gives 0.375 * 100 =
		/// 37. The event is raised synchronously through Send, the same way OnAsyncException raises
		/// its event.
		/// </summary>
		public void OnProgressChanged(string filename, int current, int max)
		{
			int progressPercentage = (int)(((float)current / max) * 100f);

			ProgressChangedEventArgs e;
			ProgressChangedEventHandler handlers = ProgressChanged;
			if (handlers != null)
			{
				e = new ProgressChangedEventArgs(progressPercentage, filename);
				SynchronizationContext sc = _SyncContext != null ? _SyncContext : (SynchronizationContext.Current ?? new SynchronizationContext());
				sc.Send(delegate
				{
					handlers(this, e);
				}, null);
			}
		}


		#endregion

		#region Private Members

		private IDBVersionInfoProvider _DBVersionProvider;
		private IDBConnectionProvider _ConnectionStringProvider;
		private string _ScriptRootPath;
		private bool _DebugMode;
		/// <summary>
		/// Every parsed script, ordered by version and then by relative path. The list is replaced
		/// each time the root path changes.
		/// </summary>
		private List<TScript> _Scripts;
		/// <summary>
		/// Context used to raise events; BeginExecuteScripts sets it to null once it finishes.
		/// </summary>
		private SynchronizationContext _SyncContext;

		#endregion

		#region Constructor

		/// <summary>
		/// Throws for a null, empty or missing folder before any field is set. With a connection
		/// provider, bootstrapping happens before the folder is parsed. The two-argument overload
		/// passes null providers, so its engine can list scripts but not select them to run,
		/// because GetScriptsToRun reads DBVersionProvider.
		/// </summary>
		public ScriptEngine(IDBVersionInfoProvider dbVersionInfoProvider, IDBConnectionProvider connectionStringProvider, string scriptsRootPath,
			SynchronizationContext syncContext, bool debug)
		{
			if (String.IsNullOrEmpty(scriptsRootPath))
			{
				throw new ArgumentNullException("scriptsRootPath", "Parameter 'scriptsRootPath' can not be null.");
			}
			if (!Directory.Exists(scriptsRootPath))
			{
				throw new ArgumentException("'scriptsRootPath': '" + scriptsRootPath + "' doesn't exist, or is not readable.");
			}
			_DBVersionProvider = dbVersionInfoProvider;
			_ConnectionStringProvider = connectionStringProvider;
			_ScriptRootPath = scriptsRootPath;
			_SyncContext = syncContext;
			_DebugMode = debug;

			if (connectionStringProvider != null)
			{
				BootstrapDB();
			}
			ParseScriptPath();
		}

		public ScriptEngine(IDBVersionInfoProvider dbVersionInfoProvider, IDBConnectionProvider connectionStringProvider, string scriptsRootPath,
			SynchronizationContext syncContext)
			: this(dbVersionInfoProvider, connectionStringProvider, scriptsRootPath, syncContext, false)
		{
		}

		public ScriptEngine(string scriptsRootPath, SynchronizationContext syncContext)
			: this(null, null, scriptsRootPath, syncContext, false)
		{ }

		#endregion

		#region Public Members

		public IDBConnectionProvider ConnectionStringProvider
		{
			[DebuggerStepThrough()]
			get { return this._ConnectionStringProvider; }
		}

		public IDBVersionInfoProvider DBVersionProvider
		{
			[DebuggerStepThrough()]
			get { return this._DBVersionProvider; }
		}

		public IEnumerable<TScript> Scripts
		{
			[DebuggerStepThrough()]
			get { return this._Scripts; }
		}

		public string ScriptRootPath
		{
			[DebuggerStepThrough()]
			get { return this._ScriptRootPath; }
			set
			{
				// The folder is parsed again only when the value changes, so assigning the same
				// path keeps the current script list.
				if (this._ScriptRootPath != value)
				{
					this._ScriptRootPath = value;
					ParseScriptPath();
				}
			}
		}

		private void BootstrapDB()
		{
			((CommonDbDAL)DbDAL.Common).ScriptEngine.BootstrapDB(_ConnectionStringProvider);
		}

		/// <summary>
		/// Throws if any script has a version equal to or above the provider's expected version.
		/// The message lists each such script as its version, a tab and its file name.
		/// </summary>
		private void DEBUG_CheckForVersionedUnreleasedScripts()
		{
			Version expectedVersion = _DBVersionProvider.ExpectedVersion;
			var latentVersionScripts = (from script in _Scripts
									   where script.DBVersion >= expectedVersion
									   select script).ToArray();
			if (latentVersionScripts.Length > 0)
			{
				var fileVersionInfo = from script in latentVersionScripts
									  select new
									  {
										  File = Path.GetFileName(script.RelativePath.AbsolutePath),
										  Version = script.DBVersion
									  };
				StringBuilder sb = new StringBuilder();
				foreach (var script in fileVersionInfo)
				{
					sb.AppendLine(script.Version.ToString() + "\t" + script.File);
				}
				throw new DALRINORCommonPortableException("Bad developer!  The following unreleased scripts have version info specified: " + Environment.NewLine + Environment.NewLine + sb.ToString());
			}
		}

		/// <summary>
		/// Keeps the scripts whose relative path is absent from the Path column of the history
		/// table. CaselessStringComparer does the matching, so a path that differs only in case
		/// counts as already run.
		/// </summary>
		private IEnumerable<TScript> DEBUG_ExcludeDeveloperExecutedScripts(IEnumerable<TScript> scripts)
		{
			TScript[] list = scripts.ToArray();
			List<TScript> toReturn = new List<TScript>(scripts.Count());
			using (DataTable dt = ((CommonDbDAL)DbDAL.Common).ScriptEngine.GetHistoryTable(_ConnectionStringProvider))
			{
				string[] scriptsRunInDB = dt.AsEnumerable().Select(row => (string)row["Path"]).ToArray();
				CaselessStringComparer comparer = new CaselessStringComparer();
				toReturn = new List<TScript>();
				foreach (TScript script in scripts)
				{
					if (!scriptsRunInDB.Contains(script.RelativePath.RelativePath, comparer))
					{
						toReturn.Add(script);
					}
				}
			}
			return toReturn;
		}

		public void ExecuteScripts()
		{
			this.ExecuteScripts(this.GetScriptsToRun());
		}

		/// <summary>
		/// Non-empty input goes to the common DAL. Both this method and the DAL enumerate scripts
		/// several times, and a deferred query such as the one from GetScriptsToRun is evaluated
		/// again on each pass.
		/// </summary>
		public void ExecuteScripts(IEnumerable<TScript> scripts)
		{
			if (scripts == null)
			{
				throw new ArgumentNullException("scripts", "Parameter 'scripts' can not be null.");
			}

			if (scripts.Count() == 0)
			{
				// If the installer is being run (Re-run by choice), we need to update teh DBVersionInfo expected version regardless of pending scripts.
				OnProgressChanged("DBVersionInfo Update", 100, 100);
				_DBVersionProvider.SetVersion(_DBVersionProvider.ExpectedVersion);
				return;
			}

			((CommonDbDAL)DbDAL.Common).ScriptEngine.ExecuteScripts(this, scripts);
		}

		/// <summary>
		/// Matching uses Version.Equals, so 1.0 and 1.0.0 do not match: their build components are
		/// -1 and 0.
		/// </summary>
		public IEnumerable<TScript> GetScriptsForVersion(Version version)
		{
			return from script in _Scripts
				   where script.DBVersion.Equals(version)
				   select script;
		}

		/// <summary>
		/// Keeps the scripts newer than the current database version and sorts them with
		/// ScriptVersionComparer, which places UNKNOWNVERSION last. OrderBy is stable, so scripts
		/// that share a version keep their path order from _Scripts. The query is lazy and reads
		/// CurrentDBVersion each time it is enumerated.
		/// </summary>
		public IEnumerable<TScript> GetScriptsToRun()
		{
			var toRun = from script in _Scripts
						where
							script.DBVersion > DBVersionProvider.CurrentDBVersion
						select script;
			toRun = toRun.OrderBy(script => script.DBVersion,
				new ScriptVersionComparer());
			return toRun;
		}

		private void ParseScriptPath()
		{
			Trace.WriteLine("Script Tree Parse : Start (UTC): " + DateTime.UtcNow.ToString(), typeof(ScriptEngine<TScript>).Name);

			IEnumerable<string> sqlScriptPaths = Directory.GetFiles(ScriptRootPath,
				"*.sql", SearchOption.AllDirectories);
			List<TScript> scripts = new List<TScript>();
			foreach (string path in sqlScriptPaths)
			{
				// A *.sql pattern can also return files whose extension only starts with .sql, so
				// each extension is checked again without regard to case.
				if (Path.GetExtension(path).ToLower() == ".sql")
				{
					TScript newScript = new TScript();
					newScript.Initialize(this._ScriptRootPath, path);
					scripts.Add(newScript);
				}
			}
			// This sort fixes the order that Scripts, Paths and KeyedPaths return.
			this._Scripts = (from script in scripts.OrderBy(script => script.DBVersion)
							 .ThenBy(script => script.RelativePath.RelativePath)
							 select script).ToList();
			Trace.WriteLine("Script Tree Parse : End (UTC): " + DateTime.UtcNow.ToString(), typeof(ScriptEngine<TScript>).Name);
		}

		#endregion

		#region IPathProvider
		/// <summary>
		/// Adds one entry per distinct version, keyed by its ToString. Scripts at 1.0 and 1.1 give
		/// the keys "1.0" and "1.1". Distinct keeps Add from throwing on a repeated key, and each
		/// value is a lazy query over _Scripts.
		/// </summary>
		public IDictionary<string, IEnumerable<string>> KeyedPaths
		{
			get
			{
				Dictionary<string, IEnumerable<string>> paths = new Dictionary<string, IEnumerable<string>>();
				IEnumerable<Version> versions = (from script in Scripts select script.DBVersion).Distinct();
				foreach (Version version in versions)
				{
					IEnumerable<string> pathVersions = from script in GetScriptsForVersion(version)
													   select script.RelativePath.AbsolutePath;
					paths.Add(version.ToString(), pathVersions);
				}
				return paths;
			}
		}

		/// <summary>
		/// Lazily yields the absolute path of each script, in _Scripts order.
		/// </summary>
		public IEnumerable<string> Paths
		{
			get
			{
				IEnumerable<string> paths = from script in Scripts
											select script.RelativePath.AbsolutePath;
				return paths;
			}
		}
		#endregion
	}
}
