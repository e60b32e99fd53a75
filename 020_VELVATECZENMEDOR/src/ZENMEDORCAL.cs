using DALRINOR.Entity.View.WinForms;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The program's CAL (DALRINOR.Entity.View.Core.CAL.Common, set at start): 011's WinForms CALBase as it stands.
    /// </summary>
    internal sealed class ZENMEDORCAL : CALBase
    {
    }
}
