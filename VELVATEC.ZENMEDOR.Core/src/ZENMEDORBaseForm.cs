using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Base of the program's windows (the main form, dialogs and plugin windows).
    /// </summary>
    public class ZENMEDORBaseForm : Form
    {
    }
}
