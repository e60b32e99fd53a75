using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.PCL.DataStructures;

namespace DALRINOR.WinForms.Controls
{
	/// <summary>
	/// Contains extension methods for the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/> class.
	/// </summary>
	public static class PathTreeViewExtensionMethods
	{
		#region C1FlexGrid

		/// <summary>
		/// Gets an enumerator for the rows of the <see cref="C1.Win.C1FlexGrid.RowCollection"/>.
		/// </summary>
		/// <param name="rowCollection">The row collection.</param>
		/// <returns>An enumerator for the rows of the <see cref="C1.Win.C1FlexGrid.RowCollection"/>.</returns>
		public static IEnumerable<Row> AsEnumerable(this RowCollection rowCollection)
		{
			foreach (Row row in rowCollection)
				yield return row;
		}

		#endregion

		/// <summary>
		/// Returns an <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider"/> to provide the specified paths to the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/>.
		/// </summary>
		/// <param name="paths">The paths the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/> should contain.</param>
		/// <returns>An <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider"/> to provide the specified paths to the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/>.</returns>
		public static IPathProvider ToPathProvider(this IDictionary<string, IEnumerable<string>> paths)
		{
			return new SimplePathProvider(paths);
		}

		/// <summary>
		/// Returns an <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider"/> to provide the specified paths to the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/>.
		/// </summary>
		/// <param name="paths">The paths the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/> should contain.</param>
		/// <returns>An <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider"/> to provide the specified paths to the <see cref="DALRINOR.WinForms.Controls.PathTreeView"/>.</returns>
		public static IPathProvider ToPathProvider(this IEnumerable<string> paths)
		{
			return new SimplePathProvider(paths);
		}
	}

	/// <summary>
	/// Represents a control that displays a tree view of arbitrary depth using C1FlexGrid.
	/// </summary>
	public partial class PathTreeView : UserControl
	{
		IPathProvider _PathProvider = null;

		/// <summary>
		/// Initializes a new instance of PathTreeView.
		/// </summary>
		public PathTreeView()
			: base()
		{
			InitializeComponent();
			// Above 96 DPI the expand and collapse images are rescaled to match the display.
			if (this.GetDeviceDpi() > 96)
			{
				_TreeViewGrid.Tree.NodeImageCollapsed = Utilities.RescaleImageForHighDPI(Properties.Resources.bullet_toggle_plus, this);
				_TreeViewGrid.Tree.NodeImageExpanded = Utilities.RescaleImageForHighDPI(Properties.Resources.bullet_toggle_minus, this);
			}
		}

		/*	The C1FlexGrid Node's Level property is not what we're looking for, because we receive non-unique names in paths	*/

		/// <summary>
		/// Generates a tree structure from the specified path.
		/// </summary>
		/// <param name="parentNode">The node to build a tree onto.</param>
		/// <param name="pathParts">The queue of path parts from which the tree is built.</param>
		void BuildTree(Node parentNode, Queue<string> pathParts)
		{
			/* Dequeue the first item from the queue.  It is the branch we are creating at this level... */
			var pathPart = pathParts.Dequeue();

			// Find the node with the current item in its [0] column (again, assumes name is []).  If we can't find one... create it.
			Node match = parentNode.Nodes.FirstOrDefault((node) => ((string)node.Row[0]).Equals(pathPart));
			// Matching is by the text in column 0 among this parent's children only, so shared
			// prefixes merge and equal names under different parents stay apart. Path.Combine
			// joins with the platform separator, and an empty parent path gives just the part: "a"
			// and "b" give "a\b". The queue must not be empty when this is called.
			if (match == null)
			{
				match = parentNode.AddNode(NodeTypeEnum.LastChild, pathPart);
				match.Row.UserData = Path.Combine((string)parentNode.Row.UserData, pathPart);
			}

			if (pathParts.Count == 0)	// If we are at the end of the recursion don't do anything. We're done!
				return;

			BuildTree(match, pathParts);	// Halt the recursion at the leaf, so we don't give our leaves kids. (BE CAREFUL!)
		}

		/// <summary>
		/// Returns an enumerator of the path strings of the selected items.
		/// </summary>
		/// <returns>An enumerator of the path strings of the selected items.</returns>
		public IEnumerable<string> GetSelectedItems()
		{
			// Root rows give an empty string.
			return from row in _TreeViewGrid.Rows.Selected.AsEnumerable() select (string)row.UserData;
		}

		/// <summary>
		/// Populates the tree with the specified paths.
		/// </summary>
		void PopulateTreeView()
		{
			/* Clear out the tree, then rebuild it... */
			_TreeViewGrid.Rows.RemoveRange(0, _TreeViewGrid.Rows.Count);
			// A null provider leaves the grid empty.
			if (_PathProvider == null)
				return;
			// When both are set, KeyedPaths wins over Paths. Each key gets its own root row, with
			// the key text in column 0.
			if (_PathProvider.KeyedPaths != null)
				foreach (var key in _PathProvider.KeyedPaths.Keys)
				{
					// The count before Add is the index of the row about to be added.
					int rowIndex = _TreeViewGrid.Rows.Count; // Set it so we always add another row.
					_TreeViewGrid.Rows.Add();
					_TreeViewGrid[rowIndex, 0] = key;	// I believe this 0 index references a hidden column, but hey... it's been working... IDEALLY a data column is preferred...	
					_TreeViewGrid.Rows[rowIndex].IsNode = true;
					_TreeViewGrid.Rows[rowIndex].Node.Level = 0;
					_TreeViewGrid.Rows[rowIndex].UserData = string.Empty;

					Node root = _TreeViewGrid.Rows[rowIndex].Node;	// We must Add_Row() in order to properly set this for our tree building!

					foreach (var item in _PathProvider.KeyedPaths[key])
					{
						var pathParts = item.PathStringToQueue();
						BuildTree(root, pathParts);
					}
				}
			else if ((_PathProvider.Paths != null) && (_PathProvider.Paths.Count() > 0))
			{
				var firstPart = DALRINOR.Common.Extensions.StringExtensions.PathStringToQueue(_PathProvider.Paths.ElementAt(0)).Dequeue();
				int rowIndex = _TreeViewGrid.Rows.Count;
				_TreeViewGrid.Rows.Add();
				_TreeViewGrid[rowIndex, 0] = firstPart;
				_TreeViewGrid.Rows[rowIndex].IsNode = true;
				_TreeViewGrid.Rows[rowIndex].Node.Level = 0;
				_TreeViewGrid.Rows[rowIndex].UserData = string.Empty;

				Node root = _TreeViewGrid.Rows[rowIndex].Node;	// We must Add_Row() in order to properly set this for our tree building!

				foreach (var path in _PathProvider.Paths)
				{
					var pathParts = path.PathStringToQueue();
					BuildTree(root, pathParts);
				}
			}
			else
				return; // Nothing to add!			 

			// Skipped when nothing was added.
			_TreeViewGrid.AutoSizeRows();
		}

		/// <summary>
		/// Gets or sets a <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider" /> that provides a collection of path string that represents a hierarchical tree with path separated nodes.
		/// <br /><br />
		/// <see cref="DALRINOR.Common.PCL.DataStructures.IPathProvider.Paths"/> may not contain more than one tree (i.e. all path strings must have the same [top/0th level] directory).
		/// </summary>
		public IPathProvider PathProvider
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _PathProvider; }
			set
			{
				// Assigning the same instance does nothing. To rebuild after the provider's
				// contents change, assign a different instance.
				if (!object.ReferenceEquals(_PathProvider, value))
				{
					if (value != null)
					{
						var rootDir = string.Empty;

						// The first non-empty root becomes the reference. "a/b" with "a/c" passes,
						// while "a/b" with "x/y" throws before anything is assigned, so the old
						// provider stays.
						if ((value.KeyedPaths == null) && (value.Paths != null)) // Without .KeyedPaths, all .Paths must share an identical root
						{
							foreach (var path in value.Paths)
							{
								var q = path.PathStringToQueue();
								var root = q.Dequeue();
								if ((root != rootDir) && (!string.IsNullOrEmpty(rootDir)))
									throw new ArgumentException("Specified IPathProvider's .Paths do not all share the same root!");
								if (string.IsNullOrEmpty(rootDir))
									rootDir = root;
							}
						}
					}

					_PathProvider = value;

					PopulateTreeView();
				}
			}
		}
	}
}
