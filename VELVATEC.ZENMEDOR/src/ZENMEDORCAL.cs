using DALRINOR.Entity.View.WinForms;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The program's CAL (DALRINOR.Entity.View.Core.CAL.Common, set at start): DALRINOR.Entity.View.WinForms's WinForms CALBase as it stands.
    /// </summary>
    internal sealed class ZENMEDORCAL : CALBase
    {
    }
}
