/*
 * Holds the parsed toolbar definitions, the three resolvers and the built context-menu item lists,
 * and serves those lists back as an IContextMenuProvider. CommandBarBuilder fills it through the
 * Set methods and the collections, then reads it while building.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class CommandBarContext : IContextMenuProvider, IDisposable
    {
        private bool isDisposed;

        internal CommandBarContext(IBitmapProvider imageResolver, ICommandIdRegistry commandResolver, IStringProvider stringResolver)
        {
            ContextMenus = new List<CommandBarBuilder.MenuDefinition>();
            Buttons = new Dictionary<string, CommandBarBuilder.ButtonDefinition>();
            Groups = new List<CommandBarBuilder.GroupDefinition>();
            Menus = new List<CommandBarBuilder.MenuDefinition>();
            CommandPlacements = new CommandPlacementTree("root");
            Keys = new Dictionary<string, Keys>();
            // Keyed by CommandID. The Hashtable relies on CommandID's Equals and GetHashCode,
            // which compare both the Guid and the number.
            CommandBarContextMenus = new System.Collections.Hashtable();
            ImageResolver = imageResolver;
            CommandResolver = commandResolver;
            StringResolver = stringResolver;
        }

        internal IBitmapProvider ImageResolver { get; private set; }
        internal ICommandIdRegistry CommandResolver { get; private set; }
        internal IStringProvider StringResolver { get; private set; }

        internal IDictionary<string, Keys> Keys { get; private set; }
        internal CommandPlacementTree CommandPlacements { get; private set; }
        internal IList<CommandBarBuilder.MenuDefinition> Menus { get; private set; }
        internal IList<CommandBarBuilder.GroupDefinition> Groups { get; private set; }
        internal IDictionary<string, CommandBarBuilder.ButtonDefinition> Buttons { get; private set; }
        internal IList<CommandBarBuilder.MenuDefinition> ContextMenus { get; private set; }

        internal System.Collections.Hashtable CommandBarContextMenus { get; private set; }

        /// <summary>
        /// Returns null when no list was built for the id, because the Hashtable indexer gives null
        /// for a missing key.
        /// </summary>
        public IList<ICommandBarItem> GetContextMenu(CommandID commandId)
        {
            return CommandBarContextMenus[commandId] as IList<ICommandBarItem>;
        }

        /// <summary>
        /// Clears the collections once, and later calls return early. CommandPlacements and the
        /// resolvers are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            this.Menus.Clear();
            this.CommandBarContextMenus.Clear();
            this.ContextMenus.Clear();
            this.Groups.Clear();
            this.Buttons.Clear();
            this.Keys.Clear();
            isDisposed = true;
        }

        public void SetGroups(List<CommandBarBuilder.GroupDefinition> groups)
        {
            // Replaces the list rather than copying it, so the caller's list becomes the context's
            // own.
            Groups = groups;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may add to it.
        /// </summary>
        public List<CommandBarBuilder.GroupKey> FindGroups(string parentId)
        {
            return Groups.Where(b => b.ParentId == parentId).Select(c => new CommandBarBuilder.GroupKey(c.Id, c.Priority)).ToList();
        }

        public void SetButtons(List<CommandBarBuilder.ButtonDefinition> buttons)
        {
            // Dictionary.Add throws on duplicate ids, including two buttons whose id is empty.
            foreach (var button in buttons)
            {
                Buttons.Add(button.Id, button);
            }
        }

        public void SetCommandPlacements(CommandPlacementTree commandPlacements)
        {
            CommandPlacements = commandPlacements;
        }
    }
}
