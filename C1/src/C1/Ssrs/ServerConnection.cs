/*
 * Queries a report server's ReportService2005 SOAP endpoint through a WCF channel factory.
 * SetConnectionOptions must run first; until then every query finds no channel and throws
 * OperationCanceledException. Each query opens its own channel and starts a Begin/End operation.
 * It then waits for either completion or the cancellation token, and wraps authentication failures
 * in SecurityException carrying the full item path.
 */
using System;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using C1.ImportServices.ReportingService4;

namespace C1.Ssrs
{
    public class ServerConnection: ConnectionBase
    {
        #region Dispose

        /// <summary>
        /// Guarded by lock(this) in Dispose, GetReportingChannel and SetConnectionOptions, so no
        /// channel is created from a factory that is being replaced; the service calls themselves
        /// run outside the lock.
        /// </summary>
        ChannelFactory<ReportingService2005SoapChannel> m_rcf;

        public override void Dispose()
        {
            lock (this)
            {
                Dispose(ref m_rcf);
            }
        }

        private ChannelHandle<ReportingService2005SoapChannel> GetReportingChannel()
        {
            lock (this)
            {
                if (m_rcf == null)
                {
                    // A handle with a null value tells callers that there is no factory to use.
                    return new ChannelHandle<ReportingService2005SoapChannel>(null);
                }
                else
                {
                    ReportingService2005SoapChannel channel = m_rcf.CreateChannel();
                    return new ChannelHandle<ReportingService2005SoapChannel>(channel);
                }
            }
        }

        #endregion

        public override void SetConnectionOptions(string reportServer, ConnectionOptions connectionOptions)
        {
            base.SetConnectionOptions(reportServer, connectionOptions);
            lock (this)
            {
                Dispose(ref m_rcf);
                System.ServiceModel.Channels.Binding wrBinding = CreatBinding(reportServer);
                // The endpoint is the server address combined with "ReportService2005.asmx", and
                // Apply sets the factory's credentials before any channel is created.
                m_rcf = new ChannelFactory<ReportingService2005SoapChannel>(wrBinding, new EndpointAddress(Combine(reportServer, "ReportService2005.asmx")));
                Apply(m_rcf.Credentials);
            }
        }

        /// <summary>
        /// Start queues ListChildren on TaskScheduler.Current; the token is observed only inside
        /// ListChildren and is not passed to the Task.
        /// </summary>
        public System.Threading.Tasks.Task<CatalogItem[]> ListChildrenAsync(string path, bool recursive, System.Threading.CancellationToken cancellationToken)
        {
            var task = new System.Threading.Tasks.Task<CatalogItem[]>(() =>
            {
                return ListChildren(path, recursive, cancellationToken);
            });
            task.Start();
            return task;
        }

        public CatalogItem[] ListChildren(string path, bool recursive, System.Threading.CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportingService2005SoapChannel> wr = GetReportingChannel())
            {
                // A missing factory is reported as cancellation.
                if (wr.Value == null)
                {
                    throw new System.OperationCanceledException();
                }
                try
                {
                    using (CreateOperationScope(wr.Value))
                    {
                        ListChildrenRequest request = new ListChildrenRequest();
                        request.Item = path;
                        request.Recursive = recursive;
                        IAsyncResult farResult = wr.Value.BeginListChildren(request, null, null);
                        // When the Begin call completed synchronously, there is nothing to wait
                        // for.
                        if (!farResult.CompletedSynchronously)
                        {
                            // WaitAny returns the lowest signaled index, so if the reply and the
                            // cancellation arrive together the reply wins; index 1 means the token
                            // fired first.
                            if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { farResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                wr.Dispose();
                                throw new System.OperationCanceledException();
                            }
                        }
                        // EndListChildren returns the response or raises the call's failure, which
                        // the catch below then handles.
                        ListChildrenResponse response = wr.Value.EndListChildren(farResult);
                        return response.CatalogItems;
                    }
                }
                catch (System.Exception ex)
                {
                    // The catch also receives the cancellation thrown above. Only exceptions that
                    // IsAuthenticationException accepts are wrapped, with the server and item path
                    // combined; all others are rethrown unchanged.
                    if (IsAuthenticationException(ex))
                    {
                        throw new SecurityException(Combine(ReportServer, path), ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same channel handling, wait and error handling as ListChildren, for a single
        /// GetItemType request.
        /// </summary>
        public ItemTypeEnum GetItemType(string path, System.Threading.CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportingService2005SoapChannel> wr = GetReportingChannel())
            {
                if (wr.Value == null)
                {
                    throw new System.OperationCanceledException();
                }
                try
                {
                    using (CreateOperationScope(wr.Value))
                    {
                        GetItemTypeRequest request = new GetItemTypeRequest();
                        request.Item = path;
                        IAsyncResult farResult = wr.Value.BeginGetItemType(request, null, null);
                        if (!farResult.CompletedSynchronously)
                        {
                            // Cancellation behaves exactly as it does in ListChildren.
                            if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { farResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                wr.Dispose();
                                throw new System.OperationCanceledException();
                            }
                        }
                        GetItemTypeResponse response = wr.Value.EndGetItemType(farResult);
                        return response.Type;
                    }
                }
                catch (System.Exception ex)
                {
                    if (IsAuthenticationException(ex))
                    {
                        throw new SecurityException(Combine(ReportServer, path), ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
    }
}
