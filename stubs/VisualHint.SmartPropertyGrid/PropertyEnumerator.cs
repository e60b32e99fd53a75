// Stand-in for the VisualHint SmartPropertyGrid library: a cursor over the grid's rows. One made
// by an Append call or by Children walks the rows of one level; FirstProperty walks every row in
// display order. Two cursors are equal when they stand on the same row; a cursor past the end
// stands on no row (Property is null) and equals RightBound and null.
using System.Collections.Generic;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyEnumerator
    {
        private readonly PropertyGrid _Grid;
        private readonly Property _Scope;   // parent whose children a level cursor walks (null: root level)
        private readonly bool _Deep;
        private Property _Current;

        internal PropertyEnumerator(PropertyGrid grid, Property current, Property scope, bool deep)
        {
            _Grid = grid;
            _Current = current;
            _Scope = scope;
            _Deep = deep;
        }

        public Property Property => _Current;

        public PropertyEnumerator MoveNext()
        {
            if (_Current != null)
                _Current = _Deep ? _Grid.NextInDisplayOrder(_Current) : NextSibling(_Current);
            return this;
        }

        public PropertyEnumerator MoveFirst()
        {
            var level = _Deep ? _Grid.RootList : Siblings();
            _Current = level.Count > 0 ? level[0] : null;
            return this;
        }

        public PropertyEnumerator Children
        {
            get
            {
                var first = _Current != null && _Current.ChildList.Count > 0 ? _Current.ChildList[0] : null;
                return new PropertyEnumerator(_Grid, first, _Current, false);
            }
        }

        public PropertyEnumerator RightBound => new PropertyEnumerator(_Grid, null, _Scope, _Deep);

        public PropertyEnumerator Parent
        {
            get
            {
                var parent = _Current?.ParentProperty;
                return new PropertyEnumerator(_Grid, parent, parent?.ParentProperty, false);
            }
        }

        private List<Property> Siblings()
        {
            return _Scope == null ? _Grid.RootList : _Scope.ChildList;
        }

        private Property NextSibling(Property p)
        {
            var level = p.ParentProperty == null ? _Grid.RootList : p.ParentProperty.ChildList;
            int i = level.IndexOf(p);
            return i >= 0 && i + 1 < level.Count ? level[i + 1] : null;
        }

        /// <summary>Moves off a row that is about to be deleted, to the row that follows it.</summary>
        internal void StepOffDeleted(Property deleted)
        {
            if (_Current != deleted)
                return;
            _Current = _Deep ? _Grid.NextAfterSubtree(deleted) : NextSibling(deleted);
        }

        public static bool operator ==(PropertyEnumerator a, PropertyEnumerator b)
        {
            return ReferenceEquals(a?._Current, b?._Current);
        }

        public static bool operator !=(PropertyEnumerator a, PropertyEnumerator b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PropertyEnumerator other && this == other;
        }

        public override int GetHashCode()
        {
            return _Current == null ? 0 : _Current.GetHashCode();
        }
    }
}
