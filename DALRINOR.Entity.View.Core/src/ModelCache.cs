/*
 * Holds a copy of an object's values for the properties declared on TInterface and on the
 * interfaces it extends, using reflection. SaveToCache copies from a given object into an internal
 * TModel, created on first use. LoadFromCache copies those values back onto any TInterface
 * implementor, and it needs an earlier SaveToCache or the initializing constructor. The property
 * list is built once and reused.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DALRINOR.Entity.View.Core
{
    public class ModelCache<TModel, TInterface> where TModel : TInterface, new()
    {
        #region Fields

        private TModel _Cache;
        private IEnumerable<PropertyInfo> _InterfaceProperties;

        #endregion

        #region Constructor

        public ModelCache()
        {

        }

        public ModelCache(TModel initializer)
        {
            SaveToCache(initializer);
        }

        #endregion

        #region Properties

        public bool IsInitialized { get; private set; }

        #endregion

        #region Methods

        public void LoadFromCache(TInterface implementor)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("ModelCache must be initialized with Save(T object) before loading.");
            }
            foreach (var prop in GetInterfaceProperties())
            {
                // Each value is assigned as is, so the copy is shallow: reference-typed values end
                // up shared between the snapshot and the target.
                prop.SetValue(implementor, prop.GetValue(_Cache));
            }
        }

        public void SaveToCache(TInterface implementor)
        {
            if (_Cache == null)
            {
                // The same TModel instance is reused on every later save and simply overwritten.
                _Cache = new TModel();
            }

            foreach (var prop in GetInterfaceProperties())
            {
                prop.SetValue(_Cache, prop.GetValue(implementor));
            }

            IsInitialized = true;
        }

        private IEnumerable<PropertyInfo> GetInterfaceProperties()
        {
            if (_InterfaceProperties != null)
            {
                return _InterfaceProperties;
            }
            var ret = new List<PropertyInfo>();
            // Reflection on an interface type returns only its own declared properties, so the
            // interfaces it extends are added one by one. Every listed property needs both a
            // getter and a setter, or GetValue or SetValue throws.
            ret.AddRange(typeof(TInterface).GetRuntimeProperties());
            foreach (var type in typeof(TInterface).GetTypeInfo().ImplementedInterfaces)
            {
                ret.AddRange(type.GetRuntimeProperties());
            }

            _InterfaceProperties = ret;
            return _InterfaceProperties;
        }

        #endregion
    }
}
