/*
 * Quarters Q1 to Q4 whose values equal their number, so a default zero matches no member.
 */
using System.Windows.Forms;
using DALRINOR.Common;
using DALRINOR.Common.PCL;
using VELVATEC.Common;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
    public enum Quarter
    {
        Q1 = 1,
        Q2 = 2,
        Q3 = 3,
        Q4 = 4
    }
}
