using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DALRINOR.Entity.Storage.Core
{
	/// <summary>
	/// Splits SQL script text into separate statements at lines that are exactly "GO".
	/// </summary>
	public abstract class SchemaDALCore
	{
		public static IEnumerable<string> ReadSqlScript(TextReader scriptFileReader)
		{
			var statements = new List<string>();

			var sqlStatement = new StringBuilder();

			string line;
			while ((line = scriptFileReader.ReadLine()) != null)
			{
				// Only an exact "GO" line splits; lowercase or indented forms stay in the
				// statement. Text after the last GO is returned as the final statement.
				if (line == "GO")
				{
					statements.Add(sqlStatement.ToString());
					sqlStatement.Clear();
				}
				else
				{
					sqlStatement.AppendLine(line);
				}
			}

			if (!string.IsNullOrWhiteSpace(sqlStatement.ToString()))
			{
				statements.Add(sqlStatement.ToString());
			}

			return statements;
		}

		public static IEnumerable<string> ReadSqlScript(string scriptFile)
		{
			// The file must already exist because it is opened with FileMode.Open.
			using (TextReader stream = new StreamReader(new FileStream(scriptFile, FileMode.Open)))
			{
				return ReadSqlScript(stream);
			}
		}
	}
}
