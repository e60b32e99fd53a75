using System;
using VisualHint.SmartPropertyGrid;

namespace VELVATEC.Ixlelio.Shared.Forms
{
    /// <summary>
    /// Event arguments class for a SmartPropertyGrid being populated.
    /// </summary>
    public class PropertyGridPopulatedEventArgs : EventArgs
    {
        /// <summary>
        /// The SmartPropertyGrid
        /// </summary>
        public PropertyGrid SmartPropertyGrid { get; }
        /// <summary>
        /// Initialises a new instance of the <see cref="PropertyGridPopulatedEventArgs"/> class
        /// </summary>
        /// <param name="grid">The PropertyGrid</param>
        public PropertyGridPopulatedEventArgs(PropertyGrid grid)
        {
            // The grid is stored as given with no null check, so handlers must allow for a null
            // grid if the caller passed one.
            SmartPropertyGrid = grid;
        }
    }
}
