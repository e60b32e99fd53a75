using System;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    public static class AttributeExtensions
    {
        /// <summary>
        /// A simple check to see if the default was included for the property.
        /// EntityAttributeExtensions.GetDefaultIncludedAttribute(...) shoud be used if you need to know the value of default 
        /// included.
        /// </summary>
        /// <param name="propInfo"></param>
        public static bool IsDefaultIncluded(this PropertyInfo propInfo)
        {
            DefaultIncludedAttribute dia = null;

            var atts = Attribute.GetCustomAttributes(propInfo, typeof (DefaultIncludedAttribute), false) as DefaultIncludedAttribute[];

            if (atts != null && atts.Count() != 0)
            {
                dia = atts[0];

                return dia.DefaultIncluded;
            }

            return true;
        }
    }
}
