/*
 * Splits a SQL script into batches at separator lines, reading either from a TextReader or from a
 * file path.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DALRINOR.Common.DB.PCL
{
    public abstract class SchemaDALCore
    {
        public static IEnumerable<string> ReadSqlScript(TextReader scriptFileReader)
        {
            var statements = new List<string>();
            var stmtBuilder = new StringBuilder();
            string line;
            while ((line = scriptFileReader.ReadLine()) != null)
            {
                // Only a line that is exactly GO separates batches; lowercase go, or GO with
                // surrounding spaces, stays in the batch. Two GO lines in a row yield an empty
                // batch.
                if (line == "GO")
                {
                    statements.Add(stmtBuilder.ToString());
                    stmtBuilder.Clear();
                }
                else
                {
                    stmtBuilder.AppendLine(line);
                }
            }

            // A trailing batch is kept only if it holds more than whitespace, so a script ending
            // in GO adds nothing more.
            if (!string.IsNullOrWhiteSpace(stmtBuilder.ToString()))
            {
                statements.Add(stmtBuilder.ToString());
            }

            return statements;
        }

        /// <summary>
        /// FileMode.Open requires the file to exist. The list is fully built before the reader is
        /// disposed.
        /// </summary>
        public static IEnumerable<string> ReadSqlScript(string scriptFile)
        {
            // Read the full file contents
            using (TextReader txt = new StreamReader(new FileStream(scriptFile, FileMode.Open)))
            {
                return ReadSqlScript(txt);
            }
        }
    }
}
