// Stand-in for the VisualHint SmartPropertyGrid library: the property grid control, written from
// the program's callers on a plain WinForms DataGridView (label column, value column, comments
// below). Categories and rows with children fold by a click on their label; values are edited in
// place (text, list of choices, check box, the value's UITypeEditor), converted, validated, and
// written back to the bound object or kept by the grid.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyGrid : UserControl, System.ComponentModel.ISupportInitialize
    {
        #region Nested types

        public enum NavigationKeyModes
        {
            ArrowKeys,
            NavigationKeys,
            UpAndDown,
            NavigateBetweenValueAndLabel,
        }

        public enum ReadOnlyVisuals
        {
            Default,
            ReadOnlyFeel,
            ForeColor,
        }

        [Flags]
        public enum TabKeyNavigationModes
        {
            /// <summary>The Tab key leaves the grid.</summary>
            Control = 0,
            NavigateLabel = 1,
            NavigateValue = 2,
            NavigateExpend = 4,
            NavigateFeel = 8,
            NavigateUnit = 16,
            TabKeyWithAutoFocus = 32,
        }

        public enum ToolTipModes
        {
            ToolTipAuto,
        }

        public enum ValueNotValidBehaviorModes
        {
            ShowVisualHint,
        }

        public enum DisableModes
        {
            Normal,
        }

        public enum ImageSources
        {
            None,
            Managed,
        }

        public enum ResetDisplayedValuesTriggerMode
        {
            NextCommitChanges,
        }

        public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
        public delegate void PropertySelectedEventHandler(object sender, PropertySelectedEventArgs e);
        public delegate void HyperLinkPropertyClickedEventHandler(object sender, PropertyHyperLinkClickedEventArgs e);
        public delegate void InPlaceCtrlVisibleEventHandler(object sender, InPlaceCtrlVisibleEventArgs e);
        public delegate void PropertyButtonClickedEventHandler(object sender, PropertyButtonClickedEventArgs e);
        public delegate void ValueValidationEventHandler(object sender, ValueValidationEventArgs e);
        public delegate void CommitChangesEventHandler(object sender, CommitChangesEventArgs e);
        public delegate void PropertyExpandedEventHandler(object sender, PropertyExpandedEventArgs e);

        #endregion

        internal readonly List<Property> RootList = new List<Property>();
        private readonly Dictionary<string, PropertyFeel> _Feels = new Dictionary<string, PropertyFeel>();
        private readonly Dictionary<Property, UITypeEditor> _Editors = new Dictionary<Property, UITypeEditor>();
        private readonly DataGridView _View;
        private readonly DataGridViewTextBoxColumn _LabelColumn;
        private readonly DataGridViewTextBoxColumn _ValueColumn;
        private readonly Label _Comments;
        private int _InitCount;
        private bool _RebuildPending;
        private bool _Rebuilding;
        private Property _Selected;
        private int _ViewEventDepth;
        private int _CommentsHeight = 60;
        private Color _GridColor = SystemColors.InactiveBorder;
        private Color _PropertyLabelBackColor = SystemColors.Window;
        private Color _PropertyValueBackColor = SystemColors.Window;
        private Color _SelectedBackColor = SystemColors.Highlight;
        private Color _HighlightedTextColor = SystemColors.HighlightText;
        private TabKeyNavigationModes _TabKeyNavigationMode;

        public PropertyGrid()
        {
            _LabelColumn = new DataGridViewTextBoxColumn { ReadOnly = true, Width = 120, SortMode = DataGridViewColumnSortMode.NotSortable };
            _ValueColumn = new DataGridViewTextBoxColumn
            {
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                
            };
            _View = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                ColumnHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                EditMode = DataGridViewEditMode.EditOnEnter,
                BorderStyle = BorderStyle.None,
                BackgroundColor = SystemColors.Window,
                StandardTab = true,
            };
            _View.Columns.Add(_LabelColumn);
            _View.Columns.Add(_ValueColumn);
            _Comments = new Label { Dock = DockStyle.Bottom, Height = _CommentsHeight, Visible = false, Padding = new Padding(3), BorderStyle = BorderStyle.FixedSingle };
            Controls.Add(_View);
            Controls.Add(_Comments);

            _View.CellClick += (s, e) => InViewEvent(() => View_CellClick(s, e));
            _View.CellContentClick += (s, e) => InViewEvent(() => View_CellContentClick(s, e));
            _View.CellValidating += (s, e) => InViewEvent(() => View_CellValidating(s, e));
            _View.EditingControlShowing += (s, e) => InViewEvent(() => View_EditingControlShowing(s, e));
            _View.CurrentCellChanged += (s, e) => InViewEvent(() => View_CurrentCellChanged(s, e));
            _View.CurrentCellDirtyStateChanged += (s, e) => InViewEvent(() => View_CurrentCellDirtyStateChanged(s, e));
            _View.DataError += (s, e) => e.ThrowException = false;
            _View.MouseEnter += (s, e) => OnMouseEnter(e);
            _View.MouseClick += (s, e) => OnMouseClick(e);
            ContextMenuStripChanged += (s, e) => _View.ContextMenuStrip = ContextMenuStrip;
            // Made now: a binding context made later (Mono makes one when a list cell first opens)
            // makes the DataGridView re-bind and lose its current cell.
            BindingContext = new BindingContext();
        }

        #region Appearance and behaviour settings

        public int CommentsHeight
        {
            get { return _CommentsHeight; }
            set { _CommentsHeight = value; _Comments.Height = value; }
        }

        public bool CommentsVisibility
        {
            get { return _Comments.Visible; }
            set { _Comments.Visible = value; }
        }

        public Color DisabledForeColor { get; set; } = SystemColors.GrayText;

        public bool DisableModeGrayedOut { get; set; } = true;

        public DisableModes DisableMode { get; set; }

        public Color ReadOnlyForeColor { get; set; } = SystemColors.GrayText;

        public ReadOnlyVisuals ReadOnlyVisual { get; set; }

        public NavigationKeyModes NavigationKeyMode { get; set; }

        public bool NeedsControlKeyForHyperlinks { get; set; }

        public ToolTipModes ToolTipMode { get; set; }

        public ValueNotValidBehaviorModes ValueNotValidBehaviorMode { get; set; }

        public Color SelectedNotFocusedBackColor { get; set; } = SystemColors.InactiveCaption;

        public Color GridColor
        {
            get { return _GridColor; }
            set { _GridColor = value; _View.GridColor = value; }
        }

        public Color PropertyLabelBackColor
        {
            get { return _PropertyLabelBackColor; }
            set { _PropertyLabelBackColor = value; StructureChanged(); }
        }

        public Color PropertyValueBackColor
        {
            get { return _PropertyValueBackColor; }
            set { _PropertyValueBackColor = value; _View.BackgroundColor = value; StructureChanged(); }
        }

        public Color SelectedBackColor
        {
            get { return _SelectedBackColor; }
            set { _SelectedBackColor = value; _View.DefaultCellStyle.SelectionBackColor = value; }
        }

        public Color HighlightedTextColor
        {
            get { return _HighlightedTextColor; }
            set { _HighlightedTextColor = value; _View.DefaultCellStyle.SelectionForeColor = value; }
        }

        public TabKeyNavigationModes TabKeyNavigationMode
        {
            get { return _TabKeyNavigationMode; }
            set { _TabKeyNavigationMode = value; _View.StandardTab = value == TabKeyNavigationModes.Control; }
        }

        public bool GridContainsFocus => ContainsFocus;

        /// <summary>The control editing the selected value, while one is shown.</summary>
        public Control InPlaceControl
        {
            get
            {
                var editing = _View.EditingControl;
                if (editing is IInPlaceControl)
                    return editing;
                return _InPlaceProxy.For(editing);
            }
        }
        private readonly InPlaceControlProxy _InPlaceProxy = new InPlaceControlProxy();

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertySelectedEventHandler PropertySelected;
        public event HyperLinkPropertyClickedEventHandler HyperLinkPropertyClicked;
        public event InPlaceCtrlVisibleEventHandler InPlaceCtrlVisible;
        public event PropertyButtonClickedEventHandler PropertyButtonClicked;
        public event ValueValidationEventHandler ValueValidation;
        public event CommitChangesEventHandler EndCommitChanges;
        public event PropertyExpandedEventHandler PropertyExpanded;

        public void NotifyValueValidation(ValueValidationEventArgs e)
        {
            ValueValidation?.Invoke(this, e);
        }

        /// <summary>Tells of a refused input while it is being committed; a failing handler must not break the edit.</summary>
        private void NotifyRefused(ValueValidationEventArgs e)
        {
            try
            {
                NotifyValueValidation(e);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ValueValidation handler failed: " + ex, nameof(PropertyGrid));
            }
        }

        #endregion

        #region Building the rows

        public PropertyEnumerator AppendRootCategory(int id, string label)
        {
            var p = new Property(this, null, id, label, null) { IsCategory = true };
            return Insert(p);
        }

        public PropertyEnumerator AppendSubCategory(PropertyEnumerator parent, int id, string label)
        {
            var p = new Property(this, parent?.Property, id, label, null) { IsCategory = true };
            return Insert(p);
        }

        public PropertyEnumerator AppendProperty(PropertyEnumerator parent, int id, string label, object container, string propertyName,
                                                 string comment, params Attribute[] attributes)
        {
            var p = new Property(this, parent?.Property, id, label, comment);
            p.Value = PropertyValue.Bound(p, container, propertyName, attributes);
            return Insert(p);
        }

        public PropertyEnumerator AppendManagedProperty(PropertyEnumerator parent, int id, string label, Type valueType, object value,
                                                        string comment = "", params Attribute[] attributes)
        {
            var p = new Property(this, parent?.Property, id, label, comment);
            p.Value = PropertyValue.Managed(p, valueType, value, attributes);
            return Insert(p);
        }

        public PropertyEnumerator AppendHyperLinkProperty(PropertyEnumerator parent, int id, string label, string comment)
        {
            var p = new Property(this, parent?.Property, id, label, comment) { IsHyperLink = true };
            return Insert(p);
        }

        /// <summary>Rows stand in the order they were added; the id is only for FindProperty.</summary>
        private PropertyEnumerator Insert(Property p)
        {
            var level = p.ParentProperty == null ? RootList : p.ParentProperty.ChildList;
            level.Add(p);
            StructureChanged();
            return EnumeratorFor(p);
        }

        public void DeleteProperty(PropertyEnumerator propEnum)
        {
            var p = propEnum?.Property;
            if (p == null)
                return;
            propEnum.StepOffDeleted(p);
            var level = p.ParentProperty == null ? RootList : p.ParentProperty.ChildList;
            level.Remove(p);
            StructureChanged();
        }

        public void Clear()
        {
            RootList.Clear();
            _Editors.Clear();
            StructureChanged();
        }

        public PropertyEnumerator FindProperty(int id)
        {
            for (var p = RootList.FirstOrDefault(); p != null; p = NextInDisplayOrder(p))
                if (p.Id == id)
                    return EnumeratorFor(p);
            return new PropertyEnumerator(this, null, null, false);
        }

        public PropertyEnumerator FirstProperty => new PropertyEnumerator(this, RootList.FirstOrDefault(), null, true);

        public PropertyEnumerator SelectedPropertyEnumerator
        {
            get
            {
                var row = _View.CurrentCell?.OwningRow;
                return new PropertyEnumerator(this, row?.Tag as Property, null, false);
            }
        }

        public void EnableProperty(PropertyEnumerator propEnum, bool enable)
        {
            if (propEnum?.Property == null)
                return;
            propEnum.Property.Enabled = enable;
            StructureChanged();
        }

        public void ShowProperty(PropertyEnumerator propEnum, bool show)
        {
            if (propEnum?.Property == null)
                return;
            propEnum.Property.Visible = show;
            StructureChanged();
        }

        public void ExpandProperty(PropertyEnumerator propEnum, bool expand)
        {
            var p = propEnum?.Property;
            if (p == null || p.Expanded == expand)
                return;
            p.Expanded = expand;
            StructureChanged();
            PropertyExpanded?.Invoke(this, new PropertyExpandedEventArgs(EnumeratorFor(p), expand));
        }

        public PropertyFeel GetRegisteredFeel(string name)
        {
            if (!_Feels.TryGetValue(name, out var feel))
                _Feels[name] = feel = new PropertyFeel(name);
            return feel;
        }

        internal PropertyEnumerator EnumeratorFor(Property p)
        {
            return new PropertyEnumerator(this, p, p.ParentProperty, false);
        }

        internal Property NextInDisplayOrder(Property p)
        {
            if (p.ChildList.Count > 0)
                return p.ChildList[0];
            return NextAfterSubtree(p);
        }

        internal Property NextAfterSubtree(Property p)
        {
            for (var q = p; q != null; q = q.ParentProperty)
            {
                var level = q.ParentProperty == null ? RootList : q.ParentProperty.ChildList;
                int i = level.IndexOf(q);
                if (i >= 0 && i + 1 < level.Count)
                    return level[i + 1];
            }
            return null;
        }

        #endregion

        #region Showing the rows

        internal void StructureChanged()
        {
            if (_RebuildPending)
                return;
            _RebuildPending = true;
            if (IsHandleCreated && _InitCount == 0)
                BeginInvoke(RebuildNow);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RebuildNow();
        }

        public override void Refresh()
        {
            // Inside the view's own events the rows are rebuilt once the event is over.
            if (_ViewEventDepth > 0)
                StructureChanged();
            else
                RebuildNow();
            base.Refresh();
        }

        private static bool IsEnabled(Property p)
        {
            for (var q = p; q != null; q = q.ParentProperty)
                if (!q.Enabled)
                    return false;
            return true;
        }

        private void RebuildNow()
        {
            _RebuildPending = false;
            if (IsDisposed || _Rebuilding || _InitCount > 0)
                return;
            _Rebuilding = true;
            try
            {
                if (_View.IsCurrentCellInEditMode)
                    _View.CancelEdit();
                var selected = _Selected;
                int selectedColumn = _View.CurrentCell?.ColumnIndex ?? 1;
                int firstShown = _View.FirstDisplayedScrollingRowIndex;
                _View.Rows.Clear();
                foreach (var p in RootList)
                    AddRows(p, 0);
                if (firstShown >= 0 && firstShown < _View.Rows.Count)
                    _View.FirstDisplayedScrollingRowIndex = firstShown;
                var row = _View.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == selected);
                if (row != null)
                    _View.CurrentCell = row.Cells[selectedColumn];
            }
            finally
            {
                _Rebuilding = false;
            }
            UpdateComments();
        }

        private void AddRows(Property p, int depth)
        {
            if (!p.Visible)
                return;
            var row = new DataGridViewRow { Tag = p };
            var label = new DataGridViewTextBoxCell();
            var glyph = p.ChildList.Any(c => c.Visible) ? (p.Expanded ? "- " : "+ ") : "  ";
            label.Value = new string(' ', depth * 3) + glyph + p.DisplayName;
            var value = MakeValueCell(p);
            row.Cells.Add(label);
            row.Cells.Add(value);
            row.Height = Math.Max(_View.RowTemplate.Height, _View.RowTemplate.Height * p.HeightMultiplier);

            bool enabled = IsEnabled(p);
            bool readOnly = p.IsCategory || !enabled || p.Feel?.Name == "none" || (p.Value != null && p.Value.IsReadOnly)
                            || (p.Value == null && !p.IsHyperLink);
            value.ReadOnly = readOnly || value.ReadOnly;
            label.Style.BackColor = p.IsCategory ? SystemColors.Control : PropertyLabelBackColor;
            value.Style.BackColor = !p.BackColor.IsEmpty ? p.BackColor : p.IsCategory ? SystemColors.Control : PropertyValueBackColor;
            Color fore = !p.ForeColor.IsEmpty ? p.ForeColor : ForeColor;
            if (!enabled)
                fore = DisableModeGrayedOut ? SystemColors.GrayText : DisabledForeColor;
            else if (p.Value != null && p.Value.IsReadOnly)
                fore = ReadOnlyVisual == ReadOnlyVisuals.ForeColor ? ReadOnlyForeColor : p.ReadOnlyForeColor;
            label.Style.ForeColor = p.IsCategory ? ForeColor : fore;
            value.Style.ForeColor = fore;
            var font = p.Font;
            label.Style.Font = p.IsCategory ? new Font(font, FontStyle.Bold) : font;
            value.Style.Font = font;
            if (p.Look is PropertyMultilineEditLook)
                value.Style.WrapMode = DataGridViewTriState.True;
            _View.Rows.Add(row);

            if (p.Expanded)
                foreach (var child in p.ChildList)
                    AddRows(child, depth + 1);
        }

        private DataGridViewCell MakeValueCell(Property p)
        {
            if (p.IsCategory)
                return new DataGridViewTextBoxCell { Value = string.Empty };
            if (p.IsHyperLink)
            {
                if (p.Look is PropertyFullWidthButtonLook buttonLook)
                    return new DataGridViewButtonCell { Value = buttonLook.Text };
                if (p.Feel?.Name == "button")
                    return new DataGridViewButtonCell { Value = p.DisplayName };
                return new DataGridViewLinkCell { Value = p.DisplayName, TrackVisitedState = false };
            }
            if (p.Value == null)
                return new DataGridViewTextBoxCell { Value = string.Empty };
            if (p.Value.ImageSource == ImageSources.Managed && p.Value.Image != null)
                return new DataGridViewImageCell { Value = p.Value.Image, ImageLayout = DataGridViewImageCellLayout.Zoom };
            if (p.Feel?.Name == "button")
            {
                var button = new PropInPlaceButton { ButtonText = p.Value.DisplayString };
                InPlaceCtrlVisible?.Invoke(this, new InPlaceCtrlVisibleEventArgs(EnumeratorFor(p), button));
                var text = button.ButtonText;
                button.Dispose();
                return new DataGridViewButtonCell { Value = text };
            }
            var type = p.Value.UnderlyingType;
            if ((p.Feel?.Name == "checkbox" || p.Look is PropertyCheckboxLook) && (type == typeof(bool) || type == typeof(bool?)))
                return new DataGridViewCheckBoxCell { Value = p.Value.GetValue() is bool b && b };
            var display = p.Value.DisplayString;
            if (p.Value.GetAttribute<System.ComponentModel.EditorAttribute>() != null)
                return new DataGridViewTextBoxCell { Value = display, ReadOnly = true };
            var choices = p.Value.GetChoices();
            if (choices.Count > 0 && p.Feel?.Name != "editlist" && p.UnitValues.Count == 0)
            {
                var list = new DataGridViewComboBoxCell { FlatStyle = FlatStyle.Flat, DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing };
                foreach (var choice in choices)
                    if (!list.Items.Contains(choice.Value))
                        list.Items.Add(choice.Value);
                if (!list.Items.Contains(display))
                    list.Items.Add(display);
                list.Value = display;
                return list;
            }
            return new DataGridViewTextBoxCell { Value = display, ReadOnly = p.UnitValues.Count > 0 };
        }

        private Property PropertyAt(int rowIndex)
        {
            return rowIndex >= 0 && rowIndex < _View.Rows.Count ? _View.Rows[rowIndex].Tag as Property : null;
        }

        private void UpdateComments()
        {
            var p = PropertyAt(_View.CurrentCell?.RowIndex ?? -1);
            _Comments.Text = p == null ? string.Empty : p.DisplayName + Environment.NewLine + p.Comment;
        }

        public void AdjustLabelColumn()
        {
            int width = 60;
            foreach (DataGridViewRow row in _View.Rows)
            {
                var font = row.Cells[0].Style.Font ?? Font;
                width = Math.Max(width, TextRenderer.MeasureText(Convert.ToString(row.Cells[0].Value), font).Width + 12);
            }
            if (_View.Width > 0)
                width = Math.Min(width, Math.Max(60, _View.Width * 3 / 5));
            _LabelColumn.Width = width;
        }

        /// <summary>With adjust, the comments area grows to show the whole comment of the selected row.</summary>
        public void AdjustComments(bool adjust)
        {
            UpdateComments();
            if (!adjust || !_Comments.Visible)
                return;
            var size = TextRenderer.MeasureText(_Comments.Text, _Comments.Font, new Size(Math.Max(1, _Comments.Width - 8), 0), TextFormatFlags.WordBreak);
            _Comments.Height = Math.Max(_CommentsHeight, size.Height + 10);
        }

        #endregion

        #region Editing

        private void InViewEvent(Action handler)
        {
            _ViewEventDepth++;
            try
            {
                handler();
            }
            finally
            {
                _ViewEventDepth--;
            }
        }

        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            if (_Rebuilding)
                return;
            UpdateComments();
            var p = PropertyAt(_View.CurrentCell?.RowIndex ?? -1);
            if (p != null && p != _Selected)
            {
                _Selected = p;
                PropertySelected?.Invoke(this, new PropertySelectedEventArgs(EnumeratorFor(p)));
            }
        }

        private void View_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var p = PropertyAt(e.RowIndex);
            if (p == null)
                return;
            if (e.ColumnIndex == 0 || p.IsCategory)
            {
                if (p.ChildList.Count > 0)
                    ExpandProperty(EnumeratorFor(p), !p.Expanded);
                return;
            }
            if (p.Value != null && IsEnabled(p) && !p.Value.IsReadOnly && p.Feel?.Name != "none"
                && p.Value.GetAttribute<System.ComponentModel.EditorAttribute>() != null)
            {
                OpenEditor(p, e.RowIndex);
            }
        }

        private void View_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var p = PropertyAt(e.RowIndex);
            if (p == null || e.ColumnIndex != 1 || !IsEnabled(p))
                return;
            var cell = _View.Rows[e.RowIndex].Cells[1];
            if (p.IsHyperLink)
            {
                if (NeedsControlKeyForHyperlinks && (ModifierKeys & Keys.Control) == 0)
                    return;
                HyperLinkPropertyClicked?.Invoke(this, new PropertyHyperLinkClickedEventArgs(EnumeratorFor(p)));
            }
            else if (cell is DataGridViewButtonCell)
            {
                PropertyButtonClicked?.Invoke(this, new PropertyButtonClickedEventArgs(EnumeratorFor(p)));
            }
        }

        private void View_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A check box or a picked choice is committed at once.
            if (_View.CurrentCell is DataGridViewCheckBoxCell || _View.CurrentCell is DataGridViewComboBoxCell)
                _View.CommitEdit(DataGridViewDataErrorContexts.Commit);
            if (_View.CurrentCell is DataGridViewCheckBoxCell checkCell)
            {
                var p = PropertyAt(checkCell.RowIndex);
                if (p?.Value != null)
                    Commit(p, checkCell.EditedFormattedValue is bool b && b);
            }
        }

        private void View_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var p = PropertyAt(_View.CurrentCell?.RowIndex ?? -1);
            if (p?.Value == null)
                return;
            if (e.Control is TextBox box)
            {
                box.Multiline = p.Look is PropertyMultilineEditLook;
                if (p.Feel?.Name == "editlist")
                {
                    var source = new AutoCompleteStringCollection();
                    source.AddRange(p.Value.GetChoices().Select(c => c.Value).ToArray());
                    box.AutoCompleteCustomSource = source;
                    box.AutoCompleteSource = AutoCompleteSource.CustomSource;
                    box.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                }
                else
                {
                    box.AutoCompleteMode = AutoCompleteMode.None;
                }
            }
            InPlaceCtrlVisible?.Invoke(this, new InPlaceCtrlVisibleEventArgs(EnumeratorFor(p), e.Control));
        }

        private void View_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_Rebuilding || e.ColumnIndex != 1)
                return;
            var p = PropertyAt(e.RowIndex);
            var cell = _View.Rows[e.RowIndex].Cells[1];
            if (p?.Value == null || cell.ReadOnly || cell is DataGridViewCheckBoxCell || cell is DataGridViewButtonCell)
                return;
            var text = Convert.ToString(e.FormattedValue);
            if (text == p.Value.ToDisplayString(p.Value.GetValue()))
                return;
            object newValue;
            try
            {
                newValue = p.Value.FromDisplayString(text);
            }
            catch (Exception ex)
            {
                var pe = EnumeratorFor(p);
                NotifyRefused(new ValueValidationEventArgs(pe, pe, text, PropertyValue.ValueValidationResult.InvalidInputError,
                                                                   (ex.InnerException ?? ex).Message));
                e.Cancel = true;
                return;
            }
            if (!Commit(p, newValue))
                e.Cancel = true;
        }

        /// <summary>Validates and stores a new value, then raises the change events; false when refused.</summary>
        private bool Commit(Property p, object newValue)
        {
            var pe = EnumeratorFor(p);
            if (p.Value.Validator != null && !p.Value.Validator.Check(pe, newValue, true))
            {
                NotifyRefused(new ValueValidationEventArgs(pe, pe, newValue, PropertyValue.ValueValidationResult.ValidatorFailed));
                return false;
            }
            try
            {
                p.Value.SetValue(newValue);
            }
            catch (Exception ex)
            {
                NotifyRefused(new ValueValidationEventArgs(pe, pe, newValue, PropertyValue.ValueValidationResult.PropertyUpdateFail,
                                                                   (ex.InnerException ?? ex).Message));
                return false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pe));
            EndCommitChanges?.Invoke(this, new CommitChangesEventArgs(pe));
            return true;
        }

        private void OpenEditor(Property p, int rowIndex)
        {
            if (!_Editors.TryGetValue(p, out var editor))
            {
                var attr = p.Value.GetAttribute<System.ComponentModel.EditorAttribute>();
                var type = Type.GetType(attr.EditorTypeName);
                if (type == null)
                    return;
                _Editors[p] = editor = (UITypeEditor)Activator.CreateInstance(type);
            }
            var context = new PropertyTypeDescriptorContext(this, EnumeratorFor(p));
            if (editor.GetEditStyle(context) == UITypeEditorEditStyle.None)
                return;
            var service = new EditorService(this, rowIndex);
            var old = p.Value.GetValue();
            var result = editor.EditValue(context, service, old);
            if (!Equals(result, old))
                Commit(p, result);
            StructureChanged();
        }

        /// <summary>Shows an editor's drop-down under the edited row, or its dialog.</summary>
        private class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            private readonly PropertyGrid _Grid;
            private readonly int _RowIndex;
            private ToolStripDropDown _DropDown;

            public EditorService(PropertyGrid grid, int rowIndex)
            {
                _Grid = grid;
                _RowIndex = rowIndex;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public void DropDownControl(Control control)
            {
                var cellRect = _Grid._View.GetCellDisplayRectangle(1, _RowIndex, false);
                control.Width = Math.Max(control.Width, cellRect.Width);
                if (control.Height <= 0)
                    control.Height = _Grid.Font.Height + 4;
                var host = new ToolStripControlHost(control) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = control.Size };
                _DropDown = new ToolStripDropDown { Padding = Padding.Empty };
                _DropDown.Items.Add(host);
                _DropDown.Show(_Grid._View, new Point(cellRect.Left, cellRect.Bottom));
                control.Focus();
                while (_DropDown.Visible && !_Grid.IsDisposed)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                _DropDown.Items.Remove(host);
                control.Parent?.Controls.Remove(control);
                _DropDown.Dispose();
                _DropDown = null;
            }

            public void CloseDropDown()
            {
                _DropDown?.Close();
            }

            public DialogResult ShowDialog(Form dialog)
            {
                return dialog.ShowDialog(_Grid.FindForm());
            }
        }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            _InitCount++;
        }

        public void EndInit()
        {
            if (_InitCount > 0 && --_InitCount == 0 && _RebuildPending && IsHandleCreated)
                BeginInvoke(RebuildNow);
        }

        #endregion
    }
}
