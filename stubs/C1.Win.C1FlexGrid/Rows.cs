// Stand-in for the C1.Win.C1FlexGrid library: rows (cell values by column, user data, outline
// node), the row collection (the first Fixed rows are the header) and the outline nodes. A node's
// children are the node rows after it with a higher Level, up to the next row of its level or less.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C1.Win.C1FlexGrid
{
    public class Row
    {
        internal readonly C1FlexGrid Grid;
        internal readonly Dictionary<Column, object> Values = new Dictionary<Column, object>();
        private Node _Node;

        internal Row(C1FlexGrid grid)
        {
            Grid = grid;
        }

        public int Index => Grid.RowList.IndexOf(this);

        public object UserData { get; set; }

        public object this[int col]
        {
            get { return this[Grid.Cols[col]]; }
            set { this[Grid.Cols[col]] = value; }
        }

        public object this[string colName]
        {
            get { return this[Grid.Cols.Named(colName)]; }
            set { this[Grid.Cols.Named(colName)] = value; }
        }

        private object this[Column col]
        {
            get { return Values.TryGetValue(col, out var v) ? v : null; }
            set { Values[col] = value; Grid.Changed(); }
        }

        public bool IsNode
        {
            get { return _Node != null; }
            set
            {
                if (value == IsNode)
                    return;
                _Node = value ? new Node(this) : null;
                Grid.Changed();
            }
        }

        /// <summary>The row's outline node, or null when the row is not a node.</summary>
        public Node Node => _Node;
    }

    public class Node
    {
        private int _Level;
        private bool _Collapsed;

        internal Node(Row row)
        {
            Row = row;
        }

        public Row Row { get; }

        public int Level
        {
            get { return _Level; }
            set { _Level = value; Row.Grid.Changed(); }
        }

        public bool Collapsed
        {
            get { return _Collapsed; }
            set { _Collapsed = value; Row.Grid.Changed(); }
        }

        public bool Expanded
        {
            get { return !Collapsed; }
            set { Collapsed = !value; }
        }

        /// <summary>The node's direct children.</summary>
        public Node[] Nodes
        {
            get
            {
                var result = new List<Node>();
                var rows = Row.Grid.RowList;
                for (int i = Row.Index + 1; i < rows.Count; i++)
                {
                    var node = rows[i].Node;
                    if (node == null)
                        continue;
                    if (node.Level <= Level)
                        break;
                    if (node.Level == Level + 1)
                        result.Add(node);
                }
                return result.ToArray();
            }
        }

        /// <summary>Adds a node row after this node's last descendant, with data in the tree column.</summary>
        public Node AddNode(NodeTypeEnum position, object data)
        {
            var grid = Row.Grid;
            var rows = grid.RowList;
            int index = Row.Index + 1;
            while (index < rows.Count && (rows[index].Node == null || rows[index].Node.Level > Level))
                index++;
            var row = new Row(grid);
            rows.Insert(index, row);
            row.IsNode = true;
            row.Node.Level = Level + 1;
            row[grid.Tree.Column] = data;
            return row.Node;
        }
    }

    public class RowCollection : IEnumerable
    {
        private readonly C1FlexGrid _Grid;
        private readonly List<Row> _Detached;
        private int _DefaultSize = 20;

        internal RowCollection(C1FlexGrid grid)
        {
            _Grid = grid;
        }

        internal RowCollection(C1FlexGrid grid, IEnumerable<Row> rows)
        {
            _Grid = grid;
            _Detached = rows.ToList();
        }

        private List<Row> List => _Detached ?? _Grid.RowList;

        /// <summary>The number of header rows at the top.</summary>
        internal int Fixed { get; set; } = 1;

        public int Count
        {
            get { return List.Count; }
            set
            {
                if (value < List.Count)
                    RemoveRange(value, List.Count - value);
                while (List.Count < value)
                    Add();
            }
        }

        public int DefaultSize
        {
            get { return _DefaultSize; }
            set { _DefaultSize = value; _Grid.Changed(); }
        }

        public Row this[int index] => List[index];

        /// <summary>The rows selected in the grid.</summary>
        public RowCollection Selected => new RowCollection(_Grid, _Grid.SelectedRows());

        public Row Add()
        {
            var row = new Row(_Grid);
            List.Add(row);
            _Grid.Changed();
            return row;
        }

        public void RemoveRange(int index, int count)
        {
            Fixed -= Math.Max(0, Math.Min(Fixed, index + count) - index);
            List.RemoveRange(index, count);
            _Grid.Changed();
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }
}
