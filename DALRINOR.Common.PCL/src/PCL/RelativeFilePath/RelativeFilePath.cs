/*
 * Holds a file path as a base directory, an absolute path and the relative path between them.
 * Static helpers convert between absolute and relative backslash-separated paths, detect UNC
 * paths, and move a path onto a new base directory. Setting BasePath or AbsolutePath recomputes
 * the relative path once the other one is known, and each raises PropertyChanged for itself. The
 * _AbsolutePath field is marked NonSerialized and is rebuilt from the base and relative paths
 * after deserialization. Equality and hashing use the absolute path, ignoring case.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using DALRINOR.Common.Extensions.PCL;


namespace DALRINOR.Common.PCL.RelativeFilePath
{
    [DataContract]
    public class RelativeFilePath : INotifyPropertyChanged
    {
        #region Private/Static Methods
        /// <summary>
        /// Both paths are split on backslashes and compared token by token after the shared root;
        /// directory tokens are compared case-sensitively, while the roots are compared ignoring
        /// case. Example: file "C:\a\b\c.txt" with base "C:\a\d\" gives [C:, a, d] and [C:, a, b,
        /// c.txt], which share one directory after the volume, so the result is "..\" then "b\"
        /// then "c.txt": "..\b\c.txt".
        /// </summary>
        public static string GetRelativePath(string filePath, string basePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException("basePath");
            }

            bool samePath = string.Equals(Path.GetPathRoot(filePath), Path.GetPathRoot(basePath), StringComparison.OrdinalIgnoreCase);
            if (samePath == false)
            {
                // Paths on different roots have no relative form, so the absolute path is returned
                // unchanged; Path.Combine in OnDeserialized then gives it back as is, because it
                // is rooted.
                return filePath;
            }


            Regex regex = new Regex(@"\\+$");
            // Trailing backslashes are removed so that "C:\a\" and "C:\a" split into the same
            // tokens, with no empty last token.
            basePath = regex.Replace(basePath, "");

            string[] baseDirs = basePath.Split('\\');
            string[] fileDirs = filePath.Split('\\');

            int len = baseDirs.Length > fileDirs.Length ? fileDirs.Length : baseDirs.Length;
            // Start at 1 because the file's first token is the volume, and we've already established that they share the same volume
            int index = 1;

            // index ends as the number of leading tokens both paths share, the volume included,
            // stopping at the first difference or at the end of the shorter path.
            for (int i = 1; i < len; i++)
            {
                if (baseDirs[i] != fileDirs[i])
                {
                    break;
                }
                index++;
            }

            StringBuilder relativeFilePath = new StringBuilder();
            // Each base token past the shared ones becomes one "..\". The file's tokens past the
            // shared ones follow, the last one without a trailing separator.
            for (int i = 0; i < baseDirs.Length - index; i++)
            {
                relativeFilePath.Append("..\\");
            }
            for (int i = index; i < fileDirs.Length - 1; i++)
            {
                relativeFilePath.Append(string.Format("{0}\\", fileDirs[i]));
            }
            relativeFilePath.Append(fileDirs[fileDirs.Length - 1]);

            return relativeFilePath.ToString();
        }

        /// <summary>
        /// Rooted paths such as "C:\x" or "\\server\share\x" are returned as given, while a root of
        /// only "\" or "/" is treated as relative. A path that starts with "." or has no directory
        /// part is resolved by unwinding its leading ".." tokens against basePath. Any other path
        /// whose second character is not the volume separator is appended to basePath.
        /// </summary>
        public static string GetAbsolutePath(string relativePath, string basePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException("relativePath");
            }

            if (string.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException("basePath");
            }

            bool unknownPath = false;
            // is the target actually already an absolute path?
            string rootPath = Path.GetPathRoot(relativePath);
            if (rootPath != string.Empty && rootPath != "/" && rootPath != @"\")
            {
                return relativePath;
            }

            if (!relativePath.StartsWith("."))
            {
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(relativePath)))
                {
                    // if there is a volume separator as the second character, we'll assume absolute
                    if (relativePath.Length >= 2 && relativePath.Substring(1, 1)[0] != Path.VolumeSeparatorChar)
                    {
                        unknownPath = true;
                    }
                    else
                    {
                        return relativePath;
                    }
                }
            }

            Regex regex = new Regex(@"\\+$");
            basePath = regex.Replace(basePath, "");

            if (unknownPath)
            {
                // Base path is a directory - just concatenate
                Regex uncRegex = new Regex(@"^\\+");
                // Leading backslashes are dropped, so "\b\c.txt" on base "C:\a" becomes
                // "C:\a\b\c.txt" without a doubled separator.
                relativePath = uncRegex.Replace(relativePath, "");
                return string.Format("{0}\\{1}", basePath, relativePath);
            }

            string[] relativePathDirs = relativePath.Split('\\');
            string[] basePathDirs = basePath.Split('\\');

            // find out how far outside the base path the target file is
            int relativeDepth = 0;
            // Only the leading ".." tokens are counted; a ".." later in the path is copied into
            // the result as it is.
            foreach (string relDir in relativePathDirs)
            {
                if (string.Compare(relDir, "..") == 0)
                {
                    relativeDepth++;
                }
                else
                {
                    break; // encountered non-"out of base path" directory specified in the relative file
                }
            }

            // The first base token, the volume, must survive the unwinding. Base "C:\a" has two
            // tokens, so "..\x" (depth 1) resolves, but "..\..\x" (depth 2) throws
            // InvalidRelativePathException.
            if (relativeDepth + 1 > basePathDirs.Length)
            {
                throw new InvalidRelativePathException("Relative path can not be 'unwound' in relation to base path.", relativePath, basePath);
            }

            StringBuilder targetPath = new StringBuilder();
            // Example: "..\b\c.txt" against "C:\a\d" has depth 1, so the first two base tokens
            // give "C:\a\", followed by "b\" and "c.txt": "C:\a\b\c.txt".
            for (int i = 0; i < basePathDirs.Length - relativeDepth; i++)
            {
                targetPath.Append(string.Format("{0}\\", basePathDirs[i]));
            }
            for (int i = relativeDepth; i < relativePathDirs.Length - 1; i++)
            {
                targetPath.Append(string.Format("{0}\\", relativePathDirs[i]));
            }
            targetPath.Append(relativePathDirs[relativePathDirs.Length - 1]);

            return targetPath.ToString();
        }

        /// <summary>
        /// A path counts as UNC only when its root is longer than two characters and it begins with
        /// two backslashes, as "\\server\share\f" does with root "\\server\share". Null or empty
        /// input gives false.
        /// </summary>
        public static bool IsUNCPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string rootPath = Path.GetPathRoot(path);
                if (rootPath != string.Empty && rootPath.Length > 2)
                {
                    if (path.Substring(0, 2) == @"\\")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the point in fullPath after which its remaining directories also exist under
        /// newBasePath, replaces everything up to that point with newBasePath, and returns whether
        /// the resulting file or directory exists. A last segment with an extension is treated as a
        /// file name. Example: "C:\old\proj\data\f.txt" onto "D:\new\proj" has different roots, so
        /// both are stripped, giving [old, proj, data] and [new, proj]. "proj" matches, and if
        /// "D:\new\proj\data" exists, the prefix "C:\old\proj\" is replaced, giving
        /// "D:\new\proj\data\f.txt".
        /// </summary>
        public static bool Repath(string fullPath, string newBasePath, out string newFullPath)
        {
            newFullPath = string.Empty;
            if (fullPath.IsNullOrEmpty())
            {
                throw new System.ArgumentNullException("fullPath", "Parameter 'fullPath' can not be null.");
            }

            if (newBasePath.IsNullOrEmpty())
            {
                throw new System.ArgumentNullException("newBasePath", "Parameter 'newBasePath' can not be null.");
            }

            // start with the specified full path

            // set the 'user' path
            string userPath;
            string fileName = string.Empty;

            // check to see if we have a file instead of a directory at the end
            if (Path.GetExtension(fullPath).Length > 0)
            {
                fileName = Path.GetFileName(fullPath);
                userPath = Path.GetDirectoryName(fullPath) + Path.DirectorySeparatorChar;
            }
            else
            {
                userPath = fullPath;
                if (!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    userPath = userPath + Path.DirectorySeparatorChar;
                }
            }

            // set the directory path to the new base path
            string layerPath = newBasePath;
            if (!layerPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                layerPath = layerPath + Path.DirectorySeparatorChar;
            }

            // trim root path, we'll add back later if they're different
            string userPathRoot = Path.GetPathRoot(userPath);
            string layerPathRoot = Path.GetPathRoot(layerPath);

            // When the roots differ they are stripped, so the piece arrays hold directory names
            // only. When the roots are equal they stay and split into a leading piece such as
            // "C:".
            if (!userPathRoot.EqualsIgnoreCase(layerPathRoot))
            {
                userPath = userPath.Remove(0, userPathRoot.Length);
                layerPath = layerPath.Remove(0, layerPathRoot.Length);
            }

            // split the paths into their directory components
            string[] upPieces = userPath.Split(new char[]{ Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] lpPieces = layerPath.Split(new char[]{ Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries);

            // here's what we're gonna do:
            //  (for each) "current user path" piece
            //      (for each) "current layer path" piece
            //          exact match?
            //              attempt matching the remainder of the "current user path" 
            //                  against the remainder of the "current layer path"
            //                      if those result in a match
            //          not an exact match?
            //              is the "current user piece" a valid sub-directory 
            //                  of the new base path?

            bool foundMatchingUserPathPoint = false;
            string appendBaseUserPathPoint = string.Empty;
            // Each user piece is first looked for among the layer pieces. A name match must also
            // pass RemainderMatch: the user pieces after it must line up with the layer pieces
            // after it, and any user pieces left over must exist as directories under newBasePath.
            // A match makes the prefix run up to and including that piece.
            for (int ui = 0; ui < upPieces.Length; ui++)
            {
                string currUserPiece = upPieces[ui];
                for (int li = 0; li < lpPieces.Length; li++)
                {
                    string currLayerPiece = lpPieces[li];
                    if (currLayerPiece.EqualsIgnoreCase(currUserPiece))
                    {
                        if (RemainderMatch(upPieces, lpPieces, newBasePath, ui, li))
                        {
                            appendBaseUserPathPoint = string.Join(Path.DirectorySeparatorChar.ToString(), upPieces, 0, ui + 1);
                            foundMatchingUserPathPoint = true;
                            break;
                        }
                    }
                }

                if (foundMatchingUserPathPoint)
                {
                    break;
                }

                // If no layer piece led to a match, the user piece is tried as a subdirectory of
                // newBasePath. Passing lpPieces.Length as the start makes RemainderMatch skip the
                // alignment and only check that this piece and the later ones exist under
                // newBasePath. The prefix then stops just before this piece.
                string pathToCheck = Path.Combine(newBasePath, currUserPiece);
                if (Directory.Exists(pathToCheck))
                {
                    if (RemainderMatch(upPieces, lpPieces, newBasePath, ui, lpPieces.Length))
                    {
                        appendBaseUserPathPoint = string.Join(Path.DirectorySeparatorChar.ToString(), upPieces, 0, ui);
                        foundMatchingUserPathPoint = true;
                    }
                }

                if (foundMatchingUserPathPoint)
                {
                    break;
                }
            }

            // With different roots the joined prefix has no root, so the user path's root is put
            // back before the prefix is removed from fullPath.
            if (!Path.IsPathRooted(appendBaseUserPathPoint))
            {
                if (foundMatchingUserPathPoint)
                {
                    appendBaseUserPathPoint = Path.Combine(userPathRoot, appendBaseUserPathPoint);
                }
            }

            // add the path divider to the end of the final result
            if (!appendBaseUserPathPoint.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                appendBaseUserPathPoint = appendBaseUserPathPoint + Path.DirectorySeparatorChar;
            }

            // Replace removes every occurrence of the prefix text from fullPath, not only the
            // leading one.
            string remainder = (appendBaseUserPathPoint.Length > 0 ? fullPath.Replace(appendBaseUserPathPoint, string.Empty) : "[NO MATCH FOUND]");
            newFullPath = Path.Combine(newBasePath, remainder);

            Trace.WriteLine(
                    string.Format("{0}{1}{0}Layer:\t{2}{0}User:\t{3}{0}{0}Nuke:\t{4}{0}     \t{5}{6}{0}Out:\t{7}{0}{1}", 
                                            Environment.NewLine, 
                                            string.Empty.PadRight(75, '-'), 
                                            fullPath, 
                                            newBasePath, 
                                            appendBaseUserPathPoint, 
                                            (appendBaseUserPathPoint.Length > 0 ? string.Empty.PadRight(appendBaseUserPathPoint.Length, ' ') : string.Empty), 
                                            remainder, 
                                            newFullPath), typeof(RelativeFilePath).Name);

            if (appendBaseUserPathPoint.Length <= 0)
            {
                return false;
            }

            // fileName is set only when fullPath ended in a segment with an extension, so that
            // case is checked with File.Exists and the other with Directory.Exists.
            if (!fileName.IsNullOrEmpty())
            {
                if (!File.Exists(newFullPath))
                {
                    return false;
                }
            }
            else
            {
                if (!Directory.Exists(newFullPath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Repath passes its user pieces as lpPieces and its layer pieces as upPieces. lpPieces is
        /// walked from lpStartIdx alongside upPieces from upStartIdx. The walk returns false at the
        /// first case-insensitive mismatch and stops when upPieces runs out. The lpPieces left
        /// after that must exist as a directory path under wholeUP; if lpPieces runs out first, the
        /// result is true with no check. Example: [old, proj, data] from index 1 against [new,
        /// proj] from index 1 matches "proj", then upPieces ends, so "data" is checked under
        /// wholeUP.
        /// </summary>
        private static bool RemainderMatch (string[] lpPieces, string[] upPieces, string wholeUP, int lpStartIdx, int upStartIdx)
        {
            int lpI = -1;
            for (lpI = lpStartIdx; lpI < lpPieces.Length; lpI++)
            {
                string currLpName = lpPieces[lpI];
                int currUpI = upStartIdx + (lpI - lpStartIdx);

                // sometimes the "newBase" needs to have *MORE* directories added to it (this can happen
                // when the new base is farther up the directory tree than the computed old base location.)
                if (currUpI >= upPieces.Length)
                {
                    break;
                }

                string currUpName = upPieces[currUpI];
                if (!currUpName.EqualsIgnoreCase(currLpName))
                {
                    return false;
                }

                continue;
            }

            if (lpI < lpPieces.Length)
            {
                string remainderDirsToCheck = string.Join(Path.DirectorySeparatorChar.ToString(), lpPieces, lpI, lpPieces.Length - lpI);
                string fullPathToCheck = Path.Combine(wholeUP, remainderDirsToCheck);
                if (!Directory.Exists(fullPathToCheck))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Ctors

        public RelativeFilePath()
        {
        }

        /// <summary>
        /// Both paths must be non-empty. otherPathType says whether otherPath is absolute or
        /// relative to basePath, and Repath then fills all three paths.
        /// </summary>
        public RelativeFilePath(string basePath, string otherPath, PathType otherPathType)
            : this()
        {
            if (string.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException("basePath");
            }

            if (string.IsNullOrEmpty(otherPath))
            {
                throw new ArgumentNullException("otherPath");
            }

            Repath(basePath, otherPath, otherPathType);
        }
        #endregion



        string _BasePath;
        string _RelativePath;
        [NonSerialized]
        string _AbsolutePath;


        [DataMember]
        public string BasePath
        {
            [DebuggerStepThrough]
            get { return _BasePath;  }
            set
            {
                // Assigning the current value does nothing and raises no event. A new base
                // recomputes RelativePath only when an absolute path is already set, and
                // RelativePath raises no PropertyChanged of its own.
                if (_BasePath != value)
                {
                    _BasePath = value;
                    if (!string.IsNullOrEmpty(_AbsolutePath))
                    {
                        _RelativePath = GetRelativePath(_AbsolutePath, _BasePath);
                    }
                    OnPropertyChanged("BasePath");
                }
            }
        }

        [DataMember]
        public string AbsolutePath
        {
            [DebuggerStepThrough]
            get { return _AbsolutePath; }
            set
            {
                if (_AbsolutePath != value)
                {
                    _AbsolutePath = value;
                    // Assigning null or empty while BasePath is set throws ArgumentNullException
                    // from GetRelativePath.
                    if (!string.IsNullOrEmpty(_BasePath))
                    {
                        _RelativePath = GetRelativePath(_AbsolutePath, _BasePath);
                    }
                    OnPropertyChanged("AbsolutePath");
                }
            }
        }

        [DataMember]
        public string RelativePath
        {
            [DebuggerStepThrough]
            get { return _RelativePath; }
            private set { _RelativePath = value; }
        }

        #region Public Methods
        /// <summary>
        /// Returns a value indicating whether the file exists
        /// </summary>
        /// <returns>A value indicating whether the file exists</returns>
        public bool IsValid()
        {
            // File.Exists returns false for a null path or a directory, so an instance with no
            // absolute path, or one pointing at a folder, is reported invalid.
            return File.Exists(_AbsolutePath);
        }

        public void Repath(string basePath, string otherPath, PathType otherPathType)
        {
            // BasePath is assigned first, so the AbsolutePath assignment sees a base and computes
            // RelativePath. A relative otherPath is first resolved against basePath with
            // GetAbsolutePath.
            BasePath = basePath;
            if (otherPathType == PathType.Absolute)
            {
                AbsolutePath = otherPath;
            }
            else
            {
                AbsolutePath = GetAbsolutePath(otherPath, basePath);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RelativeFilePath);
        }

        public bool Equals(RelativeFilePath relativePathFile)
        {
            // A null argument fails the is-test and gives false. Instances with different bases
            // are equal when their absolute paths match ignoring case.
            return relativePathFile is RelativeFilePath && string.Equals(_AbsolutePath, relativePathFile._AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparison as Equals, so equal instances hash alike;
            // a null absolute path hashes to 0.
            return _AbsolutePath == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_AbsolutePath);
        }

        public override string ToString()
        {
            return string.Format("Relative:{0} Base:{1} Absolute:{2}", _RelativePath, _BasePath, _AbsolutePath);
        }
        #endregion

        #region Operator Overrides
        public static bool operator ==(RelativeFilePath lhs, RelativeFilePath rhs)
        {
            // The casts to object keep this operator from calling itself. Two nulls are equal, and
            // null never equals an instance.
            if ((object)lhs != null)
            {
                return lhs.Equals(rhs);
            }
            else
            {
                return ((object)rhs == null);
            }
        }

        public static bool operator !=(RelativeFilePath lhs, RelativeFilePath rhs)
        {
            return !(lhs == rhs);
        }
        #endregion

        #region Property Changed Event Implementation
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the NonSerialized field from the two serialized strings. Path.Combine
            // returns the relative part unchanged when it is rooted, which GetRelativePath
            // produces for paths on another root, and it leaves any ".." segments in place.
            _AbsolutePath = Path.Combine(_BasePath, _RelativePath);
        }
    }
}
