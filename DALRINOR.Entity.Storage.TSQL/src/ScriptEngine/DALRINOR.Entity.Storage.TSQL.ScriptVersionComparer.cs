/*
 * Orders Version values ascending but treats Script.UNKNOWNVERSION as greater than every other
 * version, so scripts of unknown version sort last; a null argument throws.
 */
using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
	public class ScriptVersionComparer : IComparer<Version>
	{
		#region IComparer<Version> Members

		public virtual int Compare(Version x, Version y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}
			if (y == null)
			{
				throw new ArgumentNullException("y");
			}
			// Version's == compares values. Compare(1.0, UNKNOWNVERSION) gives -1, and the reverse
			// gives 1.
			if (x == Script.UNKNOWNVERSION || y == Script.UNKNOWNVERSION)
			{
				if (x == y)
				{
					return 0;
				}
				else if (x == Script.UNKNOWNVERSION)
				{
					return 1;
				}
				else
				{
					// y == Script.UNKNOWNVERSION
					return -1;
				}
			}
			else
			{
				return x.CompareTo(y);
			}
		}

		#endregion
	}
}
