/*
 * Declares a generic view-building contract over a grid type and a property type.
 */
namespace DALRINOR.Entity.Core
{
    public interface IViewBuilder<TGrid,TProperty>: IViewBuilder
    {
        /// <summary>
        /// The built property is handed back through the out parameter createdProperty.
        /// </summary>
        void CreateView(PropertyMetaData pmd, TGrid grid, TProperty parentProperty, string nestedProperty, object bindingContext, out TProperty createdProperty);
    }
}
