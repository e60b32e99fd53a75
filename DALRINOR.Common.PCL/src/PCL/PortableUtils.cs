using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// Helpers that need no UI framework. Exceptions are shown through the ICommonUtils that the
    /// platform registers in CommonUtils; until one is registered they are only traced.
    /// </summary>
    public static class PortableUtils
    {
        #region Exceptions

        /// <summary>
        /// The platform's way of showing exceptions (the WinForms one registers itself in
        /// DALRINOR.Common.Utils.CommonUtils.Initialize).
        /// </summary>
        public static ICommonUtils CommonUtils { get; set; }

        public static void DisplayException(this Exception ex)
        {
            if (CommonUtils == null)
            {
                Trace.WriteLine(ex.ToHumanReadableString(), nameof(PortableUtils));
                return;
            }
            CommonUtils.DisplayException(ex);
        }

        /// <summary>
        /// owner is the form the message is shown over; null shows it without an owner.
        /// </summary>
        public static void DisplayException(this Exception ex, object owner)
        {
            if (CommonUtils == null || owner == null)
            {
                DisplayException(ex);
                return;
            }
            CommonUtils.DisplayException(ex, owner);
        }

        #endregion

        #region Files and settings

        /// <summary>
        /// The program's folder under the user's local application data, made when missing.
        /// </summary>
        public static string LocalAppDataPath
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
                if (product.IsNullOrEmpty())
                {
                    product = assembly.GetName().Name;
                }
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), RemoveInvalidFilePathCharacters(product));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Drops every character that may not stand in a file name or path.
        /// </summary>
        public static string RemoveInvalidFilePathCharacters(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }
            var invalid = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
            return new string(fileName.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// Reads a text file whose lines may end in \r\n, \n or \r alike, and splits it on
        /// newLine. A line end after the last line gives no empty last line.
        /// </summary>
        public static IList<string> ReadWeirdTextFile(string fileName, string newLine, Encoding encoding)
        {
            var text = File.ReadAllText(fileName, encoding);
            text = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", newLine);
            var lines = text.Split(new[] { newLine }, StringSplitOptions.None).ToList();
            if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }
            return lines;
        }

        public static byte[] SerializeToByteArray(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T DeserializeByteArray<T>(byte[] buffer)
        {
            using (var stream = new MemoryStream(buffer))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes a [Serializable] object to fileName, replacing the file.
        /// </summary>
        public static void SaveSettingsToFile(object settings, string fileName)
        {
            File.WriteAllBytes(fileName, SerializeToByteArray(settings));
        }

        /// <summary>
        /// The object SaveSettingsToFile wrote, or null when the file does not exist.
        /// </summary>
        public static object LoadSavedSettings(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            return DeserializeByteArray<object>(File.ReadAllBytes(fileName));
        }

        public static void SaveSettingsToXmlFile(object settings, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(settings.GetType()).Serialize(stream, settings);
            }
        }

        /// <summary>
        /// The object of type type read from an XML file, or null when the file is missing or
        /// cannot be read.
        /// </summary>
        public static object LoadSavedXmlSettings(string fileName, Type type)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    return new XmlSerializer(type).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") loading settings file " + fileName + ": " + ex, nameof(PortableUtils));
                return null;
            }
        }

        #endregion

        #region Enums

        /// <summary>
        /// The member's Description attribute text, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription<T>(T value) where T : struct
        {
            return ((Enum)(object)value).Description(typeof(T));
        }

        /// <summary>
        /// The member whose description (or name) is description.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description) where T : struct
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (GetEnumDescription(value) == description)
                {
                    return value;
                }
            }
            return (T)Enum.Parse(typeof(T), description);
        }

        #endregion
    }
}
