// Stand-in for the Windows API Code Pack's shell items: an item of the file system by its path,
// and a container (a folder).
namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellObject
    {
        internal ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; }
    }

    public class ShellContainer : ShellObject
    {
        internal ShellContainer(string parsingName) : base(parsingName)
        {
        }
    }
}
