using System;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// The extension form of HushHelper.IsKeyHushed that VELVATEC.ZENMEDOR.Core's and VELVATEC.ZENMEDOR.LocalJobManager's forms call on a control
    /// (grid.IsKeyHushed()).
    /// </summary>
    public static class HushHelperExtensions
    {
        public static Boolean IsKeyHushed(this Object key)
        {
            return HushHelper.IsKeyHushed(key);
        }
    }
}
