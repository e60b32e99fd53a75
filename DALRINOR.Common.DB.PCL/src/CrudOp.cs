namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// An enumeration representing the possible CRUD operations
	/// </summary>
	public enum CrudOp
	{
		/// <summary>
		/// Create is 0, so a default CrudOp value means Create.
		/// </summary>
		Create,
		Retrieve,
		Update,
		Delete,

		/// <summary>
		/// The name callers also use for Retrieve.
		/// </summary>
		READ = Retrieve
	}
}
