namespace DALRINOR.Common.DB.PCL.CustomFields
{
	/// <summary>
	/// Ties a validation type to the strategy used unless another is chosen.
	/// </summary>
	public partial interface ICustomValidationType
	{
		/// <summary>
		/// Default strategy for validation type
		/// </summary>
		IValidationTypeStrategy Strategy { get; }
	}
}
