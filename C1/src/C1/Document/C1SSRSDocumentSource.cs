/*
 * Turns a report on a SQL Server Reporting Services server into a C1Document that viewers can page
 * through, search and click. A ReportSession opens the report, exchanges parameter values with the
 * server and fetches content, and SetReportSource reuses that session while the server and address
 * stay the same. In paginated mode each page arrives as an EMF image, which PageBuilder wraps in
 * one full-page image fragment. In non-paginated mode each page arrives as an RPL stream, which
 * PageRenderer parses into nested areas, paragraphs, images and tablix cells, with styles, links,
 * toggle buttons and sort buttons. Loaded pages are cached in m_pages under m_syncRoot, and
 * toggle, sort and drillthrough actions change the server session and then regenerate.
 */
using C1.Document.Export;
using C1.Document.Export.Ssrs;
using C1.Document.Util;
using C1.Ssrs;
using C1.Ssrs.RplReader;
using C1.Ssrs.RplReader.Recs;
using GrapeCity.Documents.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Recs = C1.Ssrs.RplReader.Recs;
using ReportExecution = C1.ImportServices.ReportExecution4;

namespace C1.Document
{
	/// <summary>
	/// Represents the source of the document from sql server reporting services.
	/// </summary>
	[ToolboxItem(false)]
	public class C1SSRSDocumentSource : C1DocumentSource
	{
		#region SSRS PARAMETERS
		/// <summary>
		/// Parameter that reports its own property changes to the owning source. A change sets
		/// Dirty and m_needToFetchParameters, but only while no suspension is open. BeginSuspension
		/// and EndSuspension nest as a counter, so ResetParameter can copy the server's attributes
		/// into a parameter without that copy being taken as a user edit that must be sent back to
		/// the server.
		/// </summary>
		private class SuspendableParameter : Parameter
		{
			/// <summary>
			/// Number of open suspensions. Zero means changes are reported; any positive value
			/// silences OnPropertyChanged.
			/// </summary>
			int m_skipCount;
			public void BeginSuspension()
			{
				m_skipCount++;
			}
			public void EndSuspension()
			{
				m_skipCount--;
			}
			public bool IsNotSuspended
			{
				get
				{
					return m_skipCount == 0;
				}
			}
			/// <summary>
			/// Returns early while suspended. Otherwise it marks the owning C1SSRSDocumentSource
			/// dirty and raises m_needToFetchParameters, which InternalGenerate reads to decide
			/// whether to push values to the server before fetching content. If DocumentSource is
			/// not a C1SSRSDocumentSource, the change is ignored.
			/// </summary>
			protected override void OnPropertyChanged()
			{
				if (!IsNotSuspended)
					return;
				C1SSRSDocumentSource src = DocumentSource as C1SSRSDocumentSource;
				if (src != null)
				{
					src.Dirty = true;
					src.m_needToFetchParameters = true;
				}
			}
		}
		#endregion SSRS PARAMETERS

		#region Private fields

		/// <summary>
		/// Capabilities reported through Features. One shared instance, s_features, is returned for
		/// every source, so these answers cannot differ between sources.
		/// </summary>
		private class SsrsFeatures : C1DocumentSourceFeatures
		{
			public override bool SupportsPaginated { get { return false; } }
			public override bool SupportsNonPaginated { get { return true; } }
			public override bool SupportsTextSearchInPaginatedMode { get { return false; } }
			public override bool SupportsTextSelectionInPaginatedMode { get { return false; } }
		}

		/// <summary>
		/// Prefixes put in front of bookmark ids and document map names when link targets are
		/// built. InternalGetLinkTargetPosition uses the prefix to pick the server navigation call,
		/// then strips it before sending the rest.
		/// </summary>
		private const string BookmarkLinkText = "BOOKMARK_LINK_";
		private const string DocumentMapLinkText = "DOCUMENT_MAP_";

		private C1Document m_document;
		/// <summary>
		/// Loaded pages keyed by zero-based page index. InternalGenerate and InternalGetPage fill
		/// it, InternalClearContent and InternalGenerate empty it, and writes happen under
		/// m_syncRoot.
		/// </summary>
		private C1KeyedList<int, C1Page> m_pages;
		/// <summary>
		/// Server session for the open report. It holds the execution id, the server's view of the
		/// parameters and the default page layout that SetReportSource copies into PageSettings.
		/// </summary>
		private ReportSession m_reportSession;
		private object m_renderLock;
		/// <summary>
		/// Lock object guarding m_document and m_pages during page creation, cache updates, outline
		/// building and image dictionary updates. PageBuilder and PageRenderer reach it through
		/// ImageCacheBase.PageLock.
		/// </summary>
		private object m_syncRoot;
		private ConnectionOptions m_connectionOptions;
		private C1PageSettings m_pageSettings;
		private SSRSReportLocationBase m_documentLocation;
		/// <summary>
		/// Page size and margins in millimetres that are sent with EMF requests. Paginated
		/// generation rebuilds it from PageSettings, and InternalGetPage reuses it for later pages.
		/// It is left unchanged, possibly null, when PageSettings is null.
		/// </summary>
		private C1.Ssrs.PageLayout m_pageLayout;
		/// <summary>
		/// Resolution for EMF page requests. Paginated generation sets both to 96; RPL requests
		/// pass null instead.
		/// </summary>
		private int? m_dpiX, m_dpiY;
		private PageBuilder m_pageBuilder;
		/// <summary>
		/// Raised by SuspendableParameter when a user edits a parameter. InternalGenerate clears it
		/// right after sending values with ApplyParameterValues.
		/// </summary>
		private bool m_needToFetchParameters;

		internal object RenderLock { get { return m_renderLock; } }

		#endregion Private fields

		#region Static fields

		/// <summary>
		/// Button images shared by all sources. Toggle images are keyed by expanded state: True is
		/// Expanded.png and False is Collapsed.png. Sort images are keyed by SortType. They are
		/// loaded once, and GetOrAddImage adds each to a document's image dictionary the first time
		/// a page of that document uses it.
		/// </summary>
		private static Dictionary<ByteBool, CachedImage> s_toggleImages = new Dictionary<ByteBool, CachedImage>();
		private static Dictionary<SortType, CachedImage> s_sortImages = new Dictionary<SortType, CachedImage>();
		private static SsrsFeatures s_features = new SsrsFeatures();

		/// <summary>
		/// Gets the CSV export provider.
		/// </summary>
		public static readonly Export.Ssrs.CsvExportProvider CsvExportProvider = new Export.Ssrs.CsvExportProvider();
		/// <summary>
		/// Gets the BMP export provider.
		/// </summary>
		public static readonly Export.Ssrs.BmpExportProvider BmpExportProvider = new Export.Ssrs.BmpExportProvider();
		/// <summary>
		/// Gets the EMF export provider.
		/// </summary>
		public static readonly Export.Ssrs.EmfExportProvider EmfExportProvider = new Export.Ssrs.EmfExportProvider();
		/// <summary>
		/// Gets the GIF export provider.
		/// </summary>
		public static readonly Export.Ssrs.GifExportProvider GifExportProvider = new Export.Ssrs.GifExportProvider();
		/// <summary>
		/// Gets the JPEG export provider.
		/// </summary>
		public static readonly Export.Ssrs.JpegExportProvider JpegExportProvider = new Export.Ssrs.JpegExportProvider();
		/// <summary>
		/// Gets the PNG export provider.
		/// </summary>
		public static readonly Export.Ssrs.PngExportProvider PngExportProvider = new Export.Ssrs.PngExportProvider();
		/// <summary>
		/// Gets the TIFF export provider.
		/// </summary>
		public static readonly Export.Ssrs.TiffExportProvider TiffExportProvider = new Export.Ssrs.TiffExportProvider();
		/// <summary>
		/// Gets the Excel export provider.
		/// </summary>
		public static readonly Export.Ssrs.ExcelExportProvider ExcelExportProvider = new Export.Ssrs.ExcelExportProvider();
		/// <summary>
		/// Gets the Word export provider.
		/// </summary>
		public static readonly Export.Ssrs.WordExportProvider WordExportProvider = new Export.Ssrs.WordExportProvider();
		/// <summary>
		/// Gets the XLSX export provider.
		/// </summary>
		public static readonly Export.Ssrs.XlsxExportProvider XlsxExportProvider = new Export.Ssrs.XlsxExportProvider();
		/// <summary>
		/// Gets the DOCX export provider.
		/// </summary>
		public static readonly Export.Ssrs.DocxExportProvider DocxExportProvider = new Export.Ssrs.DocxExportProvider();
		/// <summary>
		/// Gets the MHTML export provider.
		/// </summary>
		public static readonly Export.Ssrs.MhtmlExportProvider MhtmlExportProvider = new Export.Ssrs.MhtmlExportProvider();
		/// <summary>
		/// Gets the SVG export provider.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly Export.Ssrs.SvgExportProvider SvgExportProvider = new Export.Ssrs.SvgExportProvider();

		#endregion Static fields

		#region Ctor

		/// <summary>
		/// Loads five 16x16 button images from the resources of the assembly that defines
		/// C1Document. Every source instance then reads them from the static dictionaries.
		/// </summary>
		static C1SSRSDocumentSource()
		{
			System.Reflection.Assembly asm = typeof(C1Document).Assembly;
			s_toggleImages.Add(ByteBool.False, new CachedImage()
			{
				ImageSize = new C1.Interop.Size(16, 16),
				ResourceName = "Collapsed.png",
				Image = Utils.GetResourceImage(asm, "Collapsed.png")
			});
			s_toggleImages.Add(ByteBool.True, new CachedImage()
			{
				ImageSize = new C1.Interop.Size(16, 16),
				ResourceName = "Expanded.png",
				Image = Utils.GetResourceImage(asm, "Expanded.png")
			});

			s_sortImages.Add(SortType.None, new CachedImage()
			{
				ImageSize = new C1.Interop.Size(16, 16),
				ResourceName = "SortNone.png",
				Image = Utils.GetResourceImage(asm, "SortNone.png")
			});
			s_sortImages.Add(SortType.Ascending, new CachedImage()
			{
				ImageSize = new C1.Interop.Size(16, 16),
				ResourceName = "SortAscending.png",
				Image = Utils.GetResourceImage(asm, "SortAscending.png")
			});
			s_sortImages.Add(SortType.Descending, new CachedImage()
			{
				ImageSize = new C1.Interop.Size(16, 16),
				ResourceName = "SortDescending.png",
				Image = Utils.GetResourceImage(asm, "SortDescending.png")
			});
		}

		/// <summary>
		/// Initializes a new instance of the C1SSRSDocumentSource.
		/// </summary>
		public C1SSRSDocumentSource()
		{
			LicenseValidator.Validate();
		}

		#endregion Ctor

		#region Misc

		/// <override/>
		protected override C1Document CreateDocument()
		{
			// Init, InternalClearContent and InternalGenerate all build their document through
			// this method. RDL border mode and GDI-compatible text layout therefore apply to every
			// document this source exposes.
			return new C1Document()
			{
				CompatibilityOptions =
				{
					BordersMode = BordersModeEnum.Rdl,
					UseGdiCompatibleTextLayout = true
				}
			};
		}
		#endregion Misc

		#region Misc 2
		/// <summary>
		/// Handler attached to the current PageSettings. Any page setting change marks the source
		/// dirty, so the next generation rebuilds m_pageLayout from the new values.
		/// </summary>
		void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			Dirty = true;
		}

		/// <summary>
		/// Opens the report on the server unless the session already has an execution id for the
		/// same server and address. In that case it returns false and leaves the session,
		/// Parameters and PageSettings untouched. On a new open it replaces Parameters with the
		/// server's list, copies the report's default page layout into PageSettings and returns
		/// true. Callers use the result to decide whether local parameter values still have to be
		/// sent. A null DocumentLocation throws before any server call.
		/// </summary>
		bool SetReportSource(IExecutionContext context)
		{
			if (DocumentLocation == null)
				throw new Exception(Strings.DocumentLocationNotSpecified);

			if ((!String.IsNullOrEmpty(m_reportSession.ExecutionID) &&
				m_reportSession.ReportServer == DocumentLocation.ReportServer &&
				m_reportSession.ReportAddress.Equals(DocumentLocation.GetAddress())))
			{
				// Live connection to report server is installed
				return false;
			}

			// ssrs report server url
			m_reportSession.SetConnectionOptions(DocumentLocation.ReportServer, m_connectionOptions);

			// report path
			m_reportSession.Open(DocumentLocation.GetAddress(), context.CancellationToken);

			// parameters
			ResetParameters(m_reportSession.Parameters);

			// override page settings
			if (PageSettings == null)
				PageSettings = new C1PageSettings();
			// The handler is detached while the six values are copied, so copying the server
			// defaults does not set Dirty through OnPropertyChanged. It is reattached afterwards
			// so later user edits are noticed.
			PageSettings.PropertyChanged -= OnPropertyChanged;
			// The server's default layout is in millimetres, so each value is wrapped as a
			// millimetre Unit; PageSettings converts as needed when read.
			PageSettings.Width = new Unit(m_reportSession.DefaultPageLayout.PageWidth, UnitTypeEnum.Mm);
			PageSettings.Height = new Unit(m_reportSession.DefaultPageLayout.PageHeight, UnitTypeEnum.Mm);
			PageSettings.LeftMargin = new Unit(m_reportSession.DefaultPageLayout.MarginLeft, UnitTypeEnum.Mm);
			PageSettings.TopMargin = new Unit(m_reportSession.DefaultPageLayout.MarginTop, UnitTypeEnum.Mm);
			PageSettings.RightMargin = new Unit(m_reportSession.DefaultPageLayout.MarginRight, UnitTypeEnum.Mm);
			PageSettings.BottomMargin = new Unit(m_reportSession.DefaultPageLayout.MarginBottom, UnitTypeEnum.Mm);
			PageSettings.PropertyChanged += OnPropertyChanged;

			return true;
		}

		/// <summary>
		/// Maps a local parameter type to the server enum used for string parsing. Types without a
		/// case here, such as Date and Time, throw ArgumentException. ResetParameter only ever
		/// assigns the five mapped types.
		/// </summary>
		private ReportExecution.ParameterTypeEnum GetParameterTypeEnum(ParameterType ptype)
		{
			switch (ptype)
			{
				case ParameterType.Boolean:
					return ReportExecution.ParameterTypeEnum.Boolean;
				case ParameterType.DateTime:
					return ReportExecution.ParameterTypeEnum.DateTime;
				case ParameterType.Float:
					return ReportExecution.ParameterTypeEnum.Float;
				case ParameterType.Integer:
					return ReportExecution.ParameterTypeEnum.Integer;
				case ParameterType.String:
					return ReportExecution.ParameterTypeEnum.String;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Parses one server-supplied string into a typed value using the session's parsing rules.
		/// The boolean result tells whether the text parsed.
		/// </summary>
		private bool FetchParameterValue(string text, ParameterType type, out object value)
		{
			return m_reportSession.TryParameterValueFromString(text, GetParameterTypeEnum(type), out value);
		}

		private string ParameterValueToString(object value)
		{
			return m_reportSession.ParameterValueToString(value);
		}

		/// <summary>
		/// Copies one server parameter into the local one: nullability, blank rule, visibility,
		/// multi-value flag, type, defaults, prompt and allowed values. All writes happen inside a
		/// suspension, so none of them sets Dirty or m_needToFetchParameters. The finally block
		/// ends the suspension even if parsing throws, which keeps the counter balanced for later
		/// edits.
		/// </summary>
		private void ResetParameter(SuspendableParameter parameter, ReportExecution.ReportParameter rp)
		{
			parameter.BeginSuspension();
			try
			{
				// copy attributes
				parameter.Nullable = rp.Nullable;
				parameter.AllowBlank = rp.AllowBlank;
				// The parameter is hidden when the server does not prompt for it or gives it no
				// prompt text.
				parameter.Hidden = !rp.PromptUser || String.IsNullOrEmpty(rp.Prompt);
				parameter.MultiValue = rp.MultiValue;

				// map parameter data type
				switch (rp.Type)
				{
					case ReportExecution.ParameterTypeEnum.Boolean:
						parameter.DataType = ParameterType.Boolean;
						break;
					case ReportExecution.ParameterTypeEnum.DateTime:
						parameter.DataType = ParameterType.DateTime;
						break;
					case ReportExecution.ParameterTypeEnum.Float:
						parameter.DataType = ParameterType.Float;
						break;
					case ReportExecution.ParameterTypeEnum.Integer:
						parameter.DataType = ParameterType.Integer;
						break;
					// Any server type not listed above is handled as a String parameter.
					default:
						parameter.DataType = ParameterType.String;
						break;
				}

				// set default value(s)
				if (rp.DefaultValues != null && rp.DefaultValues.Length > 0)
				{
					// Each default string is parsed with the mapped type. For example, a
					// multi-value parameter with defaults "1" and "2" gets an object[] of two
					// parsed values, while a single-value parameter keeps only values[0].
					object[] values = new object[rp.DefaultValues.Length];
					for (int i = 0; i < rp.DefaultValues.Length; ++i)
					{
						FetchParameterValue(rp.DefaultValues[i], parameter.DataType, out values[i]);
					}
					if (parameter.MultiValue)
					{
						parameter.Value = values;
					}
					else
					{
						parameter.Value = values[0];
					}
				}

				// set prompt
				parameter.Prompt = String.IsNullOrEmpty(rp.Prompt) ? rp.Name : rp.Prompt;

				// set valid values
				if (rp.ValidValues != null && rp.ValidValues.Length > 0)
				{
					// Each valid value becomes a labeled entry. A value that does not parse is
					// kept with a null value so its label still appears in the list.
					List<LabeledValue> vals = new List<LabeledValue>();
					foreach (ReportExecution.ValidValue vv in rp.ValidValues)
					{
						object value;
						if (!FetchParameterValue(vv.Value, parameter.DataType, out value))
							value = null;
						vals.Add(new LabeledValue(parameter, value, vv.Label));
					}
					parameter.AllowedValues = new LabeledValues(vals);
				}
				else if (rp.ValidValuesQueryBased)
				{
					// Query-based valid values that come with no list get LabeledValues.Empty.
					// This keeps them apart from the null used when the server defines no valid
					// values at all.
					parameter.AllowedValues = LabeledValues.Empty;
				}
				else
				{
					parameter.AllowedValues = null;
				}
			}
			finally
			{
				parameter.EndSuspension();
			}
		}

		/// <summary>
		/// Rebuilds Parameters from the server list, discarding any local values set earlier. A
		/// null or empty list leaves the collection empty. In this class it is called from
		/// SetReportSource after a fresh open.
		/// </summary>
		private void ResetParameters(IList<ReportExecution.ReportParameter> source)
		{
			Parameters.Clear();
			if (source != null && source.Count > 0)
			{
				foreach (ReportExecution.ReportParameter rp in source)
				{
					SuspendableParameter parameter = new SuspendableParameter();
					parameter.Name = rp.Name;
					ResetParameter(parameter, rp);
					Parameters.Add(parameter);
				}
			}
		}

		/// <summary>
		/// Converts prepared local values into the server's name/value array. Parameters the server
		/// knows but does not prompt for are left out; parameters the server does not know are
		/// still sent. The name match here is case-sensitive. A multi-value parameter adds one
		/// entry per array element under the same name, so Region = {"East","West"} yields two
		/// entries named Region. A multi-value parameter whose value is not an array adds nothing.
		/// </summary>
		private ReportExecution.ParameterValue[] PrepareSsrsApiParameters(Dictionary<Parameter, object> paramValues)
		{
			List<ReportExecution.ParameterValue> result = new List<ReportExecution.ParameterValue>();
			foreach (KeyValuePair<Parameter, object> kvp in paramValues)
			{
				ReportExecution.ReportParameter rp = m_reportSession.Parameters.FirstOrDefault(x => x.Name == kvp.Key.Name);
				// parameters that are not prompted are not passed to the server
				if (rp != null && !rp.PromptUser)
					continue;

				if (kvp.Key.MultiValue)
				{
					Array values = kvp.Value as Array;
					if (values != null)
					{
						for (int i = 0; i < values.GetLength(0); ++i)
						{
							result.Add(new ReportExecution.ParameterValue() { Name = kvp.Key.Name, Value = ParameterValueToString(values.GetValue(i)) });
						}
					}
				}
				else
				{
					result.Add(new ReportExecution.ParameterValue() { Name = kvp.Key.Name, Value = ParameterValueToString(kvp.Value) });
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// After the server has evaluated the values, copies its updated view of each parameter
		/// back into the local one with the same name, compared ignoring case. This can change
		/// defaults and valid values of dependent parameters. A server state of MissingValidValue
		/// adds an error that uses the server's message when it has one. Otherwise the message is
		/// formatted from the prompt, type, submitted value and value type; with a null paramValues
		/// the value shows as Null.
		/// </summary>
		private void ApplyReportParameters(Dictionary<Parameter, object> paramValues, List<ParameterValidationError> errors)
		{
			for (int i = 0; i < Parameters.Count; ++i)
			{
				Parameter p = Parameters[i];
				ReportExecution.ReportParameter rp = m_reportSession.Parameters.FirstOrDefault(x => String.Compare(x.Name, p.Name, StringComparison.OrdinalIgnoreCase) == 0);
				if (rp == null)
					continue;

				if (rp.State == ReportExecution.ParameterStateEnum.MissingValidValue)
				{
					object value = null;
					if (paramValues != null)
						paramValues.TryGetValue(p, out value);
					string msg = String.IsNullOrEmpty(rp.ErrorMessage)
						? String.Format(Strings.ParameterInvalidValue, p.Prompt, p.DataType, Utils.IsNull(value) ? Strings.Null : value, Utils.IsNull(value) ? Strings.Null : value.GetType().FullName)
						: rp.ErrorMessage;
					errors.Add(new ParameterValidationError(p, value, msg));
				}
				// The cast requires the local parameter to be a SuspendableParameter, which is
				// what ResetParameters creates.
				ResetParameter((SuspendableParameter)p, rp);
			}
		}

		/// <summary>
		/// Builds the render-object name used to find report items again later. For example, page 2
		/// and item "Tx1" give "2_Tx1". GetBookmarkPosition builds the same name to look items up
		/// with FindRenderObject. Returns null for items without an id, so they stay unnamed.
		/// </summary>
		internal static string BuildItemName(int pageIndex, string itemID)
		{
			if (String.IsNullOrEmpty(itemID))
				return null;
			return String.Format("{0}_{1}", pageIndex, itemID);
		}
		#endregion Misc 2

		#region DocN

		/// <override/>
		internal override bool GetDefPaginated()
		{
			// New sources start in non-paginated (RPL) mode.
			return false;
		}

		/// <override/>
		internal override bool IsExportAllowed()
		{
			// Export needs a report location in addition to whatever the base class requires.
			return base.IsExportAllowed() && DocumentLocation != null;
		}

		#endregion DocN

		#region Service overridables

		/// <override/>
		protected override List<C1Page> Pages
		{
			get
			{
				// Returns a new list built from m_pages, so changes the caller makes to the list
				// do not touch the cache.
				return m_pages.ToList();
			}
		}

		/// <summary>
		/// Resets the <see cref="DocumentLocation"/> property.
		/// </summary>
		protected void ResetDocumentLocation()
		{
			DocumentLocation = null;
		}

		/// <summary>
		/// Indicates whether the <see cref="DocumentLocation"/> property should be serialized.
		/// </summary>
		protected bool ShouldSerializeDocumentLocation()
		{
			return DocumentLocation != null;
		}

		/// <summary>
		/// Indicates whether the <see cref="ConnectionOptions"/> property should be serialized.
		/// </summary>
		protected bool ShouldSerializeConnectionOptions()
		{
			return m_connectionOptions.ShouldSerialize();
		}

		/// <override/>
		protected override void Init()
		{
			// The base initialisation runs first, then the session, locks, document, page cache
			// and page builder are created. The PageBuilder gets this source as owner so it can
			// reach m_syncRoot and m_document.
			base.Init();

			m_connectionOptions = new ConnectionOptions();

			m_reportSession = new ReportSession();
			m_syncRoot = new Object();
			m_renderLock = new Object();

			m_document = CreateDocument();
			m_pages = new C1KeyedList<int, C1Page>();

			m_pageBuilder = new PageBuilder() { owner = this };
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalClearContent()
		{
			// Replaces the document and empties the cache in one locked step. Code that takes
			// m_syncRoot sees both changes together.
			lock (m_syncRoot)
			{
				m_document = CreateDocument();
				m_pages.Clear();
			}
		}

		/// <override/>
		internal override void InternalDispose()
		{
			// Disposing the source releases the server session.
			m_reportSession.Dispose();
		}

		/// <summary>
		/// Converts one value to the CLR type that matches the parameter type, or returns false
		/// with a message. Boolean needs a bool, and DateTime, Date and Time need a DateTime. Float
		/// and Integer accept whatever Utils.TryAsNumber reads as a number; Integer then truncates
		/// through an int cast, so 3.9 becomes 3. Other types become strings, and a null becomes an
		/// empty string; an empty result fails unless AllowBlank is set.
		/// </summary>
		private bool PrepareToValidateSingleValue(Parameter p, object inVal, out object outVal, out string errorMessage)
		{
			outVal = null;
			errorMessage = null;

			switch (p.DataType)
			{
				case ParameterType.Boolean:
					if (inVal is bool)
					{
						outVal = inVal;
						return true;
					}
					else
					{
						errorMessage = String.Format(Strings.ParameterInvalidValue, p.Name, p.DataType, inVal, inVal.GetType().Name);
						return false;
					}

				case ParameterType.DateTime:
				case ParameterType.Time:
				case ParameterType.Date:
					if (inVal is DateTime)
					{
						outVal = inVal;
						return true;
					}
					else
					{
						errorMessage = String.Format(Strings.ParameterInvalidValue, p.Name, p.DataType, inVal, inVal.GetType().Name);
						return false;
					}

				case ParameterType.Float:
					{
						double doubleVal;
						if (!Utils.TryAsNumber(inVal, out doubleVal))
						{
							errorMessage = String.Format(Strings.ParameterInvalidValue, p.Name, p.DataType, inVal, inVal.GetType().Name);
							return false;
						}
						outVal = doubleVal;
						return true;
					}
				case ParameterType.Integer:
					{
						double doubleVal;
						if (!Utils.TryAsNumber(inVal, out doubleVal))
						{
							errorMessage = String.Format(Strings.ParameterInvalidValue, p.Name, p.DataType, inVal, inVal.GetType().Name);
							return false;
						}
						outVal = (int)doubleVal;
						return true;
					}

				default:
					outVal = (inVal == null) ? String.Empty : inVal.ToString();
					if (!p.AllowBlank && String.IsNullOrEmpty((string)outVal))
					{
						errorMessage = String.Format(Strings.ParameterCanNotBeEmpty, p.Name);
						return false;
					}
					return true;
			}
		}

		/// <summary>
		/// Checks nullability first: a value Utils.IsEmpty reports as empty fails unless the
		/// parameter is Nullable. A null that passes this check is accepted with a null result. A
		/// non-array value is converted on its own. An array is converted element by element into a
		/// new object[]; conversion stops at the first failure with that element's message, and
		/// outVal stays null.
		/// </summary>
		private bool PrepareToValidateParameterValue(Parameter p, object inVal, out object outVal, out string errorMessage)
		{
			outVal = null;
			errorMessage = null;

			if (Utils.IsEmpty(inVal) && !p.Nullable)
			{
				errorMessage = String.Format(Strings.ParameterCanNotBeNull, p.Name);
				return false;
			}

			if (inVal == null)
				return true;

			if (!(inVal is Array))
			{
				return PrepareToValidateSingleValue(p, inVal, out outVal, out errorMessage);
			}

			Array arrInVal = (Array)inVal;
			int len = arrInVal.GetLength(0);
			object[] arrOutVal = new object[len];
			for (int i = 0; i < len; ++i)
			{
				if (!PrepareToValidateSingleValue(p, arrInVal.GetValue(i), out arrOutVal[i], out errorMessage))
				{
					return false;
				}
			}
			outVal = arrOutVal;
			return true;
		}

		/// <summary>
		/// Maps each parameter to its converted value and records one error per failing parameter.
		/// A failing parameter is still added to the dictionary. Its value is null, except a String
		/// parameter that may not be blank, which keeps the empty string set before the check.
		/// </summary>
		private void PrepareParameterValuesForValidate(out Dictionary<Parameter, object> preparedParamValues, List<ParameterValidationError> errors)
		{
			preparedParamValues = new Dictionary<Parameter, object>();

			foreach (Parameter p in Parameters)
			{
				object preparedVal = null;
				string msg;
				if (!PrepareToValidateParameterValue(p, p.Value, out preparedVal, out msg))
				{
					ParameterValidationError err = new ParameterValidationError(p, p.Value, msg);
					errors.Add(err);
				}

				// add converted (if it possible) value to dictionary.
				preparedParamValues.Add(p, preparedVal);
			}
		}


		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalValidateParameters(List<ParameterValidationError> errors, IExecutionContext context)
		{
			try
			{
				// Local conversion errors are discarded below, so the server alone decides
				// validity. Values that failed conversion are still sent, as nulls. After a fresh
				// open, Parameters already reflect the server and only MissingValidValue states
				// are reported. Otherwise the converted values go out with RefreshParameters and
				// the server's answer is copied back. Library security errors are rethrown as
				// SecurityException with the same path.
				Dictionary<Parameter, object> prepVal;
				PrepareParameterValuesForValidate(out prepVal, errors);

				// It's necessary to clear errors list because in PrepareParameterValuesForValidate we wrote there errors.
				errors.Clear();
				if(SetReportSource(context))
				{
					// if we had to set a new report source, then parameters
					// will have been reset, and m_reportSession.RefreshParameters
					// call is not required.
					ApplyReportParameters(null, errors);
				}
				else
				{
					m_reportSession.RefreshParameters(PrepareSsrsApiParameters(prepVal), context.CancellationToken);
					ApplyReportParameters(prepVal, errors);
				}
			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalGenerate(IExecutionContext context)
		{
			// Clear pages
			lock (m_syncRoot)
			{
				// Every generation starts from an empty document and cache, so pages from an
				// earlier run or an earlier sort or toggle state are gone before the first fetch.
				m_document = CreateDocument();
				m_pages.Clear();
			}

			try
			{
				// After a fresh open no values are sent, and the report runs on the server's
				// defaults. When the session is reused and a parameter has changed since the last
				// send, the values are converted, sent with ApplyParameterValues, and the server's
				// view is copied back. Any conversion or server-side error aborts generation with
				// SSRSInvalidParameters. The flag is cleared right after the send, before the
				// server's answer is checked. ResetParameter's suspension keeps the copy-back from
				// raising the flag again.
				if (!SetReportSource(context))
				{
					// try to set report parameters if no new report source was set.
					if (m_needToFetchParameters)
					{
						if (Parameters.Count > 0)
						{
							Dictionary<Parameter, object> prepParamValues;
							List<ParameterValidationError> errors = new List<ParameterValidationError>();
							PrepareParameterValuesForValidate(out prepParamValues, errors);

							if (errors != null && errors.Count > 0)
								throw new Exception(Strings.SSRSInvalidParameters);

							m_reportSession.ApplyParameterValues(PrepareSsrsApiParameters(prepParamValues), context.CancellationToken);
							m_needToFetchParameters = false;

							errors.Clear();
							ApplyReportParameters(prepParamValues, errors);
							if (errors != null && errors.Count > 0)
								throw new Exception(Strings.SSRSInvalidParameters);
						}
					}
				}

				// preparting
				m_document.Body.Style.FontName = "Arial";
				// Base font for the document. The report path becomes the title, which
				// DocumentName returns.
				m_document.Body.Style.FontSize = 10.0f;
				m_document.DocumentInfo.Title = m_reportSession.ReportPath;

				if (Paginated)
				{
					// paginated
					if (PageSettings != null)
					{
						// The layout is rebuilt from the current PageSettings on each paginated
						// run, converting every value to millimetres for the server.
						m_pageLayout = new C1.Ssrs.PageLayout();
						m_pageLayout.PageWidth = PageSettings.Width.Convert(UnitTypeEnum.Mm);
						m_pageLayout.PageHeight = PageSettings.Height.Convert(UnitTypeEnum.Mm);
						m_pageLayout.MarginLeft = PageSettings.LeftMargin.Convert(UnitTypeEnum.Mm);
						m_pageLayout.MarginTop = PageSettings.TopMargin.Convert(UnitTypeEnum.Mm);
						m_pageLayout.MarginRight = PageSettings.RightMargin.Convert(UnitTypeEnum.Mm);
						m_pageLayout.MarginBottom = PageSettings.BottomMargin.Convert(UnitTypeEnum.Mm);
					}

					// EMF pages are requested at 96 dpi in both directions; InternalGetPage reuses
					// these values.
					m_dpiX = 96;
					m_dpiY = 96;

					// Determine the total page count by bisection. Total page count allocation is also modified in
					// the bisection loop, since actual measurement of the page lengths may only be done during the
					// generation of the documents.
					int startPageIndex = 1;
					// The page count is unknown, so pages are probed at the geometric midpoint of
					// the possible range [startPageIndex, totalPageCount], working in logarithms.
					// An empty reply lowers the upper bound; a page raises the lower bound and is
					// kept. The +0.1 guards against Math.Exp landing just under a whole number.
					// Trace for 3 pages: probe 3162 (empty, bound 3161), 56 (empty, 55), 7 (empty,
					// 6), 2 (page, start 3), 4 (empty, 3), 3 (page, start 4), then the loop stops.
					// Pages 2 and 3 load here; page 1 is left for InternalGetPage.
					int totalPageCount = 10000000;
					double logStartPageIndex = 0;
					double logTotalPageCount = Math.Log(totalPageCount);
					int pageCount = 0;
					// An empty report probes down to page 1. Its empty reply sets totalPageCount
					// to 0, where Math.Log gives negative infinity, and the loop ends because 1
					// exceeds 0.
					while (startPageIndex <= totalPageCount)
					{
						int currentPageIndex = (int)(Math.Exp((logStartPageIndex + logTotalPageCount) * 0.5) + 0.1);
						// Fetch matafile corresponding to current page.
						var pageImageData = m_reportSession.GetContent(currentPageIndex - 1, 1, ReportSession.ReportFormat.Emf, m_pageLayout, m_dpiX, m_dpiY, context.CancellationToken);
						if (pageImageData == null || pageImageData.Length == 0)
						{
							totalPageCount = currentPageIndex - 1;
							logTotalPageCount = Math.Log(totalPageCount);
						}
						else
						{
							// After fetching the current page was successful then the start page index must be changed.
							startPageIndex = currentPageIndex + 1;
							logStartPageIndex = Math.Log(startPageIndex);

							// Build the page from the Emf image.
							C1Page page = m_pageBuilder.CreatePage(pageImageData, m_pageLayout);
							// In the shown code, CreatePage returns null only when the source has
							// been disposed. That ends the probing loop, and the pages loaded so
							// far remain.
							if (page == null)
							{
								// must not be here
								break;
							}

							lock (m_syncRoot)
							{
								page.Owner = this;
								page.PageIndex = currentPageIndex - 1;
								m_pages.Add(page);
							}

							// PageCount rises to the highest page number found so far and never
							// drops here, and listeners are told each time it rises. In the
							// three-page trace it becomes 2, then 3.
							if (currentPageIndex > PageCount)
							{
								int d = currentPageIndex - PageCount;
								PageCount += d;
								FirePageCountChanged();
							}
							OnPagesLoaded(currentPageIndex - 1, 1);
						}

						++pageCount;

						// Cancellation is checked after each probe, with the number of probes made
						// passed as the progress input.
						context.LongOperationThrowIfCancelled(Utils.AsPercent(pageCount));
					}

				}
				else
				{
					//non-paginated
					byte[]  rplpage = m_reportSession.GetContent(0, 1, ReportSession.ReportFormat.Rpl, null, null, null, context.CancellationToken);
					
					context.LongOperationThrowIfCancelled(0.2);

					if (rplpage == null || rplpage.Length == 0)
						return;

					string executionId = m_reportSession.ExecutionID;
					string executionServer = DocumentLocation.ReportServer;
					C1Page newpage;
					// The renderer owns a text measurement context, so it is disposed once the
					// page has been read.
					using (PageRenderer renderer = new PageRenderer() { owner = this })
					{
						newpage = renderer.ReadPage(executionServer, executionId, 0, rplpage);
					}

					context.LongOperationThrowIfCancelled(0.3);

					// get document map
					ReportExecution.DocumentMapNode dmap = m_reportSession.GetDocumentMap(context.CancellationToken);

					context.LongOperationThrowIfCancelled(0.6);

					// get page count
					int pageCount = m_reportSession.GetPageCount(ReportSession.ReportFormat.Rpl, null, context.CancellationToken);

					context.LongOperationThrowIfCancelled(0.8);

					lock (m_syncRoot)
					{
						newpage.Owner = this;
						newpage.PageIndex = 0;
						m_pages.Add(newpage);
					}

					++PageCount;
					FirePageCountChanged();
					OnPagesLoaded(0, 1);

					context.LongOperationThrowIfCancelled(0.9);

					if (pageCount > 1)
					{
						PageCount = pageCount;
						FirePageCountChanged();
					}

					// inline document map
					PageRenderer.AddOutlines(this, dmap);
				}

			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override C1Page InternalGetPage(int pageIndex, IExecutionContext context)
		{
			// Returns the cached page when there is one. Otherwise it fetches one page in the
			// current mode, builds it, caches it and raises OnPagesLoaded. When the server sends
			// no content, for example for an index past the last page, nothing is cached and null
			// is returned. A negative index throws ArgumentException.
			if (pageIndex < 0)
				throw new ArgumentException();

			C1Page result;
			if (m_pages.TryGetValue(pageIndex, out result))
				return result;

			// Paginated requests reuse the layout and resolution fixed by the last paginated
			// generation.
			if (Paginated)
			{
				// paginated
				byte[] byteArray;
				try
				{
					byteArray = m_reportSession.GetContent(pageIndex, 1, ReportSession.ReportFormat.Emf, m_pageLayout, m_dpiX, m_dpiY, context.CancellationToken);
				}
				catch (C1.Ssrs.SecurityException err)
				{
					throw new SecurityException(err.Path, err);
				}
				if (byteArray != null && byteArray.Length > 0)
				{
					result = m_pageBuilder.CreatePage(byteArray, m_pageLayout);
				}
			}
			else
			{
				// non-paginated
				byte[] byteArray;
				try
				{
					byteArray = m_reportSession.GetContent(pageIndex, 1, ReportSession.ReportFormat.Rpl, null, null, null, context.CancellationToken);
				}
				catch (C1.Ssrs.SecurityException err)
				{
					throw new SecurityException(err.Path, err);
				}
				if (byteArray != null && byteArray.Length > 0)
				{
					using (PageRenderer renderer = new PageRenderer() { owner = this })
					{
						// Drillthrough links built on this page capture the current server and
						// execution id.
						result = renderer.ReadPage(DocumentLocation.ReportServer, m_reportSession.ExecutionID, pageIndex, byteArray);
					}
				}
			}

			if (result != null)
			{
				lock (m_syncRoot)
				{
					result.Owner = this;
					result.PageIndex = pageIndex;
					m_pages.Add(result);
				}
				OnPagesLoaded(pageIndex, 1);
			}

			return result;
		}

		/// <summary>
		/// Resolves a server report position to a page and a rectangle. It loads the page if
		/// needed, then looks up the render object that BuildItemName names for that page and its
		/// item id. The bounds are those of the object's first fragment found on any loaded page.
		/// If there is no such object or fragment, the result points at the page with an empty
		/// rectangle. Null is returned for a null position or a page the server could not supply.
		/// </summary>
		private C1BookmarkPosition GetBookmarkPosition(ReportPosition pos, IExecutionContext context)
		{
			if (pos == null)
				return null;

			C1Page page;
			lock (m_syncRoot)
			{
				m_pages.TryGetValue(pos.PageIndex, out page);
			}
			if (page == null)
			{
				// Loads the page through the normal path, which also adds it to m_pages for the
				// locked lookup below.
				InternalGetPage(pos.PageIndex, context);
			}

			lock (m_syncRoot)
			{
				C1.Interop.Rect itemBounds = C1.Interop.Rect.Empty;
				string bkm = BuildItemName(pos.PageIndex, pos.ReportItemID);
				m_pages.TryGetValue(pos.PageIndex, out page);
				if (page == null)
					//must not be here
					return null;
				RenderObject ri = m_document.FindRenderObject(bkm);
				if (ri != null)
				{
					List<RenderFragment> riFrags = new List<RenderFragment>();
					foreach (C1Page pg in m_pages)
					{
						if (pg.HasFragments)
						{
							pg.Fragments.GetRenderObjectFragments(ri, riFrags);
							if (riFrags.Count > 0)
							{
								itemBounds = riFrags[0].GetPageBounds();
								break;
							}
						}
					}
				}
				return new C1BookmarkPosition(pos.PageIndex, itemBounds);
			}
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override C1BookmarkPosition InternalGetLinkTargetPosition(C1LinkTargetBase linkTarget, IExecutionContext context)
		{
			try
			{
				ReportPosition pos = null;
				// Only link targets carrying this class's prefixes are resolved. BOOKMARK_LINK_
				// targets go to NavigateBookmark and DOCUMENT_MAP_ targets go to
				// NavigateDocumentMap, each with the prefix removed, so "DOCUMENT_MAP_xyz" sends
				// "xyz". Any other bookmark returns null without a server call.
				string bkm = ((C1LinkTarget)linkTarget).Bookmark;
				if (bkm.StartsWith(BookmarkLinkText))
				{
					pos = m_reportSession.NavigateBookmark(bkm.Substring(BookmarkLinkText.Length), context.CancellationToken);
				}
				else if (bkm.StartsWith(DocumentMapLinkText))
				{
					pos = m_reportSession.NavigateDocumentMap(bkm.Substring(DocumentMapLinkText.Length), context.CancellationToken);
				}
				else
				{
					return null;
				}

				return GetBookmarkPosition(pos, context);
			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}

		/// <summary>
		/// Asks the server to sort the item and gets back the item's new position. It then resets
		/// the page count, regenerates from scratch and resolves that position on the new pages.
		/// </summary>
		private C1BookmarkPosition ExecuteSort(string sortItemID, ReportExecution.SortDirectionEnum direction, IExecutionContext context)
		{
			try
			{
				ReportPosition pos = m_reportSession.Sort(sortItemID, direction, true, context.CancellationToken);
				ResetPageCount();
				InternalGenerate(context);
				return GetBookmarkPosition(pos, context);
			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}

		/// <summary>
		/// Regenerates only when the server reports that the toggle changed the report. Returns
		/// null in every case, so no navigation target follows a toggle.
		/// </summary>
		private C1BookmarkPosition ExecuteToggle(string toggleID, IExecutionContext context)
		{
			try
			{
				if (m_reportSession.ToggleItem(toggleID, context.CancellationToken))
				{
					ResetPageCount();
					InternalGenerate(context);
				}
				return null;
			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}


		/// <summary>
		/// Resets the page count, switches DocumentLocation to the drillthrough location (which
		/// marks the source dirty when the location differs), then regenerates. SetReportSource
		/// compares the new location with the open session.
		/// </summary>
		private void ExecuteOpenReport(SSRSReportLocationBase location, IExecutionContext context)
		{
			try
			{
				ResetPageCount();
				DocumentLocation = location;
				InternalGenerate(context);
			}
			catch (C1.Ssrs.SecurityException err)
			{ throw new SecurityException(err.Path, err); }
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override C1BookmarkPosition InternalExecuteAction(C1DocumentAction action, IExecutionContext context)
		{
			// document actions
			SSRSToggleItemAction ti = action as SSRSToggleItemAction;
			// Dispatches the three action types that PageRenderer puts on links: toggle images,
			// sort images and drillthrough text. Any other action returns null.
			if (ti != null)
				return ExecuteToggle(ti.ToggleID, context);

			SSRSSortAction si = action as SSRSSortAction;
			if (si != null)
				return ExecuteSort(si.SortItemID, si.Direction, context);

			SSRSOpenReportAction drillthrough = action as SSRSOpenReportAction;
			if (drillthrough != null)
			{
				ExecuteOpenReport(drillthrough.Location, context);
				return null;
			}

			return null;
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalExport(Export.ExportFilter exporter, IExecutionContext context)
		{
			exporter.Export(context);
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalPrint(C1PrintOptions options, IExecutionContext context)
		{
			throw new NotSupportedException();
		}
		#endregion Service overridables

		#region Document properties & methods
		/// <override/>
		public override Export.ExportProvider[] SupportedExportProviders
		{
			get
			{
				// SVG, EMF and TIFF providers exist as static fields but are not offered in this
				// list.
				return new Export.ExportProvider[] { 
					DocxExportProvider, XlsxExportProvider, 
					WordExportProvider, ExcelExportProvider, 
					MhtmlExportProvider,
					CsvExportProvider,
					BmpExportProvider, GifExportProvider, JpegExportProvider, PngExportProvider
				};
			}
		}

		/// <override/>
		public override bool IsGenerateAllowed()
		{
			return base.IsGenerateAllowed() && DocumentLocation != null;
		}

		/// <override/>
		public new void Generate()
		{
			base.Generate();
		}

		/// <override/>
		public new IAsyncActionWithProgress<double> GenerateAsyncEx()
		{
			return base.GenerateAsyncEx();
		}

		/// <override/>
		public new System.Threading.Tasks.Task GenerateAsync()
		{
			return base.GenerateAsync();
		}

		/// <override/>
		public new List<ParameterValidationError> ValidateParameters()
		{
			return base.ValidateParameters();
		}

		/// <override/>
		public new IAsyncOperationWithProgress<List<ParameterValidationError>, double> ValidateParametersAsyncEx()
		{
			return base.ValidateParametersAsyncEx();
		}

		/// <override/>
		public new System.Threading.Tasks.Task<List<ParameterValidationError>> ValidateParametersAsync()
		{
			return base.ValidateParametersAsync();
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override C1DocumentSourceContext GetContext()
		{
			// A context exists only while the session has an execution id. It records the server
			// and execution id, so SetContext can point DocumentLocation at that same session.
			if (m_reportSession == null || string.IsNullOrEmpty(m_reportSession.ExecutionID))
				return null;
			return new SSRSSessionContext(new SSRSSessionReportLocation(m_reportSession.ReportServer, this.m_reportSession.ExecutionID));
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetContext(C1DocumentSourceContext context)
		{
			// Casting null gives null, which clears DocumentLocation. A context of another type
			// throws InvalidCastException.
			SSRSSessionContext scxt = (SSRSSessionContext)context;
			if(scxt == null)
			{
				DocumentLocation = null;
				return;
			}
			DocumentLocation = scxt.SSRSSessionReportLocation;
		}

		/// <override/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override C1Page GetLoadedPage(int pageIndex)
		{
			// Lookup under the lock without fetching; a page not loaded yet returns null.
			lock (m_syncRoot)
			{
				if (m_pages == null)
					return null;
				C1Page p;
				m_pages.TryGetValue(pageIndex, out p);
				return p;
			}
		}

		/// <summary>
		/// Gets or sets language.
		/// </summary>
		[DefaultValue(null)]
		[C1Description("C1SSRSDocumentSource.Language", "Gets or sets language used in the SSRS session.")]
		public CultureInfo Language
		{
			get
			{
				return m_reportSession.Language;
			}
			set
			{
				m_reportSession.Language = value;
			}
		}

		/// <override/>
		public override C1DocumentSourceFeatures Features { get { return s_features; } }

		/// <override/>
		public override string DocumentName
		{
			get
			{
				// Returns the title set during generation, which is the report path, or null
				// before a document exists.
				if (m_document != null)
					return m_document.DocumentInfo.Title;
				return null;
			}
		}

		/// <override/>
		public override C1Document Document
		{
			get { return m_document; }
		}

		/// <summary>
		/// Gets the ReportSession corresponding to the current report.
		/// </summary>
		[Browsable(false)]
		public ReportSession ReportSession
		{
			get { return m_reportSession; }
		}

		/// <override/>
		public override System.Net.NetworkCredential Credential
		{
			get
			{
				return m_connectionOptions.Credential;
			}
			set
			{
				m_connectionOptions.Credential = value;
			}
		}
		#endregion Document properties & methods

		#region Document properties

		/// <override/>
		public override C1PageSettings PageSettings
		{
			get { return m_pageSettings; }
			set
			{
				// Assigning the same instance does nothing. Otherwise the change handler moves
				// from the old settings object to the new one, so only edits on the current object
				// mark the source dirty.
				if (object.ReferenceEquals(m_pageSettings, value))
					return;

				if (m_pageSettings != null)
				{
					m_pageSettings.PropertyChanged -= OnPropertyChanged;
				}

				m_pageSettings = value;
				if (m_pageSettings != null)
				{
					m_pageSettings.PropertyChanged += OnPropertyChanged;
				}

				Dirty = true;
			}
		}

		/// <summary>
		/// Gets or sets which report instance is required to export or show.
		/// </summary>
		[C1Category("SSRS")]
		[C1Description("C1SSRSDocumentSource.DocumentLocation", "Specifies location of the SSRS report.")]
		public SSRSReportLocationBase DocumentLocation
		{
			get { return m_documentLocation; }
			set
			{
				// Uses object.Equals, so assigning an equal location does not mark the source
				// dirty.
				if (object.Equals(m_documentLocation, value))
					return;
				m_documentLocation = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Specifies SSRS connection options
		/// </summary>
		[C1Category("SSRS")]
		[C1Description("C1SSRSDocumentSource.ConnectionOptions", "Specifies SSRS connection options.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ConnectionOptions ConnectionOptions { get { return m_connectionOptions; } }

		#endregion Document properties

		#region Misc 3
		/// <summary>
		/// Size and resource name of a shared button image. ResourceName is also the key under
		/// which the image is stored in a document's image dictionary.
		/// </summary>
		private class CachedImage
		{
			public C1.Interop.Size ImageSize;
			public string ResourceName;
			public GrapeCity.Documents.Drawing.IImage Image;
		}

		/// <summary>
		/// Base for the two page builders. It gives access to the owner's current document and
		/// lock, and adds shared button images to that document.
		/// </summary>
		private abstract class ImageCacheBase
		{
			public C1SSRSDocumentSource owner;

			/// <summary>
			/// Looks up the image by key; a missing key throws KeyNotFoundException. The image is
			/// added to the current document's dictionary the first time it is needed, so render
			/// images can refer to it by ResourceName. The check and the add both run under the
			/// page lock. Each generation creates a new document, so the images are added again for
			/// each document.
			/// </summary>
			protected CachedImage GetOrAddImage<TKey>(TKey key, Dictionary<TKey, CachedImage> images)
			{
				var img = images[key];

				lock (PageLock)
				{
					if (OwnerDocument.Dictionary[img.ResourceName] == null)
					{
						OwnerDocument.Dictionary.Add(new DictionaryImage(img.ResourceName, img.Image));
					}
				}
				return img;
			}

			protected object PageLock { get { return owner.m_syncRoot; } }

			protected C1Document OwnerDocument { get { return owner.m_document; } }
		}
		#endregion Misc 3

		/// <summary>
		/// Builds a paginated page. The EMF bytes become one RenderImage covering the whole page,
		/// placed in the first body section of the document, which is created on first use.
		/// </summary>
		private class PageBuilder : ImageCacheBase
		{
			public C1Page CreatePage(byte[] pageData, C1.Ssrs.PageLayout layout)
			{
				if (owner.IsDisposed)
					return null;

				C1Page page = new C1Page(owner.Document);
				// The layout is in millimetres, while page sizes and margins must be in the
				// document's measurement units.
				page.FullWidth = Unit.Convert(layout.PageWidth, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits);
				page.FullHeight = Unit.Convert(layout.PageHeight, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits);
				page.Margins = new C1.Interop.Thickness(
					Unit.Convert(layout.MarginLeft, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert(layout.MarginTop, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert(layout.MarginRight, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert(layout.MarginBottom, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits));

				RenderSection section;
				lock (PageLock)
				{
					// All paginated pages share section 0. The lock keeps two builders from both
					// finding no section and each adding one.
					if (OwnerDocument.Body.Sections.Count <= 0)
					{
						section = new RenderSection();
						OwnerDocument.Body.Sections.Add(section);
					}
					else
					{
						section = OwnerDocument.Body.Sections[0];
					}
				}

				RenderSectionFragment sectionFragment = new RenderSectionFragment(section);
				sectionFragment.Bounds = new C1.Interop.Rect(0, 0, page.FullWidth, page.FullHeight);
				page.Fragments.Add(sectionFragment);

				RenderImage image = new RenderImage();
				// The image position is given in millimetres, and the fragment bounds below give
				// the same full-page area in document units.
				image.Position = new C1Position(Unit.Zero, Unit.Zero, new Unit(layout.PageWidth, UnitTypeEnum.Mm), new Unit(layout.PageHeight, UnitTypeEnum.Mm));
				image.Image = Utils.IImageFromObjectProc(pageData);
				section.ChildObjects.Add(image);

				RenderImageFragment imageFragment = new RenderImageFragment(image);
				imageFragment.Bounds = new C1.Interop.Rect(0, 0, page.FullWidth, page.FullHeight);
				sectionFragment.ChildFragments.Add(imageFragment);

				return page;
			}
		}

		/// <summary>
		/// Parses one RPL page and builds the matching render objects and fragments, converting RPL
		/// styles, borders, images and actions. Each Create...Fragment method adds a new render
		/// object to its container's ChildObjects and a fragment to its ChildFragments, which keeps
		/// the object tree and the layout tree in step. Images shared within a page are cached in
		/// m_images by stream offset, and the cache is cleared at the start and end of each page.
		/// </summary>
		private class PageRenderer : ImageCacheBase, IDisposable
		{
			private class NamedImage
			{
				public string Name;
				public GrapeCity.Documents.Drawing.IImage Image;
			}

			/// <summary>
			/// Column and row grid of one tablix. Widths and heights come from the tablix
			/// structure, and offsets are running sums of them in the tablix's own coordinates.
			/// Cells index into these arrays by column and row and add up their spans.
			/// </summary>
			private struct TablixContext
			{
				public RenderAreaFragment Area;
				public Recs.Tablix Tablix;

				public float[] ColumnOffsets;
				public float[] ColumnWidths;
				public float[] RowOffsets;
				public float[] RowHeights;
			}

			/// <summary>
			/// Fixed alignments, chosen by background repeat type and by image sizing type;
			/// bpNoRepeat, imgAutoSize and imgClip are built from the same arguments.
			/// </summary>
			private static readonly ImageAlign bpRepeatImage = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, true, true);
			private static readonly ImageAlign bpRepeatX = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, true, false);
			private static readonly ImageAlign bpRepeatY = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, false, true);
			private static readonly ImageAlign bpNoRepeat = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, false, false);
			private static readonly ImageAlign imgAutoSize = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, false, false);
			private static readonly ImageAlign imgClip = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, false, false, false, false, false);
			private static readonly ImageAlign imgFit = new ImageAlign(ImageAlignHorzEnum.Center, ImageAlignVertEnum.Center, true, true, false, false, false);
			private static readonly ImageAlign imgFitProportional = new ImageAlign(ImageAlignHorzEnum.Center, ImageAlignVertEnum.Center, true, true, true, false, false);

			/// <summary>
			/// Server and execution id of the session that produced the page. ReadPage stores them,
			/// and ConvActionInfo puts them into drillthrough locations.
			/// </summary>
			private string m_serverHostName;
			private string m_executionId;
			/// <summary>
			/// Zero-based index of the page being read, used in item names and image names.
			/// </summary>
			private int m_pageNumber;
			private C1TextMeasurementContext m_measureContext;
			/// <summary>
			/// Images registered for the current page, keyed by their offset in the RPL stream.
			/// Later Shared references reuse the name registered at the first occurrence.
			/// </summary>
			private Dictionary<long, NamedImage> m_images = new Dictionary<long, NamedImage>();

			public PageRenderer()
			{
				m_measureContext = new C1TextMeasurementContext();
			}

			~PageRenderer()
			{
				// The finalizer passes false, which skips disposing the measurement context; only
				// Dispose() releases it.
				Dispose(false);
			}

			protected virtual void Dispose(bool isDisposing)
			{
				if (isDisposing && m_measureContext != null)
				{
					m_measureContext.Dispose();
					m_measureContext = null;
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Finds a child record of the given type. It throws C1RplImportException naming both
			/// record types when the child is absent or of another class, so callers never receive
			/// null. The two overloads differ only in the container type.
			/// </summary>
			private T GetChildRec<T>(RplContainerRec container, byte recType) where T : RplRec
			{
				T rpc = container.Children.FindByRecType(recType) as T;
				if (rpc == null)
					throw new C1RplImportException(Strings.ChildRecNotFound, container.RecType, recType);
				return rpc;
			}

			private T GetChildRec<T>(ReportElementBase container, byte recType) where T : RplRec
			{
				T rpc = container.Children.FindByRecType(recType) as T;
				if (rpc == null)
					throw new C1RplImportException(Strings.ChildRecNotFound, container.RecType, recType);
				return rpc;
			}

			#region Conv

			/// <summary>
			/// Converts an RPL measurement in millimetres to a rectangle in document units.
			/// </summary>
			private C1.Interop.Rect ConvMeasurementToC1Rect(Measurement measurement)
			{
				return new C1.Interop.Rect(
					Unit.Convert((double)measurement.Left, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert((double)measurement.Top, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert((double)measurement.Width, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
					Unit.Convert((double)measurement.Height, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits)
					);
			}

			/// <summary>
			/// Sets the fragment bounds in document units and the render object position in
			/// millimetres from the same measurement, so both trees describe the same area.
			/// </summary>
			private void ControlSetBoundsAndPosition(RenderObject ctrl, RenderFragment ctrlFrag, Measurement measurement)
			{
				ctrlFrag.Bounds = ConvMeasurementToC1Rect(measurement);
				ctrl.Position = new C1Position(
					new Unit((double)measurement.Left, UnitTypeEnum.Mm), new Unit((double)measurement.Top, UnitTypeEnum.Mm),
					new Unit((double)measurement.Width, UnitTypeEnum.Mm), new Unit((double)measurement.Height, UnitTypeEnum.Mm));
			}

			/// <summary>
			/// Only Italic is carried over; every other RPL font style becomes Normal.
			/// </summary>
			private static C1FontStyle ConvFontStyle(RplFontStyle rplFontStyle)
			{
				switch (rplFontStyle)
				{
					case RplFontStyle.Italic:
						return C1FontStyle.Italic;
					default:
						return C1FontStyle.Normal;
				}
			}

			/// <summary>
			/// Border styles not listed here fall back to Solid.
			/// </summary>
			private static DashStyle ConvBorderStyle(Recs.BorderStyle borStyle)
			{
				switch (borStyle)
				{
					case Recs.BorderStyle.None:
						return DashStyle.None;
					case Recs.BorderStyle.Dashed:
						return DashStyle.Dash;
					case Recs.BorderStyle.Dotted:
						return DashStyle.Dot;
					case Recs.BorderStyle.Solid:
						return DashStyle.Solid;
					default:
						return DashStyle.Solid;
				}
			}

			/// <summary>
			/// Heavy maps to Black and SemiBold to DemiBold; weights not listed become Normal.
			/// </summary>
			private static C1FontWeight ConvFontWeight(Recs.FontWeight fontWeight)
			{
				switch (fontWeight)
				{
					case Recs.FontWeight.Bold:
						return C1FontWeight.Bold;
					case Recs.FontWeight.ExtraBold:
						return C1FontWeight.ExtraBold;
					case Recs.FontWeight.ExtraLight:
						return C1FontWeight.ExtraLight;
					case Recs.FontWeight.Heavy:
						return C1FontWeight.Black;
					case Recs.FontWeight.Light:
						return C1FontWeight.Light;
					case Recs.FontWeight.Medium:
						return C1FontWeight.Medium;
					case Recs.FontWeight.SemiBold:
						return C1FontWeight.DemiBold;
					case Recs.FontWeight.Thin:
						return C1FontWeight.Thin;
					default:
						return C1FontWeight.Normal;
				}
			}

			/// <summary>
			/// Overline maps to None, as does any value not listed.
			/// </summary>
			private static C1TextDecoration ConvTextDecoration(Recs.TextDecoration textDecoration)
			{
				switch (textDecoration)
				{
					case Recs.TextDecoration.Underline:
						return C1TextDecoration.Underline;
					case Recs.TextDecoration.LineThrough:
						return C1TextDecoration.Strikeout;
					case Recs.TextDecoration.Overline:
						return C1TextDecoration.None;
					default:
						return C1TextDecoration.None;
				}
			}

			/// <summary>
			/// General alignment depends on the value type. Char, String, DateTime and Boolean
			/// values go near; any other type code goes far. Text with no alignment set keeps the
			/// style's own default, because ApplyStyle calls this only when an alignment value is
			/// present.
			/// </summary>
			private static AlignHorzEnum ConvTextAlign(Recs.TextAlign textAlign, Recs.TypeCode typeCode)
			{
				switch (textAlign)
				{
					case Recs.TextAlign.Center:
						return AlignHorzEnum.Center;
					case Recs.TextAlign.Right:
						return AlignHorzEnum.Far;
					case Recs.TextAlign.General:
						switch (typeCode)
						{
							case Recs.TypeCode.Char:
							case Recs.TypeCode.String:
							case Recs.TypeCode.DateTime:
							case Recs.TypeCode.Boolean:
								return AlignHorzEnum.Near;
							default:
								return AlignHorzEnum.Far;
						}
					default:
						return AlignHorzEnum.Near;
				}
			}

			private static AlignVertEnum ConvVerticalAlign(Recs.VerticalAlign textAlign)
			{
				switch (textAlign)
				{
					case Recs.VerticalAlign.Middle:
						return AlignVertEnum.Center;
					case Recs.VerticalAlign.Bottom:
						return AlignVertEnum.Bottom;
					default:
						return AlignVertEnum.Top;
				}
			}

			/// <summary>
			/// Vertical becomes right-to-left vertical text and Rotate270 becomes left-to-right
			/// vertical text; anything else stays horizontal.
			/// </summary>
			private static WritingMode ConvWritingMode(Recs.WritingMode wrmod)
			{
				switch (wrmod)
				{
					case Recs.WritingMode.Vertical:
						return WritingMode.VerticalRightToLeft;
					case Recs.WritingMode.Rotate270:
						return WritingMode.VerticalLeftToRight;
					default:
						return WritingMode.Horizontal;
				}
			}

			private static bool ConvDirection(Recs.Direction dir)
			{
				return dir == Recs.Direction.RTL;
			}

			/// <summary>
			/// Keeps the RPL unit in the returned Unit. A size type not listed throws
			/// ArgumentException.
			/// </summary>
			private static Unit ConvSizeToC1Unit(Recs.RplSize size)
			{
				switch (size.Type)
				{
					case Recs.RplSizeType.cm:
						return new Unit((double)size.Value, UnitTypeEnum.Cm);
					case Recs.RplSizeType.inch:
						return new Unit((double)size.Value, UnitTypeEnum.Inch);
					case Recs.RplSizeType.mm:
						return new Unit((double)size.Value, UnitTypeEnum.Mm);
					case Recs.RplSizeType.pc:
						return new Unit((double)size.Value, UnitTypeEnum.Pica);
					case Recs.RplSizeType.pt:
						return new Unit((double)size.Value, UnitTypeEnum.Point);
					default:
						throw new ArgumentException();
				}
			}

			/// <summary>
			/// Same units as ConvSizeToC1Unit, but converted to a plain number in the document's
			/// measurement units, as fragment geometry needs. A size type not listed throws
			/// ArgumentException.
			/// </summary>
			private double ConvRplSizeToDocsDouble(Recs.RplSize size)
			{
				switch (size.Type)
				{
					case Recs.RplSizeType.cm:
						return Unit.Convert((double)size.Value, UnitTypeEnum.Cm, OwnerDocument.MeasurementUnits);
					case Recs.RplSizeType.inch:
						return Unit.Convert((double)size.Value, UnitTypeEnum.Inch, OwnerDocument.MeasurementUnits);
					case Recs.RplSizeType.mm:
						return Unit.Convert((double)size.Value, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits);
					case Recs.RplSizeType.pc:
						return Unit.Convert((double)size.Value, UnitTypeEnum.Pica, OwnerDocument.MeasurementUnits);
					case Recs.RplSizeType.pt:
						return Unit.Convert((double)size.Value, UnitTypeEnum.Point, OwnerDocument.MeasurementUnits);
					default:
						throw new ArgumentException();
				}
			}

			/// <summary>
			/// Recursively copies the document map into outline nodes. Nodes with a unique name get
			/// a DOCUMENT_MAP_ link target that InternalGetLinkTargetPosition later resolves
			/// through the server; nodes without one are captions only.
			/// </summary>
			private static OutlineNode ConvStyleSheetElementToDocumentBookmark(ReportExecution.DocumentMapNode src)
			{
				OutlineNode dest = new OutlineNode();
				dest.Caption = src.Label;
				if (!String.IsNullOrEmpty(src.UniqueName))
				{
					dest.LinkTarget = new C1LinkTarget(null, DocumentMapLinkText + src.UniqueName);
				}
				if (src.Children != null && src.Children.Length > 0)
				{
					foreach (ReportExecution.DocumentMapNode childSrc in src.Children)
					{
						dest.Children.Add(ConvStyleSheetElementToDocumentBookmark(childSrc));
					}
				}
				return dest;
			}
			#endregion Conv

			/// <summary>
			/// Decodes the image bytes into an image, returning null when the properties or their
			/// bytes are missing.
			/// </summary>
			private GrapeCity.Documents.Drawing.IImage GetStyleImage(Recs.InlineSharedImageDataProperties styleImage)
			{
				if (styleImage == null)
					return null;

				byte[] data = styleImage.GetValue<byte[]>(2);
				if (data == null || data.Length == 0)
					return null;

				/*string*/
				styleImage.GetValue<string>(0);
				/*string*/
				styleImage.GetValue<string>(1);
				/*int*/
				styleImage.GetValue<int>(3);
				/*int*/
				styleImage.GetValue<int>(4);
				/*float*/
				styleImage.GetValue<float>(5);
				/*float*/
				styleImage.GetValue<float>(6);
				/*Recs.ImageRawFormat*/
				styleImage.GetValue<Recs.ImageRawFormat>(7);

				var result = Utils.IImageFromObjectProc(data);
				return result;
			}

			/// <summary>
			/// Registers an inline image under a name unique to the page and stream offset; page 1
			/// and offset 0x2A give "IMG_0001_0000002A". The image is added to the document
			/// dictionary under the page lock and cached by offset for later Shared references.
			/// Registering the same offset twice within one page throws from Dictionary.Add.
			/// </summary>
			private NamedImage GetStyleImage(Recs.InlineSharedImageDataProperties styleImage, long imageOffset)
			{
				var image = GetStyleImage(styleImage);
				if (image == null)
					return null;

				var result = new NamedImage();
				result.Image = image;
				result.Name = String.Format("IMG_{0:X4}_{1:X8}", m_pageNumber, imageOffset);
				m_images.Add(imageOffset, result);
				lock (PageLock)
				{
					OwnerDocument.Dictionary.Add(new DictionaryImage(result.Name, result.Image));
				}
				return result;
			}

			/// <summary>
			/// Resolves image data either to a direct image (non-shared data) or to a dictionary
			/// name (inline or shared data); both outputs stay null when nothing decodes. A Shared
			/// reference reuses the name already registered for its offset on this page. If none is
			/// registered yet, it registers the shared data, preferring the inline part when
			/// present.
			/// </summary>
			private void GetStyleImage(Recs.ImageDataProperties styleImage, out GrapeCity.Documents.Drawing.IImage bitmap, out string bitmapName)
			{
				bitmap = null;
				bitmapName = null;
				NamedImage id;
				switch (styleImage.ImagePropertiesType)
				{
					case 0 /*ImageDataProperties.ImageDataPropertiesType.Inline*/ :
						id = GetStyleImage(styleImage.InlineSharedImageDataProperties, styleImage.Offset);
						if (id == null)
							return;
						bitmapName = id.Name;
						break;
					case 1 /*ImageDataProperties.ImageDataPropertiesType.NonShared*/ :
						bitmap = GetStyleImage(styleImage.NonSharedImageDataProperties);
						break;
					case 2 /*ImageDataProperties.ImageDataPropertiesType.Shared*/ :
						if (m_images.TryGetValue(styleImage.UseSharedImageDataProperties.Offset, out id))
						{
							bitmapName = id.Name;
						}
						else
						{
							id = GetStyleImage(
								styleImage.SharedImageDataProperties.InlineSharedImageDataProperties == null ?
								styleImage.SharedImageDataProperties.NonSharedImageDataProperties
								: styleImage.SharedImageDataProperties.InlineSharedImageDataProperties
								,
								styleImage.SharedImageDataProperties.Offset);
							if (id == null)
								return;
							bitmapName = id.Name;
						}
						break;
				}
			}

			private void ApplyBorderSource(Line border, Recs.BorderStyle style, RplSize width, System.Drawing.Color color)
			{
				border.Style = ConvBorderStyle(style);
				border.Width = ConvRplSizeToDocsDouble(width);
				border.Color = color;
			}

			/// <summary>
			/// Combines the overall border style, width and color with per-side values, reading
			/// both the shared and the non-shared property sets. Each side starts from the overall
			/// value and is replaced by its own value when one is found. No border is set when all
			/// four styles are None or all four widths are zero. For example, overall Solid with
			/// left set to None gives a left line of DashStyle.None and three solid lines.
			/// </summary>
			private void ApplyBorders(StyleProps sharedProps, StyleProps nonSharedProps, Style renderStyle)
			{
				C1.Ssrs.RplReader.Recs.BorderStyle style = StyleProps.GetValue<C1.Ssrs.RplReader.Recs.BorderStyle>(sharedProps, nonSharedProps, 5, C1.Ssrs.RplReader.Recs.BorderStyle.None);
				C1.Ssrs.RplReader.Recs.BorderStyle
					styleBottom = style,
					styleRight = style,
					styleTop = style,
					styleLeft = style;
				styleLeft = StyleProps.GetValue<C1.Ssrs.RplReader.Recs.BorderStyle>(sharedProps, nonSharedProps, 6, styleLeft);
				styleTop = StyleProps.GetValue<C1.Ssrs.RplReader.Recs.BorderStyle>(sharedProps, nonSharedProps, 8, styleTop);
				styleRight = StyleProps.GetValue<C1.Ssrs.RplReader.Recs.BorderStyle>(sharedProps, nonSharedProps, 7, styleRight);
				styleBottom = StyleProps.GetValue<C1.Ssrs.RplReader.Recs.BorderStyle>(sharedProps, nonSharedProps, 9, styleBottom);

				if (styleBottom == C1.Ssrs.RplReader.Recs.BorderStyle.None &&
					styleLeft == C1.Ssrs.RplReader.Recs.BorderStyle.None &&
					styleRight == C1.Ssrs.RplReader.Recs.BorderStyle.None &&
					styleTop == C1.Ssrs.RplReader.Recs.BorderStyle.None)
					return;

				RplSize width = StyleProps.GetValue(sharedProps, nonSharedProps, 10, RplSize.Empty);
				RplSize widthBottom = width, widthLeft = width, widthRight = width, widthTop = width;
				widthLeft = StyleProps.GetValue(sharedProps, nonSharedProps, 11, widthLeft);
				widthTop = StyleProps.GetValue(sharedProps, nonSharedProps, 13, widthTop);
				widthRight = StyleProps.GetValue(sharedProps, nonSharedProps, 12, widthRight);
				widthBottom = StyleProps.GetValue(sharedProps, nonSharedProps, 14, widthBottom);

				if (widthBottom.IsZero() && widthLeft.IsZero() && widthRight.IsZero() && widthTop.IsZero())
					return;

				// Colors default to black when neither property set gives one.
				System.Drawing.Color color = StyleProps.GetValue<System.Drawing.Color>(sharedProps, nonSharedProps, 0, C1.Interop.C1Colors.Black);
				System.Drawing.Color
					colorBottom = color,
					colorLeft = color,
					colorRight = color,
					colorTop = color;
				colorLeft = StyleProps.GetValue<System.Drawing.Color>(sharedProps, nonSharedProps, 1, colorLeft);
				colorTop = StyleProps.GetValue<System.Drawing.Color>(sharedProps, nonSharedProps, 3, colorTop);
				colorRight = StyleProps.GetValue<System.Drawing.Color>(sharedProps, nonSharedProps, 2, colorRight);
				colorBottom = StyleProps.GetValue<System.Drawing.Color>(sharedProps, nonSharedProps, 4, colorBottom);

				Border bb = new Border();
				ApplyBorderSource(bb.Left, styleLeft, widthLeft, colorLeft);
				ApplyBorderSource(bb.Top, styleTop, widthTop, colorTop);
				ApplyBorderSource(bb.Right, styleRight, widthRight, colorRight);
				ApplyBorderSource(bb.Bottom, styleBottom, widthBottom, colorBottom);

				renderStyle.Borders = bb;
			}

			private void ApplyStyleProp(Style style, int paramID, RplSize rplSize)
			{
				if (rplSize.IsZero())
					return;
				style.SetValue(paramID, ConvSizeToC1Unit(rplSize));
			}

			/// <summary>
			/// Applies one property set to the render style. Each value is written only when
			/// present, so applying shared and then non-shared properties lets the non-shared set
			/// overwrite the shared one. Padding is set only when some side is non-zero, and font
			/// size is converted to points. The culture is built from the stored name; an unknown
			/// name throws CultureNotFoundException.
			/// </summary>
			private void ApplyStyle(StyleProps prop, Style style, Recs.TypeCode typeCode, bool isTextboxPart)
			{
				if (prop == null)
					return;

				RplSize
					paddingLeft = prop.GetValue<RplSize>(15),
					paddingTop = prop.GetValue<RplSize>(17),
					paddingRight = prop.GetValue<RplSize>(16),
					paddingBottom = prop.GetValue<RplSize>(18);
				if (!(paddingLeft.IsZero() && paddingTop.IsZero() && paddingRight.IsZero() && paddingBottom.IsZero()))
				{
					style.Padding = new C1.Interop.Thickness(
						ConvRplSizeToDocsDouble(paddingLeft),
						ConvRplSizeToDocsDouble(paddingTop),
						ConvRplSizeToDocsDouble(paddingRight),
						ConvRplSizeToDocsDouble(paddingBottom));
				}

				C1.Ssrs.RplReader.Recs.RplFontStyle fontStyle;
				if (prop.TryGetValue<RplFontStyle>(19, out fontStyle))
				{
					style.FontStyle = ConvFontStyle(fontStyle);
				}

				string fontFamily;
				if (prop.TryGetValue<string>(20, out fontFamily))
				{
					if (!String.IsNullOrEmpty(fontFamily))
						style.FontName = fontFamily;
				}

				RplSize fontSize;
				if (prop.TryGetValue<RplSize>(21, out fontSize))
				{
					style.FontSize = (float)ConvSizeToC1Unit(fontSize).Convert(UnitTypeEnum.Point);
				}

				C1.Ssrs.RplReader.Recs.FontWeight fontWeight;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.FontWeight>(22, out fontWeight))
				{
					style.FontWeight = ConvFontWeight(fontWeight);
				}

				C1.Ssrs.RplReader.Recs.TextDecoration textDecoration;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.TextDecoration>(24, out textDecoration))
				{
					style.TextDecoration = ConvTextDecoration(textDecoration);
				}

				C1.Ssrs.RplReader.Recs.TextAlign textAlign;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.TextAlign>(25, out textAlign))
				{
					style.TextAlignHorz = ConvTextAlign(textAlign, typeCode);
				}

				C1.Ssrs.RplReader.Recs.VerticalAlign vertAlign;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.VerticalAlign>(26, out vertAlign))
				{
					style.TextAlignVert = ConvVerticalAlign(vertAlign);
				}

				System.Drawing.Color foreColor;
				if (prop.TryGetValue<System.Drawing.Color>(27, out foreColor))
				{
					style.ForeColor = foreColor;
				}

				C1.Ssrs.RplReader.Recs.Direction direction;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.Direction>(29, out direction))
				{
					style.RightToLeft = ConvDirection(direction);
				}

				C1.Ssrs.RplReader.Recs.WritingMode wrmod;
				if (prop.TryGetValue<C1.Ssrs.RplReader.Recs.WritingMode>(30, out wrmod))
				{
					style.WritingMode = ConvWritingMode(wrmod);
				}

				string cultureS;
				if (prop.TryGetValue<string>(32, out cultureS))
				{
					style.Culture = new System.Globalization.CultureInfo(cultureS);
				}
				// A background image record sets either a direct image or a dictionary name. The
				// alignment comes from the repeat type, and any repeat type not listed uses
				// bpNoRepeat.
				Recs.BackgroundImage powerBi = prop.Children.FindByRecType(33) as Recs.BackgroundImage;
				if (powerBi != null && powerBi.ImageDataProperties != null)
				{
					GrapeCity.Documents.Drawing.IImage imgBitmap;
					string imgBitmapName;
					GetStyleImage(powerBi.ImageDataProperties, out imgBitmap, out imgBitmapName);
					if (imgBitmap != null)
					{
						style.BackgroundImage = imgBitmap;
					}
					else if (!String.IsNullOrEmpty(imgBitmapName))
					{
						style.BackgroundImageName = imgBitmapName;
					}

					switch (prop.GetValue<C1.Ssrs.RplReader.Recs.BackgroundRepeatType>(35))
					{
						case C1.Ssrs.RplReader.Recs.BackgroundRepeatType.Repeat:
							style.BackgroundImageAlign = bpRepeatImage;
							break;
						case C1.Ssrs.RplReader.Recs.BackgroundRepeatType.RepeatX:
							style.BackgroundImageAlign = bpRepeatX;
							break;
						case C1.Ssrs.RplReader.Recs.BackgroundRepeatType.RepeatY:
							style.BackgroundImageAlign = bpRepeatY;
							break;
						default:
							style.BackgroundImageAlign = bpNoRepeat;
							break;
					}
				}
				System.Drawing.Color backgroundColor;
				if (prop.TryGetValue<System.Drawing.Color>(34, out backgroundColor))
				{
					style.BackColor = backgroundColor;
				}
			}

			private void ApplyStyle(ReportItemProperties rip, Style style, C1.Ssrs.RplReader.Recs.TypeCode typeCode = Recs.TypeCode.String, bool isTextboxPart = false)
			{
				ApplyStyle(
					rip.GetSharedStyle(),
					rip.GetNonSharedStyle(),
					style,
					typeCode,
					isTextboxPart
					);
			}

			/// <summary>
			/// Shared properties are applied first and non-shared second, so non-shared values win.
			/// Borders are then computed once from both sets together.
			/// </summary>
			private void ApplyStyle(ElementStyle sharedStyle, ElementStyle nonSharedStyle, Style style, C1.Ssrs.RplReader.Recs.TypeCode typeCode = Recs.TypeCode.String, bool isTextboxPart = false)
			{
				StyleProps shared = null, nonShared = null;
				if (sharedStyle != null)
				{
					shared = sharedStyle.Props;
					ApplyStyle(shared, style, typeCode, isTextboxPart);
				}
				if (nonSharedStyle != null)
				{
					nonShared = nonSharedStyle.Props;
					ApplyStyle(nonShared, style, typeCode, isTextboxPart);
				}
				ApplyBorders(shared, nonShared, style);
			}

			/// <summary>
			/// A rectangle becomes a RenderArea. Its report item children are built recursively
			/// inside it, with measurements relative to the rectangle.
			/// </summary>
			private RenderFragment CreateControlFragment(Recs.Rectangle rplCtrl, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderArea ctrl = new RenderArea();

				RenderAreaFragment ctrlFragContainer = new RenderAreaFragment(ctrl);
				ControlSetBoundsAndPosition(ctrl, ctrlFragContainer, measurement);
				pageContainer.RenderObject.ChildObjects.Add(ctrl);
				pageContainer.ChildFragments.Add(ctrlFragContainer);

				if (rplCtrl.Properties != null)
				{
					ApplyStyle(rplCtrl.Properties, ctrl.Style);
					ctrl.ToolTip = rplCtrl.Properties.GetToolTip();
					ctrl.Name = BuildItemName(m_pageNumber, rplCtrl.Properties.UniqueName);
				}

				foreach (ChildInfo cinfo in rplCtrl.GetChildren(RplRec.c_ReportItems))
				{
					if (cinfo.Child is ReportItem)
						CreateReportItemFragment((ReportItem)cinfo.Child, cinfo.Measurement, ctrlFragContainer);
				}

				return ctrlFragContainer;
			}

			/// <summary>
			/// Turns the first action of an action info record into a link target, preferring
			/// drillthrough, then bookmark, then hyperlink. Later actions in the list are not
			/// considered, and null is returned when none applies. Drillthrough targets carry the
			/// current server and execution id, bookmarks get the BOOKMARK_LINK_ prefix, and
			/// hyperlinks become C1LinkTargetFile targets.
			/// </summary>
			private C1LinkTargetBase ConvActionInfo(ActionInfo rec)
			{
				if (rec == null)
					return null;
				ActionInfoContent ac = rec.Children.FindByRecType(2) as ActionInfoContent;
				if (ac == null)
					return null;
				if (ac.Items == null || ac.Items.Length == 0)
					return null;
				Recs.Action act = ac.Items[0];

				string drillThrough_ReportName = act.GetValue<string>(8);
				if (!String.IsNullOrEmpty(drillThrough_ReportName))
					return new C1LinkTarget(
						new SSRSOpenReportAction(new SSRSDrillthroughReportLocation(m_serverHostName, m_executionId, drillThrough_ReportName)),
						null);

				act = ac.Items[0];
				string bokmark = act.GetValue<string>(7);
				if (!String.IsNullOrEmpty(bokmark))
					return new C1LinkTarget(null, BookmarkLinkText + bokmark);

				string hyperLink = act.GetValue<string>(6);
				if (!String.IsNullOrEmpty(hyperLink))
					return new C1LinkTargetFile(hyperLink);

				return null;
			}

			/// <summary>
			/// Builds one paragraph of a text box from the bounds the caller gives. The style comes
			/// from the paragraph properties, and spacing before and after become top and bottom
			/// spacing. Then one text element is added per offset listed in the paragraph, looked
			/// up among the text runs collected from the box. Runs whose offset is missing, or that
			/// have no run properties, are skipped. Runs with empty text are skipped too, except a
			/// lone empty run.
			/// </summary>
			private RenderParagraphFragment CreateParagraphFragment(Recs.Paragraph rplPara, Dictionary<long, Recs.TextRun> rplTextRuns, RenderAreaFragment pageContainer, C1.Interop.Rect bounds)
			{
				RenderParagraph par = new RenderParagraph();
				pageContainer.RenderObject.ChildObjects.Add(par);
				RenderParagraphFragment parFragContainer = new RenderParagraphFragment(par);
				parFragContainer.Bounds = bounds;
				pageContainer.ChildFragments.Add(parFragContainer);

				RplRec parFrag = rplPara.Properties.GetChild(4);
				if (parFrag != null)
				{
					par.Name = BuildItemName(m_pageNumber, ((Recs.StringRec)parFrag).Value);
				}
				ApplyStyle(rplPara.Properties.GetSharedStyle(), rplPara.Properties.GetNonSharedStyle(), par.Style, Recs.TypeCode.String, true);
				RplSize spacingBefore = rplPara.Properties.GetValue(12, RplSize.Empty);
				RplSize spacingAfter = rplPara.Properties.GetValue(13, RplSize.Empty);
				if (!spacingBefore.IsZero() || !spacingAfter.IsZero())
				{
					par.Style.Spacing = new C1.Interop.Thickness(
						0,
						ConvRplSizeToDocsDouble(spacingBefore),
						0,
						ConvRplSizeToDocsDouble(spacingAfter));
				}

				if (rplPara.Offsets != null)
				{
					for (int ppindex = 0; ppindex < rplPara.Offsets.Length; ++ppindex)
					{
						Recs.TextRun textRun;
						if (rplTextRuns.TryGetValue(rplPara.Offsets[ppindex], out textRun))
						{
							// there must be a text run properties
							Recs.TextRunProperties tprp = textRun.Children.FindByRecType(15) as Recs.TextRunProperties;
							if (tprp != null)
							{
								string tr_text = tprp.GetValue<string>(10, null);
								if (String.IsNullOrEmpty(tr_text) && rplPara.Offsets.Length == 1)
								{
									// a paragraph with a single textrun that has no value: a space is used
									// so that the paragraph keeps its style and hyperlink.
									RenderParagraphText pt0 = new RenderParagraphText();
									pt0.Text = " ";
									par.Content.Add(pt0);

									ApplyStyle(tprp.GetSharedStyle(6), tprp.GetNonSharedStyle(6), pt0.Style, Recs.TypeCode.String, false);
									pt0.ToolTip = tprp.GetValue<string>(9, null);

									C1.Ssrs.RplReader.Recs.ActionInfo tp_act = tprp.GetChild(11) as C1.Ssrs.RplReader.Recs.ActionInfo;
									C1LinkTargetBase lnkTarget0 = ConvActionInfo(tp_act);
									if (lnkTarget0 == null)
									{
										// With a single offset, break just ends the loop once the
										// placeholder space has been added.
										break;
									}

									pt0.Hyperlink = new C1Hyperlink(lnkTarget0);
									break;
								}

								if (!String.IsNullOrEmpty(tr_text))
								{
									RenderParagraphText pt = new RenderParagraphText();
									pt.Text = tr_text;
									par.Content.Add(pt);

									ApplyStyle(tprp.GetSharedStyle(6), tprp.GetNonSharedStyle(6), pt.Style, Recs.TypeCode.String, true);
									pt.ToolTip = tprp.GetValue<string>(9, null);

									C1.Ssrs.RplReader.Recs.ActionInfo tp_act = tprp.GetChild(11) as C1.Ssrs.RplReader.Recs.ActionInfo;
									C1LinkTargetBase lnkTarget = ConvActionInfo(tp_act);
									if (lnkTarget != null)
										pt.Hyperlink = new C1Hyperlink(lnkTarget);
								}
							}
						}
					}
				}
				return parFragContainer;
			}

			/// <summary>
			/// Lays the paragraph's text out at the given width and returns the measured height in
			/// document units. A paragraph without text measures zero, and the multi-paragraph
			/// stacking then gives it no height.
			/// </summary>
			private double MeasureParagraphAutoHeight(RenderParagraphFragment parFragment, double width)
			{
				// only paragraphs with text can be resized
				if (!parFragment.HasText())
					return 0;

				C1TextLayout tl = m_measureContext.TextLayout;
				parFragment.BuildTextLayout(m_measureContext, tl, width, null, null, true, OwnerDocument.MeasurementUnits);
				tl.MeasureAutoSize();

				// spacing modifier - padding+borders
				var g = parFragment.RenderObject.Style.Spacing;

				return m_measureContext.FromPixelsY(tl.Height + g.Top + g.Bottom, OwnerDocument.MeasurementUnits);
			}

			/// <summary>
			/// Lays the text out at the given height and returns the measured width in document
			/// units, or zero when there is no text; used for vertical writing modes.
			/// </summary>
			private double MeasureParagraphAutoWidth(RenderParagraphFragment parFragment, double height)
			{
				// only paragraphs with text can be resized
				if (!parFragment.HasText())
					return 0;

				C1TextLayout tl = m_measureContext.TextLayout;
				parFragment.BuildTextLayout(m_measureContext, tl, null, height, null, true, OwnerDocument.MeasurementUnits);
				tl.MeasureAutoSize();

				return m_measureContext.FromPixelsY(tl.Width, OwnerDocument.MeasurementUnits);
			}

			/// <summary>
			/// Inner box of the fragment after removing padding, placed at 0,0 and so relative to
			/// the fragment itself.
			/// </summary>
			private C1.Interop.Rect GetFragmentBoundsWithoutPaddings(RenderFragment frag)
			{
				C1.Interop.Thickness pad = frag.RenderObject.Style.Padding;
				return new C1.Interop.Rect(
					0,
					0,
					frag.Bounds.Width - pad.Left - pad.Right,
					frag.Bounds.Height - pad.Top - pad.Bottom);
			}

			/// <summary>
			/// Builds a text box as a RenderArea and styles it with the value's type code, so
			/// General alignment follows the value type. A toggle image may be added at the
			/// top-left and a sort image at the top-right, each shrinking the rectangle left for
			/// text. Text comes from the plain value when there is one, otherwise from paragraph
			/// and text run records.
			/// </summary>
			private RenderFragment CreateRichTextBoxFragment(Recs.RichTextBox rplRtb, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderArea rtb = new RenderArea();
				pageContainer.RenderObject.ChildObjects.Add(rtb);

				RenderAreaFragment rtbFragContainer = new RenderAreaFragment(rtb);
				ControlSetBoundsAndPosition(rtb, rtbFragContainer, measurement);
				pageContainer.ChildFragments.Add(rtbFragContainer);

				string plainTextValue = null;
				Recs.TypeCode valueTypeCode = Recs.TypeCode.String;
				if (rplRtb.Properties != null)
				{
					plainTextValue = rplRtb.Properties.GetValue<string>(27, null);
					valueTypeCode = rplRtb.Properties.GetValue<Recs.TypeCode>(33, Recs.TypeCode.String);

					ApplyStyle(rplRtb.Properties, rtb.Style, valueTypeCode, false);
					rtb.ToolTip = rplRtb.Properties.GetToolTip();
					rtb.Name = BuildItemName(m_pageNumber, rplRtb.Properties.UniqueName);
				}
				var innerDestRect = GetFragmentBoundsWithoutPaddings(rtbFragContainer);

				// toggle image
				if (rplRtb.Properties.NonShared?.FindByRecType(32) is RplValueRec<ByteBool> sign && sign.Value == ByteBool.True)
				{
					CachedImage tid = GetOrAddImage(rplRtb.Properties.GetValue<Recs.ByteBool>(28, Recs.ByteBool.False), s_toggleImages);

					RenderImage ri = new RenderImage();
					ri.ImageName = tid.ResourceName;
					ri.Style.ImageAlign = C1.Document.ImageAlign.t;
					ri.Position = new C1Position(Unit.Zero, Unit.Zero, new Unit(tid.ImageSize.Width, UnitTypeEnum.Dip), new Unit(tid.ImageSize.Height, UnitTypeEnum.Dip));
					ri.Hyperlink = new C1Hyperlink(new C1LinkTarget(new SSRSToggleItemAction(rplRtb.Properties.UniqueName), null));
					rtb.ChildObjects.Add(ri);

					RenderImageFragment riFrag = new RenderImageFragment(ri);
					riFrag.Bounds = new C1.Interop.Rect(0, 0, tid.ImageSize.Width, tid.ImageSize.Height);
					rtbFragContainer.ChildFragments.Add(riFrag);

					innerDestRect.X += tid.ImageSize.Width;
					innerDestRect.Width -= tid.ImageSize.Width;
				}

				// sort image
				if (rplRtb.Properties.GetValue<Recs.ByteBool>(29, Recs.ByteBool.False) == Recs.ByteBool.True)
				{
					Recs.SortType sortType = rplRtb.Properties.GetValue<Recs.SortType>(30, Recs.SortType.None);
					CachedImage tid = GetOrAddImage(sortType, s_sortImages);

					RenderImage ri = new RenderImage();
					ri.ImageName = tid.ResourceName;
					ri.Style.ImageAlign = C1.Document.ImageAlign.t;
					ri.Position = new C1Position(new Unit(innerDestRect.Width - tid.ImageSize.Width, UnitTypeEnum.Dip), Unit.Zero, new Unit(tid.ImageSize.Width, UnitTypeEnum.Dip), new Unit(tid.ImageSize.Height, UnitTypeEnum.Dip));
					ReportExecution.SortDirectionEnum nextSortDirection;
					switch (sortType)
					{
						case Recs.SortType.Ascending:
							nextSortDirection = ReportExecution.SortDirectionEnum.Descending;
							break;
						case Recs.SortType.Descending:
							nextSortDirection = ReportExecution.SortDirectionEnum.Ascending;
							break;
						default:
							nextSortDirection = ReportExecution.SortDirectionEnum.Ascending;
							break;
					}
					ri.Hyperlink = new C1Hyperlink(new C1LinkTarget(new SSRSSortAction(rplRtb.Properties.UniqueName, nextSortDirection), null));
					rtb.ChildObjects.Add(ri);

					RenderImageFragment riFrag = new RenderImageFragment(ri);
					riFrag.Bounds = new C1.Interop.Rect(innerDestRect.Width - tid.ImageSize.Width, 0, tid.ImageSize.Width, tid.ImageSize.Height);
					rtbFragContainer.ChildFragments.Add(riFrag);

					innerDestRect.Width -= tid.ImageSize.Height;
				}

				if (String.IsNullOrEmpty(plainTextValue))
				{
					Dictionary<long, Recs.TextRun> textruns = new Dictionary<long, Recs.TextRun>();
					List<Recs.Paragraph> paragraphs = new List<Recs.Paragraph>();
					foreach (RplRec il in rplRtb.Children)
					{
						Recs.TextRun tr = il as Recs.TextRun;
						if (tr != null)
							textruns.Add(tr.Offset, tr);
						Recs.Paragraph tpar = il as Recs.Paragraph;
						if (tpar != null)
							paragraphs.Add(tpar);
					}
					if (paragraphs.Count > 0)
					{
						if (paragraphs.Count == 1)
						{
							// A single paragraph gets the whole inner rectangle with no measuring.
							CreateParagraphFragment(paragraphs[0], textruns, rtbFragContainer, innerDestRect);
						}
						else
						{
							switch (rtb.Style.WritingMode)
							{
								case WritingMode.Horizontal:
									{
										// Each paragraph starts where the previous one ends, with
										// its height measured from its text. With heights 4 and 6,
										// the second paragraph starts at y+4 and the third at
										// y+10.
										double y = innerDestRect.Y;
										foreach (Recs.Paragraph tpar in paragraphs)
										{
											RenderParagraphFragment frag = CreateParagraphFragment(tpar, textruns, rtbFragContainer, new C1.Interop.Rect(innerDestRect.X, y, innerDestRect.Width, 0));
											frag.Bounds = new C1.Interop.Rect(frag.Bounds.X, frag.Bounds.Y, frag.Bounds.Width, MeasureParagraphAutoHeight(frag, frag.Bounds.Width));
											y += frag.Bounds.Height;
										}
									}
									break;
								default:
									{
										// resize vertical fragments
										double x = innerDestRect.Right;
										foreach (Recs.Paragraph tpar in paragraphs)
										{
											RenderParagraphFragment frag = CreateParagraphFragment(tpar, textruns, rtbFragContainer, new C1.Interop.Rect(x, innerDestRect.Y, 0, innerDestRect.Height));
											double fragWidth = MeasureParagraphAutoWidth(frag, frag.Bounds.Height);
											frag.Bounds = new C1.Interop.Rect(x - fragWidth, frag.Bounds.Y, fragWidth, innerDestRect.Height);
											x -= fragWidth;
										}
									}
									break;
							}
						}
					}
				}
				else
				{
					// there is no child tags, use plain text
					RenderParagraph par = new RenderParagraph();
					RenderParagraphText pt = new RenderParagraphText();
					pt.Text = plainTextValue;
					par.Content.Add(pt);

					if (rplRtb.Properties != null)
					{
						C1.Ssrs.RplReader.Recs.ActionInfo parAct = rplRtb.Properties.GetChild(7) as C1.Ssrs.RplReader.Recs.ActionInfo;
						C1LinkTargetBase lnkTarget = ConvActionInfo(parAct);
						if (lnkTarget != null)
							par.Hyperlink = new C1Hyperlink(lnkTarget);
					}

					rtb.ChildObjects.Add(par);
					RenderParagraphFragment parFragContainer = new RenderParagraphFragment(par);
					parFragContainer.Bounds = innerDestRect;
					rtbFragContainer.ChildFragments.Add(parFragContainer);
				}

				return rtbFragContainer;
			}

			/// <summary>
			/// The picture comes from image data properties, and the sizing type picks the
			/// ImageAlign. A missing sizing type counts as AutoSize, and an unlisted one leaves the
			/// style's alignment as it was.
			/// </summary>
			private RenderFragment CreateImageFragment(Recs.Image rplImg, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderImage img = new RenderImage();
				pageContainer.RenderObject.ChildObjects.Add(img);

				RenderImageFragment imgFragContainer = new RenderImageFragment(img);
				ControlSetBoundsAndPosition(img, imgFragContainer, measurement);
				pageContainer.ChildFragments.Add(imgFragContainer);

				if (rplImg.Properties != null)
				{
					ApplyStyle(rplImg.Properties, img.Style);
					img.ToolTip = rplImg.Properties.GetToolTip();
					img.Name = BuildItemName(m_pageNumber, rplImg.Properties.UniqueName);

					ImageDataProperties imgdp = rplImg.Properties.GetChild(42) as ImageDataProperties;
					if (imgdp != null)
					{
						GrapeCity.Documents.Drawing.IImage styleImgBitmap;
						string styleImgBitmapName;
						GetStyleImage(imgdp, out styleImgBitmap, out styleImgBitmapName);

						if (styleImgBitmap != null)
						{
							img.Image = styleImgBitmap;
						}
						else if (!String.IsNullOrEmpty(styleImgBitmapName))
						{
							img.ImageName = styleImgBitmapName;
						}
					}

					Recs.SizingType sizingType = rplImg.Properties.GetValue<Recs.SizingType>(41, Recs.SizingType.AutoSize);
					switch (sizingType)
					{
						case Recs.SizingType.AutoSize:
							img.Style.ImageAlign = imgAutoSize;
							break;
						case Recs.SizingType.Clip:
							img.Style.ImageAlign = imgClip;
							break;
						case Recs.SizingType.Fit:
							img.Style.ImageAlign = imgFit;
							break;
						case Recs.SizingType.FitProportional:
							img.Style.ImageAlign = imgFitProportional;
							break;
					}
				}

				return imgFragContainer;
			}

			/// <summary>
			/// Also used for charts and gauge panels. The pre-rendered image bytes in the dynamic
			/// image data record become the image; when they are absent, only the styled empty
			/// image remains.
			/// </summary>
			private RenderImageFragment CreateMapFragment(Recs.ReportItem rplMap, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderImage img = new RenderImage();
				pageContainer.RenderObject.ChildObjects.Add(img);

				RenderImageFragment imgFragContainer = new RenderImageFragment(img);
				ControlSetBoundsAndPosition(img, imgFragContainer, measurement);
				pageContainer.ChildFragments.Add(imgFragContainer);

				if (rplMap.Properties != null)
				{
					ApplyStyle(rplMap.Properties, img.Style);
					img.ToolTip = rplMap.Properties.GetToolTip();
					img.Name = BuildItemName(m_pageNumber, rplMap.Properties.UniqueName);

					DynamicImageData imgd = rplMap.Properties.GetChild(39) as DynamicImageData;
					if (imgd != null && imgd.Data != null && imgd.Data.Length != 0)
					{
						GrapeCity.Documents.Drawing.IImage bmp = Utils.IImageFromObjectProc(imgd.Data);
						img.Image = bmp;
					}
				}
				return imgFragContainer;
			}

			/// <summary>
			/// Places a tablix cell's report item on the tablix grid. It reads the item id, column,
			/// spans and, when rowIndex is -1, the cell's own row. Missing items, negative indexes
			/// and non-positive spans return null. Spanned widths and heights are summed: with
			/// offsets [0,20,50] and widths [20,30,25], a cell at column 1 with span 2 gets Left 20
			/// and Width 55. Omit flags in the cell state clear the matching edge flags on the
			/// fragment.
			/// </summary>
			private RenderFragment CreateTablixCellFragment(Recs.TablixCellBase rplCell, int rowIndex, TablixContext zc)
			{
				long reportItemId = rplCell.GetValue<long>(4);
				if (reportItemId <= 0)
					return null;

				ReportItem ri;
				if (!zc.Tablix.ReportItems.TryGetValue(reportItemId, out ri))
					return null;

				int colIndex = rplCell.GetValue<int>(8);
				if (colIndex < 0)
					return null;
				if (rowIndex < 0)
				{
					rowIndex = rplCell.GetValue<int>(9);
					if (rowIndex < 0)
						return null;
				}

				int colSpan = rplCell.GetValue<int>(5);
				if (colSpan <= 0)
					return null;
				int rowSpan = rplCell.GetValue<int>(6);
				if (rowSpan <= 0)
					return null;

				// measurement
				Measurement cellMe = new Measurement();
				cellMe.Left = zc.ColumnOffsets[colIndex];
				cellMe.Top = zc.RowOffsets[rowIndex];
				cellMe.Width = 0;
				cellMe.Height = 0;

				for (int i = 0; i < colSpan; ++i)
					cellMe.Width = cellMe.Width + zc.ColumnWidths[colIndex + i];
				for (int j = 0; j < rowSpan; ++j)
					cellMe.Height = cellMe.Height + zc.RowHeights[rowIndex + j];

				RenderFragment cell = CreateReportItemFragment(ri, cellMe, zc.Area);
				if (cell == null)
					return null;

				Recs.ItemState cellState = rplCell.GetValue<Recs.ItemState>(13);
				cell.IsLeftEdge = (cellState & Recs.ItemState.OmitLeft) == 0;
				cell.IsTopEdge = (cellState & Recs.ItemState.OmitTop) == 0;
				cell.IsRightEdge = (cellState & Recs.ItemState.OmitRight) == 0;
				cell.IsBottomEdge = (cellState & Recs.ItemState.OmitBottom) == 0;

				return cell;
			}

			private RenderFragment CreateRowColumnHeaderFragment(Recs.TablixRowColumnHeader rplRowColumnHeader, TablixContext zc)
			{
				return CreateTablixCellFragment(rplRowColumnHeader, -1, zc);
			}

			private RenderFragment CreateBodyCellFragment(Recs.TablixBodyCell rplBodyCell, int rowIndex, TablixContext zc)
			{
				return CreateTablixCellFragment(rplBodyCell, rowIndex, zc);
			}

			/// <summary>
			/// Builds the tablix area and its grid, then walks the structure rows. Corners and row
			/// or column headers are placed directly; body row cells are found through their offset
			/// and placed at the body row's index. A name record on a header is held and given to
			/// the next body cell created, then cleared. A tablix without structure yields only the
			/// styled area.
			/// </summary>
			private RenderFragment CreateTablixFragment(Recs.ReportItem rplTablix, Measurement measurement, RenderContainerFragment pageContainer)
			{
				TablixContext tableInfo = new TablixContext();
				tableInfo.Tablix = (Recs.Tablix)rplTablix;

				RenderArea rtblx = new RenderArea();
				pageContainer.RenderObject.ChildObjects.Add(rtblx);
				tableInfo.Area = new RenderAreaFragment(rtblx);
				ControlSetBoundsAndPosition(rtblx, tableInfo.Area, measurement);
				pageContainer.ChildFragments.Add(tableInfo.Area);

				if (tableInfo.Tablix.Properties != null)
				{
					ApplyStyle(tableInfo.Tablix.Properties, rtblx.Style);
					rtblx.ToolTip = rplTablix.Properties.GetToolTip();
					rtblx.Name = BuildItemName(m_pageNumber, rplTablix.Properties.UniqueName);
				}
				if (tableInfo.Tablix.Structure == null)
					return tableInfo.Area;

				// set up column widths and positions
				if (tableInfo.Tablix.Structure.ColumnsWidths != null)
				{
					// Offsets are running sums of the earlier widths: widths [20,30,25] give
					// offsets [0,20,50], and the first offset is 0 from array initialisation. Rows
					// are handled the same way below.
					tableInfo.ColumnWidths = new float[tableInfo.Tablix.Structure.ColumnsWidths.Items.Length];
					tableInfo.ColumnOffsets = new float[tableInfo.Tablix.Structure.ColumnsWidths.Items.Length];
					for (int c = 0; c < tableInfo.ColumnWidths.Length; ++c)
					{
						tableInfo.ColumnWidths[c] = tableInfo.Tablix.Structure.ColumnsWidths.Items[c].Width;
						if (c > 0)
						{
							tableInfo.ColumnOffsets[c] = tableInfo.ColumnOffsets[c - 1] + tableInfo.ColumnWidths[c - 1];
						}
					}
				}
				else
				{
					tableInfo.ColumnWidths = new float[0];
					tableInfo.ColumnOffsets = new float[0];
				}

				// set up row heights and positions
				if (tableInfo.Tablix.Structure.RowHeights != null)
				{
					tableInfo.RowHeights = new float[tableInfo.Tablix.Structure.RowHeights.Items.Length];
					tableInfo.RowOffsets = new float[tableInfo.Tablix.Structure.RowHeights.Items.Length];
					for (int r = 0; r < tableInfo.RowHeights.Length; ++r)
					{
						tableInfo.RowHeights[r] = tableInfo.Tablix.Structure.RowHeights.Items[r].Height;
						if (r > 0)
						{
							tableInfo.RowOffsets[r] = tableInfo.RowOffsets[r - 1] + tableInfo.RowHeights[r - 1];
						}
					}
				}
				else
				{
					tableInfo.RowHeights = new float[0];
					tableInfo.RowOffsets = new float[0];
				}
				GetFragmentBoundsWithoutPaddings(tableInfo.Area);

				string sharedByRowName = null;

				for (int r = 0; r < tableInfo.Tablix.Structure.Rows.Count; ++r)
				{
					TablixRow trow = tableInfo.Tablix.Structure.Rows[r];

					for (int c = 0; c < trow.Children.Count; ++c)
					{
						// corner
						TablixCorner tcorner = trow.Children[c] as TablixCorner;
						if (tcorner != null)
						{
							CreateTablixCellFragment(tcorner, -1, tableInfo);
							continue;
						}

						// col header
						TablixRowColumnHeader trch = trow.Children[c] as TablixRowColumnHeader;
						if (trch != null)
						{
							CreateRowColumnHeaderFragment(trch, tableInfo);

							Recs.StringRec name = trch.Children.FindByRecType(11) as Recs.StringRec;
							if (name != null)
								sharedByRowName = name.Value;
							continue;
						}

						// body row
						{
							TablixBodyRowCells bodyrowcells = trow.Children[c] as TablixBodyRowCells;
							if (bodyrowcells != null)
							{
								TablixBodyRow bodyrow;
								if (tableInfo.Tablix.BodyRows.TryGetValue(bodyrowcells.Offset, out bodyrow))
								{
									foreach (TablixBodyCell tc in bodyrow.Cells)
									{
										RenderFragment tc_frag = CreateTablixCellFragment(tc, bodyrow.RowIndex, tableInfo);
										if (tc_frag != null)
										{
											if (sharedByRowName != null)
											{
												tc_frag.RenderObject.Name = BuildItemName(m_pageNumber, sharedByRowName);
												sharedByRowName = null;
											}
										}
									}
								}
							}
						}
					}
				}
				return tableInfo.Area;
			}

			/// <summary>
			/// Body element children of the subreport are built inside the subreport area, the same
			/// way as those of the page body.
			/// </summary>
			private RenderFragment CreateSubReportFragment(Recs.ReportItem rplSubRpt, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderArea subrep = new RenderArea();
				pageContainer.RenderObject.ChildObjects.Add(subrep);

				RenderAreaFragment subRepFragContainer = new RenderAreaFragment(subrep);
				ControlSetBoundsAndPosition(subrep, subRepFragContainer, measurement);
				pageContainer.ChildFragments.Add(subRepFragContainer);

				if (rplSubRpt.Properties != null)
				{
					ApplyStyle(rplSubRpt.Properties, subrep.Style);
					subrep.ToolTip = rplSubRpt.Properties.GetToolTip();
					subrep.Name = BuildItemName(m_pageNumber, rplSubRpt.Properties.UniqueName);
				}

				foreach (ChildInfo cinfo in rplSubRpt.GetChildren(new byte[] { 6 }))
				{
					Recs.BodyElement be = cinfo.Child as Recs.BodyElement;
					if (be != null)
						CreateBodyElementFragment(be, cinfo.Measurement, subRepFragContainer);
				}

				return subRepFragContainer;
			}

			/// <summary>
			/// Report items of any other type keep only their area, position and tooltip; no style
			/// or content is applied.
			/// </summary>
			private RenderFragment CreateGenericControlFragment(Recs.ReportItem rplGenCtrl, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderArea genCtrl = new RenderArea();
				pageContainer.RenderObject.ChildObjects.Add(genCtrl);

				RenderAreaFragment genCtrlFragContainer = new RenderAreaFragment(genCtrl);
				ControlSetBoundsAndPosition(genCtrl, genCtrlFragContainer, measurement);
				pageContainer.ChildFragments.Add(genCtrlFragContainer);

				if (rplGenCtrl.Properties != null)
				{
					genCtrl.ToolTip = rplGenCtrl.Properties.GetToolTip();
				}

				return genCtrlFragContainer;
			}

			/// <summary>
			/// Dispatches on the RPL item class. Maps, charts and gauge panels share
			/// CreateMapFragment, and anything unrecognised gets a plain area.
			/// </summary>
			private RenderFragment CreateReportItemFragment(ReportItem rplReportItem, Measurement measurement, RenderAreaFragment pageContainer)
			{
				RenderFragment rptFrag;

				if (rplReportItem is Recs.Rectangle)
					rptFrag = CreateControlFragment((Recs.Rectangle)rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.RichTextBox)
					rptFrag = CreateRichTextBoxFragment((Recs.RichTextBox)rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.Image)
					rptFrag = CreateImageFragment((Recs.Image)rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.Map)
					rptFrag = CreateMapFragment(rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.Chart)
					rptFrag = CreateMapFragment(rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.GaugePanel)
					rptFrag = CreateMapFragment(rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.Tablix)
					rptFrag = CreateTablixFragment((Recs.Tablix)rplReportItem, measurement, pageContainer);
				else if (rplReportItem is Recs.SubReport)
					rptFrag = CreateSubReportFragment((Recs.SubReport)rplReportItem, measurement, pageContainer);
				else
					rptFrag = CreateGenericControlFragment(rplReportItem, measurement, pageContainer);

				return rptFrag;
			}

			/// <summary>
			/// A body element becomes its own styled area, and its report items are positioned
			/// relative to that area.
			/// </summary>
			private void CreateBodyElementFragment(Recs.BodyElement rplBodyElement, Measurement measurement, RenderContainerFragment pageContainer)
			{
				RenderArea pageElementControl = new RenderArea();
				pageContainer.RenderObject.ChildObjects.Add(pageElementControl);
				RenderAreaFragment pageElementCtrlFragContainer = new RenderAreaFragment(pageElementControl);
				ControlSetBoundsAndPosition(pageElementControl, pageElementCtrlFragContainer, measurement);
				pageContainer.ChildFragments.Add(pageElementCtrlFragContainer);

				Recs.SectionElementProperties sectPropSrc = rplBodyElement.GetProperties();
				if (sectPropSrc != null)
				{
					ApplyStyle(sectPropSrc.GetSharedStyle(6), sectPropSrc.GetNonSharedStyle(6), pageElementControl.Style, Recs.TypeCode.String, false);
				}

				foreach (ChildInfo cinfo in rplBodyElement.GetChildren(RplRec.c_ReportItems))
				{
					ReportItem ri = cinfo.Child as ReportItem;
					if (ri != null)
						CreateReportItemFragment(ri, cinfo.Measurement, pageElementCtrlFragContainer);
				}
			}

			/// <summary>
			/// Used for page headers and footers. The given container is styled from the section
			/// properties, and its report items go directly into it, without an extra area.
			/// </summary>
			private void CreateSectionElementFragments(SectionElementBase rplSectElement, RenderAreaFragment pageContainer)
			{
				// setting borders
				Recs.SectionElementProperties sectPropSrc = rplSectElement.GetProperties();
				if (sectPropSrc != null)
				{
					ApplyStyle(sectPropSrc.GetSharedStyle(6), sectPropSrc.GetNonSharedStyle(6), pageContainer.RenderObject.Style, Recs.TypeCode.String, false);
				}

				foreach (ChildInfo cinfo in rplSectElement.GetChildren(RplRec.c_ReportItems))
				{
					ReportItem ri = cinfo.Child as ReportItem;
					if (ri != null)
						CreateReportItemFragment(ri, cinfo.Measurement, pageContainer);
				}
			}

			/// <summary>
			/// Builds a page from RPL content. Measurements are taken from the measurement list in
			/// the order body, header, footer, one for each element present. Page width is the
			/// largest right edge of the three, and page height is their sum. Header, body and
			/// footer are stacked in that order: header 10, body 200 and footer 15 mm give a 225 mm
			/// page with the body at y 10 and the footer at y 210.
			/// </summary>
			private C1Page CreatePage(PageContent_10_3 pageContent)
			{
				m_images.Clear();

				// getting page elements
				Recs.Page pageSrc = GetChildRec<Recs.Page>(pageContent, 1);
				Recs.Measurements mes = pageContent.Children.FindByRecType(16) as Measurements;

				int mes_index = 0;
				// body
				BodyAreaElement bodySrc = GetChildRec<BodyAreaElement>(pageContent, 20);
				Measurement mesBody = Measurement.Empty;
				if (bodySrc != null)
				{
					mesBody = mes.Items[mes_index];
					++mes_index;
				}
				// header
				PageHeaderElement headerSrc = pageSrc.Children.FindByRecType(4) as PageHeaderElement;
				Measurement mesHeader = Measurement.Empty;
				if (headerSrc != null)
				{
					mesHeader = mes.Items[mes_index];
					++mes_index;
				}
				// footer
				PageFooterElement footerSrc = pageSrc.Children.FindByRecType(5) as PageFooterElement;
				Measurement mesFooter = Measurement.Empty;
				if (footerSrc != null)
				{
					mesFooter = mes.Items[mes_index];
					++mes_index;
				}

				float wholeWidth = Math.Max(Math.Max(mesBody.Left + mesBody.Width, mesHeader.Left + mesHeader.Width), mesFooter.Left + mesFooter.Width);
				float wholeHeight = mesBody.Height + mesHeader.Height + mesFooter.Height;

				// page
				C1Page page = new C1Page(owner.Document);
				page.FullWidth = Unit.Convert(wholeWidth, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits);
				page.FullHeight = Unit.Convert(wholeHeight, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits);

				RenderSection section = new RenderSection();
				RenderSectionFragment sectionBodyContainer = new RenderSectionFragment(section);
				// Each RPL page adds its own section to the document body, whereas paginated mode
				// reuses section 0.
				OwnerDocument.Body.Sections.Add(section);

				// prop
				Recs.PageProperties prop = pageSrc.Children.FindByRecType(3) as Recs.PageProperties;
				if (prop != null)
				{
					// A page style record becomes a full-page watermark area on the section's
					// default layout, styled and bordered from that record alone.
					Recs.Style watermarkStyleSrc = prop.Children.FindByRecType(6) as Recs.Style;
					if (watermarkStyleSrc != null)
					{
						RenderArea watermarkPage = new RenderArea();
						watermarkPage.Position = new C1Position(Unit.Zero, Unit.Zero, new Unit(wholeWidth, UnitTypeEnum.Mm), new Unit(wholeHeight, UnitTypeEnum.Mm));
						section.PageLayouts.Default.Watermark = watermarkPage;

						RenderAreaFragment wpFragContainer = new RenderAreaFragment(watermarkPage);
						wpFragContainer.Bounds = new C1.Interop.Rect(0, 0, Unit.Convert(wholeWidth, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits), Unit.Convert(wholeHeight, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits));
						page.Fragments.Add(wpFragContainer);

						StyleProps toSp = watermarkStyleSrc.GetProps();

						ApplyStyle(toSp, watermarkPage.Style, Recs.TypeCode.String, false);
						ApplyBorders(toSp, null, watermarkPage.Style);
					}
				}

				double shift = 0;

				// header container
				if (headerSrc != null)
				{
					C1.Interop.Rect bounds = new C1.Interop.Rect(mesHeader.Left, shift, mesHeader.Width, mesHeader.Height);

					RenderArea pageHeader = new RenderArea();
					pageHeader.Position = new C1Position(
						new Unit(bounds.X, UnitTypeEnum.Mm),
						new Unit(bounds.Y, UnitTypeEnum.Mm),
						new Unit(bounds.Width, UnitTypeEnum.Mm),
						new Unit(bounds.Height, UnitTypeEnum.Mm));
					section.PageLayouts.Default.PageHeader = pageHeader;

					RenderAreaFragment phFragContainer = new RenderAreaFragment(pageHeader);
					phFragContainer.Bounds = new C1.Interop.Rect(
						Unit.Convert(bounds.Left, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Top, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Width, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Height, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits));
					page.Fragments.Add(phFragContainer);

					CreateSectionElementFragments(headerSrc, phFragContainer);
					// Advances the running vertical offset so the body starts below the header.
					shift += mesHeader.Height;
				}

				// body container
				if (bodySrc != null)
				{
					sectionBodyContainer.Bounds = new C1.Interop.Rect(
						Unit.Convert(mesBody.Left, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(shift, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(mesBody.Width, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(mesBody.Height, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits));
					foreach (ChildInfo cinfo in bodySrc.GetChildren(new byte[] { 6 }))
					{
						BodyElement be = cinfo.Child as BodyElement;
						if (be != null)
							CreateBodyElementFragment(be, cinfo.Measurement, sectionBodyContainer);
					}
					page.Fragments.Add(sectionBodyContainer);

					shift += mesBody.Height;
				}

				// footer container
				if (footerSrc != null)
				{
					C1.Interop.Rect bounds = new C1.Interop.Rect(mesFooter.Left, shift, mesFooter.Width, mesFooter.Height);

					RenderArea pageFooter = new RenderArea();
					pageFooter.Position = new C1Position(
						new Unit(bounds.X, UnitTypeEnum.Mm),
						new Unit(bounds.Y, UnitTypeEnum.Mm),
						new Unit(bounds.Width, UnitTypeEnum.Mm),
						new Unit(bounds.Height, UnitTypeEnum.Mm));
					section.PageLayouts.Default.PageFooter = pageFooter;

					RenderAreaFragment pfFragContainer = new RenderAreaFragment(pageFooter);
					pfFragContainer.Bounds = new C1.Interop.Rect(
						Unit.Convert(bounds.Left, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Top, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Width, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits),
						Unit.Convert(bounds.Height, UnitTypeEnum.Mm, OwnerDocument.MeasurementUnits));
					page.Fragments.Add(pfFragContainer);

					CreateSectionElementFragments(footerSrc, pfFragContainer);
				}

				// The image cache is cleared again, so offsets from this page cannot match images
				// on the next one.
				m_images.Clear();
				return page;
			}

			/// <summary>
			/// Parses the RPL bytes and builds a page. Only PageContent_10_3 content is handled,
			/// and other content throws NotSupportedException; a reader that returns no page causes
			/// ArgumentException. The server, execution id and page index are stored first, since
			/// links and names built while reading use them.
			/// </summary>
			public C1Page ReadPage(string serverHostName, string executionId, int pageIndex/* 0 based*/, byte[] pageData)
			{
				m_serverHostName = serverHostName;
				m_executionId = executionId;

				PageContentBase pageRaw;
				using (MemoryStream ms = new MemoryStream(pageData))
				{
					IReaderLog rpcl_log = null;
					RplReader rpcl = new RplReader(ms, rpcl_log);
					pageRaw = rpcl.ReadPage();
				}

				if (pageRaw == null)
					throw new ArgumentException();

				m_pageNumber = pageIndex;

				if (pageRaw is PageContent_10_3)
				{
					return CreatePage((PageContent_10_3)pageRaw);
				}
				else
				{
					throw new NotSupportedException();
				}
			}


			/// <summary>
			///     Walks the document map, adding outline nodes to the document.
			/// </summary>
			/// <param name="doc">The document source.</param>
			/// <param name="dmap">The document map root node.</param>
			public static void AddOutlines(C1SSRSDocumentSource doc, ReportExecution.DocumentMapNode dmap)
			{
				// Adds the whole document map as one root outline node, under the source's lock. A
				// null map adds nothing.
				if (dmap == null) return;

				lock (doc.m_syncRoot)
				{
					doc.Document.Outlines.Add(ConvStyleSheetElementToDocumentBookmark(dmap));
				}
			}
		}
	}
}
