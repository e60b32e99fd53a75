/*
 * Builds a text selection over rendered document pages and stores its joined text, its two
 * endpoints and per-fragment highlight data. Static factories choose the region (a whole page, the
 * whole document, two positions on one page, or two positions on different pages), create one
 * selector per page and feed it fragments through ForEachFragment or ForEachFragmentIn. For each
 * fragment, the selector's Process either passes itself to fragment.bwm when Matches holds, or
 * calls OnNoMatch. OnNoMatch rebuilds the region in that fragment's pixel space and passes the
 * selector to fragment.m_l. Text blocks and highlight data arrive through AddTextBlock and
 * AddHighlight. BuildText joins each page's blocks, and the factories join page texts with line
 * breaks into the stored text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using C1.Document;
using C1.Document.Util;
using C1.Interop;
using RenderFragment = C1.Document.RenderFragment;

/// <summary>
/// Instances come only from the static factories below, because the constructor is private; every
/// field is filled before a factory returns the range.
/// </summary>
class TextRange : C1.Document.C1DocumentRange
{
	/// <summary>
	/// Joined text computed once by the factory that built the range; GetText returns it as is.
	/// </summary>
	private string selText;
	/// <summary>
	/// Endpoints as the caller or the hit tests supplied them. FromPositions and FromSinglePage
	/// store them before any reordering, so GetPositions keeps the caller's order even when end
	/// comes first.
	/// </summary>
	private C1DocumentTextPosition start;
	private C1DocumentTextPosition end;
	/// <summary>
	/// Maps a fragment to the data its selector passed to AddHighlight; Dictionary.Add throws if
	/// one fragment gets data twice within one range.
	/// </summary>
	private Dictionary<RenderFragment, object> selHighlights = new Dictionary<RenderFragment, object>();

	private TextRange()
	{
	}

	public override object GetFragmentRange(RenderFragment fragment)
	{
		object result;
		// A fragment that never got highlight data yields null, the default that TryGetValue
		// leaves in result.
		selHighlights.TryGetValue(fragment, out result);
		return result;
	}

	public override string GetText()
	{
		return selText;
	}

	public override void GetPositions(out C1DocumentTextPosition start, out C1DocumentTextPosition end)
	{
		start = this.start;
		end = this.end;
	}

	/// <summary>
	/// Appends the text plus a line break, so every non-empty page text ends in a break; null or
	/// empty text adds nothing, not even a blank line.
	/// </summary>
	static void AppendNewLine(string text, StringBuilder sb)
	{
		if (string.IsNullOrEmpty(text))
			return;
		sb.Append(text);
		sb.Append(Environment.NewLine);
	}

	/// <summary>
	/// Selects the whole of one page. Start comes from hit-testing Utils.ZeroPoint and end from the
	/// page's far corner (FullWidth, FullHeight); if either hit gives no text position, the result
	/// is null.
	/// </summary>
	public static TextRange FromPage(IC1TextMeasurementContext context, C1Page page)
	{
		var start = page.HitTest(context, Utils.ZeroPoint).TextPosition;
		if (start == null)
			return null;
		var end = page.HitTest(context, new Point(page.FullWidth, page.FullHeight)).TextPosition;
		if (end == null)
			return null;

		var r = new TextRange();
		r.start = start;
		r.end = end;

		// FullSelector accepts every fragment, so the page's full text is collected without region
		// tests; the measurement units come from the start fragment's document.
		using (var builder = new FullSelector(r, context, start.RenderFragment.Document.MeasurementUnits))
		{
			page.ForEachFragment<FragmentVisitor>(builder.Process);
			r.selText = builder.BuildText();
		}

		return r;
	}

	/// <summary>
	/// Selects the whole document. A forward scan finds the first page whose Utils.ZeroPoint hit
	/// gives a text position, and a backward scan finds the last page whose far-corner hit does; if
	/// either scan finds none, the result is null.
	/// </summary>
	public static TextRange FromSource(IC1TextMeasurementContext context, C1DocumentSource document)
	{
		int pageCount = document.PageCount;
		C1DocumentTextPosition start = null;
		// The start == null condition stops the scan at the first page that yields a position.
		for (int i = 0; i < pageCount && start == null; i++)
			start = document.GetPage(i).HitTest(context, Utils.ZeroPoint).TextPosition;
		if (start == null)
			return null;

		C1DocumentTextPosition end = null;
		for (int i = pageCount - 1; i >= 0 && end == null; i--)
		{
			var page = document.GetPage(i);
			end = page.HitTest(context, new Point(page.FullWidth, page.FullHeight)).TextPosition;
		}
		if (end == null)
			return null;

		var r = new TextRange();
		r.start = start;
		r.end = end;

		var sbText = new System.Text.StringBuilder();
		// Every page from start's page to end's page inclusive is read with its own FullSelector.
		// Example: start on page 1 and end on page 3 give three passes and the text p1, break, p2,
		// break, p3, break; a page with empty text adds no line.
		for (int pageIndex = start.RenderFragment.Page.PageIndex; pageIndex <= end.RenderFragment.Page.PageIndex; pageIndex++)
		{
			using (var builder = new FullSelector(r, context, start.RenderFragment.Document.MeasurementUnits))
			{
				document.GetPage(pageIndex).ForEachFragment<FragmentVisitor>(builder.Process);
				AppendNewLine(builder.BuildText(), sbText);
			}
		}
		r.selText = sbText.ToString();
		return r;
	}

	/// <summary>
	/// Builds a range between two positions. On one page it defers to FromSinglePage. Across pages
	/// it takes the start page from the start caret down, every page in between whole, and the end
	/// page from its top to the end caret.
	/// </summary>
	public static TextRange FromPositions(C1DocumentTextPosition start, C1DocumentTextPosition end, IC1TextMeasurementContext context, C1DocumentSource docsrc)
	{
		TextRange r;
		if (start.RenderFragment.Page != end.RenderFragment.Page)
		{
			r = new TextRange();
			r.start = start;
			r.end = end;

			var units = start.RenderFragment.Document.MeasurementUnits;
			// When start lies on the later page, both locals go to Utils.Swap so the code below
			// treats start as the earlier page; r already holds the caller's order.
			if (start.RenderFragment.Page.PageIndex > end.RenderFragment.Page.PageIndex)
				Utils.Swap(ref start, ref end);
			var startBounds = start.PageCoords.GetBounds();
			var endBounds = end.PageCoords.GetBounds();

			// TopRangeBounds holds only the start caret's top-left corner and bottom, which
			// TopRangeSelector uses for the first page's region.
			var stackedStart = new TopRangeSelector.TopRangeBounds
			{
				StartPoint = new Point(startBounds.Left, startBounds.Top),
				StartBottom = startBounds.Bottom
			};
			var sb = new System.Text.StringBuilder();
			using (var builder = new TopRangeSelector(r, context, units, stackedStart))
			{
				var page = start.RenderFragment.Page;
				// Only the strip from the caret's top to the page bottom is visited. Example:
				// caret top 300 on a page whose FullHeight is 800 gives area Y 300 and height 500,
				// across the full width.
				Rect area = new Rect();
				area.Y = startBounds.Y;
				area.Height = page.FullHeight - startBounds.Y;
				area.X = 0;
				area.Width = page.FullWidth;
				page.ForEachFragmentIn<FragmentVisitor>(area, builder.Process);
				AppendNewLine(builder.BuildText(), sb);
			}

			// Pages strictly between the two are taken whole; the loop runs zero times when the
			// two pages are adjacent.
			for (int i = start.RenderFragment.Page.PageIndex + 1; i <= end.RenderFragment.Page.PageIndex - 1; i++)
			{
				using (var builder = new FullSelector(r, context, units))
				{
					var page = docsrc.GetPage(i);
					page.ForEachFragment<FragmentVisitor>(builder.Process);
					AppendNewLine(builder.BuildText(), sb);
				}
			}

			// Here the StartPoint and StartBottom fields carry the end caret, because the bounds
			// for the last page are measured against that caret.
			var stackedEnd = new BottomRangeSelector.BottomRangeBounds
			{
				StartPoint = new Point(endBounds.Left, endBounds.Top),
				StartBottom = endBounds.Bottom
			};
			using (var builder = new BottomRangeSelector(r, context, units, stackedEnd))
			{
				var page = end.RenderFragment.Page;
				// The area runs from the page top to the end caret's bottom; for example, a caret
				// bottom of 120 gives Y 0 and height 120.
				Rect area = new Rect();
				area.Y = 0;
				area.Height = endBounds.Bottom;
				area.X = 0;
				area.Width = page.FullWidth;
				page.ForEachFragmentIn<FragmentVisitor>(area, builder.Process);
				AppendNewLine(builder.BuildText(), sb);
			}

			r.selText = sb.ToString();
		}
		else
		{
			r = FromSinglePage(start, end, context);
		}
		return r;
	}

	/// <summary>
	/// Selects between two positions treated as lying on start's page; the page and the units are
	/// both taken from start.
	/// </summary>
	public static TextRange FromSinglePage(C1DocumentTextPosition start, C1DocumentTextPosition end, IC1TextMeasurementContext context)
	{
		var r = new TextRange();
		r.start = start;
		r.end = end;

		var units = start.RenderFragment.Document.MeasurementUnits;
		var page = start.RenderFragment.Page;
		var startBounds = start.PageCoords.GetBounds();
		var endBounds = end.PageCoords.GetBounds();

		// When the two carets' vertical spans pass FC.AreIntersecting, the selection is the single
		// rectangle spanning both carets.
		if (FC.AreIntersecting(startBounds.Top, startBounds.Bottom, endBounds.Top, endBounds.Bottom))
		{
			// Example: a start caret with left 50, right 51, top 10 and bottom 22, and an end
			// caret with left 80, right 81, top 12 and bottom 24, give X 50, Y 10, width 31 and
			// height 14.
			var area = new Rect
			{
				Y = Math.Min(startBounds.Top, endBounds.Top),
				Height = Math.Max(startBounds.Bottom, endBounds.Bottom) - Math.Min(startBounds.Top, endBounds.Top),
				X = Math.Min(startBounds.Left, endBounds.Left),
				Width = Math.Max(startBounds.Right, endBounds.Right) - Math.Min(startBounds.Left, endBounds.Left),
			};
			using (var builder = new RectSelector(r, context, units, area))
			{
				page.ForEachFragmentIn<FragmentVisitor>(area, builder.Process);
				r.selText = builder.BuildText();
			}
		}
		else // handle stacked
		{
			// Only the bounds are swapped, so the upper caret opens the slanted region; r keeps
			// the caller's start and end.
			if (startBounds.Top > endBounds.Top)
				Utils.Swap(ref startBounds, ref endBounds);

			var line = new SlantedRangeSelector.SlantedRangeBounds
			{
				StartPoint = new Point(startBounds.Left, startBounds.Top),
				StartBottom = startBounds.Bottom,
				EndPoint = new Point(endBounds.Left, endBounds.Top),
				EndBottom = endBounds.Bottom
			};
			using (var builder = new SlantedRangeSelector(r, context, units, line))
			{
				var startY = startBounds.Top;
				// Fragments are visited across the page's full Bounds width, from the upper
				// caret's top to the lower caret's bottom; for example, top 100 and bottom 160
				// give a band 60 high.
				var area = new Rect(page.Bounds.Left, startY, page.Bounds.Width, endBounds.Bottom - startY);
				page.ForEachFragmentIn<FragmentVisitor>(area, builder.Process);
				r.selText = builder.BuildText();
			}
		}
		return r;
	}

	/// <summary>
	/// Holds the state of one pass over one page: the current fragment, its origin and pixel size,
	/// and the text blocks found. Subclasses supply Matches, which tests a whole fragment in
	/// document units, and the pixel-space tests that OnNoMatch prepares before calling
	/// fragment.m_l.
	/// </summary>
	private abstract class SelectorBase : IDisposable, IC1TextSelectionBuilder
	{
		public TextRange owner;
		public IC1TextMeasurementContext measurementContext;
		public UnitTypeEnum units;
		public FragmentVisitor fragment;
		/// <summary>
		/// Set by Process for each fragment and exposed through FragmentSizePx.
		/// </summary>
		protected Size fragmentSize;
		/// <summary>
		/// Origin of the current fragment in document units, as computed by Process; AddTextBlock
		/// and each OnNoMatch use it to convert between fragment-relative and outer positions.
		/// </summary>
		public Point offset;

		protected abstract void OnNoMatch();
		protected abstract bool Matches(Rect fragment_rectpt);
		public abstract bool ContainsChar(Rect rectPx);
		public abstract bool Contains(ref C1TextBlockCoords wordCoords);
		public abstract bool IntersectsWith(ref C1TextBlockCoords coords);
		public abstract bool ContainsRect(Rect rectPx);
		public abstract bool IntersectsRect(Rect rectPx);

		public SelectorBase(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit)
		{
			this.owner = r;
			this.measurementContext = context;
			this.units = unit;
		}
		public void Dispose()
		{
		}
		protected ItemList<TextBlockItem> textBlocks = new ItemList<TextBlockItem>();
		/// <summary>
		/// Converts the pixel rectangle to document units with FromPixels, then adds the current
		/// fragment's offset, so blocks from different fragments share one coordinate frame.
		/// </summary>
		public void AddTextBlock(string text, Rect rect)
		{
			Rect pts = this.measurementContext.FromPixels(rect, units);
			pts.X += offset.X;
			pts.Y += offset.Y;
			textBlocks.Add(new TextBlockItem { Text = text, area = pts });
		}
		/// <summary>
		/// Keys the data on the current fragment's ped, so it ties to whichever fragment Process
		/// last received.
		/// </summary>
		public void AddHighlight(object data)
		{
			owner.selHighlights.Add(fragment.ped, data);
		}
		/// <summary>
		/// Called once per fragment by the page walk. It adds (x, y) to the content bounds, records
		/// the size and offset, then either passes the selector to fragment.bwm when Matches holds
		/// or calls OnNoMatch; it returns true in both cases.
		/// </summary>
		public bool Process(FragmentVisitor fragment, double x, double y)
		{
			this.fragment = fragment;
			Rect b = fragment.ped.GetContentBounds();
			b.X += x;
			b.Y += y;
			// Width and height are converted separately, through ToPixelsX and ToPixelsY.
			this.fragmentSize = new Size(this.measurementContext.ToPixelsX(b.Width, this.units), this.measurementContext.ToPixelsY(b.Height, this.units));
			this.offset = new Point(b.X, b.Y);
			bool intersects = Matches(b);
			if (intersects)
			{
				fragment.bwm(this);
				return true;
			}
			OnNoMatch();
			return true;
		}
		/// <summary>
		/// Joins the blocks in list order after m_a runs on the list: a block flagged isVisible is
		/// followed by a line break, and any other block by a space. Example: blocks A (isVisible),
		/// B (not) and C give A, break, then "B C". With no blocks the result is empty.
		/// </summary>
		public string BuildText()
		{
			if (textBlocks.Count <= 0)
				return string.Empty;
			textBlocks.m_a();
			var sb = new System.Text.StringBuilder(textBlocks[0].Text);
			for (int i = 1; i < textBlocks.Count; i++)
			{
				if (textBlocks[i - 1].isVisible)
					sb.Append(Environment.NewLine);
				else
					sb.Append(" ");
				sb.Append(textBlocks[i].Text);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Explicit interface members expose the current fragment's pixel size and the measurement
		/// context to whatever receives the selector.
		/// </summary>
		Size IC1TextSelectionBuilder.FragmentSizePx { get { return this.fragmentSize; } }
		IC1TextMeasurementContext IC1TextSelectionBuilder.TextMeasurementContext { get { return this.measurementContext; } }

		/// <summary>
		/// RegionHit supplies area and isVisible; Text is the block's string.
		/// </summary>
		protected class TextBlockItem : RegionHit
		{
			public string Text;
		}
	}

	/// <summary>
	/// Selects an axis-aligned rectangle given in document units.
	/// </summary>
	private class RectSelector : SelectorBase
	{
		public Rect selectionRect;
		public Rect pixelRect;
		public RectSelector(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit, Rect area) : base(r, context, unit)
		{
			this.selectionRect = area;
		}
		/// <summary>
		/// Rebuilds the selection in the fragment's pixel space before m_l runs: it subtracts the
		/// fragment offset, then scales. Example: selection X 120 with a fragment at X 100 gives
		/// ToPixelsX(20) as the left edge.
		/// </summary>
		protected override void OnNoMatch()
		{
			pixelRect = new Rect(
				measurementContext.ToPixelsX(selectionRect.X - offset.X, units),
				measurementContext.ToPixelsY(selectionRect.Y - offset.Y, units),
				measurementContext.ToPixelsX(selectionRect.Width, units),
				measurementContext.ToPixelsY(selectionRect.Height, units));
			this.fragment.m_l(this);
		}
		protected override bool Matches(Rect pt)
		{
			return FC.Contains(selectionRect, pt);
		}
		/// <summary>
		/// A character is tested with FC.Contains on the horizontal edges but FC.AreIntersecting on
		/// the vertical ones, so the two axes use different tests.
		/// </summary>
		public override bool ContainsChar(Rect rectPx)
		{
			return FC.Contains(pixelRect.Left, pixelRect.Right, rectPx.Left, rectPx.Right) && FC.AreIntersecting(pixelRect.Top, pixelRect.Bottom, rectPx.Top, rectPx.Bottom);
		}
		public override bool Contains(ref C1TextBlockCoords wordCoords)
		{
			// All four word corners must pass FC.Contains against pixelRect.
			return FC.Contains(pixelRect, wordCoords.TL) && FC.Contains(pixelRect, wordCoords.TR) && FC.Contains(pixelRect, wordCoords.BR) && FC.Contains(pixelRect, wordCoords.BL);
		}
		public override bool IntersectsWith(ref C1TextBlockCoords coords)
		{
			return FC.IntersectsWith(pixelRect, ref coords);
		}
		public override bool ContainsRect(Rect rectPx)
		{
			return FC.Contains(pixelRect, rectPx);
		}
		public override bool IntersectsRect(Rect rectPx)
		{
			return FC.AreIntersecting(pixelRect, rectPx);
		}
	}

	/// <summary>
	/// Selects from an upper caret to a lower caret on one page.
	/// </summary>
	private class SlantedRangeSelector : SelectorBase
	{
		public SlantedRangeBounds startBounds;
		public SlantedRangeBounds shiftedBounds;
		public SlantedRangeSelector(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit, SlantedRangeBounds line) : base(r, context, unit)
		{
			this.startBounds = line;
		}
		/// <summary>
		/// The whole-fragment test uses the unshifted bounds in document units, the same units as
		/// the fragment rectangle built by Process.
		/// </summary>
		protected override bool Matches(Rect fragment_rectpt)
		{
			return this.startBounds.ContainsRect(fragment_rectpt);
		}
		protected override void OnNoMatch()
		{
			// The bounds are a struct, so this assignment copies them; shifting and scaling the
			// copy leaves startBounds in document units for the next fragment. Shift must come
			// before the scaling because offset is in document units, not pixels.
			this.shiftedBounds = startBounds;
			this.shiftedBounds.Shift(-this.offset.X, -this.offset.Y);
			this.shiftedBounds.ScaleToPixels(this.measurementContext, this.units);
			this.fragment.m_l(this);
		}
		public override bool ContainsChar(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRect(rectPx);
		}
		public override bool Contains(ref C1TextBlockCoords wordCoords)
		{
			return this.shiftedBounds.ContainsAllCorners(ref wordCoords);
		}
		public override bool IntersectsWith(ref C1TextBlockCoords coords)
		{
			return this.shiftedBounds.SidesDiffer(ref coords);
		}
		public override bool ContainsRect(Rect rectPx)
		{
			return this.shiftedBounds.ContainsRect(rectPx);
		}
		public override bool IntersectsRect(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRectBelow(rectPx);
		}

		/// <summary>
		/// StartPoint and EndPoint are the carets' top-left corners, and StartBottom and EndBottom
		/// are their bottoms; they are in document units at first, and in fragment pixels after
		/// Shift and ScaleToPixels.
		/// </summary>
		public struct SlantedRangeBounds
		{
			public Point StartPoint;
			public double StartBottom;
			public Point EndPoint;
			public double EndBottom;

			/// <summary>
			/// Classifies a point as 0, 1 or 2: 0 from the tests against the start caret, 1 from
			/// the tests against the end caret, and 2 when none applies. The tests run in that
			/// order, so an earlier class wins.
			/// </summary>
			int GetLine(Point pt)
			{
				if (FC.L(pt.Y, StartPoint.Y))
					return 0;

				if (FC.L(pt.Y, this.StartBottom) && FC.L(pt.X, StartPoint.X))
					return 0;

				if (FC.LEQ(pt.Y, this.EndPoint.Y))
					return 1;

				if (FC.LEQ(pt.Y, this.EndBottom) && FC.LEQ(pt.X, this.EndPoint.X))
					return 1;

				return 2;
			}
			/// <summary>
			/// Three alternatives built from FC tests: one on the start caret's row and
			/// StartPoint.X, one on the end caret's row and EndPoint.X, and one on the band from
			/// StartBottom to EndPoint.Y.
			/// </summary>
			public bool IntersectsRect(Rect rect)
			{
				if (FC.AreIntersecting(StartPoint.Y, this.StartBottom, rect.Top, rect.Bottom) && FC.GEQ(rect.Left, StartPoint.X))
					return true;

				if (FC.AreIntersecting(this.EndPoint.Y, this.EndBottom, rect.Top, rect.Bottom) && FC.LEQ(rect.Right, this.EndPoint.X))
					return true;

				return FC.GEQ(rect.Y, this.StartBottom) && FC.LEQ(rect.Bottom, this.EndPoint.Y);
			}
			public bool ContainsPoint(Point pt)
			{
				if (FC.GEQ(pt.Y, StartPoint.Y) && FC.LEQ(pt.Y, this.EndPoint.Y) && FC.GEQ(pt.X, StartPoint.X))
					return true;

				if (FC.GEQ(pt.Y, this.StartBottom) && FC.LEQ(pt.Y, this.EndBottom) && FC.LEQ(pt.X, this.EndPoint.X))
					return true;

				return FC.GEQ(pt.Y, this.StartBottom) && FC.LEQ(pt.Y, this.EndPoint.Y);
			}
			public bool ContainsAllCorners(ref C1TextBlockCoords coords)
			{
				return ContainsPoint(coords.TL) && ContainsPoint(coords.TR) && ContainsPoint(coords.BR) && ContainsPoint(coords.BL);
			}
			/// <summary>
			/// Operator precedence reads this as (same class and class 1) or different classes, so
			/// it is false only when both points are class 0 or both are class 2.
			/// </summary>
			public bool SameSide(Point start, Point end)
			{
				int line1 = GetLine(start);
				int line2 = GetLine(end);

				return line1 == line2 && line1 == 1 || line1 != line2;
			}
			/// <summary>
			/// True unless all four corners share one class other than 1; for example, classes 0,
			/// 0, 1, 1 give true and 2, 2, 2, 2 give false.
			/// </summary>
			public bool SidesDiffer(ref C1TextBlockCoords coords)
			{
				int line1 = GetLine(coords.TL);
				int line2 = GetLine(coords.TR);
				int line3 = GetLine(coords.BR);
				int line4 = GetLine(coords.BL);

				return line1 != line2 || line1 != line3 || line1 != line4 || line1 == 1;
			}
			/// <summary>
			/// Three alternatives on the rectangle's edges: against the start caret's top and X,
			/// against the end caret's bottom and X, and against the band from StartBottom to
			/// EndPoint.Y.
			/// </summary>
			public bool ContainsRect(Rect rect)
			{
				if (FC.GEQ(rect.Y, StartPoint.Y) && FC.LEQ(rect.Bottom, this.EndPoint.Y) && FC.GEQ(rect.Left, StartPoint.X))
					return true;

				if (FC.GEQ(rect.Y, this.StartBottom) && FC.LEQ(rect.Bottom, this.EndBottom) && FC.LEQ(rect.Right, this.EndPoint.X))
					return true;

				return FC.GEQ(rect.Y, this.StartBottom) && FC.LEQ(rect.Bottom, this.EndPoint.Y);
			}
			public bool IntersectsRectBelow(Rect rect)
			{
				if (FC.LEQ(rect.Top, this.StartBottom) && FC.GEQ(rect.Bottom, StartPoint.Y) && FC.G(rect.Right, StartPoint.X))
					return true;

				if (FC.LEQ(rect.Top, this.EndPoint.Y) && FC.GEQ(rect.Bottom, this.StartBottom))
					return true;

				return FC.LEQ(rect.Top, this.EndBottom) && FC.GEQ(rect.Bottom, this.EndPoint.Y) && FC.L(rect.Left, this.EndPoint.X);
			}
			/// <summary>
			/// Converts each value on its own axis; OnNoMatch calls this after Shift, so the values
			/// scaled here are already relative to the fragment.
			/// </summary>
			public void ScaleToPixels(IC1TextMeasurementContext context, UnitTypeEnum unit)
			{
				StartPoint.X = context.ToPixelsX(StartPoint.X, unit);
				StartPoint.Y = context.ToPixelsY(StartPoint.Y, unit);
				StartBottom = context.ToPixelsY(StartBottom, unit);
				EndPoint.X = context.ToPixelsX(EndPoint.X, unit);
				EndPoint.Y = context.ToPixelsY(EndPoint.Y, unit);
				EndBottom = context.ToPixelsY(EndBottom, unit);
			}
			/// <summary>
			/// Both points move by dx and dy, and both bottoms move by dy, so each caret's height
			/// is unchanged.
			/// </summary>
			public void Shift(double dx, double dy)
			{
				StartPoint.X += dx;
				EndPoint.X += dx;
				StartPoint.Y += dy;
				StartBottom += dy;
				EndPoint.Y += dy;
				EndBottom += dy;
			}
		}
	}

	/// <summary>
	/// Every test returns true and Matches is always true, so Process always takes the fragment.bwm
	/// path and never calls the empty OnNoMatch.
	/// </summary>
	private class FullSelector : SelectorBase
	{
		public FullSelector(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit) : base(r, context, unit)
		{
		}
		protected override bool Matches(Rect fragment_rectpt)
		{
			return true;
		}
		protected override void OnNoMatch()
		{
		}
		public override bool ContainsChar(Rect rectPx)
		{
			return true;
		}
		public override bool Contains(ref C1TextBlockCoords wordCoords)
		{
			return true;
		}
		public override bool IntersectsWith(ref C1TextBlockCoords coords)
		{
			return true;
		}
		public override bool ContainsRect(Rect rectPx)
		{
			return true;
		}
		public override bool IntersectsRect(Rect rectPx)
		{
			return true;
		}
	}

	/// <summary>
	/// Selects from the start caret to the end of its page, for the first page of a cross-page
	/// range.
	/// </summary>
	private class TopRangeSelector : SelectorBase
	{
		public TopRangeBounds startBounds;
		public TopRangeBounds shiftedBounds;
		public TopRangeSelector(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit, TopRangeBounds line) : base(r, context, unit)
		{
			this.startBounds = line;
		}
		/// <summary>
		/// Applies ContainsRectAbove to the whole fragment, in document units.
		/// </summary>
		protected override bool Matches(Rect fragment_rectpt)
		{
			return this.startBounds.ContainsRectAbove(fragment_rectpt);
		}
		protected override void OnNoMatch()
		{
			this.shiftedBounds = startBounds;
			this.shiftedBounds.Shift(-this.offset.X, -this.offset.Y);
			this.shiftedBounds.ScaleToPixels(this.measurementContext, this.units);
			this.fragment.m_l(this);
		}
		public override bool ContainsChar(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRect(rectPx);
		}
		public override bool Contains(ref C1TextBlockCoords wordCoords)
		{
			return this.shiftedBounds.ContainsAllCorners(ref wordCoords);
		}
		public override bool IntersectsWith(ref C1TextBlockCoords coords)
		{
			return this.shiftedBounds.SidesDiffer(ref coords);
		}
		public override bool ContainsRect(Rect rectPx)
		{
			return this.shiftedBounds.ContainsRectAbove(rectPx);
		}
		public override bool IntersectsRect(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRectBelow(rectPx);
		}

		/// <summary>
		/// Holds only the start caret, so GetLine knows two classes, 0 from the caret tests and 1
		/// otherwise; SameSide is then false only when both points are 0, and SidesDiffer is false
		/// only when all four corners are 0.
		/// </summary>
		public struct TopRangeBounds
		{
			public Point StartPoint;
			public double StartBottom;

			int GetLine(Point pt)
			{
				if (FC.L(pt.Y, StartPoint.Y))
					return 0;

				if (FC.L(pt.Y, this.StartBottom) && FC.L(pt.X, StartPoint.X))
					return 0;

				return 1;
			}
			public bool IntersectsRect(Rect rect)
			{
				if (FC.AreIntersecting(StartPoint.Y, this.StartBottom, rect.Top, rect.Bottom) && FC.GEQ(rect.Left, StartPoint.X))
					return true;

				return FC.GEQ(rect.Y, this.StartBottom);
			}
			public bool ContainsPoint(Point pt)
			{
				if (FC.GEQ(pt.Y, StartPoint.Y) && FC.GEQ(pt.X, StartPoint.X))
					return true;

				return FC.GEQ(pt.Y, this.StartBottom);
			}
			public bool ContainsAllCorners(ref C1TextBlockCoords coords)
			{
				return ContainsPoint(coords.TL) && ContainsPoint(coords.TR) && ContainsPoint(coords.BR) && ContainsPoint(coords.BL);
			}
			public bool SameSide(Point start, Point end)
			{
				int line1 = GetLine(start);
				int line2 = GetLine(end);

				return line1 == line2 && line1 == 1 || line1 != line2;
			}
			public bool SidesDiffer(ref C1TextBlockCoords coords)
			{
				int line1 = GetLine(coords.TL);
				int line2 = GetLine(coords.TR);
				int line3 = GetLine(coords.BR);
				int line4 = GetLine(coords.BL);

				return line1 != line2 || line1 != line3 || line1 != line4 || line1 == 1;
			}
			public bool ContainsRectAbove(Rect rect)
			{
				if (FC.GEQ(rect.Y, StartPoint.Y) && FC.GEQ(rect.Left, StartPoint.X))
					return true;

				return FC.GEQ(rect.Y, this.StartBottom);
			}
			public bool IntersectsRectBelow(Rect rect)
			{
				if (FC.LEQ(rect.Top, this.StartBottom) && FC.GEQ(rect.Bottom, StartPoint.Y) && FC.G(rect.Right, StartPoint.X))
					return true;

				return FC.GEQ(rect.Bottom, this.StartBottom);
			}
			public void ScaleToPixels(IC1TextMeasurementContext context, UnitTypeEnum unit)
			{
				StartPoint.X = context.ToPixelsX(StartPoint.X, unit);
				StartPoint.Y = context.ToPixelsY(StartPoint.Y, unit);
				StartBottom = context.ToPixelsY(StartBottom, unit);
			}
			public void Shift(double dx, double dy)
			{
				StartPoint.X += dx;
				StartPoint.Y += dy;
				StartBottom += dy;
			}
		}
	}

	/// <summary>
	/// Selects from the page top to the end caret, for the last page of a cross-page range.
	/// </summary>
	private class BottomRangeSelector : SelectorBase
	{
		public BottomRangeBounds startBounds;
		public BottomRangeBounds shiftedBounds;
		public BottomRangeSelector(TextRange r, IC1TextMeasurementContext context, UnitTypeEnum unit, BottomRangeBounds line) : base(r, context, unit)
		{
			this.startBounds = line;
		}
		protected override bool Matches(Rect fragment_rectpt)
		{
			return this.startBounds.ContainsRectAbove(fragment_rectpt);
		}
		protected override void OnNoMatch()
		{
			// Uses the same copy, shift and scale sequence as the other selectors; the copy keeps
			// startBounds in document units.
			this.shiftedBounds = startBounds;
			this.shiftedBounds.Shift(-this.offset.X, -this.offset.Y);
			this.shiftedBounds.ScaleToPixels(this.measurementContext, this.units);
			this.fragment.m_l(this);
		}
		public override bool ContainsChar(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRect(rectPx);
		}
		public override bool Contains(ref C1TextBlockCoords wordCoords)
		{
			return this.shiftedBounds.ContainsAllCorners(ref wordCoords);
		}
		public override bool IntersectsWith(ref C1TextBlockCoords coords)
		{
			return this.shiftedBounds.SidesDiffer(ref coords);
		}
		public override bool ContainsRect(Rect rectPx)
		{
			return this.shiftedBounds.ContainsRectAbove(rectPx);
		}
		public override bool IntersectsRect(Rect rectPx)
		{
			return this.shiftedBounds.IntersectsRectBelow(rectPx);
		}

		/// <summary>
		/// Here StartPoint and StartBottom hold the end caret. GetLine returns 1 from the caret
		/// tests and 2 otherwise, so SameSide is false only when both points are 2, and SidesDiffer
		/// is false only when all four corners are 2.
		/// </summary>
		public struct BottomRangeBounds
		{
			public Point StartPoint;
			public double StartBottom;

			int GetLine(Point pt)
			{
				if (FC.LEQ(pt.Y, StartPoint.Y))
					return 1;

				if (FC.LEQ(pt.Y, this.StartBottom) && FC.LEQ(pt.X, StartPoint.X))
					return 1;

				return 2;
			}
			public bool IntersectsRect(Rect rect)
			{
				if (FC.AreIntersecting(StartPoint.Y, this.StartBottom, rect.Top, rect.Bottom) && FC.LEQ(rect.Right, StartPoint.X))
					return true;

				return FC.LEQ(rect.Bottom, StartPoint.Y);
			}
			public bool ContainsPoint(Point pt)
			{
				if (FC.LEQ(pt.Y, this.StartBottom) && FC.LEQ(pt.X, StartPoint.X))
					return true;

				return FC.LEQ(pt.Y, StartPoint.Y);
			}
			public bool ContainsAllCorners(ref C1TextBlockCoords coords)
			{
				return ContainsPoint(coords.TL) && ContainsPoint(coords.TR) && ContainsPoint(coords.BR) && ContainsPoint(coords.BL);
			}
			public bool SameSide(Point start, Point end)
			{
				int line1 = GetLine(start);
				int line2 = GetLine(end);

				return line1 == line2 && line1 == 1 || line1 != line2;
			}
			public bool SidesDiffer(ref C1TextBlockCoords coords)
			{
				int line1 = GetLine(coords.TL);
				int line2 = GetLine(coords.TR);
				int line3 = GetLine(coords.BR);
				int line4 = GetLine(coords.BL);

				return line1 != line2 || line1 != line3 || line1 != line4 || line1 == 1;
			}
			public bool ContainsRectAbove(Rect rect)
			{
				// Unlike the other selectors' ContainsRectAbove, this one compares the rectangle's
				// bottom and right edges with the caret.
				if (FC.LEQ(rect.Bottom, this.StartBottom) && FC.LEQ(rect.Right, StartPoint.X))
					return true;

				return FC.LEQ(rect.Bottom, StartPoint.Y);
			}
			public bool IntersectsRectBelow(Rect rect)
			{
				if (FC.LEQ(rect.Top, StartPoint.Y))
					return true;

				return FC.LEQ(rect.Top, this.StartBottom) && FC.GEQ(rect.Bottom, StartPoint.Y) && FC.L(rect.Left, StartPoint.X);
			}
			public void ScaleToPixels(IC1TextMeasurementContext context, UnitTypeEnum unit)
			{
				StartPoint.X = context.ToPixelsX(StartPoint.X, unit);
				StartPoint.Y = context.ToPixelsY(StartPoint.Y, unit);
				StartBottom = context.ToPixelsY(StartBottom, unit);
			}
			public void Shift(double dx, double dy)
			{
				// All three values move together, and StartBottom takes only dy, so the caret's
				// height is kept.
				StartPoint.X += dx;
				StartPoint.Y += dy;
				StartBottom += dy;
			}
		}
	}
}
