/*
 * Starts drag-and-drop from a WinForms control once the mouse, held with the chosen button, leaves
 * a small threshold square around the press point. DragDropHelper hooks the control's MouseDown,
 * MouseMove and MouseUp: on press it stores the square and asks MouseDownDataRequest handlers for
 * data; on a move outside the square it asks DragStartDataRequest handlers, falls back to the
 * press-time data, and calls DoDragDrop with the effects the handler chose.
 * DragDropDataRequestEventArgs carries the mouse position and the helper to handlers and brings
 * back their Data and DragDropEffects. Mouse-up and the end of each drag attempt reset the square,
 * so one press starts at most one drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using DALRINOR.Common.Extensions.PCL;


namespace DALRINOR.Common.WinForms.DragDrop
{
	public delegate void DragDropDataRequest(DragDropDataRequestEventArgs e);


	public class DragDropDataRequestEventArgs : EventArgs
	{
		private DragDropHelper _Helper;

		private readonly int _X;
		private readonly int _Y;

		private object _Data;

		/// <summary>
		/// Stays All unless a handler narrows it; the DragStartDataRequest handler's value is what
		/// DoDragDrop receives.
		/// </summary>
		private DragDropEffects _DragDropEffects = DragDropEffects.All;

		public DragDropDataRequestEventArgs(DragDropHelper helper, int x, int y)
		{
			this._Helper = helper;
			this._X = x;
			this._Y = y;
		}

		public object Data
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Data; }
			set
			{
				if (_Data != value)
				{
					_Data = value;
				}
			}
		}

		public DragDropEffects DragDropEffects
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _DragDropEffects; }
			set
			{
				if (_DragDropEffects != value)
				{
					_DragDropEffects = value;
				}
			}
		}

		public DragDropHelper Helper
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Helper; }
		}

		public Point Location
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return new Point(_X, _Y); }
		}

		public int X
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _X; }
		}

		public int Y
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Y; }
		}
	}

	public class DragDropHelper : IDisposable
	{

		public event DragDropDataRequest MouseDownDataRequest;

		public event DragDropDataRequest DragStartDataRequest;

		/// <summary>
		/// A fresh args object is returned even with no subscribers, leaving Data null and effects
		/// All.
		/// </summary>
		protected virtual DragDropDataRequestEventArgs OnDataRequest(DragDropDataRequest handlers, int x, int y)
		{
			DragDropDataRequestEventArgs ea = new DragDropDataRequestEventArgs(this, x, y);
			if (handlers != null) handlers(ea);
			return ea;
		}

		/// <summary>
		/// Determined by MouseDownDataRequest
		/// </summary>
		private object _MouseDownData;

		private bool _Enabled;

		private Control _Control;

		private MouseButtons _DragStartMouseButton;

		private Rectangle _DragStartBounds;

		/// <summary>
		/// This overload and the next leave the helper disabled; Enabled must be set before any
		/// drag can start.
		/// </summary>
		public DragDropHelper(Control control)
			: this(control, MouseButtons.Left, false)
		{ }

		public DragDropHelper(Control control, MouseButtons dragStartButton)
			: this(control, dragStartButton, false)
		{ }

		public DragDropHelper(Control control, MouseButtons dragStartButton, bool enabled)
		{
			if (control == null) throw new ArgumentNullException("control");
			Control = control;
			_DragStartMouseButton = dragStartButton;

			_Enabled = enabled;
		}


		public Control Control
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Control; }
			// Old handlers are detached before new ones are attached, so a control never holds
			// this helper's handlers twice; setting null, as Dispose does, only detaches.
			private set
			{
				if (_Control != value)
				{
					// Remove old handles
					if (_Control != null)
					{
						_Control.MouseDown -= new MouseEventHandler(_Control_MouseDown);
						_Control.MouseMove -= new MouseEventHandler(_Control_MouseMove);
						_Control.MouseUp -= new MouseEventHandler(_Control_MouseUp);
					}

					_Control = value;

					// Add new handles
					if (_Control != null)
					{
						// AllowDrop is switched on for the attached control and is not switched
						// back when it is detached.
						_Control.AllowDrop = true;
						_Control.MouseDown += new MouseEventHandler(_Control_MouseDown);
						_Control.MouseMove += new MouseEventHandler(_Control_MouseMove);
						_Control.MouseUp += new MouseEventHandler(_Control_MouseUp);
					}
				}
			}
		}


		public bool Enabled
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Enabled; }
			set
			{
				if (_Enabled != value)
				{
					_Enabled = value;
				}
			}
		}

		public object MouseDownData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _MouseDownData; }
			private set { _MouseDownData = value; }
		}



		private void _Control_MouseDown(object sender, MouseEventArgs e)
		{
			if (!_Enabled) return;
			if (e.Button != _DragStartMouseButton) return;

			// Centres a DragSize square on the press point; with a 4×4 size a press at (100,50)
			// covers x 98 to 101 and y 48 to 51, so moving to (102,50) starts the drag.
			var pt = new Point(
				e.X - SystemInformation.DragSize.Width / 2,
				e.Y - SystemInformation.DragSize.Height / 2);

			_DragStartBounds = new Rectangle(pt, SystemInformation.DragSize);

			var ea = OnDataRequest(MouseDownDataRequest, e.X, e.Y);
			MouseDownData = ea.Data;
		}

		private void _Control_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_Enabled) return;

			if (e.Button != _DragStartMouseButton) return;

			// Empty means no press is pending, for example after mouse-up or after a drag attempt
			// already ran.
			if (_DragStartBounds == Rectangle.Empty) return;
			if (_DragStartBounds.Contains(e.Location)) return;

			// Handlers receive the current mouse position, not the press position.
			var ea = OnDataRequest(DragStartDataRequest, e.X, e.Y);
			var data = ea.Data;
			if (data == null)
			{
				data = MouseDownData;
			} // end if

			if (data == null)
			{
				Trace.WriteLine("No drag-data provided for control '" + _Control.Name + "'",
				                typeof(DragDropHelper).Name);
			}
			else
			{
				// DoDragDrop runs until the drop completes, so the reset below happens after the
				// drag ends.
				_Control.DoDragDrop(data, ea.DragDropEffects);
			}

			_DragStartBounds = Rectangle.Empty;
		}

		private void _Control_MouseUp(object sender, MouseEventArgs e)
		{
			// Runs even when disabled, so a press recorded before disabling is still cleared.
			_DragStartBounds = Rectangle.Empty;
			MouseDownData = null;
		}



		#region IDisposable Members

		#region Dispose.. this is pretty standard

		[field: NonSerialized]
		public event EventHandler Disposed;
		[field: NonSerialized]
		public event EventHandler Disposing;

		[System.ComponentModel.Browsable(false)]
		public bool IsDisposed { get { return _Disposed; } }

		[System.ComponentModel.Browsable(false)]
		public bool IsDisposing
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _IsDisposing; }
			[System.Diagnostics.DebuggerStepThrough]
			protected set { _IsDisposing = value; }
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		[NonSerialized]
		private bool _Disposed = false;
		[NonSerialized]
		private bool _IsDisposing = false;
		[NonSerialized]
		private object _DisposeLock = null;
		[NonSerialized]
		private bool _OnDisposingRaised = false;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// verify that it wasn't called from the destructor first, you don't want to be messing around in the destructor
			if (disposing)
			{
				if (Equals(_Disposed, true)) return;

				// Creates the lock object only once, even if two callers reach this line together.
				System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
				lock (_DisposeLock)
				{
					_IsDisposing = true;
					OnDisposing();
					// Setting the property to null detaches the three mouse handlers; the fields
					// below are cleared directly whether or not that succeeded.
					try { Control = null; } catch (Exception ex) {
						Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") setting this.Control = null: " + ex.ToHumanReadableString(), typeof(DragDropHelper).Name);
					} // don't know why this would fail, but just to be safe
					_Control = null;
					_MouseDownData = null;
					_Disposed = true;
					_IsDisposing = false;
					OnDisposed();
				}
			}
		}

		protected virtual void OnDisposed()
		{
			if (Disposed != null) Disposed(this, EventArgs.Empty);
		}

		protected virtual void OnDisposing()
		{
			// Keeps Disposing from being raised more than once.
			if (_OnDisposingRaised) return;
			if (Disposing != null) Disposing(this, EventArgs.Empty);
			_OnDisposingRaised = true;
		}

		#endregion

		#endregion // IDisposable
	}
}
