using System;
using System.Data;

using System.Threading;
using System.Windows.Forms;

using DALRINOR.Common;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.View.Core;

using WeifenLuo.WinFormsUI.Docking;

namespace DALRINOR.Entity.View.WinForms
{
    public abstract class CALBase : ICommonCAL
    {
        public SynchronizationContext SynchronizationContext => SynchronizationContext.Current;

        private SynchronizationContext _uiContext = SynchronizationContext.Current;

        private SynchronizationContext UIContext => _uiContext ?? (_uiContext = SynchronizationContext.Current);

        public void BeginInvokeOnMainThread(Action action)
        {
            // Send runs the action synchronously and blocks until it finishes, despite the method
            // name; it uses the context captured on the UI thread, so it can be called from
            // worker threads.
            UIContext.Send(nul => action(), null);
        }

        public void BeginInvokeOnMainThread<TParam>(Action<TParam> action, TParam iv)
        {
            UIContext.Send(inv => action((TParam) inv), iv);
        }

        public void DoOnUIThread(Action action)
        {
            UIContext.Send(nul => action(), null);
        }

        public void DoOnUIThread<TParam>(Action<TParam> action, TParam iv)
        {
            UIContext.Send(inv => action((TParam) inv), iv);
        }

        /// <summary>
        /// On the invoker's thread when it is a control (waiting for the action), else as DoOnUIThread(action).
        /// </summary>
        public void DoOnUIThread(Action action, object invoker)
        {
            if (invoker is Control control) { control.DoOnUIThread(action.Invoke, true); }
            else { DoOnUIThread(action); }
        }

        /// <summary>
        /// The script history in an editable grid over the current form; the numbers of both DialogResults match.
        /// </summary>
        public Core.DialogResult ShowScriptHistoryEditForm(DataTable scriptHistory)
        {
            return (Core.DialogResult)SelectListForm.ShowEditableGrid(scriptHistory, PlatformUtils.CurrentForm, "Script History", "The scripts run on the database; changes are kept on OK.");
        }

        public virtual void ShowLongProcessRunner(Action action, string message)
        {
            // The form owns running the action while shown modally; disposal follows when the
            // dialog closes.
            using (var longProcessRunnerForm = new LongProcessRunnerForm(action.Invoke, message))
            {
                Cursor.Current = Cursors.WaitCursor;
                longProcessRunnerForm.ShowDialog(PlatformUtils.CurrentForm);
                // Reset only runs if ShowDialog returns normally; an exception leaves the wait
                // cursor set.
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
