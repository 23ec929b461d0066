/*
 * Turns an XML command table into context-menu item lists for the designer. CreateUI first parses
 * the XML into a CommandBarRegistry holding key bindings, menus, groups, buttons and a tree of
 * command placements. It then builds the items for each context menu: the menu's groups are
 * gathered, and the buttons, submenus and placements parented to each group become
 * CommandBarItems, recursing into submenus. Every element is identified by a "guid:id" string, and
 * parent links are matched by that string. Finally each list is sorted and separators are inserted
 * where the group priority changes, so parsing must finish before building, and building before
 * sorting.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Design.DdrDesigner;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.Resources.Ddr;
    using GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms;

    internal static class ToolbarBuilder
    {
        /// <summary>
        /// The static constructor runs once, before any member of the class is first used, so the
        /// InjectTo call on both resource types comes before every string lookup in
        /// GetLocalizedString and GetText.
        /// </summary>
        static ToolbarBuilder()
        {
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new Type[] { typeof(Resources), typeof(ToolbarBuilderResources) });
        }

        /// <summary>
        /// Icon reference read from a button's Icon element. Guid and Id are stored separately, and
        /// only Id is later passed to FindBitmapId.
        /// </summary>
        internal struct CommandIcon
        {
            internal string Guid;
            internal string Id;

            /// <summary>
            /// One missing half is enough to count as empty, and CreateCommandBarButton then looks
            /// up the image by the command id instead.
            /// </summary>
            internal bool IsEmpty()
            {
                return string.IsNullOrEmpty(Guid) || string.IsNullOrEmpty(Id);
            }
        }

        /// <summary>
        /// Texts read from a Strings element. A field stays null when its element is absent, and
        /// callers use these texts only when the string resolver returns nothing.
        /// </summary>
        internal struct CommandStrings
        {
            internal string ButtonText;
            internal string CommandName;
        }

        /// <summary>
        /// Parsed from a menu's "type" attribute, either by name or by number. LoadMenus keeps only
        /// Context and Menu and drops every other type.
        /// </summary>
        internal enum MenuType : int
        {
            Context = 0,
            Menu = 1,
            MenuController = 2,
            MenuControllerLatched = 3,
            Toolbar = 4,
            ToolWindowToolbar = 5
        }

        /// <summary>
        /// Menu read from XML. Id and ParentId are "guid:id" keys, or empty when the attributes are
        /// missing, and Priority comes from a hexadecimal attribute.
        /// </summary>
        internal sealed class CommandMenu
        {
            internal CommandMenu(string anId, string aParentId, int priority, MenuType type, CommandStrings str)
            {
                Id = anId;
                ParentId = aParentId;
                Priority = priority;
                MenuType = type;
                Strings = str;
            }

            internal string Id
            {
                get;
                private set;
            }

            internal string ParentId
            {
                get;
                private set;
            }

            internal int Priority
            {
                get;
                private set;
            }

            internal MenuType MenuType
            {
                get;
                private set;
            }

            internal CommandStrings Strings
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Button read from XML. ParentId names the group whose item list will receive the button.
        /// </summary>
        internal sealed class CommandButton
        {
            internal CommandButton(string anId, string aParentId, int priority, CommandStrings strings, CommandIcon icon)
            {
                Id = anId;
                ParentId = aParentId;
                Priority = priority;
                Strings = strings;
                Icon = icon;
            }

            internal string Id
            {
                get;
                private set;
            }

            internal string ParentId
            {
                get;
                private set;
            }

            internal int Priority
            {
                get;
                private set;
            }

            internal CommandStrings Strings
            {
                get;
                private set;
            }

            internal CommandIcon Icon
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Group read from XML. Its ParentId ties it to a menu or context menu, and Priority
        /// becomes the GroupPriority of every item created under it.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Group {Id}")]
        internal sealed class CommandGroup
        {
            internal CommandGroup(string id, string parentId, int priority)
            {
                Id = id;
                ParentId = parentId;
                Priority = priority;
            }

            internal string Id
            {
                get;
                private set;
            }

            internal string ParentId
            {
                get;
                private set;
            }

            internal int Priority
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Group id paired with the priority copied into each child item's GroupPriority.
        /// GatherGroups builds these from real groups and also from placements that act as groups.
        /// </summary>
        internal struct GroupRef
        {
            internal string Id;
            internal int Priority;

            internal GroupRef(string id, int priority)
            {
                Id = id;
                Priority = priority;
            }
        }

        /// <summary>
        /// One entry of the CommandPlacements section. It can place an existing command under a
        /// group, or serve as a group for the items placed under it.
        /// </summary>
        private sealed class CommandPlacement
        {
            internal CommandPlacement(string id, string parentId, int priority)
            {
                Id = id;
                ParentId = parentId;
                Priority = priority;
            }

            internal string Id
            {
                get;
                private set;
            }

            internal string ParentId
            {
                get;
                private set;
            }

            internal int Priority
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Parsing, building and sorting must run in this order. SortAndAdjustCommandBars reorders
        /// the lists stored in CommandBarContextMenus in place, and because CreateCommandBarManager
        /// returns the registry itself, the caller still receives the sorted lists even though
        /// retVal is taken before sorting.
        /// </summary>
        internal static CommandBarManager CreateUI(string xml, ICommandResolver commandResolver, ICommandIdProvider imageResolver, IImageResolver stringResolver)
        {
            CommandBarRegistry ctx = CreateToolbarBuilderContext(xml, commandResolver, imageResolver, stringResolver);
            var retVal = CreateCommandBarManager(ctx);
            SortAndAdjustCommandBars(ctx);

            return retVal;
        }

        /// <summary>
        /// LoadXml throws XmlException on malformed input. An empty registry is returned when there
        /// is no root element, and key bindings are the only data kept when there is no Commands
        /// element.
        /// </summary>
        private static CommandBarRegistry CreateToolbarBuilderContext(string xml, ICommandResolver commandResolver, ICommandIdProvider imageResolver, IImageResolver stringResolver)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            CommandBarRegistry retVal = new CommandBarRegistry(commandResolver, imageResolver, stringResolver);

            XmlElement docRoot = doc.DocumentElement;
            if (docRoot is null)
            {
                return retVal;
            }

            // Each XPath starts with //, so every lookup here searches from the document root and
            // takes the first matching element found anywhere. local-name() lets the match ignore
            // namespaces.
            XmlNode? ndKeyBindings = docRoot.SelectSingleNode("//*[local-name()='KeyBindings']");
            if (ndKeyBindings is object)
            {
                LoadKeyBindings(ndKeyBindings, retVal);
            }

            XmlElement commandsRoot = docRoot.SelectSingleNode("//*[local-name()='Commands']") as XmlElement;
            // Returning here also skips CommandPlacements, even though that section is looked up
            // from docRoot below.
            if (commandsRoot is null)
            {
                return retVal;
            }

            XmlNode? ndMenus = commandsRoot.SelectSingleNode("//*[local-name()='Menus']");
            if (ndMenus is object)
            {
                LoadMenus(ndMenus, retVal);
            }

            XmlNode? ndGroups = commandsRoot.SelectSingleNode("//*[local-name()='Groups']");
            if (ndGroups is object)
            {
                // Groups are loaded before buttons. The order does not matter for parsing, because
                // parent links are resolved only later, when the items are built.
                retVal.SetGroups(LoadGroups(ndGroups));
            }

            XmlNode? ndButtons = commandsRoot.SelectSingleNode("//*[local-name()='Buttons']");
            if (ndButtons is object)
            {
                retVal.SetButtons(LoadButtons(ndButtons));
            }

            XmlNode? ndCommandPlacements = docRoot.SelectSingleNode("//*[local-name()='CommandPlacements']");
            if (ndCommandPlacements is object)
            {
                // The cast yields null for a node that is not an element, and
                // LoadCommandPlacements then returns an empty root.
                retVal.SetCommandPlacements(LoadCommandPlacements(ndCommandPlacements as XmlElement));
            }

            return retVal;
        }

        /// <summary>
        /// Reads every child element of the Menus section into a CommandMenu and stores it in
        /// ContextMenus or Menus according to its type.
        /// </summary>
        private static void LoadMenus(System.Xml.XmlNode menuNode, CommandBarRegistry ctx)
        {
            foreach (var elem in menuNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                MenuType type = MenuType.Menu;

                CommandStrings strings = default(CommandStrings);

                if (elem.HasAttribute("guid") && elem.HasAttribute("id"))
                {
                    // For example, guid="grpA" id="10" gives "grpA:10". This key must match the
                    // Parent references of other elements and the keys in Keys exactly.
                    id = elem.GetAttribute("guid") + ":" + elem.GetAttribute("id");
                }

                if (elem.HasAttribute("priority"))
                {
                    // Priorities are hexadecimal: "200" and "0x200" both give 512. A value that is
                    // not valid hex throws FormatException and stops the parse.
                    priority = Convert.ToInt32(elem.GetAttribute("priority"), 16);
                }

                if (elem.HasAttribute("type"))
                {
                    // Enum.Parse is case-sensitive here, and a name that is not one of the
                    // MenuType values throws ArgumentException.
                    type = (MenuType)Enum.Parse(typeof(MenuType), elem.GetAttribute("type"));
                }

                // Only Parent and Strings children are read. When a child appears twice, the later
                // one replaces the earlier.
                foreach (XmlNode item in elem.ChildNodes)
                {
                    string name = item.LocalName;
                    switch (name)
                    {
                    case "Parent":
                        var parentElem = item as XmlElement;
                        if (parentElem is object && parentElem.HasAttribute("guid") && parentElem.HasAttribute("id"))
                        {
                            parentId = parentElem.GetAttribute("guid") + ":" + parentElem.GetAttribute("id");
                        }

                        break;
                    case "Strings":
                        strings = CreateCommandStrings(item as XmlElement);
                        break;
                    }
                }

                var menu = new CommandMenu(id, parentId, priority, type, strings);
                // A menu of any other type is neither stored nor built.
                switch (menu.MenuType)
                {
                case MenuType.Context:
                    ctx.ContextMenus.Add(menu);

                    break;
                case MenuType.Menu:
                    ctx.Menus.Add(menu);

                    break;
                }
            }
        }

        /// <summary>
        /// Reads every child element of the Buttons section into a CommandButton. The resulting
        /// list is handed to SetButtons, which later supports lookup by id.
        /// </summary>
        private static List<CommandButton> LoadButtons(System.Xml.XmlNode buttonsNode)
        {
            var retVal = new List<CommandButton>();
            foreach (var elem in buttonsNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                CommandStrings strings = default(CommandStrings);
                CommandIcon icon = default(CommandIcon);

                if (elem.HasAttribute("guid") && elem.HasAttribute("id"))
                {
                    id = elem.GetAttribute("guid") + ":" + elem.GetAttribute("id");
                }

                if (elem.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(elem.GetAttribute("priority"), 16);
                }

                foreach (XmlNode item in elem.ChildNodes)
                {
                    string name = item.LocalName;
                    switch (name)
                    {
                    case "Parent":
                        var parentElem = item as XmlElement;
                        if (parentElem is object && parentElem.HasAttribute("guid") && parentElem.HasAttribute("id"))
                        {
                            parentId = parentElem.GetAttribute("guid") + ":" + parentElem.GetAttribute("id");
                        }

                        break;
                    case "Strings":
                        strings = CreateCommandStrings(item as XmlElement);
                        break;
                    // An Icon element with only one of the two attributes leaves both fields null,
                    // so IsEmpty stays true.
                    case "Icon":
                        var iconElem = item as XmlElement;
                        if (iconElem is object && iconElem.HasAttribute("guid") && iconElem.HasAttribute("id"))
                        {
                            icon.Guid = iconElem.GetAttribute("guid");
                            icon.Id = iconElem.GetAttribute("id");
                        }

                        break;
                    }
                }

                var button = new CommandButton(id, parentId, priority, strings, icon);
                retVal.Add(button);
            }

            return retVal;
        }

        /// <summary>
        /// Same parsing as menus, but groups carry no strings and no type.
        /// </summary>
        private static List<CommandGroup> LoadGroups(System.Xml.XmlNode ndGroups)
        {
            var retval = new List<CommandGroup>();
            foreach (var elem in ndGroups.ChildNodes.OfType<XmlElement>())
            {
                string parentId = string.Empty;
                string id = elem.HasAttribute("guid") && elem.HasAttribute("id") ? elem.GetAttribute("guid") + ":" + elem.GetAttribute("id") : string.Empty;
                int priority = elem.HasAttribute("priority") ? Convert.ToInt32(elem.GetAttribute("priority"), 16) : 0;

                foreach (XmlNode item in elem.ChildNodes)
                {
                    if (item.LocalName == "Parent")
                    {
                        XmlElement parentElem = item as XmlElement;
                        if (parentElem is object && parentElem.HasAttribute("guid") && parentElem.HasAttribute("id"))
                        {
                            parentId = parentElem.GetAttribute("guid") + ":" + parentElem.GetAttribute("id");
                        }
                    }
                }

                var group = new CommandGroup(id, parentId, priority);
                retval.Add(group);
            }

            return retval;
        }

        /// <summary>
        /// Reads the key bindings, keyed by "guid:id". Only key1 and mod1 are read, so each command
        /// gets at most one key combination.
        /// </summary>
        private static void LoadKeyBindings(System.Xml.XmlNode ndKeyBindings, CommandBarRegistry ctx)
        {
            foreach (var elem in ndKeyBindings.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                if (elem.HasAttribute("guid"))
                {
                    if (elem.HasAttribute("id"))
                    {
                        id = elem.GetAttribute("guid") + ":" + elem.GetAttribute("id");
                    }
                }

                // A binding that lacks guid or id cannot be matched to any command, so it is
                // skipped.
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                string key1 = string.Empty;
                string mod1 = string.Empty;

                if (elem.HasAttribute("key1"))
                {
                    key1 = elem.GetAttribute("key1");
                }

                if (elem.HasAttribute("mod1"))
                {
                    mod1 = elem.GetAttribute("mod1");
                }

                // A binding with no key1 is still added, as Keys.None. CreateCommandBarButton and
                // the placement path ignore that value, so no shortcut is set.
                var keys = CreateKeys(key1, mod1);
                ctx.Keys.Add(id, keys);
            }
        }

        /// <summary>
        /// Converts a key attribute and a modifier attribute into a Keys value. Accepted key forms
        /// are a hex code, a "VK_" name, a decimal code of two or more digits, or a single
        /// character.
        /// </summary>
        private static Keys CreateKeys(string keyStr, string modStr)
        {
            if (string.IsNullOrEmpty(keyStr))
            {
                return Keys.None;
            }

            int num = -1;
            // For example, "0x41" gives 65, which the step below turns into "A" and then into
            // Keys.A.
            if (keyStr.StartsWith("0x") || keyStr.StartsWith("0X"))
            {
                num = Convert.ToInt32(keyStr, 16);
            }
            else if (keyStr.StartsWith("VK_"))
            {
                // Only the prefix is removed, so "VK_F5" is parsed by name as F5.
                keyStr = keyStr.Substring(3);
            }
            else if (keyStr.Length > 1)
            {
                var isNumber = true;
                // The loop body runs only when some character is not a digit, and it clears the
                // flag.
                foreach (var ch in keyStr.Where(ce => !char.IsDigit(ce)))
                {
                    isNumber = false;
                }

                if (isNumber)
                {
                    num = Convert.ToInt32(keyStr);
                }
                else
                {
                    return Keys.None;
                }
            }

            if (num != -1)
            {
                // The numeric code is turned into a one-character string so that Enum.Parse can
                // handle it by name.
                keyStr = new string((char)num, 1);
            }

            // The parse ignores case, so "a" also gives Keys.A. A name that is not a Keys member
            // throws ArgumentException.
            var retVal = (Keys)Enum.Parse(typeof(Keys), keyStr, true);
            if (!string.IsNullOrEmpty(modStr))
            {
                // Each test looks for a substring, so any modifier text containing an uppercase A
                // adds Alt. For example, "CS" gives Control | Shift, and "ALT" is matched by its
                // "A".
                if (modStr.IndexOf("A") != -1 || modStr.IndexOf("ALT") != -1 || modStr.IndexOf("Alt") != -1)
                {
                    retVal = retVal | Keys.Alt;
                }

                if (modStr.IndexOf("S") != -1 || modStr.IndexOf("SHIFT") != -1 || modStr.IndexOf("Shift") != -1)
                {
                    retVal = retVal | Keys.Shift;
                }

                if (modStr.IndexOf("C") != -1 || modStr.IndexOf("CONTROL") != -1 || modStr.IndexOf("Control") != -1)
                {
                    retVal = retVal | Keys.Control;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a placement tree: a root node, a container node for each parent id, and a node
        /// for each placement under its container. Searches by group id look up the container and
        /// read its children.
        /// </summary>
        private static PlacementNode LoadCommandPlacements(System.Xml.XmlElement commandPlacementsNode)
        {
            var retVal = new PlacementNode("root");
            if (commandPlacementsNode is null)
            {
                return retVal;
            }

            foreach (var elem in commandPlacementsNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;

                if (elem.HasAttribute("guid") && elem.HasAttribute("id"))
                {
                    id = elem.GetAttribute("guid") + ":" + elem.GetAttribute("id");
                }

                if (elem.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(elem.GetAttribute("priority"), 16);
                }

                foreach (XmlNode item in elem.ChildNodes)
                {
                    if (item.LocalName == "Parent")
                    {
                        XmlElement parentElem = item as XmlElement;
                        if (parentElem is object && parentElem.HasAttribute("guid") && parentElem.HasAttribute("id"))
                        {
                            parentId = parentElem.GetAttribute("guid") + ":" + parentElem.GetAttribute("id");
                        }
                    }
                }

                var placement = new CommandPlacement(id, parentId, priority);

                // A new container is added under the root only when Search finds no node with that
                // parent id. Placements that share a parent therefore end up under the same
                // container, in document order.
                var parent = retVal.Search(placement.ParentId);
                if (parent is null)
                {
                    parent = new PlacementNode(placement.ParentId);
                    retVal.Nodes.Add(parent);
                }

                // The placement is stored as the node's value, which is what the two readers of
                // this tree later cast back to a CommandPlacement.
                parent.Nodes.Add(new PlacementNode(placement.Id, parent, placement));
            }

            return retVal;
        }

        /// <summary>
        /// Fills ButtonText and CommandName from child elements with those names, and ignores any
        /// other child.
        /// </summary>
        private static CommandStrings CreateCommandStrings(XmlElement stringsNode)
        {
            CommandStrings retVal = default(CommandStrings);
            if (stringsNode is null)
            {
                return retVal;
            }

            foreach (var string_elem in stringsNode.ChildNodes.OfType<XmlElement>())
            {
                switch (string_elem.Name)
                {
                case "ButtonText":
                    retVal.ButtonText = GetLocalizedString(string_elem.InnerText);
                    break;
                case "CommandName":
                    retVal.CommandName = GetLocalizedString(string_elem.InnerText);
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// The XML text is used as a resource key. ResourceManager.GetString returns null for a
        /// missing key, so unknown or literal texts pass through unchanged.
        /// </summary>
        private static string GetLocalizedString(string str)
        {
            string temp = ToolbarBuilderResources.ResourceManager.GetString(str);
            if (!string.IsNullOrEmpty(temp))
            {
                return temp;
            }

            return str;
        }

        /// <summary>
        /// Builds an item list for each context menu. Within each group, buttons come first, then
        /// submenus, then placements, but the final order is set later by sorting.
        /// </summary>
        private static CommandBarManager CreateCommandBarManager(CommandBarRegistry ctx)
        {
            foreach (var contextMenu in ctx.ContextMenus)
            {
                IList<CommandBarItem> list = new List<CommandBarItem>();
                var groupIds = GatherGroups(contextMenu.Id, ctx);
                foreach (var groupId in groupIds)
                {
                    CreateCommandBarButtonsFromButtons(groupId, list, ctx);
                    CreateCommandBarMenuFromMenus(groupId, list, ctx);
                    CreateCommandBarButtonsFromCommandPlacements(groupId, list, ctx);
                }

                // The context menu's command id, built by the command resolver, is the key under
                // which its item list is stored.
                ctx.CommandBarContextMenus.Add(ctx.CommandResolver.GenerateCommandId(contextMenu.Id), list);
            }

            // The registry itself is returned as the manager.
            return ctx;
        }

        /// <summary>
        /// Builds a dropdown for a menu by the same group walk used for context menus. Because
        /// CreateCommandBarMenuFromMenus calls back into this method, menus nest to any depth.
        /// </summary>
        private static CommandBarDropDownItem CreateCommandBarMenu(CommandMenu menu, CommandBarRegistry ctx)
        {
            if (menu is null)
            {
                return null;
            }

            // Text from the string resolver comes first, looked up by the menu's string id. The
            // XML CommandName is the fallback.
            string commandName = ctx.StringResolver.GetString(menu.Id, StringType.CommandName);
            var retVal = new CommandBarDropDownItem(string.IsNullOrEmpty(commandName) ? menu.Strings.CommandName : commandName);
            var groupIds = GatherGroups(menu.Id, ctx);
            foreach (var groupId in groupIds)
            {
                CreateCommandBarButtonsFromButtons(groupId, retVal.Items, ctx);
                CreateCommandBarMenuFromMenus(groupId, retVal.Items, ctx);
                CreateCommandBarButtonsFromCommandPlacements(groupId, retVal.Items, ctx);
            }

            retVal.CommandId = ctx.CommandResolver.GenerateCommandId(menu.Id);
            retVal.Priority = menu.Priority;
            return retVal;
        }

        /// <summary>
        /// Scans every stored menu for those whose ParentId equals the group id, and stamps each
        /// one with the group's priority so separators can be placed later.
        /// </summary>
        private static void CreateCommandBarMenuFromMenus(GroupRef groupId, IList<CommandBarItem> itemList, CommandBarRegistry ctx)
        {
            var menus = ctx.Menus.Where(candidate => candidate.ParentId == groupId.Id);
            foreach (var menu in menus)
            {
                var cbMenu = CreateCommandBarMenu(menu, ctx);
                cbMenu.GroupPriority = groupId.Priority;
                itemList.Add(cbMenu);
            }
        }

        /// <summary>
        /// Buttons are found by comparing ParentId with the group id. A button whose parent is not
        /// a group gathered for some menu never appears.
        /// </summary>
        private static void CreateCommandBarButtonsFromButtons(GroupRef groupId, IList<CommandBarItem> itemList, CommandBarRegistry ctx)
        {
            var buttons = ctx.Buttons.Values.Where(candidate => candidate.ParentId == groupId.Id);
            foreach (var button in buttons)
            {
                var cbButton = CreateCommandBarButton(button, ctx);
                cbButton.GroupPriority = groupId.Priority;
                itemList.Add(cbButton);
            }
        }

        /// <summary>
        /// Builds one command item. Each property prefers a value from a resolver, and the command
        /// id is generated first because the text and image lookups use it.
        /// </summary>
        private static CommandBarNoneItem CreateCommandBarButton(CommandButton button, CommandBarRegistry ctx)
        {
            var retVal = new CommandBarNoneItem();
            retVal.CommandId = ctx.CommandResolver.GenerateCommandId(button.Id);
            string commandText = ctx.StringResolver.GetString(retVal.CommandId, StringType.ButtonText);
            if (string.IsNullOrEmpty(commandText))
            {
                retVal.Text = button.Strings.ButtonText;
            }
            else
            {
                retVal.Text = commandText;
            }

            // With no icon, or with an icon whose bitmap id is not positive, the image is looked
            // up by the command id.
            if (button.Icon.IsEmpty())
            {
                retVal.Image = ctx.ImageResolver.GetImage(retVal.CommandId);
            }
            else
            {
                int bitmapId = ctx.CommandResolver.FindBitmapId(button.Icon.Id);
                if (bitmapId > 0)
                {
                    retVal.Image = ctx.ImageResolver.GetImage(bitmapId);
                }
                else
                {
                    retVal.Image = ctx.ImageResolver.GetImage(retVal.CommandId);
                }
            }

            // A binding that parsed to Keys.None is treated as no shortcut.
            if (ctx.Keys.TryGetValue(button.Id, out Keys value) && value != Keys.None)
            {
                retVal.Shortcut = value;
            }

            retVal.Priority = button.Priority;
            return retVal;
        }

        /// <summary>
        /// Adds items for the placements listed under the container for this group id. Nothing is
        /// added when the tree has no node for that id.
        /// </summary>
        private static void CreateCommandBarButtonsFromCommandPlacements(GroupRef groupId, IList<CommandBarItem> itemList, CommandBarRegistry ctx)
        {
            var cpNode = ctx.CommandPlacements.Search(groupId.Id);
            if (cpNode is null)
            {
                return;
            }

            foreach (var cpTreeNode in cpNode.Nodes)
            {
                var cp = cpTreeNode.Value as CommandPlacement;
                if (cp is null)
                {
                    continue;
                }

                CommandBarItem cbItem;
                // Each placement id is resolved in this order: a button with that id, then a menu
                // with that id, and otherwise a plain item built from the id alone.
                if (ctx.Buttons.TryGetValue(cp.Id, out CommandButton button))
                {
                    cbItem = CreateCommandBarButton(button, ctx);
                }
                else
                {
                    var menu = ctx.Menus.FirstOrDefault(candidate => candidate.Id == cp.Id);
                    if (menu is object)
                    {
                        cbItem = CreateCommandBarMenu(menu, ctx);
                    }
                    else
                    {
                        // For the plain item, the text comes from GetText by its numeric command
                        // id, and the raw "guid:id" string is used when no text is known.
                        cbItem = new CommandBarNoneItem
                        {
                            CommandId = ctx.CommandResolver.GenerateCommandId(cp.Id)
                        };

                        cbItem.Text = GetText(cbItem.CommandId);
                        if (string.IsNullOrEmpty(cbItem.Text))
                        {
                            cbItem.Text = cp.Id;
                        }

                        cbItem.Image = ctx.ImageResolver.GetImage(cbItem.CommandId);
                    }
                }

                // The placement's own priority and the group's priority replace any priority the
                // button or menu carried, so the same command can be ordered differently in each
                // place it appears.
                cbItem.Priority = cp.Priority;
                cbItem.GroupPriority = groupId.Priority;
                // Only plain command items take a shortcut. A dropdown built from a placed menu
                // gets none.
                if (cbItem is CommandBarNoneItem item && ctx.Keys.TryGetValue(cp.Id, out Keys value) && value != Keys.None)
                {
                    item.Shortcut = value;
                }

                itemList.Add(cbItem);
            }
        }

        /// <summary>
        /// Each stored list is sorted by the items' own comparison, then gets separators. Dropdowns
        /// are sorted through the recursion in SortItems.
        /// </summary>
        private static void SortAndAdjustCommandBars(CommandBarRegistry ctx)
        {
            foreach (List<CommandBarItem> contextMenu in ctx.CommandBarContextMenus.Values)
            {
                // Sorting must come first, because SortItems inserts a separator only where
                // neighbouring items differ in GroupPriority.
                contextMenu.Sort();
                SortItems(contextMenu);
            }
        }

        /// <summary>
        /// Walks the list backwards, so a separator inserted at i + 1 shifts only items already
        /// visited. For example, group priorities [1, 1, 2] become [1, 1, separator, 2]. Nested
        /// dropdowns are sorted and separated first.
        /// </summary>
        private static void SortItems(IList<CommandBarItem> items)
        {
            // The value -1 means that no item has been seen yet, so the last item sets the
            // starting group without a separator being inserted.
            int groupPriority = -1;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                var menu = item as CommandBarDropDownItem;
                if (menu is object)
                {
                    menu.Items.Sort();
                    SortItems(menu.Items);
                }

                if (groupPriority == -1)
                {
                    groupPriority = item.GroupPriority;
                }
                else
                {
                    if (item.GroupPriority != groupPriority)
                    {
                        items.Insert(i + 1, new CommandBarSeparatorItem());
                        groupPriority = item.GroupPriority;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the groups under an id: the groups found by FindGroups, plus every placement
        /// listed under that id in the placement tree. Each placement is treated as a group id with
        /// its own priority.
        /// </summary>
        private static IEnumerable<GroupRef> GatherGroups(string id, CommandBarRegistry ctx)
        {
            var groups = ctx.FindGroups(id);
            var placementNode = ctx.CommandPlacements.Search(id);
            if (placementNode is object)
            {
                groups.AddRange(placementNode.Nodes.Select(node => node.Value).OfType<CommandPlacement>().Select(cp => new GroupRef(cp.Id, cp.Priority)));
            }

            return groups;
        }

        /// <summary>
        /// Maps the numeric part of a command id to a resource string. Any id not listed returns an
        /// empty string, and the caller then shows the placement id instead.
        /// </summary>
        private static string GetText(System.ComponentModel.Design.CommandID commandId)
        {
            switch (commandId.ID)
            {
            case 1:
                return Resources.LayoutToolbarAlignBottom;
            case 2:
                return Resources.LayoutToolbarAlignHorizCenters;
            case 3:
                return Resources.LayoutToolbarAlignLeft;
            case 4:
                return Resources.LayoutToolbarAlignRight;
            case 5:
                return Resources.LayoutToolbarAlignToGrid;
            case 6:
                return Resources.LayoutToolbarAlignTop;
            case 7:
                return Resources.LayoutToolbarAlignVertCenters;
            case 11:
                return Resources.LayoutToolbarBringToFront;
            case 12:
                return Resources.LayoutToolbarCenterHorizontally;
            case 13:
                return Resources.LayoutToolbarCenterVerically;
            case 21:
                return Resources.LayoutToolbarHorizSpaceConcatenate;
            case 22:
                return Resources.LayoutToolbarHorizSpaceDecrease;
            case 23:
                return Resources.LayoutToolbarHorizSpaceIncrease;
            case 24:
                return Resources.LayoutToolbarHorizSpaceMakeEqual;
            case 33:
                return Resources.LayoutToolbarSendToBack;
            case 35:
                return Resources.LayoutToolbarSizeToControl;
            case 36:
                return Resources.LayoutToolbarSizeToControlHeight;
            case 37:
                return Resources.LayoutToolbarSizeToControlWidth;
            case 39:
                return Resources.LayoutToolbarSizeToGrid;
            case 46:
                return Resources.LayoutToolbarVertSpaceConcatenate;
            case 47:
                return Resources.LayoutToolbarVertSpaceDecrease;
            case 48:
                return Resources.LayoutToolbarVertSpaceIncrease;
            case 49:
                return Resources.LayoutToolbarVertSpaceMakeEqual;
            case 51:
                return Resources.FormatToolbarBackColor;
            case 52:
                return Resources.FormatToolbarBold;
            case 15:
                return Resources.EditMenuCopy;
            case 16:
                return Resources.EditMenuCut;
            case 17:
                return Resources.EditMenuDelete;
            case 26:
                return Resources.EditMenuPaste;
            case 69:
                return Resources.FormatToolbarForeColor;
            case 70:
                return Resources.FormatToolbarItalic;
            case 71:
                return Resources.FormatToolbarJustifyCenter;
            case 73:
                return Resources.FormatToolbarJustifyLeft;
            case 74:
                return Resources.FormatToolbarJustifyRight;
            case 77:
                return Resources.FormatToolbarUnderline;
            case 103:
                return Resources.FormatMenuShowGrid;
            case 373:
                return CommonResources.ReportMenuFixedLayoutProperties;
            case 397:
                return Resources.ContextMenuProperties;
            default:
                return string.Empty;
            }
        }
    }
}
