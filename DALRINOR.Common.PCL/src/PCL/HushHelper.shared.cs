/*
 * Counts nested hush scopes per key in a process-wide dictionary, so code can ask whether any
 * scope for a key is still open. Creating an instance adds one to its key's counter, disposing it
 * takes one away, and IsKeyHushed reports true while the counter is above zero. Keys are matched
 * by their Equals and GetHashCode, so equal keys share one counter. Counters stay in the
 * dictionary at zero after their last scope ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace DALRINOR.Common.PCL
{
  /// <summary>
  /// Provides utilities to hush objects and events.
  /// </summary>
  public class HushHelper : IDisposable
  {
    #region IsKeyHushed

    /// <summary>
    /// Checks if the key is hushed.
    /// </summary>
    public static Boolean IsKeyHushed(Object key)
    {
      if (key == null)
      {
        throw new ArgumentNullException("key", "Parameter 'key' can not be null.");
      }

      Boolean hushed = false;

      lock (_DepthCountersLock)
      {
        // A key that was never hushed, or whose scopes have all been disposed, gives false.
        hushed = _DepthCounters.ContainsKey(key) && _DepthCounters[key] > 0;
      }

      return hushed;
    }

    #endregion IsKeyHushed

    #region Ctor

    /// <summary>
    /// Initializes a new instance of <see cref="HushHelper"/> class.
    /// </summary>
    public HushHelper(Object key)
    {
      if (key == null)
      {
        throw new ArgumentNullException("key", "Parameter 'key' can not be null.");
      }

      _Key = key;

      lock (_DepthCountersLock)
      {
        // Nesting example: two live instances for the same key leave its counter at 2. Disposing
        // one leaves 1, so the key stays hushed.
        if (_DepthCounters.ContainsKey(key))
        {
          _DepthCounters[key]++;
        }
        else
        {
          _DepthCounters.Add(key, 1);
        }
      }
    }
    #endregion Ctor

    #region Depth

    public Int32 Depth
    {
      get
      {
        // Reads the shared counter, which includes other live instances with an equal key, not
        // just this one. The entry exists because the constructor added it, and entries are never
        // removed.
        Int32 currentDepth = -1;

        lock (_DepthCountersLock)
        {
          currentDepth = _DepthCounters[_Key];
        }

        return currentDepth;
      }
    }

    #endregion Depth

    #region Key

    public Object Key
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return _Key;
      }
    }

    #endregion Key

    #region Fields

    /// <summary>
    /// Shared by all instances and threads; every access goes through _DepthCountersLock.
    /// </summary>
    private static readonly Dictionary<Object, Int32> _DepthCounters = new Dictionary<Object, Int32>();

    private static readonly Object _DepthCountersLock = new Object();

    private readonly Object _Key;
    #endregion Fields

    #region Events

    [field: NonSerialized]
    public event EventHandler Disposed;

    [field: NonSerialized]
    public event EventHandler Disposing;
    #endregion Events

    #region Properties

    [Browsable(false)]
    public Boolean IsDisposed
    {
      get
      {
        return _Disposed;
      }
    }

    [Browsable(false)]
    public Boolean IsDisposing
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return _IsDisposing;
      }
      [System.Diagnostics.DebuggerStepThrough]
      protected set
      {
        _IsDisposing = value;
      }
    }
    #endregion Properties

    #region Methods

    #region Dispose

    [System.Diagnostics.DebuggerStepThrough]
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    [System.Diagnostics.DebuggerStepThrough]
    void IDisposable.Dispose()
    {
      this.Dispose();
    }

    #endregion Dispose

    #region Dispose - protected virtual

    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        #region Return if already disposed

        // A repeated Dispose returns here without lowering the counter again.
        if (_Disposed.Equals(true))
        {
          return;
        }
        #endregion Return if already disposed

        // Creates the per-instance dispose lock on first use; CompareExchange keeps a single lock
        // object if two threads reach this line together.
        Interlocked.CompareExchange(ref _DisposeLock, new Object(), null);

        lock (_DisposeLock)
        {
          _IsDisposing = true;

          this.OnDisposing();

          lock (_DepthCountersLock)
          {
            // Undoes the one increment this instance's constructor made for its key.
            _DepthCounters[_Key]--;
          }

          _Disposed = true;

          _IsDisposing = false;

          // Disposed handlers run while the dispose lock is still held, and they see IsDisposed as
          // true.
          this.OnDisposed();
        }
      }
    }
    #endregion Dispose - protected virtual

    #region OnDisposed

    protected virtual void OnDisposed()
    {
      var disposedHandler = this.Disposed;

      if (disposedHandler != null)
      {
        disposedHandler(this, EventArgs.Empty);
      }
    }
    #endregion OnDisposed

    #region OnDisposing

    /// <summary>
    /// OnDisposing method has been introduced in order to remove events handlers in derived classes.
    /// </summary>
    protected virtual void OnDisposing()
    {
      // Keeps Disposing handlers from running more than once for this instance.
      if (_OnDisposingRaised)
      {
        return;
      }

      var disposingHandler = this.Disposing;

      if (disposingHandler != null)
      {
        disposingHandler(this, EventArgs.Empty);
      }

      _OnDisposingRaised = true;
    }
    #endregion OnDisposing

    #endregion Methods

    #region Fields (Disposal)

    [NonSerialized]
    private Boolean _Disposed;
    [NonSerialized]
    private Boolean _IsDisposing;
    [NonSerialized]
    private Object _DisposeLock;
    [NonSerialized]
    private Boolean _OnDisposingRaised;
    #endregion Fields (Disposal)
  }
}
