/*
 * Declares a void callback taking one DataTableFormInitializeEventArgs, without sender.
 */
using System.Windows.Forms;

using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.WinForms
{
	public delegate void DataTableFormInitializeEventHandler(DataTableFormInitializeEventArgs e);
}
