namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// Interface that describes storage-device agnostic means of retrieving top level DALs
	/// </summary>
	public interface ICommonDAL
	{
		/// <summary>
		/// Gets the common DB DAL
		/// </summary>
		ICommonDbDAL Db { get; }

		/// <summary>
		/// Gets the app version DAL
		/// </summary>
		IDbAppVersionDAL AppVersion { get; }

	    /// <summary>
	    /// Another top-level DAL exposed through this aggregate, alongside Db and AppVersion.
	    /// </summary>
	    IDbScriptsDAL DbScripts { get; }
	}
}
