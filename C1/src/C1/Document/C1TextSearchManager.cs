using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using C1.Document.Util;

namespace C1.Document
{
    /// <summary>
    /// Searches for text within a document source.
    /// </summary>
    public class C1TextSearchManager : IDisposable, IExecutionContext
    {
        private C1DocumentSource _documentSource;

        // an externally visible list of found positions
        private class FoundPositionList : IList<C1FoundPosition>
        {
            /// <summary>
            /// Read-only, flattened view over the per-page results of the owner's current _result.
            /// It is live: each call takes _resultLock, but a sequence of calls such as Count
            /// followed by the indexer is not atomic while a background search adds pages.
            /// </summary>
            private C1TextSearchManager _owner;

            internal FoundPositionList(C1TextSearchManager owner)
            {
                _owner = owner;
            }

            // auxiliary method (gets the indexed element and its page index in a single operation)
            public bool TryGetPageOf(C1FoundPosition index, out PageSearchResult cache, out int position)
            {
                cache = null;
                position = -1;

                lock (_owner._resultLock)
                {
                    if (_owner._result == null)
                        return false;

                    for (int pageIndex = 0; pageIndex < _owner._result.PageCount; pageIndex++)
                    {
                        PageSearchResult pageCache = _owner._result.GetPage(pageIndex);

                        // Matches are compared with ==.
                        for (int j = 0; j < pageCache.FoundPositions.Count; j++)
                        {
                            if (pageCache.FoundPositions[j] == index)
                            {
                                cache = pageCache;
                                position = j;
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }

            // auxiliary method of IList interface
            public int FindIndex(C1FoundPosition index)
            {
                lock (_owner._resultLock)
                {
                    if (_owner._result == null)
                        return -1;

                    // The flat index counts matches on all earlier pages. With 2 matches on the
                    // first page, the first match of the second page has index 2.
                    int returnIndex = 0;

                    for (int pageIndex = 0; pageIndex < _owner._result.PageCount; pageIndex++)
                    {
                        PageSearchResult pageCache = _owner._result.GetPage(pageIndex);

                        for (int j = 0; j < pageCache.FoundPositions.Count; j++)
                        {
                            if (pageCache.FoundPositions[j] == index)
                                return returnIndex;

                            returnIndex++;
                        }
                    }

                    return -1;
                }
            }

            // auxiliary method (returns true if nothing was found)
            public bool IsEmpty()
            {
                lock (_owner._resultLock)
                {
                    return _owner._result == null
                        || _owner._result.HasNoMatches();
                }
            }

            // total number of found positions on all searched pages
            public int Count
            {
                get
                {
                    lock (_owner._resultLock)
                    {
                        if (_owner._result == null)
                            return 0;

                        int count = 0;

                        for (int pageIndex = 0; pageIndex < _owner._result.PageCount; pageIndex++)
                        {
                            PageSearchResult pageCache = _owner._result.GetPage(pageIndex);
                            count += pageCache.FoundPositions.Count;
                        }

                        return count;
                    }
                }
            }

            // gets the found position by its index through all searched pages
            public C1FoundPosition this[int index]
            {
                get
                {
                    lock (_owner._resultLock)
                    {
                        if (_owner._result == null)
                            throw new System.ArgumentException();

                        int firstIndex = 0;

                        for (int pageIndex = 0; pageIndex < _owner._result.PageCount; pageIndex++)
                        {
                            PageSearchResult pageCache = _owner._result.GetPage(pageIndex);

                            // Finds the page whose range covers index. With pages holding 2 and 3
                            // matches, index 3 falls on the second page at position 3 - 2 = 1.
                            if (firstIndex + pageCache.FoundPositions.Count > index)
                                return pageCache.FoundPositions[index - firstIndex];

                            firstIndex += pageCache.FoundPositions.Count;
                        }

                        // An index at or past Count, like a missing result, throws
                        // ArgumentException rather than ArgumentOutOfRangeException.
                        throw new System.ArgumentException();
                    }
                }
            }

            #region IList

            int IList<C1FoundPosition>.IndexOf(C1FoundPosition index)
            {
                return FindIndex(index);
            }

            void IList<C1FoundPosition>.Insert(int index, C1FoundPosition value)
            {
                throw new NotSupportedException();
            }

            void IList<C1FoundPosition>.RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            C1FoundPosition IList<C1FoundPosition>.this[int index]
            {
                get
                {
                    return this[index];
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            void ICollection<C1FoundPosition>.Add(C1FoundPosition index)
            {
                throw new NotSupportedException();
            }

            void ICollection<C1FoundPosition>.Clear()
            {
                throw new NotSupportedException();
            }

            bool ICollection<C1FoundPosition>.Contains(C1FoundPosition index)
            {
                return FindIndex(index) >= 0;
            }

            void ICollection<C1FoundPosition>.CopyTo(C1FoundPosition[] array, int arrayIndex)
            {
                lock (_owner._resultLock)
                {
                    if (_owner._result == null)
                        throw new System.ArgumentException();

                    for (int pageIndex = 0; pageIndex < _owner._result.PageCount; pageIndex++)
                    {
                        PageSearchResult pageCache = _owner._result.GetPage(pageIndex);

                        for (int j = 0; j < pageCache.FoundPositions.Count; j++)
                        {
                            // Copies in the same page order as the indexer. The array must have
                            // room for Count elements from arrayIndex onward.
                            array[arrayIndex] = pageCache.FoundPositions[j];

                            arrayIndex++;
                        }
                    }
                }
            }

            int ICollection<C1FoundPosition>.Count
            {
                get
                {
                    return Count;
                }
            }

            bool ICollection<C1FoundPosition>.IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            bool ICollection<C1FoundPosition>.Remove(C1FoundPosition index)
            {
                throw new NotSupportedException();
            }

            System.Collections.Generic.IEnumerator<C1FoundPosition> IEnumerable<C1FoundPosition>.GetEnumerator()
            {
                throw new NotSupportedException();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                throw new NotSupportedException();
            }
            #endregion
        }

        // task information
        private abstract class SearchOperation : AsyncOperation<C1FoundPosition>
        {
            /// <summary>
            /// Base for the background operations. Progress goes to AsyncOperation first and then
            /// to the manager's LongOperation event.
            /// </summary>
            public C1TextSearchManager Manager;
            public bool throwException;

            public override bool OnLongOperation(double complete, bool canCancel)
            {
                // If the base refuses, the manager's LongOperation handlers are not raised for
                // this step.
                if (!base.OnLongOperation(complete, canCancel))
                    return false;

                return Manager.OnLongOperation(complete, canCancel);
            }
        }

        private class StartSearchOperation : SearchOperation
        {
            public int startPageIndex;
        }

        private class NavigateSearchOperation : SearchOperation
        {
            public C1FoundPosition initialPosition;
        }

        /// <summary>
        /// Initializes a new instance of the C1TextSearchManager class for the specified document source.
        /// </summary>
        /// <param name="documentSource">Document source.</param>
        public C1TextSearchManager(C1DocumentSource documentSource)
        {
            _documentSource = documentSource;
            _documentSource.PageCountChanged += new EventHandler(DocumentSource_PageCountChanged);
            _documentSource.PagesLoaded += new PagesLoadedEventHandler(DocumentSource_PagesLoaded);

            _nfoundPositionsList = new FoundPositionList(this);
            _resultLock = new object();
            // -1 means the search loop is not loading any page.
            ResultPageIndex = -1;

            _textMeasurementContext = new C1ExportGraphics.C1ExportTextMeasurementContext();
        }

        /// <summary>
        /// Releases the sources used by this C1TextSearchManager.
        /// </summary>
        ~C1TextSearchManager()
        {
            // The finalizer path releases nothing; only Dispose() unsubscribes and cancels.
            Dispose(false);
        }

        private void DocumentSource_PagesLoaded(object sender, PagesLoadedEventArgs e)
        {
            // Pages loaded by anyone else, for example for display, are searched as they arrive
            // while results exist. Pages already in _result are left alone.
            bool positionsChanged = false;
            lock (_resultLock)
            {
                // Nothing is searched before the first FindStart or after Reset.
                if (_result == null)
                    return;

                PageSearchResult pageCache;
                for (int i = 0; i < e.Count; i++)
                {
                    int pageIndex = e.StartIndex + i;
                    // this check is needed to keep operation fast while searching since the cache is being replaced...
                    if (ResultPageIndex == pageIndex)
                        // we already performed search for it in "_result"
                        continue;

                    pageCache = _result.TryGetPage(pageIndex);
                    if (pageCache == null)
                    {
                        C1Page page = DocumentSource.GetLoadedPage(pageIndex);
                        if (page != null)
                        {
                            pageCache = PageSearchResult.Search(page, Params, _textMeasurementContext);
                            _result.AddPage(pageCache);
                            if (pageCache.FoundPositions.Count > 0)
                                positionsChanged = true;
                        }
                    }
                }
            }

            // Raised after the lock is released, and only if a newly added page had matches.
            if (positionsChanged)
                OnFoundPositionsChanged();
        }

        private void DocumentSource_PageCountChanged(object sender, EventArgs e)
        {
            // stop search
            if (DocumentSource.PageCount == 0)
            {
                // Only a drop to zero pages is handled. The running search is cancelled and the
                // results are discarded, so FoundPositions becomes empty.
                CancelAsync();
                Interlocked.Exchange(ref _result, null);
                OnFoundPositionsChanged();
            }
        }

        private PageSearchResult SearchForPosition(int pageIndex, bool forward, IExecutionContext context)
        {
            // Returns the first page, in walk order, that has at least one match, or null if none
            // was found. Callers index FoundPositions[0] or [Count - 1] only on a non-null result.
            int startPageIndex = pageIndex;
            PageSearchResult result = null;

            int loopCounter = 0;
            do
            {
                bool positionsChanged = false;
                PageSearchResult pageCache;
                lock (_resultLock)
                    pageCache = _result.TryGetPage(pageIndex);

                if (pageCache == null)
                {
                    C1Page page = DocumentSource.GetLoadedPage(pageIndex);
                    if (page == null)
                    {
                        // A page that is not loaded yet is loaded on demand, with the same
                        // context, so loading can report progress and be cancelled.
                        if (Scope == SearchScope.WholeDocument
                            || result == null)
                        {
                            // ResultPageIndex marks the page this loop is loading itself.
                            // DocumentSource_PagesLoaded skips that page, so it is not searched
                            // twice or added to _result twice. It is reset to -1 as soon as
                            // InternalGetPage returns.
                            Interlocked.Exchange(ref ResultPageIndex, pageIndex);
                            page = DocumentSource.InternalGetPage(pageIndex, context);
                            Interlocked.Exchange(ref ResultPageIndex, -1);
                        }
                        else
                        {
                            pageIndex++;
                        }
                    }

                    if (page != null)
                    {
                        pageCache = PageSearchResult.Search(page, Params, _textMeasurementContext);
                        lock (_resultLock)
                        {
                            _result.AddPage(pageCache);
                        }
                        positionsChanged = pageCache.FoundPositions.Count > 0;
                    }
                }

                loopCounter++;
                // Progress counts visited pages against all pages. The 3rd page of 10 reports 0.3,
                // and a full wrap reports 1.0. A refusal becomes OperationCanceledException, which
                // OnFindActionCompleted records as Canceled rather than Error.
                if (!context.OnLongOperation(loopCounter / (double)DocumentSource.PageCount, true))
                    throw new OperationCanceledException();

                // Raised outside _resultLock, and only when this page added matches.
                if (positionsChanged)
                    OnFoundPositionsChanged();

                if (pageCache != null && pageCache.FoundPositions.Count > 0)
                {
                    if (result == null)
                        result = pageCache;
                }

                // WholeDocument keeps going after the first hit so that every page gets searched
                // and FoundPositions fills up. It still returns the first page with matches.
                // SinglePage stops after one page even without a hit. Any other scope stops at the
                // first page with matches.
                if ((Scope != SearchScope.WholeDocument && result != null)
                    || Scope == SearchScope.SinglePage)
                    break;

                // The walk wraps around: forward from the last page goes to page 0, and backward
                // from page 0 goes to PageCount - 1. With 10 pages starting at 7, the forward
                // order is 7, 8, 9, 0 … 6. The loop ends on returning to the start page, so each
                // page is visited at most once.
                if (forward)
                {
                    pageIndex++;
                    if (pageIndex >= DocumentSource.PageCount)
                        pageIndex = 0;
                }
                else
                {
                    pageIndex--;
                    if (pageIndex < 0)
                        pageIndex = DocumentSource.PageCount - 1;
                }
            } while (pageIndex != startPageIndex);

            return result;
        }

        /// <summary>
        /// Occurs when current search is over and <see cref="FoundPositions"/> property can be accessed.
        /// </summary>
        public event LongOperationEventHandler LongOperation;

        /// <summary>
        /// Occurs when found positions list was changed during background calculation. 
        /// <see cref="FoundPositions"/> property returns a snapshot of result list which becomes outdated when next position is calculated.
        /// </summary>
        public event EventHandler FoundPositionsChanged;

        /// <summary>
        /// Occurs when any async find action such as <see cref="FindStartAsync(int, bool, C1FindTextParams, bool)"/> completed.
        /// </summary>
        public event EventHandler<FindActionCompletedEventArgs> FindActionCompleted;

        System.Threading.CancellationToken IExecutionContext.CancellationToken
        {
            // Synchronous calls pass the manager itself as the context. For them, the only way to
            // stop is a LongOperation handler setting Cancel.
            get { return CancellationToken.None; }
        }

        bool IExecutionContext.OnLongOperation(double complete, bool canCancel)
        {
            return OnLongOperation(complete, canCancel);
        }

        /// <summary>
        ///  Calls OnLongOperation event handler.
        /// </summary>
        /// <param name="complete">Operation completeness (0-1).</param>
        /// <param name="canCancel">true if operation can be cancelled; otherwise false.</param>
        /// <returns>true if operation can be continued; otherwise false.</returns>
        /// <remarks>
        /// This method is called in long operations to check if it needs to be stopped.
        /// </remarks>
        protected bool OnLongOperation(double complete, bool canCancel)
        {
            if (LongOperation != null)
            {
                LongOperationEventArgs args = new LongOperationEventArgs(complete, canCancel);
                LongOperation(this, args);
                // Returns false only when cancellation is allowed and a handler set Cancel. With
                // no handlers, the operation always continues.
                return !canCancel || !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// Raises the FoundPositionsChanged event.
        /// </summary>
        protected void OnFoundPositionsChanged()
        {
            if (FoundPositionsChanged != null)
                FoundPositionsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the FindActionCompleted event.
        /// </summary>
        protected void OnFindActionCompleted(C1FindTextAction action, C1FoundPosition position, Exception error)
        {
            if (_workingTaskInfo == null)
                return;

            SearchOperation taskInfo = _workingTaskInfo;
            // The field is cleared before the event fires. This lets a FindActionCompleted
            // handler start a new search without CheckState throwing. The null check above
            // makes completion report only once.
            _workingTaskInfo = null;

            if (error == null)
            {
                // Mapping: no error means Completed, OperationCanceledException means Canceled (no
                // exception kept), and anything else means Error with the exception kept.
                taskInfo.status = AsyncStatus.Completed;
                taskInfo.exception = null;
            }
            else if (error is OperationCanceledException)
            {
                taskInfo.status = AsyncStatus.Canceled;
                taskInfo.exception = null;
            }
            else
            {
                taskInfo.status = AsyncStatus.Error;
                taskInfo.exception = error;
            }
            taskInfo.SetResults();

            FindActionCompleted?.Invoke(this, new FindActionCompletedEventArgs(action, position, taskInfo.exception, taskInfo.status == AsyncStatus.Canceled));
            taskInfo.Dispose();
        }

        PageSearchResult _cacheOfActiveFoundPosition;
        int _indexOfActiveFoundPosition;

        #region C1RenderFragmentAnnotationTask

        /// <summary>
        /// Calculates highlight for specified fragment.
        /// </summary>
        /// <param name="highlight">Highlight collection to which searching matching is added.</param>
        /// <param name="fragment">Fragment for which to calculate highlight.</param>
        /// <param name="findMatchHighlight">Highlight for matching items. If null then "Highlight" property of "this" is used.</param>
        /// <param name="activeFindMatchHighlight">Highlight for active matching item. If null then "ActiveHighlight" property of "this" is used.</param>
        public void GetFragmentHighligh(IList<C1FragmentHighlight> highlight, RenderFragment fragment, C1HighlightAttrs findMatchHighlight, C1HighlightAttrs activeFindMatchHighlight)
        {
            lock (_resultLock)
            {
                if (_result == null)
                    return;
                PageSearchResult pageCache = _result.TryGetPage(fragment.Page.PageIndex);
                if (pageCache == null)
                    return;

                // The range covering all matches on this fragment is added first, then the active
                // match's range.
                object range = pageCache.GetFragmentValue(fragment);
                if (range != null)
                    highlight.Add(new C1FragmentHighlight(range, findMatchHighlight));

                // The active match is stored as a page result plus an index into its
                // FoundPositions.
                if (_indexOfActiveFoundPosition >= 0)
                {
                    if (_cacheOfActiveFoundPosition != null)
                    {
                        range = _cacheOfActiveFoundPosition.FoundPositions[_indexOfActiveFoundPosition].GetFragmentRange(fragment);
                        if (range != null)
                            highlight.Add(new C1FragmentHighlight(range, activeFindMatchHighlight));
                    }
                }
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object. 
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
        protected virtual void Dispose(bool disposing)
        {
            // Cancelling first ensures no background task uses the document source after it is
            // detached.
            if (disposing)
            {
                // dispose managed resources
                CancelAsync();

                if (_documentSource != null)
                {
                    // Removing works with new delegate instances because delegates compare equal
                    // by target and method.
                    _documentSource.PageCountChanged -= new EventHandler(DocumentSource_PageCountChanged);
                    _documentSource.PagesLoaded -= new PagesLoadedEventHandler(DocumentSource_PagesLoaded);
                    _documentSource = null;
                }

                if (_textMeasurementContext != null)
                {
                    _textMeasurementContext = null;
                }
            }
        }
        #endregion

        private void CheckState(int startPageIndex)
        {
            if (DocumentSource.IsDisposed)
                throw new InvalidOperationException();

            if (_workingTaskInfo != null)
                throw new InvalidOperationException();

            // startPageIndex must lie in [0, PageCount); with zero pages every index is rejected.
            // Only one async operation may run at a time.
            if (startPageIndex < 0 || startPageIndex >= DocumentSource.PageCount)
                throw new ArgumentException();
        }

        private C1FoundPosition DoFindStart(int startPageIndex, IExecutionContext context)
        {
            PageSearchResult pageCache = SearchForPosition(startPageIndex, true, context);
            // First match of the first page with matches, searching forward from startPageIndex.
            return pageCache != null ? pageCache.FoundPositions[0] : null;
        }

        private C1FoundPosition DoFindStartTask(object state)
        {
            C1FoundPosition startPosition = null;
            // Runs on the task thread; taskInfo is the operation stored before Start.
            StartSearchOperation taskInfo = (StartSearchOperation)_workingTaskInfo;
            try
            {
                // perform search
                startPosition = DoFindStart(taskInfo.startPageIndex, taskInfo);

                // complete task
                OnFindActionCompleted(C1FindTextAction.Start, startPosition, null);

                return startPosition;
            }
            catch (Exception ex)
            {
                OnFindActionCompleted(C1FindTextAction.Start, startPosition, ex);
                // The error is always reported through OnFindActionCompleted first. It is
                // rethrown, faulting the Task, only when throwException was requested. Otherwise
                // the Task completes normally with whatever position was assigned.
                if (taskInfo.throwException)
                    throw;

                return startPosition;
            }
        }

        /// <summary>
        /// Declares a text search action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="scope">Search scope. If equals to SearchScope.SinglePage, then searches within startPageIndex only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <returns>The first found position. If no match text is found, the method returns null.</returns>
        public C1FoundPosition FindStart(int startPageIndex, SearchScope scope, C1FindTextParams findParams)
        {
            lock (this)
            {
                CheckState(startPageIndex);
                // A fresh result set drops all earlier matches, so positions found earlier are no
                // longer recognised by FindNext, FindPrevious or ActiveFoundPosition.
                _result = new DocumentSearchResults();
                Scope = scope;
                Params = findParams;
            }

            // Lets listeners drop old highlights before the new search fills results.
            OnFoundPositionsChanged();

            return DoFindStart(startPageIndex, this);
        }

        /// <summary>
        /// Initializes a new asynchronous find action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="scope">Search scope. If equals to SearchScope.SinglePage, then searches within startPageIndex only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. It is usually assigned to a variable of type <see cref="IAsyncOperationWithProgress{TResult, TProgress}"/>
        /// and passed to one of the action completed event handlers.
        /// </returns>
        public IAsyncOperationWithProgress<C1FoundPosition, double> FindStartAsyncEx(int startPageIndex, SearchScope scope, C1FindTextParams findParams, bool throwException)
        {
            lock (this)
            {
                CheckState(startPageIndex);

                lock (_resultLock)
                {
                    _result = new DocumentSearchResults();
                    Scope = scope;
                    Params = findParams;
                }

                OnFoundPositionsChanged();

                this._workingTaskInfo = new StartSearchOperation() { Manager = this, startPageIndex = startPageIndex, throwException = throwException };
                // This local shadows the field. The field is assigned before the task starts,
                // because DoFindStartTask reads the operation back from the field.
                var _workingTaskInfo = this._workingTaskInfo;
                _workingTaskInfo.task = new Task<C1FoundPosition>(DoFindStartTask, null, _workingTaskInfo.CancellationToken);
                _workingTaskInfo.task.Start();

                return _workingTaskInfo;
            }
        }
        /// <summary>
        /// Initializes a new asynchronous find action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="scope">Search scope. If equals to SearchScope.SinglePage, then searches within startPageIndex only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. Use the Task.Result property to retrieve a position to highlight.
        /// </returns>
        public Task<C1FoundPosition> FindStartAsync(int startPageIndex, SearchScope scope, C1FindTextParams findParams, bool throwException)
        {
            // The cast holds because FindStartAsyncEx always returns a SearchOperation.
            return ((SearchOperation)FindStartAsyncEx(startPageIndex, scope, findParams, throwException)).task;
        }



        /// <summary>
        /// Declares a text search action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="wholeDocument">Whether to search within whole document or within given page only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <returns>The first found position. If no match text is found, the method returns null.</returns>
        public C1FoundPosition FindStart(int startPageIndex, bool wholeDocument, C1FindTextParams findParams)
        {
            return FindStart(startPageIndex, wholeDocument ? SearchScope.WholeDocument : SearchScope.SinglePage, findParams);
        }

        /// <summary>
        /// Initializes a new asynchronous find action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="wholeDocument">Whether to search within whole document or within given page only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. It is usually assigned to a variable of type <see cref="IAsyncOperationWithProgress{TResult, TProgress}"/>
        /// and passed to one of the action completed event handlers.
        /// </returns>
        public IAsyncOperationWithProgress<C1FoundPosition, double> FindStartAsyncEx(int startPageIndex, bool wholeDocument, C1FindTextParams findParams, bool throwException)
        {
            return FindStartAsyncEx(startPageIndex, wholeDocument ? SearchScope.WholeDocument : SearchScope.SinglePage, findParams, throwException);
        }
        /// <summary>
        /// Initializes a new asynchronous find action. Makes search around start position.
        /// </summary>
        /// <param name="startPageIndex">A zero-based index of the page on which to start search.</param>
        /// <param name="wholeDocument">Whether to search within whole document or within given page only.</param>
        /// <param name="findParams">Search parameters.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. Use the Task.Result property to retrieve a position to highlight.
        /// </returns>
        public Task<C1FoundPosition> FindStartAsync(int startPageIndex, bool wholeDocument, C1FindTextParams findParams, bool throwException)
        {
            return ((SearchOperation)FindStartAsyncEx(startPageIndex, wholeDocument ? SearchScope.WholeDocument : SearchScope.SinglePage, findParams, throwException)).task;
        }

        private void CheckState(C1FoundPosition position)
        {
            if (DocumentSource.IsDisposed)
                throw new InvalidOperationException();

            if (_workingTaskInfo != null)
                throw new InvalidOperationException();

            if (_result == null || position == null)
                throw new InvalidOperationException();
        }

        private C1FoundPosition DoFindNext(C1FoundPosition initialPosition, IExecutionContext context)
        {
            PageSearchResult position;
            int positionIndex;
            // Returns null if initialPosition is not among the current results, for example after
            // a new FindStart replaced _result. Within a page it moves to the next match. Past the
            // last match it wraps to the first match in SinglePage scope, or else continues from
            // the following page, going from the last page to page 0. Because the walk wraps, a
            // whole-document search whose only matches are on the current page comes back to that
            // page's first match.
            if (!_nfoundPositionsList.TryGetPageOf(initialPosition, out position, out positionIndex))
                return null;   // could not find initialPosition in found page caches (strange...)

            // return next position if any in the same page
            if (positionIndex < position.FoundPositions.Count - 1)
                return position.FoundPositions[positionIndex + 1];
            else
            {
                // check for single page mode
                if (Scope == SearchScope.SinglePage)
                    return position.FoundPositions[0];

                // calculate search page index
                int pageIndex = position.Page.PageIndex < DocumentSource.PageCount - 1 ? position.Page.PageIndex + 1 : 0;

                // look for next position
                position = SearchForPosition(pageIndex, true, context);
                // First match of the next page that has matches.
                return position != null ? position.FoundPositions[0] : null;
            }
        }

        private C1FoundPosition DoFindNextTask(object state)
        {
            C1FoundPosition nextPosition = null;
            NavigateSearchOperation taskInfo = (NavigateSearchOperation)_workingTaskInfo;
            try
            {
                // perform search
                nextPosition = DoFindNext(taskInfo.initialPosition, taskInfo);

                // complete task
                OnFindActionCompleted(C1FindTextAction.Next, nextPosition, null);

                return nextPosition;
            }
            catch (Exception ex)
            {
                OnFindActionCompleted(C1FindTextAction.Next, nextPosition, ex);
                if (taskInfo.throwException)
                    throw;

                return nextPosition;
            }
        }

        /// <summary>
        /// Declares a text search action.
        /// </summary>
        /// <param name="initialPosition">An intial found position.</param>
        /// <returns> The next found position.If no match text is found, the method returns null.</returns>
        public C1FoundPosition FindNext(C1FoundPosition initialPosition)
        {
            lock (this)
            {
                CheckState(initialPosition);
            }

            return DoFindNext(initialPosition, this);
        }

        /// <summary>
        /// Initializes a new asynchronous find action.
        /// </summary>
        /// <param name="initialPosition">An intial found position.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. It is usually assigned to a variable of type <see cref="IAsyncOperationWithProgress{TResult, TProgress}"/>
        /// and passed to one of the action completed event handlers.
        /// </returns>
        public IAsyncOperationWithProgress<C1FoundPosition, double> FindNextAsyncEx(C1FoundPosition initialPosition, bool throwException)
        {
            lock (this)
            {
                CheckState(initialPosition);

                this._workingTaskInfo = new NavigateSearchOperation() { Manager = this, initialPosition = initialPosition, throwException = throwException };
                var _workingTaskInfo = this._workingTaskInfo;
                _workingTaskInfo.task = new Task<C1FoundPosition>(DoFindNextTask, null, _workingTaskInfo.CancellationToken);
                _workingTaskInfo.task.Start();

                return _workingTaskInfo;
            }
        }

        /// <summary>
        /// Initializes a new asynchronous find action.
        /// </summary>
        /// <param name="foundPosition">An intial found position.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. Use the Task.Result property to retrieve a position to highlight.
        /// </returns>
        public Task<C1FoundPosition> FindNextAsync(C1FoundPosition foundPosition, bool throwException)
        {
            return ((SearchOperation)FindNextAsyncEx(foundPosition, throwException)).task;
        }

        private void CheckCalculateState(C1FoundPosition position)
        {
            if (DocumentSource.IsDisposed)
                throw new InvalidOperationException();

            if (_workingTaskInfo != null)
                throw new InvalidOperationException();

            if (_result == null || position == null)
                throw new InvalidOperationException();
        }

        private C1FoundPosition DoFindPrevious(C1FoundPosition initialPosition, IExecutionContext context)
        {
            PageSearchResult position;
            int positionIndex;
            // Mirror of DoFindNext. It steps to the previous match, wraps to the last match on the
            // page in SinglePage scope, or else walks backward from the preceding page, going from
            // page 0 to PageCount - 1.
            if (!_nfoundPositionsList.TryGetPageOf(initialPosition, out position, out positionIndex))
                return null;   // could not find initialPosition in found page caches (strange...)

            // return previous position if any in the same page
            if (positionIndex > 0)
                return position.FoundPositions[positionIndex - 1];
            else
            {
                // check for single page mode
                if (Scope == SearchScope.SinglePage)
                    return position.FoundPositions[position.FoundPositions.Count - 1];

                // calculate search page index
                int pageIndex = position.Page.PageIndex > 0 ? position.Page.PageIndex - 1 : DocumentSource.PageCount - 1;

                // look for previous position
                position = SearchForPosition(pageIndex, false, context);
                // Last match of the nearest earlier page that has matches.
                return position != null ? position.FoundPositions[position.FoundPositions.Count - 1] : null;
            }
        }

        private C1FoundPosition DoFindPreviousTask(object state)
        {
            C1FoundPosition previousPosition = null;
            NavigateSearchOperation taskInfo = (NavigateSearchOperation)_workingTaskInfo;
            try
            {
                // perform search
                previousPosition = DoFindPrevious(taskInfo.initialPosition, taskInfo);

                // complete task
                OnFindActionCompleted(C1FindTextAction.Previous, previousPosition, null);

                return previousPosition;
            }
            catch (Exception ex)
            {
                OnFindActionCompleted(C1FindTextAction.Previous, previousPosition, ex);

                if (taskInfo.throwException)
                    throw;

                return previousPosition;
            }
        }

        /// <summary>
        /// Declares a text search action.
        /// </summary>
        /// <param name="foundPosition">An intial found position.</param>
        /// <returns> The previous found position. If no match text is found, the method returns null.</returns>
        public C1FoundPosition FindPrevious(C1FoundPosition foundPosition)
        {
            lock (this)
            {
                CheckCalculateState(foundPosition);
            }

            return DoFindPrevious(foundPosition, this);
        }

        /// <summary>
        /// Initializes a new asynchronous find action.
        /// </summary>
        /// <param name="initialPosition">An intial found position.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. It is usually assigned to a variable of type <see cref="IAsyncOperationWithProgress{TResult, TProgress}"/>
        /// and passed to one of the action completed event handlers.
        /// </returns>
        public IAsyncOperationWithProgress<C1FoundPosition, double> FindPreviousAsyncEx(C1FoundPosition initialPosition, bool throwException)
        {
            lock (this)
            {
                CheckCalculateState(initialPosition);

                this._workingTaskInfo = new NavigateSearchOperation() { Manager = this, initialPosition = initialPosition, throwException = throwException };
                var _workingTaskInfo = this._workingTaskInfo;
                _workingTaskInfo.task = new Task<C1FoundPosition>(DoFindPreviousTask, null, _workingTaskInfo.CancellationToken);
                _workingTaskInfo.task.Start();

                return _workingTaskInfo;
            }
        }

        /// <summary>
        /// Initializes a new asynchronous find action.
        /// </summary>
        /// <param name="foundPosition">An intial found position.</param>
        /// <param name="throwException">Whether to throw exception in case of error during calculating or not.</param>
        /// <returns>
        /// An object representing the calculation. Use the Task.Result property to retrieve a position to highlight.
        /// </returns>
        public Task<C1FoundPosition> FindPreviousAsync(C1FoundPosition foundPosition, bool throwException)
        {
            return ((SearchOperation)FindPreviousAsyncEx(foundPosition, throwException)).task;
        }

        /// <summary>
        /// Resets the search manager removing all caches.
        /// </summary>
        public void Reset()
        {
            // Cancels first so a background task cannot add pages to the results after they are
            // cleared.
            CancelAsync();

            lock (this._resultLock)
            {
                _result = null;
                Params = null;
                _cacheOfActiveFoundPosition = null;
                _indexOfActiveFoundPosition = -1;
            }

            OnFoundPositionsChanged();
        }

        /// <summary>
        /// Cancels operation initiated with async method and blocks execution until cancellation completed.
        /// Does nothing if no async operation is in progress.
        /// </summary>
        public void CancelAsync()
        {
            // Cancellation is requested under the lock, but the wait happens outside it. The
            // caller then waits for the task to end; if it was cancelled before its body ran,
            // _workingTaskInfo is cleared here. Returns at once when no async operation exists.
            SearchOperation op;
            lock (this)
            {
                op = _workingTaskInfo;
                op?.Cancel();
            }

            // wait for false
            if (op != null)
            {
                try
                {
                    op.task.Wait();
                }
                catch (AggregateException)
                {
                }

                lock (this)
                {
                    if (_workingTaskInfo == op)
                        _workingTaskInfo = null;
                }
            }
        }

        /// <summary>
        /// Checks whether there are found positions.
        /// </summary>
        /// <returns>true if there are found positions; otherwise, false.</returns>
        public bool HasFoundPositions()
        {
            lock (this._resultLock)
                return _result != null && !_result.HasNoMatches();
        }

        /// <summary>
        /// Checks whether there are any async operation in progress.
        /// </summary>
        /// <returns>true if there are async operation in progress; otherwise, false.</returns>
        public bool IsSearching()
        {
            // True from the async call until OnFindActionCompleted clears the operation.
            return _workingTaskInfo != null;
        }

        private FoundPositionList _nfoundPositionsList;

        /// <summary>
        /// Gets document source.
        /// </summary>
        public C1DocumentSource DocumentSource
        {
            get { return _documentSource; }
        }

        /// <summary>
        /// Gets search parameters.
        /// </summary>
        public C1FindTextParams Params
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets search scope.
        /// </summary>
        public SearchScope Scope
        {
            get;
            private set;
        }

        internal DocumentSearchResults PageResults
        {
            get { return _result; }
        }

        private DocumentSearchResults _result;
        private IC1TextMeasurementContext _textMeasurementContext;
        private SearchOperation _workingTaskInfo;
        private object _resultLock;   // house-keeping stuff
        private int ResultPageIndex; // house-keeping stuff

        /// <summary>
        /// Gets the list of found positions.
        /// </summary>
        /// <remarks>
        /// <para>This property can change consecuently while a search is running. To stop search, use <see cref="CancelAsync"/>.
        /// Handle <see cref="LongOperation"/> event in order to know when search is over and the list 
        /// can be used to fetch results by an app.</para>
        /// <para>
        /// For example,
        /// <code>
        /// txt.FindStart();
        /// IList&lt;FoundPosition&gt; list = search.FoundPositions; // list may contain not all found positions but might be empty
        /// search.LongOperation += new LongOperationEventHandler(search_LongOperation);
        /// </code>
        /// <code>
        /// void search_LongOperation(object sender, LongOperationEventArgs e)
        /// {
        ///     // This event is fired several times. So check whether it is ended or not.
        ///     if (e.Complete == 1.0)
        ///     {
        ///         IList&lt;FoundPosition&gt; list = search.FoundPositions; // all found positions are here 
        ///     }
        ///  }
        /// </code>
        /// </para>
        /// </remarks>
        public IList<C1FoundPosition> FoundPositions
        {
            get { return _nfoundPositionsList; }
        }

        /// <summary>
        /// Gets or sets the active found position. Throws InvalidOperationException if there are no found positions.
        /// </summary>
        public C1FoundPosition ActiveFoundPosition
        {
            get
            {
                lock (this._resultLock)
                {
                    // _indexOfActiveFoundPosition starts at 0, so the null cache check is what
                    // makes a fresh manager report no active position.
                    if (_result == null
                        || _cacheOfActiveFoundPosition == null
                        || _indexOfActiveFoundPosition < 0)
                        return null;

                    return _cacheOfActiveFoundPosition.FoundPositions[_indexOfActiveFoundPosition];
                }
            }
            set
            {
                lock (this._resultLock)
                {
                    if (_result == null)
                        throw new InvalidOperationException();
                    // Null clears the active position. It is still rejected when no search has
                    // been started.
                    if (value == null)
                    {
                        this._cacheOfActiveFoundPosition = null;
                        this._indexOfActiveFoundPosition = -1;
                        return;
                    }
                    // TryGetPageOf writes straight into the active-position fields. If the lookup
                    // fails, they end up as null and -1 (no active position) before the
                    // ArgumentException. Re-entering _resultLock inside TryGetPageOf is allowed
                    // because Monitor locks are reentrant.
                    if (!_nfoundPositionsList.TryGetPageOf(value, out this._cacheOfActiveFoundPosition, out this._indexOfActiveFoundPosition))
                        throw new ArgumentException();
                }
            }
        }
    }
}
