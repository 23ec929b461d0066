using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.Win.Internal.ToolbarBuilder;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ImageResolver = GrapeCity.ActiveReports.Design.DdrDesigner.IImageResolver;
	using CommandResolver = GrapeCity.ActiveReports.Design.DdrDesigner.ICommandResolver;
	using StringResolver = GrapeCity.ActiveReports.Design.DdrDesigner.IStringResolver;
	/// <summary>
	/// Provides access to the context menus (command bars) for the Application
	/// </summary>
	internal sealed class CommandBarModel : CommandBarManager, IDisposable
	{
		/// <summary>
		/// Set once the first Dispose call has cleared the collections, so later calls return
		/// without doing anything.
		/// </summary>
		private bool isDisposed = false;

		internal CommandBarModel(ImageResolver imageResolver, CommandResolver commandResolver, StringResolver stringResolver)
		{
			ContextMenus = new List<MenuDefinition>();
			Buttons = new Dictionary<string, ButtonDefinition>();
			Groups = new List<GroupDefinition>();
			Menus = new List<MenuDefinition>();
			CommandPlacements = new PlacementNode("root");
			// Maps a string key to a shortcut key; starts empty until filled elsewhere.
			Keys = new Dictionary<string, Keys>();
			CommandBarContextMenus = new Hashtable();
			ImageResolver = imageResolver;
			CommandResolver = commandResolver;
			StringResolver = stringResolver;
		}
		internal ImageResolver ImageResolver { get; private set; }

		internal CommandResolver CommandResolver { get; private set; }

		internal StringResolver StringResolver { get; private set; }

		internal IDictionary<string, Keys> Keys { get; private set; }
		internal PlacementNode CommandPlacements { get; private set; }
		internal IList<MenuDefinition> Menus { get; private set; }

		internal IList<GroupDefinition> Groups { get; private set; }

		internal IDictionary<string, ButtonDefinition> Buttons { get; private set; }

		internal IList<MenuDefinition> ContextMenus { get; private set; }

		internal Hashtable CommandBarContextMenus { get; private set; }

		/// <summary>
		/// Returns null when no list is stored under this command, or when the stored value is not
		/// an IList of CommandBarItem.
		/// </summary>
		public IList<CommandBarItem> GetContextMenu(CommandID commandId)
		{
			return CommandBarContextMenus[commandId] as IList<CommandBarItem>;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (isDisposed)
				return;

			Menus.Clear();
			CommandBarContextMenus.Clear();
			ContextMenus.Clear();
			Groups.Clear();
			Buttons.Clear();
			Keys.Clear();
			isDisposed = true;
		}

		#endregion IDisposable Members

		public void SetGroups(List<GroupDefinition> groups)
		{
			// Replaces the list instead of copying it, so later changes to the caller's list show
			// up here, and Dispose clears the caller's list.
			Groups = groups;
		}

		public List<GroupReference> FindGroups(string parentId)
		{
			// Returns an empty list when no group has this parent. The order follows Groups, not
			// Priority.
			return Groups.Where(g => g.ParentId == parentId).Select(g => new GroupReference(g.Id, g.Priority)).ToList();
		}

		/// <summary>
		/// Adds to the existing buttons instead of replacing them; a duplicate or null Id throws
		/// and stops the loop part way through.
		/// </summary>
		public void SetButtons(List<ButtonDefinition> buttons)
		{
			foreach (ButtonDefinition b in buttons)
			{
				Buttons.Add(b.Id, b);
			}
		}

		public void SetCommandPlacements(PlacementNode node)
		{
			CommandPlacements = node;
		}
	}

	/// <summary>
	/// Node in the tree of command placements; Name is the search key and Value holds the placed
	/// item.
	/// </summary>
	internal sealed class PlacementNode : System.IComparable
	{
		internal PlacementNode(string name) : this(name, null, null)
		{
		}
		internal PlacementNode(string name, PlacementNode parentNode, object value)
		{
			Name = name;
			Nodes = new List<PlacementNode>();
			Parent = parentNode;
			Value = value;
		}
		internal IList<PlacementNode> Nodes { get; private set; }
		internal string Name { get; private set; }
		internal PlacementNode Parent { get; private set; }
		internal object Value { get; private set; }

		public int CompareTo(object obj)
		{
			// Any non-node, null included, sorts before this node.
			if (!(obj is PlacementNode))
			{
				return 1;
			}
			return Name.CompareTo(((PlacementNode)obj).Name);
		}
		/// <summary>
		/// Depth-first, pre-order search that checks this node first; the first match wins if names
		/// repeat.
		/// </summary>
		internal PlacementNode Search(string name)
		{
			return Name == name ? this : Search(name, this);
		}
		private static PlacementNode Search(string name, PlacementNode node)
		{
			if (node == null)
			{
				return null;
			}
			foreach (var childNode in node.Nodes)
			{
				if (childNode.Name == name)
				{
					return childNode;
				}
				else
				{
					var searchNode = Search(name, childNode);
					if (searchNode != null)
						return searchNode;
				}
			}

			return null;
		}
	}
}
