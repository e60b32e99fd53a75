using System.Windows.Forms;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.CollectionExtensions;
using C1.Win.C1Command;
using VELVATEC.Common;
using VELVATEC.Common.Pcl.Extensions;

namespace VELVATEC.ZENMEDOR.Core
{
}
