/*
 * Shows a report's table of contents as a tree bound to a TocViewModel. Each time the model's
 * bookmark root changes, the tree is rebuilt recursively from the root's children. It is then
 * expanded or collapsed to match the model and scrolled to its first node. Selecting a node writes
 * its bookmark back to the model.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class TocView : TreeView
	{
		/// <summary>
		/// Set on dispose so that a late bookmark update does not rebuild nodes on a disposed
		/// control.
		/// </summary>
		private bool _disposed;

		public TocView(TocViewModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}

			model.Bind(m => m.AllBookmarks, this, (tree, tocRoot) =>
				{
					if (_disposed)
					{
						return;
					}

					// Updates are suspended while nodes are cleared and re-added, so the tree
					// repaints once at EndUpdate.
					tree.BeginUpdate();

					tree.Nodes.Clear();

					if (tocRoot != null)
					{
						PopulateBookmarks(tree.Nodes, tocRoot.Kids);
					}

					CheckExpanding(model, tree);

					if (tree.Nodes.Count > 0)
					{
						tree.Nodes[0].EnsureVisible();
					}

					tree.EndUpdate();
				});

			model.Bind(m => m.Expanded, this, (tree, _) => CheckExpanding(model, tree));

			model.ContextMenu = ContextMenuStrip;
			model.Bind(m => m.ContextMenu, this, (tree, menu) => tree.ContextMenuStrip = menu as ContextMenuStrip);
			model.Bind(m => m.Text, this, (tree, text) => tree.Text = text);

			AfterSelect += (sender, e) =>
				{
					if (e.Node != null)
					{
						// The Tag holds the TocTreeNode stored by PopulateBookmarks.
						model.SelectedBookmark = (TocTreeNode) e.Node.Tag;
					}
				};
		}

		protected override void Dispose(bool disposing)
		{
			_disposed = true;
			base.Dispose(disposing);
		}

		private static void PopulateBookmarks(TreeNodeCollection collection, IEnumerable<TocTreeNode> tocList)
		{
			foreach (var item in tocList)
			{
				// Tabs in bookmark names are shown as single spaces.
				var node = new TreeNode(item.Name.Replace("\t", " "))
					{
						Tag = item
					};

				collection.Add(node);

				// Leaves are not descended into; recursion depth equals the depth of the contents
				// tree.
				if (item.IsLeaf)
				{
					continue;
				}

				PopulateBookmarks(node.Nodes, item.Kids);
			}
		}

		/// <summary>
		/// Used both after a rebuild and whenever the Expanded flag changes.
		/// </summary>
		private static void CheckExpanding(TocViewModel model, TocView view)
		{
			if (model.Expanded)
			{
				view.ExpandAll();
			}
			else
			{
				view.CollapseAll();
			}
		}

		public void SetMode(UITheme mode)
		{
			if (mode == UITheme.Modern)
			{
				this.BorderStyle = BorderStyle.None;
			}
			else
			{
				this.BorderStyle = BorderStyle.Fixed3D;
			}
		}
	}
}
