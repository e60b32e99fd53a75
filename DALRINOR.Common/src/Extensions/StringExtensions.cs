using System.IO;
using System.Collections.Generic;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.Extensions {
	/// <summary>
	/// These are common string extensions.
	/// </summary>
	public static class StringExtensions {
		/// <summary>
		/// This method will split a path by its DirectorySeparatorChar and return it as a queue.
		/// </summary>
		/// <param name="path">The path to split.</param>
		/// <returns>The path as a queue.</returns>
		public static Queue<string>
		PathStringToQueue(this string path) {
			// A null path throws. For example, "C:\a\b" gives "C:", "a", "b", and a leading
			// separator gives an empty first element. Only Path.DirectorySeparatorChar splits; the
			// alternate separator does not.
			return new Queue<string>(path.Split(Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// This extension method will take a standard path and produce the filename at the end and a portion of the path
		/// with it as ellipses, using a maximum length of 50.
		/// </summary>
		/// <param name="path">The path to ellipis.</param>
		/// <returns>A string representing an elipses path.</returns>
		public static string
		EllipsePath(this string path) {
			return EllipsePath(path, 50);
		}

		/// <summary>
		/// This extension method will take a standard path and produce the filename at the end and a portion of the path
		/// with it as ellipses.
		/// </summary>
		/// <param name="path">The path to ellipis.</param>
		/// <param name="maxLength">The maximum length for the output.</param>
		/// <returns>A string representing an elipses path.</returns>
		public static string
		EllipsePath(this string path, int maxLength) {
			if (path.IsNullOrEmpty())
				return string.Empty;
			if (path.Length <= maxLength)
				return path;
			int maxFileNameLength = maxLength / 2;
			string fileName = Path.GetFileName(path)
				.Ellipse(maxFileNameLength);
			int fileNameLength = fileName.Length;
			// The 4 reserves room for "..." plus one separator. For example, with maxLength 50 and
			// a 10-character file name, 36 path characters are kept, for 36 + 3 + 1 + 10 = 50. If
			// this comes out negative, Substring throws.
			int charsAvailableForPath = maxLength - fileNameLength - 4;
			// The cut falls at a fixed character count, so it can end in the middle of a directory
			// name.
			string charactersFromPath = path.Substring(0, charsAvailableForPath);
			const string ellipsis = "...";
			char directorySeparatorChar = Path.DirectorySeparatorChar;
			return charactersFromPath + ellipsis + directorySeparatorChar + fileName;
		}

		/// <summary>
		/// This extension method takes a string and tells you whether it is an existing
		/// directory or not.
		/// </summary>
		/// <param name="path">The path or file.</param>
		/// <returns>True if the path exists and is a directory.  Returns false for a null or empty path,
		/// a path that does not exist, or a file.</returns>
		public static bool IsDirectory(this string path) {
			//short circuit on null
			if (string.IsNullOrEmpty(path)) {
				return false;
			}

			// check if it exists
			if (!File.Exists(path) && !Directory.Exists(path)) {
				return false;
			}

			// test if the it is a file we get File. 
			// if it is a directory we get Directory
			if ((File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory) {
				return false;
			}

			//if it made it this far ot should be a directory.
			return true;
		}

		/// <summary>
		/// This extension method takes a string and tells you whether it is an existing
		/// file or not.
		/// </summary>
		/// <param name="path">The path or file.</param>
		/// <returns>True if the path exists and is a file.  Returns false for a null or empty path,
		/// a path that does not exist, or a directory.</returns>
		public static bool IsFile(this string path) {
			//short circuit on null
			if (string.IsNullOrEmpty(path)) {
				return false;
			}

			// check if it exists
			if (!File.Exists(path) && !Directory.Exists(path)) {
				return false;
			}

			// test if the it is a file we get File. 
			// if it is a directory we get Directory
			if ((File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory) {
				return true;
			}


			return false;
		}
	}
}
