namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// Base interface for data access layers.
	/// </summary>
	public partial interface IDAL
	{
		/// <summary>
		/// Every DAL, including IDBSet and ICommonDbDAL, exposes the provider its connections come
		/// from.
		/// </summary>
		IDBConnectionProvider ConnectionProvider { get; }
	}
}
