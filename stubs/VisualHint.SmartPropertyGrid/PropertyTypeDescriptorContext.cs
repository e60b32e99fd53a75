// Stand-in for the VisualHint SmartPropertyGrid library: the context a value's UITypeEditor gets
// from the grid (the bound object and property, the row and the grid).
using System;
using System.ComponentModel;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyTypeDescriptorContext : ITypeDescriptorContext
    {
        internal PropertyTypeDescriptorContext(PropertyGrid grid, PropertyEnumerator ownerPropertyEnumerator)
        {
            PropertyGrid = grid;
            OwnerPropertyEnumerator = ownerPropertyEnumerator;
        }

        public PropertyGrid PropertyGrid { get; }

        public PropertyEnumerator OwnerPropertyEnumerator { get; }

        public object Instance => OwnerPropertyEnumerator.Property.Value.TargetInstance;

        public PropertyDescriptor PropertyDescriptor => OwnerPropertyEnumerator.Property.Value.Descriptor;

        public IContainer Container => null;

        public object GetService(Type serviceType) => null;

        public bool OnComponentChanging() => true;

        public void OnComponentChanged()
        {
        }
    }
}
