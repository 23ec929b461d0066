/*
 * Shows a report designer's non-visual components as a list of icons and keeps that list in step
 * with the designer's services. Items enter through AddComponent and leave through the
 * ComponentRemoved event. Each item holds its component in Tag, and ApplySelection pushes the
 * selected items' Tags to the selection service. Rename and Name-change events update item text
 * unless Loading is set. Cut, copy, paste and delete move components through a designer
 * transaction and the clipboard. Drag-drop and paste of toolbox items create components through
 * the host. The constructor registers the large-icon and line-up menu commands, and Dispose
 * removes them.
 */
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    /// <summary>
    /// A ListView that acts as the component tray for a ReportDesigner. It needs a non-null
    /// designer whose Host supplies an IMenuCommandService, because the constructor and Dispose
    /// call that service without a null check.
    /// </summary>
    [ProvideProperty("Location", typeof(IComponent))]
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal sealed class ReportComponentTray : ListView, IColorableControl
    {
        private readonly IDesignerHost _host;

        private readonly ReportDesigner _reportDesigner;

        /// <summary>
        /// Toolbox item taken from the data in OnDragEnter and created by OnDragDrop. It is only
        /// replaced when a later drag carries a toolbox item.
        /// </summary>
        private ToolboxItem _toolboxItem;

        /// <summary>
        /// Image lists owned by _components. AddComponent appends one icon to each list per
        /// component that has a toolbox bitmap.
        /// </summary>
        private ImageList _imageListSmall;

        private ImageList _imageListLarge;

        private IContainer _components;

        private readonly ISelectionService _selectionService;

        private readonly IComponentChangeService _componentChangeService;

        private readonly IMenuCommandService _menuCommandService;

        /// <summary>
        /// Menu commands either found already registered with the menu service or created and added
        /// by the constructor.
        /// </summary>
        private readonly MenuCommand _menuCmdLargeIcons;

        private readonly MenuCommand _menuCmdLineupIcons;

        private IARDesignerService _eudService;

        /// <summary>
        /// Gives the theming system one background element, whose ApplyColor callback writes the
        /// colour straight into BackColor.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new ColorableElement[]{new ColorableElement()
            {
                ControlType = ControlType.Panel,
                ElementType = ElementType.Background,
                ApplyColor = (Color color) => {
                    BackColor = color;
                    return;
                }
            }};
        }

        /// <summary>
        /// The tray has no child controls to theme, so an empty sequence is returned.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Reports false on any thread that is not single-threaded apartment, because OLE
        /// drag-and-drop only works on STA threads. The stored value is kept and shows through
        /// again on an STA thread.
        /// </summary>
        public override bool AllowDrop
        {
            get
            {
                if (Thread.CurrentThread.ApartmentState != ApartmentState.STA)
                {
                    return false;
                }
                return base.AllowDrop;
            }
            set
            {
                base.AllowDrop = value;
            }
        }

        /// <summary>
        /// Order matters here: InitializeComponent must run first so the image lists exist, and the
        /// host must be read from the designer before any service lookup.
        /// </summary>
        public ReportComponentTray(ReportDesigner designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }
            InitializeComponent();
            _menuCmdLargeIcons = null;
            AllowDrop = true;
            AutoArrange = false;
            MultiSelect = true;
            BorderStyle = BorderStyle.None;
            BackColor = SystemColors.Control;
            View = System.Windows.Forms.View.LargeIcon;
            _reportDesigner = designer;
            _host = designer.Host;
            _menuCommandService = (IMenuCommandService)_host.GetService(typeof(IMenuCommandService));
            // Commands that are already registered are reused instead of added a second time,
            // which would make AddCommand throw for a duplicate ID.
            _menuCmdLargeIcons = _menuCommandService.FindCommand(StandardCommands.ShowLargeIcons);
            if (_menuCmdLargeIcons == null)
            {
                _menuCmdLargeIcons = new MenuCommand(OnLargeIcons, StandardCommands.ShowLargeIcons);
                _menuCmdLargeIcons.Enabled = true;
                _menuCmdLargeIcons.Checked = _largeIcons;
                _menuCmdLargeIcons.Visible = true;
                _menuCommandService.AddCommand(_menuCmdLargeIcons);
            }
            _menuCmdLineupIcons = _menuCommandService.FindCommand(StandardCommands.LineupIcons);
            if (_menuCmdLineupIcons == null)
            {
                _menuCmdLineupIcons = new MenuCommand(OnArrangeIcons, StandardCommands.LineupIcons);
                _menuCmdLineupIcons.Enabled = true;
                _menuCmdLineupIcons.Visible = true;
                _menuCommandService.AddCommand(_menuCmdLineupIcons);
            }
            _selectionService = (_host.GetService(typeof(ISelectionService)) as ISelectionService);
            // Background colour choice: the tray colour style wins, then HighlightColor, and
            // SystemColors.Info is used only when the UI service has neither. Without a UI service
            // the Control colour set above stays.
            IUIService uIService = _host.GetService(typeof(IUIService)) as IUIService;
            if (uIService != null)
            {
                Color color = SystemColors.Info;
                IDictionary styles = uIService.Styles;
                if (styles.Contains("VsColorDesignerTray"))
                {
                    color = (Color)styles["VsColorDesignerTray"];
                }
                else if (styles.Contains("HighlightColor"))
                {
                    color = (Color)styles["HighlightColor"];
                }
                BackColor = color;
                Font = (Font)uIService.Styles["DialogFont"];
            }
            _componentChangeService = (_host.GetService(typeof(IComponentChangeService)) as IComponentChangeService);
            // The three handlers subscribed here keep item text and membership in step with the
            // designer. Dispose detaches the same three.
            if (_componentChangeService != null)
            {
                _componentChangeService.ComponentRename += new ComponentRenameEventHandler(componentChangeService_ComponentRename);
                _componentChangeService.ComponentRemoved += new ComponentEventHandler(componentChangeService_ComponentRemoved);
                _componentChangeService.ComponentChanged += new ComponentChangedEventHandler(componentChangeService_ComponentChanged);
            }
        }

        /// <summary>
        /// The report designer's command processor gets the first chance at every shortcut key.
        /// Returning true when it handles one stops the ListView from also acting on the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_reportDesigner != null)
            {
                if (_reportDesigner.CommandProcessor.ProcessCmdKey(keyData))
                {
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Cleanup runs only once, on the explicit disposing path, because of the IsDisposed check.
        /// It detaches the change handlers and removes both menu commands from the shared menu
        /// service.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!IsDisposed)
                {
                    if (_componentChangeService != null)
                    {
                        _componentChangeService.ComponentRename -= new ComponentRenameEventHandler(componentChangeService_ComponentRename);
                        _componentChangeService.ComponentRemoved -= new ComponentEventHandler(componentChangeService_ComponentRemoved);
                        _componentChangeService.ComponentChanged -= new ComponentChangedEventHandler(componentChangeService_ComponentChanged);
                    }
                    _menuCommandService.RemoveCommand(_menuCmdLargeIcons);
                    _menuCommandService.RemoveCommand(_menuCmdLineupIcons);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting the current value does nothing. Any other value keeps the menu check mark, the
        /// View mode and the painted state in line with the flag.
        /// </summary>
        public bool ShowLargeIcons
        {
            get
            {
                return _largeIcons;
            }
            set
            {
                if (_largeIcons == value)
                {
                    return;
                }
                _largeIcons = value;
                _menuCmdLargeIcons.Checked = ShowLargeIcons;
                View = (_largeIcons ? System.Windows.Forms.View.LargeIcon : System.Windows.Forms.View.SmallIcon);
                Invalidate(true);
            }
        }

        /// <summary>
        /// Adds one item per design-time-visible component. Site.Name is the key, so a second
        /// component with a name already in the tray is ignored. The new item becomes the only
        /// selection, and that selection is pushed to the selection service.
        /// </summary>
        public void AddComponent(IComponent component)
        {
            if (!CanDisplayComponent(component))
            {
                return;
            }
            string text = component.Site.Name;
            foreach (object obj in Items)
            {
                if (((ListViewItem)obj).Text == text)
                {
                    return;
                }
            }
            ListViewItem listViewItem = new ListViewItem(text);
            listViewItem.Tag = component;
            int imageIndex = -1;
            Type type = component.GetType();
            // Bitmaps that are not 16x16 or 32x32 are rescaled to those sizes, so every image in a
            // list matches that list's ImageSize.
            ToolboxBitmapAttribute toolboxBitmapAttribute = TypeDescriptor.GetAttributes(type)[typeof(ToolboxBitmapAttribute)] as ToolboxBitmapAttribute;
            if (toolboxBitmapAttribute != null)
            {
                Bitmap bitmap = toolboxBitmapAttribute.GetImage(type, false) as Bitmap;
                if (bitmap != null && (bitmap.Width != 16 || bitmap.Height != 16))
                {
                    bitmap = new Bitmap(bitmap, new Size(16, 16));
                }
                _imageListSmall.ImageSize = bitmap.Size;
                _imageListSmall.Images.Add(bitmap);
                bitmap = (toolboxBitmapAttribute.GetImage(type, true) as Bitmap);
                if (bitmap != null && (bitmap.Width != 32 || bitmap.Height != 32))
                {
                    bitmap = new Bitmap(bitmap, new Size(32, 32));
                }
                _imageListLarge.ImageSize = bitmap.Size;
                _imageListLarge.Images.Add(bitmap);
                // The index is taken from the large list. Both lists grow by one image per
                // component, so the same index points at that component's icon in either view.
                imageIndex = _imageListLarge.Images.Count - 1;
            }
            // The host is activated and the tray focused before selecting, so the new item shows
            // as focused and selected in the active designer.
            _host.Activate();
            Focus();
            listViewItem.ImageIndex = imageIndex;
            SelectedItems.Clear();
            Items.Add(listViewItem);
            listViewItem.Selected = true;
            listViewItem.Focused = true;
            ApplySelection();
            if (EUDService != null)
            {
                EUDService.OnLayoutChanged(LayoutChangeType.ControlAdd);
            }
        }

        /// <summary>
        /// Removes only the first item whose Tag is this component, and notifies the designer
        /// service of a delete only when an item was actually removed.
        /// </summary>
        public void RemoveComponent(IComponent component)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Tag == component)
                {
                    Items.RemoveAt(i);
                    if (EUDService != null)
                    {
                        EUDService.OnLayoutChanged(LayoutChangeType.ControlDelete);
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only components that carry DesignTimeVisibleAttribute.Yes among their attributes are
        /// shown in the tray.
        /// </summary>
        private static bool CanDisplayComponent(IComponent component)
        {
            return TypeDescriptor.GetAttributes((object)component).Contains(DesignTimeVisibleAttribute.Yes);
        }

        /// <summary>
        /// Builds the two image lists at 16x16 and 32x32, owned by _components, and attaches them
        /// as the small and large lists. HideSelection is turned on and the default size is set.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new System.ComponentModel.Container();
            _imageListSmall = new ImageList(_components);
            _imageListLarge = new ImageList(_components);
            _imageListSmall.ImageSize = new System.Drawing.Size(16, 16);
            _imageListSmall.TransparentColor = System.Drawing.Color.Transparent;
            _imageListLarge.ImageSize = new System.Drawing.Size(32, 32);
            _imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            LargeImageList = _imageListLarge;
            SmallImageList = _imageListSmall;
            HideSelection = true;
            Size = new System.Drawing.Size(400, 100);
        }

        /// <summary>
        /// Takes bits 16 to 31 and sign-extends them. For a value whose high word is 0xFFFE and low
        /// word 0x0005, it returns -2.
        /// </summary>
        public static int SignedHIWORD(int value)
        {
            return (int)((short)(value >> 16 & 65535)) << 16 >> 16;
        }

        /// <summary>
        /// Sign-extends the low 16 bits. For 0x0001FFFF, the upper word is dropped and the result
        /// is -1.
        /// </summary>
        public static int SignedLOWORD(int value)
        {
            return (int)((short)(value & 65535)) << 16 >> 16;
        }

        /// <summary>
        /// The IntPtr overloads go through long and keep only the low 32 bits before the word is
        /// split.
        /// </summary>
        public static int SignedLOWORD(IntPtr value)
        {
            return ReportComponentTray.SignedLOWORD((int)(long)value);
        }

        public static int SignedHIWORD(IntPtr value)
        {
            return ReportComponentTray.SignedHIWORD((int)(long)value);
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            // For message 123, the point packed in LParam is unpacked as two signed 16-bit words,
            // low word X and high word Y, and a context menu is shown at it. The base procedure
            // still runs afterwards.
            if (m.Msg == 123)
            {
                Point point = Point.Empty;
                point.X = ReportComponentTray.SignedLOWORD(m.LParam);
                point.Y = ReportComponentTray.SignedHIWORD(m.LParam);
                Focus();
                if (_menuCommandService != null)
                {
                    // Records this tray as the control the menu was opened on, before the menu is
                    // shown.
                    _reportDesigner.CurrentContextMenuControl = this;
                    // With nothing selected, the general tray menu appears. With a selection,
                    // Delete is enabled first and then the selection menu is shown.
                    if (SelectedItems.Count < 1)
                    {
                        _menuCommandService.ShowContextMenu(MenuCommands.ComponentTrayMenu, point.X, point.Y);
                    }
                    else
                    {
                        MenuCommand menuCommand = _menuCommandService.FindCommand(StandardCommands.Delete);
                        if (menuCommand != null)
                        {
                            menuCommand.Enabled = true;
                        }
                        _menuCommandService.ShowContextMenu(MenuCommands.TraySelectionMenu, point.X, point.Y);
                    }
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Accepts a drag as a copy only when the toolbox service recognises the data as a toolbox
        /// item. That item is deserialized now so that OnDragDrop can create it.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            IToolboxService toolboxService = _host.GetService(typeof(IToolboxService)) as IToolboxService;
            if (toolboxService != null)
            {
                if (toolboxService.IsToolboxItem(e.Data, _host))
                {
                    e.Effect = DragDropEffects.Copy;
                    _toolboxItem = toolboxService.DeserializeToolboxItem(e.Data, _host);
                }
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (_toolboxItem != null)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// The drop creates the item cached by OnDragEnter, if there is one. The drop data itself
        /// is not read again here.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (_toolboxItem != null)
            {
                InvokeToolboxItem(_toolboxItem);
            }
        }

        /// <summary>
        /// Component creation runs inside one transaction, so it can be undone as a single step.
        /// The created components then replace the current selection, and focus returns to the tray
        /// even when there is no host.
        /// </summary>
        public void InvokeToolboxItem(ToolboxItem toolboxItem)
        {
            if (_host != null)
            {
                using (DesignerTransaction designerTransaction = _host.CreateTransaction("Creating " + toolboxItem.DisplayName))
                {
                    IComponent[] array = toolboxItem.CreateComponents(_host);
                    designerTransaction.Commit();
                    ISelectionService selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
                    if (selectionService != null)
                    {
                        selectionService.SetSelectedComponents(array, SelectionTypes.Replace);
                    }
                }
            }
            Focus();
        }

        /// <summary>
        /// Flips the command's check mark and picks the View from the new state. The ShowLargeIcons
        /// flag itself is left unchanged.
        /// </summary>
        private void OnLargeIcons(object sender, System.EventArgs e)
        {
            _menuCmdLargeIcons.Checked = !_menuCmdLargeIcons.Checked;
            View = (_menuCmdLargeIcons.Checked ? System.Windows.Forms.View.LargeIcon : System.Windows.Forms.View.SmallIcon);
        }

        /// <summary>
        /// Only turns on AutoArrange, which the constructor had switched off.
        /// </summary>
        private void OnArrangeIcons(object sender, System.EventArgs e)
        {
            AutoArrange = true;
        }

        /// <summary>
        /// A cut is a copy followed by a delete. The wait cursor is restored in finally even when
        /// either step throws.
        /// </summary>
        internal void OnCut()
        {
            Cursor current = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Copy();
                Delete();
            }
            finally
            {
                Cursor.Current = current;
            }
        }

        /// <summary>
        /// Does nothing unless every selected component belongs to the tray. The selection is
        /// cleared before the components are destroyed, and the root component is never destroyed.
        /// The transaction description is formatted with the number of selected items.
        /// </summary>
        private void Delete()
        {
            if (!CanDelete())
            {
                return;
            }
            ICollection copySelection = GetCopySelection();
            using (DesignerTransaction designerTransaction = _host.CreateTransaction(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.CommandSetCutMultiple, copySelection.Count)))
            {
                _selectionService.SetSelectedComponents(new object[0], SelectionTypes.Replace);
                foreach (object obj in copySelection)
                {
                    IComponent component = obj as IComponent;
                    if (component != _host.RootComponent && component != null)
                    {
                        _host.DestroyComponent(component);
                    }
                }
                designerTransaction.Commit();
            }
            // After deletion, the first remaining item becomes the selection. When the tray is
            // empty, the root component is selected instead, so the designer always ends up with
            // something selected.
            if (Items.Count > 0)
            {
                SelectedItems.Clear();
                Items[0].Selected = true;
                Items[0].Focused = true;
                ApplySelection();
            }
            else
            {
                _selectionService.SetSelectedComponents(new object[]
                {
                    _host.RootComponent
                }, SelectionTypes.Replace);
            }
            if (EUDService != null)
            {
                EUDService.OnLayoutChanged(LayoutChangeType.ControlDelete);
            }
        }

        /// <summary>
        /// Collects the Tag, which is the component, of each selected tray item as a new list.
        /// Later changes to the ListView selection do not alter it.
        /// </summary>
        private ICollection GetCopySelection()
        {
            return SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).ToList();
        }

        internal void OnCopy()
        {
            Copy();
        }

        /// <summary>
        /// Serializes the selected components with the designer serialization service, then turns
        /// that object into XML. The text goes on the clipboard as a UTF-8 stream under a custom
        /// format name that OnPaste reads back. If the serialization service is missing, the
        /// clipboard is left untouched.
        /// </summary>
        private void Copy()
        {
            if (_selectionService == null)
            {
                return;
            }
            Cursor current = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                ICollection copySelection = GetCopySelection();
                IDesignerSerializationService designerSerializationService = _host.GetService(typeof(IDesignerSerializationService)) as IDesignerSerializationService;
                if (designerSerializationService == null)
                {
                    return;
                }
                object obj = designerSerializationService.Serialize(copySelection);
                XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                using (StringWriter stringWriter = new StringWriter())
                {
                    xmlSerializer.Serialize(stringWriter, obj);
                    string s = stringWriter.ToString();
                    MemoryStream data = new MemoryStream(Encoding.UTF8.GetBytes(s));
                    Clipboard.SetDataObject(new DataObject("CF_ARDESIGNERCOMPONENTS", data));
                    return;
                }
            }
            finally
            {
                Cursor.Current = current;
            }
        }

        /// <summary>
        /// Pasting runs in two transactions. The first turns clipboard data into components, either
        /// from the custom stream written by Copy or from a toolbox item. The second adds the
        /// components to the host container and notifies listeners.
        /// </summary>
        internal void OnPaste()
        {
            Cursor current = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (_host == null)
                {
                    return;
                }
                IDataObject dataObject = Clipboard.GetDataObject();
                ICollection collection = null;
                using (DesignerTransaction designerTransaction = _host.CreateTransaction("CommandSetPaste"))
                {
                    object data = dataObject.GetData("CF_ARDESIGNERCOMPONENTS");
                    if (data is Stream)
                    {
                        IDesignerSerializationService designerSerializationService = _host.GetService(typeof(IDesignerSerializationService)) as IDesignerSerializationService;
                        if (designerSerializationService != null)
                        {
                            // XmlSerializer needs the concrete type that Copy wrote. That type is
                            // found by serializing an empty array, which yields the same kind of
                            // object the serialization service returns.
                            XmlSerializer xmlSerializer = new XmlSerializer(designerSerializationService.Serialize(new object[0]).GetType());
                            collection = designerSerializationService.Deserialize(xmlSerializer.Deserialize((Stream)data));
                        }
                    }
                    else
                    {
                        IToolboxService toolboxService = _host.GetService(typeof(IToolboxService)) as IToolboxService;
                        if (toolboxService != null && toolboxService.IsSupported(dataObject, _host))
                        {
                            ToolboxItem toolboxItem = toolboxService.DeserializeToolboxItem(dataObject, _host);
                            if (toolboxItem != null)
                            {
                                collection = toolboxItem.CreateComponents(_host);
                                // Components created from a toolbox item get their designers'
                                // default property values, as they would when placed from the
                                // toolbox.
                                foreach (ComponentDesigner componentDesigner in (from created in collection.OfType<IComponent>()
                                                                                 select _host.GetDesigner(created)).OfType<ComponentDesigner>())
                                {
                                    componentDesigner.OnSetComponentDefaults();
                                }
                            }
                        }
                    }
                    designerTransaction.Commit();
                }
                if (collection != null)
                {
                    if (collection.Count > 0)
                    {
                        using (DesignerTransaction designerTransaction2 = _host.CreateTransaction("CommandSetPaste"))
                        {
                            foreach (object obj in collection)
                            {
                                IComponent component = obj as IComponent;
                                if (component != null)
                                {
                                    string text = null;
                                    if (component.Site != null)
                                    {
                                        text = component.Site.Name;
                                    }
                                    IContainer container = _host.Container;
                                    if (container != null)
                                    {
                                        IComponent rootComponent = _host.RootComponent;
                                        for (IComponent component2 = (_selectionService.PrimarySelection as IComponent) ?? rootComponent; component2 != null; component2 = rootComponent)
                                        {
                                            IDesigner designer = _host.GetDesigner(rootComponent);
                                            IDesigner designer2 = _host.GetDesigner(component2);
                                            if (designer == designer2)
                                            {
                                                break;
                                            }
                                        }
                                        // A pasted name already used in the container is dropped,
                                        // and Add is given null, so that the container assigns a
                                        // fresh unique name instead of rejecting a duplicate.
                                        if (text != null && container.Components[text] != null)
                                        {
                                            text = null;
                                        }
                                        container.Add(component, text);
                                    }
                                }
                            }
                            // The selection is cleared, and the BringToFront command is invoked
                            // when it is registered, before the layout-change notice and the
                            // commit.
                            _selectionService.SetSelectedComponents(new object[0], SelectionTypes.Replace);
                            MenuCommand menuCommand = _menuCommandService.FindCommand(StandardCommands.BringToFront);
                            if (menuCommand != null)
                            {
                                menuCommand.Invoke();
                            }
                            if (EUDService != null)
                            {
                                EUDService.OnLayoutChanged(LayoutChangeType.ControlAdd);
                            }
                            designerTransaction2.Commit();
                        }
                    }
                }
            }
            finally
            {
                Cursor.Current = current;
            }
        }

        /// <summary>
        /// Returns true only when every component in the designer's current selection is a tray
        /// item. An empty selection also returns true, because the loop has nothing to reject.
        /// </summary>
        internal bool CanDelete()
        {
            if (_selectionService == null)
            {
                return false;
            }
            ICollection selectedComponents = _selectionService.GetSelectedComponents();
            if (selectedComponents == null)
            {
                return false;
            }
            foreach (object o in selectedComponents)
            {
                bool flag = Items.Cast<ListViewItem>().Any<ListViewItem>(item => item.Tag == o);
                if (!flag)
                {
                    return false;
                }
            }
            return true;
        }

        internal void OnDelete()
        {
            Cursor current = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Delete();
            }
            finally
            {
                Cursor.Current = current;
            }
        }

        /// <summary>
        /// Renames only the first tray item holding this component. A null component or an empty
        /// name leaves the tray unchanged.
        /// </summary>
        private void UpdateComponentName(IComponent changedComponent, string newName)
        {
            IComponent component = changedComponent;
            if (component == null || string.IsNullOrEmpty(newName))
            {
                return;
            }
            IEnumerable<ListViewItem> tray = from item in Items.Cast<ListViewItem>()
                                             where item.Tag == component
                                             select item;
            foreach (ListViewItem current in tray)
            {
                current.Text = newName;
                break;
            }
        }

        /// <summary>
        /// Report controls, sections and the report itself are drawn on the design surface, not in
        /// the tray. Any other IComponent counts as a tray item, and non-components never do.
        /// </summary>
        internal static bool isTrayItem(object value)
        {
            if (value is GrapeCity.ActiveReports.SectionReportModel.ARControl)
            {
                return false;
            }
            if (value is GrapeCity.ActiveReports.SectionReportModel.Section)
            {
                return false;
            }
            if (value is SectionReport)
            {
                return false;
            }
            if (!(value is IComponent))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rename events are ignored while Loading is set, and for anything that is not a tray
        /// item.
        /// </summary>
        private void componentChangeService_ComponentRename(object sender, ComponentRenameEventArgs e)
        {
            if (m_bComponentIsDeserializing)
            {
                return;
            }
            if (e.Component == null)
            {
                return;
            }
            if (!isTrayItem(e.Component))
            {
                return;
            }
            UpdateComponentName(e.Component as IComponent, e.NewName);
        }

        /// <summary>
        /// While true, the rename and change handlers skip their updates. Removal events still
        /// remove items.
        /// </summary>
        internal bool Loading
        {
            get
            {
                return m_bComponentIsDeserializing;
            }
            set
            {
                m_bComponentIsDeserializing = value;
            }
        }

        /// <summary>
        /// Only a change to the member named Name, with non-null old and new values, renames the
        /// item. Every other property change is ignored.
        /// </summary>
        private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (m_bComponentIsDeserializing)
            {
                return;
            }
            if (e.Component == null)
            {
                return;
            }
            if (e.Member == null)
            {
                return;
            }
            if (e.OldValue == null)
            {
                return;
            }
            if (e.NewValue == null)
            {
                return;
            }
            if (!isTrayItem(e.Component))
            {
                return;
            }
            if (e.Member.Name == "Name")
            {
                UpdateComponentName(e.Component as IComponent, e.NewValue as string);
            }
        }

        /// <summary>
        /// Removal is handled even while Loading is set, and components not in the tray simply
        /// match no item.
        /// </summary>
        private void componentChangeService_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            RemoveComponent(e.Component);
        }

        /// <summary>
        /// The designer service sees the mouse-up first. The tray selection is then pushed to the
        /// selection service, so a click on an item selects its component.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseUp(this, e);
            }
            ApplySelection();
        }

        /// <summary>
        /// The designer service is looked up once and cached. Later calls return the cached
        /// instance without asking the host again.
        /// </summary>
        internal IARDesignerService EUDService
        {
            get
            {
                if (_host == null)
                {
                    _eudService = null;
                }
                else if (_eudService == null)
                {
                    _eudService = (_host.GetService(typeof(IARDesignerService)) as IARDesignerService);
                }
                return _eudService;
            }
        }

        internal int GetSelectedItemsCount()
        {
            return SelectedItems.Count;
        }

        /// <summary>
        /// Replaces the designer's selection with the components behind the selected items. When no
        /// item is selected, nothing happens, so the previous designer selection stays.
        /// </summary>
        internal void ApplySelection()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return;
            }
            List<object> list = SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).ToList();
            _selectionService.SetSelectedComponents(list, SelectionTypes.Replace);
        }

        /// <summary>
        /// Backing flag for ShowLargeIcons.
        /// </summary>
        private bool _largeIcons;

        /// <summary>
        /// Backing flag for Loading, checked by the rename and change handlers.
        /// </summary>
        private bool m_bComponentIsDeserializing;
    }
}
