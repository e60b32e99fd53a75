using System;
using System.Data;

namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// The host's UI services that non-UI code reaches through CAL.Common.
    /// </summary>
    public interface ICommonCAL
    {
        /// <summary>
        /// Runs the action on the UI thread of the invoker (a form, or whatever the host passes).
        /// </summary>
        void DoOnUIThread(Action action, object invoker);

        /// <summary>
        /// Shows the script history table for editing; OK means the edits are to be kept.
        /// </summary>
        DialogResult ShowScriptHistoryEditForm(DataTable scriptHistory);
    }
}
