/*
 * Requires each lookup value to expose an editable Description string.
 */
using System.ComponentModel;

using System;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Lookup Type
    /// </summary>
    public interface ILookupValue
    {
        string Description
        {
            get; set;
        }
    }
}
