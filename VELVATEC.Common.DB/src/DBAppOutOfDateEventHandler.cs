using System.Data;

namespace VELVATEC.Common.DB
{
	/// <summary>
	/// Raised by DBAppVersionOverseer.OutOfDate with the table of assemblies whose versions do not
	/// match what the database expects.
	/// </summary>
	public delegate void DBAppOutOfDateEventHandler(object sender, DataTable mismatchedVersionsTable);
}
