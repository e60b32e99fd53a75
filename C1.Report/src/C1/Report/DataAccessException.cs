using System;

namespace C1.Report
{
	/// <summary>
	/// Exception thrown when data access fails.
	/// </summary>
	public class DataAccessException : Exception
	{
		/// <summary>
		/// Creates a new instance of the DataAccessException class.
		/// </summary>
		public DataAccessException()
		{
		}

		/// <summary>
		/// Creates a new instance of the DataAccessException class and assigns
		/// the specified message.
		/// </summary>
		/// <param name="msg">Message text.</param>
		public DataAccessException(string msg):base(msg)
		{
		}

		/// <summary>
		/// Creates a new instance of the DataAccessException class and assigns
		/// the specified message and inner exception.
		/// </summary>
		/// <param name="msg">Message text.</param>
		/// <param name="x">Exception that created this one.</param>
		public DataAccessException(string msg, Exception x):base(msg, x)
		{
		}
	}
}
