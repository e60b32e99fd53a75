using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;

namespace DALRINOR.Common
{
    /// <summary>
    /// Manages use cases where an event needs to have a delay added to it.
    /// </summary>
    public static class DelayedEventHandler
    {
        /// <summary>
        /// The key is built from the source type, the event key and the source hash code, with one
        /// pending entry per key. Every access goes through _DataLock because the worker's Finished
        /// callback removes entries from another thread.
        /// </summary>
        private static Dictionary<string, DelayedEventHandlerData> _Data = new Dictionary<string, DelayedEventHandlerData>();
        private static readonly System.Object _DataLock = new Object();

        private static void data_Finished(object sender, EventArgs e)
        {
            DelayedEventHandlerData data = sender as DelayedEventHandlerData;
            if (data == null)
            {
                return;
            }

            lock (_DataLock)
            {
                // The entry may already be gone. The key exists check avoids relying on Remove's
                // return value while holding the lock.
                if (_Data.ContainsKey(data.Key))
                {
                    _Data.Remove(data.Key);
                }
            }

            data = null;
        }

        /// <summary>
        /// Aborts a currently executing <see cref="DelayedEvent"/> thread.
        /// </summary>
        /// <param name="source">The source object on which the event dealy exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="andExecute"><b>True</b> if the process should still be executed.</param>
        public static void AbortDelayedEvent(Object source, String eventKey, bool andExecute)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (string.IsNullOrEmpty(eventKey))
            {
                throw new ArgumentNullException(nameof(eventKey));
            }

            // This call also pings the entry, resetting its delay just before the abort.
            if (DelayedEvent(source, eventKey) == true)
            {
                string key = MakeKey(source, eventKey);
                DelayedEventHandlerData data = null;

                lock (_DataLock)
                {
                    if (_Data.ContainsKey(key))
                    {
                        data = _Data[key];
                    }
                }

                // The entry may have finished between the check above and the lookup, so data can
                // be null here.
                if (data != null)
                {
                    Trace.WriteLine(String.Format("UTC:{0} ({1}) ABORT(EXECUTE:{2})", DateTime.UtcNow.ToString("hh:mm:ss.fff tt"), key, andExecute.ToString()), typeof(DelayedEventHandler).Name);
                    data.Abort(andExecute);

                    // The worker polls _Aborted every WAIT_DELAY_MILLISECONDS (100 ms). Sleeping
                    // 200 ms gives it time to notice the abort and finish before this method
                    // returns.
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Determines if the specified source/eventKey combination has a currently executing <see cref="DelayedEvent"/>.
        /// </summary>
        /// <param name="source">The source object on which the event dealy exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <returns>
        /// <b>True</b> if a <see cref="DelayedEvent"/> is currently executing thread with the specified parameters and
        /// results in the delayed execution of the desired event <see cref="DelayedEvent(object,string,int,System.Threading.ThreadStart)"/>.
        /// </returns>
        public static bool DelayedEvent(Object source, String eventKey)
        {
            return DelayedEvent(source, eventKey, false);
        }

        /// <summary>
        /// Determines if the specified source/eventKey combination has a currently executing <see cref="DelayedEvent"/>.
        /// </summary>
        /// <param name="source">The source object on which the event dealy exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="noTraceOutput"><b>True</b> if no trace output should be produced.</param>
        /// <returns>
        /// <b>True</b> if a <see cref="DelayedEvent"/> is currently executing thread with the specified parameters and
        /// results in the delayed execution of the desired event <see cref="DelayedEvent(object,string,int,System.Threading.ThreadStart)"/>.
        /// </returns>
        public static bool DelayedEvent(Object source, String eventKey, bool noTraceOutput)
        {
            return DelayedEvent(source, eventKey, noTraceOutput, false);
        }

        /// <summary>
        /// Determines if the specified source/eventKey combination has a currently executing <see cref="DelayedEvent"/>.
        /// </summary>
        /// <param name="source">The source object on which the event dealy exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="noTraceOutput"><b>True</b> if no trace output should be produced.</param>
        /// <param name="noPing"><b>True</b> if the ping should be done without resetting the delay timer; just queried</param>
        /// <returns>
        /// <b>True</b> if a <see cref="DelayedEvent"/> is currently executing thread with the specified parameters and
        /// results in the delayed execution of the desired event <see cref="DelayedEvent(object,string,int,System.Threading.ThreadStart)"/>.
        /// </returns>
        public static bool DelayedEvent(Object source, String eventKey, bool noTraceOutput, bool noPing)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (string.IsNullOrEmpty(eventKey))
            {
                throw new ArgumentNullException(nameof(eventKey));
            }

            string key = MakeKey(source, eventKey);

            lock (_DataLock)
            {
                if (_Data.ContainsKey(key))
                {
                    // Ping resets the idle timer, so repeated calls keep postponing execution.
                    // noPing only queries whether the entry exists.
                    if (noPing == false)
                    {
                        _Data[key].Ping();
                        if (noTraceOutput == false)
                        {
                            Trace.WriteLine(String.Format("UTC:{0} ({1}) PING", DateTime.UtcNow.ToString("hh:mm:ss.fff tt"), key), typeof(DelayedEventHandler).Name);
                        }
                    }
                    else if (noTraceOutput == false)
                    {
                        Trace.WriteLine(String.Format("UTC:{0} ({1}) (NON)PING", DateTime.UtcNow.ToString("hh:mm:ss.fff tt"), key), typeof(DelayedEventHandler).Name);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This kicks off a delayed event using the passed in delay count. If the specified sender, eventKey pair has
        /// an existing event being executed, then the execution timer will be reset.
        /// </summary>
        /// <param name="source">The source object on which the event delay exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="delayMilliseconds">The delay, in milliseconds.</param>
        /// <param name="workPayload">The task to be executed after <paramref name="delayMilliseconds"/></param>
        public static void DelayedEvent(Object source, String eventKey, int delayMilliseconds, ThreadStart workPayload)
        {
            SynchronizationContext context = SynchronizationContext.Current;

            if (context == null)
            {
                // If the thread has no current context, AsyncOperationManager supplies a default
                // one.
                context = AsyncOperationManager.SynchronizationContext;
            }

            DelayedEvent(source, eventKey, context, delayMilliseconds, workPayload);
        }

        /// <summary>
        /// This kicks off a delayed event using the passed in delay count. If the specified sender, eventKey pair has
        /// an existing event being executed, then the execution timer will be reset.
        /// </summary>
        /// <param name="context">The <see cref="SynchronizationContext"/> used to post the <paramref name="workPayload"/> to after <paramref name="delayMilliseconds"/>.</param>
        /// <param name="source">The source object on which the event delay exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="delayMilliseconds">The delay, in milliseconds.</param>
        /// <param name="workPayload">The task to be executed after <paramref name="delayMilliseconds"/></param>
        public static void DelayedEvent(Object source, String eventKey, SynchronizationContext context, int delayMilliseconds, ThreadStart workPayload)
        {
            DelayedEvent(source, eventKey, context, delayMilliseconds, workPayload, false);
        }

        /// <summary>
        /// This kicks off a delayed event using the passed in delay count. If the specified sender, eventKey pair has
        /// an existing event being executed, then the execution timer will be reset.
        /// </summary>
        /// <param name="context">The <see cref="SynchronizationContext"/> used to post the <paramref name="workPayload"/> to after <paramref name="delayMilliseconds"/>.</param>
        /// <param name="source">The source object on which the event delay exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="delayMilliseconds">The delay, in milliseconds.</param>
        /// <param name="workPayload">The task to be executed after <paramref name="delayMilliseconds"/></param>
        /// <param name="noTraceOutput"><b>True</b> if no trace output should be produced.</param>
        public static void DelayedEvent(Object source, String eventKey, SynchronizationContext context, int delayMilliseconds, ThreadStart workPayload, bool noTraceOutput)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (string.IsNullOrEmpty(eventKey))
            {
                throw new ArgumentNullException(nameof(eventKey));
            }
            
            if (context == null)
            {
                context = SynchronizationContext.Current;

                if (context == null)
                {
                    context = AsyncOperationManager.SynchronizationContext;
                }
            }

            // A zero or negative delay runs the payload immediately on the calling thread. It is
            // not tracked and does not use the context.
            if (delayMilliseconds <= 0)
            {
                // no delay, just execute it now.
                workPayload();
                return;
            }

            // If an entry for this key already exists, the call only pings it. The new payload and
            // delay are ignored and the original payload still runs.
            if (DelayedEvent(source, eventKey, noTraceOutput) == false)
            {
                DelayedEventHandlerData data = null;
                string k = String.Empty;

                lock (_DataLock)
                {
                    k = MakeKey(source, eventKey);
                    // The key is rebuilt here even though the check above also built it, because
                    // the entry must be added under this exact string.
                    data = new DelayedEventHandlerData(k, workPayload, delayMilliseconds, context);

                    data.Finished += data_Finished;

                    // Dictionary.Add throws if another thread added the same key between the check
                    // above and this lock.
                    _Data.Add(k, data);
                }

                // The worker starts outside the lock, so the lock is never held while the wait
                // begins.
                data.Start(noTraceOutput);

                if (noTraceOutput == false)
                {
                    Trace.WriteLine(String.Format("UTC:{0} ({1}):{2}ms START", DateTime.UtcNow.ToString("hh:mm:ss.fff tt"), k, delayMilliseconds), typeof(DelayedEventHandler).Name);
                }
            }
        }

        /// <summary>
        /// Returns a value indicating if an event exists.
        /// </summary>
        /// <param name="source">The source object on which the event delay exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <returns>
        /// <b>True</b> if a <see cref="DelayedEvent"/> with the specified <paramref name="source"/> and
        /// <paramref name="eventKey"/> currently exists.
        /// </returns>
        public static bool DelayedEventExists(Object source, String eventKey)
        {
            int notUsed = 0;
            return DelayedEventExists(source, eventKey, ref notUsed);
        }

        /// <summary>
        /// Returns a value indicating if an event exists along with the number of miliseconds remaining
        /// before execution.
        /// </summary>
        /// <param name="source">The source object on which the event delay exists.</param>
        /// <param name="eventKey">An arbitrary string identifying the work payload.</param>
        /// <param name="remainingDelay">Output remainingDelay - number of milliseconds remaining before execution</param>
        /// <returns>
        /// <b>True</b> if a <see cref="DelayedEvent"/> with the specified <paramref name="source"/> and
        /// <paramref name="eventKey"/> currently exists.
        /// </returns>
        public static bool DelayedEventExists(Object source, String eventKey, ref int remainingDelay)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (string.IsNullOrEmpty(eventKey))
            {
                throw new ArgumentNullException(nameof(eventKey));
            }

            string key = DelayedEventHandler.MakeKey(source, eventKey);

            lock (_DataLock)
            {
                if (_Data.ContainsKey(key))
                {
                    remainingDelay = _Data[key].RemainingMilliseconds;
                    return true;
                }
            }

            return false;
        }

        private static String MakeKey(Object source, String eventKey)
        {
            // Two different sources of the same type with equal hash codes share a key. If the
            // source's hash code changes, later calls no longer find its entry.
            return source.GetType().Name + "." + eventKey + "_" + source.GetHashCode().ToString();
        }
    }// DelayedEventHandler


    /// <summary>
    /// State for one pending delayed payload. A pool thread polls until the time since the last
    /// ping reaches the delay, then posts the payload to the captured context.
    /// </summary>
    internal class DelayedEventHandlerData
    {
        /// <summary>
        /// This is the polling interval, and so the resolution of both the delay and the abort
        /// check: a 250 ms delay runs after about 300 ms.
        /// </summary>
        internal const int WAIT_DELAY_MILLISECONDS = 100;

        private ThreadStart _SpinnerDelegate;
        private SynchronizationContext _SynchronizationContext;

        private DateTime _LastChangeTime;
        private object _SyncObject;
        private int _DelayMilliseconds;
        /// <summary>
        /// This value is written only by the worker thread. It stays 0 until the first poll, which
        /// comes 100 ms after start.
        /// </summary>
        private int _RemainingMilliseconds;
        private ThreadStart _PayloadDelegate;
        private string _Key;
        private string _CallerStack;
        private bool _NoTraceOutput;
        /// <summary>
        /// _Aborted is written by the caller's thread and read by the worker without a lock. It
        /// only ever changes from false to true.
        /// </summary>
        private bool _Aborted;
        private bool _ExecuteAfterAbort;

        public event EventHandler Finished;
        private void OnFinished()
        {
            EventHandler theEvent = this.Finished;
            if (theEvent != null)
            {
                theEvent(this, EventArgs.Empty);
            }
        }

        public DelayedEventHandlerData(string key, ThreadStart payload, int delayMS) : this(key, payload, delayMS, SynchronizationContext.Current)
        {
        }

        public DelayedEventHandlerData(string key, ThreadStart payload, int delayMS, SynchronizationContext context)
        {
            this._Key = key;
            this._PayloadDelegate = payload;
            this._DelayMilliseconds = delayMS;

            this._SyncObject = new Object();

            this._SynchronizationContext = context;

            if (DALRINOR.Common.Extensions.MiscExtensions.InDebugMode())
            {
                this._CallerStack = Environment.StackTrace;
            }
        }

        public bool Aborted { [DebuggerStepThrough] get => _Aborted; }

        public string CallerStack { [DebuggerStepThrough] get => _CallerStack; }

        /// <summary>
        /// The delay in milliseconds.
        /// </summary>
        public int Delay { [DebuggerStepThrough] get => _DelayMilliseconds; }

        /// <summary>
        /// True if after abort (requested), the original payload delegate should even be executed.
        /// </summary>
        public bool ExecuteAfterAbort { [DebuggerStepThrough] get => _ExecuteAfterAbort; }

        /// <summary>
        /// A key object to uniquely identify this DelayedEventHandlerData instance.
        /// </summary>
        public string Key { [DebuggerStepThrough] get => _Key; }

        /// <summary>
        /// The delegate to be executed after the watcher mechanism kicks in.
        /// </summary>
        public ThreadStart Payload { [DebuggerStepThrough] get => _PayloadDelegate; }

        /// <summary>
        /// Returns remaining number of milliseconds before event could execute.
        /// </summary>
        /// <returns>The number of milliseconds remaining, or zero if the event has either already executed or has been aborted.</returns>
        public int RemainingMilliseconds { [DebuggerStepThrough] get => _RemainingMilliseconds; }

        /// <summary>
        /// Abort what&apos;s currently taking place.
        /// </summary>
        /// <param name="stillExecute"><b>True</b> if the process should still execute even though aborted.</param>
        public void Abort(bool stillExecute)
        {
            _Aborted = true;
            _ExecuteAfterAbort = stillExecute;
        }

        /// <summary>
        /// The callback delegate for when the worker thread has finished waiting.
        /// </summary>
        /// <param name="ar">The result of the async call.</param>
        private void FinishedWaiting(IAsyncResult ar)
        {
            // EndInvoke rethrows any exception raised in WaitForIt on this callback thread.
            _SpinnerDelegate.EndInvoke(ar);

            // The payload runs when the wait completed normally, or when it was aborted with
            // stillExecute set to true.
            if ((Aborted == false) || (Aborted == true && ExecuteAfterAbort == true))
            {
                if (_NoTraceOutput == false)
                {
                    Trace.WriteLine(String.Format("UTC:{0} ({1}) : EXECUTING NOW", DateTime.UtcNow.ToString("hh:mm:ss.fff tt"), _Key), typeof(DelayedEventHandlerData).Name);
                }
                
                // Execute the payload delegate using the SynchronizationContext with with which we were originally
                // constructed.
                SendOrPostCallback d = state =>
                {
                    this._PayloadDelegate();
                };

                // Post queues the payload asynchronously, so Finished is raised, and the entry
                // removed, before the payload actually runs.
                _SynchronizationContext.Post(d, null);
            }

            // break delegate chain...
            _SynchronizationContext = null;
            // The fields are cleared before OnFinished. After this point, Ping does nothing
            // because _SpinnerDelegate is null.
            _LastChangeTime = DateTime.MinValue;

            // Release the _Spinner...
            _SpinnerDelegate = null;

            // Finished lets DelayedEventHandler remove the key, so a later call with the same key
            // starts a new delay.
            OnFinished();
        }

        /// <summary>
        /// Refreshes the delay.
        /// </summary>
        public void Ping()
        {
            lock (_SyncObject)
            {
                if (_SpinnerDelegate != null)
                {
                    // Ping only takes effect while a wait is running. Before Start or after the
                    // wait finishes, it is ignored.
                    _LastChangeTime = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Starts the watcher.
        /// </summary>
        public void Start()
        {
            Start(false);
        }

        /// <summary>
        /// Starts the watcher.
        /// </summary>
        /// <param name="noTraceOutput"><b>True</b> if no trace output should be produced.</param>
        public void Start(bool noTraceOutput)
        {
            _NoTraceOutput = noTraceOutput;

            // prepare for business.
            _SpinnerDelegate = WaitForIt;
            _LastChangeTime = DateTime.UtcNow;

            // BeginInvoke on the delegate runs WaitForIt on a pool thread and calls
            // FinishedWaiting when it returns. This delegate BeginInvoke is available on .NET
            // Framework.
            _SpinnerDelegate.BeginInvoke(FinishedWaiting, null);
        }

        /// <summary>
        /// The worker thread for when the watcher should operate.
        /// </summary>
        private void WaitForIt()
        {
            TimeSpan elapsed = TimeSpan.Zero;

            do
            {
                // Have the thread wake up every tenth of a second to determine what is going on
                Thread.Sleep(DelayedEventHandlerData.WAIT_DELAY_MILLISECONDS);

                // Abort is checked right after each sleep, so cancellation takes effect within 100
                // ms.
                if (_Aborted == true)
                {
                    break;
                }

                DateTime then;
                lock (_SyncObject)
                {
                    // The last change time is read under the lock because Ping updates it from
                    // other threads.
                    then = _LastChangeTime;
                }

                elapsed = DateTime.UtcNow.Subtract(then);

                // Example: with a 500 ms delay and 320 ms elapsed, 180 ms remain. The value is
                // clamped so it never goes negative.
                _RemainingMilliseconds = Math.Max(0, _DelayMilliseconds - (int)elapsed.TotalMilliseconds);

            } while (elapsed.TotalMilliseconds < _DelayMilliseconds && Aborted == false);
        }
    }// DelayedEventHandlerData
} // namespace
