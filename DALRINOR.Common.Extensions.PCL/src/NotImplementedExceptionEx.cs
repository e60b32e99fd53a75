/*
 * An exception whose message starts with "NotImplementedException: " and then the calling member's
 * name. CallerMemberName fills in that name unless one is passed. Any given message follows after
 * ": ".
 */
using System;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.Extensions.PCL
{
	public class NotImplementedExceptionEx : NotImplementedException
	{
		public NotImplementedExceptionEx([CallerMemberName] string callerMemberName = "")
			: base("NotImplementedException: " + callerMemberName)
		{

		}

		public NotImplementedExceptionEx(string message, [CallerMemberName] string callerMemberName = "")
			: base("NotImplementedException: " + callerMemberName + ": " + message)
		{

		}

		public NotImplementedExceptionEx(string message, Exception inner, [CallerMemberName] string callerMemberName = "")
			: base("NotImplementedException: " + callerMemberName + ": " + message, inner)
		{

		}
	}
}
