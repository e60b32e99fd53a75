/*
 * Marker attribute with no members; only its presence carries meaning.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public sealed class NotNullAttribute : Attribute
    {
    }
}
