/*
 * Turns an XML definition of key bindings, menus, groups, buttons and command placements into
 * context-menu item lists for WinForms. CreateUI runs three steps in a fixed order. First, the
 * parser fills a CommandBarContext with definitions keyed by "guid:id" strings. Next, the builder
 * walks each context menu's groups and turns the matching buttons, submenus and placements into
 * ICommandBarItem lists, which it stores in the context by CommandID. Last, a pass sorts each list
 * and inserts separators between priority groups. The resolvers supply command IDs, images and
 * localized strings, with the XML text as fallback, and the context itself is returned as the
 * provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms;
using GrapeCity.ActiveReports.Tools;
using ViewerResources = GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Creates CommandBar UI represented by ToolbarBuilder.
    /// </summary>
    internal static class CommandBarBuilder
    {
        static CommandBarBuilder()
        {
            // Runs once, before the class is first used, so the resource types are injected before
            // any resource string here is read.
            EmbeddedResourceManager.InjectTo(new[] { typeof(Resources.ReportViewerWinForms.Resources), typeof(ToolbarBuilderResources) });
        }

        /// <summary>
        /// Creates CommandBar menus, toolbars and buttons.
        /// </summary>
        /// <param name="resourceContent">An Embedded resource containing toolbar definitions.</param>
        /// <param name="imageResolver">An object providing images associated to commands.</param>
        /// <param name="commandResolver">An object providing CommandIDs associated to buttons.</param>
        /// <param name="stringResolver">An object providing strings associated to the menu and button commands.</param>
        /// <returns>An IContextMenuProvider object.</returns>
        public static IContextMenuProvider CreateUI(string resourceContent, IBitmapProvider imageResolver, ICommandIdRegistry commandResolver, IStringProvider stringResolver)
        {
            // Parsing must finish first, because the builder only reads collections that the
            // parser has filled.
            CommandBarContext context = CreateToolbarBuilderContext(resourceContent, imageResolver, commandResolver, stringResolver);
            // Returns the same context object, which now also holds the built item lists.
            IContextMenuProvider commandBarManager = CreateCommandBarManager(context);
            // Sorting runs last because separators are placed from the final order of
            // GroupPriority values.
            SortAndAdjustCommandBars(context);

            return commandBarManager;
        }

        #region Resource content parser
        /// <summary>
        /// Loads the resource and returns a CommandBarContext instance.
        /// </summary>
        /// <param name="resourceContent">An Embedded resource containing toolbar definitions.</param>
        /// <returns>A CommandBarContext object.</returns>
        private static CommandBarContext CreateToolbarBuilderContext(string resourceContent, IBitmapProvider imageResolver, ICommandIdRegistry commandResolver, IStringProvider stringResolver)
        {
            var doc = new XmlDocument();
            // With a null resolver, LoadXml does not fetch external entities or DTDs.
            doc.XmlResolver = null;
            // Malformed XML makes LoadXml throw, so CreateUI fails rather than returning a partial
            // context.
            doc.LoadXml(resourceContent);

            // The context is created before the root check, so even an empty result carries the
            // resolvers.
            var context = new CommandBarContext(imageResolver, commandResolver, stringResolver);
            var root = doc.DocumentElement;
            if (root is null)
            {
                return context;
            }

            // local-name() matches the element in any namespace, and the leading // starts at the
            // document root, so the first KeyBindings anywhere in the document is used.
            var bindings = root.SelectSingleNode("//*[local-name()='KeyBindings']");
            if (bindings != null)
            {
                LoadKeyBindings(bindings, context);
            }

            // Without a Commands element nothing else is loaded, CommandPlacements included, and
            // the context keeps its empty collections.
            var commands = (root.SelectSingleNode("//*[local-name()='Commands']") as XmlElement);
            if (commands is null)
            {
                return context;
            }
            // Although called on commands, a path starting with // still searches from the
            // document root, so this picks the first Menus element anywhere in the document.
            var menus = commands.SelectSingleNode("//*[local-name()='Menus']");
            if (menus != null)
            {
                LoadMenus(menus, context);
            }
            var groups = commands.SelectSingleNode("//*[local-name()='Groups']");
            if (groups != null)
            {
                // No step here depends on the order of the loads: SetGroups and
                // SetCommandPlacements replace, SetButtons adds, and all links are resolved later
                // by matching ParentId strings.
                context.SetGroups(LoadGroups(groups));
            }
            var buttons = commands.SelectSingleNode("//*[local-name()='Buttons']");
            if (buttons != null)
            {
                context.SetButtons(LoadButtons(buttons));
            }
            var cp = root.SelectSingleNode("//*[local-name()='CommandPlacements']");
            if (cp != null)
            {
                // If cp were not an element, the as cast would pass null and LoadCommandPlacements
                // would return an empty root tree.
                context.SetCommandPlacements(LoadCommandPlacements(cp as XmlElement));
            }

            return context;
        }

        /// <summary>
        /// Reads each child element of Menus into a MenuDefinition and files it into ContextMenus
        /// or Menus by its type.
        /// </summary>
        private static void LoadMenus(XmlNode menus, CommandBarContext context)
        {
            foreach (var menu in menus.ChildNodes.OfType<XmlElement>())
            {
                string menuId = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                MenuType menuType = MenuType.Menu;
                CommandStrings strings = default(CommandStrings);

                // Ids are stored as "guid:id". An element lacking either attribute gets an empty
                // id, which would equal the ParentId of any definition whose Parent was also
                // missing.
                if (menu.HasAttribute("guid") && menu.HasAttribute("id"))
                    menuId = menu.GetAttribute("guid") + ":" + menu.GetAttribute("id");
                // The priority text is read as hexadecimal, e.g. "100" gives 256 and "0x10" gives
                // 16. Text that is not hex makes Convert throw.
                if (menu.HasAttribute("priority"))
                    priority = Convert.ToInt32(menu.GetAttribute("priority"), 16);
                // Enum.Parse is case-sensitive here and throws on a name that is not in MenuType.
                if (menu.HasAttribute("type"))
                    menuType = (MenuType)Enum.Parse(typeof(MenuType), menu.GetAttribute("type"));

                // Iterates all child nodes, not just elements. Text and comment nodes fall through
                // the switch because their LocalName matches neither case.
                foreach (XmlNode memberInfo in menu.ChildNodes)
                {
                    switch (memberInfo.LocalName)
                    {
                        case "Parent":
                            {
                                var parent = memberInfo as XmlElement;
                                if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                                    parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                                break;
                            }
                        case "Strings":
                            {
                                // A later Strings element replaces an earlier one as a whole.
                                strings = CreateCommandStrings(memberInfo as XmlElement);
                                break;
                            }
                    }
                }
                var definition = new MenuDefinition(menuId, parentId, priority, menuType, strings);
                // Only Context and Menu definitions are kept; the other MenuType values are parsed
                // and then dropped.
                switch (definition.MenuType)
                {
                    case MenuType.Context:
                        context.ContextMenus.Add(definition);
                        break;
                    case MenuType.Menu:
                        context.Menus.Add(definition);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one ButtonDefinition per child element of Buttons, in document order;
        /// CommandBarContext.SetButtons later keys the list by Id.
        /// </summary>
        private static List<ButtonDefinition> LoadButtons(XmlNode buttons)
        {
            var list = new List<CommandBarBuilder.ButtonDefinition>();

            foreach (var button in buttons.ChildNodes.OfType<XmlElement>())
            {
                string buttonId = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                CommandBarBuilder.CommandStrings strings = default(CommandBarBuilder.CommandStrings);
                // Stays at its default, with both parts null, unless an Icon element has both guid
                // and id. An empty icon makes CreateCommandBarButton use the image registered for
                // the button's command.
                CommandBarBuilder.IconReference icon = default(CommandBarBuilder.IconReference);

                if (button.HasAttribute("guid") && button.HasAttribute("id"))
                    buttonId = button.GetAttribute("guid") + ":" + button.GetAttribute("id");
                if (button.HasAttribute("priority"))
                    priority = Convert.ToInt32(button.GetAttribute("priority"), 16);

                foreach (XmlNode memberInfo in button.ChildNodes)
                {
                    switch (memberInfo.LocalName)
                    {
                        case "Parent":
                            {
                                var parent = memberInfo as XmlElement;
                                if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                                    parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                                break;
                            }
                        case "Strings":
                            {
                                strings = CreateCommandStrings(memberInfo as XmlElement);
                                break;
                            }
                        case "Icon":
                            {
                                // Both attributes are required; an Icon with only one of them
                                // leaves the reference empty.
                                if (memberInfo is XmlElement imageElement && imageElement.HasAttribute("guid") && imageElement.HasAttribute("id"))
                                {
                                    icon.Guid = imageElement.GetAttribute("guid");
                                    icon.Id = imageElement.GetAttribute("id");
                                }
                                break;
                            }
                    }
                }
                var button2 = new ButtonDefinition(buttonId, parentId, priority, strings, icon);
                list.Add(button2);
            }
            return list;
        }

        /// <summary>
        /// Groups carry no strings or icons, only an id, a hexadecimal priority and a parent. Their
        /// priority later becomes the GroupPriority that splits items into separated sections.
        /// </summary>
        private static List<GroupDefinition> LoadGroups(XmlNode groups)
        {
            var list = new List<CommandBarBuilder.GroupDefinition>();

            foreach (var group in groups.ChildNodes.OfType<XmlElement>())
            {
                string groupId = string.Empty;
                string parentId = string.Empty;
                int priority = group.HasAttribute("priority") ?
                                                   Convert.ToInt32(group.GetAttribute("priority"), 16) : 0;
                groupId = group.HasAttribute("guid") && group.HasAttribute("id") ?
                                        group.GetAttribute("guid") + ":" + group.GetAttribute("id") : string.Empty;

                // Only Parent children matter, and the last valid one wins.
                foreach (XmlNode member in group.ChildNodes)
                {
                    if (member.LocalName == "Parent")
                    {
                        var parent = member as XmlElement;
                        if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                            parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                    }
                }

                var buttonGroup = new GroupDefinition(groupId, parentId, priority);
                list.Add(buttonGroup);
            }
            return list;
        }

        /// <summary>
        /// Maps each binding's "guid:id" to a Keys value; buttons and placements later look up
        /// their shortcut by the same id string.
        /// </summary>
        private static void LoadKeyBindings(XmlNode bindings, CommandBarContext context)
        {
            foreach (var binding in bindings.ChildNodes.OfType<XmlElement>())
            {
                string bindingId = string.Empty;
                if (binding.HasAttribute("guid") && binding.HasAttribute("id"))
                    bindingId = binding.GetAttribute("guid") + ":" + binding.GetAttribute("id");

                // Bindings without a full id are skipped rather than stored under an empty key.
                if (string.IsNullOrEmpty(bindingId))
                    continue;

                string keyText = string.Empty;
                string modifierText = string.Empty;
                // Only the first key and modifier pair (key1, mod1) is read.
                if (binding.HasAttribute("key1"))
                    keyText = binding.GetAttribute("key1");
                if (binding.HasAttribute("mod1"))
                    modifierText = binding.GetAttribute("mod1");

                Keys keys = CreateKeys(keyText, modifierText);
                // Dictionary.Add throws on a second binding with the same id, so each id may
                // appear only once.
                context.Keys.Add(bindingId, keys);
            }
        }

        /// <summary>
        /// Creates a Keys object.
        /// </summary>
        /// <param name="keyText">A key code string.</param>
        /// <param name="modifierText">A modifier key code string.</param>
        /// <returns>A Keys value.</returns>
        private static Keys CreateKeys(string keyText, string modifierText)
        {
            // No key text means no shortcut; callers treat Keys.None as absent.
            if (string.IsNullOrEmpty(keyText))
                return Keys.None;

            // code stays -1 unless the text gives a character code; -1 marks that keyText is
            // already a Keys member name.
            int code = -1;
            // The hex form, e.g. "0x41", gives 65, which becomes "A" below and parses to Keys.A. A
            // "VK_" prefix is stripped, so "VK_F5" is parsed by the name "F5".
            if (keyText.StartsWith("0x") || keyText.StartsWith("0X"))
                code = Convert.ToInt32(keyText, 16);
            else if (keyText.StartsWith("VK_"))
                keyText = keyText.Substring(3);
            else if (keyText.Length > 1)
            {
                // Longer text without a prefix is accepted only when every character is a digit,
                // and it is read as a decimal code, e.g. "65" gives 'A'. Any other multi-character
                // text yields Keys.None, while single characters skip this step and are parsed by
                // name.
                bool digit = true;
                foreach (var c in keyText.Where(c => !char.IsDigit(c)))
                    digit = false;

                if (digit)
                    code = Convert.ToInt32(keyText);
                else
                    return Keys.None;
            }

            // The code is turned into a one-character name for Enum.Parse.
            if (code != -1)
                keyText = new string((char)code, 1);
            // Parsing ignores case, so "a" and "f5" work, but a name that is not a Keys member
            // makes Enum.Parse throw.
            var keys = (Keys)Enum.Parse(typeof(Keys), keyText, true);

            // Modifiers are found by substring, so "CS" gives Control and Shift, and a full word
            // such as "ALT" is also caught by its single-letter test.
            if (!string.IsNullOrEmpty(modifierText))
            {
                if (modifierText.IndexOf("A") != -1 || modifierText.IndexOf("ALT") != -1 || modifierText.IndexOf("Alt") != -1)
                    keys |= Keys.Alt;
                if (modifierText.IndexOf("S") != -1 || modifierText.IndexOf("SHIFT") != -1 || modifierText.IndexOf("Shift") != -1)
                    keys |= Keys.Shift;
                if (modifierText.IndexOf("C") != -1 || modifierText.IndexOf("CONTROL") != -1 || modifierText.IndexOf("Control") != -1)
                    keys |= Keys.Control;
            }

            return keys;
        }

        /// <summary>
        /// Turns the CommandPlacements children into a CommandPlacementTree, which GatherGroups and
        /// CreateCommandBarButtonsFromCommandPlacements later search by id.
        /// </summary>
        private static CommandPlacementTree LoadCommandPlacements(XmlElement cp)
        {
            var root = new CommandPlacementTree("root");
            // Callers get an empty tree instead of null.
            if (cp is null)
            {
                return root;
            }

            foreach (var additionCP in cp.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                if (additionCP.HasAttribute("guid") && additionCP.HasAttribute("id"))
                    id = additionCP.GetAttribute("guid") + ":" + additionCP.GetAttribute("id");
                if (additionCP.HasAttribute("priority"))
                    priority = Convert.ToInt32(additionCP.GetAttribute("priority"), 16);

                foreach (XmlNode member in additionCP.ChildNodes)
                {
                    if (member.LocalName == "Parent")
                    {
                        var parent = member as XmlElement;
                        if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                            parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                    }
                }

                var command = new PlacementDefinition(id, parentId, priority);
                // Each placement becomes a child node holding its PlacementDefinition, placed
                // under the node that Search returns for its parent id. When Search returns none,
                // a node for that parent id is first added directly under the root, so two
                // placements with the same Parent end up as siblings under one node.
                var node = root.Search(command.ParentId);
                if (node is null)
                {
                    node = new CommandPlacementTree(command.ParentId);
                    root.Nodes.Add(node);
                }
                // Children are appended in document order, which is the order items are created in
                // before sorting.
                node.Nodes.Add(new CommandPlacementTree(command.Id, node, command));
            }

            return root;
        }

        /// <summary>
        /// Returns default strings, both null, for a missing element. Child elements are matched on
        /// their full Name, other names are ignored, and the last match for each field wins.
        /// </summary>
        private static CommandStrings CreateCommandStrings(XmlElement info)
        {
            var messages = default(CommandBarBuilder.CommandStrings);
            if (info is null)
            {
                return messages;
            }

            foreach (var s in info.ChildNodes.OfType<XmlElement>())
            {
                switch (s.Name)
                {
                    case "ButtonText":
                        messages.ButtonText = GetLocalizedString(s.InnerText);
                        break;
                    case "CommandName":
                        messages.CommandName = GetLocalizedString(s.InnerText);
                        break;
                }
            }

            return messages;
        }

        /// <summary>
        /// Treats the XML text as a resource key in ToolbarBuilderResources. When that resource is
        /// missing or empty, the text itself is shown.
        /// </summary>
        private static string GetLocalizedString(string str)
        {
            string resourceString = ToolbarBuilderResources.ResourceManager.GetString(str);
            if (!string.IsNullOrEmpty(resourceString))
                return resourceString;
            return str;
        }
        #endregion

        #region CommandBar creation
        /// <summary>
        /// Creates the context menus of the command bar.
        /// </summary>
        /// <param name="context">A context object.</param>
        /// <returns>An IContextMenuProvider object.</returns>
        private static IContextMenuProvider CreateCommandBarManager(CommandBarContext context)
        {
            // Each context menu becomes one flat item list. Within each group, buttons come first,
            // then submenus, then placements, but the later sort decides the final order.
            foreach (var menu in context.ContextMenus)
            {
                IList<ICommandBarItem> objList = new List<ICommandBarItem>();
                foreach (var group in GatherGroups(menu.Id, context))
                {
                    CreateCommandBarButtonsFromButtons(group, objList, context);
                    CreateCommandBarMenuFromMenus(group, objList, context);
                    CreateCommandBarButtonsFromCommandPlacements(group, objList, context);
                }
                // The list is keyed by the CommandID generated from the menu's id, which is the
                // key GetContextMenu looks up.
                context.CommandBarContextMenus.Add(context.CommandResolver.GenerateCommandId(menu.Id), objList);
            }

            // The context implements IContextMenuProvider, so it is returned as the provider.
            return context;
        }

        /// <summary>
        /// Creates a menu object.
        /// </summary>
        /// <param name="menu">A MenuDefinition object defining the attributes of the menu.</param>
        /// <param name="context">A CommandBarContext object defining the attributes of the context.</param>
        /// <returns>A CommandBarMenu object.</returns>
        private static CommandBarMenu CreateCommandBarMenu(CommandBarBuilder.MenuDefinition menu, CommandBarContext context)
        {
            // A null definition yields a null menu.
            if (menu is null)
            {
                return null;
            }

            // The resolver's name, looked up by the string id, wins; the XML CommandName is used
            // only when that name is null or empty.
            string name = context.StringResolver.GetString(menu.Id, StringType.CommandName);
            var menu2 = new CommandBarMenu(string.IsNullOrEmpty(name) ? menu.Strings.CommandName : name);
            // Submenus are built by calling back into CreateCommandBarMenuFromMenus, so nested
            // menu definitions produce nested CommandBarMenu objects.
            foreach (var group in GatherGroups(menu.Id, context))
            {
                CreateCommandBarButtonsFromButtons(group, menu2.Items, context);
                CreateCommandBarMenuFromMenus(group, menu2.Items, context);
                CreateCommandBarButtonsFromCommandPlacements(group, menu2.Items, context);
            }

            menu2.CommandId = context.CommandResolver.GenerateCommandId(menu.Id);
            menu2.Priority = menu.Priority;

            return menu2;
        }

        /// <summary>
        /// Creates menu objects and adds them into the item list
        /// </summary>
        /// <param name="group">The 'group' to which the menu object belongs.</param>
        /// <param name="itemList">An item list.</param>
        /// <param name="context">A CommandBarContext object, which contains the context information</param>
        private static void CreateCommandBarMenuFromMenus(CommandBarBuilder.GroupKey group, IList<ICommandBarItem> itemList, CommandBarContext context)
        {
            // Only regular menus, not context menus, whose parent is this group are added. Each
            // one takes the group's priority so SortItems can separate groups.
            foreach (var menu in context.Menus.Where(m => m.ParentId == group.Id))
            {
                var item = CreateCommandBarMenu(menu, context);
                item.GroupPriority = group.Priority;
                itemList.Add(item);
            }
        }

        /// <summary>
        /// Creates buttons and adds them into the item list.
        /// </summary>
        /// <param name="group">The 'group' to which the button belongs.</param>
        /// <param name="itemList">An item list.</param>
        /// <param name="context">A CommandBarContext object,which constains the context information.</param>
        private static void CreateCommandBarButtonsFromButtons(CommandBarBuilder.GroupKey group, IList<ICommandBarItem> itemList, CommandBarContext context)
        {
            // Buttons are matched to the group by ParentId; since context.Buttons is a dictionary
            // keyed by button id, this scans all its values.
            foreach (var button in context.Buttons.Values.Where(b => b.ParentId == group.Id))
            {
                var item = CreateCommandBarButton(button, context);
                item.GroupPriority = group.Priority;
                itemList.Add(item);
            }
        }

        /// <summary>
        /// Creates a CommandButton object.
        /// </summary>
        /// <param name="button">A ButtonDefinition object containing the button attributes.</param>
        /// <param name="context">A context object.</param>
        private static CommandBarButton CreateCommandBarButton(CommandBarBuilder.ButtonDefinition button, CommandBarContext context)
        {
            // The CommandID is generated first because both the resolver text and the fallback
            // image are looked up by it.
            var item = new CommandBarButton
            {
                CommandId = context.CommandResolver.GenerateCommandId(button.Id)
            };
            // Resolver text wins over the XML ButtonText.
            string text = context.StringResolver.GetString(item.CommandId, StringType.ButtonText);
            if (string.IsNullOrEmpty(text))
            {
                item.Text = button.Strings.ButtonText;
            }
            else
            {
                item.Text = text;
            }

            Keys keys;
            // With no Icon in the XML, the image comes from the command id. With an Icon, its id
            // is mapped to a bitmap id and only a positive result is used; otherwise the command
            // id is used again.
            if (button.Icon.IsEmpty())
            {
                item.Image = context.ImageResolver.GetImage(item.CommandId);
            }
            else
            {
                int imageId = context.CommandResolver.FindBitmapId(button.Icon.Id);
                if (imageId > 0)
                {
                    item.Image = context.ImageResolver.GetImage(imageId);
                }
                else
                {
                    item.Image = context.ImageResolver.GetImage(item.CommandId);
                }
            }

            // Shortcuts are looked up by the button's "guid:id" string; a missing entry or
            // Keys.None leaves Shortcut unset.
            if (context.Keys.TryGetValue(button.Id, out keys) && keys != Keys.None)
                item.Shortcut = keys;

            item.Priority = button.Priority;

            return item;
        }

        /// <summary>
        /// Creates buttons from command placement definitions and adds them into the item list.
        /// </summary>
        /// <param name="group">The 'group' to which the command placement belongs.</param>
        /// <param name="itemList">An item list.</param>
        /// <param name="context">A CommandBarContext object, which contains the context information.</param>
        private static void CreateCommandBarButtonsFromCommandPlacements(CommandBarBuilder.GroupKey group, IList<ICommandBarItem> itemList, CommandBarContext context)
        {
            // Each child of the group's node becomes one item. An existing button definition is
            // preferred, then a regular menu with the same id, and otherwise a bare button named
            // through GetText.
            var parent = context.CommandPlacements.Search(group.Id);
            if (parent is null)
            {
                return;
            }

            foreach (var childNode in parent.Nodes)
            {
                // Nodes whose Value is not a PlacementDefinition are skipped.
                var placement = childNode.Value as CommandBarBuilder.PlacementDefinition;
                if (placement != null)
                {
                    ICommandBarItem item;
                    CommandBarBuilder.ButtonDefinition button;
                    if (context.Buttons.TryGetValue(placement.Id, out button))
                    {
                        item = CreateCommandBarButton(button, context);
                    }
                    else
                    {
                        var menu = context.Menus.FirstOrDefault(m => m.Id == placement.Id);
                        if (menu != null)
                        {
                            item = CreateCommandBarMenu(menu, context);
                        }
                        else
                        {
                            // A placement naming neither a button nor a menu still yields a button
                            // for its command id.
                            item = new CommandBarButton
                            {
                                CommandId = context.CommandResolver.GenerateCommandId(placement.Id)
                            };
                            // Only the numeric part of the CommandID decides the text; when
                            // GetText has none, the raw "guid:id" string is shown.
                            item.Text = GetText(item.CommandId);
                            if (string.IsNullOrEmpty(item.Text))
                                item.Text = placement.Id;
                            // The image comes only from the command id, since there is no Icon to
                            // consult.
                            item.Image = context.ImageResolver.GetImage(item.CommandId);
                        }
                    }

                    // The placement's priority overrides the one set from the button or menu
                    // definition.
                    item.Priority = placement.Priority;
                    item.GroupPriority = group.Priority;

                    var cbutton = item as CommandBarButton;
                    Keys keys;
                    // Menus never get a shortcut here. Buttons get one keyed by the placement id,
                    // which for a reused button is also the button's own id.
                    if (cbutton != null && context.Keys.TryGetValue(placement.Id, out keys) && keys != Keys.None)
                        cbutton.Shortcut = keys;

                    itemList.Add(item);
                }
            }
        }

        private static void SortAndAdjustCommandBars(CommandBarContext context)
        {
            // The Hashtable values are the List instances created in CreateCommandBarManager, so
            // the cast holds and sorting changes them in place.
            foreach (List<ICommandBarItem> objList in context.CommandBarContextMenus.Values)
            {
                // Separators depend on this order: SortItems adds one at every change of
                // GroupPriority between neighbours, so items of one group left apart by the sort
                // would get more than one separator.
                objList.Sort();
                SortItems(objList);
            }
        }

        /// <summary>
        /// Walks the list backwards, sorts each submenu and processes it recursively, and inserts a
        /// CommandBarSeparator wherever GroupPriority changes between neighbours.
        /// </summary>
        private static void SortItems(IList<ICommandBarItem> itemList)
        {
            // -1 means that no item has been seen yet.
            int num = -1;
            // Going backwards makes an Insert at index + 1 land among items already visited, so
            // the items still to visit keep their indexes. E.g. with GroupPriority values [1, 1,
            // 2], index 2 sets num to 2. Index 1 has 1, so a separator goes in at 2, giving [1, 1,
            // sep, 2], and index 0 matches and adds nothing.
            for (int index = itemList.Count - 1; index >= 0; --index)
            {
                var obj = itemList[index];
                var commandBarMenu = obj as CommandBarMenu;
                if (commandBarMenu != null)
                {
                    // Submenu items are sorted and separated the same way, at any depth.
                    commandBarMenu.Items.Sort();
                    SortItems(commandBarMenu.Items);
                }
                // A first item whose GroupPriority is itself -1 leaves num at -1, so the next item
                // is treated as the first one.
                if (num == -1)
                {
                    num = obj.GroupPriority;
                }
                else if (obj.GroupPriority != num)
                {
                    itemList.Insert(index + 1, new CommandBarSeparator());
                    num = obj.GroupPriority;
                }
            }
        }
        #endregion

        #region Group
        /// <summary>
        /// Returns the groups declared under id, followed by every placement under id, each
        /// placement treated as a group keyed by its own id and priority. FindGroups hands back a
        /// new list, so AddRange leaves context.Groups unchanged.
        /// </summary>
        private static IEnumerable<CommandBarBuilder.GroupKey> GatherGroups(string id, CommandBarContext context)
        {
            var groups = context.FindGroups(id);

            var parent = context.CommandPlacements.Search(id);
            if (parent != null)
            {
                groups.AddRange(
                    parent.Nodes.Select(p => p.Value).OfType<CommandBarBuilder.PlacementDefinition>()
                    .Select(c => new CommandBarBuilder.GroupKey(c.Id, c.Priority)));
            }

            return groups;
        }
        #endregion

        /// <summary>
        /// Maps listed command numbers to viewer resource strings. Only CommandID.ID is compared
        /// and the Guid is ignored; any unlisted number gives an empty string, and the caller then
        /// shows the placement id instead.
        /// </summary>
        private static string GetText(CommandID commandId)
        {
            switch (commandId.ID)
            {
                case 1:
                    return ViewerResources.LayoutToolbarAlignBottom;
                case 2:
                    return ViewerResources.LayoutToolbarAlignHorizCenters;
                case 3:
                    return ViewerResources.LayoutToolbarAlignLeft;
                case 4:
                    return ViewerResources.LayoutToolbarAlignRight;
                case 5:
                    return ViewerResources.LayoutToolbarAlignToGrid;
                case 6:
                    return ViewerResources.LayoutToolbarAlignTop;
                case 7:
                    return ViewerResources.LayoutToolbarAlignVertCenters;
                case 11:
                    return ViewerResources.LayoutToolbarBringToFront;
                case 12:
                    return ViewerResources.LayoutToolbarCenterHorizontally;
                case 13:
                    return ViewerResources.LayoutToolbarCenterVerically;
                case 15:
                    return ViewerResources.EditMenuCopy;
                case 16:
                    return ViewerResources.EditMenuCut;
                case 17:
                    return ViewerResources.EditMenuDelete;
                case 21:
                    return ViewerResources.LayoutToolbarHorizSpaceConcatenate;
                case 22:
                    return ViewerResources.LayoutToolbarHorizSpaceDecrease;
                case 23:
                    return ViewerResources.LayoutToolbarHorizSpaceIncrease;
                case 24:
                    return ViewerResources.LayoutToolbarHorizSpaceMakeEqual;
                case 26:
                    return ViewerResources.EditMenuPaste;
                case 33:
                    return ViewerResources.LayoutToolbarSendToBack;
                case 35:
                    return ViewerResources.LayoutToolbarSizeToControl;
                case 36:
                    return ViewerResources.LayoutToolbarSizeToControlHeight;
                case 37:
                    return ViewerResources.LayoutToolbarSizeToControlWidth;
                case 39:
                    return ViewerResources.LayoutToolbarSizeToGrid;
                case 46:
                    return ViewerResources.LayoutToolbarVertSpaceConcatenate;
                case 47:
                    return ViewerResources.LayoutToolbarVertSpaceDecrease;
                case 48:
                    return ViewerResources.LayoutToolbarVertSpaceIncrease;
                case 49:
                    return ViewerResources.LayoutToolbarVertSpaceMakeEqual;
                case 51:
                    return ViewerResources.FormatToolbarBackColor;
                case 52:
                    return ViewerResources.FormatToolbarBold;
                case 69:
                    return ViewerResources.FormatToolbarForeColor;
                case 70:
                    return ViewerResources.FormatToolbarItalic;
                case 71:
                    return ViewerResources.FormatToolbarJustifyCenter;
                case 73:
                    return ViewerResources.FormatToolbarJustifyLeft;
                case 74:
                    return ViewerResources.FormatToolbarJustifyRight;
                case 77:
                    return ViewerResources.FormatToolbarUnderline;
                case 103:
                    return ViewerResources.FormatMenuShowGrid;
                case 373:
                    return Resources.CommonResources.ReportMenuFixedLayoutProperties;
                case 397:
                    return ViewerResources.ContextMenuProperties;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Both fields stay null when the XML has no matching element, so the resolver's text is
        /// then the only source.
        /// </summary>
        internal struct CommandStrings
        {
            public string ButtonText;
            public string CommandName;
        }

        /// <summary>
        /// Identifies an image by the Icon element's guid and id; only Id is passed on when
        /// resolving the bitmap.
        /// </summary>
        internal struct IconReference
        {
            public string Guid;
            public string Id;

            /// <summary>
            /// Empty when either part is null or empty, as in the default value.
            /// </summary>
            public bool IsEmpty()
            {
                return string.IsNullOrEmpty(this.Guid) || string.IsNullOrEmpty(this.Id);
            }
        }

        /// <summary>
        /// Parsed by exact name from the type attribute; LoadMenus keeps only Context and Menu.
        /// </summary>
        internal enum MenuType
        {
            Context,
            Menu,
            MenuController,
            MenuControllerLatched,
            Toolbar,
            ToolWindowToolbar
        }

        /// <summary>
        /// Id and ParentId use the "guid:id" form. ParentId is compared with the ids of groups and
        /// placements when items are gathered.
        /// </summary>
        internal sealed class MenuDefinition
        {
            public MenuDefinition(string id, string parentId, int priority, MenuType menuType, CommandStrings strings)
            {
                this.Id = id;
                this.ParentId = parentId;
                Priority = priority;
                MenuType = menuType;
                Strings = strings;
            }

            public string Id { get; private set; }

            public string ParentId { get; private set; }

            public int Priority { get; private set; }

            public MenuType MenuType { get; private set; }

            public CommandStrings Strings { get; private set; }
        }

        /// <summary>
        /// Id is the key both in CommandBarContext.Buttons and in the key-binding lookup.
        /// </summary>
        internal sealed class ButtonDefinition
        {
            public ButtonDefinition(string id, string parentId, int priority, CommandBarBuilder.CommandStrings strings, CommandBarBuilder.IconReference icon)
            {
                this.Id = id;
                this.ParentId = parentId;
                this.Priority = priority;
                this.Strings = strings;
                this.Icon = icon;
            }

            public string Id { get; private set; }

            public string ParentId { get; private set; }

            public int Priority { get; private set; }

            public CommandBarBuilder.CommandStrings Strings { get; private set; }

            public CommandBarBuilder.IconReference Icon { get; private set; }
        }

        /// <summary>
        /// Pairs a group's id with the priority that is copied onto each item's GroupPriority.
        /// </summary>
        internal struct GroupKey
        {
            public string Id;
            public int Priority;

            public GroupKey(string id, int priority)
            {
                Id = id;
                Priority = priority;
            }
        }

        /// <summary>
        /// ParentId names the menu the group belongs to, which is what FindGroups matches.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Group {Id}")]
        internal sealed class GroupDefinition
        {
            public GroupDefinition(string id, string parentId, int priority)
            {
                this.Id = id;
                this.ParentId = parentId;
                this.Priority = priority;
            }

            /// <summary>
            /// Gets the ID.
            /// </summary>
            public string Id { get; private set; }

            /// <summary>
            /// Gets ParentID.
            /// </summary>
            public string ParentId { get; private set; }

            /// <summary>
            /// Gets the Priority.
            /// </summary>
            public int Priority { get; private set; }
        }

        /// <summary>
        /// The value stored in CommandPlacementTree nodes; ParentId chooses the node it is placed
        /// under.
        /// </summary>
        private sealed class PlacementDefinition
        {
            public PlacementDefinition(string id, string parentId, int priority)
            {
                this.Id = id;
                this.ParentId = parentId;
                this.Priority = priority;
            }

            public string Id { get; private set; }

            public string ParentId { get; private set; }

            public int Priority { get; private set; }
        }
    }
}
