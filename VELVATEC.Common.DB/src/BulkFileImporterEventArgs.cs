using System;


namespace VELVATEC.Common.DB
{
	/// <summary>
	/// Just a small helper class for <see cref="BulkFileImporter.BulkFileImporterStatusUpdated"/> event arguments.
	/// </summary>
	public class BulkFileImporterEventArgs : EventArgs
	{
		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="pctDone">pctDone</param>
		public BulkFileImporterEventArgs(int pctDone)
		{
			// Only PctDone is set here; Status stays null.
			this.PctDone = pctDone;
		}
		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="status"></param>
		public BulkFileImporterEventArgs(string status)
		{
			// Only Status is set here; PctDone stays 0.
			this.Status = status;
		}
		/// <summary>
		/// Get or sets the importing process progress to show in the progress bar
		/// </summary>
		public int PctDone { get; set; }
		/// <summary>
		/// Get or sets the message to show the status of the current process
		/// </summary>
		public string Status { get; set; }
	}
}
