/*
 * Exception type offering the usual three constructors: none, a message, or a message with an
 * inner exception, each passed to Exception.
 */
using System;

namespace DALRINOR.Entity.Core
{
    public class PropertyDefinitionException : Exception 
    {
        public PropertyDefinitionException()
        {
        }

        public PropertyDefinitionException(string str)
        : base(str) 
        {
        }

        public PropertyDefinitionException(string str, Exception ex)
        : base(str, ex) 
        {
        }
    }
}
