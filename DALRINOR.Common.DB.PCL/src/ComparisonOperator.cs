namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// Defines a comparison operator for queries
	/// </summary>
	public enum ComparisonOperator
	{
		/// <summary>
		/// None - i.e. null or empty string.
		/// </summary>
		None = 0,
		/// <summary>
		/// equal to (=)
		/// </summary>
		EqualTo = 1,
		/// <summary>
		/// not equal to (&lt;&gt;)
		/// </summary>
		NotEqualTo = 2,
		/// <summary>
		/// greater than (&gt;)
		/// </summary>
		GreaterThan = 3,
		/// <summary>
		/// less than (&lt;)
		/// </summary>
		LessThan = 4,
		/// <summary>
		/// greater than or equal to (&gt;=)
		/// </summary>
		GreaterThanOrEqualTo = 5,
		/// <summary>
		/// less than or equal to (&lt;=)
		/// </summary>
		LessThanOrEqualTo = 6,
		/// <summary>
		/// not less than (!&lt;)
		/// </summary>
		NotLessThan = 7,
		/// <summary>
		/// not greater than (!&gt;)
		/// </summary>
		NotGreaterThan = 8
	}
}
