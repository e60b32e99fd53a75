/*
 * Holds the contract list form's filter choices and last window state as a serializable object
 * that raises PropertyChanged only when a value actually changes. Changes inside the nested
 * FormState are debounced: the first starts a background wait that ends once no further change
 * arrives for 250 ms, then posts one LastFormState notification to the UI context. Dispose
 * detaches and disposes the FormState and raises Disposing and Disposed. After deserialization the
 * nested change handler is reattached, because fields are restored without running the setter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;

using DALRINOR.ExceptionHandling.WinForms;
using DALRINOR.DockPanelSuite;

namespace VELVATEC.ZENMEDOR.Core
{
	[Serializable]
	public class ContractListFormSettings : IDisposable, INotifyPropertyChanged
	{
		public enum ContractType
		{
			/// <summary>
			/// Both is 0, so a zero-initialized field reads as Both.
			/// </summary>
			Both = 0,
			JALLETECOnly = 1,
			LocalOnly = 2
		}

		private bool _ActiveContractsOnly;
		
		private string _CheckoutUser;
		private string _ContractGroup;
		private string _ContractYear;
		
		private string _ProjectType;

		private FormState _LastFormState;
		private ContractType _ContractTypeFilter;

		/// <summary>
		/// Non-null while a debounce wait is running; the timestamp is the UTC time of the latest
		/// nested change, read by the waiting thread under the lock.
		/// </summary>
		[NonSerialized()] private ThreadStart _LastFormState_DelayedEventHandler;
		[NonSerialized()] private DateTime _LastFormState_LastChangeTime;
		private object _LastFormState_LastChangeLock = new object();

		public bool ActiveContractsOnly
		{
			get { return _ActiveContractsOnly; }
			set
			{
				// Every setter follows this pattern: assign and notify only when the new value
				// differs, with strings compared by value.
				if (_ActiveContractsOnly != value)
				{
					_ActiveContractsOnly = value;
					OnPropertyChanged("ActiveContractsOnly");
				}
			}
		}

		public string CheckoutUser
		{
			get { return _CheckoutUser; }
			set
			{
				if (_CheckoutUser != value)
				{
					_CheckoutUser = value;
					OnPropertyChanged("CheckoutUser");
				}
			}
		}

		public string ContractGroup
		{
			get { return _ContractGroup; }
			set
			{
				if (_ContractGroup != value)
				{
					_ContractGroup = value;
					OnPropertyChanged("ContractGroup");
				}
			}
		}

		public ContractType ContractTypeFilter
		{
			get { return _ContractTypeFilter; }
			set
			{
				if (_ContractTypeFilter != value)
				{
					_ContractTypeFilter = value;
					OnPropertyChanged("ContractTypeFilter");
				}
			}
		}

		public string ContractYear
		{
			get { return _ContractYear; }
			set
			{
				if (_ContractYear != value)
				{
					_ContractYear = value;
					OnPropertyChanged("ContractYear");
				}
			}
		}

		public FormState LastFormState
		{
			get
			{
				// Created through the setter so the debounce handler gets attached; the getter
				// therefore never returns null.
				if (_LastFormState == null) LastFormState = new FormState();
				return _LastFormState;
			}
			set
			{
				// The handler moves from the old instance to the new one, so only the current
				// FormState feeds the debounce.
				if (_LastFormState != value)
				{
					if (_LastFormState != null) _LastFormState.PropertyChanged -= _LastFormState_PropertyChanged;
					_LastFormState = value;
					if (_LastFormState != null) _LastFormState.PropertyChanged += _LastFormState_PropertyChanged;
				}
			}
		}

		public string ProjectType
		{
			get { return _ProjectType; }
			set
			{
				if (_ProjectType != value)
				{
					_ProjectType = value;
					OnPropertyChanged("ProjectType");
				}
			}
		}
		
		/// <summary>
		/// CheckoutUser is left null.
		/// </summary>
		public ContractListFormSettings()
		{
			_ActiveContractsOnly = true;
			_ContractGroup = "All Groups";
			_ContractYear = "All Years";
			_ProjectType = "All Types";
			_ContractTypeFilter = ContractType.Both;
		}

		private void _LastFormState_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_LastFormState_DelayedEventHandler == null)
			{
				// Polls every 100 ms until at least 250 ms pass with no new change. Example:
				// changes at 0 and 200 ms; polls near 300 and 400 see 100 and 200 ms, and the poll
				// near 500 sees 300 and ends.
				_LastFormState_DelayedEventHandler = delegate
					{
						DateTime lastChanged;
						TimeSpan t = TimeSpan.Zero;
						do
						{
							Thread.Sleep(100);
							lock (_LastFormState_LastChangeLock)
							{
								lastChanged = _LastFormState_LastChangeTime;
							}
							t = DateTime.UtcNow.Subtract(lastChanged);
						} while (t.TotalMilliseconds < 250);
						return;
					};
				// Set before the wait starts so the first poll measures from this change.
				_LastFormState_LastChangeTime = DateTime.UtcNow;
				// BeginInvoke runs the wait on a thread-pool thread; the completion callback then
				// clears the state so the next change starts a fresh wait.
				_LastFormState_DelayedEventHandler.BeginInvoke(delegate(IAsyncResult ar)
					{
						_LastFormState_DelayedEventHandler.EndInvoke(ar);
						
						// No notification once disposal has begun or finished.
						if (IsDisposing || IsDisposed) return;
						
						SendOrPostCallback action = state =>
						{
							OnPropertyChanged("LastFormState");
						};

						// Posted to the UI synchronization context so PropertyChanged subscribers
						// run on the UI thread rather than the pool thread.
						CoreDBUtils.ZENMEDOROverseer.UIContext.Post(action, null);
										
						_LastFormState_LastChangeTime = DateTime.MinValue;
						_LastFormState_DelayedEventHandler = null;
					}, null);
			}
			else
			{
				// Later changes during a wait only move the timestamp forward, extending it; the
				// lock object is created first if missing.
				if (_LastFormState_LastChangeLock == null) _LastFormState_LastChangeLock = new object();
				lock (_LastFormState_LastChangeLock)
				{
					_LastFormState_LastChangeTime = DateTime.UtcNow;
				}
			}
		}
		
		#region IDisposable

		[NonSerialized]
		private bool _Disposed;

		[NonSerialized]
		private bool _IsDisposing;

		[NonSerialized]
		private object _DisposeLock;

		/// <summary>
		/// This event is raised when the component is fully disposed.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler Disposed;

		/// <summary>
		/// This event is raised when the component is about to be disposed (beginning phase).
		/// </summary>
		[field: NonSerialized]
		public event EventHandler Disposing;

		/// <summary>
		/// Gets a value indicating if the class instance has been disposed.
		/// </summary>
		[Browsable(false)]
		public bool IsDisposed
		{
			get { return _Disposed; }
		}

		/// <summary>
		/// Gets a value indicating if the class instance is in the process of disposing.
		/// </summary>
		[Browsable(false)]
		public bool IsDisposing
		{
			get { return _IsDisposing; }
			protected set { _IsDisposing = value; }
		}

		/// <summary>
		/// Call this method to clean up resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		void IDisposable.Dispose()
		{
			this.Dispose();
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the explicit path cleans up; a false argument returns at once.
			if (!disposing) return;
			#region Already disposed?

			if (_Disposed.Equals(true))
				return;

			#endregion

			// Lock before setting IsDisposing
			Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
			// CompareExchange installs a lock object only when none exists, so concurrent callers
			// contend on the same one.
			lock (_DisposeLock)
			{
				
				#region Set Disposing phase

				_IsDisposing = true;

				OnDisposing();

				#endregion

				#region Members cleanup

				// Failures are traced and swallowed so the instance is still flagged disposed and
				// Disposed is raised.
				try
				{
					// The getter yields a FormState even if none existed; clearing through the
					// setter unhooks the debounce handler before the old instance is disposed.
					FormState fs = LastFormState;
					LastFormState = null;
					fs.Dispose();
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") setting LastFormState = null: " + ex.ToString(), GetType().Name);
				}
				

				#endregion

				#region Flag as disposed

				_Disposed = true;
				_IsDisposing = false;

				#endregion
				
				OnDisposed();
			}
		}

		[NonSerialized]
		private bool _OnDisposingRaised;
		
		#region Dispose Event Handling

		protected virtual void OnDisposed()
		{
			if (Disposed != null) Disposed(this, EventArgs.Empty);
		}

		protected virtual void OnDisposing()
		{
			// The flag limits Disposing to one raise per instance.
			if (_OnDisposingRaised) return;
			if (Disposing != null) Disposing(this, EventArgs.Empty);
			_OnDisposingRaised = true;
		}
		#endregion

		#endregion

		/// <summary>
		/// This event is raised when a property within the class change was approved
		/// Contains a PropertyChangedEventArgs object with information about the changed property
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each notification is also written to debug output.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			Debug.WriteLine(
				String.Format(
					"Event {0}.PropertyChanged(\"{1}\") raised",
					GetType().FullName,
					propertyName
					)
				);
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#region INotifyPropertyChanged Members

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add { this.PropertyChanged += value; }
			remove { this.PropertyChanged -= value; }
		}

		#endregion

		#region Serialization Event Handling

		/// <summary>
		/// Deserialization restores _LastFormState without the setter, so the nested handler is
		/// attached here.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext contextIsUseless)
		{
			if (_LastFormState != null) _LastFormState.PropertyChanged += _LastFormState_PropertyChanged;
		}

		#endregion
	}
}
