/*
 * Declares an empty, sealed, internal marker attribute with no members.
 */
#pragma warning disable 1591

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
