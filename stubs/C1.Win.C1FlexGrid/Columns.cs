// Stand-in for the C1.Win.C1FlexGrid library: the grid's columns, found by index or by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.Win.C1FlexGrid
{
    public class Column
    {
        private readonly C1FlexGrid _Grid;
        private bool _Visible = true;
        private int _Width = -1;

        internal Column(C1FlexGrid grid, string name, string caption)
        {
            _Grid = grid;
            Name = name;
            Caption = caption;
        }

        internal string Name { get; }

        internal string Caption { get; }

        public int Index => _Grid.Cols.IndexOf(this);

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; _Grid.Changed(); }
        }

        /// <summary>Width in pixels; -1 for the default width.</summary>
        internal int Width
        {
            get { return _Width; }
            set { _Width = value; _Grid.Changed(); }
        }
    }

    public class ColumnCollection
    {
        private readonly List<Column> _List = new List<Column>();

        internal ColumnCollection()
        {
        }

        public int Count => _List.Count;

        public Column this[int index] => _List[index];

        /// <summary>The column of that name, or null when there is none.</summary>
        public Column this[string name] => _List.FirstOrDefault(c => c.Name == name);

        internal Column Named(string name)
        {
            return this[name] ?? throw new ArgumentException("The grid has no column named '" + name + "'.", nameof(name));
        }

        internal int IndexOf(Column column) => _List.IndexOf(column);

        internal void Reset(IEnumerable<Column> columns)
        {
            _List.Clear();
            _List.AddRange(columns);
        }
    }
}
