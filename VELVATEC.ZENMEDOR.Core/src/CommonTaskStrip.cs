using System.Windows.Forms;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.CollectionExtensions;
using DALRINOR.WinForms.Controls;
using C1.Win.C1Command;
using VELVATEC.Common;
using DALRINOR.Common.Extensions.PCL.CollectionExtensions;
using VELVATEC.Common.Extensions;

namespace VELVATEC.ZENMEDOR.Core
{
}
