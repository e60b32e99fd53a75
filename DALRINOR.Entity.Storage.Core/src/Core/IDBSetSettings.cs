/*
 * Settings contract that adds key-based SetValue and GetValue, where the getter also takes a
 * value.
 */
using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IDBSetSettings : ICTTSettings
    {
        void SetValue(string key, object value);
        object GetValue(string key, object value);
    }
}
