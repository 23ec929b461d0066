/*
 * Holds the designer's command bar definitions: context menus, buttons keyed by id, groups, menus,
 * shortcut keys and a tree of command placements, along with the three resolvers passed in at
 * construction. Callers fill the registry through the Set methods and query it with FindGroups and
 * GetContextMenu, and Dispose empties the collections once. PlacementNode builds the placement
 * tree, and a depth-first search finds its nodes by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ICommandResolver = GrapeCity.ActiveReports.Design.DdrDesigner.ICommandResolver;
    using IImageResolver = GrapeCity.ActiveReports.Design.DdrDesigner.IImageResolver;
    internal sealed class CommandBarRegistry : CommandBarManager, IDisposable
    {
        /// <summary>
        /// Each argument is stored in the property of its own type, so imageResolver ends up in
        /// ImageResolver as an ICommandResolver. The default placement tree is a single node named
        /// "root".
        /// </summary>
        internal CommandBarRegistry(ICommandResolver imageResolver, ICommandIdProvider commandResolver, IImageResolver stringResolver)
        {
            ContextMenus = new List<ToolbarBuilder.CommandMenu>();
            Buttons = new Dictionary<string, ToolbarBuilder.CommandButton>();
            Groups = new List<ToolbarBuilder.CommandGroup>();
            Menus = new List<ToolbarBuilder.CommandMenu>();
            CommandPlacements = new PlacementNode("root");
            Keys = new Dictionary<string, System.Windows.Forms.Keys>();
            CommandBarContextMenus = new System.Collections.Hashtable();
            ImageResolver = imageResolver;
            CommandResolver = commandResolver;
            StringResolver = stringResolver;
        }

        internal ICommandResolver ImageResolver { get; private set; }
        internal ICommandIdProvider CommandResolver { get; private set; }
        internal IImageResolver StringResolver { get; private set; }
        internal IDictionary<string, System.Windows.Forms.Keys> Keys { get; private set; }
        internal PlacementNode CommandPlacements { get; private set; }
        internal IList<ToolbarBuilder.CommandMenu> Menus { get; private set; }
        internal IList<ToolbarBuilder.CommandGroup> Groups { get; private set; }
        internal IDictionary<string, ToolbarBuilder.CommandButton> Buttons { get; private set; }
        internal IList<ToolbarBuilder.CommandMenu> ContextMenus { get; private set; }
        internal System.Collections.Hashtable CommandBarContextMenus { get; private set; }

        /// <summary>
        /// Returns null both when no entry exists for the id and when the stored value is not an
        /// IList&lt;CommandBarItem&gt;.
        /// </summary>
        public IList<CommandBarItem> GetContextMenu(System.ComponentModel.Design.CommandID menuCommandId)
        {
            return CommandBarContextMenus[menuCommandId] as IList<CommandBarItem>;
        }

        /// <summary>
        /// The list is kept as given, not copied, so a later Dispose also clears the caller's list.
        /// </summary>
        public void SetGroups(List<ToolbarBuilder.CommandGroup> groups)
        {
            this.Groups = groups;
        }

        /// <summary>
        /// Returns an empty list when no group has this parent. The result keeps the order of
        /// Groups and is not sorted by Priority.
        /// </summary>
        public List<ToolbarBuilder.GroupRef> FindGroups(string parentId)
        {
            return Groups.Where(by => by.ParentId == parentId).Select(cb => new ToolbarBuilder.GroupRef(cb.Id, cb.Priority)).ToList();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate or null Id, and any buttons added before that one
        /// stay in place.
        /// </summary>
        public void SetButtons(List<ToolbarBuilder.CommandButton> buttons)
        {
            foreach (var cb in buttons)
                Buttons.Add(cb.Id, cb);
        }

        public void SetCommandPlacements(PlacementNode items)
        {
            this.CommandPlacements = items;
        }

        #region IDisposable

        private bool isDisposed;

        /// <summary>
        /// A second call does nothing. CommandPlacements and the resolvers are not cleared.
        /// </summary>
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

        #endregion
    }

    internal sealed class PlacementNode : IComparable
    {
        internal PlacementNode(string name)
            : this(name, default(PlacementNode), default(object))
        { }

        /// <summary>
        /// Passing a parent only sets Parent; the new node is not added to the parent's Nodes.
        /// </summary>
        internal PlacementNode(string name, PlacementNode parent, object value)
        {
            this.Name = name;
            this.Nodes = new List<PlacementNode>();
            this.Parent = parent;
            this.Value = value;
        }

        internal IList<PlacementNode> Nodes { get; private set; }
        internal string Name { get; private set; }
        internal PlacementNode Parent { get; private set; }
        internal object Value { get; private set; }

        /// <summary>
        /// This node compares greater than anything that is not a PlacementNode, null included.
        /// Otherwise the names are compared with culture-sensitive string ordering.
        /// </summary>
        public int CompareTo(object value)
        {
            if (!(value is PlacementNode)) return 1;
            return this.Name.CompareTo(((PlacementNode)value).Name);
        }

        /// <summary>
        /// The root is tested here because the static overload only looks at children.
        /// </summary>
        internal PlacementNode Search(string name)
        {
            return this.Name == name ? this : Search(name, this);
        }

        /// <summary>
        /// The search is pre-order and depth-first, testing each child before its own subtree. For
        /// a root with child A (holding B) and a later child B, searching "B" returns A's child.
        /// </summary>
        private static PlacementNode Search(string name, PlacementNode node)
        {
            if (node == null) return null;
            foreach (var x in node.Nodes)
            {
                if (x.Name == name) return x;
                var found = Search(name, x);
                if (found != null) return found;
            }
            return null;
        }
    }
}
