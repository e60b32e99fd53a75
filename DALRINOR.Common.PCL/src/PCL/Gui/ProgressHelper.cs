/*
 * Wraps a progress display obtained from the static Creator. Each constructor asks Creator for an
 * IProgressHelper, and every status method and Dispose forward to it, so a using block closes the
 * display. Creator must be set before any instance is constructed.
 */
using System;


namespace DALRINOR.Common.PCL.Gui
{
    public class ProgressHelper : IDisposable
    {
        public static readonly int NO_PROGRESS = -1;
        public static IProgressHelperCreator Creator { get; set; }

        private readonly IProgressHelper _Helper;

        public ProgressHelper(string status)
        {
            // A null Creator makes this throw NullReferenceException.
            _Helper = Creator.GetHelper(status);
        }

        public ProgressHelper(string rebuildingIndexes, bool useCurrentForm)
        {
            _Helper = Creator.GetHelper(rebuildingIndexes, useCurrentForm);
        }

        public void Dispose()
        {
            _Helper.Dispose();
        }

        public void SetMainStatus(int pct)
        {
            _Helper.SetMainStatus(pct);
        }

        public void SetMainStatus(string status)
        {
            _Helper.SetMainStatus(status);
        }

        public void SetMainStatus(string status, int i)
        {
            _Helper.SetMainStatus(status, i);
        }

        public void HideMainProgress()
        {
            _Helper.HideMainProgress();
        }



    }
}
