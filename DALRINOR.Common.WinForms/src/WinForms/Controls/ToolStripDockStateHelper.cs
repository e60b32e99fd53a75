/*
 * Records which of a ToolStripContainer's four panels a ToolStrip is docked in, as four flags of
 * which exactly one is true, and can move the strip back into that panel. While bound, it listens
 * to the strip's EndDrag: a drop inside the same container re-reads the flags, and a drop
 * elsewhere is undone by PushState. The nested converter turns the flags into and out of a
 * "bottom,left,right,top" string. A helper built from such a string has no strip or container
 * until both are assigned, after which PushState applies it. Disposal detaches both and raises
 * Disposing and Disposed around that work.
 */
using DALRINOR.Common;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
  [TypeConverter(typeof(ToolStripDockStateConverter))]
  public class ToolStripDockStateHelper : INotifyPropertyChanged, IDisposable
  {
    private ToolStrip _ToolStrip;
    private ToolStripContainer _ToolStripContainer;
    private bool _InTop;
    private bool _InBottom;
    private bool _InLeft;
    private bool _InRight;

    public ToolStripDockStateHelper(ToolStripContainer toolstripContainer, ToolStrip toolstrip)
    {
      this.ToolStripContainer = toolstripContainer;
      // The container is assigned first because SetState(ToolStrip) reads its panels. A strip that
      // sits in none of them makes SetState throw ArgumentException.
      this.ToolStrip = toolstrip;

      this.SetState(this.ToolStrip);
    }

    private ToolStripDockStateHelper(bool inBottom, bool inLeft, bool inRight, bool inTop)
    {
      // Only the converter uses this constructor. SetState validates the four flags, so a string
      // naming zero or two panels fails here.
      this.SetState(inBottom, inLeft, inRight, inTop);
    }

    private void _ToolStrip_EndDrag(object sender, EventArgs e)
    {
      try
      {
        // The strip's grandparent is treated as its container, since the strip sits in a panel.
        // Any other grandparent means the strip was dropped into a different container.
        if (!object.Equals(this.ToolStrip.Parent.Parent, this.ToolStripContainer))
        {
          Trace.WriteLine("User tried placing ToolStrip into another ToolStripContainer : Moving back to original container.", typeof(ToolStripDockStateHelper).Name);
          this.PushState();
        }
        else
        {
          this.SetState(_ToolStrip);
        }
      }
      catch (Exception EE)
      {
        // Failures, such as a strip with no parent, are shown through
        // PortableUtils.DisplayException with the strip's form, or with the container's form when
        // the strip has none.
        Form form = null;
        if (this.ToolStrip != null)
        {
          form = this.ToolStrip.FindForm();
        }
        if (form == null && this.ToolStripContainer != null)
        {
          form = this.ToolStripContainer.FindForm();
        }
        PortableUtils.DisplayException(EE, form);
      }
    }

    public bool InBottom
    {
      [DebuggerStepThrough]
      get
      {
        return _InBottom;
      }
      set
      {
        // Each flag setter raises PropertyChanged only when the value actually changes.
        if (_InBottom != value)
        {
          _InBottom = value;
          OnPropertyChanged("InBottom");
        }
      }
    }

    public bool InLeft
    {
      [DebuggerStepThrough]
      get
      {
        return _InLeft;
      }
      set
      {
        if (_InLeft != value)
        {
          _InLeft = value;
          OnPropertyChanged("InLeft");
        }
      }
    }

    public bool InRight
    {
      [DebuggerStepThrough]
      get
      {
        return _InRight;
      }
      set
      {
        if (_InRight != value)
        {
          _InRight = value;
          OnPropertyChanged("InRight");
        }
      }
    }

    public bool InTop
    {
      [DebuggerStepThrough]
      get
      {
        return _InTop;
      }
      set
      {
        if (_InTop != value)
        {
          _InTop = value;
          OnPropertyChanged("InTop");
        }
      }
    }

    public bool IsBound
    {
      [DebuggerStepThrough]
      get
      {
        return (this._ToolStrip != null && this._ToolStripContainer != null);
      }
    }

    public ToolStrip ToolStrip
    {
      [DebuggerStepThrough]
      get
      {
        return _ToolStrip;
      }
      set
      {
        if (_ToolStrip != value)
        {
          // The EndDrag handler moves from the old strip to the new one, so only the current
          // strip's drags are tracked, and setting null detaches it.
          if (_ToolStrip != null)
          {
            _ToolStrip.EndDrag -= new EventHandler(this._ToolStrip_EndDrag);
          }

          _ToolStrip = value;

          if (_ToolStrip != null)
          {
            _ToolStrip.EndDrag += new EventHandler(this._ToolStrip_EndDrag);
          }

          OnPropertyChanged("ToolStrip");
        }
      }
    }

    public ToolStripContainer ToolStripContainer
    {
      [DebuggerStepThrough]
      get
      {
        return _ToolStripContainer;
      }
      set
      {
        if (_ToolStripContainer != value)
        {
          _ToolStripContainer = value;
          OnPropertyChanged("ToolStripContainer");
        }
      }
    }

    private void MoveToolstripToPanel(ToolStripPanel panel)
    {
      // The Contains check skips re-adding a strip that is already in the panel. Adding it to
      // another panel's Controls takes it out of its current parent.
      if (!panel.Contains(this.ToolStrip))
      {
        panel.Controls.Add(this.ToolStrip);
      }
    }

    public void PushState()
    {
      if (!IsBound)
      {
        throw new InvalidOperationException("Can not apply state when IsBound is false!");
      }

      // The flags are tested in bottom, left, right, top order. The final throw is reached only
      // when all four are false, which the public setters allow.
      if (InBottom)
      {
        this.MoveToolstripToPanel(ToolStripContainer.BottomToolStripPanel);
      }
      else if (InLeft)
      {
        this.MoveToolstripToPanel(ToolStripContainer.LeftToolStripPanel);
      }
      else if (InRight)
      {
        this.MoveToolstripToPanel(ToolStripContainer.RightToolStripPanel);
      }
      else if (InTop)
      {
        this.MoveToolstripToPanel(ToolStripContainer.TopToolStripPanel);
      }
      else
      {
        throw new InvalidOperationException("Invalid state detected.");
      }

    }

    private void SetState(ToolStrip toolstrip)
    {
      bool IsInBottom = ToolStripContainer.BottomToolStripPanel.Contains(toolstrip);
      bool IsInLeft = ToolStripContainer.LeftToolStripPanel.Contains(toolstrip);
      bool IsInRight = ToolStripContainer.RightToolStripPanel.Contains(toolstrip);
      bool IsInTop = ToolStripContainer.TopToolStripPanel.Contains(toolstrip);

      this.SetState(IsInBottom, IsInLeft, IsInRight, IsInTop);
    }

    private void SetState(bool inBottom, bool inLeft, bool inRight, bool inTop)
    {
      // Example: (false,false,false,true) counts 1 and is accepted. All false counts 0 and two
      // true counts 2; both throw before any flag changes.
      int HowManySet = (inBottom ? 1 : 0) + (inLeft ? 1 : 0) + (inRight ? 1 : 0) + (inTop ? 1 : 0);

      if (HowManySet > 1)
      {
        throw new ArgumentException("Toolstrip can not be docked in more than one panel.");
      }
      else if (HowManySet <= 0)
      {
        throw new ArgumentException("Toolstrip must be docked in a panel.");
      }

      // Flags are assigned one at a time, so listeners may briefly see none or two of them true
      // while the state moves between panels.
      this.InBottom = inBottom;
      this.InLeft = inLeft;
      this.InRight = inRight;
      this.InTop = inTop;
    }

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #region INotifyPropertyChanged Members

    /// <summary>
    /// The explicit interface event forwards to the public PropertyChanged, so both ways of
    /// subscribing reach the same handlers.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
      add
      {
        this.PropertyChanged += value;
      }
      remove
      {
        this.PropertyChanged -= value;
      }
    }

    #endregion

    #region IDisposable Members

    private class ToolStripDockStateConverter : TypeConverter
    {
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        if (destinationType == typeof(string))
        {
          return true;
        }

        return base.CanConvertTo(context, destinationType);
      }

      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
        if (sourceType == typeof(string))
        {
          return true;
        }

        return base.CanConvertFrom(context, sourceType);
      }

      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
        if (value is string)
        {
          string strValue = ((string)value);
          // The string must split into exactly four comma-separated parts in bottom, left, right,
          // top order, the order ConvertTo writes.
          string[] parts = strValue.Split(',');

          if (parts != null && parts.Length == 4)
          {
            bool xTmp;

            bool inBottom = bool.TryParse(parts[0], out xTmp) ? xTmp : false;
            bool inLeft = bool.TryParse(parts[1], out xTmp) ? xTmp : false;
            bool inRight = bool.TryParse(parts[2], out xTmp) ? xTmp : false;
            // Unparsable parts count as false, except the top one, which counts as true. So
            // "x,x,x,x" gives a top-docked state, while "True,x,x,x" sets bottom and top and
            // throws.
            bool inTop = bool.TryParse(parts[3], out xTmp) ? xTmp : true;

            return new ToolStripDockStateHelper(inBottom, inLeft, inRight, inTop);
          }
        }

        // Any other value goes to the base converter, which throws NotSupportedException.
        return base.ConvertFrom(context, culture, value);
      }

      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == typeof(string))
        {
          ToolStripDockStateHelper md = ((ToolStripDockStateHelper)value);
          // A bool prints as True or False, which bool.TryParse reads back, so the two conversions
          // round-trip; a top-docked helper gives "False,False,False,True".
          return string.Format("{0},{1},{2},{3}", md.InBottom, md.InLeft, md.InRight, md.InTop);
        }

        return base.ConvertTo(context, culture, value, destinationType);
      }
    }

    [field: NonSerialized]
    public event EventHandler Disposed;

    [field: NonSerialized]
    public event EventHandler Disposing;

    [Browsable(false)]
    public bool IsDisposed
    {
      get
      {
        return _Disposed;
      }
    }

    [NonSerialized]
    private bool _Disposed;

    [NonSerialized]
    private bool _IsDisposing;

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

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
      this.Dispose();
    }

    [NonSerialized]
    private object _DisposeLock;

    [NonSerialized]
    private bool _OnDisposingRaised;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Calls made after disposal has finished return here without raising the events again.
        if (object.Equals(this._Disposed, true))
        {
          return;
        }

        // The lock object is created lazily and atomically, so concurrent callers all lock the
        // same instance.
        Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
        lock (_DisposeLock)
        {
          _IsDisposing = true;
          this.OnDisposing();

          // Clearing ToolStrip unhooks the EndDrag handler. Exceptions from either reset are
          // written to Trace and swallowed, so disposal still finishes and raises Disposed.
          try { this.ToolStrip = null; }
          catch (Exception EE)
          {
            Trace.WriteLine("Swallowed exception (" + EE.GetType().Name + ") setting this.ToolStrip = null: " + EE.ToHumanReadableString(), typeof(ToolStripDockStateHelper).Name);
          }

          try { this.ToolStripContainer = null; }
          catch (Exception EE)
          {
            Trace.WriteLine("Swallowed exception (" + EE.GetType().Name + ") this.ToolStripContainer = null: " + EE.ToHumanReadableString(), typeof(ToolStripDockStateHelper).Name);
          }

          _Disposed = true;
          _IsDisposing = false;
          this.OnDisposed();
        }
      }
    }

    protected virtual void OnDisposed()
    {
      EventHandler handler = this.Disposed;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    protected virtual void OnDisposing()
    {
      // This flag limits Disposing to one raise per helper.
      if (_OnDisposingRaised)
      {
        return;
      }

      EventHandler handler = this.Disposing;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }

      _OnDisposingRaised = true;
    }
    #endregion

    #region ==, Equals, !=, etc.

    public override bool Equals(object obj)
    {
      return this.Equals(obj as ToolStripDockStateHelper);
    }

    public bool Equals(ToolStripDockStateHelper other)
    {
      // Equality compares GetHashCode values, not the dock flags, and GetHashCode returns the base
      // object hash.
      return ((object)other) != null && this.GetHashCode() == other.GetHashCode();
    }

    [DebuggerStepThrough]
    public static bool operator ==(ToolStripDockStateHelper lhs, ToolStripDockStateHelper rhs)
    {
      // A null left side equals only a null right side; otherwise Equals decides.
      return (((object)lhs) == null) ? ((object)rhs == null) : (lhs.Equals(rhs));
    }

    [DebuggerStepThrough]
    public static bool operator !=(ToolStripDockStateHelper lhs, ToolStripDockStateHelper rhs)
    {
      return !(lhs == rhs);
    }

    [DebuggerStepThrough]
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    #endregion

    [DebuggerStepThrough]
    public override string ToString()
    {
      ToolStripDockStateConverter tc = new ToolStripDockStateConverter();
      // The text form is the converter's, for example "True,False,False,False" for a bottom-docked
      // strip.
      return (string)tc.ConvertTo(this, typeof(string));
    }
  }
}
