/*
 * Exception thrown when DAL setup fails for a type. Each constructor that takes a Type starts the
 * message with that type's full name.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public class DALInitializationException : Exception
    {
        public DALInitializationException() : base() { }

        public DALInitializationException(string message, Type t) : 
            base(MakeMessage(message, t)) { }

        public DALInitializationException(string message, Type t, Exception innerException):
            base(MakeMessage(message, t), innerException) { }

        public DALInitializationException(Type t, Exception innerException) :
            base(MakeMessage("", t), innerException) { }

        private static string MakeMessage(string message, Type t)
        {
            // The message is a line naming t.FullName, a blank line, then the caller's text. t
            // must not be null. The Type-only constructor passes an empty message.
            return "DAL initialization failed for " + t.FullName + "." + Environment.NewLine + Environment.NewLine + message;
        }
    }
}
