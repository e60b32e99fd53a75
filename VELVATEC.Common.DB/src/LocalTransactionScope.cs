/*
 * Nests transaction scopes on one thread over a single shared database connection. The first scope
 * built on a thread that holds no connection becomes the root. It opens a connection from the
 * provider into thread-static state, raises Opened and installs RunInScope as the DALUtils hook.
 * Later scopes on that thread only wrap a System.Transactions TransactionScope and reuse that
 * connection, after checking that the server and database match. Scopes must be disposed in
 * reverse order of creation, as TransactionScope requires; the root's Dispose ends the
 * transaction, closes the connection, clears the thread-static state and raises Closed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Transactions;
using DALRINOR.Common.DB.PCL;
using IsolationLevel = System.Transactions.IsolationLevel;

namespace VELVATEC.Common.DB
{

    /// <summary>
    /// Class to allow multiple LTS's to be nested - while still only using a single physical 
    /// connection and a single ambient transaction.
    ///  
    /// The outermost (root) scope creates and opens the connection, and closes and disposes it again 
    /// when it is disposed. Nested scopes share that connection, which must point to the same server 
    /// and database.
    /// 
    /// A LocalTransactionScope only 'completes' when Complete() is called on the object. If a nested 
    /// scope is disposed without Complete() having been called, the transaction will abort even if 
    /// Complete is called by the outer scope.
    /// 
    /// NOTA BENE:
    /// All code should conform to the 'using' convention:
    /// 
    /// using(LocalTransactionScope lts = new LocalTransactionScope(connectionProvider)){
    /// 
    /// &lt;here you can execute commands created with lts.CreateCommand()&gt;
    /// 
    /// lts.Complete() //lts.connection can have many executions upon it, it represents the current connection of this scope
    /// }
    /// 
    /// </summary>
    sealed public class LocalTransactionScope : IDisposable
    {
        #region Events & Event Raisers
        /// <summary>
        /// Static events shared by every thread: Opened fires after a root scope opens its
        /// connection, Closed after a root scope disposes it, both with a null sender.
        /// </summary>
        public static event EventHandler Opened;
        public static event EventHandler Closed;

        private static void OnOpened()
        {

            if (Opened != null)
            {
                Opened(null, EventArgs.Empty);
            }

        }

        private static void OnClosed()
        {

            if (Closed != null)
            {
                Closed(null, EventArgs.Empty);
            }
        }
        #endregion
        #region Fields

        /// <summary>
        /// Category handed to Trace.WriteLine by WriteTrace, so listeners can filter the nesting
        /// messages.
        /// </summary>
        public const string LTSTraceCategory = "LTS";

        /// <summary>
        /// Connection, nest level and start time are thread-static, so every scope on the same
        /// thread shares them.
        /// </summary>
        [ThreadStatic]
        static DbConnection _Connection;
        /// <summary>
        /// Counts live scopes on this thread: each constructor increments it and each Dispose
        /// decrements it, so the root sees 1 and its first child 2.
        /// </summary>
        [ThreadStatic]
        static int _NestLevel;
        /// <summary>
        /// Set only by the root constructor and read by the root's Dispose to measure how long the
        /// transaction ran.
        /// </summary>
        [ThreadStatic]
        static DateTime _TransStarted;

        /// <summary>
        /// Zero means no timeout was requested; constructors replace it with DefaultTimeout, and
        /// CreateCommand leaves command timeouts alone while the effective scope timeout stays
        /// zero.
        /// </summary>
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.Zero;
        /// <summary>
        /// Unlike the connection, these two are plain statics shared by all threads, so RootTimeout
        /// reflects whichever root scope was built last on any thread.
        /// </summary>
        static TimeSpan _DefaultTimeout = DEFAULT_TIMEOUT;
        static TimeSpan _RootTimeout = DEFAULT_TIMEOUT;

        /// <summary>
        /// The System.Transactions scope this instance wraps; it is set to null once disposed, or
        /// when the connection fails to open in the constructor.
        /// </summary>
        TransactionScope _TransactionScope;
        /// <summary>
        /// True when this thread already held a connection at construction, which tells Dispose to
        /// leave the connection alone.
        /// </summary>
        bool _IsNested;

        [NonSerialized]
        private bool _Disposed;
        [NonSerialized]
        private bool _IsDisposing;
        /// <summary>
        /// Created lazily in Dispose by Interlocked.CompareExchange, so an instance carries no lock
        /// object until it is disposed.
        /// </summary>
        [NonSerialized]
        private object _DisposeLock;
        /// <summary>
        /// Set by the root just before it closes the connection, so Connection_StateChange lets
        /// that Open-to-Closed change through instead of throwing.
        /// </summary>
        [NonSerialized]
        private bool _ShushItsJustMe;
        /// <summary>
        /// Ensures the Disposing event fires at most once per instance.
        /// </summary>
        [NonSerialized]
        private bool _OnDisposingRaised;
        /// <summary>
        /// Effective timeout after defaulting; it stays zero unless a non-zero timeout survives the
        /// constructor, and it drives CreateCommand.
        /// </summary>
        TimeSpan _ScopeTimeout = DEFAULT_TIMEOUT;

        #endregion

        #region Properties
        public static DbConnection CurrentConnection
        {

            [DebuggerStepThrough]
            get { return LocalTransactionScope._Connection; }
        }

        public static TimeSpan DefaultTimeout
        {
            [DebuggerStepThrough]
            get
            { return _DefaultTimeout; }

            [DebuggerStepThrough]
            set
            {
                // Assigning the same value does nothing; a new value above the machine-wide
                // TransactionManager.MaximumTimeout throws before it is stored.
                if (_DefaultTimeout != value)
                {

                    if (value > TransactionManager.MaximumTimeout)
                    {
                        ThrowMaxTimeoutExceptionHelper();

                    }

                    _DefaultTimeout = value;

                }
            }
        }

        /// <summary>
        /// True on this thread while a root scope holds its connection; it turns false again once
        /// the root is disposed or its open fails.
        /// </summary>
        public static bool IsScopeCurrentlyDefined
        {

            [DebuggerStepThrough]
            get { return LocalTransactionScope._Connection != null; }
        }

        /// <summary>
        /// Timeout of the last root scope built: its effective timeout, or
        /// TransactionManager.DefaultTimeout when that is zero. It is reset to zero when a root is
        /// disposed or fails to open.
        /// </summary>
        public static TimeSpan RootTimeout
        {
            [DebuggerStepThrough]
            get
            {
                return _RootTimeout;
            }

            [DebuggerStepThrough]
            private set
            {
                _RootTimeout = value;
            }
        }

        /// <summary>
        /// Lets a scope be passed where a DbConnection is expected; it yields the thread's shared
        /// connection, not one owned by this instance.
        /// </summary>
        public static implicit operator DbConnection(LocalTransactionScope lts)
        {
            return lts.Connection;
        }
        #endregion
        #region ctors
        private static void ThrowMaxTimeoutExceptionHelper()
        {
            throw new ArgumentOutOfRangeException( 
                "Machine.Config mandates that the maximum timeout can be no more than  " +
                TransactionManager.MaximumTimeout.TotalSeconds.ToString() + 
                " seconds.");
        }

        public LocalTransactionScope(IDBConnectionProvider connectionInfo)
            : this(connectionInfo, TransactionScopeOption.Required, IsolationLevel.Unspecified, DEFAULT_TIMEOUT)
        {
        }

        public LocalTransactionScope(IDBConnectionProvider connectionInfo, IsolationLevel isolationLevel)
            : this(connectionInfo, TransactionScopeOption.Required, isolationLevel, DEFAULT_TIMEOUT)
        {
        }

        public LocalTransactionScope(IDBConnectionProvider connectionInfo, TimeSpan scopeTimeout)
            : this(connectionInfo, TransactionScopeOption.Required, IsolationLevel.Unspecified, scopeTimeout)
        {
        }

        public LocalTransactionScope(IDBConnectionProvider connectionInfo, TransactionScopeOption scopeOption)
            : this(connectionInfo, scopeOption, IsolationLevel.Unspecified, DEFAULT_TIMEOUT)
        {
        }

        public LocalTransactionScope(IDBConnectionProvider connectionInfo, TransactionScopeOption scopeOption, TimeSpan scopeTimeout)
            : this(connectionInfo, scopeOption, IsolationLevel.Unspecified, scopeTimeout)
        {
        }

        /// <summary>
        /// Takes isolation level and timeout from the options; a zero Timeout in them is treated
        /// like DEFAULT_TIMEOUT by the main constructor.
        /// </summary>
        public LocalTransactionScope(IDBConnectionProvider connectionInfo, TransactionScopeOption scopeOption, TransactionOptions transactionOptions)
            : this(connectionInfo, scopeOption, transactionOptions.IsolationLevel, transactionOptions.Timeout)
        {
        }

        public LocalTransactionScope(IDBConnectionProvider connectionProvider, TransactionScopeOption scopeOption, IsolationLevel isolationLevel, TimeSpan scopeTimeout)
        {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            if (scopeTimeout < TimeSpan.Zero) { throw new ArgumentOutOfRangeException("scopeTimeout"); }

            // Checked before anything is created: with an ambient transaction, a requested level
            // must equal the ambient one, and Unspecified skips the check.
            if ((Transaction.Current != null) && (isolationLevel != IsolationLevel.Unspecified))
            {

                if ((Transaction.Current.IsolationLevel != isolationLevel))
                {
                    throw new ArgumentException("Specified isolation level doesn't match current ambient transactions isolation level (" + Transaction.Current.IsolationLevel.ToString() + ")");
                }
            }

            // DefaultTimeout acts as a floor. With a DefaultTimeout of 30 s, a request of 0 or 10
            // s becomes 30 s and a request of 60 s stays 60 s; with DefaultTimeout zero, requests
            // pass unchanged.
            if ((scopeTimeout == LocalTransactionScope.DEFAULT_TIMEOUT)
                      || (scopeTimeout < LocalTransactionScope.DefaultTimeout))
            {

                scopeTimeout = LocalTransactionScope.DefaultTimeout;

            }

            // Repeated here because a requested timeout larger than DefaultTimeout is not covered
            // by the setter's check.
            if (scopeTimeout > TransactionManager.MaximumTimeout)
            {
                ThrowMaxTimeoutExceptionHelper();
            }




            // Options are built only when a level or timeout must be set; otherwise
            // TransactionScope chooses both itself.
            if ((isolationLevel != IsolationLevel.Unspecified) || (scopeTimeout != LocalTransactionScope.DEFAULT_TIMEOUT))
            {
                TransactionOptions txOptions = new TransactionOptions();

                if (isolationLevel != IsolationLevel.Unspecified)
                {
                    txOptions.IsolationLevel = isolationLevel;
                }

                else
                {
                    // With Unspecified, the ambient level is copied so the options do not carry
                    // the struct's default level, which could differ from the ambient
                    // transaction's level when joining it.
                    if (Transaction.Current != null)

                        txOptions.IsolationLevel = Transaction.Current.IsolationLevel;
                }



                // A zero timeout reaches here only when an isolation level was given; the options'
                // Timeout is then left unassigned and _ScopeTimeout stays zero.
                if (scopeTimeout != LocalTransactionScope.DEFAULT_TIMEOUT)
                {
                    txOptions.Timeout = scopeTimeout;
                    this._ScopeTimeout = scopeTimeout;
                }

                this._TransactionScope = new TransactionScope(scopeOption, txOptions);

            }
            else
            {
                this._TransactionScope = new TransactionScope(scopeOption);
            }


            // Nesting is decided only by whether this thread already holds a connection, not by
            // the ambient transaction.
            this._IsNested = this.Connection != null;
            // Incremented before the connection is opened, which is why the failure path below has
            // to decrement it again.
            _NestLevel++;
            if (this._IsNested)
            {
                // Nested LTS - must currently belong to an ongoing transaction
                WriteTrace("Nesting Scope. NestLevel : " + _NestLevel.ToString());
            }
            else
            {
                // Example: an effective timeout of zero records TransactionManager.DefaultTimeout,
                // while 45 s records 45 s.
                RootTimeout = scopeTimeout == LocalTransactionScope.DEFAULT_TIMEOUT ?
                           TransactionManager.DefaultTimeout :
                           scopeTimeout;

                _TransStarted = DateTime.Now;

            }

            // Same condition as _IsNested being false, so only the root creates and opens a
            // connection.
            if (this.Connection == null)
            {

                // Stored through the thread-static setter, so nested scopes and CurrentConnection
                // see the same object.
                this.Connection = connectionProvider.CreateConnection(false);
                // These handlers are bound to the root instance, so the root's _ShushItsJustMe is
                // the flag they consult.
                this.Connection.StateChange += new StateChangeEventHandler(Connection_StateChange);
                this.Connection.Disposed += new EventHandler(Connection_Disposed);
                try
                {
                    // Opened after the TransactionScope exists, so a provider that enlists on open
                    // joins the scope's transaction.
                    this.Connection.Open();
                }
                catch
                {
                    // Undoes every side effect of this constructor so the thread is left with no
                    // scope and the next scope becomes a root; the original exception is then
                    // rethrown unchanged.
                    _Connection.StateChange -= new StateChangeEventHandler(Connection_StateChange);
                    _Connection.Disposed -= new EventHandler(Connection_Disposed);
                    _Connection.Dispose();
                    _Connection = null;
                    _NestLevel--;
                    RootTimeout = LocalTransactionScope.DEFAULT_TIMEOUT;
                    this._TransactionScope.Dispose();
                    this._TransactionScope = null;
                    throw;
                }
                OnOpened();
                // Set again on every root open; the hook is static, so one assignment serves all
                // threads and stays after the scope ends.
                DALUtils.RunInCurrentScope = RunInScope;

            }
            else
            {
                // A nested scope compares DataSource with the provider's Server and Database with
                // Database, both case-insensitively.
                if (
                    (!this.Connection.DataSource.Equals(connectionProvider.Server, StringComparison.OrdinalIgnoreCase)) ||
                    (!this.Connection.Database.Equals(connectionProvider.Database, StringComparison.OrdinalIgnoreCase))
                   )
                {

                    throw new InvalidOperationException("Different connection specified. LocalTransactionScope only accepts a single connection.");

                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Every scope on a thread returns the same thread-static connection; the setter only
        /// stores a reference that differs.
        /// </summary>
        public DbConnection Connection
        {
            [DebuggerStepThrough]
            get { return LocalTransactionScope._Connection; }

            [DebuggerStepThrough]
            private set
            {
                if (!object.ReferenceEquals(LocalTransactionScope._Connection, value))
                {
                    LocalTransactionScope._Connection = value;
                }
            }
        }
        void Connection_Disposed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any change from Open to Closed not made by the root's Dispose throws, so a stray Close
        /// in caller code fails with an InvalidOperationException raised out of that Close call.
        /// </summary>
        void Connection_StateChange(object sender, StateChangeEventArgs e)
        {

            if ((!_ShushItsJustMe) && (e.CurrentState == System.Data.ConnectionState.Closed) && (e.OriginalState == System.Data.ConnectionState.Open))
            {
                string stack = string.Format(
                    "{0}---Stack-----------------------------------------{0}{1}{0}-------------------------------------------------", 
                     Environment.NewLine, 
                     Environment.StackTrace);
                throw new InvalidOperationException("LocalTransactionScope.Connection was closed explicitly instead of implicitly. Don't do that.");

            }
        }
        #endregion

        #region Public Methods
        [DebuggerStepThrough]
        public void Complete()
        {
            // Records only this scope's consent; the transaction commits only if every nested
            // scope completed and the root is disposed after completing.
            this._TransactionScope.Complete();
        }

        [DebuggerStepThrough]
        public DbCommand CreateCommand()
        {
            // Built on the shared connection, so the command runs inside whatever transaction that
            // connection is enlisted in.
            DbCommand cmd = this.Connection.CreateCommand();

            // Example: a 90 s scope timeout gives CommandTimeout 90; 2.5 s gives 2, because
            // Convert.ToInt32 rounds half to even.
            if (this._ScopeTimeout != TimeSpan.Zero)
            {
                cmd.CommandTimeout = Convert.ToInt32(this._ScopeTimeout.TotalSeconds);
            }

            return cmd;
        }

        /// <summary>
        /// What DALUtils' provider overloads run while a scope is defined: the call in a nested scope, on its connection.
        /// </summary>
        static object RunInScope(IDBConnectionProvider connectionProvider, Func<DbConnection, object> call)
        {
            // The hook is shared by all threads; a thread with no scope of its own runs the call on
            // a connection of its own, as DALUtils does when no scope is defined.
            if (_Connection == null)
            {
                using (DbConnection connection = connectionProvider.CreateConnection(false))
                {
                    connection.Open();
                    return call(connection);
                }
            }
            // With a scope already open on this thread the new scope nests, so the provider must
            // name the same server and database. Complete runs only if the call returns, so an
            // exception leaves this scope uncompleted and aborts the whole transaction.
            using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
            {
                object retVal = call(lts.Connection);
                lts.Complete();
                return retVal;
            }
        }

        /// <summary>
        /// Calls are compiled away unless LTSTRACE is defined where they are made.
        /// </summary>
        [Conditional("LTSTRACE")]
        void WriteTrace(string traceMessage)
        {
            // Indentation is (_NestLevel - 1) tabs, each turned into three spaces: level 1 gets
            // none and level 3 gets six. The method is only called after the increment, so the
            // level is at least 1.
            string tabs = string.Empty.PadRight(_NestLevel - 1, '\t');
            tabs = tabs.Replace("\t", "   ");

            // The object hash tells scope instances apart in the trace output.
            string header = tabs + base.GetHashCode().ToString() + ": ";

            System.Diagnostics.Trace.WriteLine(header + traceMessage, LocalTransactionScope.LTSTraceCategory);
        }

        #endregion

        #region IDisposable Members


        [field: NonSerialized]
        public event EventHandler Disposed;

        [field: NonSerialized]
        public event EventHandler Disposing;

        /// <summary>
        /// Becomes true when Dispose finishes, even when Dispose rethrows an aborted transaction.
        /// </summary>
        [Browsable(false)]
        public bool IsDisposed
        {
            get
            {
                return _Disposed;
            }
        }

        /// <summary>
        /// True only while the body of Dispose runs inside its lock.
        /// </summary>
        [Browsable(false)]
        public bool IsDisposing
        {

            [DebuggerStepThrough]
            get { return _IsDisposing; }

            [DebuggerStepThrough]
            private set { _IsDisposing = value; }
        }

        [DebuggerStepThrough]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [DebuggerStepThrough]
        void IDisposable.Dispose()
        {
            Dispose();
        }

        /// <summary>
        /// Only the disposing path does any work; a second call returns at once because the first
        /// sets _Disposed at the end.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!object.Equals(_Disposed, true))
                {

                    // Safety snippet - only affects performance if DisposeLock is referenced previous to Dispose being called
                    // and since no code outside of this class is aware that the lock object even EXISTS, NOT calling this method
                    // earlier is a none-isssue.
                    Interlocked.CompareExchange(ref this._DisposeLock, new object(), null);


                    // Serializes concurrent Dispose calls on the same instance, so the steps below
                    // run at most once.
                    lock (_DisposeLock)
                    {

                        this._IsDisposing = true;
                        TransactionAbortedException aborted = null;


                        OnDisposing();

                        // A nested scope ends only its TransactionScope; the connection and
                        // thread-static state stay with the root. An uncompleted inner scope dooms
                        // the ambient transaction, which surfaces when the root is disposed.
                        if (_IsNested)
                        {
                            this._TransactionScope.Dispose();
                            _TransactionScope = null;
                        }
                        else
                        {
                            // Set before Close so the state-change handler does not treat the
                            // root's own close as a stray one.
                            _ShushItsJustMe = true;
                            DateTime _TransEnded;
                            string _TransTime;
                            try
                            {
                                // An aborted transaction (an inner scope that never called
                                // Complete, or a timeout) surfaces as TransactionAbortedException
                                // on the root's dispose; it is traced and thrown again once the
                                // connection is closed. Nested disposal has no such catch.
                                this._TransactionScope.Dispose();
                            }
                            catch (System.Transactions.TransactionAbortedException sTAEx)
                            {
                                System.Diagnostics.Trace.WriteLine("Rolled back (" + sTAEx.GetType().Name + "). I bet the transaction timed out, didn't it: " + sTAEx.ToString(), typeof(LocalTransactionScope).Name);
                                aborted = sTAEx;
                            }

                            // The connection is closed after the root TransactionScope is
                            // disposed (the transaction has ended): Mono's SqlClient reads the
                            // enlisted transaction on Close, which its System.Transactions refuses
                            // while a completed scope is still the current one.
                            _Connection.Close();
                            _Connection.Dispose();
                            _Connection.StateChange -= new StateChangeEventHandler(Connection_StateChange);
                            _Connection.Disposed -= new EventHandler(Connection_Disposed); ;

                            // Clearing _Connection makes IsScopeCurrentlyDefined false and makes
                            // the next scope on this thread a root.
                            _TransactionScope = null;
                            _Connection = null;
                            _TransEnded = DateTime.Now;
                            _TransTime = string.Empty;
                            try
                            {
                                TimeSpan ts = _TransEnded.Subtract(_TransStarted);
                                _TransTime = "[Started at: " + _TransStarted.ToString() + ", Finished at: " + _TransEnded.ToString() + " (" + ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString() + ")]";
                            }
                            catch (Exception) { }

                            RootTimeout = LocalTransactionScope.DEFAULT_TIMEOUT;
                            OnClosed();
                        }

                        // Runs for nested and root scopes alike, so the count is back at zero
                        // after the root is disposed.
                        _NestLevel--;




                        _Disposed = true;
                        _IsDisposing = false;


                        // Disposed is raised and state is reset before any caught abort is
                        // rethrown, so listeners and IsDisposed see the scope as finished either
                        // way.
                        OnDisposed();
                        if (aborted != null) throw aborted;
                    }
                }

            }
        }

        private void OnDisposed()
        {

            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        private void OnDisposing()
        {

            // The flag stays set, so the Disposing event is never raised a second time for this
            // instance.
            if (_OnDisposingRaised == true) return;

            if (Disposing != null)
            {
                Disposing(this, EventArgs.Empty);
            }

            _OnDisposingRaised = true;
        }

        #endregion


    } //end class LocalTransactionScope
} //end namespace VELVATEC.Common.DB
