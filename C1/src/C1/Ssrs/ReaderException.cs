using System;
namespace C1.Ssrs
{
    /// <summary>
    /// Exception thrown when something goes wrong while
    /// reading SSRS report data.
    /// </summary>
    public class ReaderException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReaderException"/> class.
        /// </summary>
        public ReaderException()
            : base("Invalid stream")
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReaderException"/> class
        /// with a specific message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public ReaderException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReaderException"/> class
        /// with a specific message format and arguments.
        /// </summary>
        /// <param name="message">Exception message format.</param>
        /// <param name="args">Arguments to insert in the format.</param>
        public ReaderException(string message, params object[] args)
            : base(string.Format(message, args))
        {

        }
    }
}
