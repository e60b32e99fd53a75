using System.Data.SQLite;
using VELVATEC.Common;
using VELVATEC.Common.DB;
using DALRINOR.Entity.Storage.SQLite;
using VELVATEC.Common.Entity;
using VELVATEC.Common.Extensions;
using VELVATEC.Common.Pcl.Extensions;

namespace VELVATEC.ZENMEDOR.Core.BidLetting.BIP
{
}
