using System.Windows.Forms;
using DALRINOR.Common.PCL.CollectionExtensions;
using VELVATEC.Common.Entity;
using VELVATEC.Common;
using VELVATEC.Common.DB;
using VELVATEC.Common.Interfaces;
using VELVATEC.Common.Database_Operations;
using VELVATEC.Common.Pcl.Extensions;
using VELVATEC.Common.Extensions;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
}
