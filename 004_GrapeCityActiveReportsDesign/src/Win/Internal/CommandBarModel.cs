/*
 * Holds the command bar definitions and the image, command and string resolvers. The definitions
 * are buttons keyed by id, groups, menus, context menus, shortcut keys and a placement tree whose
 * root is named "root". SetGroups and SetCommandPlacements replace their member outright, but
 * SetButtons adds to the existing dictionary. Dispose clears the collections once and leaves the
 * placements and resolvers untouched.
 */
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
		private bool isDisposed = false;

		internal CommandBarModel(ImageResolver imageResolver, CommandResolver commandResolver, StringResolver stringResolver)
		{
			ContextMenus = new List<MenuDefinition>();
			Buttons = new Dictionary<string, ButtonDefinition>();
			Groups = new List<GroupDefinition>();
			Menus = new List<MenuDefinition>();
			CommandPlacements = new PlacementNode("root");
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

		public IList<CommandBarItem> GetContextMenu(CommandID commandId)
		{
			// Returns null when commandId has no entry, because the Hashtable indexer yields null
			// for a missing key. It also returns null when the stored value is not an
			// IList<CommandBarItem>, because of the "as" cast.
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
			// Stores the caller's list itself rather than a copy, so later edits to that list show
			// through Groups and FindGroups.
			Groups = groups;
		}

		public List<GroupReference> FindGroups(string parentId)
		{
			// Matches ParentId by string equality and returns an empty list when no group has that
			// parent.
			return Groups.Where(g => g.ParentId == parentId).Select(g => new GroupReference(g.Id, g.Priority)).ToList();
		}

		public void SetButtons(List<ButtonDefinition> buttons)
		{
			foreach (ButtonDefinition b in buttons)
			{
				// Add throws on a duplicate id, whether the duplicate is within this call or an id
				// added by an earlier call.
				Buttons.Add(b.Id, b);
			}
		}

		public void SetCommandPlacements(PlacementNode node)
		{
			CommandPlacements = node;
		}
	}
}
