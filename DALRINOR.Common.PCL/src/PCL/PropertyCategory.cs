/*
 * Groups property metadata under a name, an order and an image, keeps the entries in the base
 * class's list, and exposes the protected ListName as Name.
 */
using System.Collections.Generic;

namespace DALRINOR.Common.PCL
{
    public sealed class PropertyCategory : PropertyListBase
    {
        public PropertyCategory() : base(true)
        {
            Properties = new List<PropertyMetaData>();
        }

        public string Image { get; set; }

        public string Name
        {
            get { return ListName; }
            set { ListName = value; }
        }

        public int Order { get; set; }

        public void Add(PropertyMetaData mvpmd)
        {
            Properties.Add(mvpmd);
        }

        /// <summary>
        /// Returns false when the entry is not in the list.
        /// </summary>
        public bool Remove(PropertyMetaData mvpmd)
        {
            return Properties.Remove(mvpmd);
        }
    }
}
