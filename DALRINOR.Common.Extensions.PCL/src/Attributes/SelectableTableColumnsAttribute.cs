using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Names a column the user may choose to show when this property is shown as a table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SelectableTableColumnsAttribute : Attribute
    {
        public SelectableTableColumnsAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; }
    }
}
