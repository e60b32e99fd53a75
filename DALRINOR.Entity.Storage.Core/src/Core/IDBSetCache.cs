/*
 * Cache contract with a Reset method and a Refreshed event.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IDBSetCache
    {
        void Reset();
        event EventHandler Refreshed;
    }
}
