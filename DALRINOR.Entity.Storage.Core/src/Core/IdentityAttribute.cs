/*
 * Attribute with a single flag, IsIdentity, fixed at construction.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public sealed class IdentityAttribute : Attribute
    {
        public bool IsIdentity { get; }

        public IdentityAttribute(bool isIdentity)
        {
            IsIdentity = isIdentity;
        }
    }
}
