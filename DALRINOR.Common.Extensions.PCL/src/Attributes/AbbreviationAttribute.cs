using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// The short name of a member, used where the display name is too long.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class AbbreviationAttribute : Attribute
    {
        public AbbreviationAttribute(string abbreviation)
        {
            Abbreviation = abbreviation;
        }

        public string Abbreviation { get; }
    }
}
