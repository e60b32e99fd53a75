/*
 * Holds per-page search results keyed by page index and serves them as a document range that maps
 * each render fragment to the value its page's search stored. Text and position queries are
 * unsupported and throw.
 */
using C1.Document;
using System;

#pragma warning disable 1591

class DocumentSearchResults : C1DocumentRange
{
	/// <summary>
	/// True if no page was added or if every page has zero found positions.
	/// </summary>
	public bool HasNoMatches()
	{
		if (_pages.Count == 0) return true;
		for (int i = 0; i < _pages.Count; i++)
		{
			if (_pages.GetByIndex(i).FoundPositions.Count > 0) return false;
		}
		return true;
	}

	public void AddPage(PageSearchResult range)
	{
		_pages.Add(range);
	}

	public PageSearchResult GetPage(int index)
	{
		return _pages.GetByIndex(index);
	}

	public PageSearchResult TryGetPage(int pageIdx)
	{
		PageSearchResult r;
		_pages.TryGetValue(pageIdx, out r);
		return r;
	}

	public override object GetFragmentRange(RenderFragment fragment)
	{
		PageSearchResult r;
		// Null when the fragment's page has no stored result.
		return _pages.TryGetValue(fragment.Page.PageIndex, out r) ? r.GetFragmentValue(fragment) : null;
	}

	public override string GetText()
	{
		throw new NotSupportedException();
	}

	public override void GetPositions(out C1DocumentTextPosition start, out C1DocumentTextPosition end)
	{
		throw new NotSupportedException();
	}

	public int PageCount
	{
		get { return _pages.Count; }
	}

	C1.Document.C1KeyedList<int, PageSearchResult> _pages = new C1KeyedList<int, PageSearchResult>();
}
