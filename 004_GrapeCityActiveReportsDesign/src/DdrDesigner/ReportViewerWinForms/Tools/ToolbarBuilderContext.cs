using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
    using TreeNode = GrapeCity.ActiveReports.Design.Win.Internal.PlacementNode;

    /// <summary>
    /// What ToolbarBuilder reads from the command table (menus, groups, buttons, key bindings,
    /// command placements) and the context menus it builds from them; handed back as the
    /// designer's command bar manager.
    /// </summary>
    internal sealed class ToolbarBuilderContext : ICommandBarManager
    {
        internal ToolbarBuilderContext(IImageResolver imageResolver, ICommandResolver commandResolver, IStringResolver stringResolver)
        {
            ImageResolver = imageResolver;
            CommandResolver = commandResolver;
            StringResolver = stringResolver;
            Menus = new List<ToolbarBuilder.Menu>();
            ContextMenus = new List<ToolbarBuilder.Menu>();
            Groups = new List<ToolbarBuilder.Group>();
            Buttons = new Dictionary<string, ToolbarBuilder.Button>();
            Keys = new Dictionary<string, Keys>();
            CommandPlacements = new TreeNode("root");
            CommandBarContextMenus = new Dictionary<CommandID, IList<CommandBarItem>>();
        }

        internal IImageResolver ImageResolver { get; }

        internal ICommandResolver CommandResolver { get; }

        internal IStringResolver StringResolver { get; }

        internal IList<ToolbarBuilder.Menu> Menus { get; }

        internal IList<ToolbarBuilder.Menu> ContextMenus { get; }

        internal IList<ToolbarBuilder.Group> Groups { get; private set; }

        internal IDictionary<string, ToolbarBuilder.Button> Buttons { get; }

        internal IDictionary<string, Keys> Keys { get; }

        internal TreeNode CommandPlacements { get; private set; }

        internal IDictionary<CommandID, IList<CommandBarItem>> CommandBarContextMenus { get; }

        public IList<CommandBarItem> GetContextMenu(CommandID commandId)
        {
            return commandId != null && CommandBarContextMenus.TryGetValue(commandId, out var items) ? items : null;
        }

        internal void SetGroups(List<ToolbarBuilder.Group> groups)
        {
            Groups = groups;
        }

        internal void SetButtons(List<ToolbarBuilder.Button> buttons)
        {
            foreach (var button in buttons)
            {
                Buttons.Add(button.Id, button);
            }
        }

        internal void SetCommandPlacements(TreeNode commandPlacements)
        {
            CommandPlacements = commandPlacements;
        }

        /// <summary>
        /// The groups whose parent is the given menu or group, in table order.
        /// </summary>
        internal List<ToolbarBuilder.IdPriority> FindGroups(string parentId)
        {
            return Groups.Where(g => g.ParentId == parentId).Select(g => new ToolbarBuilder.IdPriority(g.Id, g.Priority)).ToList();
        }
    }
}
