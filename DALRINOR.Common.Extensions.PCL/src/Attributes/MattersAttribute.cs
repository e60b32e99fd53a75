using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property whose change matters to the model, for example to mark it changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MattersAttribute : Attribute
    {
    }
}
