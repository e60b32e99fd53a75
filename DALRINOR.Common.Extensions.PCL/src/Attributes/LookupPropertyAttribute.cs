using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property whose value is picked from a list: ValuesPropertyName names the property
    /// holding the choices, Editable whether the list may be edited from the picker, and
    /// ViewFilterMethod an optional filter applied to the choices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LookupPropertyAttribute : Attribute
    {
        public LookupPropertyAttribute(string valuesPropertyName, bool editable = true)
        {
            ValuesPropertyName = valuesPropertyName;
            Editable = editable;
        }

        public string ValuesPropertyName { get; }
        public bool Editable { get; }
        public string ViewFilterMethod { get; set; }
    }
}
