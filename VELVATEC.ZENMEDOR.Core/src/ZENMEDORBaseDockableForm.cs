using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Base of the windows that dock in the main form's dock panel.
    /// </summary>
    public class ZENMEDORBaseDockableForm : DockContent
    {
        /// <summary>
        /// The program's overseer (CoreDBUtils.ZENMEDOROverseer), which the docked windows ask
        /// for the user and the connection.
        /// </summary>
        protected ZENMEDOROverseer ZENMEDOROverseer
        {
            get { return CoreDBUtils.ZENMEDOROverseer; }
        }
    }
}
