/*
 * Shows a reports library as a tree: one fixed root node whose children are built from the library
 * service's report entries of the visible type, each with its nested entries. Setting
 * ReportDesigner subscribes to report-type changes and fetches the library service from the
 * designer host. Setting that service subscribes to report additions and rebuilds the tree. Icons
 * live in paired image lists, untouched source copies and displayed copies; the displayed copies
 * are recolored against the tree background through InvertIcon, and the pair is rebuilt at the
 * current DPI when the font changes. Double-click, drag and the context menu pass entries on to
 * the report, the file loader or the library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Image = System.Drawing.Image;
    using Action = System.Action;
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal class ReportsLibraryControl : UserControl, IObservableColorableControl
    {
        private GrapeCity.ActiveReports.Design.Designer _designer;
        private readonly TreeNode _rootNode;
        /// <summary>
        /// Used whenever no icon is found, so every registered key always maps to some image.
        /// </summary>
        private static readonly Image EmptyImage = new Bitmap(1, 1);
        /// <summary>
        /// GetImageKey returns this key for null keys and for node kinds it does not recognise.
        /// </summary>
        private const string EmptyImageKey = "Unknown";
        private const string rootImageKey = "Root";
        private IContainer components = null;
        internal GrapeCity.ActiveReports.Design.Controls.TreeViewEx treeViewMain;
        internal ReportsLibraryControl()
        {
            // Must run first, because the tree view and the context menu it creates are used by
            // every following step.
            InitializeComponent();
            TreeNode treeNode = new TreeNode(CommonResources.LibraryNodeName)
            {
                ContextMenuStrip = contextMenuStripLibrary,
                Name = "LibraryNode",
                Text = CommonResources.LibraryNodeName
            };
            // The node loaded from resources is discarded, so the tree starts with exactly one
            // root, the node built above.
            this.treeViewMain.Nodes.Clear();
            this.treeViewMain.Nodes.AddRange(new TreeNode[] { treeNode });
            _initialScaleDimensions = AutoScaleDimensions;
            FontChanged += (a, b) =>
            {
                ScaleImages();
            };
            // Recoloring alone would not repaint, so the control and its children are invalidated
            // afterwards.
            ColorsChanged += () =>
            {
                InvertImages();
                this.Invalidate(true);
            };
            // Registration order makes the empty image index 0, which AddItemsRecursively assigns
            // before it sets the real key.
            _images.Add(EmptyImageKey, EmptyImage);
            _images.Add(rootImageKey, CommonResources.ReportsLibrary);
            _images.Add("Page", CommonResources.PageReport);
            _rootNode = treeViewMain.Nodes[0];
            _rootNode.SelectedImageKey = _rootNode.ImageKey = rootImageKey;
            treeViewMain.ImageList = _images.Images;
            treeViewMain.DoubleClick += TreeViewMainOnDoubleClick;
            // Replaces the image list just assigned with one sized for the current DPI.
            ScaleImages();
        }
        internal System.Drawing.Image ReportsLibraryNodeImage
        {
            get { return _images[rootImageKey]; }
            // The source list is updated too, so later rescaling or recoloring keeps the new
            // image; the key must already be registered, as the constructor does.
            set { _images[rootImageKey] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value; }
        }
        internal System.Drawing.Image PageNodeImage
        {
            get { return _images["Page"]; }
            set { _images["Page"] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey("Page")] = value; }
        }
        /// <summary>
        /// Optional lookup by type name that both Find methods try first; a null result falls back
        /// to toolbox images.
        /// </summary>
        internal Func<string, Image> GetImageFunction;
        private readonly SizeF _initialScaleDimensions;
        private ImageCollection _images = new ImageCollection();
        /// <summary>
        /// Rebuilds both lists at the DPI-scaled size from the unscaled source images, swaps them
        /// in, then recolors, because the new displayed copies are uncolored originals.
        /// </summary>
        private void ScaleImages()
        {
            var result = new ImageCollection();
            result.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(result.Images.ImageSize);
            result.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(result.SourceImages.ImageSize);
            foreach (string key in _images.SourceImages.Images.Keys)
            {
                Image image = _images.SourceImages.Images[key];
                result.Add(key, image);
            }

            _images = result;
            treeViewMain.ImageList = _images.Images;
            InvertImages();
        }
        private void TreeViewMainOnDoubleClick(object a, System.EventArgs b)
        {
            // With no selected node nothing is inserted; the type check lets only dependent
            // nodes be inserted.
            if (this.treeViewMain.SelectedNode?.Tag is not DependentNode itemNode)
                return;
            GetAvailableServiceProvider().FindService<IReportPartHost>().AddReportPart(itemNode);
        }
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddFromFile;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripLibrary;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hideMenuItem;
        /// <summary>
        /// Only report entries whose Type equals this value are listed or added; nothing in this
        /// class changes it from Page.
        /// </summary>
        private ReportsLibraryReportType? _visibleNodesType = ReportsLibraryReportType.Page;
        internal GrapeCity.ActiveReports.Design.Designer ReportDesigner
        {
            get { return _designer; }
            set
            {
                // The old designer is detached first so that its report-type events no longer
                // refresh this tree.
                if (_designer != null)
                {
                    _designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
                    ReportsLibraryService = null;
                }

                _designer = value;
                if (_designer != null)
                {
                    _designer.ReportTypeChanged += OnDesignerReportTypeChanged;
                    // The cast keeps only the concrete ReportsLibraryService; any other
                    // implementation leaves the service null. Each assignment rebuilds the tree.
                    ReportsLibraryService = _designer.DesignerHost.FindService<IReportsLibraryService>() as ReportsLibraryService;
                }
            }
        }
        internal IReportsLibraryService ReportsLibraryService
        {
            get { return _reportsLibraryService; }
            set
            {
                if (_reportsLibraryService != null)
                {
                    _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
                }

                // A value of another implementation is stored as null, so the tree stays empty and
                // the context menu is disabled.
                _reportsLibraryService = value as ReportsLibraryService;
                if (_reportsLibraryService != null)
                {
                    _reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;
                }

                // Rebuilds on every assignment, including null, which empties the tree.
                this.RefreshItems();
                this.contextMenuStripLibrary.Enabled = ReportsLibraryService != null;
            }
        }
        /// <summary>
        /// Preferred over the designer host when services are looked up.
        /// </summary>
        internal IServiceProvider ServiceProvider { get; set; }
        private void OnLibraryReportAdded(ReportLibrary a, ReportEntry b)
        {
            var reportsLibrary = a;
            var newReportNode = b;
            // Entries of other report types are ignored, matching the filter in RefreshItems.
            if (newReportNode.Type == _visibleNodesType)
            {
                if (this.InvokeRequired)
                {
                    // Re-enters this method on the UI thread with the captured arguments, because
                    // tree nodes may only be changed there.
                    this.BeginInvoke((System.Action)(() => OnLibraryReportAdded(reportsLibrary, newReportNode)));
                    return;
                }

                this.treeViewMain.BeginUpdate();

                // Only the new subtree is added rather than rebuilding, and the returned node is
                // expanded below.
                var node = AddItemsRecursively(_rootNode.Nodes, newReportNode);

                this.treeViewMain.EndUpdate();
                // New nodes start with uncolored icons, so the recoloring pass runs after they are
                // in place.
                this.InvertImages();

                _rootNode.Expand();
                node.ExpandAll();
            }
        }
        private void OnDesignerReportTypeChanged(object a, System.EventArgs b)
        {
            // The sender is assumed to be the designer; a report of null disables the whole
            // control.
            var designer = (GrapeCity.ActiveReports.Design.Designer)a;

            if (designer.Report == null)
            {
                this.Enabled = false;
                return;
            }

            this.Enabled = true;
            RefreshItems();
        }
        private ReportsLibraryService _reportsLibraryService;
        /// <summary>
        /// Registers an image lazily on first use of a key, so the fallback runs at most once per
        /// key. Later entries with the same key reuse that image, and a null fallback result is
        /// stored as the empty image so the key still resolves.
        /// </summary>
        private string GetImageKey(string key, Func<Image> fallback)
        {
            if (key == null) return EmptyImageKey;

            if (!this._images.ContainsKey(key))
            {
                Image i = fallback() ?? EmptyImage;
                this._images.Add(key, i);
            }

            return key;
        }
        private Image FindPageImageByItemType(ReportItemEntry item)
        {
            // Custom items are looked up by Type, built-in ones by full type name.
            var image = (Bitmap)this.GetImageFunction?.Invoke(item.IsCustomReportItem
                ? item.Type
                : item.TypeFullName);
            if (image == null)
            {
                var toolBoxProvider = new ReportItemToolboxProvider2();

                // Falls back to the first toolbox item whose custom type name, or short type name,
                // equals Type for custom items, or whose full name equals TypeFullName otherwise.
                image = toolBoxProvider.GetToolboxItems()
                                       .Where(a => item.IsCustomReportItem
                                                       ? (ReportDesignHelpers.GetCustomItemTypeName(a.Type) ?? a.Type.Name) == item.Type
                                                       : a.Type.FullName == item.TypeFullName)
                                       .Select(a => a.Bitmap)
                                       .FirstOrDefault();
            }

            image?.MakeTransparent();
            return image;
        }
        /// <summary>
        /// Tries the lookup function first, then the inherited ToolboxBitmapAttribute of the type;
        /// returns null if neither yields an image.
        /// </summary>
        private Image FindSectionImageByItemType(Type type)
        {
            var image = this.GetImageFunction?.Invoke(type.FullName);
            if (image == null)
            {
                var customAttributes = type.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
                image = customAttributes.Length == 0 ? null : ((ToolboxBitmapAttribute)customAttributes[0]).GetImage(type);
            }

            return image;
        }
        private string GetImageKey(LibraryNode a)
        {
            // Report items are keyed by full name joined with Type, so "A.B" and "C" give "A.BC";
            // serialized data uses the short type name; report entries use the enum name, such as
            // "Page" registered in the constructor.
            return a switch
            {
                ReportItemEntry itemNode => GetImageKey(itemNode.TypeFullName + itemNode.Type,
                    () => FindPageImageByItemType(itemNode)),
                SerializedDataEntry item => GetImageKey(item.Type.Name,
                    () => FindSectionImageByItemType(item.Type)),
                ReportEntry reportNode => reportNode.Type.ToString(),
                _ => EmptyImageKey
            };
        }
        /// <summary>
        /// Builds depth first: children are attached before the node joins the collection, so each
        /// subtree enters the tree at once, and the new node is returned for the caller to expand.
        /// </summary>
        private TreeNode AddItemsRecursively(TreeNodeCollection nodes, LibraryNode library)
        {
            var treeNode = new TreeNode(library.Name)
            {
                Tag = library,
                ImageIndex = 0,
                ContextMenuStrip = contextMenuStripLibrary
            };
            // Setting the key after ImageIndex makes the node use this key's image.
            treeNode.SelectedImageKey = treeNode.ImageKey = GetImageKey(library);

            foreach (LibraryNode child in library.Children)
            {
                AddItemsRecursively(treeNode.Nodes, child);
            }
            nodes.Add(treeNode);
            return treeNode;
        }
        private void RefreshItems()
        {
            treeViewMain.BeginUpdate();
            // The tree is cleared first so that a designer with no report leaves the library empty
            // rather than showing stale entries.
            _rootNode.Nodes.Clear();
            // A null designer is not treated as one with no report, so items can still be listed when only
            // ServiceProvider and the service are set.
            if (_designer != null && _designer.Report == null)
            {
                treeViewMain.EndUpdate();
                return;
            }

            if (_reportsLibraryService != null)
            {
                // The root's tag lets HideSelectedNode find a parent library node for top-level
                // entries.
                _rootNode.Tag = _reportsLibraryService.Library.Root;
                foreach (var node in _reportsLibraryService.Library.GetReports().Where(a => a.Type == _visibleNodesType))
                {
                    AddItemsRecursively(_rootNode.Nodes, node);
                }
            }

            this.InvertImages();
            treeViewMain.EndUpdate();
            // Runs after EndUpdate so the expansion applies to the rebuilt nodes.
            treeViewMain.ExpandAll();
        }
        private void toolStripMenuItemAddFromFile_Click(object a, System.EventArgs b)
        {
            // Without a library service there is nowhere to load the file into.
            if (_reportsLibraryService == null)
                return;

            using OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = CommonResources.AddToLibraryDialogFilter;
            // A missing UI service is treated as no open report, and a warning is shown instead of
            // the dialog.
            if (GetAvailableServiceProvider().FindService<IUIService>() == null)
            {
                ArMessageBox.Show(this, CommonResources.WarningReportIsNotOpen, CommonResources.WarningCaption,
                    CommonResources.WarningCaption, MessageBoxIcon.Exclamation);
                return;
            }
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // The file is handed to the service; the tree is not changed here.
                _reportsLibraryService.LoadFromFile(new FileInfo(fileDialog.FileName));
            }
        }
        private void OnClearMenuItemClick(object a, System.EventArgs b)
        {
            Clear();
        }
        private void treeViewMain_ItemDrag(object a, System.Windows.Forms.ItemDragEventArgs b)
        {
            // Only dependent entries can be dragged; the tag itself is the drag data, offered as a
            // copy.
            if (!(b.Item is TreeNode { Tag: DependentNode } node))
                return;
            var item = (DependentNode)node.Tag;
            treeViewMain.DoDragDrop(item, DragDropEffects.Copy);
        }
        private void contextMenuStripLibrary_Opening(object a, System.ComponentModel.CancelEventArgs b)
        {
            var selectedNode = this.treeViewMain.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            // Hide is offered only for report entries and dependent nodes; with no selection, the
            // visibility left from the previous opening stays.
            hideMenuItem.Visible = selectedNode.Tag is LibraryNode and (ReportEntry or DependentNode);
        }
        private void hideMenuItem_Click(object a, System.EventArgs b)
        {
            HideSelectedNode();
        }
        /// <summary>
        /// The ServiceProvider property wins; otherwise the designer host is used, and null is
        /// returned when neither is set.
        /// </summary>
        private IServiceProvider GetAvailableServiceProvider()
        {
            var provider = ServiceProvider;
            if (provider == null)
            {
                if (_designer == null)
                {
                    return null;
                }

                provider = _designer.DesignerHost;
            }

            return provider;
        }
        internal void Add(GrapeCity.ActiveReports.PageReport report, string path)
        {
            // Does nothing when no library service is set.
            _reportsLibraryService?.AddReport(report, path);
        }
        internal void Clear()
        {
            ((IReportsLibraryService)_reportsLibraryService)?.Clear();
            RefreshItems();
        }
        internal void HideSelectedNode()
        {
            var node = treeViewMain.SelectedNode;
            if (node == null)
            {
                return;
            }

            // The root has no parent, so it can never be hidden; top-level entries use the root's
            // tag set in RefreshItems.
            var parent = node.Parent?.Tag as LibraryNode;
            if (parent == null)
            {
                return;
            }

            var library = node.Tag as LibraryNode;
            if (library == null)
            {
                return;
            }

            // Only report entries and dependent nodes are removed, first from the library model,
            // then from the tree. The tree node goes even when no service is set.
            if (library is ReportEntry or DependentNode)
            {
                _reportsLibraryService?.Library.DeleteItem(parent, library);
                node.Parent.Nodes.Remove(node);
            }
        }
        /// <summary>
        /// Returns the enumerable collection of colorable elements that are subordinated to this element.
        /// </summary>
        /// <returns>The collection of ColorableElement.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return treeViewMain.GetComponentElements()
                .Concat(contextMenuStripLibrary.GetComponentElements());
        }

        /// <summary>
        /// Returns the enumerable collection of colorable controls that are subordinated to this control.
        /// </summary>
        /// <returns>The collection of IColorableControl.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// Gets or sets the callback, which should be called to apply colors for the specified control.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Gets or sets the event queue for notification about colors changes.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }

        /// <summary>
        /// Gets or sets the function for convert color for iconic elements.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }
        /// <summary>
        /// Does nothing without InvertIcon. Each pass rebuilds a displayed image from its untouched
        /// source copy, so repeated calls do not compound the recoloring.
        /// </summary>
        private void InvertImages()
        {
            if (InvertIcon == null)
                return;

            Action<TreeNode> UpdateNodeIconRecursive = null;
            UpdateNodeIconRecursive = a =>
            {
                // Nodes addressed by index take priority; key-addressed nodes are handled only
                // when the index is -1.
                if (a.ImageIndex != -1)
                {
                    _images[a.ImageIndex] =
                        (Image) InvertIcon(new Bitmap(_images.SourceImages.Images[a.ImageIndex]),
                            treeViewMain.BackColor);
                }
                else
                    if (a.ImageKey != string.Empty)
                {
                    _images[a.ImageKey] =
                        (Image) InvertIcon(new Bitmap(_images.SourceImages.Images[a.ImageKey]),
                            treeViewMain.BackColor);
                }
                // Recurses into children, so every node at every depth, the root included, is
                // recolored.
                EnumerableExtensions3.ForEach(a.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
            };

            treeViewMain.BeginUpdate();
            EnumerableExtensions3.ForEach(treeViewMain.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
            treeViewMain.EndUpdate();
        }
        protected override void Dispose(bool a)
        {
            if (a && components != null)
            {
                components.Dispose();
            }

            // Detaches from the library event so that later additions no longer reach this
            // control.
            if (a && _reportsLibraryService != null)
            {
                _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
            }
            base.Dispose(a);
        }
        /// <summary>
        /// Menu texts are set from CommonResources after ApplyResources, so they override the
        /// resource text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsLibraryControl));
            this.contextMenuStripLibrary = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemAddFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeViewMain = new GrapeCity.ActiveReports.Design.Controls.TreeViewEx();
            this.contextMenuStripLibrary.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripLibrary
            // 
            this.contextMenuStripLibrary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripMenuItemAddFromFile,
                this.clearToolStripMenuItem,
                this.hideMenuItem});
            this.contextMenuStripLibrary.Name = "contextMenuStripLibrary";
            resources.ApplyResources(this.contextMenuStripLibrary, "contextMenuStripLibrary");
            this.contextMenuStripLibrary.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripLibrary_Opening);
            // 
            // toolStripMenuItemAddFromFile
            // 
            this.toolStripMenuItemAddFromFile.Name = "toolStripMenuItemAddFromFile";
            resources.ApplyResources(this.toolStripMenuItemAddFromFile, "toolStripMenuItemAddFromFile");
            this.toolStripMenuItemAddFromFile.Text = CommonResources.AddReportIntoLibraryFromFile;
            this.toolStripMenuItemAddFromFile.Click += new System.EventHandler(this.toolStripMenuItemAddFromFile_Click);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
            this.clearToolStripMenuItem.Text = CommonResources.ClearLibraryReports;
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.OnClearMenuItemClick);
            // 
            // hideMenuItem
            // 
            this.hideMenuItem.Name = "hideMenuItem";
            resources.ApplyResources(this.hideMenuItem, "hideMenuItem");
            this.hideMenuItem.Text = CommonResources.HideLibraryItem;
            this.hideMenuItem.Click += new System.EventHandler(this.hideMenuItem_Click);
            // 
            // treeViewMain
            // 
            resources.ApplyResources(this.treeViewMain, "treeViewMain");
            this.treeViewMain.HideSelection = false;
            this.treeViewMain.Name = "treeViewMain";
            this.treeViewMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            (System.Windows.Forms.TreeNode)resources.GetObject("treeViewMain.Nodes")});
            this.treeViewMain.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewMain_ItemDrag);
            // 
            // ReportsLibraryControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewMain);
            this.Name = "ReportsLibraryInternal";
            this.contextMenuStripLibrary.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Keeps two lists under the same keys: Add fills both, while the indexers read and write
        /// only the displayed list, leaving SourceImages as originals for rescaling and recoloring.
        /// </summary>
        private class ImageCollection
        {
            public ImageList Images { get; } = new ImageList();
            public ImageList SourceImages { get; } = new ImageList();
            public Image this[int index]
            {
                get
                {
                    return this.Images.Images[index];
                }
                set
                {
                    this.Images.Images[index] = value;
                }
            }
            public Image this[string key]
            {
                get
                {
                    return this.Images.Images[key];
                }
                set
                {
                    // Resolves the key to its index, so the key must already have been added.
                    this[this.Images.Images.IndexOfKey(key)] = value;
                }
            }
            public void Add(string key, Image image)
            {
                this.Images.Images.Add(key, image);
                this.SourceImages.Images.Add(key, image);
            }
            public bool ContainsKey(string key)
            {
                return this.Images.Images.ContainsKey(key);
            }
        }
    }
}
