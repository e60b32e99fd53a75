/*
 * Exposes the SQL text a DAL uses to empty a table.
 */
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
	public interface IDbScriptsDAL : IDAL
	{
        string UtilEmptyTableSQL { get; }
	}
}
