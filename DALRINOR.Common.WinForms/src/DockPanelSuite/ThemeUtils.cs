using WeifenLuo.WinFormsUI.Docking;

namespace DALRINOR.DockPanelSuite
{
    /// <summary>
    /// Holds the program's current dock theme and gives DockPanels their theme. A DockPanel needs
    /// its Theme before any DockContent is shown in it, so ApplyTheme belongs right after the
    /// panel is created (for a designer-made panel, after InitializeComponent). A theme change
    /// reaches panels made after it; the program restarts to show it everywhere.
    /// </summary>
    public static class ThemeUtils
    {
        public static DockTheme DockPanelTheme { get; set; } = DockTheme.Light;

        /// <summary>
        /// A new theme object for the given scheme; each DockPanel gets its own.
        /// </summary>
        public static ThemeBase CreateTheme(DockTheme theme)
        {
            return new SimpleDockPanelTheme(theme);
        }

        /// <summary>
        /// Gives the panel the current DockPanelTheme.
        /// </summary>
        public static void ApplyTheme(DockPanel dockPanel)
        {
            ApplyTheme(dockPanel, DockPanelTheme);
        }

        /// <summary>
        /// Makes theme the current DockPanelTheme and gives it to the panel.
        /// </summary>
        public static void ApplyTheme(DockPanel dockPanel, DockTheme theme)
        {
            DockPanelTheme = theme;
            dockPanel.Theme = CreateTheme(theme);
        }
    }
}
