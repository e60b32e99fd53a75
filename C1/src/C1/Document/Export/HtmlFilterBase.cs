/*
 * Writes the document as one HTML file in which each exported page becomes a section holding an
 * inline SVG, optionally followed by a navigator with page controls and an outline tree. The base
 * class drives the calls: Init writes the whole head (embedded CSS and scripts, print page rules,
 * page bounds) and opens the body and content div, ExportPage runs once per page in the range,
 * ExportFinished writes the navigator and closes the markup, and Deinit always runs last.
 * ExportPage fills m_bookmarks and ExportFinished reads it, so outline targets can only resolve
 * after every page has been drawn. When SingleFile is false, image files go to a folder named
 * after the output file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using GrapeCity.Documents.Drawing;
using Dd = GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using System.IO;
using System.Globalization;
using Interop = C1.Interop;

namespace C1.Document.Export
{
  /// <summary>Provides a base class for all HTML filters.</summary>
  public abstract class HtmlFilterBase : GraphicsFilter
  {
    /// <summary>Gets or sets whether the output should include navigator HTML.</summary>
    public bool ShowNavigator = true;

    /// <summary>Gets or sets whether the output should be a single file, versus an HTML file and image files.</summary>
    public bool SingleFile = true;

    /// <summary>Gets or sets whether special glyphs should be drawn even when the font doesn't have certain characters for them.</summary>
    public bool DrawSpecialSymbols = true;

    /// <summary>Gets or sets the position of the rendering in the output's navigator.</summary>
    public HtmlFilter.NavigatorPositions NavigatorPosition;

    /// <summary>
    /// Created in Init over the main stream, used by every writing helper, and disposed and cleared
    /// in Deinit, so it is only valid between those two calls.
    /// </summary>
    private XmlWriter _writer;
    /// <summary>
    /// Empty in single-file mode; otherwise the images folder beside the output file, passed to the
    /// graphics object and used for the outline GIFs.
    /// </summary>
    private string _localPath;

    /// <summary>
    /// Bookmark name mapped to the page number it was drawn on, filled by ExportPage and read by
    /// InsertOutline; when a name repeats, the later page wins.
    /// </summary>
    private Dictionary<string, int> m_bookmarks = new Dictionary<string, int>();

    /// <summary>
    /// Upper page bound used when no Range is set.
    /// </summary>
    internal abstract int CountPages();

    /// <summary>
    /// The script goes into the src attribute as a base64 data URI, not as element text, so it
    /// needs no XML escaping; WriteFullEndElement forces an explicit closing script tag.
    /// </summary>
    private void AddJsInline(string js)
    {
      _writer.WriteStartElement("script");
      _writer.WriteAttributeString("type", "text/javascript");
      byte[] binaryData = Encoding.UTF8.GetBytes(js);
      _writer.WriteAttributeString("src", "data:text/javascript;base64," + System.Convert.ToBase64String(binaryData));
      _writer.WriteFullEndElement();
    }

    private static string EncodeJsString(string value)
    {
      var sb = new StringBuilder(value.Length);
      foreach (char c in value)
      {
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '-' || c == '.')
          sb.Append(c);
        else
          sb.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
      }
      return sb.ToString();
    }

    /// <summary>
    /// WriteString escapes XML-special characters such as '&lt;' and '&amp;' in the CSS text.
    /// </summary>
    private void AddCssInline(string css)
    {
      _writer.WriteStartElement("style");
      _writer.WriteAttributeString("type", "text/css");
      _writer.WriteString(css);
      _writer.WriteEndElement();
    }

    /// <summary>
    /// Writes one li for the node and recurses into its children inside a hidden nested ul; a node
    /// whose target stays empty is skipped together with its whole subtree.
    /// </summary>
    private void InsertOutline(OutlineNode node)
    {
      string target = String.Empty;
      switch (node.LinkTarget)
      {
        // PageIndex is zero-based, so PageIndex 4 gives "page5", the same id ExportPage gives that
        // section; the link is kept only if that page is in Range and not above MaxPageNumber.
        case C1LinkTargetPage ctp:
          var pageIndex = ctp.PageIndex + 1;
          if ((Range == null || Range.Contains(pageIndex)) && (!MaxPageNumber.HasValue || pageIndex <= MaxPageNumber.Value))
          {
            target = "page" + pageIndex;
          }
          break;
        // A bookmark resolves through m_bookmarks and is kept only when its page passes the same
        // range checks; if no bookmarks were collected at all, its name is used without a check.
        case C1.Document.C1LinkTarget ctl:
          var bookmarkName = ctl.Bookmark;
          if (m_bookmarks.ContainsKey(bookmarkName))
          {
            var bmPageIndex = m_bookmarks[bookmarkName];
            if ((Range == null || Range.Contains(bmPageIndex)) && (!MaxPageNumber.HasValue || bmPageIndex <= MaxPageNumber.Value))
            {
              target = bookmarkName;
            }
          }
          else if (m_bookmarks.Count == 0)
          {
            target = (ctl as C1LinkTarget)?.Bookmark;
          }
          break;
      }

      // Link targets of any other type leave target empty, so their nodes are not written.
      if (target.Length > 0)
      {
        _writer.WriteStartElement("li");
        bool hasChildren = node.HasChildren;
        StringBuilder sb = new StringBuilder();
        if (hasChildren)
        {
          sb.Append("<a class='toggleTocChildren' href='javascript:void()' onclick='toggleTocChildren(this)' onmousedown='event.preventDefault()'>+</a>");
        }
        // Placeholder {2} adds the double-click toggle only to nodes that have children.
        sb.Append(string.Format(
          "<a href='javascript:void()' onclick='navigate(\"{0}\")' onmousedown='event.preventDefault()'{2}>{1}</a>",
          EncodeJsString(target),
          C1.Document.Util.C1HtmlGraphics.m_ab(node.Caption),
          hasChildren ? " ondblclick='toggleTocChildren(this)'" : ""));
        // WriteRaw skips escaping, so the anchors go in as markup inside the li.
        _writer.WriteRaw(sb.ToString());
        if (hasChildren)
        {
          _writer.WriteStartElement("ul");
          _writer.WriteAttributeString("style", "display:none");
          foreach (OutlineNode child in node.Children)
          {
            InsertOutline(child);
          }
          _writer.WriteEndElement();
        }
        _writer.WriteEndElement();
      }
    }

    /// <summary>Initializes the export filter.</summary>
    protected override void Init()
    {
      // Multi-file output derives its images folder from FileName, so it cannot run without one.
      if (string.IsNullOrEmpty(FileName) && SingleFile == false)
        throw new Exception(Strings.HtmlFilterFileNameIsEmpty);
      // For example, FileName "C:\out\report.html" gives the images folder "C:\out\report_images".
      if (SingleFile)
        _localPath = string.Empty;
      else
        _localPath = String.Format("{0}\\{1}_images", System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(this.FileName)), System.IO.Path.GetFileNameWithoutExtension(this.FileName));

      // ExportFinished recomputes this with the same expression; the two must agree so the head
      // assets match the navigator markup.
      bool haveToc = this.Document.Outlines.Count > 0;

      XmlWriterSettings localSettings_ = new XmlWriterSettings();
      localSettings_.Encoding = Encoding.UTF8;
      localSettings_.Indent = true;
      _writer = System.Xml.XmlWriter.Create(GetMainStream(), localSettings_);

      //append head, title, style, script
      _writer.WriteStartElement("html");
      _writer.WriteStartElement("head");
      string title = Path.GetFileNameWithoutExtension(this.FileName);
      // The title is the file name without extension, or a single space when that is empty.
      _writer.WriteElementString("title", (String.IsNullOrEmpty(title)) ? " " : title);

      _writer.WriteStartElement("meta");
      _writer.WriteAttributeString("charset", "utf-8");
      _writer.WriteEndElement();

      this.AddCssInline(Utils.GetStringEmbeddedResource("HTMLExportGenericCSS.css"));
      // The paged stylesheet is added only in paginated mode.
      if (IsPaginated())
        this.AddCssInline(Utils.GetStringEmbeddedResource("HTMLExportPagedCSS.css"));
      this.AddJsInline(Utils.GetStringEmbeddedResource("HTMLExportGenericJS.js"));

      // set size and margins
      if (PageSettings != null)
      {
        var pgAttr= new StringBuilder("@media print{@page{size:");
        var paperSize = PageSettings.PaperSize.ToString();
        // A two-character name of letter then digit, such as "A4", is used directly as the CSS
        // size keyword; any other size is written in inches with two decimals, e.g. 8.5 by 11
        // gives "8.50in 11.00in;".
        if (paperSize.Length == 2 && char.IsLetter(paperSize, 0) && char.IsDigit(paperSize, 1))
        {
          pgAttr.Append(paperSize);
          if (PageSettings.Landscape)
            pgAttr.Append(" landscape");
          pgAttr.Append(";");
        }
        else
        {
          double w = this.PageSettings.Width.Convert(UnitTypeEnum.Inch);
          double h = this.PageSettings.Height.Convert(UnitTypeEnum.Inch);
          pgAttr.Append(w.ToString("F", CultureInfo.InvariantCulture)).Append("in ");
          pgAttr.Append(h.ToString("F", CultureInfo.InvariantCulture)).Append("in;");
        }
        // Paginated output gets zero page margins; otherwise the left and top margins are written
        // in points.
        if (IsPaginated())
        {
          // in paginated mode, svg will go to the edges of the page
          pgAttr.Append("margin:0;");
          pgAttr.Append("a[href]:after {content:none};");
        }
        else
        {
          var left = PageSettings.LeftMargin.Convert(UnitTypeEnum.Point);
          var top = PageSettings.TopMargin.Convert(UnitTypeEnum.Point);
          pgAttr.Append("margin-left:").Append(left.ToString("F", CultureInfo.InvariantCulture)).Append("pt;");
          pgAttr.Append("margin-top:").Append(top.ToString("F", CultureInfo.InvariantCulture)).Append("pt;");
        }
        pgAttr.Append("}}");
        AddCssInline(pgAttr.ToString());
      }

      // define boundaries
      int minPage, maxPage;
      // These bounds become the script variables curPage, minPage and maxPage; with no Range they
      // are 1 and CountPages().
      if (Range == null)
      {
        minPage = 1;
        maxPage = CountPages();
      }
      else
      {
        minPage = Range.GetMinPage(1);
        maxPage = Range.GetMaxPage(CountPages());
      }
      AddJsInline(string.Format("var curPage = {0};" +
                                "var minPage = {0};" +
                                "var maxPage = {1};", minPage, maxPage));
      // The navigator is needed only when it has something to show: pages to step through or an
      // outline.
      bool needNavigator = ShowNavigator && (IsPaginated() || haveToc);
      if (needNavigator)
      {
        // The [FLOAT] placeholder becomes the enum name, "Left" or "Right".
        AddCssInline(Utils.GetStringEmbeddedResource("HTMLExportNavigatorCSS.css").Replace("[FLOAT]", NavigatorPosition.ToString()));
        AddJsInline(Utils.GetStringEmbeddedResource("HTMLExportNavigatorJS.js"));
        if (IsPaginated())
        {
          AddCssInline(Utils.GetStringEmbeddedResource("HTMLExportPageNavigatorCSS.css"));
          AddJsInline(Utils.GetStringEmbeddedResource("HTMLExportPageNavigatorJS.js"));
        }
        if (haveToc)
        {
          // bring the images
          IImage imgDotted = Utils.GetImageEmbeddedResource("dotted.gif");
          IImage imgDottedAngle = Utils.GetImageEmbeddedResource("dottedangle.gif");

          StringBuilder sOutlineCSS = new StringBuilder(Utils.GetStringEmbeddedResource("HTMLExportTocCSS.css"));

          // The outline CSS refers to rep_images/ URLs; single-file output replaces them with
          // base64 GIF data URIs, otherwise with the images folder name relative to the HTML file.
          if (SingleFile)
          {
            byte[] bitmapBytes = GetGif(imgDotted);
            sOutlineCSS.Replace("url(rep_images/dotted.gif)",
              string.Format("url(data:image/gif;base64,{0})", Convert.ToBase64String(bitmapBytes)));
            bitmapBytes = GetGif(imgDottedAngle);
            sOutlineCSS.Replace("url(rep_images/dottedangle.gif)",
              string.Format("url(data:image/gif;base64,{0})", Convert.ToBase64String(bitmapBytes)));
          }
          else
          {
            // point the css to the images folder
            string checkedFolderName = Path.GetFileName(_localPath);
            sOutlineCSS.Replace("url(rep_images/dotted.gif)",
              string.Format("url(\"{0}/dotted.gif\")", checkedFolderName));
            sOutlineCSS.Replace("url(rep_images/dottedangle.gif)",
              string.Format("url(\"{0}/dottedangle.gif\")", checkedFolderName));
          }
          AddCssInline(sOutlineCSS.ToString());
          AddJsInline(Utils.GetStringEmbeddedResource("HTMLExportTocJS.js"));

          // In multi-file mode both GIFs are also written into the images folder, creating it when
          // absent.
          if (!SingleFile)
          {
            string destDir = _localPath;
            if (!Directory.Exists(destDir))
              Directory.CreateDirectory(destDir);
            File.WriteAllBytes($"{destDir}\\dotted.gif", GetGif(imgDotted));
            File.WriteAllBytes($"{destDir}\\dottedangle.gif", GetGif(imgDottedAngle));
          }
        }
      }

      _writer.WriteEndElement();//end of head

      //append body and content container
      _writer.WriteStartElement("body");
      _writer.WriteStartElement("div");
      _writer.WriteAttributeString("id", "content");
      // Without page navigation the content is shifted 350px to the right when the navigator is
      // shown.
      if (needNavigator && !IsPaginated())
      {
        _writer.WriteAttributeString("style", string.Format("position:absolute;left:{0}px", 350));
      }
    }

    /// <summary>
    /// Image holders return their stored bytes unchanged; any other image is turned into a bitmap
    /// and saved as GIF, and the bitmap is disposed only when the conversion says so.
    /// </summary>
    private byte[] GetGif(IImage image)
    {
      if (image is Dd.Image imgHolder)
      {
        if (imgHolder.InMemoryData != null)
          return imgHolder.InMemoryData;

        using (var stream = imgHolder.ToStream())
          return stream.ToArray();
      }

      {
        // for other types than Image holder, we need to convert it to a bitmap
        var bitmap = image.ToGcBitmap(out bool disposeBitmap);
        using (var stream = new MemoryStream())
        {
          bitmap.SaveAsGif(stream);
          if (disposeBitmap)
            bitmap.Dispose();
          return stream.ToArray();
        }
      }
    }

    /// <summary>Deinitializes the export filter.</summary>
    protected override void Deinit()
    {
      // Runs from the base class's finally block, so the writer is disposed even after
      // cancellation or an exception.
      if (_writer != null) _writer.Dispose();
      _writer = null;
    }

    /// <summary>Finishes the export filter.</summary>
    protected override void ExportFinished()
    {
      //close content container
      _writer.WriteEndElement();

      // Must match the decision made in Init, which already wrote the navigator CSS and scripts.
      bool haveToc = Document.Outlines.Count > 0;
      bool needNavigator = ShowNavigator && (IsPaginated()
          || haveToc);
      //append navigator
      int numPages = (Range == null) ? CountPages() : Range.GetPageCount(1, CountPages());

      // determine beginning page
      int minPage = (Range == null) ? 1 : Range.GetMinPage(1);
      // With at most one page, the next and last buttons are written disabled; first and previous
      // always start disabled because viewing begins at minPage.
      bool pageIsSingle = numPages <= 1;
      if (needNavigator)
      {
        _writer.WriteStartElement("div");
        _writer.WriteAttributeString("id", "navigator");
        _writer.WriteAttributeString("style", "position:absolute;top:10px");

        _writer.WriteRaw("<a id='toggleNavigator' onclick='toggleNavigator(this)' href='javascript:void'>&lt;&lt;</a>");
        if (IsPaginated())
        {
          // append navigator rewind options
          _writer.WriteStartElement("nav");
          _writer.WriteAttributeString("id", "navPage");
          StringBuilder sPageNav = new StringBuilder();
          // Placeholders: {0} the page count, {4} the starting page shown in the input, {7} the
          // disabled attribute for next and last, and the rest are button titles.
          sPageNav.Append("<button onclick='javascript:navFirst()' id='navFirst' title='{1}' disabled='disabled'>&lt;&lt;</button>"); //firstpage
          sPageNav.Append("<button onclick='javascript:navPrev()' id='navPrev' title='{2}' disabled='disabled'>&lt;</button>"); //prevpage
          sPageNav.Append("<input type='text' id='navPageNum' title='{3}' value='{4}' onchange='navMove(this)'/> of <span id='pageNum'>{0}</span>" //Go to page
                       + "<button onclick='javascript:navNext()' id='navNext' title='{5}' {7}>&gt;</button>" //nextpage
                       + "<button onclick='javascript:navLast()' id='navLast' title='{6}' {7}>&gt;&gt;</button>"); //lastpage
          _writer.WriteRaw(String.Format(sPageNav.ToString(),
                           numPages.ToString(),
                           "First Page",
                           "Back",
                           "Go to Page",
                           minPage,
                           "Forward",
                           "Last Page",
                           pageIsSingle ? " disabled='disabled'" : ""));
          _writer.WriteEndElement();
        }
        // toc rewind options
        if (haveToc)
        {
          _writer.WriteStartElement("nav");
          _writer.WriteAttributeString("id", "navToc");
          _writer.WriteRaw(String.Format("<h4>{0}</h4>", "Table of Contents"));
          _writer.WriteStartElement("div");
          _writer.WriteAttributeString("id", "navTocList");

          _writer.WriteStartElement("ul");
          // Written after all pages are exported, so m_bookmarks holds every bookmark the outline
          // can refer to.
          foreach (OutlineNode node in Document.Outlines)
          {
            InsertOutline(node);
          }
          _writer.WriteEndElement();//end ul

          _writer.WriteEndElement();
          _writer.WriteEndElement();//end navToc
        }
        _writer.WriteEndElement();
      }

      //close tags
      _writer.WriteEndElement();
      // Closes html after body; Flush pushes buffered output to the main stream before Deinit
      // disposes the writer.
      _writer.WriteEndElement();
      _writer.Flush();
    }

    /// <summary>Creates a new instance of the HTML graphics class.</summary>
    protected virtual C1.Document.Util.C1HtmlGraphics CreateGraphics(XmlWriter doc, C1Page page, string imageFolder, bool singleFile, bool drawSpecialSymbols = false)
    {
      // Builds the graphics object from the filter's own writer, images folder and flags.
      return new C1.Document.Util.C1HtmlGraphics(_writer, page, _localPath, SingleFile, DrawSpecialSymbols, false);
    }

    /// <summary>Exports a page to the target format.</summary>
    /// <param name="page">Page to be exported.</param>
    protected override void ExportPage(C1Page page)
    {
      //add page
      _writer.WriteStartElement("section");
      // The section id is "page" plus PageNo when positive, else PageIndex + 1; outline links and
      // page navigation target this id.
      _writer.WriteAttributeString("id", String.Format("page{0}", (page.PageNo > 0 ? page.PageNo : (1 + page.PageIndex)).ToString()));

      //page attributes
      int pageWidth = (int)Math.Round(Unit.Convert(page.FullWidth, this.Document.MeasurementUnits, UnitTypeEnum.Dip));
      // Page size is converted from document units to DIPs and rounded to whole pixels.
      int pageHeight = (int)Math.Round(Unit.Convert(page.FullHeight, this.Document.MeasurementUnits, UnitTypeEnum.Dip));
      if (this.PageSettings != null)
      {
        // Only the width gets the right margin added; the height is left unchanged.
        pageWidth += (int)Math.Round(this.PageSettings.RightMargin.Convert(UnitTypeEnum.Dip));
      }

      // The same size is applied to the section's style and to the svg element.
      _writer.WriteAttributeString("style", $"width:{pageWidth.ToString()}px;height:{pageHeight.ToString()}px;");

      //append svg element attributes
      _writer.WriteStartElement("svg");
      // Declares the xlink namespace on the svg element.
      _writer.WriteAttributeString("xmlns", "xlink", null, "http://www.w3.org/1999/xlink");
      _writer.WriteAttributeString("width", pageWidth.ToString());
      _writer.WriteAttributeString("height", pageHeight.ToString());

      //append content
      using (var service = CreateGraphics(_writer, page, _localPath, SingleFile, DrawSpecialSymbols))
      {
        page.Draw(service, new Interop.Point(0, 0), null, null, DrawAttrs.Default);
        // When the first fragment renders a RenderPdf, each of its links that has a non-null Link
        // is written as a hyperlink over its bounds.
        if (page.Fragments.Count > 0)
        {
          var rpdf = (page.Fragments[0].RenderObject as RenderPdf);
          if (rpdf != null)
          {
            foreach (var ann in ((RenderPdfFragment)page.Fragments[0]).Links)
            {
              var objAnnot = ann.Link;
              if (objAnnot != null)
              {
                service.WriteHyperlink(objAnnot, ann.Bounds);
              }
            }
            // m_a is called on every 50th page and on the last page; pages falls back to 1 when
            // Pages is null.
            int pgNo = page.PageIndex + 1, pages = this.Pages != null ? this.Pages.Count : 1;
            if ((pgNo % 50) == 0 || (pgNo) == (pages)) rpdf.m_a();
          }
        }
        service.WriteLinks();

        // Merges the bookmarks recorded while drawing this page into m_bookmarks, overwriting
        // earlier pages for repeated names.
        foreach (string bookmarkKey in service.p_b.Keys)
        {
          int pageNo = service.p_b[bookmarkKey];
          if (m_bookmarks.ContainsKey(bookmarkKey))
            m_bookmarks[bookmarkKey] = pageNo;
          else
            m_bookmarks.Add(bookmarkKey, pageNo);
        }
      }
      _writer.WriteEndElement(); //end svg
      _writer.WriteEndElement(); //end page
    }
  }
}
