using System.Data.SQLite;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.SQLite;
using DALRINOR.WinForms.Controls;
using VELVATEC.Common;
using VELVATEC.Common.Entity;
using VELVATEC.Common.DB;
using C1.Win.C1FlexGrid;
using VELVATEC.Common.Extensions;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core.BidLetting.BIP
{
}
