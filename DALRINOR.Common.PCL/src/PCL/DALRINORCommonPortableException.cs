/*
 * Exception for this library's errors, with a message and an optional inner exception.
 */
using System;

namespace DALRINOR.Common.PCL
{
	public class DALRINORCommonPortableException : Exception
	{
		public DALRINORCommonPortableException(string msg)
			:
			base(msg)
		{
		}

		public DALRINORCommonPortableException(string msg, Exception tfpe)
			:
			base(msg, tfpe)
		{
		}
	}
}
