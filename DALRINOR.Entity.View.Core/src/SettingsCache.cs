/*
 * A MemoryCache whose model is the settings object itself, with snapshots kept in a separate
 * TCache instance, so the edit methods save and restore the subclass's own TInterface properties.
 */
using System.ComponentModel;

namespace DALRINOR.Entity.View.Core
{
    public abstract class SettingsCache<TModel, TCache, TInterface> : MemoryCache<TCache, TInterface> where TModel : SettingsCache<TModel, TCache, TInterface>, TInterface where TCache : class, TInterface, new() where TInterface : class, INotifyPropertyChanged
    {
        #region Constructor

        protected SettingsCache()
        {
            Model = this as TInterface;
        }

        #endregion
    }
}
