using System;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Defines whether or not the property is used by default during discussion precis generation or exports
    /// </summary>
    public sealed class DefaultIncludedAttribute : Attribute
    {
        public bool DefaultIncluded { get; } = true;

		/// <summary>
		/// Without this attribute IsDefaultIncluded already returns true, so only passing false
		/// changes the outcome.
		/// </summary>
		public DefaultIncludedAttribute(bool defaultIncluded)
        {
            DefaultIncluded = defaultIncluded;
        }
    }
}
