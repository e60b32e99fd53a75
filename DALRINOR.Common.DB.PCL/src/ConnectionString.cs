namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// An enumeration representing the types of ConnectionStrings 
	/// that can be offered by a database connection provider.
	/// </summary>
	public enum ConnectionString
	{
		/// <summary>
		/// Probably SQL Server Native Client 2012.0. ADO.NET.
		/// </summary>
		ADONET,
		/// <summary>
		/// Use this one if you're using any features that could cause MSDTC to cause blow up (e.g. opening multiple DB connections in the same thread, or across multiple threads).
		/// </summary>
		ADONETDTCSafe,
		/// <summary>
		/// Members are numbered 0 to 2 in declaration order. Reordering them changes any stored or
		/// passed numeric value.
		/// </summary>
		LegacyADODB
	}
}
