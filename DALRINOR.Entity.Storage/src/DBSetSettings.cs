/*
 * Stores key/value settings in a database table and serves them from an in-memory dictionary keyed
 * by setting key. Each public method first loads all rows into that cache on first use, then reads
 * or writes through it. Reading an unknown key inserts a row holding the supplied default, so
 * later reads return that value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.DAL;

namespace DALRINOR.Entity.Storage
{
    internal class DBSetSettings : DBSetInternal<DBSetSetting>, IDBSetSettings, ICTTSettings
    {
        /// <summary>
        /// Null until the first call; it is only filled while null, so rows changed elsewhere
        /// afterwards are not seen.
        /// </summary>
        private Dictionary<string, DBSetSetting> _SettingsCache = null;
        public DBSetSettings(IDBConnectionProvider connectionProvider, IEntityDBInitializer settingsInitializer) :
            base(connectionProvider, settingsInitializer)
        {
        }

        public T1 GetCustomSetting<T1>(string key, T1 def)
        {
            InitializeSettings();
            var value = GetValue(key, def);
            // A stored string "5" read with an int default converts to 5.
            return (T1)Convert.ChangeType(value, typeof(T1));

        }

        public void SetValue(string key, object value)
        {
            InitializeSettings();
            var set = _SettingsCache.Values.FirstOrDefault(setting => setting.Key == key);
            if(set == null)
            {
                set = new DBSetSetting() { Key = key, Value = value };
                this.Create(set);
                _SettingsCache.Add(set.Key, set);
            }
            else
            {
                set.Value = value;
                this.Update(set);
            }
        }

        public object GetValue(string key, object value)
        {
            InitializeSettings();
            var set = _SettingsCache.Values.FirstOrDefault(setting => setting.Key == key);
            if (set == null)
            {
                set = new DBSetSetting() { Key = key, Value = value };
                // Unlike SetValue, this keeps the ID returned by Create on the cached entry.
                set.ID = this.Create(set);
                _SettingsCache.Add(set.Key, set);
                return value;
            }
            else
            {
                return set.Value;
            }
        }

        public void SetCustomSetting<T1>(string key, T1 value)
        {
            InitializeSettings();
            SetValue(key, value);
        }

        private void InitializeSettings()
        {
            if (_SettingsCache == null)
            {
                // ToDictionary throws if two rows share a key.
                _SettingsCache = this.Retrieve().ToDictionary(set => set.Key);
            }
        }
    }
}
