/*
 * Creates a new SQL Server database with its own login, then runs a set of TScript scripts against
 * it, with the work kept off the UI thread. CreateDatabase starts a delegate on a background
 * invocation that calls BootstrapDB and bootstraps the version provider. Its completion callback
 * then calls RunScripts, which builds a ScriptEngine and executes the scripts in a second
 * background invocation. State passes through fields: _ConnectionInfo, _DbVersionInfoProvider and
 * _ScriptsPath are set before RunScripts reads them, and the engine's AsyncException handler sets
 * _ExceptionOccurred. ProgressUpdated and Finished are raised through the hosting form's
 * DoOnUIThread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using DALRINOR;
using DALRINOR.Common;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.Security;
using DALRINOR.Common.Utils;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;

namespace VELVATEC.Common.DB
{
	public class DBCreator<TScript>
		where TScript : Script, new()
	{
		Form _HostingForm;
		SynchronizationContext _SyncContext;
		bool _Success = false;
		SqlDBConnectionInfo _ConnectionInfo;
		bool _ExceptionOccurred;
		IDBVersionInfoProvider _DbVersionInfoProvider;
		string _ScriptsPath;

		public SqlDBConnectionInfo ConnectionInfo { get { return _ConnectionInfo; } }

		public bool SuccessfullyCreated { get { return true == _Success; } }

		public event EventHandler Finished;

		void OnFinished()
		{
			// Copying the delegate to a local means an unsubscribe on another thread between the
			// null check and the call cannot leave the invoked reference null.
			EventHandler handlers = Finished;
			if (null != handlers)
				_HostingForm.DoOnUIThread(() =>
				{
					handlers(this, EventArgs.Empty);
				});
		}

		public event ProgressChangedEventHandler ProgressUpdated;

		void OnProgressUpdated(string status, int pct)
		{
			ProgressChangedEventHandler handlers = ProgressUpdated;
			if (null != handlers)
				_HostingForm.DoOnUIThread(() =>
				{
					ProgressChangedEventArgs e = new ProgressChangedEventArgs(pct, status);
					handlers(this, e);
				});
		}
		
		public DBCreator(Form hostingForm)
		{
			_HostingForm = hostingForm;
			// Captures the constructing thread's context. RunScripts posts its final callback to
			// it and the script engine receives it too, so this relies on construction happening
			// on the UI thread; a thread with no context gives null here.
			_SyncContext = SynchronizationContext.Current;
		}

		void scriptEngine_AsyncException(object sender, Exception ex)
		{
			CommonUtils.DisplayException(ex, _HostingForm);
			// Setting this flag is what makes RunScripts treat the run as failed once
			// ExecuteScripts returns; Finished is raised here for that case, not by RunScripts.
			_ExceptionOccurred = true;
			OnFinished();
		}

		void scriptEngine_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			_HostingForm.DoOnUIThread(() =>
			{
				// The engine supplies the script name in UserState; it gets a prefix, and the
				// percentage is passed on unchanged.
				OnProgressUpdated("Executing script: " + (string)e.UserState, e.ProgressPercentage);
			});
		}

		SqlDBConnectionInfo BootstrapDB(SqlServerConnectionInfo connectionInfo, string database, string userName, string revEncryptedPassword)
		{
			if (null == connectionInfo)
				throw new ArgumentNullException("connectionInfo");
			if (string.IsNullOrEmpty(database))
				throw new ArgumentNullException("database");
			if (!connectionInfo.TestConnection())
				throw new ArgumentException("Unable to connect to the specified server (" + connectionInfo + ")");
			if (SMO.DatabaseExists(connectionInfo, database))
			{
				if (MiscExtensions.InDebugMode())
				{
					// dr starts as No so that if the dialog does not set it, the method returns
					// null without dropping anything.
					DialogResult dr = DialogResult.No;
					_HostingForm.DoOnUIThread(delegate
					{
						dr = MessageBox.Show(_HostingForm, "That database already exists?  Do you want to drop it and recreate it? (destroying all data as we know it)" + Environment.NewLine + Environment.NewLine + "(THIS DIALOG ONLY APPEARS IN DEBUG BUILDS, Release builds can not overwrite existing database.", "Database Already Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					},
					true);
					if (dr == DialogResult.No)
					{
						return null;
					}
					SMO.DropDatabase(connectionInfo, database);

					// Checks again after the drop; if the database is still there, the method
					// warns and returns null rather than creating over it.
					if (SMO.DatabaseExists(connectionInfo, database))
					{
						_HostingForm.DoOnUIThread(delegate
						{
							MessageBox.Show(_HostingForm, "Failed to drop database [" + database + "].", "Cannot Drop Database", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						},
						true);
						return null;
					}
				}
				else
				{
					_HostingForm.DoOnUIThread(delegate
					{
						MessageBox.Show(_HostingForm, "You can't create database [" + database + "]\nIt already exists.", "Database Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					},
					true);
					return null;
				}
			}

			// Both branches create the same objects in the same order: server login, database,
			// login mapped to a database user, default schema named after the user, then db_owner
			// membership. With Windows authentication no admin credentials are passed; otherwise
			// the server's Username and Password are used for each SMO call.
			if (connectionInfo.UseWindowsAuthentication)
			{
				SMO.CreateServerLogin(connectionInfo.Server, userName, Security.ReversableDecrypt(userName, revEncryptedPassword));
				SMO.CreateDatabase(connectionInfo.Server, database);
				SMO.BindLogin(connectionInfo.Server, userName, database);
				SMO.ChangeUserDefaultSchema(connectionInfo.Server, userName, database, userName);
				SMO.AddUserToDatabaseRole(connectionInfo.Server, database, userName, DBRoles.db_owner);
			}
			else
			{
				SMO.CreateServerLogin(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password, userName, Security.ReversableDecrypt(userName, revEncryptedPassword));
				SMO.CreateDatabase(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password, database);
				SMO.BindLogin(connectionInfo.Server, userName, connectionInfo.Username, connectionInfo.Password, database);
				SMO.ChangeUserDefaultSchema(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password, userName, database, userName);
				SMO.AddUserToDatabaseRole(connectionInfo.Server, database, connectionInfo.Username, connectionInfo.Password, userName, DBRoles.db_owner);
			}
			// The returned info connects as the new login, with the password decrypted using
			// userName as the first argument.
			SqlDBConnectionInfo dbConnectionInfo = new SqlDBConnectionInfo(connectionInfo.Server, database, userName, Security.ReversableDecrypt(userName, revEncryptedPassword), true);
			return dbConnectionInfo;
		}
		public void CreateDatabase(SqlServerConnectionInfo connectionInfo, IDBVersionInfoProvider dbVersionInfoProvider, string dbName, string userName, string revEncryptedPassword, string scriptsPath)
		{
			try
			{
				// Resets the result flags so one instance can run another creation.
				_Success = false;
				_ExceptionOccurred = false;
				_ScriptsPath = scriptsPath;
				OnProgressUpdated("Bootstrapping Database...", -1);
				bool allGood = false;
				// Runs in a background invocation; a null from BootstrapDB returns early and
				// leaves allGood false.
				ThreadStart bootit = delegate
				{
					SqlDBConnectionInfo ci = BootstrapDB(connectionInfo, dbName, userName, revEncryptedPassword);
					if (ci == null)
						return;

					// Overwrites the caller's connectionInfo so it now points at the new SQL
					// login, with Windows authentication turned off.
					connectionInfo.Server = ci.Server;
					connectionInfo.Username = userName;
					connectionInfo.Password = Security.ReversableDecrypt(userName, revEncryptedPassword);
					connectionInfo.UseWindowsAuthentication = false;

					// _ConnectionInfo and _DbVersionInfoProvider must be set here, before
					// RunScripts, because CreateScriptEngine reads them.
					_ConnectionInfo = new SqlDBConnectionInfo(connectionInfo, dbName);
					_ConnectionInfo.CopyCredentials(connectionInfo);

					dbVersionInfoProvider.Bootstrap(_ConnectionInfo);

					_DbVersionInfoProvider = dbVersionInfoProvider;
					
					allGood = true;
				};

				AsyncCallback notify = (ar) =>
				{
					try
					{
						// EndInvoke rethrows any exception raised in bootit, which then lands in
						// the catch below.
						bootit.EndInvoke(ar);

						// allGood stays false when BootstrapDB returned null, for example when the
						// user declined to drop. In that case no scripts run and Finished is
						// raised right away.
						if (allGood)
						{
							RunScripts(delegate
							{
								OnFinished();
							});
						}
						else
							OnFinished();
					}
					catch (Exception ex)
					{
						CommonUtils.DisplayException(ex, _HostingForm);
						OnFinished();
					}
				};

				// Returns at once, and the rest happens in notify; the outer catch covers only
				// failures before this point.
				bootit.BeginInvoke(notify, null);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, _HostingForm);
				OnFinished();
			}
		}

		ScriptEngine<TScript> CreateScriptEngine()
		{
			ScriptEngine<TScript> scriptEngine = null;
			// The next lines use scriptEngine, so they depend on the delegate having run by the
			// time this call returns.
			_HostingForm.DoOnUIThread(() => { scriptEngine = new ScriptEngine<TScript>(_DbVersionInfoProvider, _ConnectionInfo, _ScriptsPath, _SyncContext); }, true);
			scriptEngine.AsyncException += new ExceptionOccuredEventHandler(scriptEngine_AsyncException);
			scriptEngine.ProgressChanged += new ProgressChangedEventHandler(scriptEngine_ProgressChanged);
			return scriptEngine;
		}

		void DestroyScriptEngine(ScriptEngine<TScript> scriptEngine)
		{
			if (null != scriptEngine)
			{
				// Removing through new delegate instances works because delegate equality compares
				// target and method.
				scriptEngine.AsyncException -= new ExceptionOccuredEventHandler(scriptEngine_AsyncException);
				scriptEngine.ProgressChanged -= new ProgressChangedEventHandler(scriptEngine_ProgressChanged);
			}
		}

		void RunScripts(ThreadStart finished)
		{
			bool allGood = false;
			ThreadStart runEm = delegate
			{
				OnProgressUpdated("Parsing Scripts...", -1);
				ScriptEngine<TScript> scriptEngine = CreateScriptEngine();
				scriptEngine.ExecuteScripts();
				DestroyScriptEngine(scriptEngine);
				// During ExecuteScripts, scriptEngine_AsyncException sets _ExceptionOccurred if a
				// script fails.
				allGood = !_ExceptionOccurred;
			};

			AsyncCallback notify = delegate(IAsyncResult ar)
			{
				try
				{
					runEm.EndInvoke(ar);
					// When allGood is false, either runEm threw and the catch handles it, or the
					// AsyncException handler has already raised Finished, so nothing more is done
					// here.
					if (allGood)
					{
						_Success = true;

						// finished runs on the captured context; from CreateDatabase it raises
						// Finished.
						_SyncContext.Post(delegate(object state)
						{
							if (finished != null)
								finished();
						}, null);
					}
				}
				catch (Exception ex)
				{
					CommonUtils.DisplayException(ex, _HostingForm);
					OnFinished();
				}
			};

			runEm.BeginInvoke(notify, null);
		}
	}
}
