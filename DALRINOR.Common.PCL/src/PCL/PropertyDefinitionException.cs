/*
 * Exception type whose three standard constructors pass the message and inner exception to
 * Exception.
 */
using System;

namespace DALRINOR.Common.PCL
{
    public class PropertyDefinitionException : Exception
    {
        public PropertyDefinitionException() { }
        public PropertyDefinitionException(string str) : base(str) { }
        public PropertyDefinitionException(string str, Exception ex) : base(str, ex) { }
        
    }
}
