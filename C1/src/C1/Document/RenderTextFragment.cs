/*
 * Text fragments lay out, draw, hit-test, select and search their text through a C1TextLayout
 * taken from the measurement context or graphics object. Every path except the plain block
 * selection first calls BuildTextLayout. That method clears the layout, copies paragraph settings
 * from the render object's style and then lets the subclass add its text. The caller then runs
 * MeasureAutoSize and MeasureLayout before it queries or draws. FragmentTextPosition records a
 * caret hit inside one fragment's text, and the range classes turn pairs of these into ranges
 * through InsertionIndex. RenderValueFragment supplies its text as a slice of its RenderValue's
 * Text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Document;
using C1.Document.Util;
using C1.Interop;

/// <summary>
/// A caret hit inside one fragment's rendered text: the fragment, the start index and length of the
/// hit character cluster, whether the trailing edge was hit, and the caret in page coordinates.
/// </summary>
internal class FragmentTextPosition : C1DocumentTextPosition
{
  private FragmentVisitor m_pedTextFragment;
  // position in rendered text
  private int m_txtPosition;
  private int m_length;
  private readonly C1CaretCoords m_pageCoords;
  private readonly bool m_isTrailingHit;

  public FragmentTextPosition(FragmentVisitor pedTextFragment, int txtPosition, int length, C1CaretCoords pageCoords,
      bool isTrailingHit)
  {
    m_pedTextFragment = pedTextFragment;
    m_txtPosition = txtPosition;
    m_length = length;
    m_pageCoords = pageCoords;
    m_isTrailingHit = isTrailingHit;
  }

  /// <summary>
  /// The fragment is compared through the FragmentVisitor interface, so this is a reference
  /// comparison. Page coordinates are left out here and in GetHashCode, which keeps the two
  /// consistent.
  /// </summary>
  public override bool Equals(object obj)
  {
    FragmentTextPosition r = obj as FragmentTextPosition;
    if (r == null)
    {
      return false;
    }
    return m_pedTextFragment == r.m_pedTextFragment && m_txtPosition == r.m_txtPosition 
      && m_length == r.m_length && m_isTrailingHit == r.m_isTrailingHit;
  }

  public override int GetHashCode()
  {
    return m_pedTextFragment.GetHashCode() ^ m_txtPosition ^ m_length ^ (m_isTrailingHit ? 1 : 0);
  }

  /// <summary>
  /// For a RenderTextFragment the visitor's Fragment is the fragment itself, so this returns the
  /// same object that Fragment wraps.
  /// </summary>
  public override RenderFragment RenderFragment
  {
    get
    {
      return m_pedTextFragment.Fragment;
    }
  }

  public FragmentVisitor Fragment
  {
    get
    {
      return m_pedTextFragment;
    }
  }

  // position in rendered text
  public int StartIndex
  {
    get
    {
      return m_txtPosition;
    }
  }

  public int Length
  {
    get
    {
      return m_length;
    }
  }

  public bool IsTrailing
  {
    get
    {
      return m_isTrailingHit;
    }
  }

  /// <summary>
  /// A trailing hit puts the caret after the hit cluster. For example, position 5 with length 1
  /// gives 6 when trailing and 5 otherwise. The range builders below rely on this value.
  /// </summary>
  public int InsertionIndex
  {
    get
    {
      return m_isTrailingHit ? m_txtPosition + m_length : m_txtPosition;
    }
  }

  public override C1CaretCoords PageCoords
  {
    get { return m_pageCoords; }
  }
}

namespace C1.Document
{
  /// <summary>
  /// Base fragment for text elements.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class RenderTextFragment : RenderFragment, FragmentVisitor
  {
    /// <summary>
    /// Bits stored through the base GetFlag/SetFlag. c_flgMax equals the highest of them, so a
    /// derived class adding flags can use bits above it without overlap.
    /// </summary>
    private const int c_flgNewParagraph = 0x0010,
      c_flgJustifyLastLine = 0x0020,
      C_flgVerticalLines = 0x0040,
      C_flgOverrideVerticalLines = 0x0080;

    protected const int c_flgMax = 0x0080;

    private int m_firstCharIndex;
    /// <summary>
    /// A negative length means the fragment runs to the end of the source text, as
    /// RenderValueFragment.GetText shows.
    /// </summary>
    private int m_length = -1;

    /// <summary>
    /// Initializes new instance of RenderTextFragment class.
    /// </summary>
    /// <param name="renderObject">Reference to the RenderTextBase object.</param>
    public RenderTextFragment(RenderTextBase renderObject) : base(renderObject)
    {
      // A new fragment is treated as starting a paragraph until a caller clears the flag.
      NewParagraph = true;
    }

    /// <summary>
    /// The fragment-relative content bounds are shifted by xOffs/yOffs into page space and clipped.
    /// Only a point inside that visible part is hit-tested against the text layout. Any other point
    /// falls through to the base hit test.
    /// </summary>
    protected internal override void CalcHitTest(IC1TextMeasurementContext tmc, HitTestInfo hti, C1.Interop.Point ptPage, 
        C1.Interop.Rect clipRectPage, double xOffs, double yOffs)
    {
      if (HasText())
      {
        Rect rc = GetContentBounds();
        rc.X += xOffs;
        rc.Y += yOffs;
        Rect clipRect = clipRectPage;
        clipRect.Intersect(rc);
        if (clipRect.Contains(ptPage))
        {
          var unit = Document.MeasurementUnits;
          var rcInPx = tmc.ToPixels(rc, unit);
          var ptInPx = tmc.ToPixels(ptPage, unit);
          C1TextLayout tl = tmc.TextLayout;
          BuildTextLayout(tmc, tl, rcInPx.Width, rcInPx.Height, null, Document.CompatibilityOptions.UseGdiCompatibleTextLayout, unit);
          tl.MeasureAutoSize();
          tl.MeasureLayout();
          // The layout works relative to the content box. For example, a content left of 100 px
          // and a point at 130 px gives an x of 30.
          var tlhti = tl.HitTest(ptInPx.X - rcInPx.X, ptInPx.Y - rcInPx.Y);
          hti.IsInsideText = tlhti.IsInside;
          var caretCoords = tmc.FromPixels(tlhti.CaretCoords, unit);
          // The layout's caret is relative to the content box, so it is converted back to document
          // units and shifted by the page-space content origin.
          caretCoords.Offset(rc.X, rc.Y);
          hti.TextPosition = new FragmentTextPosition(this, tlhti.TextPosition, tlhti.Length, caretCoords, 
              tlhti.IsTrailingHit);
          hti.Hyperlink = RenderObject.Hyperlink;
          hti.Fragment = this;
          if (hti.IsInsideText)
          {
            // The subclass hook runs only when the point is actually over text, after the common
            // fields are filled in.
            CalcHitTest(hti, tlhti);
          }

          // Returning here keeps the base hit test from overwriting the text hit information.
          return;
        }
      }

      base.CalcHitTest(tmc, hti, ptPage, clipRectPage, xOffs, yOffs);
    }

    protected override void DrawContent(C1Graphics graphics, ref FragmentDrawParams fdp)
    {
      // An empty content box or a fragment without text draws nothing and builds no layout.
      if (fdp.ContentBoundsPx.IsEmpty || !HasText())
      {
        return;
      }
      C1TextLayout tl = graphics.TextLayout;
      // This is the only caller shown that passes a highlighting manager, so highlights appear
      // only when drawing.
      BuildTextLayout(graphics, tl, fdp.ContentBoundsPx.Width, fdp.ContentBoundsPx.Height, fdp.HighlightingManager,
        Document.CompatibilityOptions.UseGdiCompatibleTextLayout, Document.MeasurementUnits);
      tl.MeasureAutoSize();
      tl.MeasureLayout();
      tl.Draw(graphics, fdp.ContentBoundsPx.Left, fdp.ContentBoundsPx.Top);
    }

    protected abstract void InternalBuildTextLayout(C1TextLayout tl);
    protected abstract void CalcHitTest(HitTestInfo hti, C1TextLayout.HitTestInfo tlht);

    /// <summary>
    /// Performs text layoutize.
    /// </summary>
    /// <param name="tmc">Measurement context.</param>
    /// <param name="tl">The C1TextLayout object to layoutize text.</param>
    /// <param name="widthPx">Available width.</param>
    /// <param name="heightPx">Available height.</param>
    /// <param name="hm">Optional highlight manager.</param>
    /// <param name="gdiCompatible">True if C1TextLayout should be GDI compatible.</param>
    /// <param name="du">Measurement units used in the document, with which the specified size is measured.</param>
    public void BuildTextLayout(IC1TextMeasurementContext tmc, C1TextLayout tl, double? widthPx, double? heightPx,
      IC1HighlightingManager hm, bool gdiCompatible, UnitTypeEnum du)
    {
      // The layout object belongs to the context and is reused by every operation. Clearing it
      // first removes text and settings left by the previous user.
      tl.Clear();
      tl.MaxWidth = widthPx;
      tl.MaxHeight = heightPx;
      tl.GdiCompatible = gdiCompatible;
      tl.Highlight = (hm == null ? null : hm.GetFragmentHighlight(this));
      tl.VerticalLines = VerticalLines;

      var s = RenderObject.Style;
      tl.WordWrap = s.WordWrap;
      tl.RightToLeft = s.RightToLeft;
      tl.NewParagraph = NewParagraph;
      tl.JustifyLastLine = JustifyLastLine;
      tl.LinesAlign = s.TextAlignVert;
      // The style keeps line spacing as a percentage, for example 150 becomes a factor of 1.5.
      tl.LineSpacing = (double)s.LineSpacing / 100;
      tl.TextAlign = s.TextAlignHorz;
      tl.TextAngle = s.Rotation;
      // With a null context, TextIndent is not set here.
      if (tmc != null)
      {
        tl.TextIndent = tmc.ToPixelsX(s.TextIndent, du);
      }
      tl.WritingMode = s.WritingMode;
      tl.TextAngle = s.TextAngle;
      tl.TextFitMode = s.TextFitMode;
      // The subclass adds its text runs last, after all paragraph-level settings are in place.
      InternalBuildTextLayout(tl);
    }

    /// <summary>
    /// Assigns properties from other render fragment.
    /// </summary>
    /// <param name="source">Source render fragment. Method does nothing if attempt to assigns from 
    /// different fragment.</param>
    public override void AssignFrom(RenderFragment source)
    {
      // Only the character range is copied here; a source that is not a text fragment leaves it
      // untouched.
      base.AssignFrom(source);
      RenderTextFragment src = source as RenderTextFragment;
      if (src != null)
      {
        m_firstCharIndex = src.m_firstCharIndex;
        m_length = src.m_length;
      }
    }

    /// <summary>
    /// Returns reference to the RenderTextBase object
    /// </summary>
    public RenderTextBase RenderObject
    {
      get { return (RenderTextBase)base.RenderObject; }
    }

    /// <summary>
    /// Returns True if the text paragraph is preceded by a carriage return or
    /// if it is a complete unwrapped paragraph.
    /// </summary>
    public bool NewParagraph
    {
      get { return GetFlag(c_flgNewParagraph); }
      set { SetFlag(c_flgNewParagraph, value); }
    }

    /// <summary>
    /// Returns true if the last line is stretched with spaces to the full width (like any other line).
    /// </summary>
    public bool JustifyLastLine
    {
      get { return GetFlag(c_flgJustifyLastLine); }
      set { SetFlag(c_flgJustifyLastLine, value); }
    }

    /// <summary>
    /// Returns True if text outlines are drawn vertically.
    /// Must be ignored when null.
    /// </summary>
    public bool? VerticalLines
    {
      get
      {
        // Two bits encode a nullable value: the override bit says whether a value was set, and the
        // other holds it. Setting false stores override=1, value=0 and reads back false. Setting
        // null clears only the override bit, so the old value bit stays but is ignored.
        return GetFlag(C_flgOverrideVerticalLines) ? (bool?)GetFlag(C_flgVerticalLines) : null;
      }
      set
      {
        SetFlag(C_flgOverrideVerticalLines, value != null);
        if (value != null)
        {
          SetFlag(C_flgVerticalLines, value.Value);
        }
      }
    }

    public int FirstCharIndex
    {
      get
      {
        return m_firstCharIndex;
      }

      set
      {
        m_firstCharIndex = value;
      }
    }

    public int Length
    {
      get
      {
        return m_length;
      }

      set
      {
        m_length = value;
      }
    }

    /// <summary>
    /// The fragment acts as its own visitor.
    /// </summary>
    RenderFragment FragmentVisitor.Fragment { get { return this; } }

    bool FragmentVisitor.HasText(IC1TextMeasurementContext itmc)
    {
      return HasText();
    }

    /// <summary>
    /// A range is built only when both positions are FragmentTextPositions on the same text
    /// fragment. The order of the two arguments does not matter because Create sorts them.
    /// </summary>
    C1DocumentRange FragmentVisitor.m_i(C1DocumentTextPosition pos1, C1DocumentTextPosition pos2, IC1TextMeasurementContext itmc)
    {
      FragmentTextPosition rpos1 = pos1 as FragmentTextPosition;
      FragmentTextPosition rpos2 = pos2 as FragmentTextPosition;

      if (rpos1 == null || rpos2 == null || rpos1.RenderFragment != rpos2.RenderFragment ||
          !(rpos1.RenderFragment is RenderTextFragment))
      {
        return null;
      }

      return FragmentTextRange.Create(rpos1, rpos2);
    }

    /// <summary>
    /// Selects the word around the given position. It returns null if the position belongs to
    /// another fragment or no word is found.
    /// </summary>
    C1DocumentRange FragmentVisitor.mct(C1DocumentTextPosition pos, IC1TextMeasurementContext itmc)
    {
      FragmentTextPosition rpos = pos as FragmentTextPosition;
      if (rpos == null || rpos.RenderFragment != this)
      {
        return null;
      }

      int wstart, wlen;
      // GetWord reports the word's start and length in the fragment's text. A length of zero or
      // less means there is nothing to select.
      Utils.GetWord(GetText(), rpos.StartIndex, out wstart, out wlen);
      if (wlen <= 0)
      {
        return null;
      }

      Rect rc = GetContentBounds();
      var unit = Document.MeasurementUnits;
      Rect rcInPx = itmc.ToPixels(rc, unit);
      C1TextLayout tl = itmc.TextLayout;
      BuildTextLayout(itmc, tl, rcInPx.Width, rcInPx.Height, null, Document.CompatibilityOptions.UseGdiCompatibleTextLayout, unit);
      tl.MeasureAutoSize();
      tl.MeasureLayout();
      // Caret coordinates from the layout are relative to the fragment's content, so both ends are
      // shifted by the fragment's page offset.
      C1.Interop.Point ptOffsetRelativeToPage = GetTopLeftChildrenOffsetRelativeToPage();
      C1CaretCoords startPos = itmc.FromPixels(tl.GetCaretCoords(wstart), unit);
      startPos.Offset(ptOffsetRelativeToPage.X, ptOffsetRelativeToPage.Y);
      C1CaretCoords endPos = itmc.FromPixels(tl.GetCaretCoords(wstart + wlen - 1, true), unit);
      endPos.Offset(ptOffsetRelativeToPage.X, ptOffsetRelativeToPage.Y);
      // The end position is the word's last character marked as trailing, so its InsertionIndex is
      // wstart + wlen. For a word at 4 of length 5 the range becomes (4, 5).
      return FragmentTextRange.Create(
        new FragmentTextPosition(this, wstart, 1, startPos, false), 
        new FragmentTextPosition(this, wstart + wlen - 1, 1, endPos, true));
    }

    /// <summary>
    /// Selects the whole text as one block spanning the fragment's pixel size, without building a
    /// layout.
    /// </summary>
    void FragmentVisitor.bwm(IC1TextSelectionBuilder seltb)
    {
      // by definition, selects fragment's text

      string sourceText = GetText();
      if (string.IsNullOrEmpty(sourceText))
      {
        return;
      }

      seltb.AddTextBlock(sourceText, new Rect(Utils.ZeroPoint, seltb.FragmentSizePx));
      seltb.AddHighlight(C1TextBlockRange.Full);
    }

    /// <summary>
    /// Builds the layout at the fragment's pixel size and lets it add the selected lines to the
    /// builder.
    /// </summary>
    void FragmentVisitor.m_l(IC1TextSelectionBuilder seltb)
    {
      C1TextLayout tl = seltb.TextMeasurementContext.TextLayout;
      BuildTextLayout(seltb.TextMeasurementContext, tl, seltb.FragmentSizePx.Width, seltb.FragmentSizePx.Height, null,
        Document.CompatibilityOptions.UseGdiCompatibleTextLayout, Document.MeasurementUnits);
      tl.MeasureAutoSize();
      tl.MeasureLayout();
      tl.BuildSelection(seltb);
    }

    /// <summary>
    /// Returns text inside the fragment or empty string.
    /// </summary>
    /// <returns>Text inside the fragment or empty string.</returns>
    public abstract string GetText();
    public abstract bool HasText();

    /// <summary>
    /// Returns a nearest to the specified point container position in the text part relative to 
    /// the current fragment. This point should be located inside of the parent section.
    /// </summary>
    /// <param name="tmc">Measurement context.</param>
    /// <param name="ptPage">Page coordinates to search for the container text position.</param>
    /// <param name="xOffs">Container left relative to page.</param>
    /// <param name="yOffs">Container top relative to page.</param>
    /// <returns>Found text position or null, if not found (if the fragment doesn't have a text part, for instance).</returns>
    public C1DocumentTextPosition GetNearestTextPosition(IC1TextMeasurementContext tmc, C1.Interop.Point ptPage, double xOffs, double yOffs)
    {
      // No text or a zero-sized content box yields null before any layout work.
      if (!HasText())
      {
        return null;
      }
      Rect rc = GetContentBounds();
      if (rc.Width <= 0 || rc.Height <= 0)
      {
        return null;
      }
      // There is no containment check here: a point outside the content box is still passed to
      // HitTest, unlike in CalcHitTest.
      rc.X += xOffs;
      rc.Y += yOffs;
      var unit = Document.MeasurementUnits;
      Rect rcInPx = tmc.ToPixels(rc, unit);
      var ptInPx = tmc.ToPixels(ptPage, unit);
      C1TextLayout tl = tmc.TextLayout;
      BuildTextLayout(tmc, tl, rcInPx.Width, rcInPx.Height, null, Document.CompatibilityOptions.UseGdiCompatibleTextLayout, unit);
      tl.MeasureAutoSize();
      tl.MeasureLayout();
      C1TextLayout.HitTestInfo ht = tl.HitTest(ptInPx.X - rcInPx.X, ptInPx.Y - rcInPx.Y);
      // The caret is taken from the side of the cluster that was hit, matching the trailing flag
      // stored in the returned position.
      var caretCoords = tmc.FromPixels(ht.IsTrailingHit ? ht.CaretCoordsAfter : ht.CaretCoordsBefore, unit);
      caretCoords.Offset(rc.X, rc.Y);
      return new FragmentTextPosition(this, ht.TextPosition, ht.Length, caretCoords, ht.IsTrailingHit);
    }

    // raises callback for each found text instance
    public object FindText(IC1TextMeasurementContext tmc, C1FindTextParams findTextParams, FindTextCallback callback)
    {
      // Returns null when the text is empty or has no match. Otherwise it reports each match to
      // the callback and returns a block range holding all matches.
      string src = this.GetText();
      if (string.IsNullOrEmpty(src))
      {
        return null;
      }
      // Case matching and whole-word matching come from findTextParams.
      IList<int> instances = Utils.FindTextInstances(findTextParams.Text, src, 0, src.Length, int.MaxValue,
        true, findTextParams.MatchCase, findTextParams.WholeWord);
      if (instances == null || instances.Count <= 0)
      {
        return null;
      }

      Rect rc = GetContentBounds();
      var unit = Document.MeasurementUnits;
      Rect rcInPx = tmc.ToPixels(rc, unit);
      C1TextLayout tl = tmc.TextLayout;
      BuildTextLayout(tmc, tl, rcInPx.Width, rcInPx.Height, null, Document.CompatibilityOptions.UseGdiCompatibleTextLayout, unit);
      tl.MeasureAutoSize();
      tl.MeasureLayout();

      C1.Interop.Point ptOffsetRelativeToPage = GetTopLeftChildrenOffsetRelativeToPage();
      C1TextRange[] rangeArray = new C1TextRange[instances.Count];
      for (int i = 0; i < instances.Count; i++)
      {
        int position = instances[i];
        // Every match has the length of the search string. For example, "abc" found at 10 gives
        // the range (10, 3).
        rangeArray[i] = new C1TextRange(position, findTextParams.Text.Length);
        C1CaretCoords startPos = tmc.FromPixels(tl.GetCaretCoords(position), unit);
        startPos.Offset(ptOffsetRelativeToPage.X, ptOffsetRelativeToPage.Y);
        // The end caret is taken at the match's last character with the trailing flag. For "abc"
        // at 10 that is index 12, whose InsertionIndex is 13.
        C1CaretCoords endPos = tmc.FromPixels(tl.GetCaretCoords(position + findTextParams.Text.Length - 1, true), unit);
        endPos.Offset(ptOffsetRelativeToPage.X, ptOffsetRelativeToPage.Y);
        String nearText;
        int posInNearText;
        Utils.GetNearText(src, position, findTextParams.Text.Length, out nearText, out posInNearText);
        FoundTextPosition fp = new FoundTextPosition(
          new FragmentTextPosition(this, position, 1, startPos, false), 
          new FragmentTextPosition(this, position + findTextParams.Text.Length - 1, 1, endPos, true),
          nearText, posInNearText);
        // The callback runs inside the loop, once per match, before the method returns.
        callback(fp);
      }
      return new C1TextBlockRange(rangeArray);
    }

    public override string ToString()
    {
      return base.ToString();
    }

    /// <summary>
    /// One search hit. Its text range is worked out once from the two insertion indexes and is
    /// handed out only for the fragment that owns the start position.
    /// </summary>
    private class FoundTextPosition : C1FoundPosition
    {
      private FragmentTextPosition _m1;
      private FragmentTextPosition _m2;
      private C1TextBlockRange _range;
      private string _nt;
      private int _pos;

      public FoundTextPosition(FragmentTextPosition p1, FragmentTextPosition p2, string nt, int pos)
      {
        _m1 = p1;
        _m2 = p2;
        _nt = nt;
        _pos = pos;
        _range = new C1TextBlockRange(new C1TextRange[]{
          new C1TextRange(_m1.InsertionIndex, _m2.InsertionIndex - _m1.InsertionIndex)
        });
      }

      public override C1Page GetPage()
      {
        return _m1.RenderFragment.Page;
      }

      public override C1DocumentTextPosition GetStart()
      {
        return _m1;
      }

      public override C1DocumentTextPosition GetEnd()
      {
        return _m2;
      }

      public override object GetFragmentRange(RenderFragment f)
      {
        // The cast to object makes this a reference comparison between the visitor and the
        // fragment.
        if ((object)_m1.Fragment != f)
        {
          return null;
        }
        return _range;
      }

      public override string NearText
      {
        get { return _nt; }
      }

      public override int PositionInNearText
      {
        get { return _pos; }
      }
    }

    /// <summary>
    /// A selection inside a single text fragment, built only through Create.
    /// </summary>
    private class FragmentTextRange : C1DocumentRange
    {
      private RenderTextFragment _fm;
      private C1TextBlockRange _range;
      private FragmentTextPosition _ps;
      private FragmentTextPosition _pe;

      private FragmentTextRange()
      {
      }
      
      public override object GetFragmentRange(RenderFragment f)
      {
        if (f != _fm)
        {
          return null;
        }
        return _range;
      }

      public override string GetText()
      {
        // The text is cut from the fragment's current GetText, read at the time of the call, using
        // the stored start and length.
        return _fm.GetText().Substring(_range[0].StartPosition, _range[0].Length);
      }

      public override void GetPositions(out C1DocumentTextPosition ps, out C1DocumentTextPosition pe)
      {
        ps = _ps;
        pe = _pe;
      }

      public static FragmentTextRange Create(FragmentTextPosition pos1, FragmentTextPosition pos2)
      {
        var i1 = pos1.InsertionIndex;
        var i2 = pos2.InsertionIndex;
        FragmentTextRange t = new FragmentTextRange();
        t._fm = (RenderTextFragment)pos1.RenderFragment;
        // Positions are ordered by insertion index, so _ps is always the earlier one. Equal
        // indexes take the else branch and give an empty range that starts at pos2.
        if (i1 < i2)
        {
          t._ps = pos1; t._pe = pos2;
          t._range = new C1TextBlockRange(new C1TextRange[]{
            new C1TextRange(i1, i2 - i1)
          });
        }
        else
        {
          t._ps = pos2; t._pe = pos1;
          t._range = new C1TextBlockRange(new C1TextRange[]{
            new C1TextRange(i2, i1 - i2)
          });
        }
        return t;
      }
    }
  }

  /// <summary>
  /// Text element with specified text, that represent a Value variable or a fragment of it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RenderValueFragment : RenderTextFragment
  {
    /// <summary>
    /// Initializes new instance of RenderValueFragment class.
    /// </summary>
    /// <param name="renderObject">Reference to the RenderValue object.</param>
    public RenderValueFragment(RenderValue renderObject)
      : base(renderObject)
    {
    }

    /// <summary>
    /// Value fragments add nothing to the hit information beyond what the base CalcHitTest call
    /// sets.
    /// </summary>
    protected override void CalcHitTest(HitTestInfo hti, C1TextLayout.HitTestInfo tlht)
    {
    }

    protected override void InternalBuildTextLayout(C1TextLayout tl)
    {
      var sText = GetText();
      // Empty text adds no runs, and the cleared layout stays empty.
      if (string.IsNullOrEmpty(sText))
      {
        return;
      }
      // The whole text becomes one run with a transparent background and the style's font, color
      // and decoration.
      C1TextFormat tfmt = new C1TextFormat();
      tfmt.BackColor = C1.Interop.C1Colors.Transparent;
      var s = RenderObject.Style;
      tfmt.Culture = s.Culture;
      tfmt.FontData = s.FontData;
      tfmt.FontName = s.FontName;
      tfmt.FontSize = s.FontSize;
      tfmt.FontStretch = s.FontStretch;
      tfmt.FontStyle = s.FontStyle;
      tfmt.FontWeight = s.FontWeight;
      tfmt.ForeColor = s.ForeColor;
      tfmt.TextDecoration = s.TextDecoration;
      tl.AddText(sText, tfmt);
    }

    /// <summary>
    /// Overrides RenderTextFragment.HasText()
    /// </summary>
    /// <returns>Returns true if the fragment has anything to render.</returns>
    public override bool HasText() 
    {
      // A zero length, empty source text or a start at or past the end all mean no text. For
      // "Hello" with FirstCharIndex 5 this is false.
      return Length != 0 &&
        !String.IsNullOrEmpty(RenderObject.Text) && FirstCharIndex < RenderObject.Text.Length;
    }

    /// <summary>
    /// Override for RenderFragment.CreateSame().
    /// </summary>
    /// <returns>New instance of RenderValueFragment class.</returns>
    public override RenderFragment CreateSame()
    {
      return new RenderValueFragment(RenderObject);
    }

    /// <summary>
    /// Returns text inside the fragment or empty string.
    /// </summary>
    /// <returns>Text inside the fragment or empty string.</returns>
    public override string GetText()
    {
      // A negative length takes the rest of the text. For "Hello world" with FirstCharIndex 6,
      // Length -1 gives "world" and Length 3 gives "wor".
      return
        HasText() ?
          (Length < 0 ?
            RenderObject.Text.Substring(FirstCharIndex) : RenderObject.Text.Substring(FirstCharIndex, Length))
          : string.Empty;
    }      

    /// <summary>
    /// Reference to the RenderValue object.
    /// </summary>
    public RenderValue RenderObject
    {
      get { return (RenderValue)base.RenderObject; }
    }
  }
}
