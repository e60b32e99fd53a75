using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Shows the properties of this property's value as a sub-category of the model, or on a tab
    /// of its own when IsTabbed. DisplayNameProperty names the property that labels it; ParentPath
    /// is filled in while the model is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SubCategoryModelAttribute : Attribute
    {
        public SubCategoryModelAttribute(string displayNameProperty = null, int order = 0, bool isTabbed = false)
        {
            DisplayNameProperty = displayNameProperty;
            Order = order;
            IsTabbed = isTabbed;
        }

        public string DisplayNameProperty { get; }
        public int Order { get; }
        public bool IsTabbed { get; }
        public string ParentPath { get; set; } = "";
    }
}
