using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Process-wide helpers of the core: the user settings, paths, the release version and the
    /// cloud key.
    /// </summary>
    public static class CoreUtils
    {
        /// <summary>
        /// Export files from this version on use the 5.0 layout.
        /// </summary>
        public static readonly Version VERSION50 = new Version("5.0.0.0");

        private static Version _ReleaseVersion;

        /// <summary>
        /// The core's user settings; the program loads them at start (CoreSettings.Load).
        /// </summary>
        public static CoreSettings Settings { get; set; }

        /// <summary>
        /// The program's folder under the user's local application data, ending in a separator.
        /// </summary>
        public static string LocalAppDataPath
        {
            get { return PortableUtils.LocalAppDataPath + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// Where the lookup data files the program downloads are kept (made when missing).
        /// </summary>
        public static string LookupDataPath
        {
            get
            {
                var path = Path.Combine(LocalAppDataPath, "LookupData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The program's release version (the entry assembly's ApplicationReleaseVersionAttribute).
        /// </summary>
        public static Version ReleaseVersion
        {
            get
            {
                if (_ReleaseVersion == null)
                {
                    _ReleaseVersion = GetReleaseAttribute().Version;
                }
                return _ReleaseVersion;
            }
        }

        /// <summary>
        /// Three fields when Revision is above zero, otherwise two.
        /// </summary>
        public static string ReleaseVersionString
        {
            get
            {
                var releaseAttribute = GetReleaseAttribute();
                return releaseAttribute.ToString(releaseAttribute.Version.Revision > 0 ? 3 : 2);
            }
        }

        private static ApplicationReleaseVersionAttribute GetReleaseAttribute()
        {
            var releaseAttribute = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetCustomAttribute<ApplicationReleaseVersionAttribute>();
            if (releaseAttribute == null)
            {
                throw new CoreException("No ReleaseVersionAttribute found!?");
            }
            return releaseAttribute;
        }

        /// <summary>
        /// A field for a comma separated file: quoted (with its quotes doubled) when it holds a
        /// comma, a quote or a line break.
        /// </summary>
        public static string FixStringForCSVExport(string value)
        {
            if (value == null)
                return string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The section's Abbreviation attribute (e.g. "1RD"), or its name when it has none.
        /// </summary>
        public static string GetCategorySectionAbbreviation(CategorySection section)
        {
            var field = typeof(CategorySection).GetField(section.ToString());
            var attribute = field == null ? null : field.GetCustomAttribute<AbbreviationAttribute>();
            return attribute != null ? attribute.Abbreviation : section.ToString();
        }

        /// <summary>
        /// The (encrypted) passwords of the program's SQL login remembered in the settings.
        /// </summary>
        public static IEnumerable<string> GetZENMEDORUserPasswords()
        {
            if (Settings == null || Settings.ZENMEDORUserPasswords == null)
                return Enumerable.Empty<string>();
            return Settings.ZENMEDORUserPasswords.ToList();
        }

        /// <summary>
        /// Tells the user how a cloud key is had: technical support creates the container and
        /// sends its key.
        /// </summary>
        public static void RequestZENMEDORCloudKey()
        {
            MessageBox.Show(CoreDBUtils.ZENMEDOROverseer != null ? CoreDBUtils.ZENMEDOROverseer.HostingWindow : null,
                "A ZENMEDOR Cloud Key is issued by ZENMEDOR technical support. Please contact support with your agency name; " +
                "once you receive the key, enter it with Tools > Cloud Management > Set ZENMEDOR Cloud Key.",
                "Request ZENMEDOR Cloud Key", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks for a cloud key, checks its form and that its container exists, and stores it.
        /// Returns the key, or an empty string when cancelled or not valid.
        /// </summary>
        public static string EnterZENMEDORCloudKey()
        {
            var owner = CoreDBUtils.ZENMEDOROverseer != null ? CoreDBUtils.ZENMEDOROverseer.HostingWindow : null;
            var key = PromptForText(owner, "Set ZENMEDOR Cloud Key", "ZENMEDOR Cloud Key:").Trim();
            if (key.IsNullOrEmpty())
                return string.Empty;

            var formatError = AzureStorageHelper.ValidateContainerKeyFormat(key);
            if (!formatError.IsNullOrEmpty())
            {
                MessageBox.Show(owner, formatError, "Invalid ZENMEDOR Cloud Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }

            if (!new AzureStorageHelper(ZENMEDOROverseer.AzureConnectionString).ContainerKeyIsValid(key))
            {
                MessageBox.Show(owner, "No cloud storage exists for this key.", "Invalid ZENMEDOR Cloud Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }

            CoreDBUtils.ZENMEDOROverseer.AzureContainerKey = key;
            return key;
        }

        /// <summary>
        /// Rebuilds the filtered average unit prices after the AUP lookup data was replaced.
        /// </summary>
        public static void UpdateFilteredAUP(SqlDBConnectionInfo connectionInfo)
        {
            DAL.Procs.ExecuteNonQuery(connectionInfo, "dbo.UpdateFilteredAUP");
        }

        private static string PromptForText(IWin32Window owner, string caption, string label)
        {
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ClientSize = new System.Drawing.Size(360, 96) })
            {
                var textLabel = new Label { Text = label, Left = 10, Top = 10, AutoSize = true };
                var textBox = new TextBox { Left = 10, Top = 30, Width = 340 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 194, Top = 62 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 275, Top = 62 };
                form.Controls.AddRange(new Control[] { textLabel, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(owner) == DialogResult.OK ? textBox.Text : string.Empty;
            }
        }
    }
}
