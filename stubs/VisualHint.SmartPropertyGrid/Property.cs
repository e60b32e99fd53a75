// Stand-in for the VisualHint SmartPropertyGrid library: one row of the grid (a category, a
// sub-category, a hyperlink or a property with its value), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VisualHint.SmartPropertyGrid
{
    public class Property
    {
        internal readonly PropertyGrid Grid;
        internal Property ParentProperty;
        internal readonly List<Property> ChildList = new List<Property>();
        internal readonly List<PropertyValue> UnitValues = new List<PropertyValue>();
        internal int Id;
        internal bool IsCategory;
        internal bool IsHyperLink;
        internal string Comment;
        internal bool Visible = true;
        internal bool Expanded = true;
        private PropertyValue _Value;

        internal Property(PropertyGrid grid, Property parent, int id, string label, string comment)
        {
            Grid = grid;
            ParentProperty = parent;
            Id = id;
            Name = label;
            DisplayName = label;
            Comment = comment;
            Feel = grid.GetRegisteredFeel(PropertyFeel.DefaultName);
        }

        public string Name { get; }

        public string DisplayName { get; set; }

        public PropertyValue Value
        {
            get { return _Value; }
            internal set { _Value = value; }
        }

        public object Tag { get; set; }

        public PropertyLook Look { get; set; }

        public PropertyFeel Feel { get; set; }

        public int HeightMultiplier { get; set; } = 1;

        public Color BackColor { get; set; } = Color.Empty;

        public Color ForeColor { get; set; } = Color.Empty;

        public Color ReadOnlyForeColor { get; set; } = SystemColors.GrayText;

        public Font Font
        {
            get { return _Font ?? Grid.Font; }
            set { _Font = value; }
        }
        private Font _Font;

        public bool Enabled { get; internal set; } = true;

        /// <summary>Adds a second value shown beside this row's own one (for example a unit).</summary>
        public void AddValue(string key, object container, string propertyName, params Attribute[] attributes)
        {
            UnitValues.Add(PropertyValue.Bound(this, container, propertyName, attributes));
            Grid.StructureChanged();
        }
    }
}
