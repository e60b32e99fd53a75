/*
 * Lists where a report forces a break around an item.
 */
namespace DALRINOR.Common.DB.PCL.Reports
{
	public enum ForcePageBreakEnum
	{
		None,
		Before,
		After,
		BeforeAndAfter,
		/// <summary>
		/// Each Page variant is its base member plus 256, e.g. PageAfter = 258.
		/// </summary>
		PageBefore = 256 + Before,
		PageAfter = 256 + After,
		PageBeforeAndAfter = 256 + BeforeAndAfter
	}

}
