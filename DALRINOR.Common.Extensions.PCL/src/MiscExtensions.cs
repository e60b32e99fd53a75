/*
 * Formatting helpers for dates, versions and exceptions, plus two small list helpers.
 * ToHumanReadableString walks an exception and its chain of inner exceptions. It passes each one
 * to BuildExceptionMessage with a depth that grows by one per level. BuildExceptionMessage indents
 * that exception's block by its depth, so nested causes read as a staircase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace DALRINOR.Common.Extensions.PCL
{
	public static partial class MiscExtensions
	{
		public static string ToShortTimeString(this DateTime dateTime)
		{
			return dateTime.ToString("h:mm: tt");
		}

		public static string To3DigitString(this Version version)
		{
			return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
		}

		public static string ToHumanReadableString(this Exception ex)
		{
			if(ex == null)
			{
				throw new ArgumentNullException("ex", "Parameter 'ex' can not be null.");
			}
			
			if(ex.InnerException == null)
			{
				return BuildExceptionMessage(ex, 1);
			}

			var sb = new StringBuilder();
			var depth = 1;
			
			var currentExceptionContext = ex;
			while (currentExceptionContext != null)
			{
				sb.Append(BuildExceptionMessage(currentExceptionContext, depth));
				sb.AppendLine();
				currentExceptionContext = currentExceptionContext.InnerException;
				depth += 1;
			}

			return sb.ToString();
		}

		private static string BuildExceptionMessage(Exception ex, int depth)
		{
			// Stack lines are indented depth*3 spaces, while the header built below uses
			// (depth-1)*3. For example, at depth 2 the stack sits 6 spaces in and the header 3.
			var indentPadding = string.Empty.PadRight(depth * 3, ' ');
			var stackTraceFixed = string.Empty;

			if(ex.StackTrace.IsNullOrEmpty())
			{
				stackTraceFixed = "[EMPTY/UNKNOWN/LOST]";
			}
			else
			{
				stackTraceFixed = string.Join(Environment.NewLine, ex.StackTrace.Split(new string[]{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(ln => 
					indentPadding + ln.Trim()).ToArray());
			}

			depth--;
			indentPadding = string.Empty.PadRight(depth * 3, ' ');
			var exMsg = string.Format("{4}{0} occured:{1}{4}\"{2}\"{1}{1}{4}Stack:{1}{3}{1}", ex.GetType().Name, Environment.NewLine, ex.Message, stackTraceFixed, indentPadding);

			return exMsg;
		}

		/// <summary>
		/// The argument only supplies T, so a list can be typed after a value whose type cannot be
		/// written out, such as an anonymous type.
		/// </summary>
		public static List<T> ListOfType<T>(this T type)
		{
			return new List<T>();
		}

		/// <summary>
		/// The result wraps the list rather than copying it, so later changes to the list show
		/// through the read-only view.
		/// </summary>
		public static ReadOnlyCollection<T> AsReadOnly<T>(this List<T> list)
		{
			return new ReadOnlyCollection<T>(list);
		}
	}
}
