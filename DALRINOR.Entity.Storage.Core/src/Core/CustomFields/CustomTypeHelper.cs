using System;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
	public static class CustomTypeHelper
	{
		#region Other

		/// <summary>
		/// Returns SQL literal text, not a .NET value, so the result can be placed straight into a
		/// script. For example, Real gives 0.0, Char gives two single quotes, and every date type
		/// gives the quoted 1/1/1900 literal. A type without a case, such as NVarChar or Money,
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static string GetDefaultValue(System.Data.SqlDbType type)
		{
			switch (type)
			{
				case System.Data.SqlDbType.BigInt:
					return "0";

				case System.Data.SqlDbType.Binary:
					return "0";

				case System.Data.SqlDbType.Bit:
					return "0";

				case System.Data.SqlDbType.Char:
					return "''";

				case System.Data.SqlDbType.DateTime:
					return "'1/1/1900'";

				case System.Data.SqlDbType.Decimal:
					return "0";

				case System.Data.SqlDbType.Float:
					return "0";

				case System.Data.SqlDbType.Int:
					return "0";

				case System.Data.SqlDbType.Real:
					return "0.0";

				case System.Data.SqlDbType.SmallDateTime:
					return "'1/1/1900'";

				case System.Data.SqlDbType.VarChar:
					return "''";

				case System.Data.SqlDbType.Date:
					return "'1/1/1900'";

				case System.Data.SqlDbType.DateTime2:
					return "'1/1/1900'";

				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		#endregion
	}
}
