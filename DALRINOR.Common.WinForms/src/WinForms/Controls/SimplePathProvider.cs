using System.Collections.Generic;
using DALRINOR.Common.PCL.DataStructures;

namespace DALRINOR.WinForms.Controls
{
	/// <summary>
	/// <para>Contains a collection of path string that represents a hierarchical tree with path separated nodes.</para>
	/// <para>All paths must share the same root as to ensure proper rendering on the tree. With keyed paths, the keys need not share the root, but rather serve as the parent of each collection of paths.</para>
	/// </summary>
	public class SimplePathProvider : IPathProvider
	{
		/// <summary>
		/// Stored by reference. Later changes to the caller's collection show up the next time the
		/// tree is built.
		/// </summary>
		IEnumerable<string> _Paths;
		IDictionary<string, IEnumerable<string>> _KeyedPaths;

		/// <summary>
		/// Initializes a new instance of SimplePathProvider
		/// </summary>
		/// <param name="paths">The collection of path strings this object provides.</param>
		public SimplePathProvider(IEnumerable<string> paths)
		{
			_Paths = paths;
		}

		/// <summary>
		/// Initializes a new instance of SimplePathProvider
		/// </summary>
		/// <param name="keyedPaths">The collection of key/value pairs that represents keys and the associated string collection which a key/value pair.</param>
		public SimplePathProvider(IDictionary<string, IEnumerable<string>> keyedPaths)
		{
			_KeyedPaths = keyedPaths;
		}

		/// <summary>
		/// Gets the <see cref="IDictionary{TKey, TValue}"/> containing the key/value pair of a key an a collection path strings.
		/// </summary>
		public IDictionary<string, IEnumerable<string>> KeyedPaths
		{
			get { return _KeyedPaths; }
		}

		/// <summary>
		/// Gets the <see cref="IEnumerable{T}"/> of path strings this <see cref="IPathProvider"/> instance provides.
		/// </summary>
		public IEnumerable<string> Paths
		{
			get { return _Paths; }
		}
	}
}
