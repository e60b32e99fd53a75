/*
 * Turns bookmarks and hyperlinks written during rendering into PDF link annotations. Each bookmark
 * name is recorded with the page and converted bounds current when it was written. A hyperlink to
 * a known bookmark becomes an annotation at once. A link to a bookmark not yet written is
 * buffered, and each later WriteBookmark call resolves and removes every buffered link whose
 * target now exists. PdfPage must be set to the page being drawn before these calls, because both
 * methods record or annotate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;
using GrapeCity.Documents.Pdf;
using C1.Interop;

namespace C1.Document.Util
{
    public class C1GcPdfGraphics : C1ExportGraphics
    {
        [CLSCompliant(false)]
        public Page PdfPage { get; set; }

        [CLSCompliant(false)]
        public C1GcPdfGraphics(GrapeCity.Documents.Drawing.GcGraphics g) : base(g)
        {
        }

        /// <summary>
        /// Maps a bookmark name to its page and converted rectangle; a link built from it uses only
        /// the page and the rectangle's Y for its DestinationXYZ.
        /// </summary>
        internal Dictionary<string, (Page, Rect)> BookmarkDestinations = new Dictionary<string, (Page, Rect)>();
        /// <summary>
        /// Holds links whose bookmark was unknown when written: target name, the page the link sits
        /// on, and its unconverted bounds, which are converted only when the annotation is finally
        /// created.
        /// </summary>
        private List<(string, Page, Rect)> m_hyperlinksBuffer = new List<(string, Page, Rect)>();

        public override void WriteBookmark(string bookmark, Rect bounds)
        {
            // A bookmark name written twice keeps its first destination.
            if (!this.BookmarkDestinations.ContainsKey(bookmark))
                this.BookmarkDestinations.Add(bookmark, (this.PdfPage, (Rect)this.m_gcRect(bounds)));

            if (m_hyperlinksBuffer.Count > 0)
            {
                // The index advances only when an entry stays. After RemoveAt, the next entry
                // shifts into slot i, so incrementing would skip it. For example, with buffer [a,
                // b] and both resolvable, a is removed at 0, b moves to 0 and is removed on the
                // next pass.
                for (int i = 0; i < m_hyperlinksBuffer.Count; )
                {
                    var fwdref = m_hyperlinksBuffer[i].Item1;
                    if (BookmarkDestinations.TryGetValue(fwdref, out var target))
                    {
                        m_hyperlinksBuffer[i].Item2.Annotations.Add(
                            new GrapeCity.Documents.Pdf.Annotations.LinkAnnotation(
                                this.m_gcRect(m_hyperlinksBuffer[i].Item3), 
                                new GrapeCity.Documents.Pdf.DestinationXYZ(target.Item1, (float)target.Item2.Y)));
                        m_hyperlinksBuffer.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        public override void WriteHyperlink(C1Hyperlink hyperlink, Rect bounds)
        {
            if (hyperlink.LinkTarget is C1LinkTarget bmk)
            {
                var id = bmk.Bookmark;
                if (BookmarkDestinations.TryGetValue(id, out var target))
                {
                    this.PdfPage.Annotations.Add(
                        new GrapeCity.Documents.Pdf.Annotations.LinkAnnotation(
                            m_gcRect(bounds),
                            new GrapeCity.Documents.Pdf.DestinationXYZ(target.Item1, (float)target.Item2.Y)));
                }
                else
                {
                    m_hyperlinksBuffer.Add((id, this.PdfPage, bounds));
                }
            }
            else if (hyperlink.LinkTarget is C1LinkTargetFile file)
            {
                var url = file.FileName;
                // Only file targets with no directory and a command containing "open" in any
                // letter case produce an annotation; all other file targets are dropped.
                if (file.Directory == null && file.Command.ToLower().Contains("open"))
                {
                    this.PdfPage.Annotations.Add(
                        new GrapeCity.Documents.Pdf.Annotations.LinkAnnotation(
                            this.m_gcRect(bounds),
                            new GrapeCity.Documents.Pdf.Actions.ActionURI(url)));
                }
            }
        }
    }
}
