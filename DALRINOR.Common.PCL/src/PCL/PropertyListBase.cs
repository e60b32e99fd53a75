/*
 * Base for enumerable lists of property metadata. Enumeration walks whatever the virtual
 * Properties property returns, so an overriding subclass decides the contents and whether a loop
 * sees a snapshot. The list also serves as its own IPropertyModel.Properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DALRINOR.Common.PCL
{
    public abstract class PropertyListBase : IEnumerable<PropertyMetaData>, IPropertyModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Same as AtModelNesting, so it throws NotSupportedException unless a subclass overrides
        /// that method.
        /// </summary>
        public PropertyListBase GetProperties(string depth)
        {
            return AtModelNesting(depth);
        }
        PropertyListBase IPropertyModel.Properties
        {
            get { return this; }
        }

        /// <summary>
        /// Pass false when a subclass overrides Properties with a setter that must not run during
        /// construction.
        /// </summary>
        protected PropertyListBase(bool initializeList = true)
        {
            if (initializeList)
            {
                Properties = new List<PropertyMetaData>();
            }
            ListName = "Unknown";
        }

        public virtual PropertyListBase AtModelNesting(System.Type type, string nesting = "")
        {
            throw new System.NotSupportedException();
        }

        public virtual PropertyListBase AtModelNesting(string nesting = "")
        {
            throw new System.NotSupportedException();
        }

        public IEnumerator<PropertyMetaData> GetEnumerator()
        {
            foreach (PropertyMetaData pmd in Properties)
                yield return pmd;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (PropertyMetaData pmd in Properties)
                yield return pmd;
        }

        [System.Obsolete] protected virtual List<PropertyMetaData> Properties { get; set; }

        protected string ListName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }

}
