namespace DALRINOR.Common.PCL.RelativeFilePath
{
    /// <summary>
    /// Absolute is 0, so an unset PathType field reads as Absolute, not Relative.
    /// </summary>
    public enum PathType
    {
        /// <summary>
        /// Full path, ex. c:\MyProject\Docs\index.json
        /// </summary>
        Absolute,
        

        /// <summary>
        /// Navigates through backwards directories, ex. ..\..\MyProject\Docs\index.json.
        /// Resolves to c:\MyProject\Docs\index.json if current directory is c:\Projects\bin
        /// </summary>
        Relative,

        /// <summary>
        /// A full path to a file, as Absolute.
        /// </summary>
        File = Absolute
    }
}
