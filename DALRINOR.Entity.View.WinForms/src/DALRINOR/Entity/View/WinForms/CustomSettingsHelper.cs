/*
 * Stores a form's settings in two dictionaries that the caller owns and passes to every call.
 * Window bounds go into one dictionary and every other value into another. Get and Set pick the
 * dictionary by checking whether the value or default is a BindingDockContentSettings.
 * OnSerializing flattens the general dictionary into one delimited string and turns the bounds
 * into a list of pairs. OnDeserialized rebuilds both dictionaries, and every restored general
 * value comes back as a string, so GetCustomSetting has to convert it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DALRINOR.Entity.View.WinForms
{
    /// <summary>
    /// Position and size of one docked window, stored under a key in the bounds dictionary.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BindingDockContentSettings
    {
        [DataMember]
        public int X { get; set; }
        [DataMember]
        public int Y { get; set; }
        [DataMember]
        public int Width { get; set; }
        [DataMember]
        public int Height { get; set; }
    }

    /// <summary>
    /// One key and its bounds, in the list form that OnSerializing writes and OnDeserialized reads.
    /// </summary>
    [Serializable]
    public class DictionaryHelper
    {
        public string Key { get; set; }
        public BindingDockContentSettings Value { get; set; }
    }
    public static class CustomSettingsHelper
    {
        /// <summary>
        /// A null def fails the type test and falls through to the general dictionary, even when T
        /// is BindingDockContentSettings.
        /// </summary>
        public static T GetCustomSetting<T>(string key, T def, Dictionary<string, object> customSettings, Dictionary<string, BindingDockContentSettings> formSettings)
        {
            if (def is BindingDockContentSettings)
            {
                BindingDockContentSettings settings;
                if (formSettings.TryGetValue(key, out settings))
                {
                    def = (T)(object)settings;
                    return def;
                }

                return def;
            }
            object valueType = default(T);
            if (customSettings.TryGetValue(key, out valueType))
            {
                // After a round trip through OnDeserialized every stored value is a string, so
                // a string is converted to T when T is not itself string or object.
                if (valueType is string && !(valueType is T))
                {
                    // For T = int? and a stored "5", the string is converted to int 5, which then
                    // unboxes as int?.
                    return (T)Convert.ChangeType(valueType, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                }
                // Values set in this session keep the type they were stored with and are cast
                // directly.
                return (T)valueType;
            }

            return def;
        }
        /// <summary>
        /// Any existing entry under the key is replaced, so setting a key twice keeps only the last
        /// value.
        /// </summary>
        public static void SetCustomSetting<T>(string key, T value, Dictionary<string, object> customSettings, Dictionary<string, BindingDockContentSettings> formSettings)
        {
            if (value is BindingDockContentSettings)
            {
                if (formSettings.ContainsKey(key))
                {
                    formSettings.Remove(key);
                }
                formSettings.Add(key, value as BindingDockContentSettings);
                return;
            }
            if (customSettings.ContainsKey(key))
            {
                customSettings.Remove(key);
            }
            customSettings.Add(key, value);
            return;
        }

        public static void OnSerializing(Dictionary<string, object> customSettings, Dictionary<string, BindingDockContentSettings> formSettings, out string customSettingsString, out List<DictionaryHelper> serializableFormSettings)
        {
            // For {"Zoom":2,"Name":"A"} this gives "Zoom$$$2%%%Name$$$A" and a null value gives
            // "Zoom$$$". Values only round-trip when neither keys nor values contain either
            // separator.
            customSettingsString = string.Join("%%%", customSettings.Select(kvp => kvp.Key + "$$$" + (kvp.Value?.ToString())));
            serializableFormSettings = new List<DictionaryHelper>();
            serializableFormSettings.AddRange(formSettings.Select(kvp => new DictionaryHelper
            {
                Key = kvp.Key,
                Value = kvp.Value
            }).ToList());
        }
        /// <summary>
        /// A null list yields an empty bounds dictionary, and a duplicate key makes Dictionary.Add
        /// throw.
        /// </summary>
        public static void OnDeserialized(string customSettingsString, List<DictionaryHelper> serializableFormSettings, out Dictionary<string, object> customSettings, out Dictionary<string, BindingDockContentSettings> formSettings)
        {

            formSettings = new Dictionary<string, BindingDockContentSettings>();
            if (serializableFormSettings != null)
            {
                foreach (var dictionaryHelper in serializableFormSettings)
                {
                    formSettings.Add(dictionaryHelper.Key, dictionaryHelper.Value);
                }
            }
            // Empty pieces are dropped, so "Zoom$$$" splits to ["Zoom"], and that key is restored
            // with string.Empty.
            IEnumerable<string[]> customSettingsSplit =
                customSettingsString.Split(new[] { "%%%" }, StringSplitOptions.RemoveEmptyEntries).Select(str =>
                    str.Split(new[] { "$$$" }, StringSplitOptions.RemoveEmptyEntries));
            customSettings = new Dictionary<string, object>();
            foreach (string[] setting in customSettingsSplit)
            {
                customSettings.Add(setting[0], setting.Length > 1 ? setting[1] : string.Empty);
            }

        }
    }
}
