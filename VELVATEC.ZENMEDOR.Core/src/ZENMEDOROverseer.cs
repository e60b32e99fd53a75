/*
 * Holds the shared state of one user's session in a WinForms host: the database connection
 * provider, the user info, the UI synchronization context and the Azure container key kept in
 * dbo.zlkCloudKey. After construction, InitializeAzureStuff must run to load the key and build the
 * UserSessionInfo; until then the key and session info stay null. The Request methods pass close
 * and refresh requests to subscribers, who may cancel through CancelEventArgs. Dispose releases
 * CoreUtils.Settings and the session info under a lock, raising Disposing before and Disposed
 * after.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

using VELVATEC.Common.DB;

using DALRINOR.Common.DB;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
	public class ZENMEDOROverseer :IDisposable, INotifyPropertyChanged
	{
		#region member fields

		#region member variables
		
		/// <summary>
		/// The main form / Window of the application running this overseer
		/// </summary>
		private Form _Invoker = null;

		/// <summary>
		/// Required: the constructor rejects null, and every database read and write in this class
		/// goes through it.
		/// </summary>
		private IDBConnectionProvider _DBConnectionProvider;

		private ZENMEDORUserInfo _UserInfo = null;
				
 		/// <summary>
 		/// Stored as given; the constructor does not check it for null.
 		/// </summary>
 		private SynchronizationContext _UIContext = null;

		#endregion member variables
		

		#region properties

		#region API

		private string _AzureContainerKey = null;
		public string AzureContainerKey { 
			get { return _AzureContainerKey; }
			set
			{
				// Assigning the current key again skips the database write entirely.
				if( _AzureContainerKey != value )
				{
					// The field changes only after the save succeeds. If the save fails, the failure is
					// traced and rethrown, so memory and the table keep the same key.
					try
					{
						// Truncate then insert in one batch leaves exactly one row, which
						// InitializeAzureStuff reads back as a scalar.
						DAL.Inline.ExecuteNonQuery(_DBConnectionProvider,  "TRUNCATE TABLE dbo.zlkCloudKey;INSERT INTO dbo.zlkCloudKey SELECT @key", "@key", value );
						_AzureContainerKey = value;
					}
					catch( Exception exc )
					{
						System.Diagnostics.Trace.WriteLine(String.Format("Swallowed exception ({0}) Saving AzureContainerKey to db: {1}", exc.GetType().Name, exc.ToHumanReadableString() ), typeof(ZENMEDOROverseer).Name);	
						throw;
					}
				}
			}
		}

		
		// The Session Info for the current logged in user
		private UserSessionInfo _UserSessionInfo = null;
		/// <summary>
		/// The private setter is only used by the constructor.
		/// </summary>
		public IDBConnectionProvider DBConnectionProvider  {[DebuggerStepThrough] get { return _DBConnectionProvider; } private set { _DBConnectionProvider = value; }}

		public Form HostingWindow { [DebuggerStepThrough] get { return this._Invoker; } [DebuggerStepThrough] set { this._Invoker = value; } }
		/// <summary>
		/// Gets the UI context.
		/// </summary>
		public SynchronizationContext UIContext { [DebuggerStepThrough] get { return _UIContext; } }

		/// <summary>
		/// Static, so the string is shared by every overseer; each InitializeAzureStuff call
		/// overwrites it for all of them.
		/// </summary>
		private static string _AzureConnectionString = null;
		
		/// <summary>
		/// Gets the main Azure connection string.
		/// </summary>
		public static string AzureConnectionString {get {return _AzureConnectionString;} private set {_AzureConnectionString = value;}}
		
		/// <summary>
		/// PropertyChanged fires only on a real change; the constructor writes the field directly,
		/// so construction raises no event.
		/// </summary>
		public ZENMEDORUserInfo UserInfo { [DebuggerStepThrough] get { return _UserInfo; } set { if( _UserInfo != value ){ _UserInfo = value; OnPropertyChanged("UserInfo");} } }
		


		#endregion API

		#endregion properties

		#endregion member fields

		#region event methods

		public event CancelEventHandler CloseAllContractsRequested;

		private void OnCloseAllContractsRequested( CancelEventArgs e )
		{
			// Copying the delegate to a local keeps an unsubscribe between the null check and the
			// call from causing a null reference.
			CancelEventHandler listeners = CloseAllContractsRequested;
			if (listeners != null)
			{
				listeners(this, e);
			}
		}

		public event CancelEventHandler CloseContractRequested;

		private void OnCloseContractRequested( int contractID, CancelEventArgs e )
		{
			CancelEventHandler listeners = CloseContractRequested;
			if (listeners != null)
			{
				// The boxed contract ID is passed as sender instead of the overseer, so handlers
				// must cast sender to int.
				listeners(contractID, e);
			}
		}

		public event EventHandler MostRecentEstimatesListChanged;
		
		private void OnMostRecentEstimatesListChanged()
		{
			EventHandler listeners = MostRecentEstimatesListChanged;
			
			if (listeners != null)
			{
				listeners( this, EventArgs.Empty );
			}
		}		

		#endregion event methods

		#region ctor


		public ZENMEDOROverseer(IDBConnectionProvider dbConnectionProvider, ZENMEDORUserInfo userInfo, SynchronizationContext uiContext)
		{
			if(dbConnectionProvider == null)
			{
				throw new ArgumentNullException("dbConnectionProvider", "Parameter 'dbConnectionProvider' can not be null.");
			}

			this.DBConnectionProvider = dbConnectionProvider;

			_UIContext = uiContext;

			_UserInfo = userInfo;
		}

		#endregion ctor

		public void InitializeAzureStuff(string azureConnectionString) 
		{
			AzureConnectionString = azureConnectionString;

			// Writes the field directly rather than through the setter, so loading the key does
			// not write it back to the table.
			this._AzureContainerKey = DAL.Inline.GetScalar(this._DBConnectionProvider, "SELECT CloudKey FROM dbo.zlkCloudKey").ToSafeString();
			
			// Built from UserInfo as it is now; assigning UserInfo later does not rebuild the
			// session info.
			this._UserSessionInfo = new UserSessionInfo(UserInfo, this._DBConnectionProvider );
		}

		/// <summary>
		/// Every handler sees the same CancelEventArgs, so the caller reads e.Cancel afterwards to
		/// learn whether any of them refused.
		/// </summary>
		public void RequestCloseAllContracts( CancelEventArgs e )
		{
			this.OnCloseAllContractsRequested( e );
		}
		
		public void RequestCloseContract( int contractID, CancelEventArgs e) 
		{
			this.OnCloseContractRequested( contractID, e );
		}
		
		public void RecentEstimatesListUpdated() 
		{
			this.OnMostRecentEstimatesListChanged();
		}

		#region INotifyPropertyChanged Members

		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler listeners = this.PropertyChanged;
			if (listeners != null)
			{
				listeners(this, new PropertyChangedEventArgs(propertyName) );
			}
		}

		/// <summary>
		/// Forwards to the public event so both routes share one invocation list.
		/// </summary>
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			[DebuggerStepThrough]
			add { PropertyChanged += value; }
			[DebuggerStepThrough]
			remove { PropertyChanged -= value; }
		}

		#endregion

		#region IDisposable Members



		[System.NonSerialized]
		private bool _Disposed;

		[System.NonSerialized]
		private bool _IsDisposing;

		[System.NonSerialized]
		private object _DisposeLock;

		[field:NonSerialized]
		public event EventHandler Disposed;
		
		[field:NonSerialized]
		public event EventHandler Disposing;

		[Browsable(false)]
		public bool IsDisposed
		{
			get
			{
				return _Disposed;
			}
		}

		[Browsable(false)]
		public bool IsDisposing
		{
			[DebuggerStepThrough]
			get
			{
				return _IsDisposing;
			}

			[DebuggerStepThrough]
			protected set
			{
				_IsDisposing = value;
			}
		}

		///<summary>
		/// Releases the settings and the user session held by this overseer
		///</summary>
		public void Dispose()
				{
					this.Dispose(true);
					// There is no finalizer work, since Dispose(false) does nothing, so
					// finalization is skipped.
					GC.SuppressFinalize(this);
				}

		void IDisposable.Dispose()
		{
			this.Dispose();
		}

		[NonSerialized]
		bool _OnDisposingRaised = false;

		protected virtual void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				// Once disposal has completed, further calls return here without taking the lock.
				if (object.Equals(_Disposed, true))
				{
					return;
				}



				// Creates the lock object on first use; CompareExchange stores only one object
				// even if several callers arrive together.
				Interlocked.CompareExchange(ref _DisposeLock,  new object(), null);
				
				lock (_DisposeLock)
				{
					_IsDisposing = true;
					
					// Guarded by _OnDisposingRaised, so Disposing is raised at most once.
					OnDisposing();
					
					
					// Dispose managed resources
						try
						{
							// Each release step has its own try/catch, so a failure here still
							// lets the session info be released below.
							if(CoreUtils.Settings  != null)
							{
								CoreUtils.Settings.Dispose();
							}
						}
						catch( Exception exc )
						{
							System.Diagnostics.Trace.WriteLine(String.Format("Swallowed exception ({0}) Disposing of CoreUtils.Settings: {1}", exc.GetType().Name, exc.ToString() ), typeof(ZENMEDOROverseer).Name);
						}
						
						
					try
					{
						if(_UserSessionInfo != null)
						{
							_UserSessionInfo.Dispose();
						}
						// Cleared even when the Dispose call throws, so no disposed or failed
						// session stays referenced.
						_UserSessionInfo=null;
					}
					catch( Exception exc )
					{
						System.Diagnostics.Trace.WriteLine(String.Format("Swallowed exception ({0}) disposing of UserSessionInfo: {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(ZENMEDOROverseer).Name);
					}


					// The flags change only after both release steps, so Disposed listeners see
					// IsDisposed true and IsDisposing false.
					_Disposed = true;
					_IsDisposing = false;
					OnDisposed();
				}			

			}
		}

		protected virtual void OnDisposed()
		{
			EventHandler listeners = Disposed;
			if (listeners != null)
			{
				listeners(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDisposing()
		{
			// Set at the end of this method; a handler that triggers disposal again re-enters
			// before the flag is set.
			if (_OnDisposingRaised)
			{
				return;
			}

			EventHandler listeners = Disposing;
			if (listeners != null)
			{
				listeners(this, EventArgs.Empty);
			}

			_OnDisposingRaised = true;
		}

		#endregion

		#region IEquatable

		// Custom implementation rather than the impl provided by System.Object
		public override bool Equals(object obj)
		{
			return this.Equals(obj as ZENMEDOROverseer);
		}

		public bool Equals(ZENMEDOROverseer other)
		{
			// The provider is compared by reference and the user info with its own == operator; a
			// null other gives false.
			return ((object)other) != null &&
				this.DBConnectionProvider == other.DBConnectionProvider &&
				this.UserInfo == other.UserInfo;
		}

		public static bool operator ==(ZENMEDOROverseer lhs, ZENMEDOROverseer rhs)
		{
			// Two null references are equal; a null left side against a non-null right side is
			// not.
			if (((object)lhs) == null)
			{
				return ((object)rhs) == null;
			}

			return lhs.Equals(rhs);
		}

		public static bool operator !=(ZENMEDOROverseer lhs, ZENMEDOROverseer rhs)
		{
			return !(lhs==rhs);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion IEquatable
	}
}
