/*
 * Splits a T-SQL script into commands at lines that read GO, leaving out the GO lines and any
 * lines that IsNullOrEmpty reports as empty.
 */
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;
using System.Text;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
	public static class SQLScriptUtils
	{
		public static IEnumerable<string> ReduceScriptToCommands(string scriptText)
		{
			List<string> toReturn = new List<string>();
			StringBuilder sb = new StringBuilder();
			string[] lines = scriptText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			foreach (string line in lines)
			{
				if (!line.IsNullOrEmpty())
				{
					// The match is exact and case-sensitive, so "go" or "GO " stays in the command
					// text. Two GO lines in a row add an empty command, and text after the last GO
					// becomes the final command.
					if (line == "GO")
					{
						toReturn.Add(sb.ToString());
						sb.Clear();
					}
					else
					{
						sb.AppendLine(line);
					}
				}
			}
			if (sb.Length > 0)
			{
				toReturn.Add(sb.ToString());
			}
			return toReturn;
		}
	}
}
