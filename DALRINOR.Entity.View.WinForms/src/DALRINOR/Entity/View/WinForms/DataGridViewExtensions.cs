/*
 * Builds DataGridView columns from a type's public properties, using reflection and attributes.
 * Properties are walked in their declared order. Each one either updates the visibility of an
 * existing named column, or produces a new column collected under a sort key: a frozen checkbox at
 * key 0, columns added by a registered strategy, or text columns with optional formatting
 * handlers. The collected columns are then inserted at the front of the grid in key order. For
 * IInstanceDataEntity types, a throwaway instance supplies custom column definitions, and these
 * are appended as columns whose cells look up the entity's custom field values. Strategies live in
 * one static registry, so a type's strategy must be registered before the grid is configured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Entity.Storage;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.View.WinForms
{
    public static class DataGridViewExtensions
    {
        /// <summary>
        /// Wraps an action that receives the pending column dictionary, keyed by sort order, and
        /// may add its own columns to it.
        /// </summary>
        public class DataGridViewDisplayStrategy
        {
            #region Private Fields

            private readonly Action<Dictionary<int, DataGridViewColumn>> _ColumnContainerAction;

            #endregion
            #region Construction

            public DataGridViewDisplayStrategy(Action<Dictionary<int, DataGridViewColumn>> columnContainerAction)
            {
                this._ColumnContainerAction = columnContainerAction;
            }

            #endregion
            #region Public Methods

            public void Execute(Dictionary<int, DataGridViewColumn> dgvColumns)
            {
                _ColumnContainerAction.Invoke(dgvColumns);
            }

            #endregion
        }

        /// <summary>
        /// Registry shared by every grid in the process, keyed by exact property type.
        /// </summary>
        private static readonly Dictionary<Type, DataGridViewDisplayStrategy> _TypeStrategies = new Dictionary<Type, DataGridViewDisplayStrategy>();

        /// <summary>
        /// Registering a type again replaces its earlier strategy.
        /// </summary>
        public static void RegisterStrategy(Type typeToHandle, DataGridViewDisplayStrategy typeHandler)
        {
            if (_TypeStrategies.ContainsKey(typeToHandle))
            {
                _TypeStrategies.Remove(typeToHandle);
            }

            _TypeStrategies.Add(typeToHandle, typeHandler);
        }

        #region Static Private Methods

        /// <summary>
        /// The checks run in order, so a LookupValue property is shown even when its ViewAttribute
        /// says NoShow, while DisplayValueAttribute hides everything.
        /// </summary>
        private static bool CanDisplayInGridView(PropertyInfo property, bool isBrowsable, string checkBoxColumn)
        {
            if (property.GetCustomAttribute<DisplayValueAttribute>() != null)
            {
                return false;
            }

            if (typeof(LookupValue).IsAssignableFrom(property.PropertyType))
            {
                return true;
            }

            ViewAttribute viewAttribute = property.GetAttribute<ViewAttribute>();
            if (viewAttribute != null && viewAttribute.View == ViewType.NoShow)
            {
                return false;
            }

            // Simple types appear only when browsable or named as the checkbox column, but a type
            // with a registered strategy is accepted regardless of browsability.
            return ((property.PropertyType == typeof(DateTime) ||
                     property.PropertyType == typeof(string) ||
                     property.PropertyType == typeof(decimal) ||
                     property.PropertyType.IsPrimitive ||
                     property.PropertyType.IsEnum) &&
                    (isBrowsable || property.Name == checkBoxColumn)) ||
                   _TypeStrategies.ContainsKey(property.PropertyType);
        }

        #endregion
        #region Static Public Methods

        public static void ConfigureColumnsByAttributes(this DataGridView dgv, Type type, string checkBoxColumn = "")
        {
            Dictionary<int, DataGridViewColumn> columns = new Dictionary<int, DataGridViewColumn>();

            IEnumerable<PropertyInfo> orderedProperties = type.GetRuntimeProperties().OrderBy(pi => pi.Order());
            foreach (PropertyInfo prop in orderedProperties)
            {
                // The name indexer returns null when no such column exists, and only then is a
                // column built; an existing column just gets its visibility set below.
                DataGridViewColumn column = dgv.Columns[prop.Name];

                bool isBrowsable = prop.IsBrowsable();

                if (column == null)
                {
                    if (!CanDisplayInGridView(prop, isBrowsable, checkBoxColumn))
                    {
                        continue;
                    }

                    // Keys start at 10 so the checkbox at key 0 sorts first. With a checkbox
                    // already collected, the next text column gets 1 + 10 = 11.
                    int newColumnIndex = columns.Count + 10;

                    if (prop.DisplayName() == "Selected" || prop.Name == checkBoxColumn)
                    {
                        if (prop.PropertyType == typeof(bool))
                        {
                            isBrowsable = true;
                            column = new DataGridViewCheckBoxColumn()
                            {
                                DisplayIndex = 0,
                                CellTemplate = new DataGridViewCheckBoxCell(),
                                Width = 50,
                                ReadOnly = false,
                                FillWeight = 10f,
                                TrueValue = true,
                                FalseValue = false,
                                ThreeState = false
                            };
                            column.CellTemplate.ValueType = prop.PropertyType;
                            column.Name = prop.Name;
                            column.HeaderText = "";
                            column.DefaultCellStyle.Padding = new Padding(0);
                            column.Frozen = true;
                            newColumnIndex = 0;
                            column.DataPropertyName = prop.Name;
                            column.SortMode = DataGridViewColumnSortMode.Automatic;
                            // Key 0 is fixed, so only one checkbox column can be collected without
                            // Add throwing on a duplicate key.
                            columns.Add(0, column);
                            column.Visible = isBrowsable;
                            continue;
                        }
                    }

                    DataGridViewDisplayStrategy strategy;
                    if (_TypeStrategies.TryGetValue(prop.PropertyType, out strategy))
                    {
                        // The strategy adds to the dictionary itself, so column stays null and its
                        // visibility is left to the strategy.
                        strategy.Execute(columns);
                    }
                    else
                    {
                        //this is the default configurator
                        var cte = new DataGridViewTextBoxCell();
                        cte.ValueType = prop.PropertyType;
                        column = new DataGridViewColumn(cte);
                        column.HeaderText = prop.DisplayName();
                        column.Name = prop.Name;
                        column.DataPropertyName = prop.Name;
                        column.SortMode = DataGridViewColumnSortMode.Automatic;
                        columns.Add(newColumnIndex, column);

                        if (prop.PropertyType == typeof(bool))
                        {
                            BooleanDisplayStrings attr = prop.GetAttribute<BooleanDisplayStrings>();
                            if (attr != null)
                            {
                                // The closure captures this column, and comparing by reference
                                // limits the formatting to its cells. Each call to this method
                                // subscribes another handler.
                                dgv.CellFormatting += delegate(object sender, DataGridViewCellFormattingEventArgs args)
                                {
                                    if (dgv.Columns[args.ColumnIndex] == column && args.Value is bool)
                                    {
                                        bool val = (bool)args.Value;
                                        args.Value = val ? attr.True : attr.False;
                                        args.FormattingApplied = true;
                                    }
                                };
                            }
                        }
                        else if (prop.PropertyType == typeof(double))
                        {
                            dgv.CellFormatting += delegate(object sender, DataGridViewCellFormattingEventArgs args)
                            {
                                try
                                {
                                    if (dgv.Columns[args.ColumnIndex] == column && args.Value is double)
                                    {
                                        // "N" uses the current culture, so 1234.5 shows as
                                        // "1,234.50" in en-US.
                                        args.Value = ((double)args.Value).ToString("N");
                                        args.FormattingApplied = true;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Errors are shown through CommonUtils.DisplayException and do
                                    // not propagate out of the formatting event.
                                    CommonUtils.DisplayException(e);
                                }
                            };
                        }
                    }
                }

                if (column != null)
                {
                    column.Visible = isBrowsable;
                }
            }

            int i = 0;
            // Inserting at positions 0, 1, 2 in key order puts the generated columns ahead of any
            // columns the grid already had.
            foreach (DataGridViewColumn dataGridViewColumn in columns.OrderBy(kvp => kvp.Key).Select(kv => kv.Value))
            {
                dgv.Columns.Insert(i, dataGridViewColumn);
                ++i;
            }

            // ImplementedInterfaces includes inherited interfaces, so derived entities qualify
            // too.
            Type[] implementedInterfaces = type.GetTypeInfo().ImplementedInterfaces.ToArray();
            if (implementedInterfaces.Contains(typeof(IInstanceDataEntity)))
            {
                // Requires a public parameterless constructor. The instance is only read for its
                // custom column definitions and is then disposed if possible.
                IInstanceDataEntity sample = (IInstanceDataEntity)Activator.CreateInstance(type);
                foreach (ICustomColumn entityModelsCustomColumn in sample.CustomData.CustomColumns)
                {
                    // The cast through object makes this throw if the interface value is not a
                    // CustomColumn.
                    CustomColumn instanceDataCustomColumn = (CustomColumn)(object)entityModelsCustomColumn;
                    DataGridViewColumn newColumn = dgv.Columns[instanceDataCustomColumn.Name];
                    if (newColumn == null)
                    {

                        // The cell type's ValueType comes from the custom type, while the
                        // displayed text comes from the cell's own lookup.
                        newColumn = new DataGridViewColumn(new DataGridViewInstanceDataItemCell(){
                                ValueType = instanceDataCustomColumn.CustomType.ImitationType
                            })

                          {
                              HeaderText = instanceDataCustomColumn.DisplayName,
                              Name = instanceDataCustomColumn.Name,
                              DataPropertyName = instanceDataCustomColumn.Name,
                              SortMode = DataGridViewColumnSortMode.Automatic
                          };
                        // Custom columns are appended after every property column, and an existing
                        // column of the same name is left alone.
                        int index = dgv.Columns.Count;
                        dgv.Columns.Insert(index, newColumn);
                    }
                }
                if (sample is IDisposable)
                {
                    (sample as IDisposable).Dispose();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Ignores the bound value. The cell matches a custom field whose Label equals the column
    /// header, which is the custom column's DisplayName, and First throws when none matches.
    /// </summary>
    public class DataGridViewInstanceDataItemCell : DataGridViewTextBoxCell
    {
        #region Overriden Methods

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            var obj = this.DataGridView.Rows[rowIndex].DataBoundItem as IInstanceDataEntity;
            return obj.CustomData.CustomFields.First(i => i.Label == OwningColumn.HeaderText).ValueAsObject.ToSafeString();
        }

        #endregion
    }
    /// <summary>
    /// Reads a two-level path such as "Parent.Child" from the row's bound item. Segments after the
    /// second are ignored, and a double is formatted with "N" like the text columns.
    /// </summary>
    public class DataGridViewNestedItemDataItemCell : DataGridViewTextBoxCell
    {
        #region Overriden Methods

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            object o = this.DataGridView.Rows[rowIndex].DataBoundItem;
            var subProps = this.OwningColumn.DataPropertyName.Split('.');
            var entity = o.GetType().GetProperty(subProps[0]).GetValue(o);
            var child = entity.GetType().GetRuntimeProperty(subProps[1]);
            var val = child.GetValue(entity);
            if (child.PropertyType == typeof(double))
            {
                return ((double)val).ToString("N");
            }

            return val.ToSafeString();
        }

        #endregion
    }
}
