/*
 * Pairs an assembly name with the types that act as plugin managers inside it, and gives a
 * readable file name for that assembly. The params constructor forwards to the sequence
 * constructor, which copies the types into a new list; the getter hands out that same list, so
 * callers edit it in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace VELVATEC.ZENMEDOR
{
    internal sealed class PluginAssemblyPluginManagerInfo
    {
	    #region Constructors (2)

	    internal PluginAssemblyPluginManagerInfo(System.Reflection.AssemblyName assemblyName, params Type[] pluginManagerTypes)
            : this(assemblyName, (IEnumerable<Type>)pluginManagerTypes)
	    {
	    }

        internal PluginAssemblyPluginManagerInfo(System.Reflection.AssemblyName assemblyName, IEnumerable<Type> moduleManagerTypes)
	    {
		    _AssemblyName = assemblyName;
		    // A null sequence makes the List constructor throw ArgumentNullException, while an
		    // empty one yields an empty list.
		    _PluginManagerTypesList = new List<Type>(moduleManagerTypes);
	    }

	    #endregion Constructors

	    #region Properties (3)

	    public string AssemblyFileName
	    {
		    [DebuggerStepThrough]
		    get
		    {
                if (_AssemblyName != null)
                {
			        // Keeps only the last path segment, so a code base ending in
			        // "/plugins/Foo.dll" gives "Foo.dll".
			        return Path.GetFileName(_AssemblyName.CodeBase);
                }
                else
                {
                    // Returns placeholder text rather than throwing when no name is set.
                    return "[Assembly Name Not Specified]";
                }
		    }
	    }

	    public AssemblyName AssemblyName
	    {
		    [DebuggerStepThrough]
		    get
		    {
			    return _AssemblyName;
		    }
		    set
		    {
                if (_AssemblyName != value)
                {
			        _AssemblyName = value;
                }
		    }
	    }

	    public List<Type> PluginManagerTypesList
	    {
		    [DebuggerStepThrough]
		    get
		    {
			    return _PluginManagerTypesList;
		    }
	    }

	    #endregion Properties

	    #region Fields (2)

        private AssemblyName _AssemblyName;
        private List<Type> _PluginManagerTypesList;

	    #endregion Fields

    }
}
