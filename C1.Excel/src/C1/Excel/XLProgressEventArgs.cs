using System;

namespace C1.Excel
{
    /// <summary>
    /// Provides data for the <see cref="ImportProgress"/> event of <see cref="C1XLBook"/>.
    /// </summary>
    public class XLProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Percent is set only here and cannot be changed by handlers.
        /// </summary>
        internal XLProgressEventArgs(float percent)
        {
            Percent = percent;
        }


        private float _percent = 0;

        /// <summary>
        /// Gets the percentage of task complete.
        /// </summary>
        public float Percent
        {
            get { return _percent; }
            private set { _percent = value; }
        }


    }
}
