// Stand-in for C1.Win.C1Command's C1TopicBar: a panel of pages whose captions and links take
// their fonts from the bar's page and link styles (one style per caption/link state).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public class C1TopicBar : Panel
    {
        public C1TopicBar()
        {
            PageStyle = new TopicPageStyle(this);
            LinkStyle = new TopicLinkStyle(this);
        }

        public TopicPageStyle PageStyle { get; }

        public TopicLinkStyle LinkStyle { get; }

        /// <summary>The bar's captions are drawn with the normal caption font, its links with the normal link font.</summary>
        internal void StylesChanged()
        {
            Font = LinkStyle.NormalPage.NormalLink.Font;
            foreach (Control page in Controls)
                page.Font = PageStyle.NormalPage.NormalCaption.Font;
        }
    }

    /// <summary>The look of one caption or link state.</summary>
    public class TopicElementStyle
    {
        private readonly C1TopicBar _Bar;
        private Font _Font;

        internal TopicElementStyle(C1TopicBar bar, Font font)
        {
            _Bar = bar;
            _Font = font;
        }

        public Font Font
        {
            get { return _Font; }
            set
            {
                _Font = value ?? throw new ArgumentNullException(nameof(value));
                _Bar.StylesChanged();
            }
        }
    }

    public class TopicPageStates
    {
        internal TopicPageStates(C1TopicBar bar)
        {
            var font = bar.Font;
            NormalCaption = new TopicElementStyle(bar, new Font(font, FontStyle.Bold));
            MouseOverCaption = new TopicElementStyle(bar, new Font(font, FontStyle.Bold));
            PressedCaption = new TopicElementStyle(bar, new Font(font, FontStyle.Bold));
        }

        public TopicElementStyle NormalCaption { get; }
        public TopicElementStyle MouseOverCaption { get; }
        public TopicElementStyle PressedCaption { get; }
    }

    public class TopicLinkStates
    {
        internal TopicLinkStates(C1TopicBar bar)
        {
            var font = bar.Font;
            NormalLink = new TopicElementStyle(bar, font);
            MouseOverLink = new TopicElementStyle(bar, new Font(font, FontStyle.Underline));
            PressedLink = new TopicElementStyle(bar, font);
            DisabledLink = new TopicElementStyle(bar, font);
        }

        public TopicElementStyle NormalLink { get; }
        public TopicElementStyle MouseOverLink { get; }
        public TopicElementStyle PressedLink { get; }
        public TopicElementStyle DisabledLink { get; }
    }

    public class TopicPageStyle
    {
        internal TopicPageStyle(C1TopicBar bar)
        {
            NormalPage = new TopicPageStates(bar);
        }

        public TopicPageStates NormalPage { get; }
    }

    public class TopicLinkStyle
    {
        internal TopicLinkStyle(C1TopicBar bar)
        {
            NormalPage = new TopicLinkStates(bar);
        }

        public TopicLinkStates NormalPage { get; }
    }
}
