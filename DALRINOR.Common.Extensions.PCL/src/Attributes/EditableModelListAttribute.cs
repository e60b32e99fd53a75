using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a list of models edited in place; the two names are the command properties of the
    /// owner that add and delete an item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditableModelListAttribute : Attribute
    {
        public EditableModelListAttribute(string addCommandPropertyName, string deleteCommandPropertyName)
        {
            AddCommandPropertyName = addCommandPropertyName;
            DeleteCommandPropertyName = deleteCommandPropertyName;
        }

        public string AddCommandPropertyName { get; }
        public string DeleteCommandPropertyName { get; }
    }
}
