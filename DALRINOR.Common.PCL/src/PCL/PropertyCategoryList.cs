/*
 * Holds an ordered list of property categories and leaves building the same categories at another
 * nesting to a function supplied by the creator. Enumeration yields categories in the stored
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DALRINOR.Common.PCL
{
    public class PropertyCategoryList : IEnumerable<PropertyCategory>
    {
        protected List<PropertyCategory> _Categories;
        private readonly Func<string, PropertyCategoryList> _AtModelNesting;

        public PropertyCategoryList(IEnumerable<PropertyCategory> categories, Func<string, PropertyCategoryList> atModelNesting)
        {
            _AtModelNesting = atModelNesting;
            // ToList copies the sequence, so later changes to the caller's collection are not seen
            // here.
            _Categories = categories.ToList();
            ListName = "Unknown";
        }

        public IEnumerator<PropertyCategory> GetEnumerator()
        {
            foreach (PropertyCategory pc in _Categories)
                yield return pc;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (PropertyCategory pc in _Categories)
                yield return pc;
        }

        /// <summary>
        /// Calls the function given to the constructor; only the nesting string is passed to it,
        /// not the current categories.
        /// </summary>
        public PropertyCategoryList AtModelNesting(string nesting = "")
        {
            return _AtModelNesting(nesting);
        }

        public string ListName { get; set; }
    }
}
