using System;

using DALRINOR.Common.PCL;
using VisualHint.SmartPropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    /// <summary>
    /// Raised through SmartPropertyGridExtensions.HyperLinkClicked when one of the hyperlink rows
    /// the extensions add is clicked. It carries the grid and the grid's own event arguments, the
    /// kind of link, the metadata the row was built from and the object the row is bound to.
    /// </summary>
    public class SPGExtensionsHyperlinkEventArgs : EventArgs
    {
        private readonly PropertyGrid _Grid;
        private readonly PropertyHyperLinkClickedEventArgs _HyperLinkArgs;
        private readonly SmartPropertyGridExtensions.PropertyTypeIDs _PropertyTypeID;
        private readonly PropertyMetaData _MetaData;
        private readonly object _BindingContext;

        public SPGExtensionsHyperlinkEventArgs(PropertyGrid grid, PropertyHyperLinkClickedEventArgs hyperLinkArgs,
                                               SmartPropertyGridExtensions.PropertyTypeIDs propertyTypeID, PropertyMetaData metaData,
                                               object bindingContext)
        {
            _Grid = grid;
            _HyperLinkArgs = hyperLinkArgs;
            _PropertyTypeID = propertyTypeID;
            _MetaData = metaData;
            _BindingContext = bindingContext;
        }

        public PropertyGrid Grid { get => _Grid; }
        public PropertyHyperLinkClickedEventArgs HyperLinkArgs { get => _HyperLinkArgs; }
        public SmartPropertyGridExtensions.PropertyTypeIDs PropertyTypeID { get => _PropertyTypeID; }
        public PropertyMetaData MetaData { get => _MetaData; }
        public object BindingContext { get => _BindingContext; }
    }
}
