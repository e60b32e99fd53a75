/*
 * Maps a single VersionString, up to 127 characters and hidden from property browsing, to the
 * CustomToolsVersion table under CustomFields.
 */
using System.ComponentModel;
using System.Data;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    [TableAttribute("CustomToolsVersion", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    public sealed class CustomToolsVersion : DatabaseEntity
    {
        [Browsable(false)]
        [ColumnAttribute("VersionString", SqlDbType.VarChar, 127)]
        public string VersionString { get; set; } = "";
    }
}
