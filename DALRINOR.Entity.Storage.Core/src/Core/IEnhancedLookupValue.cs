/*
 * A lookup value that exposes a collection of related lookup values and a refresh event.
 */
using System;
using System.Collections.Generic;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IEnhancedLookupValue : ILookupValue
    {
        IEnumerable<ILookupValue> Values { get; }
        event EventHandler LookupRefreshed;
    }
}
