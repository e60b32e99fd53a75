/*
 * Searches one page for query text and builds a line-ordered text of the matches. Search collects
 * found positions and non-null per-fragment values from each fragment in the page bounds. It sorts
 * the positions top-then-left, groups those that vertically overlap a line's first position, and
 * orders each group by left. Each group is joined with spaces and each line ends with CRLF.
 */
using C1.Document;
using C1.Document.Util;
using C1.Interop;
using System;
using System.Collections.Generic;
using System.Text;

#pragma warning disable 1591

class PageSearchResult : IC1KeyedItem<int>
{
	/// <summary>
	/// Private, so instances come only from Search.
	/// </summary>
	PageSearchResult()
	{
	}

	public object GetFragmentValue(RenderFragment fragment)
	{
		object r;
		_fragmentValues.TryGetValue(fragment, out r);
		return r;
	}

	public C1Page Page
	{
		get { return _page; }
	}

	public List<C1FoundPosition> FoundPositions
	{
		get { return _foundPositions; }
	}

	public static PageSearchResult Search(C1Page page, C1FindTextParams findParams, IC1TextMeasurementContext tmc)
	{
		var result = new PageSearchResult();
		result._page = page;

		page.ForEachFragmentIn<FragmentVisitor>(page.Bounds, (tf, xOffs, yOffs) =>
		{
			object fr = tf.FindText(tmc, findParams, fp =>
			{
				result._foundPositions.Add(fp);
			});
			// Dictionary.Add throws if the same fragment is reported twice.
			if (fr != null) result._fragmentValues.Add(tf.ped, fr);
			return true;
		});

		var sb = new System.Text.StringBuilder();
		result._foundPositions.Sort(TopLeftComparer.Instance);
		for (int i = 0; i < result._foundPositions.Count; i++)
		{
			var p1 = result._foundPositions[i];

			int l = 1;
			for (int j = i + 1; j < result._foundPositions.Count; j++)
			{
				var p2 = result._foundPositions[j];
				var r1 = p1.GetBounds();
				var r2 = p2.GetBounds();
				// Moving p2 to index i shifts the group right, while the next unchecked item stays
				// at j+1. For example, spans 10-20, 12-22 and 30-40 make a group of two.
				if (FC.AreIntersecting(r1.Top, r1.Bottom, r2.Top, r2.Bottom))
				{
					result._foundPositions.RemoveAt(j);
					result._foundPositions.Insert(i, p2);
					l++;
				}
			}

			result._foundPositions.Sort(i, l, LeftComparer.Instance);
			for (int m = 0; m < l; m++)
			{
				var x = result._foundPositions[m + i];
				// Extracts the query-length substring at the match's offset in its nearby text.
				sb.Append(x.NearText.Substring(x.PositionInNearText, findParams.Text.Length));
				if (m == l - 1)
					sb.Append("\r\n");
				else
					sb.Append(" ");
			}

			// Together with the loop's i++, this lands on the first position of the next line.
			i += l - 1;
		}
		result._text = sb.ToString();
		return result;
	}

	int IC1KeyedItem<int>.GetKey()
	{
		return _page.PageIndex;
	}

	class LeftComparer : IComparer<C1FoundPosition>
	{
		int IComparer<C1FoundPosition>.Compare(C1FoundPosition x, C1FoundPosition y)
		{
			var r1 = x.GetBounds();
			var r2 = y.GetBounds();
			var n = r1.Left - r2.Left;
			// Left edges that FC.EQ treats as equal compare as 0.
			return FC.EQ(n, 0.0) ? 0 : Math.Sign(n);
		}

		public static readonly LeftComparer Instance = new LeftComparer();
	}

	class TopLeftComparer : IComparer<C1FoundPosition>
	{
		int IComparer<C1FoundPosition>.Compare(C1FoundPosition x, C1FoundPosition y)
		{
			var r1 = x.GetBounds();
			var r2 = y.GetBounds();
			var n = r1.Top - r2.Top;
			if (!FC.EQ(n, 0.0)) return Math.Sign(n);
			n = r1.Left - r2.Left;
			return FC.EQ(n, 0.0) ? 0 : Math.Sign(n);
		}

		public static readonly TopLeftComparer Instance = new TopLeftComparer();
	}

	C1Page _page;
	string _text;
	List<C1FoundPosition> _foundPositions = new List<C1FoundPosition>();
	Dictionary<RenderFragment, object> _fragmentValues = new Dictionary<RenderFragment, object>();
}
