using System.Windows.Forms;

namespace DALRINOR.Common.Extensions {

	/// <summary>
	/// This is a static class for containing UI Extensions.
	/// </summary>
	public static class UIExtensions {

		/// <summary>
		/// This method determines if control needs an invoke, and if so, performs the action passed in.
		/// If not, the method performs the action directly.  The invoke is done asynchronously, so if you must
		/// have something executed synchronously then pass true to the runSynchronously parameter.
		/// </summary>
		/// <param name="control">The control on which to perform the action.</param>
		/// <param name="action">The action to perform.</param>
		/// <param name="runSynchronously">If true, the action will be performed synchronously.  Otherwise it will be performed
		/// asynchronously on the UI thread.</param>
		public static void DoOnUIThread(this Control control, MethodInvoker action, bool runSynchronously = false) {
			// On a disposed or disposing control, the action is silently dropped rather than run.
			if (control == null || control.IsDisposed || control.Disposing) {
				return;
			}

			// InvokeRequired is false when no window handle exists yet, so the action then runs on
			// the calling thread.
			if (control.InvokeRequired) {
				if (runSynchronously) {
					control.Invoke(action);
				}
				else {
					control.BeginInvoke(action);
				}
			}
			else {
				// Already on the UI thread, the action always runs synchronously, whatever
				// runSynchronously says.
				action();
			}
		}
	}
}
