/*
 * Reads a property's own DefaultIncludedAttribute, ignoring declarations inherited from base
 * properties, and returns its flag.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Common.DB.PCL
{
    public static class AttributeExtensions
    {
        public static bool IsDefaultIncluded(this PropertyInfo propInfo)
        {
            DefaultIncludedAttribute attrResult = null;
            var attributes = Attribute.GetCustomAttributes(propInfo, typeof(DefaultIncludedAttribute), false) as DefaultIncludedAttribute[];

            if (attributes != null && attributes.Count() != 0)
            {
                attrResult = attributes[0];
                return attrResult.DefaultIncluded;
            }

            // A property without the attribute counts as included.
            return true;
        }
    }

}
