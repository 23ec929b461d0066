/*
 * Turns an XML command description into context-menu command bars. CreateUI parses the text into a
 * ToolbarBuilderContext, builds a list of CommandBarItem objects for each context menu, then sorts
 * those lists and puts separators between groups. Every element is keyed by a "guid:id" string,
 * and a group, button, menu or placement names its parent by that same key; the build step follows
 * these keys downward from each context menu. The context is the only shared state: the loaders
 * fill its menus, groups, buttons, key table and placement tree, the build step reads them and
 * writes CommandBarContextMenus, and the sort step rearranges those lists in place. The steps must
 * run in that order, because building reads everything loading stored and sorting only sees what
 * building added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using GrapeCity.ActiveReports.Design.Resources.ReportViewerWinForms;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
    using TreeNode = GrapeCity.ActiveReports.Design.Win.Internal.PlacementNode;
    /// <summary>
    /// The class holds no static fields of its own, so each CreateUI call works on a fresh context
    /// and two calls share no parsed data.
    /// </summary>
    internal static class ToolbarBuilder
    {
        /// <summary>
        /// The type initializer runs before any member of this class is first used, so both
        /// resource types are passed to EmbeddedResourceManager.InjectTo before GetLocalizedString
        /// or GetText read a resource property.
        /// </summary>
        static ToolbarBuilder()
        {
            EmbeddedResourceManager.InjectTo(new Type[] { typeof(Resources.ReportViewerWinForms.Resources), typeof(Resources.Ddr.ToolbarBuilderResources) });
        }

        /// <summary>
        /// The returned manager is the same ToolbarBuilderContext that holds the parsed data;
        /// CreateCommandBarManager returns it once its context-menu lists are filled. Sorting runs
        /// on that object before it is handed back, so callers receive lists that are already
        /// ordered and separated. There is no try/catch, so an XML, hex priority or enum-name parse
        /// failure propagates to the caller and no manager is returned.
        /// </summary>
        public static ICommandBarManager CreateUI(string xml, IImageResolver imageResolver, ICommandResolver commandResolver, IStringResolver stringResolver)
        {
            var toolbarBuilderContext = CreateToolbarBuilderContext(xml, imageResolver, commandResolver, stringResolver);

            var cmdBarManager = CreateCommandBarManager(toolbarBuilderContext);
            // Must follow CreateCommandBarManager, because it only rearranges the lists that call
            // stored in CommandBarContextMenus.
            SortAndAdjustCommandBars(toolbarBuilderContext);

            return cmdBarManager;
        }

        /// <summary>
        /// Parses the XML and fills a new context from sections found by local name, so namespace
        /// prefixes on section elements do not matter. Each XPath begins with //, which searches
        /// from the document root even when it is called on commands. The first element with that
        /// name anywhere in the document is therefore the one used. A section that is absent leaves
        /// the matching context collection as the constructor created it.
        /// </summary>
        private static ToolbarBuilderContext CreateToolbarBuilderContext(string xml, IImageResolver imageResolver, ICommandResolver commandResolver, IStringResolver stringResolver)
        {
            var document = new XmlDocument();
            // With DTD processing prohibited, a document containing a DOCTYPE fails to load with
            // an exception. With no resolver, nothing external is fetched while parsing.
            var readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
            };
            using (var reader = XmlReader.Create(new StringReader(xml), readerSettings))
            {
                document.Load(reader);
            }

            // The three resolvers are kept on the context, where the build step reads them as
            // ImageResolver, CommandResolver and StringResolver.
            var context = new ToolbarBuilderContext(imageResolver, commandResolver, stringResolver);
            var toolbar = document.DocumentElement;
            // The context is returned with nothing loaded when the document has no root element.
            if (toolbar == null)
            {
                return context;
            }

            // Key bindings are read before, and independently of, the Commands check, so they are
            // stored even when Commands is absent.
            var keyBindings = toolbar.SelectSingleNode("//*[local-name()='KeyBindings']");
            if (keyBindings != null)
            {
                LoadKeyBindings(keyBindings, context);
            }
            // Without an element named Commands the method stops here. CommandPlacements is
            // skipped as well, even though it is looked up from the toolbar rather than from
            // commands.
            if (!(toolbar.SelectSingleNode("//*[local-name()='Commands']") is XmlElement commands))
            {
                return context;
            }

            // Menus are written directly into the context's ContextMenus and Menus lists. Groups,
            // buttons and placements are first built into values and then handed over through
            // their setters.
            var menus = commands.SelectSingleNode("//*[local-name()='Menus']");
            if (menus != null)
            {
                LoadMenus(menus, context);
            }

            var groups = commands.SelectSingleNode("//*[local-name()='Groups']");
            if (groups != null)
            {
                context.SetGroups(LoadGroups(groups));
            }

            var buttons = commands.SelectSingleNode("//*[local-name()='Buttons']");
            if (buttons != null)
            {
                context.SetButtons(LoadButtons(buttons));
            }

            // The query selects only elements, so the as cast does not turn a match into null;
            // LoadCommandPlacements still handles null.
            var commandPlacements = toolbar.SelectSingleNode("//*[local-name()='CommandPlacements']");
            if (commandPlacements != null)
            {
                context.SetCommandPlacements(LoadCommandPlacements(commandPlacements as XmlElement));
            }

            return context;
        }

        /// <summary>
        /// Reads each child element as a menu: its own id, its parent id from a Parent child, a
        /// base-16 priority and a type parsed by exact enum name. A type of Context sends the menu
        /// to ContextMenus, which become the top-level command bars. A type of Menu sends it to
        /// Menus, where it is reached only as a submenu under a group or placement. An unknown type
        /// name makes Enum.Parse throw, which ends the whole load.
        /// </summary>
        private static void LoadMenus(XmlNode menusNode, ToolbarBuilderContext context)
        {
            // OfType skips text, whitespace and comment nodes, so only element children become
            // menus.
            foreach (var xnode in menusNode.ChildNodes.OfType<XmlElement>())
            {
                // An element lacking guid or id is still turned into a menu, with an empty id. An
                // absent type attribute keeps the Menu default.
                string myGuidId = string.Empty;
                string parentGuidId = string.Empty;
                int priority = 0;
                MenuType menuType = MenuType.Menu;
                var commandStrings = default(CommandStrings);

                if (xnode.HasAttribute("guid") && xnode.HasAttribute("id"))
                {
                    myGuidId = xnode.GetAttribute("guid") + ":" + xnode.GetAttribute("id");
                }

                if (xnode.HasAttribute("priority"))
                {
                    // Priority text is read in base 16: "10" gives 16 and "1A" gives 26. Text that
                    // is not hexadecimal throws FormatException.
                    priority = Convert.ToInt32(xnode.GetAttribute("priority"), 16);
                }

                if (xnode.HasAttribute("type"))
                {
                    menuType = (MenuType)Enum.Parse(typeof(MenuType), xnode.GetAttribute("type"));
                }

                // Children are matched by local name, and any other child falls through the switch
                // untouched. If Parent or Strings appears twice, the later one wins.
                foreach (XmlNode xn in xnode.ChildNodes)
                {
                    switch (xn.LocalName)
                    {
                        case "Parent":
                            // A Parent lacking either attribute leaves the parent id empty, so the
                            // menu hangs under no group with a real id.
                            if (xn is XmlElement xparent && xparent.HasAttribute("guid") && xparent.HasAttribute("id"))
                            {
                                parentGuidId = xparent.GetAttribute("guid") + ":" + xparent.GetAttribute("id");
                            }

                            break;

                        case "Strings":
                            commandStrings = CreateCommandStrings(xn as XmlElement);

                            break;
                    }
                }

                var menu = new Menu(myGuidId, parentGuidId, priority, menuType, commandStrings);
                // The default branch only moves on to the next element. Parsed types other than
                // Context and Menu, such as Toolbar or MenuController, are therefore dropped.
                switch (menu.MenuType)
                {
                    case MenuType.Context:
                        context.ContextMenus.Add(menu);
                        break;

                    case MenuType.Menu:
                        context.Menus.Add(menu);
                        break;

                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Builds one Button per child element in document order, reading id, parent, base-16
        /// priority, strings and an optional icon. Nothing is filtered out, so an element without
        /// guid or id still becomes a button with an empty id. Later code finds buttons by id
        /// through context.Buttons.TryGetValue and by parent through Buttons.Values.
        /// </summary>
        private static List<Button> LoadButtons(XmlNode buttonsNode)
        {
            var buttons = new List<Button>();
            foreach (var xnode in buttonsNode.ChildNodes.OfType<XmlElement>())
            {
                string myGuidId = string.Empty;
                string parentGuidId = string.Empty;
                int priority = 0;
                var commandStrings = default(CommandStrings);
                // The icon stays default, with both fields null, when there is no usable Icon
                // child. GuidId.IsEmpty then reports it empty, and CreateCommandBarButton asks the
                // image resolver for an image by command id instead.
                var icon = default(GuidId);

                if (xnode.HasAttribute("guid") && xnode.HasAttribute("id"))
                {
                    myGuidId = xnode.GetAttribute("guid") + ":" + xnode.GetAttribute("id");
                }

                if (xnode.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(xnode.GetAttribute("priority"), 16);
                }

                foreach (XmlNode xn in xnode.ChildNodes)
                {
                    switch (xn.LocalName)
                    {
                        case "Parent":
                            if (xn is XmlElement xparent && xparent.HasAttribute("guid") && xparent.HasAttribute("id"))
                            {
                                parentGuidId = xparent.GetAttribute("guid") + ":" + xparent.GetAttribute("id");
                            }

                            break;

                        case "Strings":
                            commandStrings = CreateCommandStrings(xn as XmlElement);

                            break;

                        case "Icon":
                            if (xn is XmlElement xicon && xicon.HasAttribute("guid") && xicon.HasAttribute("id"))
                            {
                                // GuidId is a struct held in a local, so these assignments change
                                // icon itself. The filled value is copied into the Button below.
                                icon.Guid = xicon.GetAttribute("guid");
                                icon.Id = xicon.GetAttribute("id");
                            }

                            break;
                    }
                }

                var button = new Button(myGuidId, parentGuidId, priority, commandStrings, icon);
                buttons.Add(button);
            }

            return buttons;
        }

        /// <summary>
        /// Reads each child element into a Group with its own id, parent id and base-16 priority;
        /// Strings and Icon children are ignored. A group holds no items itself: buttons, menus and
        /// placements join it by naming its id as their parent.
        /// </summary>
        private static List<Group> LoadGroups(XmlNode groupsNode)
        {
            var groups = new List<Group>();
            foreach (var xnode in groupsNode.ChildNodes.OfType<XmlElement>())
            {
                string myGuidId = string.Empty;
                string parentGuidId = string.Empty;
                int priority = 0;

                if (xnode.HasAttribute("guid") && xnode.HasAttribute("id"))
                {
                    myGuidId = xnode.GetAttribute("guid") + ":" + xnode.GetAttribute("id");
                }

                if (xnode.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(xnode.GetAttribute("priority"), 16);
                }

                foreach (XmlNode xn in xnode.ChildNodes)
                {
                    switch (xn.LocalName)
                    {
                        case "Parent":
                            if (xn is XmlElement xparent && xparent.HasAttribute("guid") && xparent.HasAttribute("id"))
                            {
                                parentGuidId = xparent.GetAttribute("guid") + ":" + xparent.GetAttribute("id");
                            }

                            break;
                    }
                }

                var group = new Group(myGuidId, parentGuidId, priority);
                groups.Add(group);
            }

            return groups;
        }

        /// <summary>
        /// Stores one Keys value per binding element under its "guid:id" string. That is the same
        /// form Button.Id and CommandPlacement.Id take, so shortcuts can be found by item id.
        /// Elements without both guid and id are skipped, and only key1 and mod1 are read.
        /// </summary>
        private static void LoadKeyBindings(XmlNode keyBindingsNode, ToolbarBuilderContext context)
        {
            foreach (var xnode in keyBindingsNode.ChildNodes.OfType<XmlElement>())
            {
                string myGuidId = string.Empty;

                if (xnode.HasAttribute("guid") && xnode.HasAttribute("id"))
                {
                    myGuidId = xnode.GetAttribute("guid") + ":" + xnode.GetAttribute("id");
                }

                if (!string.IsNullOrEmpty(myGuidId))
                {
                    string key1 = string.Empty;
                    string mod1 = string.Empty;

                    if (xnode.HasAttribute("key1"))
                    {
                        key1 = xnode.GetAttribute("key1");
                    }

                    if (xnode.HasAttribute("mod1"))
                    {
                        mod1 = xnode.GetAttribute("mod1");
                    }

                    // Example: key1="VK_F5" with mod1="S" gives Keys.F5 | Keys.Shift. A Keys.None
                    // result is still stored, and both consumers ignore Keys.None.
                    Keys keys = CreateKeys(key1, mod1);

                    context.Keys.Add(myGuidId, keys);
                }
            }
        }

        /// <summary>
        /// Turns a key and modifier string from the table into Keys. An empty key gives Keys.None.
        /// A key of "0x41" or "65" is taken as the virtual-key code itself, so both give
        /// Keys.A. "VK_F5" has its prefix removed and parses as F5. Multi-character text with any
        /// non-digit that is not hex or VK_ gives None.
        /// </summary>
        private static Keys CreateKeys(string key, string mod)
        {
            // The modifier is not consulted on this path, so a mod1 with no key1 also yields
            // Keys.None.
            if (string.IsNullOrEmpty(key))
            {
                return Keys.None;
            }

            // -1 means no numeric code has been found yet. While it stays -1, the name is resolved
            // by Enum.Parse further down.
            int iKey = -1;
            if (key.StartsWith("0x") || key.StartsWith("0X"))
            {
                // Convert.ToInt32 with base 16 accepts the 0x or 0X prefix itself, so the text is
                // passed through without trimming.
                iKey = Convert.ToInt32(key, 16);
            }
            else if (key.StartsWith("VK_"))
            {
                // Only the prefix is removed. The remainder gets no digit check, and a remainder
                // that is not a Keys name makes Enum.Parse throw ArgumentException.
                key = key.Substring(3);
            }
            else if (key.Length > 1)
            {
                // f starts true, and the loop body runs once for each non-digit character. Any
                // such character clears f, so f stays true only when every character is a decimal
                // digit.
                bool f = true;
                foreach (char c in key.Where(c => !char.IsDigit(c)))
                {
                    f = false;
                }

                if (f)
                {
                    iKey = Convert.ToInt32(key);
                }
                else
                {
                    return Keys.None;
                }
            }

            Keys keys;
            if (iKey != -1)
            {
                // The number is cast without a range check, so any integer becomes a Keys value.
                keys = (Keys)iKey;
            }
            else
            {
                // A single character reaches this line with iKey still -1. The parse ignores case,
                // so both "a" and "A" give Keys.A.
                keys = (Keys)Enum.Parse(typeof(Keys), key, true);
            }
            // Modifier names are matched by case-sensitive substring search, and each long form
            // contains its own letter ("ALT" and "Alt" both contain "A"). The flags combine, so
            // mod "CS" adds Control and Shift. Lower-case "alt" adds nothing.
            if (!string.IsNullOrEmpty(mod))
            {
                if (mod.IndexOf("A") != -1 || mod.IndexOf("ALT") != -1 || mod.IndexOf("Alt") != -1)
                {
                    keys |= Keys.Alt;
                }
                if (mod.IndexOf("S") != -1 || mod.IndexOf("SHIFT") != -1 || mod.IndexOf("Shift") != -1)
                {
                    keys |= Keys.Shift;
                }
                if (mod.IndexOf("C") != -1 || mod.IndexOf("CONTROL") != -1 || mod.IndexOf("Control") != -1)
                {
                    keys |= Keys.Control;
                }
            }

            return keys;
        }

        /// <summary>
        /// Builds a tree rooted at a node named "root" from the placement elements, in document
        /// order. Each placement becomes a node whose Value is its CommandPlacement, added under
        /// the node that root.Search returns for its parent id. When Search finds none, a node
        /// named by the parent id is first created directly under root. The builders later look a
        /// parent up with Search and read its Nodes.
        /// </summary>
        private static TreeNode LoadCommandPlacements(XmlElement commandPlacementsElement)
        {
            var root = new TreeNode("root");
            if (commandPlacementsElement == null)
            {
                return root;
            }

            foreach (var xnode in commandPlacementsElement.ChildNodes.OfType<XmlElement>())
            {
                string myGuidId = string.Empty;
                string parentGuidId = string.Empty;
                // Priority is read in base 16, as in the other loaders, and later replaces the
                // priority of whatever item the placement produces.
                int priority = 0;
                if (xnode.HasAttribute("guid") && xnode.HasAttribute("id"))
                {
                    myGuidId = xnode.GetAttribute("guid") + ":" + xnode.GetAttribute("id");
                }

                if (xnode.HasAttribute("priority"))
                {
                    priority = Convert.ToInt32(xnode.GetAttribute("priority"), 16);
                }

                foreach (XmlNode xn in xnode.ChildNodes)
                {
                    switch (xn.LocalName)
                    {
                        case "Parent":
                            if (xn is XmlElement xparent && xparent.HasAttribute("guid") && xparent.HasAttribute("id"))
                            {
                                parentGuidId = xparent.GetAttribute("guid") + ":" + xparent.GetAttribute("id");
                            }

                            break;
                    }
                }

                var cmdPlacement = new CommandPlacement(myGuidId, parentGuidId, priority);
                var parentNode = root.Search(cmdPlacement.ParentId);
                if (parentNode == null)
                {
                    // This node carries no CommandPlacement value, which is why every reader of
                    // the tree filters nodes by Value type.
                    parentNode = new TreeNode(cmdPlacement.ParentId);
                    root.Nodes.Add(parentNode);
                }

                // The new node is given its parent and the placement itself; the builders read the
                // placement back as Value.
                parentNode.Nodes.Add(new TreeNode(cmdPlacement.Id, parentNode, cmdPlacement));
            }

            return root;
        }

        /// <summary>
        /// Icon reference taken from a Button element. IsEmpty is true when either part is null or
        /// empty, which is the state of default(GuidId) when no Icon child is given.
        /// </summary>
        internal struct GuidId
        {
            internal string Guid;
            internal string Id;

            internal bool IsEmpty() => string.IsNullOrEmpty(Guid) || string.IsNullOrEmpty(Id);
        }

        /// <summary>
        /// Pairs the id of a group, or of a placement acting as one, with the priority that is
        /// copied onto each built item as GroupPriority. SortItems separates neighbouring items
        /// whose GroupPriority differs.
        /// </summary>
        internal struct IdPriority
        {
            internal string Id;
            internal int Priority;

            internal IdPriority(string id, int priority)
            {
                Id = id;
                Priority = priority;
            }
        }

        /// <summary>
        /// Reads the ButtonText and CommandName children and passes each text through
        /// GetLocalizedString. A known key therefore becomes its resource string, and any other
        /// text is kept as written. Unlike the loaders, this switch compares Name, the qualified
        /// name, so a prefixed element such as x:ButtonText is not matched. A null element or an
        /// absent child leaves the field null.
        /// </summary>
        private static CommandStrings CreateCommandStrings(XmlElement commandStringsElement)
        {
            var commandStrings = default(CommandStrings);
            if (commandStringsElement == null)
            {
                return commandStrings;
            }

            foreach (var xstring in commandStringsElement.ChildNodes.OfType<XmlElement>())
            {
                switch (xstring.Name)
                {
                    case "ButtonText":
                        commandStrings.ButtonText = GetLocalizedString(xstring.InnerText);
                        break;

                    case "CommandName":
                        commandStrings.CommandName = GetLocalizedString(xstring.InnerText);
                        break;
                }
            }

            return commandStrings;
        }

        /// <summary>
        /// Parsed Button element. ParentId names the group it belongs to, and
        /// CreateCommandBarButton turns it into a CommandBarButton.
        /// </summary>
        internal sealed class Button
        {
            internal Button(string id, string parentId, int priority, CommandStrings strings, GuidId icon)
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

            internal GuidId Icon { get; private set; }
        }

        /// <summary>
        /// Parsed Group element. Its Id is what buttons, menus and placements give as ParentId to
        /// appear in it.
        /// </summary>
        [DebuggerDisplay("Group {Id}")]
        internal sealed class Group
        {
            internal Group(string id, string parentId, int priority)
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
        /// The type attribute must match one of these names exactly, because LoadMenus parses it
        /// with a case-sensitive Enum.Parse. Only Context and Menu are kept afterwards.
        /// </summary>
        internal enum MenuType
        {
            Context, Menu, MenuController, MenuControllerLatched, Toolbar, ToolWindowToolbar,
        }

        /// <summary>
        /// Parsed menu. Its Id is the key under which its own groups and placements are looked up
        /// when the menu is built.
        /// </summary>
        internal sealed class Menu
        {
            internal Menu(string id, string parentId, int priority, MenuType menuType, CommandStrings strings)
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
        /// Stored as the Value of a placement-tree node. Its Id is matched first against Buttons,
        /// then against Menus, and otherwise becomes a bare button. Its Priority replaces the
        /// priority of whatever item it yields.
        /// </summary>
        private sealed class CommandPlacement
        {
            internal CommandPlacement(string id, string parentId, int priority)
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
        /// Both fields stay null unless the matching child element exists. The builders prefer the
        /// string resolver's text and fall back to these values.
        /// </summary>
        internal struct CommandStrings
        {
            internal string ButtonText;
            internal string CommandName;
        }

        /// <summary>
        /// Maps a known resource key name to the localized string property of the same name.
        /// Matching is exact and case-sensitive, and the ResourceKey_ and ResourcesKey_ spellings
        /// are separate keys. Any other text is returned unchanged, so a Strings child may hold
        /// either a key or a literal caption.
        /// </summary>
        private static string GetLocalizedString(string name)
        {
            switch (name)
            {
                case "ResourceKey_AddColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AddColumn;
                case "ResourceKey_AddColumnGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AddColumnGroup;
                case "ResourceKey_AddColumns":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AddColumns;
                case "ResourceKey_AddRow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AddRow;
                case "ResourceKey_AddRowGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AddRowGroup;
                case "ResourceKey_AllBorders":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_AllBorders;
                case "ResourceKey_BottomBorder":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_BottomBorder;
                case "ResourceKey_ChartType":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType;
                case "ResourceKey_ChartType_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Area;
                case "ResourceKey_ChartType_Bar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Bar;
                case "ResourceKey_ChartType_Bubble":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Bubble;
                case "ResourceKey_ChartType_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Column;
                case "ResourceKey_ChartType_DotPlot":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_DotPlot;
                case "ResourceKey_ChartType_Doughnut":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Doughnut;
                case "ResourceKey_ChartType_Funnel":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Funnel;
                case "ResourceKey_ChartType_Gantt":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Gantt;
                case "ResourceKey_ChartType_Kagi":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Kagi;
                case "ResourceKey_ChartType_Line":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Line;
                case "ResourceKey_ChartType_Pie":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Pie;
                case "ResourceKey_ChartType_PointandFigure":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_PointandFigure;
                case "ResourceKey_ChartType_Pyramid":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Pyramid;
                case "ResourceKey_ChartType_Renko":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Renko;
                case "ResourceKey_ChartType_Scatter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Scatter;
                case "ResourceKey_ChartType_Stock":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_Stock;
                case "ResourceKey_ChartType_ThreeLineBreak":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartType_ThreeLineBreak;
                case "ResourceKey_DataExplorer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DataExplorer;
                case "ResourceKey_DeleteColumns":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DeleteColumns;
                case "ResourceKey_DeleteGroups":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DeleteGroups;
                case "ResourceKey_DeleteRows":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DeleteRows;
                case "ResourceKey_EditGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_EditGroup;
                case "ResourceKey_Expression":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Expression;
                case "ResourceKey_InsertColumnGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertColumnGroup;
                case "ResourceKey_InsertColumnToTheLeft":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertColumnToTheLeft;
                case "ResourceKey_InsertColumnToTheRight":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertColumnToTheRight;
                case "ResourceKey_InsertGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertGroup;
                case "ResourceKey_InsertRowAbove":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertRowAbove;
                case "ResourceKey_InsertRowBelow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertRowBelow;
                case "ResourceKey_InsertRowGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_InsertRowGroup;
                case "ResourceKey_LeftBorder":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_LeftBorder;
                case "ResourceKey_MergeCells":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MergeCells;
                case "ResourceKey_NoBorders":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_NoBorders;
                case "ResourceKey_OutsideBorders":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_OutsideBorders;
                case "ResourceKey_RightBorder":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_RightBorder;
                case "ResourceKey_SplitCells":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_SplitCells;
                case "ResourceKey_Table_DistributeColumns":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Table_DistributeColumns;
                case "ResourceKey_Table_DistributeRows":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Table_DistributeRows;
                case "ResourceKey_Subtotal":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Subtotal;
                case "ResourceKey_TableDetails":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableDetails;
                case "ResourceKey_TableFooter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableFooter;
                case "ResourceKey_TableHeader":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableHeader;
                case "ResourceKey_TopBorder":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TopBorder;
                case "ResourcesKey_100StackedArea":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_100StackedArea;
                case "ResourcesKey_100StackedBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_100StackedBar;
                case "ResourcesKey_100StackedColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_100StackedColumn;
                case "ResourcesKey_Add":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Add;
                case "ResourcesKey_BandedList_DeleteGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BandedList_DeleteGroup;
                case "ResourcesKey_BandedList_EditGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BandedList_EditGroup;
                case "ResourceKey_DVChart_PlotTemplate":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate;
                case "ResourceKey_DVChart_PlotTemplate_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Column;
                case "ResourceKey_DVChart_PlotTemplate_Bar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Bar;
                case "ResourceKey_DVChart_PlotTemplate_Line":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Line;
                case "ResourceKey_DVChart_PlotTemplate_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Area;
                case "ResourceKey_DVChart_PlotTemplate_Pie":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Pie;
                case "ResourceKey_DVChart_PlotTemplate_Miscellaneous":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Miscellaneous;
                case "ResourceKey_DVChart_PlotTemplate_Radar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Radar;
                case "ResourceKey_DVChart_PlotTemplate_Range":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Range;
                case "ResourceKey_DVChart_PlotTemplate_Spiral":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Spiral;
                case "ResourceKey_DVChart_PlotTemplate_Polar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_PlotTemplate_Polar;
                case "ResourceKey_Bullet_Orientation":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Bullet_Orientation;
                case "ResourcesKey_Sparkline_SparklineType":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_SparklineType;
                case "ResourcesKey_DVChart_Column_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Column_Column;
                case "ResourcesKey_DVChart_Column_StackedColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Column_StackedColumn;
                case "ResourcesKey_DVChart_Column_PercentStackedColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Column_PercentStackedColumn;
                case "ResourcesKey_DVChart_Bar_Bar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Bar_Bar;
                case "ResourcesKey_DVChart_Bar_StackedBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Bar_StackedBar;
                case "ResourcesKey_DVChart_Bar_PercentStackedBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Bar_PercentStackedBar;
                case "ResourceKey_DVChart_Line_Line":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Line_Line;
                case "ResourceKey_DVChart_Line_SmoothLine":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Line_SmoothLine;
                case "ResourceKey_DVChart_Area_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Area_Area;
                case "ResourceKey_DVChart_Area_StackedArea":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Area_StackedArea;
                case "ResourceKey_DVChart_Area_PercentStackedArea":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Area_PercentStackedArea;
                case "ResourceKey_DVChart_Pie_Pie":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Pie_Pie;
                case "ResourceKey_DVChart_Pie_Doughnut":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Pie_Doughnut;
                case "ResourceKey_DVChart_Miscellaneous_Pyramid":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Pyramid;
                case "ResourceKey_DVChart_Miscellaneous_Funnel":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Funnel;
                case "ResourceKey_DVChart_Miscellaneous_Bubble":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Bubble;
                case "ResourceKey_DVChart_Miscellaneous_Scatter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Scatter;
                case "ResourceKey_DVChart_Miscellaneous_Gantt":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Gantt;
                case "ResourceKey_DVChart_Miscellaneous_Candlestick":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Candlestick;
                case "ResourceKey_DVChart_Miscellaneous_HighLowClose":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_HighLowClose;
                case "ResourceKey_DVChart_Miscellaneous_HighLowOpenClose":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_HighLowOpenClose;
                case "ResourceKey_DVChart_Miscellaneous_Gauge":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Miscellaneous_Gauge;
                case "ResourceKey_TableCell":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableCell;
                case "ResourceKey_TableColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableColumn;
                case "ResourceKey_TableRow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableRow;
                case "ResourceKey_ReportsDefault":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ReportsDefault;
                case "ResourceKey_Alignment":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Alignment;
                case "ResourceKey_BandedList":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_BandedList;
                case "ResourceKey_Barcode":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Barcode;
                case "ResourceKey_BulletGraph":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_BulletGraph;
                case "ResourceKey_Calendar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Calendar;
                case "ResourceKey_Chart":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Chart;
                case "ResourceKey_ChartCategories":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartCategories;
                case "ResourceKey_ChartData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartData;
                case "ResourceKey_ChartSeries":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ChartSeries;
                case "ResourceKey_Checkbox":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Checkbox;
                case "ResourceKey_DvChart":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChart;
                case "ResourceKey_DVChart_Radar_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Radar_Area;
                case "ResourceKey_DVChart_Radar_Bubble":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Radar_Bubble;
                case "ResourceKey_DVChart_Radar_Line":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Radar_Line;
                case "ResourceKey_DVChart_Radar_Scatter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Radar_Scatter;
                case "ResourceKey_DVChart_Range_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Range_Area;
                case "ResourceKey_DVChart_Range_Bar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Range_Bar;
                case "ResourceKey_DVChart_Range_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DVChart_Range_Column;
                case "ResourceKey_DvChartCategory":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartCategory;
                case "ResourceKey_DvChartColor":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartColor;
                case "ResourceKey_DvChartCustomLabel":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartCustomLabel;
                case "ResourceKey_DvChartDetail":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartDetail;
                case "ResourceKey_DvChartPointer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartPointer;
                case "ResourceKey_DvChartShape":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartShape;
                case "ResourceKey_DvChartSize":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartSize;
                case "ResourceKey_DvChartText":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartText;
                case "ResourceKey_DvChartValues":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_DvChartValues;
                case "ResourceKey_FixedPage":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_FixedPage;
                case "ResourceKey_List":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_List;
                case "ResourceKey_List_Header_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_List_Header_Column;
                case "ResourceKey_List_Header_Row":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_List_Header_Row;
                case "ResourceKey_MapLayers":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MapLayers;
                case "ResourceKey_Matrix":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Matrix;
                case "ResourceKey_MatrixCell":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MatrixCell;
                case "ResourceKey_MatrixDynaGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MatrixDynaGroup;
                case "ResourceKey_MatrixGroupHeader":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MatrixGroupHeader;
                case "ResourceKey_MatrixStaticGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_MatrixStaticGroup;
                case "ResourceKey_SparklineGraph":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_SparklineGraph;
                case "ResourceKey_TableContCell":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableContCell;
                case "ResourceKey_TableMergedCell":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableMergedCell;
                case "ResourceKey_TableMergedContCell":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_TableMergedContCell;
                case "ResourceKey_Tablix_Above":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Above;
                case "ResourceKey_Tablix_AddColGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddColGroup;
                case "ResourceKey_Tablix_AddGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroup;
                case "ResourceKey_Tablix_AddGroupAfter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupAfter;
                case "ResourceKey_Tablix_AddGroupBefore":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupBefore;
                case "ResourceKey_Tablix_AddGroupChild":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupChild;
                case "ResourceKey_Tablix_AddGroupLeft":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupLeft;
                case "ResourceKey_Tablix_AddGroupParent":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupParent;
                case "ResourceKey_Tablix_AddGroupRight":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddGroupRight;
                case "ResourceKey_Tablix_AddRowGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddRowGroup;
                case "ResourceKey_Tablix_AddTotal":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddTotal;
                case "ResourceKey_Tablix_AddTotalAfter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddTotalAfter;
                case "ResourceKey_Tablix_AddTotalBefore":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_AddTotalBefore;
                case "ResourceKey_Tablix_Below":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Below;
                case "ResourceKey_Tablix_Body":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Body;
                case "ResourceKey_Tablix_Corner":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Corner;
                case "ResourceKey_Tablix_DeleteColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_DeleteColumn;
                case "ResourceKey_Tablix_DeleteGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_DeleteGroup;
                case "ResourceKey_Tablix_DeleteRow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_DeleteRow;
                case "ResourceKey_Tablix_DistributeColumns":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_DistributeColumns;
                case "ResourceKey_Tablix_DistributeRows":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_DistributeRows;
                case "ResourceKey_Tablix_EditGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_EditGroup;
                case "ResourceKey_Tablix_GroupColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_GroupColumn;
                case "ResourceKey_Tablix_GroupRow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_GroupRow;
                case "ResourceKey_Tablix_Header_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Header_Column;
                case "ResourceKey_Tablix_Header_Row":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Header_Row;
                case "ResourceKey_Tablix_Hierarchy_Column":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Hierarchy_Column;
                case "ResourceKey_Tablix_Hierarchy_Row":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Hierarchy_Row;
                case "ResourceKey_Tablix_InsertColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsertColumn;
                case "ResourceKey_Tablix_InsertRow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsertRow;
                case "ResourceKey_Tablix_InsideGroup_Above":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Above;
                case "ResourceKey_Tablix_InsideGroup_Below":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Below;
                case "ResourceKey_Tablix_InsideGroup_Left":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Left;
                case "ResourceKey_Tablix_InsideGroup_Right":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_InsideGroup_Right;
                case "ResourceKey_Tablix_Left":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Left;
                case "ResourceKey_Tablix_MergeCells":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_MergeCells;
                case "ResourceKey_Tablix_OutsideGroup_Above":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Above;
                case "ResourceKey_Tablix_OutsideGroup_Below":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Below;
                case "ResourceKey_Tablix_OutsideGroup_Left":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Left;
                case "ResourceKey_Tablix_OutsideGroup_Right":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_OutsideGroup_Right;
                case "ResourceKey_Tablix_Right":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_Right;
                case "ResourceKey_Tablix_SplitCells":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Tablix_SplitCells;
                case "ResourceKey_Textbox":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Textbox;
                case "ResourcesKey_ActualSize":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ActualSize;
                case "ResourcesKey_AddLineLayer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_AddLineLayer;
                case "ResourcesKey_AddPointLayer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_AddPointLayer;
                case "ResourcesKey_AddPolygonLayer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_AddPolygonLayer;
                case "ResourcesKey_AddTileLayer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_AddTileLayer;
                case "ResourcesKey_CenterPointProperties":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_CenterPointProperties;
                case "ResourcesKey_Chart_ChartAppearance":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Chart_ChartAppearance;
                case "ResourcesKey_Chart_ChartData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Chart_ChartData;
                case "ResourcesKey_Chart_ChartLegend":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Chart_ChartLegend;
                case "ResourcesKey_Chart_XAxis":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Chart_XAxis;
                case "ResourcesKey_Chart_YAxis":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Chart_YAxis;
                case "ResourcesKey_DVChart_Polar_PercentStackedPolar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Polar_PercentStackedPolar;
                case "ResourcesKey_DVChart_Polar_Polar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Polar_Polar;
                case "ResourcesKey_DVChart_Polar_StackedPolar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Polar_StackedPolar;
                case "ResourcesKey_DVChart_Spiral_PercentStackedSpiral":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_PercentStackedSpiral;
                case "ResourcesKey_DVChart_Spiral_Spiral":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_Spiral;
                case "ResourcesKey_DVChart_Spiral_StackedSpiral":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DVChart_Spiral_StackedSpiral;
                case "ResourcesKey_EmbedAllSpatialData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_EmbedAllSpatialData;
                case "ResourcesKey_EmbedSpatialData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_EmbedSpatialData;
                case "ResourcesKey_EmbedTiles":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_EmbedTiles;
                case "ResourcesKey_EmbedVisibleSpatialData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_EmbedVisibleSpatialData;
                case "ResourcesKey_InsertColumnLeft":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_InsertColumnLeft;
                case "ResourcesKey_InsertColumnRight":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_InsertColumnRight;
                case "ResourcesKey_InsertRowAbove":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_InsertRowAbove;
                case "ResourcesKey_InsertRowBelow":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_InsertRowBelow;
                case "ResourcesKey_LayerData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_LayerData;
                case "ResourcesKey_PropertyDialog":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_PropertyDialog;
                case "ResourcesKey_Reset":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Reset;
                case "ResourcesKey_ScatterSmoothLines":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ScatterSmoothLines;
                case "ResourcesKey_Script":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Script;
                case "ResourcesKey_ShowCenterPoints":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ShowCenterPoints;
                case "ResourcesKey_SimpleArea":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleArea;
                case "ResourcesKey_SimpleBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleBar;
                case "ResourcesKey_SimpleColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleColumn;
                case "ResourcesKey_SimpleDoughnut":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleDoughnut;
                case "ResourcesKey_SimpleLine":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleLine;
                case "ResourcesKey_SimplePie":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimplePie;
                case "ResourcesKey_SimpleScatter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SimpleScatter;
                case "ResourcesKey_SmoothLine":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_SmoothLine;
                case "ResourcesKey_Sparkline_Area":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_Area;
                case "ResourcesKey_Sparkline_Columns":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_Columns;
                case "ResourcesKey_Sparkline_EditGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_EditGroup;
                case "ResourcesKey_Sparkline_Line":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_Line;
                case "ResourcesKey_Sparkline_StackedBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_StackedBar;
                case "ResourcesKey_Sparkline_Whiskers":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Sparkline_Whiskers;
                case "ResourcesKey_StackedArea":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_StackedArea;
                case "ResourcesKey_StackedBar":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_StackedBar;
                case "ResourcesKey_StackedColumn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_StackedColumn;
                case "ResourcesKey_ThreeLineBreak":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ThreeLineBreak;
                case "ResourcesKey_ZoomIn":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ZoomIn;
                case "ResourcesKey_ZoomOut":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ZoomOut;
                case "ResourcesKey_ZoomValue":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ZoomValue;
                case "ResourceKey_Borders":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Borders;
                case "ResourceKey_ReportsLayout":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ReportsLayout;
                case "ResourceKey_ReportsFormatting":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_ReportsFormatting;
                case "ResourceKey_View":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_View;
                case "ResourceKey_Report":
                    return Resources.Ddr.ToolbarBuilderResources.ResourceKey_Report;
                case "ResourcesKey_Duplicate":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Duplicate;
                case "ResourcesKey_Insert":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Insert;
                case "ResourcesKey_BandedList_Footer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BandedList_Footer;
                case "ResourcesKey_BandedList_Header":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BandedList_Header;
                case "ResourcesKey_BandedList_InsertGroup":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BandedList_InsertGroup;
                case "ResourcesKey_BorderColor":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BorderColor;
                case "ResourcesKey_BorderStyle":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BorderStyle;
                case "ResourcesKey_BorderWidth":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_BorderWidth;
                case "ResourcesKey_Bubble":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Bubble;
                case "ResourcesKey_Bullet_EditRange":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Bullet_EditRange;
                case "ResourcesKey_Bullet_Horizontal":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Bullet_Horizontal;
                case "ResourcesKey_Bullet_Vertical":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Bullet_Vertical;
                case "ResourcesKey_Calendar_EditData":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Calendar_EditData;
                case "ResourcesKey_Candlestick":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Candlestick;
                case "ResourcesKey_ChangeMasterReport":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ChangeMasterReport;
                case "ResourcesKey_Delete":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Delete;
                case "ResourcesKey_Designer":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Designer;
                case "ResourcesKey_DuplicateCurrentPage":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_DuplicateCurrentPage;
                case "ResourcesKey_Edit":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Edit;
                case "ResourcesKey_EmbeddedImages":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_EmbeddedImages;
                case "ResourcesKey_ExplodedDoughnut":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ExplodedDoughnut;
                case "ResourcesKey_ExplodedPie":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ExplodedPie;
                case "ResourcesKey_Funnel":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Funnel;
                case "ResourcesKey_Gantt":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Gantt;
                case "ResourcesKey_HighLowClose":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_HighLowClose;
                case "ResourcesKey_Kagi":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Kagi;
                case "ResourcesKey_OpenHighLowClose":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_OpenHighLowClose;
                case "ResourcesKey_PageFooter":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_PageFooter;
                case "ResourcesKey_PageHeader":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_PageHeader;
                case "ResourcesKey_Plain":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Plain;
                case "ResourcesKey_PointAndFigure":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_PointAndFigure;
                case "ResourcesKey_Preview":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Preview;
                case "ResourcesKey_Pyramid":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Pyramid;
                case "ResourcesKey_Renko":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_Renko;
                case "ResourcesKey_ReportParameters":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ReportParameters;
                case "ResourcesKey_ReportProperties":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ReportProperties;
                case "ResourcesKey_ScatterLines":
                    return Resources.Ddr.ToolbarBuilderResources.ResourcesKey_ScatterLines;
                // A name not listed above, including a misspelled key, comes back as its own text
                // rather than failing.
                default:
                    return name;
            }
        }

        /// <summary>
        /// For each context menu, gathers its groups and makes three passes per group: buttons
        /// whose parent is the group, then menus whose parent is the group, then placements stored
        /// under the group. This append order lasts only until SortAndAdjustCommandBars sorts the
        /// list. Each finished list is stored under the command id generated from the menu id, and
        /// the context is returned as the manager.
        /// </summary>
        private static ICommandBarManager CreateCommandBarManager(ToolbarBuilderContext context)
        {
            // Context menus are handled in load order, and each gets a fresh list that is filled
            // and then stored.
            foreach (var contextMenu in context.ContextMenus)
            {
                IList<CommandBarItem> commandBarContextMenu = new List<CommandBarItem>();

                // GatherGroups yields FindGroups results first, followed by placements stored
                // directly under the context menu id.
                foreach (var g in GatherGroups(contextMenu.Id, context))
                {
                    CreateCommandBarButtonsFromButtons(g, commandBarContextMenu, context);

                    CreateCommandBarMenuFromMenus(g, commandBarContextMenu, context);

                    CreateCommandBarButtonsFromCommandPlacements(g, commandBarContextMenu, context);
                }

                // A context menu that gathered no items is still stored, with an empty list.
                context.CommandBarContextMenus.Add(context.CommandResolver.GenerateCommandId(contextMenu.Id), commandBarContextMenu);
            }

            return context;
        }

        /// <summary>
        /// Builds a submenu the same way a context menu is built. Nested submenus come from
        /// recursion through CreateCommandBarMenuFromMenus and through placements that resolve to
        /// menus. Items are appended unsorted; SortItems sorts them later when it reaches this
        /// menu.
        /// </summary>
        private static CommandBarMenu CreateCommandBarMenu(Menu menu, ToolbarBuilderContext context)
        {
            if (menu == null)
            {
                return null;
            }

            // The caption is looked up by the menu's "guid:id" string, while
            // CreateCommandBarButton looks up by the generated CommandID. A null or empty result
            // falls back to the menu's own CommandName.
            var stringFromCommandResourceManager = context.StringResolver.GetString(menu.Id, StringType.CommandName);
            var commandBarMenu = new CommandBarMenu(string.IsNullOrEmpty(stringFromCommandResourceManager)
                ? menu.Strings.CommandName
                : stringFromCommandResourceManager);
            foreach (var g in GatherGroups(menu.Id, context))
            {
                CreateCommandBarButtonsFromButtons(g, commandBarMenu.Items, context);

                CreateCommandBarMenuFromMenus(g, commandBarMenu.Items, context);

                CreateCommandBarButtonsFromCommandPlacements(g, commandBarMenu.Items, context);
            }

            // These are set after the children are built. The caller assigns GroupPriority, and
            // the placement path also overwrites this Priority.
            commandBarMenu.CommandId = context.CommandResolver.GenerateCommandId(menu.Id);
            commandBarMenu.Priority = menu.Priority;
            if (commandBarMenu.Image == null)
            {
                // The icon size scales with form DPI from 16 pixels at 96 DPI: 120 DPI gives 20
                // and 144 DPI gives 24. The cast truncates, so 110 DPI gives 18 rather than 18.33.
                commandBarMenu.Image = context.ImageResolver.GetIcon(menu.Id, (int)(16f * (float)Scaling.DpiForm / 96f));
            }

            return commandBarMenu;
        }

        /// <summary>
        /// Scans Menus, not ContextMenus, in load order for entries whose ParentId equals the group
        /// id. Each built submenu gets the group's priority as GroupPriority so that SortItems can
        /// separate groups.
        /// </summary>
        private static void CreateCommandBarMenuFromMenus(IdPriority groupId, IList<CommandBarItem> items, ToolbarBuilderContext context)
        {
            foreach (var childMenu in context.Menus.Where(m => m.ParentId == groupId.Id))
            {
                var menu = CreateCommandBarMenu(childMenu, context);
                menu.GroupPriority = groupId.Priority;
                items.Add(menu);
            }
        }

        /// <summary>
        /// Picks buttons whose ParentId equals the group id, in the enumeration order of
        /// Buttons.Values. The later sort decides their final order.
        /// </summary>
        private static void CreateCommandBarButtonsFromButtons(IdPriority groupId, IList<CommandBarItem> items, ToolbarBuilderContext context)
        {
            foreach (var b in context.Buttons.Values.Where(b => b.ParentId == groupId.Id))
            {
                var cmdButton = CreateCommandBarButton(b, context);
                cmdButton.GroupPriority = groupId.Priority;
                items.Add(cmdButton);
            }
        }

        /// <summary>
        /// The command id is created first because both the string and image lookups use it. Text
        /// comes from the string resolver's ButtonText for that id, with the Button's own
        /// ButtonText as fallback. An image is requested only when no Icon was given. ImageId is
        /// set from the Icon in every case, so it is null when there is none.
        /// </summary>
        private static CommandBarButton CreateCommandBarButton(Button b, ToolbarBuilderContext context)
        {
            var cmdButton = new CommandBarButton();
            cmdButton.CommandId = context.CommandResolver.GenerateCommandId(b.Id);

            var stringFromCommandResourceManager = context.StringResolver.GetString(cmdButton.CommandId, StringType.ButtonText);
            if (string.IsNullOrEmpty(stringFromCommandResourceManager))
            {
                // This value is null when the Button element had no ButtonText.
                cmdButton.Text = b.Strings.ButtonText;
            }
            else
            {
                cmdButton.Text = stringFromCommandResourceManager;
            }

            if (b.Icon.IsEmpty())
            {
                cmdButton.Image = context.ImageResolver.GetImage(cmdButton.CommandId);
            }

            cmdButton.ImageId = b.Icon.Id;

            Keys key;
            // The shortcut is found by the button's "guid:id" string, and Keys.None is not
            // applied.
            if (context.Keys.TryGetValue(b.Id, out key) && key != Keys.None)
            {
                cmdButton.Shortcut = key;
            }

            cmdButton.Priority = b.Priority;

            return cmdButton;
        }

        /// <summary>
        /// Turns the placements stored under a group id into items. A placement id is resolved in a
        /// fixed order: a Button with that id, then a Menu in Menus with that id, otherwise a plain
        /// CommandBarButton. Whatever the kind, Priority is replaced by the placement's priority
        /// and GroupPriority by the group's.
        /// </summary>
        private static void CreateCommandBarButtonsFromCommandPlacements(IdPriority groupId, IList<CommandBarItem> items, ToolbarBuilderContext context)
        {
            var cpTree = context.CommandPlacements.Search(groupId.Id);
            if (cpTree == null)
            {
                // No node for this id means no placement named it as parent, so nothing is added.
                return;
            }

            foreach (TreeNode cpNode in cpTree.Nodes)
            {
                // Nodes without a CommandPlacement value are skipped, such as the parent-id nodes
                // LoadCommandPlacements adds.
                if (!(cpNode.Value is CommandPlacement cp))
                {
                    continue;
                }

                CommandBarItem item;
                // The lookup key is the placement's "guid:id" string, the same form LoadButtons
                // gives Button.Id.
                if (context.Buttons.TryGetValue(cp.Id, out var button))
                {
                    // CommandPlacement is Button.
                    item = CreateCommandBarButton(button, context);
                }
                else
                {
                    // Only Menus is searched. An id that belongs to a context menu is not matched
                    // here and falls through to the bare-button case.
                    var menu = context.Menus.FirstOrDefault(x => x.Id == cp.Id);
                    if (menu != null)
                    {
                        item = CreateCommandBarMenu(menu, context);
                    }
                    else
                    {
                        // CommandPlacement is CommandBarButton.
                        item = new CommandBarButton { CommandId = context.CommandResolver.GenerateCommandId(cp.Id) };
                        // GetText resolves by the numeric part of the CommandID. An empty result
                        // makes the raw "guid:id" string the caption.
                        item.Text = GetText(item.CommandId);
                        if (string.IsNullOrEmpty(item.Text))
                        {
                            item.Text = cp.Id;
                        }

                        // ImageId takes the text between the first and second colon, so "G:42"
                        // gives "42". An id without a colon is used whole.
                        item.ImageId = cp.Id.Contains(':') ? cp.Id.Split(':')[1] : cp.Id;
                    }
                }

                // For a Button found above, this replaces the priority the Button element carried.
                item.Priority = cp.Priority;
                item.GroupPriority = groupId.Priority;

                var cmdButton = item as CommandBarButton;
                // Only CommandBarButton items receive a shortcut here, so a menu built from a
                // placement gets none.
                if (cmdButton != null && context.Keys.TryGetValue(cp.Id, out Keys key) && key != Keys.None)
                {
                    cmdButton.Shortcut = key;
                }

                items.Add(item);
            }
        }

        /// <summary>
        /// Each stored value is cast to List&lt;CommandBarItem&gt;, which matches the List
        /// instances CreateCommandBarManager creates.
        /// </summary>
        private static void SortAndAdjustCommandBars(ToolbarBuilderContext context)
        {
            foreach (List<CommandBarItem> commandBarItems in context.CommandBarContextMenus.Values)
            {
                // Sort uses CommandBarItem's own ordering. Separators depend on which items end up
                // as neighbours, so they are inserted only after this order is final.
                commandBarItems.Sort();
                SortItems(commandBarItems);
            }
        }

        /// <summary>
        /// Walks the sorted list from the end, sorting and processing each submenu's items
        /// recursively, and inserts a CommandBarSeparator wherever two neighbours have different
        /// GroupPriority. Inserting at i + 1 puts the separator between item i and the later item
        /// just visited and leaves indexes 0..i unchanged. The backward loop therefore continues
        /// without adjustment and never visits a separator. Separators appear only between items,
        /// never at either end.
        /// </summary>
        private static void SortItems(IList<CommandBarItem> items)
        {
            // -1 means no item has been seen yet, so the last item only records its group
            // priority.
            int lastGroupPriority = -1;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                var menu = item as CommandBarMenu;
                if (menu != null)
                {
                    // A submenu's items are sorted and separated the same way before the outer
                    // loop compares this menu's own GroupPriority.
                    menu.Items.Sort();
                    SortItems(menu.Items);
                }

                if (lastGroupPriority == -1)
                {
                    lastGroupPriority = item.GroupPriority;
                }
                else if (item.GroupPriority != lastGroupPriority)
                {
                    // Example with GroupPriority 1, 1, 2: at i = 2, last becomes 2. At i = 1 the
                    // values differ, so a separator goes in at index 2 and last becomes 1. At i =
                    // 0 nothing changes, giving 1, 1, separator, 2.
                    items.Insert(i + 1, new CommandBarSeparator());
                    lastGroupPriority = item.GroupPriority;
                }
            }
        }

        /// <summary>
        /// Lists the groups under a menu or context-menu id: first what context.FindGroups returns,
        /// then every placement stored directly under that id, each turned into an IdPriority with
        /// its own id and priority. Such a placement acts as a group: the builders then look for
        /// buttons, menus and placements whose parent is the placement id. No item is built for the
        /// placement itself on this path.
        /// </summary>
        private static IEnumerable<IdPriority> GatherGroups(string id, ToolbarBuilderContext context)
        {
            List<IdPriority> groupIdList = context.FindGroups(id);
            var cpTree = context.CommandPlacements.Search(id);
            if (cpTree != null)
            {
                groupIdList.AddRange(cpTree.Nodes.Select(cpNode => cpNode.Value).OfType<CommandPlacement>().Select(cp => new IdPriority(cp.Id, cp.Priority)));
            }

            return groupIdList;
        }

        /// <summary>
        /// Gives captions for bare placement buttons, chosen by CommandID.ID alone; the Guid part
        /// of the CommandID is not consulted. An unlisted number returns an empty string, which the
        /// caller replaces with the placement id.
        /// </summary>
        private static string GetText(CommandID command)
        {
            switch (command.ID)
            {
                case CommandId.LayoutToolbarAlignBottom:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignBottom;
                case CommandId.LayoutToolbarAlignHorizCenters:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignHorizCenters;
                case CommandId.LayoutToolbarAlignLeft:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignLeft;
                case CommandId.LayoutToolbarAlignRight:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignRight;
                case CommandId.LayoutToolbarAlignToGrid:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignToGrid;
                case CommandId.LayoutToolbarAlignTop:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignTop;
                case CommandId.LayoutToolbarAlignVertCenters:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarAlignVertCenters;
                case CommandId.LayoutToolbarBringToFront:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarBringToFront;
                case CommandId.LayoutToolbarCenterHorizontally:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarCenterHorizontally;
                case CommandId.LayoutToolbarCenterVerically:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarCenterVerically;
                case CommandId.LayoutToolbarHorizSpaceConcatenate:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarHorizSpaceConcatenate;
                case CommandId.LayoutToolbarHorizSpaceDecrease:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarHorizSpaceDecrease;
                case CommandId.LayoutToolbarHorizSpaceIncrease:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarHorizSpaceIncrease;
                case CommandId.LayoutToolbarHorizSpaceMakeEqual:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarHorizSpaceMakeEqual;
                case CommandId.LayoutToolbarSendToBack:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarSendToBack;
                case CommandId.LayoutToolbarSizeToControl:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarSizeToControl;
                case CommandId.LayoutToolbarSizeToControlHeight:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarSizeToControlHeight;
                case CommandId.LayoutToolbarSizeToControlWidth:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarSizeToControlWidth;
                case CommandId.LayoutToolbarSizeToGrid:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarSizeToGrid;
                case CommandId.LayoutToolbarVertSpaceConcatenate:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarVertSpaceConcatenate;
                case CommandId.LayoutToolbarVertSpaceDecrease:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarVertSpaceDecrease;
                case CommandId.LayoutToolbarVertSpaceIncrease:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarVertSpaceIncrease;
                case CommandId.LayoutToolbarVertSpaceMakeEqual:
                    return Resources.ReportViewerWinForms.Resources.LayoutToolbarVertSpaceMakeEqual;
                case CommandId.FormatToolbarBackColor:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarBackColor;
                case CommandId.FormatToolbarBold:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarBold;
                case CommandId.FormatToolbarForeColor:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarForeColor;
                case CommandId.FormatToolbarItalic:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarItalic;
                case CommandId.FormatToolbarJustifyCenter:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarJustifyCenter;
                case CommandId.FormatToolbarJustifyLeft:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarJustifyLeft;
                case CommandId.FormatToolbarJustifyRight:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarJustifyRight;
                case CommandId.FormatToolbarUnderline:
                    return Resources.ReportViewerWinForms.Resources.FormatToolbarUnderline;
                case CommandId.FormatMenuShowGrid:
                    return Resources.ReportViewerWinForms.Resources.FormatMenuShowGrid;
                case CommandId.EditMenuCopy:
                    return Resources.ReportViewerWinForms.Resources.EditMenuCopy;
                case CommandId.EditMenuCut:
                    return Resources.ReportViewerWinForms.Resources.EditMenuCut;
                case CommandId.EditMenuDelete:
                    return Resources.ReportViewerWinForms.Resources.EditMenuDelete;
                case CommandId.ContextMenuProperties:
                    return Resources.ReportViewerWinForms.Resources.ContextMenuProperties;
                case CommandId.EditMenuPaste:
                    return Resources.ReportViewerWinForms.Resources.EditMenuPaste;
                case CommandId.ReportMenuFixedLayoutProperties:
                    return Resources.CommonResources.ReportMenuFixedLayoutProperties;
                default:
                    return string.Empty;
            }
        }
    }
}
