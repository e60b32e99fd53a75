/*
 * Declares a void callback taking one InputBoxValidatingArgs, with no sender.
 */
using System.Windows.Forms;

namespace DALRINOR.Common.WinForms
{
	public delegate void InputBoxValidatingHandler(InputBoxValidatingArgs e);
}
