using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DALRINOR.Common.PCL;

[assembly: AssemblyTitle("ZENMEDOR")]
[assembly: AssemblyProduct("ZENMEDOR")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("5.0.0.0")]
[assembly: AssemblyFileVersion("5.0.0.0")]
// Utils.ReleaseVersion / ReleaseVersionString read this from the entry assembly (title bar, About, update check).
[assembly: ApplicationReleaseVersion("5.0")]
[assembly: InternalsVisibleTo("Backend.Tests")]
