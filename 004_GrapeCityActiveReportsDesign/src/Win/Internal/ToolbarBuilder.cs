/*
 * Turns an XML command table into context-menu item lists for a WinForms designer. CreateUI first
 * parses the XML into a CommandBarModel, which holds key bindings, menus, groups, buttons and a
 * tree of command placements. It then walks each context menu through its groups, putting buttons,
 * nested popup menus and placed commands into one flat item list per menu. Last, it sorts every
 * list and inserts separators wherever the group priority changes between neighbours. The model is
 * the shared state for the whole pass: the loaders fill it, and the builders read its definitions
 * and store the finished lists in CommandBarContextMenus. Parsing must finish before building, and
 * building before sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ImageResolver = GrapeCity.ActiveReports.Design.DdrDesigner.IImageResolver;
    using CommandResolver = GrapeCity.ActiveReports.Design.DdrDesigner.ICommandResolver;
    using StringResolver = GrapeCity.ActiveReports.Design.DdrDesigner.IStringResolver;
    using Resources = GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms.Resources;

    /// <summary>
    /// Holds no state of its own beyond what the static constructor sets up. Each CreateUI call
    /// builds a fresh CommandBarModel, so separate calls share no definitions or item lists.
    /// </summary>
    internal static class ToolbarBuilder
    {
        /// <summary>
        /// Display strings read from a Strings element. Either field stays null when its child
        /// element is absent; the builders then prefer resolver text and use these only as a
        /// fallback.
        /// </summary>
        internal struct CommandStrings
        {
            internal string ButtonText;
            internal string CommandName;
        }

        /// <summary>
        /// Icon given in the XML as a separate guid and id rather than one joined "guid:id" string.
        /// Only Id is later passed on, as the item's ImageId.
        /// </summary>
        internal struct IconReference
        {
            internal string Guid;
            internal string Id;
            /// <summary>
            /// True when either half is missing, so a half-specified icon counts as no icon at all
            /// and CreateCommandBarButton asks the image resolver for an image instead.
            /// </summary>
            internal bool IsEmpty()
            {
                return String.IsNullOrEmpty(Guid) || String.IsNullOrEmpty(Id);
            }
        }

        /// <summary>
        /// Names must match the XML type attribute exactly, because LoadMenus parses it
        /// case-sensitively. Of these values, only Context and Menu lead to stored menu
        /// definitions.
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
        /// Read-only record of one Menus entry. Id and ParentId are in the "guid:id" form built by
        /// the loaders, and ParentId ties the menu to the group it appears in.
        /// </summary>
        internal sealed class MenuDefinition
        {
            internal MenuDefinition(string id, string parentId, int priority, MenuType menuType, CommandStrings strings)
            {
                Id = id;
                ParentId = parentId;
                Priority = priority;
                MenuType = menuType;
                Strings = strings;
            }

            internal string Id { get; private set; }

            internal string ParentId { get; private set; }

            internal int Priority { get; private set; }

            internal MenuType MenuType { get; private set; }

            internal CommandStrings Strings { get; private set; }
        }

        /// <summary>
        /// Small group key passed to the item builders. Its Priority becomes the GroupPriority of
        /// every item created for the group, which later decides where separators are inserted.
        /// </summary>
        internal struct GroupReference
        {
            internal string Id;
            internal int Priority;
            internal GroupReference(string id, int priority)
            {
                Id = id;
                Priority = priority;
            }
        }

        /// <summary>
        /// Read-only record of one Buttons entry. It is matched to a group through ParentId, and it
        /// is also found by Id when a command placement refers to it.
        /// </summary>
        internal sealed class ButtonDefinition
        {
            internal ButtonDefinition(string id, string parentId, int priority, CommandStrings strings, IconReference icon)
            {
                Id = id;
                ParentId = parentId;
                Priority = priority;
                Strings = strings;
                Icon = icon;
            }

            internal string Id { get; private set; }

            internal string ParentId { get; private set; }

            internal int Priority { get; private set; }

            internal CommandStrings Strings { get; private set; }

            internal IconReference Icon { get; private set; }
        }

        /// <summary>
        /// Read-only record of one Groups entry; ParentId is the "guid:id" of the menu the group
        /// belongs to.
        /// </summary>
        [DebuggerDisplay("Group {Id}")]
        internal sealed class GroupDefinition
        {
            internal GroupDefinition(string id, string parentId, int priority)
            {
                Id = id;
                ParentId = parentId;
                Priority = priority;
            }

            internal string Id { get; private set; }

            internal string ParentId { get; private set; }

            internal int Priority { get; private set; }
        }

        /// <summary>
        /// Places an existing command, menu or group under another parent, so one definition can
        /// appear in more than one place. It is stored as the Value of a PlacementNode in the tree
        /// that LoadCommandPlacements builds.
        /// </summary>
        private sealed class CommandPlacement
        {
            private string _id;
            private string _parentId;
            private int _priority;

            internal CommandPlacement(string id, string parentId, int priority)
            {
                _id = id;
                _parentId = parentId;
                _priority = priority;
            }

            internal string Id { get { return _id; } }

            internal string ParentId { get { return _parentId; } }

            internal int Priority { get { return _priority; } }
        }

        /// <summary>
        /// Runs before any static member of the class is used. It hands both resource classes, the
        /// ones GetText and GetLocalizedString read from, to EmbeddedResourceManager.InjectTo.
        /// </summary>
        static ToolbarBuilder()
        {
            EmbeddedResourceManager.InjectTo(new[] { typeof(Resources),
                typeof(ToolbarBuilderResources) }
            );
        }

        /// <summary>
        /// The three steps must run in this order. Sorting walks the finished lists in
        /// CommandBarContextMenus, and separators are only placed correctly once every item of a
        /// menu is present. Malformed XML, or a bad priority or type attribute, throws out of the
        /// first step and no manager is returned.
        /// </summary>
        public static CommandBarManager CreateUI(string xml, ImageResolver imageResolver, CommandResolver commandResolver, StringResolver stringResolver)
        {
            var toolbarBuilderCotext = CreateToolbarBuilderContext(xml, imageResolver, commandResolver, stringResolver);

            var commandBarManager = CreateCommandBarManager(toolbarBuilderCotext);

            SortAndAdjustCommandBars(toolbarBuilderCotext);

            return commandBarManager;
        }

        /// <summary>
        /// Loads the XML and fills a new model section by section: key bindings, then menus, groups
        /// and buttons from the Commands element, then the command placement tree. Missing sections
        /// are skipped, so a partial table still yields a usable model.
        /// </summary>
        private static CommandBarModel CreateToolbarBuilderContext(string xml, ImageResolver imageResolver, CommandResolver commandResolver, StringResolver stringResolver)
        {
            XmlDocument doc = new XmlDocument();

            // With DTDs prohibited and no resolver set, the reader never expands entity
            // declarations or fetches external resources. A document that carries a DTD throws
            // XmlException instead of loading.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                doc.Load(reader);
            }

            // The three resolvers are stored on the model, so the builders can reach them through
            // the one context argument.
            var context = new CommandBarModel(imageResolver, commandResolver, stringResolver);
            // When there is no document element, a model with no definitions is returned and
            // CreateUI produces no context menus.
            XmlElement root = doc.DocumentElement;
            if (root == null)
                return context;

            // Elements are matched by local name only, so a namespace prefix or default namespace
            // on them does not matter. Key bindings are read before the Commands check below, so
            // they load even when Commands is absent.
            XmlNode keyBindings = root.SelectSingleNode("//*[local-name()='KeyBindings']");
            if (keyBindings != null)
            {
                LoadKeyBindings(keyBindings, context);
            }

            // Without a Commands element the method returns here. Menus, groups, buttons and
            // command placements are then all left unloaded, even if a CommandPlacements element
            // exists.
            XmlElement commands = root.SelectSingleNode("//*[local-name()='Commands']") as XmlElement;
            if (commands == null)
                return context;

            XmlNode menus = commands.SelectSingleNode("//*[local-name()='Menus']");
            if (menus != null)
            {
                // Menus are added straight to the model's lists, while groups and buttons are
                // built as separate lists and handed over through setters.
                LoadMenus(menus, context);
            }

            XmlNode groups = commands.SelectSingleNode("//*[local-name()='Groups']");
            if (groups != null)
            {
                context.SetGroups(LoadGroups(groups));
            }

            XmlNode buttons = commands.SelectSingleNode("//*[local-name()='Buttons']");
            if (buttons != null)
            {
                context.SetButtons(LoadButtons(buttons));
            }

            // The CommandPlacements element does not have to sit inside Commands. If it is absent,
            // this method does not set the model's placement tree at all.
            XmlNode commandPlacements = root.SelectSingleNode("//*[local-name()='CommandPlacements']");
            if (commandPlacements != null)
            {
                // A node that isn't an element arrives as null, and LoadCommandPlacements then
                // returns a tree holding only its root node.
                context.SetCommandPlacements(LoadCommandPlacements(commandPlacements as XmlElement));
            }

            return context;
        }

        /// <summary>
        /// Reads each child element as a menu. Its id and parent become "guid:id" strings, its
        /// priority is parsed as hexadecimal, and its Strings child is resolved through
        /// GetLocalizedString. An element missing guid or id still produces a menu, with an empty
        /// id, rather than being skipped.
        /// </summary>
        private static void LoadMenus(XmlNode menusNode, CommandBarModel context)
        {
            foreach (var menu in menusNode.ChildNodes.OfType<XmlElement>())
            {
                // Defaults for missing attributes: empty ids, priority 0 and type Menu. A menu
                // with no type attribute therefore lands in the Menus list.
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                MenuType menuType = MenuType.Menu;
                CommandStrings strings  = new CommandStrings();

                if (menu.HasAttribute("guid") && menu.HasAttribute("id"))
                {
                    // A guid "G" with an id "5" gives "G:5". Parents, groups, buttons, placements
                    // and key bindings are joined the same way, so these strings must match
                    // exactly for lookups to link up.
                    id = menu.GetAttribute("guid") + ":" + menu.GetAttribute("id");
                }
                if (menu.HasAttribute("priority"))
                {
                    // Priority is read as hexadecimal: "100" and "0x100" both give 256. A value
                    // that isn't valid hex throws FormatException.
                    priority = Convert.ToInt32(menu.GetAttribute("priority"), 16);
                }
                if (menu.HasAttribute("type"))
                {
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // that MenuType does not have.
                    menuType = (MenuType)System.Enum.Parse(typeof(MenuType), menu.GetAttribute("type"));
                }

                // Children are matched by local name, and unrecognised children are ignored. A
                // second Parent or Strings child overwrites the value taken from the first.
                foreach (XmlNode menuProperty in menu.ChildNodes)
                {
                    switch (menuProperty.LocalName)
                    {
                        case "Parent":
                            XmlElement parent = menuProperty as XmlElement;
                            if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                            {
                                parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                            }
                            break;
                        case "Strings":
                            // A Strings node that isn't an element reaches CreateCommandStrings as
                            // null and yields empty strings.
                            strings = CreateCommandStrings(menuProperty as XmlElement);
                            break;
                    }
                }

                var m = new MenuDefinition(id, parentId, priority, menuType, strings);
                // Only the Context and Menu types are stored; MenuController, Toolbar and the
                // other types are parsed and then dropped. Context menus are the roots that
                // CreateCommandBarManager builds, while entries in Menus are only reached as
                // submenus of some group or through a placement.
                switch (m.MenuType)
                {
                    case MenuType.Context:
                        context.ContextMenus.Add(m);
                        break;
                    case MenuType.Menu:
                        context.Menus.Add(m);
                        break;
                }
            }
        }

        /// <summary>
        /// Same attribute and child rules as LoadMenus, plus an optional Icon child. Every element
        /// becomes a button, even one whose id stays empty. The result is handed to the model's
        /// SetButtons.
        /// </summary>
        private static List<ButtonDefinition> LoadButtons(XmlNode buttonsNode)
        {
            var buttons = new List<ButtonDefinition>();

            // OfType skips comments, text and other non-element children of the Buttons node.
            foreach (var button in buttonsNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                CommandStrings strings = new CommandStrings();
                IconReference icon = new IconReference();

                if (button.HasAttribute("guid") && button.HasAttribute("id"))
                {
                    id = button.GetAttribute("guid") + ":" + button.GetAttribute("id");
                }
                if (button.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(button.GetAttribute("priority"), 16);
                }

                foreach (XmlNode buttonProperty in button.ChildNodes)
                {
                    switch (buttonProperty.LocalName)
                    {
                        case "Parent":
                            XmlElement parent = buttonProperty as XmlElement;
                            if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                            {
                                parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                            }
                            break;
                        case "Strings":
                            strings = CreateCommandStrings(buttonProperty as XmlElement);
                            break;
                        // The icon is set only when both guid and id are present; otherwise it
                        // stays empty and IsEmpty later sends the image lookup to the resolver.
                        case "Icon":
                            XmlElement iconE = buttonProperty as XmlElement;
                            if (iconE != null && iconE.HasAttribute("guid") && iconE.HasAttribute("id"))
                            {
                                icon.Guid = iconE.GetAttribute("guid");
                                icon.Id = iconE.GetAttribute("id");
                            }
                            break;
                    }
                }

                var b = new ButtonDefinition(id, parentId, priority, strings, icon);
                buttons.Add(b);
            }

            return buttons;
        }

        /// <summary>
        /// Reads each child element as a group with an id, a parent and a hex priority. The parent
        /// is what FindGroups later matches against a menu id.
        /// </summary>
        private static List<GroupDefinition> LoadGroups(XmlNode groupsNode)
        {
            var groups = new List<GroupDefinition>();

            foreach (var group in groupsNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                bool hasE = group.HasAttribute("guid");
                bool hasId = group.HasAttribute("id");
                // The id is built with the same "guid:id" rule as menus; a group lacking either
                // attribute gets an empty id.
                id = hasE && hasId ? group.GetAttribute("guid") + ":" + group.GetAttribute("id") : string.Empty;
                // A missing priority is 0; "A" gives 10, and an invalid hex string throws
                // FormatException.
                int priority = group.HasAttribute("priority") ? Convert.ToInt32(group.GetAttribute("priority"), 16) : 0;

                // Only Parent is read from a group's children. A group produces no item of its
                // own; its priority is used only as the GroupPriority of its members.
                foreach (XmlNode groupProperty in group.ChildNodes)
                {
                    if (groupProperty.LocalName == "Parent")
                    {
                        XmlElement parent = groupProperty as XmlElement;
                        if (parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                        {
                            parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                        }
                    }
                }

                var g = new GroupDefinition(id, parentId, priority);
                groups.Add(g);
            }

            return groups;
        }

        /// <summary>
        /// Maps each binding's "guid:id" to a Keys value, using only the first key and modifier
        /// attributes (key1 and mod1). The resulting map is what the builders consult when setting
        /// shortcuts.
        /// </summary>
        private static void LoadKeyBindings(XmlNode keyBindingsNode, CommandBarModel context)
        {
            foreach (var keyBinding in keyBindingsNode.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                if (keyBinding.HasAttribute("guid"))
                {
                    if (keyBinding.HasAttribute("id"))
                    {
                        id = keyBinding.GetAttribute("guid") + ":" + keyBinding.GetAttribute("id");
                    }
                }

                // Bindings without both guid and id cannot be matched to any command, so they are
                // skipped.
                if (String.IsNullOrEmpty(id))
                    continue;
                string key = string.Empty;
                string mod = string.Empty;
                if (keyBinding.HasAttribute("key1"))
                {
                    key = keyBinding.GetAttribute("key1");
                }
                if (keyBinding.HasAttribute("mod1"))
                {
                    mod = keyBinding.GetAttribute("mod1");
                }

                // An unusable key string still gives 0 (Keys.None), and that value is stored. The
                // item builders skip None when they apply shortcuts.
                var keys = CreateKeys(key, mod);
                context.Keys.Add(id, keys);
            }
        }

        /// <summary>
        /// Turns a key string and a modifier string into a Keys value. Hexadecimal text is taken as
        /// the key code, a "VK_" name or a single character is parsed by name, and any other longer
        /// text must be all digits and is read as a decimal code. Modifiers are then OR-ed in.
        /// </summary>
        private static Keys CreateKeys(string key, string mod)
        {
            // An empty key returns 0 even when a modifier is given; modifiers are never applied
            // without a key.
            if (string.IsNullOrEmpty(key))
                return 0;
            // -1 means no numeric code was found, which sends the key to Enum.Parse by name
            // further down.
            int keyCode = -1;
            // A hex code is taken as the virtual-key code itself: "0x41" gives 65, which is
            // Keys.A.
            if (key.StartsWith("0x") || key.StartsWith("0X"))
                keyCode = Convert.ToInt32(key, 16);
            else if(key.StartsWith("VK_"))
            {
                // The prefix is dropped and the rest is parsed as a Keys name: "VK_F5" gives
                // Keys.F5. A name that Keys does not have makes Enum.Parse throw
                // ArgumentException.
                key = key.Substring(3);
            }
            else if(key.Length > 1)
            {
                // Any non-digit character clears the flag. "112" then gives code 112, which is
                // Keys.F1, while a name such as "Delete" returns 0 and so binds nothing.
                bool isNumeric = true;
                foreach (var c in key.Where(c => !Char.IsDigit(c)))
                {
                    isNumeric = false;
                }
                if (isNumeric)
                    keyCode = Convert.ToInt32(key);
                else
                    return 0;
            }

            Keys keys;
            // Single-character keys reach the name parse below: "a" or "A" gives Keys.A, because
            // the parse ignores case.
            if (keyCode != -1)
                keys = (Keys)keyCode;
            else
                keys = (Keys)Enum.Parse(typeof(Keys), key, true);
            // Modifiers are found by substring, so single capital letters are enough and can be
            // combined: "CS" gives Control|Shift, and "Alt" gives Alt. A capital A, S or C
            // anywhere in the string counts, and lower-case letters alone do not.
            if (!string.IsNullOrEmpty(mod))
            {
                if (mod.IndexOf("A") != -1 || mod.IndexOf("ALT") != -1 || mod.IndexOf("Alt") != -1)
                    keys = keys | Keys.Alt;
                if (mod.IndexOf("S") != -1 || mod.IndexOf("SHIFT") != -1 || mod.IndexOf("Shift") != -1)
                    keys = keys | Keys.Shift;
                if (mod.IndexOf("C") != -1 || mod.IndexOf("CONTROL") != -1 || mod.IndexOf("Control") != -1)
                    keys = keys | Keys.Control;
            }
            return keys;
        }

        /// <summary>
        /// Builds a tree under a node named "root". Each parent id gets one node, and each
        /// placement becomes a child of its parent's node, carrying the CommandPlacement as its
        /// value. The builders later look up a group or menu id in this tree and treat the children
        /// they find as placed items.
        /// </summary>
        private static PlacementNode LoadCommandPlacements(XmlElement commandPlacementsElement)
        {
            var commandPlacementRoot = new PlacementNode("root");
            // A null element yields a tree that holds only the root node, so later Search calls
            // find nothing.
            if (commandPlacementsElement == null)
                return commandPlacementRoot;

            foreach (var commandPlacement in commandPlacementsElement.ChildNodes.OfType<XmlElement>())
            {
                string id = string.Empty;
                string parentId = string.Empty;
                int priority = 0;
                // Same "guid:id", hex-priority and Parent rules as the other loaders; a placement
                // with no parent gets an empty parent id.
                if(commandPlacement.HasAttribute("guid") && commandPlacement.HasAttribute("id"))
                {
                    id = commandPlacement.GetAttribute("guid") + ":" + commandPlacement.GetAttribute("id");
                }
                if(commandPlacement.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(commandPlacement.GetAttribute("priority"), 16);
                }

                foreach(XmlNode commandPlacementProperty in commandPlacement.ChildNodes)
                {
                    if(commandPlacementProperty.LocalName == "Parent")
                    {
                        XmlElement parent = commandPlacementProperty as XmlElement;
                        if(parent != null && parent.HasAttribute("guid") && parent.HasAttribute("id"))
                        {
                            parentId = parent.GetAttribute("guid") + ":" + parent.GetAttribute("id");
                        }
                    }
                }

                var cp = new CommandPlacement(id, parentId, priority);
                // The placement's parent may already be in the tree, either from an earlier
                // placement with the same parent or as an earlier placement's own node.
                var node = commandPlacementRoot.Search(cp.ParentId);
                if (node == null)
                {
                    // A parent not yet in the tree gets a plain node directly under root. It holds
                    // no placement, and later Search calls for the same parent id can find it.
                    node = new PlacementNode(cp.ParentId);
                    commandPlacementRoot.Nodes.Add(node);
                }
                // The child node keeps its parent node and the placement itself. Its id is the
                // placement's id, so a later placement can use this command as its parent.
                node.Nodes.Add(new PlacementNode(cp.Id, node, cp));
            }

            return commandPlacementRoot;
        }

        /// <summary>
        /// Returns empty strings for a null element. Otherwise it takes ButtonText and CommandName
        /// from the element's children, passing each through GetLocalizedString.
        /// </summary>
        private static CommandStrings CreateCommandStrings(XmlElement commandStringsElement)
        {
            var ms = new CommandStrings { };
            if (commandStringsElement == null)
                return ms;

            // Matching is on the element's Name. Children with other names are ignored, and a
            // repeated name overwrites the earlier value.
            foreach (var property in commandStringsElement.ChildNodes.OfType<XmlElement>())
            {
                switch (property.Name)
                {
                    case "ButtonText":
                        ms.ButtonText = GetLocalizedString(property.InnerText);
                        break;
                    case "CommandName":
                        ms.CommandName = GetLocalizedString(property.InnerText);
                        break;
                }
            }

            return ms;
        }

        /// <summary>
        /// Translates a resource key named in the XML into the text of the matching
        /// ToolbarBuilderResources property. Matching is exact and case-sensitive, and the
        /// ResourceKey_ and ResourcesKey_ spellings are distinct cases that each map to their own
        /// property.
        /// </summary>
        private static string GetLocalizedString(string name)
        {
            switch (name)
            {
                case "ResourceKey_AddColumn": return ToolbarBuilderResources.ResourceKey_AddColumn;
                case "ResourceKey_ChartType": return ToolbarBuilderResources.ResourceKey_ChartType;
                case "ResourceKey_ChartData": return ToolbarBuilderResources.ResourceKey_ChartData;
                case "ResourceKey_EditGroup": return ToolbarBuilderResources.ResourceKey_EditGroup;
                case "ResourceKey_NoBorders": return ToolbarBuilderResources.ResourceKey_NoBorders;
                case "ResourceKey_TopBorder": return ToolbarBuilderResources.ResourceKey_TopBorder;
                case "ResourceKey_TableCell": return ToolbarBuilderResources.ResourceKey_TableCell;
                case "ResourceKey_Alignment": return ToolbarBuilderResources.ResourceKey_Alignment;
                case "ResourceKey_FixedPage": return ToolbarBuilderResources.ResourceKey_FixedPage;
                case "ResourceKey_MapLayers": return ToolbarBuilderResources.ResourceKey_MapLayers;
                case "ResourcesKey_Designer": return ToolbarBuilderResources.ResourcesKey_Designer;

                case "ResourceKey_AddColumnGroup": return ToolbarBuilderResources.ResourceKey_AddColumnGroup;
                case "ResourceKey_InsertRowGroup": return ToolbarBuilderResources.ResourceKey_InsertRowGroup;
                case "ResourceKey_SparklineGraph": return ToolbarBuilderResources.ResourceKey_SparklineGraph;
                case "ResourceKey_ChartType_Area": return ToolbarBuilderResources.ResourceKey_ChartType_Area;
                case "ResourceKey_ChartType_Kagi": return ToolbarBuilderResources.ResourceKey_ChartType_Kagi;
                case "ResourceKey_ChartType_Line": return ToolbarBuilderResources.ResourceKey_ChartType_Line;
                case "ResourceKey_InsertRowAbove": return ToolbarBuilderResources.ResourceKey_InsertRowAbove;
                case "ResourceKey_InsertRowBelow": return ToolbarBuilderResources.ResourceKey_InsertRowBelow;
                case "ResourceKey_OutsideBorders": return ToolbarBuilderResources.ResourceKey_OutsideBorders;
                case "ResourcesKey_100StackedBar": return ToolbarBuilderResources.ResourcesKey_100StackedBar;
                case "ResourceKey_ReportsDefault": return ToolbarBuilderResources.ResourceKey_ReportsDefault;
                case "ResourceKey_DvChartPointer": return ToolbarBuilderResources.ResourceKey_DvChartPointer;
                case "ResourcesKey_AddPointLayer": return ToolbarBuilderResources.ResourcesKey_AddPointLayer;
                case "ResourcesKey_SimpleScatter": return ToolbarBuilderResources.ResourcesKey_SimpleScatter;
                case "ResourcesKey_StackedColumn": return ToolbarBuilderResources.ResourcesKey_StackedColumn;

                case "ResourceKey_AddColumns": return ToolbarBuilderResources.ResourceKey_AddColumns;
                case "ResourceKey_AllBorders": return ToolbarBuilderResources.ResourceKey_AllBorders;
                case "ResourceKey_DeleteRows": return ToolbarBuilderResources.ResourceKey_DeleteRows;
                case "ResourceKey_Expression": return ToolbarBuilderResources.ResourceKey_Expression;
                case "ResourceKey_MatrixCell": return ToolbarBuilderResources.ResourceKey_MatrixCell;
                case "ResourceKey_LeftBorder": return ToolbarBuilderResources.ResourceKey_LeftBorder;
                case "ResourceKey_MergeCells": return ToolbarBuilderResources.ResourceKey_MergeCells;
                case "ResourceKey_SplitCells": return ToolbarBuilderResources.ResourceKey_SplitCells;
                case "ResourceKey_BandedList": return ToolbarBuilderResources.ResourceKey_BandedList;
                case "ResourcesKey_LayerData": return ToolbarBuilderResources.ResourcesKey_LayerData;
                case "ResourcesKey_SimpleBar": return ToolbarBuilderResources.ResourcesKey_SimpleBar;
                case "ResourcesKey_SimplePie": return ToolbarBuilderResources.ResourcesKey_SimplePie;
                case "ResourcesKey_ZoomValue": return ToolbarBuilderResources.ResourcesKey_ZoomValue;
                case "ResourcesKey_Duplicate": return ToolbarBuilderResources.ResourcesKey_Duplicate;

                case "ResourceKey_AddRow": return ToolbarBuilderResources.ResourceKey_AddRow;
                case "ResourceKey_Matrix": return ToolbarBuilderResources.ResourceKey_Matrix;
                case "ResourcesKey_Reset": return ToolbarBuilderResources.ResourcesKey_Reset;
                case "ResourcesKey_Renko": return ToolbarBuilderResources.ResourcesKey_Renko;
                case "ResourceKey_Report": return ToolbarBuilderResources.ResourceKey_Report;
                case "ResourcesKey_Gantt": return ToolbarBuilderResources.ResourcesKey_Gantt;
                case "ResourcesKey_Plain": return ToolbarBuilderResources.ResourcesKey_Plain;

                case "ResourceKey_AddRowGroup": return ToolbarBuilderResources.ResourceKey_AddRowGroup;
                case "ResourceKey_InsertGroup": return ToolbarBuilderResources.ResourceKey_InsertGroup;
                case "ResourceKey_BulletGraph": return ToolbarBuilderResources.ResourceKey_BulletGraph;
                case "ResourcesKey_SmoothLine": return ToolbarBuilderResources.ResourcesKey_SmoothLine;
                case "ResourceKey_RightBorder": return ToolbarBuilderResources.ResourceKey_RightBorder;
                case "ResourceKey_TableFooter": return ToolbarBuilderResources.ResourceKey_TableFooter;
                case "ResourcesKey_PageFooter": return ToolbarBuilderResources.ResourcesKey_PageFooter;
                case "ResourceKey_TableHeader": return ToolbarBuilderResources.ResourceKey_TableHeader;
                case "ResourcesKey_PageHeader": return ToolbarBuilderResources.ResourcesKey_PageHeader;
                case "ResourceKey_TableColumn": return ToolbarBuilderResources.ResourceKey_TableColumn;
                case "ResourceKey_ChartSeries": return ToolbarBuilderResources.ResourceKey_ChartSeries;
                case "ResourceKey_DvChartSize": return ToolbarBuilderResources.ResourceKey_DvChartSize;
                case "ResourceKey_DvChartText": return ToolbarBuilderResources.ResourceKey_DvChartText;
                case "ResourceKey_Tablix_Body": return ToolbarBuilderResources.ResourceKey_Tablix_Body;
                case "ResourceKey_Tablix_Left": return ToolbarBuilderResources.ResourceKey_Tablix_Left;
                case "ResourcesKey_ActualSize": return ToolbarBuilderResources.ResourcesKey_ActualSize;
                case "ResourcesKey_EmbedTiles": return ToolbarBuilderResources.ResourcesKey_EmbedTiles;
                case "ResourcesKey_SimpleArea": return ToolbarBuilderResources.ResourcesKey_SimpleArea;
                case "ResourcesKey_SimpleLine": return ToolbarBuilderResources.ResourcesKey_SimpleLine;
                case "ResourcesKey_StackedBar": return ToolbarBuilderResources.ResourcesKey_StackedBar;

                case "ResourceKey_BottomBorder": return ToolbarBuilderResources.ResourceKey_BottomBorder;
                case "ResourceKey_DataExplorer": return ToolbarBuilderResources.ResourceKey_DataExplorer;
                case "ResourceKey_DeleteGroups": return ToolbarBuilderResources.ResourceKey_DeleteGroups;
                case "ResourceKey_TableDetails": return ToolbarBuilderResources.ResourceKey_TableDetails;
                case "ResourceKey_DvChartColor": return ToolbarBuilderResources.ResourceKey_DvChartColor;
                case "ResourcesKey_BorderColor": return ToolbarBuilderResources.ResourcesKey_BorderColor;
                case "ResourceKey_DvChartShape": return ToolbarBuilderResources.ResourceKey_DvChartShape;
                case "ResourcesKey_BorderStyle": return ToolbarBuilderResources.ResourcesKey_BorderStyle;
                case "ResourceKey_Tablix_Above": return ToolbarBuilderResources.ResourceKey_Tablix_Above;
                case "ResourceKey_Tablix_Below": return ToolbarBuilderResources.ResourceKey_Tablix_Below;
                case "ResourceKey_Tablix_Right": return ToolbarBuilderResources.ResourceKey_Tablix_Right;
                case "ResourcesKey_Chart_XAxis": return ToolbarBuilderResources.ResourcesKey_Chart_XAxis;
                case "ResourcesKey_Chart_YAxis": return ToolbarBuilderResources.ResourcesKey_Chart_YAxis;
                case "ResourcesKey_StackedArea": return ToolbarBuilderResources.ResourcesKey_StackedArea;
                case "ResourcesKey_BorderWidth": return ToolbarBuilderResources.ResourcesKey_BorderWidth;
                case "ResourcesKey_Candlestick": return ToolbarBuilderResources.ResourcesKey_Candlestick;
                case "ResourcesKey_ExplodedPie": return ToolbarBuilderResources.ResourcesKey_ExplodedPie;

                case "ResourceKey_ChartType_Bar": return ToolbarBuilderResources.ResourceKey_ChartType_Bar;
                case "ResourceKey_ChartType_Pie": return ToolbarBuilderResources.ResourceKey_ChartType_Pie;
                case "ResourceKey_DeleteColumns": return ToolbarBuilderResources.ResourceKey_DeleteColumns;
                case "ResourceKey_DvChartDetail": return ToolbarBuilderResources.ResourceKey_DvChartDetail;
                case "ResourceKey_DvChartValues": return ToolbarBuilderResources.ResourceKey_DvChartValues;
                case "ResourceKey_TableContCell": return ToolbarBuilderResources.ResourceKey_TableContCell;
                case "ResourceKey_Tablix_Corner": return ToolbarBuilderResources.ResourceKey_Tablix_Corner;
                case "ResourcesKey_SimpleColumn": return ToolbarBuilderResources.ResourcesKey_SimpleColumn;
                case "ResourcesKey_AddLineLayer": return ToolbarBuilderResources.ResourcesKey_AddLineLayer;
                case "ResourcesKey_AddTileLayer": return ToolbarBuilderResources.ResourcesKey_AddTileLayer;
                case "ResourceKey_ReportsLayout": return ToolbarBuilderResources.ResourceKey_ReportsLayout;
                case "ResourcesKey_HighLowClose": return ToolbarBuilderResources.ResourcesKey_HighLowClose;
                case "ResourcesKey_ScatterLines": return ToolbarBuilderResources.ResourcesKey_ScatterLines;

                case "ResourceKey_ChartType_Bubble": return ToolbarBuilderResources.ResourceKey_ChartType_Bubble;
                case "ResourceKey_ChartType_Column": return ToolbarBuilderResources.ResourceKey_ChartType_Column;
                case "ResourceKey_ChartType_Funnel": return ToolbarBuilderResources.ResourceKey_ChartType_Funnel;
                case "ResourcesKey_DVChart_Bar_Bar": return ToolbarBuilderResources.ResourcesKey_DVChart_Bar_Bar;
                case "ResourceKey_Tablix_DeleteRow": return ToolbarBuilderResources.ResourceKey_Tablix_DeleteRow;
                case "ResourceKey_Tablix_EditGroup": return ToolbarBuilderResources.ResourceKey_Tablix_EditGroup;
                case "ResourceKey_Tablix_InsertRow": return ToolbarBuilderResources.ResourceKey_Tablix_InsertRow;
                case "ResourcesKey_AddPolygonLayer": return ToolbarBuilderResources.ResourcesKey_AddPolygonLayer;
                case "ResourcesKey_Chart_ChartData": return ToolbarBuilderResources.ResourcesKey_Chart_ChartData;
                case "ResourcesKey_Bullet_Vertical": return ToolbarBuilderResources.ResourcesKey_Bullet_Vertical;

                case "ResourceKey_ChartType_DotPlot": return ToolbarBuilderResources.ResourceKey_ChartType_DotPlot;
                case "ResourceKey_ChartType_Pyramid": return ToolbarBuilderResources.ResourceKey_ChartType_Pyramid;
                case "ResourceKey_ChartType_Scatter": return ToolbarBuilderResources.ResourceKey_ChartType_Scatter;
                case "ResourcesKey_EmbedSpatialData": return ToolbarBuilderResources.ResourcesKey_EmbedSpatialData;
                case "ResourceKey_InsertColumnGroup": return ToolbarBuilderResources.ResourceKey_InsertColumnGroup;
                case "ResourcesKey_100StackedColumn": return ToolbarBuilderResources.ResourcesKey_100StackedColumn;
                case "ResourceKey_DVChart_Line_Line": return ToolbarBuilderResources.ResourceKey_DVChart_Line_Line;
                case "ResourceKey_DVChart_Area_Area": return ToolbarBuilderResources.ResourceKey_DVChart_Area_Area;
                case "ResourceKey_DVChart_Range_Bar": return ToolbarBuilderResources.ResourceKey_DVChart_Range_Bar;
                case "ResourcesKey_Bullet_EditRange": return ToolbarBuilderResources.ResourcesKey_Bullet_EditRange;
                case "ResourceKey_MatrixGroupHeader": return ToolbarBuilderResources.ResourceKey_MatrixGroupHeader;
                case "ResourceKey_MatrixStaticGroup": return ToolbarBuilderResources.ResourceKey_MatrixStaticGroup;
                case "ResourceKey_Tablix_Header_Row": return ToolbarBuilderResources.ResourceKey_Tablix_Header_Row;
                case "ResourceKey_Tablix_MergeCells": return ToolbarBuilderResources.ResourceKey_Tablix_MergeCells;
                case "ResourceKey_Tablix_SplitCells": return ToolbarBuilderResources.ResourceKey_Tablix_SplitCells;
                case "ResourcesKey_InsertColumnLeft": return ToolbarBuilderResources.ResourcesKey_InsertColumnLeft;
                case "ResourcesKey_ShowCenterPoints": return ToolbarBuilderResources.ResourcesKey_ShowCenterPoints;
                case "ResourceKey_ReportsFormatting": return ToolbarBuilderResources.ResourceKey_ReportsFormatting;
                case "ResourcesKey_ExplodedDoughnut": return ToolbarBuilderResources.ResourcesKey_ExplodedDoughnut;
                case "ResourcesKey_OpenHighLowClose": return ToolbarBuilderResources.ResourcesKey_OpenHighLowClose;
                case "ResourcesKey_ReportParameters": return ToolbarBuilderResources.ResourcesKey_ReportParameters;
                case "ResourcesKey_ReportProperties": return ToolbarBuilderResources.ResourcesKey_ReportProperties;

                case "ResourceKey_ChartType_Doughnut": return ToolbarBuilderResources.ResourceKey_ChartType_Doughnut;
                case "ResourceKey_Bullet_Orientation": return ToolbarBuilderResources.ResourceKey_Bullet_Orientation;
                case "ResourceKey_DVChart_Radar_Area": return ToolbarBuilderResources.ResourceKey_DVChart_Radar_Area;
                case "ResourceKey_DVChart_Radar_Line": return ToolbarBuilderResources.ResourceKey_DVChart_Radar_Line;
                case "ResourceKey_DVChart_Range_Area": return ToolbarBuilderResources.ResourceKey_DVChart_Range_Area;
                case "ResourceKey_Tablix_DeleteGroup": return ToolbarBuilderResources.ResourceKey_Tablix_DeleteGroup;
                case "ResourceKey_DvChartCustomLabel": return ToolbarBuilderResources.ResourceKey_DvChartCustomLabel;
                case "ResourceKey_List_Header_Column": return ToolbarBuilderResources.ResourceKey_List_Header_Column;
                case "ResourceKey_Tablix_GroupColumn": return ToolbarBuilderResources.ResourceKey_Tablix_GroupColumn;
                case "ResourceKey_Tablix_AddColGroup": return ToolbarBuilderResources.ResourceKey_Tablix_AddColGroup;
                case "ResourceKey_Tablix_AddRowGroup": return ToolbarBuilderResources.ResourceKey_Tablix_AddRowGroup;
                case "ResourcesKey_Chart_ChartLegend": return ToolbarBuilderResources.ResourcesKey_Chart_ChartLegend;
                case "ResourcesKey_InsertColumnRight": return ToolbarBuilderResources.ResourcesKey_InsertColumnRight;
                case "ResourcesKey_Sparkline_Columns": return ToolbarBuilderResources.ResourcesKey_Sparkline_Columns;
                case "ResourcesKey_BandedList_Footer": return ToolbarBuilderResources.ResourcesKey_BandedList_Footer;
                case "ResourcesKey_BandedList_Header": return ToolbarBuilderResources.ResourcesKey_BandedList_Header;
                case "ResourcesKey_Bullet_Horizontal": return ToolbarBuilderResources.ResourcesKey_Bullet_Horizontal;
                case "ResourcesKey_Calendar_EditData": return ToolbarBuilderResources.ResourcesKey_Calendar_EditData;

                case "ResourceKey_ChartType_Gantt": return ToolbarBuilderResources.ResourceKey_ChartType_Gantt;
                case "ResourceKey_ChartType_Renko": return ToolbarBuilderResources.ResourceKey_ChartType_Renko;
                case "ResourceKey_ChartType_Stock": return ToolbarBuilderResources.ResourceKey_ChartType_Stock;
                case "ResourcesKey_100StackedArea": return ToolbarBuilderResources.ResourcesKey_100StackedArea;
                case "ResourceKey_DVChart_Pie_Pie": return ToolbarBuilderResources.ResourceKey_DVChart_Pie_Pie;
                case "ResourceKey_ChartCategories": return ToolbarBuilderResources.ResourceKey_ChartCategories;
                case "ResourcesKey_PropertyDialog": return ToolbarBuilderResources.ResourcesKey_PropertyDialog;
                case "ResourceKey_DvChartCategory": return ToolbarBuilderResources.ResourceKey_DvChartCategory;
                case "ResourceKey_List_Header_Row": return ToolbarBuilderResources.ResourceKey_List_Header_Row;
                case "ResourceKey_MatrixDynaGroup": return ToolbarBuilderResources.ResourceKey_MatrixDynaGroup;
                case "ResourceKey_TableMergedCell": return ToolbarBuilderResources.ResourceKey_TableMergedCell;
                case "ResourceKey_Tablix_AddGroup": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroup;
                case "ResourceKey_Tablix_AddTotal": return ToolbarBuilderResources.ResourceKey_Tablix_AddTotal;
                case "ResourceKey_Tablix_GroupRow": return ToolbarBuilderResources.ResourceKey_Tablix_GroupRow;
                case "ResourcesKey_InsertRowAbove": return ToolbarBuilderResources.ResourcesKey_InsertRowAbove;
                case "ResourcesKey_InsertRowBelow": return ToolbarBuilderResources.ResourcesKey_InsertRowBelow;
                case "ResourcesKey_SimpleDoughnut": return ToolbarBuilderResources.ResourcesKey_SimpleDoughnut;
                case "ResourcesKey_Sparkline_Area": return ToolbarBuilderResources.ResourcesKey_Sparkline_Area;
                case "ResourcesKey_Sparkline_Line": return ToolbarBuilderResources.ResourcesKey_Sparkline_Line;
                case "ResourcesKey_ThreeLineBreak": return ToolbarBuilderResources.ResourcesKey_ThreeLineBreak;
                case "ResourcesKey_EmbeddedImages": return ToolbarBuilderResources.ResourcesKey_EmbeddedImages;
                case "ResourcesKey_PointAndFigure": return ToolbarBuilderResources.ResourcesKey_PointAndFigure;

                case "ResourceKey_ChartType_PointandFigure": return ToolbarBuilderResources.ResourceKey_ChartType_PointandFigure;
                case "ResourceKey_ChartType_ThreeLineBreak": return ToolbarBuilderResources.ResourceKey_ChartType_ThreeLineBreak;
                case "ResourceKey_DVChart_PlotTemplate_Bar": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Bar;
                case "ResourceKey_DVChart_PlotTemplate_Pie": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Pie;
                case "ResourcesKey_Sparkline_SparklineType": return ToolbarBuilderResources.ResourcesKey_Sparkline_SparklineType;
                case "ResourceKey_DVChart_Area_StackedArea": return ToolbarBuilderResources.ResourceKey_DVChart_Area_StackedArea;
                case "ResourceKey_Tablix_DistributeColumns": return ToolbarBuilderResources.ResourceKey_Tablix_DistributeColumns;
                case "ResourceKey_Tablix_InsideGroup_Above": return ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Above;
                case "ResourceKey_Tablix_InsideGroup_Below": return ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Below;
                case "ResourceKey_Tablix_InsideGroup_Right": return ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Right;
                case "ResourceKey_Tablix_OutsideGroup_Left": return ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Left;
                case "ResourcesKey_EmbedVisibleSpatialData": return ToolbarBuilderResources.ResourcesKey_EmbedVisibleSpatialData;

                case "ResourceKey_InsertColumnToTheLeft": return ToolbarBuilderResources.ResourceKey_InsertColumnToTheLeft;
                case "ResourcesKey_BandedList_EditGroup": return ToolbarBuilderResources.ResourcesKey_BandedList_EditGroup;
                case "ResourceKey_DVChart_Radar_Scatter": return ToolbarBuilderResources.ResourceKey_DVChart_Radar_Scatter;
                case "ResourceKey_Tablix_AddGroupBefore": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupBefore;
                case "ResourceKey_Tablix_AddGroupParent": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupParent;
                case "ResourceKey_Tablix_AddTotalBefore": return ToolbarBuilderResources.ResourceKey_Tablix_AddTotalBefore;
                case "ResourceKey_Tablix_DistributeRows": return ToolbarBuilderResources.ResourceKey_Tablix_DistributeRows;
                case "ResourcesKey_Sparkline_StackedBar": return ToolbarBuilderResources.ResourcesKey_Sparkline_StackedBar;
                case "ResourcesKey_DuplicateCurrentPage": return ToolbarBuilderResources.ResourcesKey_DuplicateCurrentPage;

                case "ResourceKey_InsertColumnToTheRight": return ToolbarBuilderResources.ResourceKey_InsertColumnToTheRight;
                case "ResourcesKey_DVChart_Column_Column": return ToolbarBuilderResources.ResourcesKey_DVChart_Column_Column;
                case "ResourcesKey_CenterPointProperties": return ToolbarBuilderResources.ResourcesKey_CenterPointProperties;
                case "ResourcesKey_Chart_ChartAppearance": return ToolbarBuilderResources.ResourcesKey_Chart_ChartAppearance;
                case "ResourcesKey_DVChart_Spiral_Spiral": return ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_Spiral;

                case "ResourceKey_Table_DistributeColumns": return ToolbarBuilderResources.ResourceKey_Table_DistributeColumns;
                case "ResourcesKey_BandedList_DeleteGroup": return ToolbarBuilderResources.ResourcesKey_BandedList_DeleteGroup;
                case "ResourcesKey_DVChart_Bar_StackedBar": return ToolbarBuilderResources.ResourcesKey_DVChart_Bar_StackedBar;
                case "ResourceKey_DVChart_Line_SmoothLine": return ToolbarBuilderResources.ResourceKey_DVChart_Line_SmoothLine;
                case "ResourceKey_Tablix_Hierarchy_Column": return ToolbarBuilderResources.ResourceKey_Tablix_Hierarchy_Column;
                case "ResourceKey_Tablix_InsideGroup_Left": return ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Left;
                case "ResourcesKey_BandedList_InsertGroup": return ToolbarBuilderResources.ResourcesKey_BandedList_InsertGroup;

                case "ResourceKey_Table_DistributeRows": return ToolbarBuilderResources.ResourceKey_Table_DistributeRows;
                case "ResourceKey_DVChart_PlotTemplate": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate;
                case "ResourceKey_DVChart_Pie_Doughnut": return ToolbarBuilderResources.ResourceKey_DVChart_Pie_Doughnut;
                case "ResourceKey_DVChart_Radar_Bubble": return ToolbarBuilderResources.ResourceKey_DVChart_Radar_Bubble;
                case "ResourceKey_DVChart_Range_Column": return ToolbarBuilderResources.ResourceKey_DVChart_Range_Column;
                case "ResourceKey_Tablix_Header_Column": return ToolbarBuilderResources.ResourceKey_Tablix_Header_Column;
                case "ResourceKey_Tablix_AddGroupAfter": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupAfter;
                case "ResourceKey_Tablix_AddTotalAfter": return ToolbarBuilderResources.ResourceKey_Tablix_AddTotalAfter;
                case "ResourceKey_Tablix_AddGroupChild": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupChild;
                case "ResourceKey_Tablix_AddGroupRight": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupRight;
                case "ResourceKey_Tablix_Hierarchy_Row": return ToolbarBuilderResources.ResourceKey_Tablix_Hierarchy_Row;
                case "ResourcesKey_DVChart_Polar_Polar": return ToolbarBuilderResources.ResourcesKey_DVChart_Polar_Polar;
                case "ResourcesKey_EmbedAllSpatialData": return ToolbarBuilderResources.ResourcesKey_EmbedAllSpatialData;
                case "ResourcesKey_Sparkline_EditGroup": return ToolbarBuilderResources.ResourcesKey_Sparkline_EditGroup;

                case "ResourceKey_Subtotal": return ToolbarBuilderResources.ResourceKey_Subtotal;
                case "ResourceKey_TableRow": return ToolbarBuilderResources.ResourceKey_TableRow;
                case "ResourceKey_Calendar": return ToolbarBuilderResources.ResourceKey_Calendar;
                case "ResourceKey_Checkbox": return ToolbarBuilderResources.ResourceKey_Checkbox;
                case "ResourcesKey_ZoomOut": return ToolbarBuilderResources.ResourcesKey_ZoomOut;
                case "ResourcesKey_Preview": return ToolbarBuilderResources.ResourcesKey_Preview;
                case "ResourcesKey_Pyramid": return ToolbarBuilderResources.ResourcesKey_Pyramid;
                case "ResourcesKey_Add": return ToolbarBuilderResources.ResourcesKey_Add;
                case "ResourceKey_List": return ToolbarBuilderResources.ResourceKey_List;
                case "ResourceKey_View": return ToolbarBuilderResources.ResourceKey_View;

                case "ResourceKey_DVChart_PlotTemplate_Column": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Column;
                case "ResourceKey_DVChart_PlotTemplate_Spiral": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Spiral;
                case "ResourceKey_DVChart_Miscellaneous_Gantt": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Gantt;
                case "ResourceKey_DVChart_Miscellaneous_Gauge": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Gauge;
                case "ResourcesKey_DVChart_Polar_StackedPolar": return ToolbarBuilderResources.ResourcesKey_DVChart_Polar_StackedPolar;
                case "ResourceKey_DVChart_PlotTemplate_Line": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Line;
                case "ResourceKey_DVChart_PlotTemplate_Area": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Area;
                case "ResourceKey_Tablix_OutsideGroup_Above": return ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Above;
                case "ResourceKey_Tablix_OutsideGroup_Below": return ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Below;
                case "ResourceKey_Tablix_OutsideGroup_Right": return ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Right;
                case "ResourceKey_DVChart_PlotTemplate_Miscellaneous": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Miscellaneous;
                case "ResourceKey_DVChart_Miscellaneous_HighLowClose": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_HighLowClose;
                case "ResourcesKey_DVChart_Polar_PercentStackedPolar": return ToolbarBuilderResources.ResourcesKey_DVChart_Polar_PercentStackedPolar;
                case "ResourceKey_DVChart_PlotTemplate_Radar": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Radar;
                case "ResourceKey_DVChart_PlotTemplate_Range": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Range;
                case "ResourceKey_DVChart_PlotTemplate_Polar": return ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Polar;
                case "ResourcesKey_DVChart_Column_StackedColumn": return ToolbarBuilderResources.ResourcesKey_DVChart_Column_StackedColumn;
                case "ResourceKey_DVChart_Miscellaneous_Pyramid": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Pyramid;
                case "ResourceKey_DVChart_Miscellaneous_Scatter": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Scatter;
                case "ResourcesKey_DVChart_Spiral_StackedSpiral": return ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_StackedSpiral;
                case "ResourcesKey_DVChart_Column_PercentStackedColumn": return ToolbarBuilderResources.ResourcesKey_DVChart_Column_PercentStackedColumn;
                case "ResourcesKey_DVChart_Spiral_PercentStackedSpiral": return ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_PercentStackedSpiral;
                case "ResourceKey_DVChart_Miscellaneous_Funnel": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Funnel;
                case "ResourceKey_DVChart_Miscellaneous_Bubble": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Bubble;
                case "ResourcesKey_DVChart_Bar_PercentStackedBar": return ToolbarBuilderResources.ResourcesKey_DVChart_Bar_PercentStackedBar;
                case "ResourceKey_DVChart_Area_PercentStackedArea": return ToolbarBuilderResources.ResourceKey_DVChart_Area_PercentStackedArea;
                case "ResourceKey_DVChart_Miscellaneous_Candlestick": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Candlestick;
                case "ResourceKey_DVChart_Miscellaneous_HighLowOpenClose": return ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_HighLowOpenClose;

                case "ResourceKey_Barcode": return ToolbarBuilderResources.ResourceKey_Barcode;
                case "ResourceKey_DvChart": return ToolbarBuilderResources.ResourceKey_DvChart;
                case "ResourceKey_Textbox": return ToolbarBuilderResources.ResourceKey_Textbox;
                case "ResourcesKey_Script": return ToolbarBuilderResources.ResourcesKey_Script;
                case "ResourcesKey_ZoomIn": return ToolbarBuilderResources.ResourcesKey_ZoomIn;
                case "ResourceKey_Borders": return ToolbarBuilderResources.ResourceKey_Borders;
                case "ResourcesKey_Insert": return ToolbarBuilderResources.ResourcesKey_Insert;
                case "ResourcesKey_Bubble": return ToolbarBuilderResources.ResourcesKey_Bubble;
                case "ResourcesKey_Delete": return ToolbarBuilderResources.ResourcesKey_Delete;
                case "ResourcesKey_Funnel": return ToolbarBuilderResources.ResourcesKey_Funnel;
                case "ResourceKey_Chart": return ToolbarBuilderResources.ResourceKey_Chart;
                case "ResourcesKey_Edit": return ToolbarBuilderResources.ResourcesKey_Edit;
                case "ResourcesKey_Kagi": return ToolbarBuilderResources.ResourcesKey_Kagi;

                case "ResourceKey_TableMergedContCell": return ToolbarBuilderResources.ResourceKey_TableMergedContCell;
                case "ResourcesKey_ScatterSmoothLines": return ToolbarBuilderResources.ResourcesKey_ScatterSmoothLines;
                case "ResourceKey_Tablix_AddGroupLeft": return ToolbarBuilderResources.ResourceKey_Tablix_AddGroupLeft;
                case "ResourceKey_Tablix_DeleteColumn": return ToolbarBuilderResources.ResourceKey_Tablix_DeleteColumn;
                case "ResourceKey_Tablix_InsertColumn": return ToolbarBuilderResources.ResourceKey_Tablix_InsertColumn;
                case "ResourcesKey_Sparkline_Whiskers": return ToolbarBuilderResources.ResourcesKey_Sparkline_Whiskers;
                case "ResourcesKey_ChangeMasterReport": return ToolbarBuilderResources.ResourcesKey_ChangeMasterReport;
                // Any text that isn't a listed key is returned unchanged, so the XML may mix
                // resource keys with fixed labels: "Zoom" stays "Zoom", and an empty element gives
                // an empty string.
                default: return name;
            }
        }

        /// <summary>
        /// Builds an item list for each context menu. Each one gathers its groups and fills the
        /// list group by group, then stores it in CommandBarContextMenus. Menus of other types
        /// appear only when reached from inside one of these lists. Sorting and separators are
        /// added afterwards, by SortAndAdjustCommandBars.
        /// </summary>
        private static CommandBarManager CreateCommandBarManager(CommandBarModel context)
        {
            foreach (var cobm in context.ContextMenus)
            {
                // A fresh flat list is made for each context menu. Items from all of its groups go
                // into this one list, and SortItems later marks the group boundaries with
                // separators.
                IList<CommandBarItem> cobms = new List<CommandBarItem>();
                var menuId = cobm.Id;
                // Within each group, buttons are added first, then submenus, then placed commands.
                // The Sort applied afterwards decides their final order.
                foreach (var group in GatherGroups(cobm.Id, context))
                {
                    CreateCommandBarButtonsFromButtons(group, cobms, context);
                    CreateCommandBarMenuFromMenus(group, cobms, context);
                    CreateCommandBarButtonsFromCommandPlacements(group, cobms, context);
                }

                // The list is keyed by the command id the resolver generates for the menu, not by
                // its "guid:id" string.
                context.CommandBarContextMenus.Add(context.CommandResolver.GenerateCommandId(menuId), cobms);
            }
            // The populated model is what is returned as the manager.
            return context;
        }

        /// <summary>
        /// Builds one popup item and fills it the same way as a context menu: group by group, with
        /// buttons, nested menus and placed commands. Nested menus come back here through
        /// CreateCommandBarMenuFromMenus, and placed menus through
        /// CreateCommandBarButtonsFromCommandPlacements. A null menu gives null.
        /// </summary>
        private static CommandBarPopupItem CreateCommandBarMenu(MenuDefinition menu, CommandBarModel context)
        {
            if (menu == null)
                return null;
            // Resolver text, looked up by the menu's "guid:id", takes precedence; the XML
            // CommandName is used when the resolver returns null or empty.
            string text = context.StringResolver.GetString(menu.Id, StringType.CommandName);
            var cobm = new CommandBarPopupItem(string.IsNullOrEmpty(text) ? menu.Strings.CommandName : text);

            foreach (var group in GatherGroups(menu.Id, context))
            {
                CreateCommandBarButtonsFromButtons(group, cobm.Items, context);
                CreateCommandBarMenuFromMenus(group, cobm.Items, context);
                CreateCommandBarButtonsFromCommandPlacements(group, cobm.Items, context);
            }

            // The command id and priority are set after the children are built; the priority is
            // the menu's own hex priority, which the Sort then uses.
            cobm.CommandId = context.CommandResolver.GenerateCommandId(menu.Id);
            cobm.Priority = menu.Priority;
            if (cobm.Image == null)
                cobm.Image = context.ImageResolver.GetIcon(menu.Id, (int)(16f * DpiScaling.DpiForm / 96f));
            return cobm;
        }

        /// <summary>
        /// Adds a popup item for each entry in Menus whose parent is this group, tagged with the
        /// group's priority. Context menus are never searched here, so they cannot appear as
        /// submenus.
        /// </summary>
        private static void CreateCommandBarMenuFromMenus(GroupReference groupId, IList<CommandBarItem> items, CommandBarModel context)
        {
            var menus = context.Menus.Where(m => m.ParentId == groupId.Id);
            foreach (var mi in menus)
            {
                var subcobm = CreateCommandBarMenu(mi, context);
                subcobm.GroupPriority = groupId.Priority;
                items.Add(subcobm);
            }
        }

        /// <summary>
        /// Adds a shortcut item for each button whose parent is this group, tagged with the group's
        /// priority so that SortItems can tell the groups apart.
        /// </summary>
        private static void CreateCommandBarButtonsFromButtons(GroupReference groupId, IList<CommandBarItem> items, CommandBarModel context)
        {
            var buttons = context.Buttons.Values.Where(b => b.ParentId == groupId.Id);
            foreach (var b in buttons)
            {
                var cobb = CreateCommandBarButton(b, context);
                cobb.GroupPriority = groupId.Priority;
                items.Add(cobb);
            }
        }

        /// <summary>
        /// Makes a shortcut item for a button definition. Text comes from the resolver, with the
        /// XML text as fallback. Image comes from the resolver only when the XML gives no icon. The
        /// shortcut comes from the loaded key bindings, and the priority from the button's hex
        /// priority.
        /// </summary>
        private static CommandBarShortcutItem CreateCommandBarButton(ButtonDefinition b, CommandBarModel context)
        {
            var cobb = new CommandBarShortcutItem();
            cobb.CommandId = context.CommandResolver.GenerateCommandId(b.Id);
            // The string lookup here uses the generated command id, whereas CreateCommandBarMenu
            // looks up by the "guid:id" string.
            string t = context.StringResolver.GetString(cobb.CommandId, StringType.ButtonText);
            if (string.IsNullOrEmpty(t))
            {
                cobb.Text = b.Strings.ButtonText;
            }
            else
            {
                cobb.Text = t;
            }
            
            // With an explicit XML icon, no resolver image is fetched and Image is left unset
            // here. ImageId gets the icon's id either way, which is null when the XML gives none.
            if (b.Icon.IsEmpty())
            {
                cobb.Image = context.ImageResolver.GetImage(cobb.CommandId);
            }
            cobb.ImageId = b.Icon.Id;
            // A binding that parsed to Keys.None leaves Shortcut untouched.
            if (context.Keys.TryGetValue(b.Id, out var shortCut))
            {
                if(shortCut != Keys.None)
                    cobb.Shortcut = shortCut;
            }
            cobb.Priority = b.Priority;
            return cobb;
        }

        /// <summary>
        /// Adds the commands placed under this group. Each placement becomes a button when its id
        /// names a button, a popup menu when it names a menu, and otherwise a bare shortcut item
        /// whose text comes from GetText. The placement's own priority and the group's priority are
        /// then applied.
        /// </summary>
        private static void CreateCommandBarButtonsFromCommandPlacements(GroupReference groupId, IList<CommandBarItem> items, CommandBarModel context)
        {
            // The children of the tree node for this group id are the commands placed in it; a
            // group with no node adds nothing.
            var root = context.CommandPlacements.Search(groupId.Id);
            if (root == null)
                return;

            foreach (var node in root.Nodes)
            {
                // Only nodes that carry a CommandPlacement become items.
                var cp = node.Value as CommandPlacement;
                if(cp != null)
                {
                    CommandBarItem cobi = null;
                    ButtonDefinition button;
                    // Resolution order is buttons first, then menus, then a bare command. An id
                    // defined both as a button and as a menu therefore becomes a button.
                    if (context.Buttons.TryGetValue(cp.Id, out button))
                    {
                        cobi = CreateCommandBarButton(button, context);
                    }
                    else
                    {
                        var menu = context.Menus.FirstOrDefault(x => x.Id == cp.Id);
                        if (menu != null)
                        {
                            cobi = CreateCommandBarMenu(menu, context);
                        }
                        else
                        {
                            // A command with no definition still gets an item, using the generated
                            // command id.
                            cobi = new CommandBarShortcutItem
                            {
                                CommandId = context.CommandResolver.GenerateCommandId(cp.Id),
                            };
                            // The text comes from GetText by numeric command id. When that gives
                            // nothing, the raw "guid:id" string is shown so the item is never
                            // blank.
                            cobi.Text = GetText(cobi.CommandId);
                            if (string.IsNullOrEmpty(cobi.Text))
                                cobi.Text = cp.Id;
                            // The part after the first colon is used: "G:42" gives ImageId "42",
                            // and an id without a colon is used whole.
                            cobi.ImageId = cp.Id.Contains(':') ? cp.Id.Split(':')[1] : cp.Id;
                        }

                    }

                    // The placement's priority replaces the priority the button or menu definition
                    // set, so the same command can sort differently in each place it is put.
                    cobi.Priority = cp.Priority;
                    cobi.GroupPriority = groupId.Priority;
                    var cobb = cobi as CommandBarShortcutItem;
                    // Only shortcut items take keys, so a placed submenu gets none. The binding is
                    // looked up under the placement's id, and Keys.None is ignored as for buttons.
                    if (cobb != null && context.Keys.TryGetValue(cp.Id, out var shortCut))
                    {
                        if (shortCut != Keys.None)
                            cobb.Shortcut = shortCut;
                    }

                    items.Add(cobi);
                }
            }
        }

        /// <summary>
        /// Sorts each context menu's list and then inserts group separators. This must run after
        /// CreateCommandBarManager, because it only touches lists already stored in the model.
        /// </summary>
        private static void SortAndAdjustCommandBars(CommandBarModel context)
        {
            // The lists stored by CreateCommandBarManager are List instances, which this foreach
            // casts back to so that Sort is available.
            foreach (List<CommandBarItem> commandBarItems in context.CommandBarContextMenus.Values)
            {
                // Ordering comes from CommandBarItem's own comparison. Sorting before SortItems
                // keeps items of the same group next to each other, so each boundary gets a single
                // separator.
                commandBarItems.Sort();
                SortItems(commandBarItems);
            }
        }

        /// <summary>
        /// Walks the list from the end and inserts a separator wherever two neighbouring items have
        /// different GroupPriority values. Before that, it sorts and processes the children of any
        /// popup item, so nested menus get their own separators.
        /// </summary>
        private static void SortItems(IList<CommandBarItem> items)
        {
            // -1 marks that no item has been seen yet, so the first item visited only records its
            // group priority.
            int groupPriority = -1;
            // Going backwards lets an insert at i + 1 land between the current item and the one
            // already visited, without moving items still to come. Priorities [1, 1, 2] give: at i
            // = 1, 1 ≠ 2, so a separator goes in at 2, giving [1, 1, sep, 2].
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                // Popup children are handled recursively here, during the parent's walk, so every
                // level is sorted and separated.
                if(item is CommandBarPopupItem)
                {
                    ((CommandBarPopupItem) item).Items.Sort();
                    SortItems(((CommandBarPopupItem) item).Items);
                }
                if (groupPriority == -1)
                {
                    groupPriority = item.GroupPriority;
                }
                else
                {
                    if (item.GroupPriority != groupPriority)
                    {
                        // The separator sits after the current item, at an index the loop never
                        // revisits, so it is not compared itself.
                        items.Insert(i + 1, new CommandBarSeparator());
                        groupPriority = item.GroupPriority;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the groups shown in a menu: first the groups whose parent is this id, then any
        /// placements under this id, each treated as a group reference. The builders then fill
        /// items for each group in that order.
        /// </summary>
        private static IEnumerable<GroupReference> GatherGroups(string id, CommandBarModel context)
        {
            // FindGroups returns a list, which lets placements be appended to it below.
            var groups = context.FindGroups(id);
            var root = context.CommandPlacements.Search(id);
            if (root != null)
            {
                // A placement under this menu becomes a group reference with the placement's id
                // and priority. A group defined under one menu can therefore also be shown in
                // another.
                groups.AddRange(root.Nodes.Select(cpNode=>cpNode.Value).OfType<CommandPlacement>().Select(cp => new GroupReference(cp.Id, cp.Priority)));
            }
            return groups;
        }

        /// <summary>
        /// Gives resource text for a few known command numbers. It is used only for placed commands
        /// with no button or menu definition.
        /// </summary>
        private static string GetText(CommandID command)
        {
            // Only the numeric part of the CommandID is compared and its Guid is ignored, so these
            // texts apply to any placed command whose number matches, such as 0xF giving
            // EditMenuCopy.
            switch (command.ID)
            {
                case 0x1:
                    return Resources.LayoutToolbarAlignBottom;
                case 0x2:
                    return Resources.LayoutToolbarAlignHorizCenters;
                case 0x3:
                    return Resources.LayoutToolbarAlignLeft;
                case 0x4:
                    return Resources.LayoutToolbarAlignRight;
                case 0x5:
                    return Resources.LayoutToolbarAlignToGrid;
                case 0x6:
                    return Resources.LayoutToolbarAlignTop;
                case 0x7:
                    return Resources.LayoutToolbarAlignVertCenters;
                case 0xB:
                    return Resources.LayoutToolbarBringToFront;
                case 0xC:
                    return Resources.LayoutToolbarCenterHorizontally;
                case 0xD:
                    return Resources.LayoutToolbarCenterVerically;
                case 0xF:
                    return Resources.EditMenuCopy;
                case 0x10:
                    return Resources.EditMenuCut;
                case 0x11:
                    return Resources.EditMenuDelete;
                case 0x15:
                    return Resources.LayoutToolbarHorizSpaceConcatenate;
                case 0x16:
                    return Resources.LayoutToolbarHorizSpaceDecrease;
                case 0x17:
                    return Resources.LayoutToolbarHorizSpaceIncrease;
                case 0x18:
                    return Resources.LayoutToolbarHorizSpaceMakeEqual;
                case 0x1A:
                    return Resources.EditMenuPaste;
                case 0x21:
                    return Resources.LayoutToolbarSendToBack;
                case 0x23:
                    return Resources.LayoutToolbarSizeToControl;
                case 0x24:
                    return Resources.LayoutToolbarSizeToControlHeight;
                case 0x25:
                    return Resources.LayoutToolbarSizeToControlWidth;
                case 0x27:
                    return Resources.LayoutToolbarSizeToGrid;
                case 0x2E:
                    return Resources.LayoutToolbarVertSpaceConcatenate;
                case 0x2F:
                    return Resources.LayoutToolbarVertSpaceDecrease;
                case 0x30:
                    return Resources.LayoutToolbarVertSpaceIncrease;
                case 0x31:
                    return Resources.LayoutToolbarVertSpaceMakeEqual;
                case 0x33:
                    return Resources.FormatToolbarBackColor;
                case 0x34:
                    return Resources.FormatToolbarBold;
                case 0x45:
                    return Resources.FormatToolbarForeColor;
                case 0x46:
                    return Resources.FormatToolbarItalic;
                case 0x47:
                    return Resources.FormatToolbarJustifyCenter;
                case 0x49:
                    return Resources.FormatToolbarJustifyLeft;
                case 0x4A:
                    return Resources.FormatToolbarJustifyRight;
                case 0x4D:
                    return Resources.FormatToolbarUnderline;
                case 0x67:
                    return Resources.FormatMenuShowGrid;
                case 0x175:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportMenuFixedLayoutProperties;
                case 0x18D:
                    return Resources.ContextMenuProperties;
                // Numbers not listed give an empty string, which makes the caller show the
                // placement's raw id instead.
                default:
                    return string.Empty;
            }
        }
    }
}
