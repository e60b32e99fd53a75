#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices
{
    /// <summary>
    ///     Indicates that a variable is a reference to a function's input which does not mutate the value's inner state.
    /// </summary>
    internal sealed class IsReadOnlyAttribute : Attribute
    {
    }
}
