/*
 * Manages one execution session on a report server. SetConnectionOptions builds two WCF channel
 * factories, one for the ReportService2005 endpoint (parameter metadata) and one for the execution
 * endpoint (loading, rendering and interactive calls). Open then loads an execution and stores its
 * ID, report path, a copy of its parameters and a default page layout, and the later calls send
 * that ID in their ExecutionHeader. So SetConnectionOptions must run before any call and Open
 * before the rest. Every remote call creates a channel under lock(this), starts the request
 * asynchronously, then waits for either completion or the cancellation token; a service error is
 * rethrown as SecurityException. The nested ReportFormat classes build the device-info XML that
 * each render request carries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using C1.ImportServices.ReportExecution4;
using ReportingService2005 = C1.ImportServices.ReportingService4;

namespace C1.Ssrs
{
    /// <summary>
    /// Represents a session to manage a report execution in Report Server.
    /// </summary>
    public class ReportSession : ConnectionBase
    {
        #region Defines

        /// <summary>
        /// Represents a format to export a report.
        /// </summary>
        public abstract class ReportFormat
        {
            /// <summary>
            /// FormatInches divides PageLayout values by this, so PageLayout sizes are taken as
            /// millimetres while the device info written from them is in inches.
            /// </summary>
            internal const double MillimetersPerInch = 25.4;

            /// <summary>
            /// Device info for rendering the whole report. GetContent uses it when pageCount is 0
            /// or less, or int.MaxValue. Only the Pdf format implements it; the other formats throw
            /// NotSupportedException.
            /// </summary>
            internal abstract string GetDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY);
            /// <summary>
            /// Page numbers here are 1-based, because GetContent adds 1 to its 0-based
            /// startPageIndex. The Rpl and image formats accept only a single page (start equal to
            /// end) and throw ArgumentException otherwise.
            /// </summary>
            internal abstract string GetPageRangeDeviceInfo(int startPageIndex, int endPageIndex, PageLayout pageLayout, int? dpiX, int? dpiY);
            /// <summary>
            /// Device info for the render that GetPageCount sends before it reads NumPages. Only
            /// Rpl and Rgdi implement it; the others throw NotSupportedException.
            /// </summary>
            internal abstract string GetPageCountDeviceInfo(PageLayout pageLayout);

            /// <summary>
            /// The renderer name put in RenderRequest.Format, for example "PDF" or "IMAGE".
            /// </summary>
            internal abstract string RenderFormat
            {
                get;
            }

            /// <summary>
            /// GetPageCount checks this before doing anything else. It is true exactly for the
            /// formats whose GetPageCountDeviceInfo does not throw (Rpl and Rgdi).
            /// </summary>
            internal abstract bool SupportsPageCount
            {
                get;
            }

            /// <summary>
            /// Internal, so only this assembly can derive formats; callers outside it pick one of
            /// the four static instances below.
            /// </summary>
            internal ReportFormat()
            {
            }

            /// <summary>
            /// Example: 210 mm / 25.4 = 8.2677, written as "8.27". The invariant culture keeps the
            /// decimal point a dot even when the current culture uses a comma, because the result
            /// is placed inside XML sent to the server.
            /// </summary>
            internal static string FormatInches(double millimeters)
            {
                return (millimeters / MillimetersPerInch).ToString("0.00", CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Report format RPL.
            /// </summary>
            public readonly static ReportFormat Rpl = new RplReportFormat();

            /// <summary>
            /// Report format Emf.
            /// </summary>
            public readonly static ReportFormat Emf = new EmfReportFormat();

            /// <summary>
            /// Report format Pdf.
            /// </summary>
            public readonly static ReportFormat Pdf = new PdfReportFormat();

            /// <summary>
            /// Report format RGDI.
            /// </summary>
            public readonly static ReportFormat Rgdi = new RgdiReportFormat();
        }

        #endregion

        #region RplReportFormat

        /// <summary>
        /// Renders RPL one page per request, with PageCountMode Estimate. Its template matches
        /// Rgdi's, but unlike Rgdi it rejects ranges of more than one page.
        /// </summary>
        internal class RplReportFormat : ReportFormat
        {
            /// <summary>
            /// Only {0} (start page) and {1} (end page) are filled in. Page layout and dpi have no
            /// slot, so the arguments carrying them are ignored.
            /// </summary>
            private const string _fmt = "<DeviceInfo>" +
                                        "<Toolbar>False</Toolbar>" +
                                        "<SecondaryStreams>Embedded</SecondaryStreams>" +
                                        "<StreamNames>False</StreamNames>" +       
                                        "<PageCountMode>Estimate</PageCountMode>" +
                                        "<StartPage>{0}</StartPage>" +
                                        "<EndPage>{1}</EndPage>" +
                                        "<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                                        "<AllowNewSessions>false</AllowNewSessions>" +
                                        "<MeasureItems>True</MeasureItems>" +
    		                            "</DeviceInfo>";

            /// <summary>
            /// Because this throws, GetContent with Rpl needs a pageCount between 1 and
            /// int.MaxValue - 1, and the check in GetPageRangeDeviceInfo narrows that to exactly 1.
            /// </summary>
            internal override string GetDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }

            internal override string GetPageRangeDeviceInfo(int startPageIndex, int endPageIndex, PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Example: GetContent(4, 1, ...) passes 5 and 5 and is accepted, while
                // GetContent(4, 2, ...) passes 5 and 6 and throws ArgumentException.
                if (startPageIndex != endPageIndex)
                    throw new ArgumentException();
                return string.Format(_fmt, startPageIndex, endPageIndex);
            }

            /// <summary>
            /// Fills both pages with 0. GetPageCount ignores the bytes rendered with this and reads
            /// the page count from the execution info it fetches next.
            /// </summary>
            internal override string GetPageCountDeviceInfo(PageLayout pageLayout)
            {
                return string.Format(_fmt, 0, 0);
            }

            internal override string RenderFormat
            {
                get
                {
                    return "RPL";
                }
            }

            /// <summary>
            /// Matches GetPageCountDeviceInfo above, which returns a template instead of throwing.
            /// </summary>
            internal override bool SupportsPageCount
            {
                get
                {
                    return true;
                }
            }
        }

        #endregion

        #region ImageReportFormat

        /// <summary>
        /// Renders through the IMAGE renderer. The device info carries page size, margins, columns
        /// and optional print dpi; a subclass chooses the image type through OutputFormat, and Emf
        /// is the only one here.
        /// </summary>
        internal abstract class ImageReportFormat : ReportFormat
        {
            /// <summary>
            /// {0} to {10} are pages, output type, size, margins, columns and spacing. {11} is the
            /// optional dpi elements, placed just after Toolbar, or empty when there are none.
            /// </summary>
            private const string _fmt = "<DeviceInfo>" +
                                        "<StartPage>{0}</StartPage>" +
                                        "<EndPage>{1}</EndPage>" +
                                        "<OutputFormat>{2}</OutputFormat>" +
                                        "<PageWidth>{3}in</PageWidth>" +
                                        "<PageHeight>{4}in</PageHeight>" +
                                        "<MarginLeft>{5}in</MarginLeft>" +
                                        "<MarginTop>{6}in</MarginTop>" +
                                        "<MarginRight>{7}in</MarginRight>" +
                                        "<MarginBottom>{8}in</MarginBottom>" +
                                        "<Columns>{9}</Columns>" +
                                        "<ColumnSpacing>{10}in</ColumnSpacing>" +
                                        "<Toolbar>False</Toolbar>{11}" +
                                        "<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                                        "<AllowNewSessions>false</AllowNewSessions>" +
                                        "<PageCountMode>Actual</PageCountMode>" +
    		                            "<PersistStreams>True</PersistStreams>" +
    		                            "</DeviceInfo>";

            /// <summary>
            /// Goes into the OutputFormat element, slot {2} of the template.
            /// </summary>
            internal abstract string OutputFormat { get; }

            internal override string GetDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }

            internal override string GetPageRangeDeviceInfo(int startPageIndex, int endPageIndex, PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Single pages only, as with Rpl; see the example on RplReportFormat's range
                // method.
                if (startPageIndex != endPageIndex)
                    throw new ArgumentException();
                var printDpi = string.Empty;
                // Dpi is written only when both axes are given. If just one is given, both are
                // dropped and {11} stays empty.
                if (dpiX.HasValue && dpiY.HasValue)
                {
                    printDpi = string.Format("<PrintDpiX>{0}</PrintDpiX><PrintDpiY>{1}</PrintDpiY>", dpiX.Value, dpiY.Value);
                }
                // Every length goes through FormatInches; for example, a PageWidth of 215.9
                // becomes "8.50". Columns is written as a plain integer.
                return string.Format(_fmt,
                                     startPageIndex,
                                     endPageIndex,
                                     OutputFormat,
                                     ReportFormat.FormatInches(pageLayout.PageWidth),
                                     ReportFormat.FormatInches(pageLayout.PageHeight),
                                     ReportFormat.FormatInches(pageLayout.MarginLeft),
                                     ReportFormat.FormatInches(pageLayout.MarginTop),
                                     ReportFormat.FormatInches(pageLayout.MarginRight),
                                     ReportFormat.FormatInches(pageLayout.MarginBottom),
                                     pageLayout.Columns,
                                     ReportFormat.FormatInches(pageLayout.ColumnSpacing),
                                     printDpi);
            }

            /// <summary>
            /// GetPageCount never reaches this, because SupportsPageCount is false and it throws
            /// first.
            /// </summary>
            internal override string GetPageCountDeviceInfo(PageLayout pageLayout)
            {
                throw new NotSupportedException();
            }

            internal override string RenderFormat
            {
                get
                {
                    return "IMAGE";
                }
            }

            internal override bool SupportsPageCount
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion

        #region EmfReportFormat

        /// <summary>
        /// Differs from its base only in the image type it requests.
        /// </summary>
        internal class EmfReportFormat : ImageReportFormat
        {
            internal override string OutputFormat
            {
                get
                {
                    return "emf";
                }
            }
        }

        #endregion

        #region PdfReportFormat

        /// <summary>
        /// The only format that implements GetDeviceInfo, so it is the only one GetContent can
        /// render as a whole document. It also accepts page ranges of any length.
        /// </summary>
        internal class PdfReportFormat : ReportFormat
        {
            /// <summary>
            /// Same layout slots as the image template, numbered {0} to {9}, with no dpi slot.
            /// </summary>
            private const string _fmt = "<DeviceInfo>" +
                                        "<StartPage>{0}</StartPage>" +
                                        "<EndPage>{1}</EndPage>" +
                                        "<PageWidth>{2}in</PageWidth>" +
                                        "<PageHeight>{3}in</PageHeight>" +
                                        "<MarginLeft>{4}in</MarginLeft>" +
                                        "<MarginTop>{5}in</MarginTop>" +
                                        "<MarginRight>{6}in</MarginRight>" +
                                        "<MarginBottom>{7}in</MarginBottom>" +
                                        "<Columns>{8}</Columns>" +
                                        "<ColumnSpacing>{9}in</ColumnSpacing>" +
                                        "<Toolbar>False</Toolbar>" +
                                        "<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                                        "<AllowNewSessions>false</AllowNewSessions>" +
                                        "<PageCountMode>Actual</PageCountMode>" +
    		                            "<PersistStreams>True</PersistStreams>" +
    		                            "</DeviceInfo>";

            /// <summary>
            /// Writes 0 for both the start and end page. This is the request GetContent sends when
            /// it asks for the whole report; the dpi defaults are ignored.
            /// </summary>
            internal override string GetDeviceInfo(PageLayout pageLayout, int? dpiX = null, int? dpiY = null)
            {
                return string.Format(_fmt,
                                     0,
                                     0,
                                     ReportFormat.FormatInches(pageLayout.PageWidth),
                                     ReportFormat.FormatInches(pageLayout.PageHeight),
                                     ReportFormat.FormatInches(pageLayout.MarginLeft),
                                     ReportFormat.FormatInches(pageLayout.MarginTop),
                                     ReportFormat.FormatInches(pageLayout.MarginRight),
                                     ReportFormat.FormatInches(pageLayout.MarginBottom),
                                     pageLayout.Columns,
                                     ReportFormat.FormatInches(pageLayout.ColumnSpacing));
            }

            /// <summary>
            /// No single-page check. Example: GetContent(2, 3, ...) asks for pages 3 to 5. Dpi is
            /// ignored.
            /// </summary>
            internal override string GetPageRangeDeviceInfo(int startPageIndex, int endPageIndex, PageLayout pageLayout, int? dpiX = null, int? dpiY = null)
            {
                return string.Format(_fmt,
                                     startPageIndex,
                                     endPageIndex,
                                     ReportFormat.FormatInches(pageLayout.PageWidth),
                                     ReportFormat.FormatInches(pageLayout.PageHeight),
                                     ReportFormat.FormatInches(pageLayout.MarginLeft),
                                     ReportFormat.FormatInches(pageLayout.MarginTop),
                                     ReportFormat.FormatInches(pageLayout.MarginRight),
                                     ReportFormat.FormatInches(pageLayout.MarginBottom),
                                     pageLayout.Columns,
                                     ReportFormat.FormatInches(pageLayout.ColumnSpacing));
            }

            /// <summary>
            /// Never reached from GetPageCount, because SupportsPageCount is false.
            /// </summary>
            internal override string GetPageCountDeviceInfo(PageLayout pageLayout)
            {
                throw new NotSupportedException();
            }

            internal override string RenderFormat
            {
                get
                {
                    return "PDF";
                }
            }

            internal override bool SupportsPageCount
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion

        #region RgdiReportFormat

        /// <summary>
        /// Uses the same template as Rpl but puts no limit on the page range, so GetContent can
        /// fetch several pages in one request.
        /// </summary>
        internal class RgdiReportFormat : ReportFormat
        {
            private const string _fmt = "<DeviceInfo>" +
                                        "<Toolbar>False</Toolbar>" +
                                        "<SecondaryStreams>Embedded</SecondaryStreams>" +
                                        "<StreamNames>False</StreamNames>" +       
                                        "<PageCountMode>Estimate</PageCountMode>" +
                                        "<StartPage>{0}</StartPage>" +
                                        "<EndPage>{1}</EndPage>" +
                                        "<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                                        "<AllowNewSessions>false</AllowNewSessions>" +
                                        "<MeasureItems>True</MeasureItems>" +
    		                            "</DeviceInfo>";

            internal override string GetDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }

            internal override string GetPageRangeDeviceInfo(int startPageIndex, int endPageIndex, PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Start and end are taken as given; layout and dpi are ignored.
                return string.Format(_fmt, startPageIndex, endPageIndex);
            }

            /// <summary>
            /// Like Rpl, it writes 0 and 0 for the page-count render that GetPageCount discards.
            /// </summary>
            internal override string GetPageCountDeviceInfo(PageLayout pageLayout)
            {
                return string.Format(_fmt, 0, 0);
            }

            internal override string RenderFormat
            {
                get
                {
                    return "RGDI";
                }
            }

            internal override bool SupportsPageCount
            {
                get
                {
                    return true;
                }
            }
        }

        #endregion

        #region Members

        #region Fields

        /// <summary>
        /// Set only as the last step of a successful Open; the ReportAddress property returns it.
        /// </summary>
        private ReportAddressBase _reportAddress;
        /// <summary>
        /// Comes from the server's ExecutionInfo. RefreshParameters uses it to address the report,
        /// and every SecurityException message includes it.
        /// </summary>
        private string _reportPath;
        /// <summary>
        /// Sent in the ExecutionHeader of every execution call after Open; while it is null, those
        /// calls carry no execution ID.
        /// </summary>
        private string _executionID;
        /// <summary>
        /// A list this class owns. RefreshParameters updates its items in place, and
        /// ApplyParameterValues replaces it with the array the server returns.
        /// </summary>
        private IList<ReportParameter> _parameters;
        /// <summary>
        /// Built by ResetInfo from the report's page settings. GetContent and GetPageCount fall
        /// back to it when they get a null pageLayout.
        /// </summary>
        private PageLayout _defaultLayout;
        /// <summary>
        /// Created by SetConnectionOptions and destroyed by Dispose; it is read only under
        /// lock(this) in ClientChannelService.
        /// </summary>
        private ChannelFactory<ReportingService2005.ReportingService2005SoapChannel> _factoryService;
        /// <summary>
        /// Like the field above, but for the execution endpoint, and read in
        /// ClientChannelExecution.
        /// </summary>
        private ChannelFactory<ReportExecutionServiceSoapChannel> _factoryExecution;

        #endregion

        #region private methods

        /// <summary>
        /// Called first in Open, so a failed Open leaves the session empty rather than still
        /// pointing at the previous execution. The channel factories are kept.
        /// </summary>
        private void Clear()
        {
            _reportAddress = null;
            _reportPath = null;
            _executionID = null;
            _parameters = null;
            _defaultLayout = null;
        }

        /// <summary>
        /// The lock matches the one in Dispose and SetConnectionOptions, so a channel is never
        /// created from a factory that is being replaced. With no factory, it returns a handle
        /// whose channel is null; most callers then throw OperationCanceledException, and
        /// GetDocumentMap returns null.
        /// </summary>
        private ChannelHandle<ReportExecutionServiceSoapChannel> ClientChannelExecution()
        {
            lock (this)
            {
                if (_factoryExecution == null)
                    return new ChannelHandle<ReportExecutionServiceSoapChannel>(null);
                return new ChannelHandle<ReportExecutionServiceSoapChannel>(_factoryExecution.CreateChannel());
            }
        }

        /// <summary>
        /// Same as ClientChannelExecution, but for the ReportService2005 factory that
        /// RefreshParameters uses.
        /// </summary>
        private ChannelHandle<ReportingService2005.ReportingService2005SoapChannel> ClientChannelService()
        {
            lock(this)
            {
                if (_factoryService == null)
                    return new ChannelHandle<ReportingService2005.ReportingService2005SoapChannel>(null);
                return new ChannelHandle<ReportingService2005.ReportingService2005SoapChannel>(_factoryService.CreateChannel());
            }
        }

        /// <summary>
        /// Stores what Open got back from the server: path, execution ID, a parameter copy and the
        /// default layout.
        /// </summary>
        private void ResetInfo(ExecutionInfo info)
        {
            _reportPath = info.ReportPath;
            _executionID = info.ExecutionID;
            // copy the parameter list, cause we'll modify it
            List<ReportParameter> tmp = new List<ReportParameter>();
            foreach (var parameter in info.Parameters)
            {
                tmp.Add(parameter);
            }
            _parameters = tmp;

            // Columns and ColumnSpacing are fixed at 1 and 0. Margins and paper size are copied
            // without conversion, and FormatInches later divides them by 25.4.
            _defaultLayout = new PageLayout()
            {
                Columns = 1,
                ColumnSpacing = 0,
                MarginLeft = info.ReportPageSettings.Margins.Left,
                MarginTop = info.ReportPageSettings.Margins.Top,
                MarginRight = info.ReportPageSettings.Margins.Right,
                MarginBottom = info.ReportPageSettings.Margins.Bottom,
                PageWidth = info.ReportPageSettings.PaperSize.Width,
                PageHeight = info.ReportPageSettings.PaperSize.Height
            };
        }

        /// <summary>
        /// Converts an execution parameter value to a report service parameter value.
        /// </summary>
        /// <param name="value">Execution parameter value.</param>
        /// <returns>Report service parameter value.</returns>
        public static ReportingService2005.ParameterValue FromExecutionParameter(ParameterValue value)
        {
            if (value == null)
                return null;
            return new ReportingService2005.ParameterValue()
            {
                Label = value.Label,
                Name = value.Name,
                Value = value.Value
            };
        }

        /// <summary>
        /// An empty list gives null rather than an empty array, so GetReportParameters is then sent
        /// with Values null. A null element gives a null entry.
        /// </summary>
        private static ReportingService2005.ParameterValue[] FromExecutionParameter(IList<ParameterValue> value)
        {
            if (value == null || value.Count <= 0)
                return null;
            ReportingService2005.ParameterValue[] result = new ReportingService2005.ParameterValue[value.Count];
            for (int i = 0; i < value.Count; i++)
                result[i] = FromExecutionParameter(value[i]);
            return result;
        }

        /// <summary>
        /// Converts report service valid values to execution valid values.
        /// </summary>
        /// <param name="validValues">Report service valid values.</param>
        /// <returns>Execution valid values.</returns>
        public static ValidValue[] FromValidValues(ReportingService2005.ValidValue[] validValues)
        {
            if (validValues == null || validValues.Length == 0)
                return null;
            ValidValue[] result = new ValidValue[validValues.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ValidValue()
                {
                    Label = validValues[i].Label,
                    Value = validValues[i].Value
                };
            }
            return result;
        }

        /// <summary>
        /// Converts a report service parameter to an execution parameter.
        /// </summary>
        /// <param name="value">Report service parameter.</param>
        /// <returns>Execution parameter.</returns>
        public static ReportParameter ToExecutionParameter(ReportingService2005.ReportParameter value)
        {
            if (value == null)
                return null;
            return new ReportParameter()
            {
                AllowBlank = value.AllowBlank,
                AllowBlankSpecified = value.AllowBlankSpecified,
                DefaultValues = value.DefaultValues,
                DefaultValuesQueryBased = value.DefaultValuesQueryBased,
                DefaultValuesQueryBasedSpecified = value.DefaultValuesQueryBasedSpecified,
                Dependencies = value.Dependencies,
                ErrorMessage = value.ErrorMessage,
                MultiValue = value.MultiValue,
                MultiValueSpecified = value.MultiValueSpecified,
                Name = value.Name,
                Nullable = value.Nullable,
                NullableSpecified = value.NullableSpecified,
                Prompt = value.Prompt,
                PromptUser = value.PromptUser,
                PromptUserSpecified = value.PromptUserSpecified,
                QueryParameter = value.QueryParameter,
                QueryParameterSpecified = value.QueryParameterSpecified,
                State = (ParameterStateEnum)value.State,
                StateSpecified = value.StateSpecified,
                Type = (ParameterTypeEnum)value.Type,
                TypeSpecified = value.TypeSpecified,
                ValidValues = FromValidValues(value.ValidValues),
                ValidValuesQueryBased = value.ValidValuesQueryBased,
                ValidValuesQueryBasedSpecified = value.ValidValuesQueryBasedSpecified
            };
        }

        /// <summary>
        /// Converts report service parameters to execution parameters.
        /// </summary>
        /// <param name="values">Report service parameters.</param>
        /// <returns>Execution parameters.</returns>
        public static ReportParameter[] ToExecutionParameters(ReportingService2005.ReportParameter[] values)
        {
            if (values == null || values.Length == 0)
                return null;
            ReportParameter[] result = new ReportParameter[values.Length];
            for (int i = 0; i < values.Length; i ++)
                result[i] = ToExecutionParameter(values[i]);
            return result;
        }

        #endregion

        #region override

        /// <summary>
        /// See <see cref="C1.Ssrs.ConnectionBase.Dispose"/>.
        /// </summary>
        public override void Dispose()
        {
            // Same lock as the channel creators, so no channel is created from a factory while it
            // is being destroyed. Execution ID, path and parameters are left as they are.
            lock (this)
            {
                Destroy(ref _factoryService);
                Destroy(ref _factoryExecution);
            }
        }

        /// <summary>
        /// See <see cref="C1.Ssrs.ConnectionBase.SetConnectionOptions"/>.
        /// </summary>
        /// <param name="reportServer">Report Server's URL.</param>
        /// <param name="connectionOptions">Connection options.</param>        
        public override void SetConnectionOptions(string reportServer, ConnectionOptions connectionOptions)
        {
            // The base records the server and options first. The old factories are then destroyed
            // and both new ones are built on one shared binding: one for ReportService2005.asmx
            // and one for the WCF_EXECUTION path, each given credentials by SetSecurity.
            base.SetConnectionOptions(reportServer, connectionOptions);

            lock (this)
            {
                Destroy(ref _factoryService);
                Destroy(ref _factoryExecution);
                var binding = CreateBinding(reportServer);
                _factoryService = new ChannelFactory<ReportingService2005.ReportingService2005SoapChannel>(binding, new EndpointAddress(Combine(reportServer, "ReportService2005.asmx")));
                SetSecurity(_factoryService.Credentials);
                _factoryExecution = new ChannelFactory<ReportExecutionServiceSoapChannel>(binding, new EndpointAddress(Combine(reportServer, WCF_EXECUTION)));
                SetSecurity(_factoryExecution.Credentials);
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Open a report session.
        /// </summary>
        /// <param name="reportAddress">Report Address, e.g. a report path on Report Server.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public void Open(ReportAddressBase reportAddress, CancellationToken cancellationToken)
        {
            // Clears the session first. If the load below fails, every field stays null, and
            // GetContent then throws ArgumentException because no default layout exists.
            Clear();
            ExecutionInfo info = null;
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                // No factory means SetConnectionOptions was not called or Dispose ran; this is
                // reported as a cancellation.
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    // Three address kinds are tried in order: a plain report path loads a new
                    // execution, a drillthrough address loads its target from an existing
                    // execution, and a session address reattaches to an existing execution by its
                    // ID.
                    ReportAddress reportAddressConcret = reportAddress as ReportAddress;
                    DrillthroughReportAddress drillAddressConcret = reportAddress as DrillthroughReportAddress;
                    SessionReportAddress sessionAddressConcret = reportAddress as SessionReportAddress;
                    if (reportAddressConcret != null)
                    {
                        using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                        {
                            LoadReportRequest request = new LoadReportRequest();
                            // CheckReportPath adds the leading separator when it is missing.
                            request.Report = CheckReportPath(reportAddressConcret.ReportPath);
                            var asyncResult = channelHolder._channel.BeginLoadReport(request, null, null);
                            // If the call finished synchronously there is nothing to wait for.
                            // Otherwise WaitAny returns 1 when the token fires first; the channel
                            // is then shut down through ShoutdownWithAbort and the wait ends in
                            // OperationCanceledException. Index 0 means the call finished, and
                            // End* returns its result or throws its fault.
                            if (!asyncResult.CompletedSynchronously)
                            {
                                if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                                {
                                    channelHolder.ShoutdownWithAbort();
                                    throw new OperationCanceledException();
                                }
                            }
                            var response = channelHolder._channel.EndLoadReport(asyncResult);
                            info = response.executionInfo;
                        }
                    }
                    else if (drillAddressConcret != null)
                    {
                        using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                        {
                            LoadDrillthroughTargetRequest request = new LoadDrillthroughTargetRequest();
                            // The header carries the ID of the execution that holds the
                            // drillthrough link, not a new one.
                            request.ExecutionHeader = new ExecutionHeader { ExecutionID = drillAddressConcret.ExecutionID };
                            request.DrillthroughID = drillAddressConcret.DrillthroughID;
                            var asyncResult = channelHolder._channel.BeginLoadDrillthroughTarget(request, null, null);
                            if (!asyncResult.CompletedSynchronously)
                            {
                                if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                                {
                                    channelHolder.ShoutdownWithAbort();
                                    throw new OperationCanceledException();
                                }
                            }
                            var response = channelHolder._channel.EndLoadDrillthroughTarget(asyncResult);
                            info = response.ExecutionInfo;
                        }
                    }
                    else if (sessionAddressConcret != null)
                    {
                        using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                        {
                            var request = new GetExecutionInfoRequest();
                            request.ExecutionHeader = new ExecutionHeader { ExecutionID = sessionAddressConcret.SessionID };
                            // Sent as an empty header object.
                            request.TrustedUserHeader = new TrustedUserHeader();
                            var asyncResult2 = channelHolder._channel.BeginGetExecutionInfo(request, null, null); 
                            if (!asyncResult2.CompletedSynchronously)
                            {
                                if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult2.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                                {
                                    channelHolder.ShoutdownWithAbort();
                                    throw new OperationCanceledException();
                                }
                            }
                            var response2 = channelHolder._channel.EndGetExecutionInfo(asyncResult2);
                            info = response2.executionInfo;
                        }
                    }
                }
                catch (Exception exceptionCatch)
                {
                    // Every exception from the try passes through here, including the
                    // OperationCanceledException thrown above. Those that IsServiceError accepts
                    // become a SecurityException naming the server and address; the rest are
                    // rethrown unchanged.
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, reportAddress.ToString()), exceptionCatch);
                    else
                        throw;
                }
            }

            // Runs only after a successful load, and the address is stored last.
            ResetInfo(info);
            _reportAddress = reportAddress;
        }

        /// <summary>
        /// Refresh the report parameters and get their valid values (both <see cref="Parameters" /> and <paramref name="values"/>).
        /// </summary>
        /// <param name="values">Applied parameter values.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public void RefreshParameters(IList<ParameterValue> values, CancellationToken cancellationToken)
        {
            ReportingService2005.ReportParameter[] parameters;
            using (ChannelHandle<ReportingService2005.ReportingService2005SoapChannel> channelHolder = ClientChannelService())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        ReportingService2005.GetReportParametersRequest request = new ReportingService2005.GetReportParametersRequest();
                        request.Report = CheckReportPath(_reportPath);
                        request.ForRendering = true;
                        // An empty or null list becomes null here, so the request is sent without
                        // values.
                        request.Values = FromExecutionParameter(values);
                        var asyncResult = channelHolder._channel.BeginGetReportParameters(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndGetReportParameters(asyncResult);
                        parameters = response.Parameters;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }

            // refresh data
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each server parameter is matched to the local list by name, ignoring case, and
                // the first match wins. Server parameters with no local match are skipped, and
                // local parameters the server did not return keep their old data; the list never
                // grows or shrinks here.
                var src = parameters[i];
                var dst = _parameters.FirstOrDefault(p => string.Compare(p.Name, src.Name, StringComparison.OrdinalIgnoreCase) == 0);
                if (dst != null)
                {
                    dst.AllowBlank = src.AllowBlank;
                    dst.AllowBlankSpecified = src.AllowBlankSpecified;
                    dst.DefaultValues = src.DefaultValues;
                    dst.DefaultValuesQueryBased = src.DefaultValuesQueryBased;
                    dst.DefaultValuesQueryBasedSpecified = src.DefaultValuesQueryBasedSpecified;
                    dst.Dependencies = src.Dependencies;
                    dst.ErrorMessage = src.ErrorMessage;
                    dst.MultiValue = src.MultiValue;
                    dst.MultiValueSpecified = src.MultiValueSpecified;
                    dst.Nullable = src.Nullable;
                    dst.NullableSpecified = src.NullableSpecified;
                    dst.Prompt = src.Prompt;
                    dst.PromptUser = src.PromptUser;
                    dst.PromptUserSpecified = src.PromptUserSpecified;
                    dst.QueryParameter = src.QueryParameter;
                    dst.QueryParameterSpecified = src.QueryParameterSpecified;
                    dst.State = (ParameterStateEnum)src.State;
                    dst.StateSpecified = src.StateSpecified;
                    dst.Type = (ParameterTypeEnum)src.Type;
                    dst.TypeSpecified = src.TypeSpecified;
                    // Converted through FromValidValues, so an empty list from the server is
                    // stored as null.
                    dst.ValidValues = FromValidValues(src.ValidValues);
                    dst.ValidValuesQueryBased = src.ValidValuesQueryBased;
                    dst.ValidValuesQueryBasedSpecified = src.ValidValuesQueryBasedSpecified;
                }
            }
        }

        /// <summary>
        /// Apply new parameters.
        /// </summary>
        /// <param name="values">Parameter values.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public void ApplyParameterValues(ParameterValue[] values, CancellationToken cancellationToken)
        {
            ReportParameter[] reportParameters;
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        SetExecutionParametersRequest request = new SetExecutionParametersRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.ParameterLanguage = Culture.Name;
                        request.Parameters = values;
                        var asyncResult = channelHolder._channel.BeginSetExecutionParameters(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response2 = channelHolder._channel.EndSetExecutionParameters(asyncResult);
                        reportParameters = response2.executionInfo.Parameters;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }

            // A new list object replaces the old one, so a reference taken earlier from Parameters
            // no longer reflects the session.
            _parameters = reportParameters;
        }

        /// <summary>
        /// Render a report to get content of it.
        /// </summary>
        /// <param name="startPageIndex">Start page index.</param>
        /// <param name="pageCount">Number of pages.</param>
        /// <param name="format">Report format.</param>
        /// <param name="pageLayout">Page layout.</param>
        /// <param name="dpiX">horizontal dpi.</param>
        /// <param name="dpiY">vertical dpi.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><see cref="byte"/> array of report content.</returns>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        public byte[] GetContent(int startPageIndex, int pageCount, ReportFormat format, PageLayout pageLayout, int? dpiX, int? dpiY, CancellationToken cancellationToken)
        {
            if (pageLayout == null)
                pageLayout = _defaultLayout;
            if (pageLayout == null)
                throw new ArgumentException();
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    string deviceInfo;
                    // startPageIndex is 0-based. Example: start 0 with pageCount 2 asks for pages
                    // 1 to 2. A pageCount of 0 or less, or int.MaxValue, asks for the whole report
                    // through GetDeviceInfo, which throws NotSupportedException for every format
                    // except Pdf.
                    if (pageCount > 0 && pageCount != int.MaxValue)
                        deviceInfo = format.GetPageRangeDeviceInfo(startPageIndex + 1, startPageIndex + pageCount, pageLayout, dpiX, dpiY);
                    else
                        deviceInfo = format.GetDeviceInfo(pageLayout, dpiX, dpiY);
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        RenderRequest request = new RenderRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.Format = format.RenderFormat;
                        request.DeviceInfo = deviceInfo;
                        var asyncResult = channelHolder._channel.BeginRender(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndRender(asyncResult);
                        // The rendered bytes in the format's own encoding. Nothing here checks
                        // which pages the server actually returned.
                        return response.Result;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Render a report to get content of it.
        /// </summary>
        /// <param name="format">Report format.</param>
        /// <param name="deviceInfo">Device information.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><see cref="byte"/> array of report content.</returns>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        public byte[] GetContent(string format, string deviceInfo, CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        RenderRequest request = new RenderRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.Format = format;
                        request.DeviceInfo = deviceInfo;
                        var asyncResult = channelHolder._channel.BeginRender(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndRender(asyncResult);
                        return response.Result;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Get page count of a report to be rendered.
        /// </summary>
        /// <param name="format">Report format.</param>
        /// <param name="pageLayout">Page layout.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Expected page count of a report to be rendered.</returns>
        public int GetPageCount(ReportFormat format, PageLayout pageLayout, CancellationToken cancellationToken)
        {
            // Checked before any network call, so Pdf and Emf fail with NotSupportedException at
            // once.
            if (!format.SupportsPageCount)
                throw new NotSupportedException();
            if (pageLayout == null)
                pageLayout = _defaultLayout;
            if (pageLayout == null)
                throw new ArgumentException();
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        RenderRequest request = new RenderRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.Format = format.RenderFormat;
                        // Both formats that pass the check use PageCountMode Estimate in their
                        // templates, so the count read below may be an estimate.
                        request.DeviceInfo = format.GetPageCountDeviceInfo(pageLayout);
                        var asyncResult = channelHolder._channel.BeginRender(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        // The rendered bytes are not used. The count comes from the execution info
                        // fetched next on the same channel and inside the same scope.
                        var response = channelHolder._channel.EndRender(asyncResult);

                        GetExecutionInfoRequest request2 = new GetExecutionInfoRequest();
                        request2.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        var asyncResult2 = channelHolder._channel.BeginGetExecutionInfo(request2, null, null);
                        if (!asyncResult2.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult2.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response2 = channelHolder._channel.EndGetExecutionInfo(asyncResult2);
                        return response2.executionInfo.NumPages;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Get document map.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Document map.</returns>
        public DocumentMapNode GetDocumentMap(CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    return null;
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        var request = new GetDocumentMapRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        var asyncResult = channelHolder._channel.BeginGetDocumentMap(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                return null;
                            }
                        }
                        var response = channelHolder._channel.EndGetDocumentMap(asyncResult);
                        return response.result;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else if (IsHttpRequestException(exceptionCatch))
                        return null;
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Collapse/expand an interactive toggle item.
        /// </summary>
        /// <param name="toggleID">Unique identifier of the toggle item.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True means success.</returns>
        public bool ToggleItem(string toggleID, CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        ToggleItemRequest request = new ToggleItemRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.ToggleID = toggleID;
                        var asyncResult = channelHolder._channel.BeginToggleItem(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndToggleItem(asyncResult);
                        return response.Found;
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Sort data in a column or table in a report.
        /// </summary>
        /// <param name="sortID">Unique identifier of the column or table to sort.</param>
        /// <param name="direction">Sorting direction.</param>
        /// <param name="clear">Specifies whether to only clear the prior sort order.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The location in the report of the item that was sorted.</returns>
        public ReportPosition Sort(string sortID, SortDirectionEnum direction, bool clear, CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        SortRequest request = new SortRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.Clear = clear;
                        request.Direction = direction;
                        request.SortItem = sortID;
                        var asyncResult = channelHolder._channel.BeginSort(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndSort(asyncResult);
                        // The sorted item's ID from the server is paired with the page converted
                        // to 0-based.
                        return new ReportPosition(response.ReportItem, response.PageNumber - 1);
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Navigate to a bookmark in a report.
        /// </summary>
        /// <param name="bookmarkID">Bookmark id.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The bookmark information on the target bookmark.</returns>
        public ReportPosition NavigateBookmark(string bookmarkID, CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        NavigateBookmarkRequest request = new NavigateBookmarkRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.BookmarkID = bookmarkID;
                        var asyncResult = channelHolder._channel.BeginNavigateBookmark(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndNavigateBookmark(asyncResult);
                        return new ReportPosition(response.UniqueName, response.PageNumber - 1);
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Navigate to a bookmark specified by <see cref="DocumentMapNode.DocMapID"/> in document map.
        /// </summary>
        /// <param name="docMapID"><see cref="DocumentMapNode.DocMapID"/>.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><see cref="ReportPosition"/>.</returns>
        public ReportPosition NavigateDocumentMap(string docMapID, CancellationToken cancellationToken)
        {
            using (ChannelHandle<ReportExecutionServiceSoapChannel> channelHolder = ClientChannelExecution())
            {
                if (channelHolder._channel == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = OperationContextScopeWithConnectionOptions(channelHolder._channel))
                    {
                        NavigateDocumentMapRequest request = new NavigateDocumentMapRequest();
                        request.ExecutionHeader = new ExecutionHeader { ExecutionID = _executionID };
                        request.DocMapID = docMapID;
                        var asyncResult = channelHolder._channel.BeginNavigateDocumentMap(request, null, null);
                        if (!asyncResult.CompletedSynchronously)
                        {
                            if (WaitHandle.WaitAny(new WaitHandle[] { asyncResult.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
                            {
                                channelHolder.ShoutdownWithAbort();
                                throw new OperationCanceledException();
                            }
                        }
                        var response = channelHolder._channel.EndNavigateDocumentMap(asyncResult);
                        return new ReportPosition(docMapID, response.PageNumber - 1);
                    }
                }
                catch (Exception exceptionCatch)
                {
                    if (IsServiceError(exceptionCatch))
                        throw new SecurityException(Combine(ReportServer, _reportPath), exceptionCatch);
                    else
                        throw;
                }
            }
        }

        #endregion

        #endregion

        #region Static Interface

        /// <summary>
        /// Check whether a report path started with "/".
        /// </summary>
        /// <param name="reportPath">A report path.</param>
        /// <returns>A report path started with "/".</returns>
        public static string CheckReportPath(string reportPath)
        {
            // Example: "Sales/Q1" gets AltDirectorySeparator put in front, while a path that
            // already starts with it is returned as is. A null path throws NullReferenceException
            // from StartsWith.
            if (reportPath.StartsWith(AltDirectorySeparator))
                return reportPath;
            else
                return AltDirectorySeparator + reportPath;
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Gets <see cref="ReportAddressBase"/>.
        /// </summary>
        public ReportAddressBase ReportAddress
        {
            get
            {
                // Null until an Open succeeds, and null again from the start of the next Open.
                return _reportAddress;
            }
        }

        /// <summary>
        /// Gets report path in report server.
        /// </summary>
        public string ReportPath
        {
            get
            {
                // The path the server reported, not necessarily the one passed to Open.
                return _reportPath;
            }
        }

        /// <summary>
        /// Gets report session id.
        /// </summary>
        public string ExecutionID
        {
            get
            {
                return _executionID;
            }
        }

        /// <summary>
        /// Gets report paramters.
        /// </summary>
        public IList<ReportParameter> Parameters
        {
            get
            {
                // The live list: RefreshParameters changes its items and ApplyParameterValues
                // swaps it for a new one, so read the property again after either call.
                return _parameters;
            }
        }

        /// <summary>
        /// Gets report default page layout.
        /// </summary>
        public PageLayout DefaultPageLayout
        {
            get
            {
                // Null before a successful Open. The same object is shared by every call that gets
                // no layout, so changing it changes their output.
                return _defaultLayout;
            }
        }

        #endregion
    }
}
