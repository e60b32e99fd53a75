using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Common.PCL
{
	/// <summary>
	/// This method provides a mechanism for banding
	/// assemblies (or applications) and their tech 
	/// support info together (email, etc)
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	public sealed class AssemblyTechSupportAttribute : Attribute
	{
		public AssemblyTechSupportAttribute(string techSuportInfo)
		{
			this._TechnicalSupportInfo = techSuportInfo;
		}

		private string _TechnicalSupportInfo;

		public string TechnicalSupportInfo
		{
			[DebuggerStepThrough]
			get { return this._TechnicalSupportInfo; }
		}

		/// <summary>
		/// This convenience method simplifies the code needed to get the
		/// Technical Support info from a calling assembly.
		/// </summary>
		/// <returns>A <see cref="System.String"/> containing the assembly's
		/// technical support info or "[Unknown]" if it isn't found</returns>
		public static string GetAssemblySupportInfo()
		{
			// GetEntryAssembly can return null, for example when the code is called from unmanaged
			// code; the overload below would then throw.
			return GetAssemblySupportInfo(Assembly.GetEntryAssembly());
		}

		/// <summary>
		/// This convenience method simplifies the code needed to get the
		/// Technical Support info from an assembly.
		/// </summary>
		/// <returns>A <see cref="System.String"/> containing the assembly's
		/// technical support info or "[Unknown]" if it isn't found</returns>
		public static string GetAssemblySupportInfo(Assembly asm)
		{
            // Only the first attribute found is used; "[Unknown]" is returned when there is none.
            var techGrabber = (AssemblyTechSupportAttribute[])asm.GetCustomAttributes(typeof(AssemblyTechSupportAttribute), false);
            string result = "[Unknown]";

            if (techGrabber != null && techGrabber.Length > 0)
            {
                result = techGrabber[0].TechnicalSupportInfo;
            }

            return result;
        }
	}
}
