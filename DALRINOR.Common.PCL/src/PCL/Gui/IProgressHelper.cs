/*
 * Disposable contract for setting the main status from an integer, a status string or both, and
 * for hiding the main progress.
 */
using System;
namespace DALRINOR.Common.PCL.Gui
{
    public interface IProgressHelper : IDisposable
    {
        void SetMainStatus(int pct);
        void SetMainStatus(string status);
        void SetMainStatus(string status, int i);
        void HideMainProgress();
    }
}
