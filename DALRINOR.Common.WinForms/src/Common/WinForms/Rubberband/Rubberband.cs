/*
 * Tracks a mouse drag on a control as a start point and a moving end point, and leaves drawing of
 * the band to subclasses through DrawRubberband. A press with the chosen button while Enabled
 * starts tracking; each move draws at the previous end point, if any, and then at the new one;
 * mouse-up draws once more at the last end point, clears both points and raises Finished. Each end
 * point value is therefore drawn exactly twice. Disposing the bound control disposes the
 * rubberband, which unhooks all four handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.PCL;


namespace DALRINOR.Common.WinForms.Rubberband
{
	public abstract class Rubberband : IDisposable
	{
		#region Main Code

		/// <summary>
		/// (-1,-1) marks a point as unset; EndPoint holds it until the first move after a press.
		/// </summary>
		public static Point EmptyPoint = new Point(-1, -1);

		private Control _Control = null;
		private bool _DoRubberband = false;
		/// <summary>
		/// Starts false, so no band is tracked until Enabled is set.
		/// </summary>
		private bool _Enabled = false;
		private Point _StartPoint = EmptyPoint;
		private Point _EndPoint = EmptyPoint;
		private MouseButtons _MouseButton;


		/// <summary>
		/// Called with StartPoint and EndPoint already set, and called again with the same points
		/// before EndPoint changes and on mouse-up.
		/// </summary>
		protected abstract void DrawRubberband();


		private Rectangle _PreviousClipRectangle = Rectangle.Empty;


		public event EventHandler Finished;
		protected virtual void OnFinished()
		{
			if (Finished != null) Finished(this, EventArgs.Empty);
		}


		#region Constructors

		public Rubberband(Control control)
			: this(control, MouseButtons.Left)
		{
		}


		public Rubberband(Control control, MouseButtons mouseButton)
		{
			if (control == null) throw new ArgumentNullException("control");
			_MouseButton = mouseButton;
			_PreviousClipRectangle = Rectangle.Empty;
			_Control = control;

			// Disposing the control disposes this instance, so its handlers do not outlive the
			// control.
			_Control.Disposed += new EventHandler(_Control_Disposed);
			_Control.MouseDown += new MouseEventHandler(BoundControl_MouseDown);
			_Control.MouseMove += new MouseEventHandler(BoundControl_MouseMove);
			_Control.MouseUp += new MouseEventHandler(BoundControl_MouseUp);
		}

		void _Control_Disposed(object sender, EventArgs e)
		{
			Dispose();
		}

		#endregion

		#region Event Handlers

		protected virtual void BoundControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (Equals(_Disposed, true)) return;
			// Only mouse-down checks Enabled; once started, a band follows the mouse until
			// mouse-up even if Enabled is cleared meanwhile.
			if (!_Enabled) return;
			try
			{
				if (e.Button == _MouseButton)
				{
					_DoRubberband = true;
					_StartPoint.X = e.X;
					_StartPoint.Y = e.Y;
					_EndPoint = EmptyPoint;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are shown through PortableUtils and not rethrown, so a failing
				// handler does not propagate into the control's event dispatch.
				PortableUtils.DisplayException(ex);
			}
		}

		protected virtual void BoundControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (Equals(_Disposed, true)) return;

			if (!_DoRubberband) return;

			try
			{
				Point curPoint = new Point(e.X, e.Y);
				// Skipped on the first move after a press, when no earlier end point was drawn.
				if (!_EndPoint.Equals(EmptyPoint))
				{
					DrawRubberband();
				}
				_EndPoint = curPoint;
				DrawRubberband();
			}
			catch (Exception ex)
			{
				PortableUtils.DisplayException(ex);
			}
		}

		protected virtual void BoundControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (Equals(_Disposed, true)) return;

			if (!_DoRubberband) return;

			try
			{
				_DoRubberband = false;
				// With no move after the press nothing is drawn, and StartPoint keeps the press
				// position.
				if (!_EndPoint.Equals(EmptyPoint))
				{
					DrawRubberband();
					_EndPoint = EmptyPoint;
					_StartPoint = EmptyPoint;
				}
			}
			catch (Exception ex)
			{
				PortableUtils.DisplayException(ex);
			}

			// Outside the try, so Finished is raised after every started band, even if the final
			// draw failed or the mouse never moved.
			OnFinished();
		}

		#endregion

		#region Properties

		public Control BoundControl
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Control; }
		}

		protected bool DoRubberband
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _DoRubberband; }
		}

		public bool Enabled
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _Enabled; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _Enabled = value; }
		}

		protected Point EndPoint
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _EndPoint; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _EndPoint = value; }
		}

		public MouseButtons MouseButton
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _MouseButton; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _MouseButton = value; }
		}

		protected Point StartPoint
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _StartPoint; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _StartPoint = value; }
		}

		#endregion

		#endregion

#region Dispose Stuff
		#region IDisposable Members

		#region Dispose.. this is pretty standard

		[field: NonSerialized]
		public event EventHandler Disposed;
		[field: NonSerialized]
		public event EventHandler Disposing;

		[System.ComponentModel.Browsable(false)]
		public bool IsDisposed { get { return _Disposed; } }

		[System.ComponentModel.Browsable(false)]
		public bool IsDisposing { get { return _IsDisposing; } }

		[NonSerialized]
		private bool _Disposed = false;
		[NonSerialized]
		private bool _IsDisposing = false;
		[NonSerialized]
		private object _DisposeLock = null;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		protected virtual void Dispose(bool disposing)
		{
			// verify that it wasn't called from the destructor first, you don't want to be messing around in the destructor
			if (disposing)
			{
				if (Equals(_Disposed, true)) return;

				// Creates the lock object only once, even when two callers arrive together.
				System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
				lock (_DisposeLock)
				{
					_IsDisposing = true;
					OnDisposing();
					if (_Control != null)
					{
						// Each removal is attempted separately, so one failure does not leave the
						// other handlers attached.
						try { _Control.Disposed -= new EventHandler(_Control_Disposed); } catch { }
						try { _Control.MouseDown -= new MouseEventHandler(BoundControl_MouseDown); } catch { }
						try { _Control.MouseMove -= new MouseEventHandler(BoundControl_MouseMove); } catch { }
						try { _Control.MouseUp -= new MouseEventHandler(BoundControl_MouseUp); } catch { }
					}
					_Control = null;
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
			// Raised before handlers are detached, while BoundControl is still set.
			if (Disposing != null) Disposing(this, EventArgs.Empty);
		}

		#endregion

		#endregion // IDisposable
#endregion
	}
}
