/*
 * Static entry point that forwards property-inclusion editing to a helper implementation assigned
 * at run time.
 */
using System.Collections;
using System.Collections.Generic;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Entity.View.Core;

namespace DALRINOR.Entity.Storage
{
    public static class UIDBHelper
    {
        public interface IUIDBHelper : UIHelper.IUIHelper
        {
            void EditPropertyInclusion(IEnumerable<PropertyDefinitionWrapper> props);
        }

        public static IUIDBHelper Helper { get; set; }

        public static void EditPropertyInclusion(IEnumerable<PropertyDefinitionWrapper> props)
        {
            // Helper must be assigned before this is called; while it is null, this call throws a
            // NullReferenceException.
            Helper.EditPropertyInclusion(props);
        }
    }
}
