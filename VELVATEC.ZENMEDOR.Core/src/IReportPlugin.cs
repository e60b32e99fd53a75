using C1.Win.FlexReport;
using VELVATEC.Common.Interfaces;
using VELVATEC.Common.RecordsFilter;

namespace VELVATEC.ZENMEDOR.Core
{
}
