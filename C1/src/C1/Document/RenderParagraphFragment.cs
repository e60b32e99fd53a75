/*
 * Maps a character range of a paragraph onto the paragraph's content items so the range can be
 * laid out, returned as text, or hit-tested. A fragment covers Length characters starting at
 * FirstCharIndex in the paragraph's concatenated text, and Length -1 means through the end.
 * FromChatToParaObjectIndex turns a paragraph-wide index into an item index plus an offset inside
 * that item. InternalBuildTextLayout and GetText both resolve the first and last characters this
 * way, then take the partial first item, the whole middle items and the partial last item.
 * Hit-testing resolves a single index the same way to pick the hyperlink and tooltip.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using C1.Document.Util;
using C1.Interop;

namespace C1.Document
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RenderParagraphFragment : RenderTextFragment
    {
        public RenderParagraphFragment(RenderParagraph renderObject)
            : base(renderObject)
        {
        }

        /// <summary>
        /// Typed view of the base render object; the cast holds because the only constructor takes
        /// a RenderParagraph.
        /// </summary>
        public RenderParagraph RenderObject { get { return (RenderParagraph)base.RenderObject; } }

        // from global index to paragraph object index plus local index
        // sets both indices to -1 if the index is past the end of the paragraph
        // obviously doesn't consider any other fragments (hyphens)
        private void FromChatToParaObjectIndex(int index, out int paraObjIdx, out int localCharIdx)
        {
            // Walks the items, adding up their TextContentLength. With item lengths 3 and 5, index
            // 4 stops at item 1 (which starts at 3) and gives local index 1, while index 8 runs
            // past both items and yields -1, -1.
            int logicalStart = 0;
            paraObjIdx = 0;
            while (paraObjIdx < RenderObject.Content.Count)
            {
                int len = RenderObject.Content[paraObjIdx].TextContentLength;
                if (index < logicalStart + len)
                    break;
                logicalStart += len;
                paraObjIdx++;
            }
            // Also reached when Content is empty, so callers check for -1 before indexing Content.
            if (paraObjIdx >= RenderObject.Content.Count)
            {
                paraObjIdx = -1;
                localCharIdx = -1;
                return;
            }
            Debug.Assert(index >= logicalStart);
            localCharIdx = index - logicalStart;
        }

        protected override void CalcHitTest(HitTestInfo hti, C1TextLayout.HitTestInfo tlht)
        {
            int idx, localIdx;
            // tlht.TextPosition is relative to this fragment's text, so FirstCharIndex is added to
            // get the paragraph-wide index.
            FromChatToParaObjectIndex(FirstCharIndex + tlht.TextPosition, out idx, out localIdx);
            // A position past the last item leaves hti untouched.
            if (idx >= 0)
            {
                var paraObject = RenderObject.Content[idx];
                // The content item's hyperlink wins, and the paragraph's own hyperlink is used
                // only when the item has none; the tooltip follows the same rule, with an empty
                // string treated as missing.
                hti.Hyperlink = paraObject.Hyperlink;
                if (hti.Hyperlink == null)
                    hti.Hyperlink = RenderObject.Hyperlink;

                hti.ToolTip = paraObject.ToolTip;
                if (string.IsNullOrEmpty(hti.ToolTip))
                    hti.ToolTip = RenderObject.ToolTip;
            }
        }
        /// <summary>
        /// Adds the covered text to tl with one AddText call per content item, each with that
        /// item's Style, so runs with different styles stay separate in the layout.
        /// </summary>
        protected override void InternalBuildTextLayout(C1TextLayout tl)
        {
            // safeguards
            if (Length == 0) return;
            if (!RenderObject.HasContent) return;

            int firstIdx, firstLocalCharIdx;
            FromChatToParaObjectIndex(FirstCharIndex, out firstIdx, out firstLocalCharIdx);
            if (firstIdx == -1 || firstLocalCharIdx == -1)
                return;

            int lastIdx, lastLocalCharIdx;
            // Length -1 means the fragment runs to the paragraph end, so the last item is found
            // directly instead of by index.
            if (Length == -1)
            {
                // select until the last character, 
                lastIdx = RenderObject.Content.Count - 1;
                while (lastIdx > firstIdx && RenderObject.Content[lastIdx].TextContentLength <= 0) // empty content items are allowed, but can not be the last ones - skip it
                    lastIdx--;
                // The loop stops at firstIdx at the latest, and that item holds at least one
                // character because the first character was located in it, so this index is not
                // negative.
                lastLocalCharIdx = RenderObject.Content[lastIdx].TextContentLength - 1;
            }
            else
            {
                // Example: with item lengths 3 and 5, FirstCharIndex 1 and Length 5 give a first
                // position of (0, 1) and a last index of 5, which resolves to (1, 2).
                FromChatToParaObjectIndex(FirstCharIndex + Length - 1, out lastIdx, out lastLocalCharIdx);
            }
            if (lastIdx == -1 || lastLocalCharIdx == -1)
                return;

            Debug.Assert(firstIdx <= lastIdx);
            if (firstIdx > lastIdx)
            {
                return;
            }
            // For a single item the inclusive range becomes Substring(first, last - first + 1);
            // with local indices 1 and 2 that is two characters.
            if (firstIdx == lastIdx)
            {
                Debug.Assert(firstLocalCharIdx <= lastLocalCharIdx);
                if (firstLocalCharIdx > lastLocalCharIdx)
                {
                    return;
                }
                var paraObject = RenderObject.Content[firstIdx];
                tl.AddText(paraObject.TextContent.Substring(firstLocalCharIdx, lastLocalCharIdx - firstLocalCharIdx + 1), paraObject.Style);
                return;
            }
            // first
            var curPara = RenderObject.Content[firstIdx];
            // The first item contributes from firstLocalCharIdx to its end, and the last item
            // contributes up to and including lastLocalCharIdx; in the example above that is
            // characters 1-2 of item 0 and characters 0-2 of item 1.
            tl.AddText(curPara.TextContent.Substring(firstLocalCharIdx), curPara.Style);
            // items in the middle
            for (int i = firstIdx + 1; i < lastIdx; i++)
            {
                curPara = RenderObject.Content[i];
                // Empty middle items are skipped rather than added as empty runs.
                if (!string.IsNullOrEmpty(curPara.TextContent))
                    tl.AddText(curPara.TextContent, curPara.Style);
            }
            // last
            curPara = RenderObject.Content[lastIdx];
            tl.AddText(curPara.TextContent.Substring(0, lastLocalCharIdx + 1), curPara.Style);
        }

        /// <summary>
        /// Reports text only when the fragment's first character falls inside some content item;
        /// the end of the range is not checked.
        /// </summary>
        public override bool HasText()
        {
            if (!RenderObject.HasContent || Length == 0)
                return false;
            int idx1, idx2;
            FromChatToParaObjectIndex(FirstCharIndex, out idx2, out idx1);
            return idx2 != -1 && idx1 != -1;
        }

        public override RenderFragment CreateSame()
        {
            return new RenderParagraphFragment(RenderObject);
        }
        /// <summary>
        /// Returns the same characters that InternalBuildTextLayout lays out, resolved the same
        /// way, but as one plain string without styles.
        /// </summary>
        public override string GetText()
        {
            // safeguards
            if (Length == 0) return string.Empty;
            if (!RenderObject.HasContent) return string.Empty;

            int firstIdx, firstLocalCharIdx;
            FromChatToParaObjectIndex(FirstCharIndex, out firstIdx, out firstLocalCharIdx);
            if (firstIdx == -1 || firstLocalCharIdx == -1)
                return string.Empty;

            int lastIdx, lastLocalCharIdx;
            if (Length == -1)
            {
                // select until the last character, 
                lastIdx = RenderObject.Content.Count - 1;
                while (lastIdx > firstIdx && RenderObject.Content[lastIdx].TextContentLength <= 0) // empty content items are allowed, but can not be the last ones - skip it
                    lastIdx--;
                lastLocalCharIdx = RenderObject.Content[lastIdx].TextContentLength - 1;
            }
            else
            {
                FromChatToParaObjectIndex(FirstCharIndex + Length - 1, out lastIdx, out lastLocalCharIdx);
            }
            if (lastIdx == -1 || lastLocalCharIdx == -1)
                return string.Empty;

            Debug.Assert(firstIdx <= lastIdx);
            if (firstIdx > lastIdx)
            {
                return string.Empty;
            }
            if (firstIdx == lastIdx)
            {
                Debug.Assert(firstLocalCharIdx <= lastLocalCharIdx);
                if (firstLocalCharIdx > lastLocalCharIdx)
                {
                    return string.Empty;
                }
                var paraObject = RenderObject.Content[firstIdx];
                return paraObject.TextContent.Substring(firstLocalCharIdx, lastLocalCharIdx - firstLocalCharIdx + 1);
            }

            // first
            StringBuilder sb = new StringBuilder(RenderObject.Content[firstIdx].TextContent.Substring(firstLocalCharIdx));

            // items in the middle
            for (int i = firstIdx + 1; i < lastIdx; i++)
            {
                // Unlike the layout path, middle items are appended even when empty;
                // StringBuilder.Append adds nothing for a null or empty string, so the result is
                // the same.
                sb.Append(RenderObject.Content[i].TextContent);
            }
            // last
            sb.Append(RenderObject.Content[lastIdx].TextContent.Substring(0, lastLocalCharIdx + 1));
            return sb.ToString();
        }
    }
}
