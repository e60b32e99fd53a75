using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DALRINOR.DockPanelSuite
{
    /// <summary>
    /// A plain, flat DockPanel theme in the colours of one DockTheme. The DockPanelSuite package
    /// ships no theme of its own (a DockPanel refuses to show content under its placeholder), so
    /// this one draws what docking needs: document and tool-window tabs, pane captions with close
    /// and auto-hide buttons, and the auto-hide tab strips. Splitters, dock windows and drag
    /// indicators are the package's own default parts.
    /// </summary>
    internal class SimpleDockPanelTheme : ThemeBase
    {
        public SimpleDockPanelTheme(DockTheme theme)
        {
            // Colors is set once here; every strip and caption reads it on each paint.
            Colors = ThemeColors.For(theme);
            Skin = new DockPanelSkin();

            // A new DockPanel carries the package's placeholder theme; its plain parts are taken
            // over, and the parts that draw tabs and captions are replaced below.
            using (var plainPanel = new DockPanel())
            {
                // The temporary panel is disposed at the end of this block; only its factory
                // objects are kept.
                var plain = plainPanel.Theme.Extender;
                Extender.DockWindowFactory = plain.DockWindowFactory;
                Extender.DockPaneSplitterControlFactory = plain.DockPaneSplitterControlFactory;
                Extender.WindowSplitterControlFactory = plain.WindowSplitterControlFactory;
                Extender.AutoHideWindowFactory = plain.AutoHideWindowFactory;
                Extender.DockIndicatorFactory = plain.DockIndicatorFactory;
                Extender.PaneIndicatorFactory = plain.PaneIndicatorFactory;
                Extender.PanelIndicatorFactory = plain.PanelIndicatorFactory;
                Extender.DockOutlineFactory = plain.DockOutlineFactory;
            }
            // These three are built with this theme, so everything they create draws in its
            // Colors.
            Extender.DockPaneStripFactory = new DockPaneStripFactory(this);
            Extender.DockPaneCaptionFactory = new DockPaneCaptionFactory(this);
            Extender.AutoHideStripFactory = new AutoHideStripFactory(this);
        }

        internal ThemeColors Colors { get; }

        #region Colours

        /// <summary>
        /// Colour roles: Active is the active item of the focused pane. Selected is the active item
        /// or caption of an unfocused pane, and the auto-hide tabs. Inactive is every other tab.
        /// Background lies behind and between them.
        /// </summary>
        internal sealed class ThemeColors
        {
            public Color Background;
            public Color ActiveBack;
            public Color ActiveText;
            public Color SelectedBack;
            public Color SelectedText;
            public Color InactiveBack;
            public Color InactiveText;

            public static ThemeColors For(DockTheme theme)
            {
                switch (theme)
                {
                    case DockTheme.Blue:
                        return new ThemeColors
                        {
                            Background = Color.FromArgb(41, 57, 85),
                            ActiveBack = Color.FromArgb(255, 242, 157),
                            ActiveText = Color.Black,
                            SelectedBack = Color.FromArgb(206, 212, 221),
                            SelectedText = Color.Black,
                            InactiveBack = Color.FromArgb(77, 96, 130),
                            InactiveText = Color.White,
                        };
                    case DockTheme.Dark:
                        return new ThemeColors
                        {
                            Background = Color.FromArgb(45, 45, 48),
                            ActiveBack = Color.FromArgb(0, 122, 204),
                            ActiveText = Color.White,
                            SelectedBack = Color.FromArgb(63, 63, 70),
                            SelectedText = Color.White,
                            InactiveBack = Color.FromArgb(37, 37, 38),
                            InactiveText = Color.FromArgb(208, 208, 208),
                        };
                    // Light, and any value not listed above.
                    default:
                        return new ThemeColors
                        {
                            Background = Color.FromArgb(238, 238, 242),
                            ActiveBack = Color.FromArgb(0, 122, 204),
                            ActiveText = Color.White,
                            SelectedBack = Color.FromArgb(204, 206, 219),
                            SelectedText = Color.Black,
                            InactiveBack = Color.FromArgb(228, 228, 232),
                            InactiveText = Color.FromArgb(68, 68, 68),
                        };
                }
            }
        }

        #endregion

        #region Drawing helpers

        private const int TextPadding = 6;
        /// <summary>
        /// Buttons are 14 px squares; ButtonRectangle leaves 3 px between them, and document tabs
        /// reserve 14 + 4 = 18 px for one.
        /// </summary>
        private const int ButtonSize = 14;

        private static void DrawCross(Graphics g, Rectangle r, Color color)
        {
            using (var pen = new Pen(color, 1.6f))
            {
                // The cross is inset 3 px on each side, so a 14 px button gets an 8 × 8 px cross.
                r.Inflate(-3, -3);
                g.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
                g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top);
            }
        }

        private static void DrawPin(Graphics g, Rectangle r, Color color, bool autoHide)
        {
            using (var pen = new Pen(color, 1.4f))
            {
                // In the 8 × 8 px inset of a 14 px button, the lying pin's head is 5 × 4 px
                // starting 2 px in. The standing pin's head is 4 × 5 px, with its needle at x + 4.
                r.Inflate(-3, -3);
                if (autoHide)
                {
                    // Lying pin: the window is hidden at the edge.
                    g.DrawRectangle(pen, r.Left + r.Width / 3, r.Top + 2, r.Width * 2 / 3, r.Height - 4);
                    g.DrawLine(pen, r.Left, r.Top + r.Height / 2, r.Left + r.Width / 3, r.Top + r.Height / 2);
                }
                else
                {
                    // Standing pin: the window is docked.
                    g.DrawRectangle(pen, r.Left + 2, r.Top, r.Width - 4, r.Height * 2 / 3);
                    g.DrawLine(pen, r.Left + r.Width / 2, r.Top + r.Height * 2 / 3, r.Left + r.Width / 2, r.Bottom);
                }
            }
        }

        private static Rectangle ButtonRectangle(Rectangle area, int indexFromRight)
        {
            // Slot 0 is the right-most button and each further slot lies 17 px to the left; the
            // button is centred vertically. In an area at x 0, 200 wide and 21 high, slot 0 is at
            // (183, 3) and slot 1 at (166, 3).
            return new Rectangle(area.Right - (ButtonSize + 3) * (indexFromRight + 1), area.Top + (area.Height - ButtonSize) / 2, ButtonSize, ButtonSize);
        }

        /// <summary>
        /// States with no auto-hide counterpart, such as Document, Float or Hidden, come back
        /// unchanged, which CanAutoHide reads as no pin.
        /// </summary>
        private static DockState ToggleAutoHide(DockState state)
        {
            switch (state)
            {
                case DockState.DockLeft: return DockState.DockLeftAutoHide;
                case DockState.DockRight: return DockState.DockRightAutoHide;
                case DockState.DockTop: return DockState.DockTopAutoHide;
                case DockState.DockBottom: return DockState.DockBottomAutoHide;
                case DockState.DockLeftAutoHide: return DockState.DockLeft;
                case DockState.DockRightAutoHide: return DockState.DockRight;
                case DockState.DockTopAutoHide: return DockState.DockTop;
                case DockState.DockBottomAutoHide: return DockState.DockBottom;
                default: return state;
            }
        }

        #endregion

        #region Pane tab strip

        private sealed class DockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            private readonly SimpleDockPanelTheme _Theme;

            public DockPaneStripFactory(SimpleDockPanelTheme theme)
            {
                _Theme = theme;
            }

            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new SimpleDockPaneStrip(pane, _Theme);
            }
        }

        /// <summary>
        /// One row of flat tabs. Document tabs sit above the pane and the active one carries a
        /// close button; tool-window tabs sit below it and show only when the pane holds more than
        /// one window. Tabs that do not fit share the width.
        /// </summary>
        private sealed class SimpleDockPaneStrip : DockPaneStripBase
        {
            private readonly SimpleDockPanelTheme _Theme;

            public SimpleDockPaneStrip(DockPane pane, SimpleDockPanelTheme theme)
                : base(pane)
            {
                _Theme = theme;
                // Painted only in OnPaint and double-buffered; it repaints on every resize because
                // tab widths depend on the width.
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            private bool IsDocument
            {
                get { return Appearance == DockPane.AppearanceStyle.Document; }
            }

            protected override int MeasureHeight()
            {
                // Tool-window tabs take no height when the pane is auto-hidden or holds a single
                // window. Otherwise the strip is the font height plus 8 px.
                if (!IsDocument && (DockPane.IsAutoHide || Tabs.Count <= 1))
                {
                    return 0;
                }
                return Font.Height + 8;
            }

            private void CalculateTabs()
            {
                // Every document tab reserves room for the close button, not only the active one,
                // so widths stay put when another tab is activated.
                int extra = IsDocument ? ButtonSize + 4 : 0;
                var widths = new int[Tabs.Count];
                int total = 0;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    // A null TabText measures as empty.
                    widths[i] = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? string.Empty, Font).Width + 2 * TextPadding + extra;
                    total += widths[i];
                }
                int x = 0;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    int width = widths[i];
                    // When the tabs are too wide, each one shrinks in proportion, but never below
                    // its padding and button room. Tabs of 100 and 200 px in a 150 px strip become
                    // 50 and 100 px. The total > 0 test keeps the division defined.
                    if (total > ClientSize.Width && total > 0)
                    {
                        width = Math.Max(extra + 2 * TextPadding, widths[i] * ClientSize.Width / total);
                    }
                    Tabs[i].Rectangle = new Rectangle(x, 0, width, ClientSize.Height);
                    x += width;
                }
            }

            private Rectangle CloseButtonRectangle(Tab tab)
            {
                return ButtonRectangle(GetTabBounds(tab), 0);
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                // Rectangle stays null until CalculateTabs has run; such a tab has empty bounds.
                return tab.Rectangle ?? Rectangle.Empty;
            }

            protected override void EnsureTabVisible(IDockContent content)
            {
                // Tabs share the width instead of scrolling, so every tab is always visible.
            }

            protected override int HitTest(Point point)
            {
                // Tabs are laid out again first, since they may have changed since the last paint.
                CalculateTabs();
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (GetTabBounds(Tabs[i]).Contains(point))
                    {
                        return i;
                    }
                }
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                var path = new GraphicsPath();
                // Whichever tab is dragged, the outline is the whole pane, in screen coordinates.
                path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
                return path;
            }

            protected override void OnRefreshChanges()
            {
                base.OnRefreshChanges();
                // Repaints after the package reports changed tabs or activation.
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button != MouseButtons.Left || !IsDocument)
                {
                    return;
                }
                int index = HitTest(e.Location);
                // Only the active tab has a close area, the same rectangle that OnPaint draws the
                // cross in.
                if (index >= 0 && Tabs[index].Content == DockPane.ActiveContent && CloseButtonRectangle(Tabs[index]).Contains(e.Location))
                {
                    TryCloseTab(index);
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var colors = _Theme.Colors;
                e.Graphics.Clear(colors.Background);
                CalculateTabs();
                foreach (Tab tab in Tabs)
                {
                    Rectangle rect = GetTabBounds(tab);
                    bool selected = tab.Content == DockPane.ActiveContent;
                    // The active tab uses ActiveBack in the focused pane and SelectedBack in an
                    // unfocused one; all other tabs use InactiveBack.
                    Color back = selected ? (DockPane.IsActivated ? colors.ActiveBack : colors.SelectedBack) : colors.InactiveBack;
                    Color fore = selected ? (DockPane.IsActivated ? colors.ActiveText : colors.SelectedText) : colors.InactiveText;
                    using (var brush = new SolidBrush(back))
                    {
                        e.Graphics.FillRectangle(brush, rect);
                    }
                    // A 1 px line in the background colour along each tab's right edge separates
                    // neighbouring tabs.
                    using (var pen = new Pen(colors.Background))
                    {
                        e.Graphics.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom);
                    }
                    // Leaves out the close-button room that CalculateTabs reserves on every
                    // document tab.
                    Rectangle textRect = new Rectangle(rect.X + TextPadding, rect.Y, rect.Width - 2 * TextPadding - (IsDocument ? ButtonSize + 4 : 0), rect.Height);
                    // NoPrefix shows an ampersand in a tab text as itself, not as a mnemonic
                    // underline.
                    TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, textRect, fore,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                    if (IsDocument && selected && tab.Content.DockHandler.CloseButtonVisible)
                    {
                        DrawCross(e.Graphics, CloseButtonRectangle(tab), fore);
                    }
                }
            }
        }

        #endregion

        #region Pane caption

        private sealed class DockPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            private readonly SimpleDockPanelTheme _Theme;

            public DockPaneCaptionFactory(SimpleDockPanelTheme theme)
            {
                _Theme = theme;
            }

            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
            {
                return new SimpleDockPaneCaption(pane, _Theme);
            }
        }

        /// <summary>
        /// The title bar of a tool-window pane: its caption text, a close button and, for docked or
        /// auto-hidden panes, a pin that switches auto-hide on and off.
        /// </summary>
        private sealed class SimpleDockPaneCaption : DockPaneCaptionBase
        {
            private readonly SimpleDockPanelTheme _Theme;

            public SimpleDockPaneCaption(DockPane pane, SimpleDockPanelTheme theme)
                : base(pane)
            {
                _Theme = theme;
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            private bool CanAutoHide
            {
                // Floating panes, and states that ToggleAutoHide leaves as they are, get no pin.
                get { return !DockPane.IsFloat && ToggleAutoHide(DockPane.DockState) != DockPane.DockState; }
            }

            private bool CanClose
            {
                get { return DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButtonVisible; }
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 8;
            }

            protected override void OnRefreshChanges()
            {
                base.OnRefreshChanges();
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }
                // The close button holds slot 0. The pin takes slot 1 beside it, or slot 0 when
                // there is no close button; OnPaint uses the same slots.
                if (CanClose && ButtonRectangle(ClientRectangle, 0).Contains(e.Location))
                {
                    DockPane.CloseActiveContent();
                }
                else if (CanAutoHide && ButtonRectangle(ClientRectangle, CanClose ? 1 : 0).Contains(e.Location))
                {
                    DockPane.DockState = ToggleAutoHide(DockPane.DockState);
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var colors = _Theme.Colors;
                Color back = DockPane.IsActivated ? colors.ActiveBack : colors.SelectedBack;
                Color fore = DockPane.IsActivated ? colors.ActiveText : colors.SelectedText;
                e.Graphics.Clear(back);
                int buttons = (CanClose ? 1 : 0) + (CanAutoHide ? 1 : 0);
                // Each shown button takes 17 px from the right, so the text ends 6 px left of the
                // left-most button.
                Rectangle textRect = new Rectangle(TextPadding, 0, ClientSize.Width - 2 * TextPadding - buttons * (ButtonSize + 3), ClientSize.Height);
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, textRect, fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                if (CanClose)
                {
                    DrawCross(e.Graphics, ButtonRectangle(ClientRectangle, 0), fore);
                }
                if (CanAutoHide)
                {
                    DrawPin(e.Graphics, ButtonRectangle(ClientRectangle, CanClose ? 1 : 0), fore, DockPane.IsAutoHide);
                }
            }
        }

        #endregion

        #region Auto-hide strip

        private sealed class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            private readonly SimpleDockPanelTheme _Theme;

            public AutoHideStripFactory(SimpleDockPanelTheme theme)
            {
                _Theme = theme;
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new SimpleAutoHideStrip(panel, _Theme);
            }
        }

        /// <summary>
        /// The strips along the panel's edges that hold one tab per auto-hidden window; the
        /// package shows a window when its tab is hovered or clicked.
        /// </summary>
        private sealed class SimpleAutoHideStrip : AutoHideStripBase
        {
            /// <summary>
            /// Strips are laid out and drawn in this order: top, bottom, left, right.
            /// </summary>
            private static readonly DockState[] AutoHideStates =
            {
                DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide,
            };

            private readonly SimpleDockPanelTheme _Theme;
            /// <summary>
            /// Keyed by content, one tab per auto-hidden window; every CalculateTabs call rebuilds
            /// it.
            /// </summary>
            private readonly Dictionary<IDockContent, Rectangle> _TabBounds = new Dictionary<IDockContent, Rectangle>();

            public SimpleAutoHideStrip(DockPanel panel, SimpleDockPanelTheme theme)
                : base(panel)
            {
                _Theme = theme;
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 8;
            }

            /// <summary>
            /// The strip covers the whole panel and relies on its Region to let the dock windows
            /// show; where a Region does not cut a child window (Mono), it would hide them, so it
            /// stays behind them: the dock windows leave its edge strips uncovered.
            /// </summary>
            protected override void OnParentChanged(EventArgs e)
            {
                base.OnParentChanged(e);
                if (Parent != null)
                {
                    // Each control added to the parent later, such as a new dock window, goes in
                    // front of the strip again.
                    Parent.ControlAdded += (sender, args) => SendToBack();
                    SendToBack();
                }
            }

            private static bool IsVertical(DockState state)
            {
                return state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
            }

            private void CalculateTabs()
            {
                _TabBounds.Clear();
                foreach (DockState state in AutoHideStates)
                {
                    Rectangle strip = GetTabStripRectangle(state);
                    // Tabs run from the strip's top on the side strips and from its left on the
                    // top and bottom ones. There are 2 px between tabs and 6 px more between
                    // panes. Tabs of 60 and 80 px in one pane sit at 0 and 62, and the next pane
                    // starts at 150.
                    int position = IsVertical(state) ? strip.Top : strip.Left;
                    foreach (Pane pane in GetPanes(state))
                    {
                        foreach (Tab tab in pane.AutoHideTabs)
                        {
                            // Tab length is the text width plus 12 px; on side strips it is the
                            // tab's height, since the text is turned.
                            int length = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? string.Empty, Font).Width + 2 * TextPadding;
                            _TabBounds[tab.Content] = IsVertical(state)
                                ? new Rectangle(strip.Left, position, strip.Width, length)
                                : new Rectangle(position, strip.Top, length, strip.Height);
                            position += length + 2;
                        }
                        position += TextPadding;
                    }
                }
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                // Rebuilds the bounds of every tab on each call.
                CalculateTabs();
                Rectangle bounds;
                return _TabBounds.TryGetValue(tab.Content, out bounds) ? bounds : Rectangle.Empty;
            }

            protected override IDockContent HitTest(Point point)
            {
                CalculateTabs();
                // Returns null when the point lies on no tab.
                foreach (var pair in _TabBounds)
                {
                    if (pair.Value.Contains(point))
                    {
                        return pair.Key;
                    }
                }
                return null;
            }

            protected override void OnRefreshChanges()
            {
                base.OnRefreshChanges();
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var colors = _Theme.Colors;
                e.Graphics.Clear(colors.Background);
                CalculateTabs();
                foreach (DockState state in AutoHideStates)
                {
                    foreach (Pane pane in GetPanes(state))
                    {
                        foreach (Tab tab in pane.AutoHideTabs)
                        {
                            // Every tab is present: CalculateTabs above walked the same states,
                            // panes and tabs.
                            Rectangle rect = _TabBounds[tab.Content];
                            using (var brush = new SolidBrush(colors.SelectedBack))
                            {
                                e.Graphics.FillRectangle(brush, rect);
                            }
                            string text = tab.Content.DockHandler.TabText ?? string.Empty;
                            if (IsVertical(state))
                            {
                                // Drawn turned a quarter clockwise, reading from top to bottom.
                                var saved = e.Graphics.Save();
                                // The origin moves to the tab's top-right corner and is then
                                // turned 90°. The layout box is as wide as the tab is high, so an
                                // 80 px tall, 21 px wide tab gets an 80 × 21 box.
                                e.Graphics.TranslateTransform(rect.Right, rect.Top);
                                e.Graphics.RotateTransform(90);
                                using (var brush = new SolidBrush(colors.SelectedText))
                                using (var format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                                {
                                    // Graphics.DrawString is used here because TextRenderer does
                                    // not follow the rotation.
                                    e.Graphics.DrawString(text, Font, brush, new RectangleF(0, 0, rect.Height, rect.Width), format);
                                }
                                // Restored so the next tab is drawn unrotated.
                                e.Graphics.Restore(saved);
                            }
                            else
                            {
                                TextRenderer.DrawText(e.Graphics, text, Font, rect, colors.SelectedText,
                                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
