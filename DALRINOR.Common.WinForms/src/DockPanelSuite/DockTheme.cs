namespace DALRINOR.DockPanelSuite
{
    /// <summary>
    /// The colour schemes the program offers for its docking windows (Settings menu: Light, Blue,
    /// Dark). ThemeUtils turns one into the DockPanel theme.
    /// </summary>
    public enum DockTheme
    {
        Light = 0,
        Blue = 1,
        Dark = 2,
    }
}
