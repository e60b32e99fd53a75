/*
 * Declares the handler signature for bulk file importer status events.
 */
using System;

namespace DALRINOR.Common.DB.PCL
{
	public delegate void BulkFileImporterStatusUpdatedEventHandler( Object sender, BulkFileImporterEventArgs e );
}
