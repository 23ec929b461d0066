/*
 * Displays the page reports held by a reports library service as a tree under one root node, and
 * lets the user add reports from a file, clear the library, hide entries, and double-click or drag
 * a report item into the current report. Setting ReportDesigner looks up the library service from
 * the designer host. The ReportsLibraryService setter then subscribes to ReportAdded and rebuilds
 * the tree through RefreshItems and AddItemsRecursively. Node icons are resolved once per item
 * type and cached in a paired image list. That list keeps each unmodified image next to the
 * displayed one, so InvertImages can recolor icons from the originals whenever colors change, the
 * handle is recreated or nodes are added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.ReportsLibrary.ReportPartConsumer;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class ReportsLibraryInternal : UserControl, IObservableColorableControl
    {
        private Designer _designer;
        private readonly TreeNode _rootNode;
        internal Func<string, Image> GetImageFunction;
        private ReportsLibraryService _reportsLibraryService;
        private IntPtr _lastHandle = IntPtr.Zero;
        /// <summary>
        /// A shared 1x1 bitmap that stands in whenever no icon can be found for an item type, so
        /// every node still gets a valid image key.
        /// </summary>
        static readonly Image EmptyImage = new Bitmap(1, 1);
        const string EmptyImageKey = "Unknown";
        const string rootImageKey = "Root";
        private ImageListWithImmutableCopy _images = new ImageListWithImmutableCopy();
        /// <summary>
        /// Only reports of this type reach the tree, both in RefreshItems and in
        /// OnLibraryReportAdded. The "Page" icon key registered in the constructor matches this
        /// value's ToString().
        /// </summary>
        private readonly ReportsLibraryReportType _visibleNodesType = ReportsLibraryReportType.Page;

        internal ReportsLibraryInternal()
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            contextMenuStripLibrary.Font = DefaultFontFactory.ApplicationDefaultFont;

            var rootNode = new TreeNode(CommonResources.LibraryNodeName)
            {
                ContextMenuStrip = contextMenuStripLibrary,
                Name = "LibraryNode",
                Text = CommonResources.LibraryNodeName
            };

            treeViewMain.Nodes.Clear();
            treeViewMain.Nodes.AddRange(new TreeNode[] { rootNode });
            // On a theme change, every displayed icon is recomputed from its source against the
            // new back color, and the whole control is then repainted.
            ColorsChanged += () =>
            {
                InvertImages();
                Invalidate(true);
            };

            _images.Add(EmptyImageKey, EmptyImage);
            _images.Add(rootImageKey, CommonResources.ReportsLibrary);
            _images.Add("Page", CommonResources.PageReport);

            // The node is read back from the tree rather than kept from the local variable, so
            // _rootNode is the instance that lives in treeViewMain.
            _rootNode = treeViewMain.Nodes[0];
            _rootNode.SelectedImageKey = _rootNode.ImageKey = rootImageKey;
            treeViewMain.ImageList = _images.Images;

            treeViewMain.DoubleClick += TreeViewMainOnDoubleClick;
        }

        internal Image ReportsLibraryNodeImage
        {
            get => _images[rootImageKey];
            // Both lists are written, because InvertImages rebuilds the displayed icon from
            // SourceImages. Writing only the displayed list would bring the old icon back at the
            // next color change.
            set { _images[rootImageKey] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value; }
        }

        internal Image PageNodeImage
        {
            get => _images["Page"];
            set { _images["Page"] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey("Page")] = value; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A handle can be created more than once, for example after a recreate. Images are
            // rescaled only when the handle really differs from the last one seen, so repeated
            // calls with the same handle do no work.
            if (Handle == _lastHandle) return;
            _lastHandle = Handle;
            if (!DesignMode) ScaleImages();
        }

        private void ScaleImages()
        {
            var images = new ImageListWithImmutableCopy();
            // Fresh lists are created so that the scaled ImageSize is set before any image is
            // added. Every source image is then copied in under its existing key, which keeps keys
            // and indexes the same for existing nodes.
            images.Images.ImageSize = Scaling.Scale(this, images.Images.ImageSize);
            images.SourceImages.ImageSize = Scaling.Scale(this, images.SourceImages.ImageSize);

            foreach (var key in _images.SourceImages.Images.Keys)
            {
                var image = _images.SourceImages.Images[key];
                images.Add(key, image);
            }

            // Swapping in the new list drops any inverted copies, so InvertImages must run again
            // afterwards to restore themed icons.
            _images = images;

            treeViewMain.ImageList = _images.Images;
            InvertImages();
        }

        private void TreeViewMainOnDoubleClick(object sender, EventArgs eventArgs)
        {
            // Only leaf report items carry a ReportsLibraryReportItem tag. The root and report
            // nodes are ignored on double-click.
            var item = treeViewMain.SelectedNode?.Tag as ReportsLibraryReportItem;
            if(item is null) return;
            GetAvailableServiceProvider().FindService<IReportPartConsumer>().AddReportPart(item);
        }

        internal Designer ReportDesigner
        {
            get => _designer;
            set
            {
                // The old designer's event and library subscription are released first, so a
                // control moved between designers never reacts to the previous one.
                if (_designer != null)
                {
                    _designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
                    ReportsLibraryService = null;
                }

                _designer = value;
                if (_designer != null)
                {
                    _designer.ReportTypeChanged += OnDesignerReportTypeChanged;
                    ReportsLibraryService =
                        _designer.DesignerHost.FindService<IReportsLibraryService>() as
                            ReportsLibraryService;
                }
            }
        }

        internal IReportsLibraryService ReportsLibraryService
        {
            get => _reportsLibraryService;
            set
            {
                if (_reportsLibraryService != null)
                    _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
                // Any implementation other than ReportsLibraryService is stored as null. In that
                // case nothing is subscribed, the tree is emptied and the context menu is disabled
                // by the next line.
                _reportsLibraryService = value as ReportsLibraryService;
                if (_reportsLibraryService != null)
                    _reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;
                RefreshItems();
                contextMenuStripLibrary.Enabled = ReportsLibraryService is not null;
            }
        }

        private void OnLibraryReportAdded(ReportsLibraryModel reportsLibrary,
            ReportsLibraryReport newReportNode)
        {
            // The type filter runs before any thread marshalling, so reports that would not be
            // shown never cause a BeginInvoke.
            if (newReportNode.Type != _visibleNodesType)
                return;

            if (InvokeRequired)
            {
                // The library may raise ReportAdded off the UI thread. The call re-enters itself
                // on the control's thread and continues past this check there.
                BeginInvoke(new Action(() => { OnLibraryReportAdded(reportsLibrary, newReportNode); }));
                return;
            }

            treeViewMain.BeginUpdate();

            var newNode = AddItemsRecursively(_rootNode.Nodes, newReportNode);
            
            treeViewMain.EndUpdate();
            InvertImages();
            _rootNode.Expand();
            // The new subtree is fully expanded so the new report's items are visible right away.
            newNode.ExpandAll();
        }

        internal IServiceProvider ServiceProvider { get; set; }

        private void OnDesignerReportTypeChanged(object sender, EventArgs eventArgs)
        {
            // While a section report is open the whole panel is disabled. On switching back, the
            // tree is rebuilt, because RefreshItems left it empty while a section report was
            // active.
            if (((Designer)sender).ReportType == ReportType.SectionReport)
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
                RefreshItems();
            }
        }

        /// <summary>
        /// The cache key is the item type itself. create runs only the first time a type is seen,
        /// and a null result is cached as EmptyImage so the lookup is not retried. A null type maps
        /// straight to the "Unknown" key.
        /// </summary>
        private string GetImageKey(string itemType, Func<Image> create)
        {
            if (itemType is null) return EmptyImageKey;
            if (!_images.ContainsKey(itemType))
            {
                var image = create() ?? EmptyImage;
                _images.Add(itemType, image);
            }

            return itemType;
        }

        private Image FindPageImageByItemType(PageReportItem item)
        {
            // Custom items are looked up by their short type name and built-in items by their full
            // type name. The cast requires GetImageFunction to return a Bitmap or null. Without a
            // supplied image, the first toolbox entry whose type matches the same way is used.
            var image = (Bitmap) GetImageFunction?.Invoke(item.IsCustomReportItem ? item.Type : item.TypeFullName);
            if (image is null)
            {
                var factory = new TypeResolver();
                image =
                    (from itemInfo in
                            factory.GetToolboxItems()
                        where
                            item.IsCustomReportItem
                            ? (Utils.GetCustomItemTypeName(itemInfo.Type) ?? itemInfo.Type.Name) == item.Type
                            : itemInfo.Type.FullName == item.TypeFullName
                        select itemInfo.Bitmap).FirstOrDefault();
            }

            // MakeTransparent changes the found bitmap itself, using its lower-left pixel color as
            // the transparent color.
            image?.MakeTransparent();
            return image;
        }

        private Image FindSectionImageByItemType(Type itemType)
        {
            var itemTypeFullName = itemType.FullName;
            var image = GetImageFunction?.Invoke(itemTypeFullName);
            if (image == null)
            {
                var attributes = itemType.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
                // The first ToolboxBitmapAttribute found, including inherited ones, supplies the
                // icon. A type with no such attribute yields null, which GetImageKey turns into
                // EmptyImage.
                image = (attributes.Length == 0) ? null : ((ToolboxBitmapAttribute)attributes[0]).GetImage(itemType);
            }
            return image;
        }

        private string GetImageKey(ReportsLibraryItem item)
        {
            if (item is PageReportItem pageReportItem)
                return GetImageKey(pageReportItem.TypeFullName + pageReportItem.Type,
                    () => FindPageImageByItemType(pageReportItem));

            if (item is SectionReportItem sectionReportItem)
                return GetImageKey(sectionReportItem.Type.Name,
                    () => FindSectionImageByItemType(sectionReportItem.Type));

            // Report nodes use their report type's name as the key, so a page report uses the
            // "Page" image added in the constructor.
            if (item is ReportsLibraryReport reportItem) return reportItem.Type.ToString();
            return EmptyImageKey;
        }

        private TreeNode AddItemsRecursively(TreeNodeCollection nodes, ReportsLibraryItem item)
        {
            var node = new TreeNode(item.Name)
            {
                Tag = item,
                ImageIndex = 0,
                ContextMenuStrip = contextMenuStripLibrary
            };
            // Setting the key after ImageIndex makes the key the image source that stays in effect
            // for the node.
            node.SelectedImageKey = node.ImageKey = GetImageKey(item);

            // Children are built into the node before it is attached, so the parent collection
            // receives one complete subtree per call.
            foreach (var child in item.Children) AddItemsRecursively(node.Nodes, child);

            nodes.Add(node);
            return node;
        }

        private void RefreshItems()
        {
            treeViewMain.BeginUpdate();
            // Nodes are cleared before the section-report check, so a section report always leaves
            // the root empty.
            _rootNode.Nodes.Clear();
            if (_designer != null && _designer.ReportType == ReportType.SectionReport)
            {
                treeViewMain.EndUpdate();
                return;
            }
            if (_reportsLibraryService != null)
            {
                // The root's tag is the library root, which lets HideSelectedNode treat top-level
                // reports as children of a library item.
                _rootNode.Tag = _reportsLibraryService.Library.Root;

                foreach (var reportNode in _reportsLibraryService.Library.GetReports())
                {
                    if (reportNode.Type != _visibleNodesType) continue;

                    AddItemsRecursively(_rootNode.Nodes, reportNode);
                }
            }

            InvertImages();

            treeViewMain.EndUpdate();
            treeViewMain.ExpandAll();
        }

        private void toolStripMenuItemAddFromFile_Click(object sender, EventArgs e)
        {
            if (_reportsLibraryService == null)
                return;

            using (var fileDialog = new OpenFileDialog())
            {
                fileDialog.Filter = CommonResources.AddToLibraryDialogFilter;
                var serviceProvider = GetAvailableServiceProvider();
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                    _reportsLibraryService.LoadFromFile(new FileInfo(fileDialog.FileName));
            }
        }

        private void OnClearMenuItemClick(object sender, EventArgs e)
        {
            Clear();
        }

        private void treeViewMain_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only leaf report items can be dragged. They are offered as copies, so the library
            // entry stays in place.
            if (e.Item is not TreeNode node || node.Tag is not ReportsLibraryReportItem) return;
            ReportsLibraryReportItem reportItem = (ReportsLibraryReportItem)node.Tag;
            treeViewMain.DoDragDrop(reportItem, DragDropEffects.Copy);
        }

        private void contextMenuStripLibrary_Opening(object sender, CancelEventArgs e)
        {
            var node = treeViewMain.SelectedNode;
            if (node is null) return;
            var item = node.Tag as ReportsLibraryItem;
            // Hide is offered only for reports and report items. With no selected node the item's
            // previous visibility is left unchanged.
            hideMenuItem.Visible = item is not null && (item is ReportsLibraryReport or ReportsLibraryReportItem);
        }

        private void hideMenuItem_Click(object sender, EventArgs e)
        {
            HideSelectedNode();
        }

        private IServiceProvider GetAvailableServiceProvider()
        {
            // An explicitly assigned ServiceProvider takes precedence over the designer host. Both
            // may be null when neither has been set.
            return ServiceProvider ?? _designer?.DesignerHost;
        }

        internal void Add(GrapeCity.ActiveReports.PageReport report, string nodeName)
        {
            _reportsLibraryService?.AddReport(report, nodeName);
        }

        internal void Clear()
        {
            ReportsLibraryService?.Clear();
            RefreshItems();
        }

        internal void HideSelectedNode()
        {
            var selectedNode = treeViewMain.SelectedNode;
            if (selectedNode is null) return;
            var parentNode = selectedNode.Parent;
            // Hiding needs a parent node tagged with a library item to delete from. The root node
            // has no parent, so it can never be hidden.
            if ((parentNode is not null ? parentNode.Tag as ReportsLibraryItem : null) is not { } parentItem) return;

            if (selectedNode.Tag is not ReportsLibraryItem item || item is not (ReportsLibraryReport or ReportsLibraryReportItem)) return;

            // The library deletion is skipped when no service is set, but the tree node is still
            // removed.
            _reportsLibraryService?.Library.DeleteItem(parentItem, item);
            selectedNode.Parent.Nodes.Remove(selectedNode);
        }

        #region IObservableColorableControl implementation
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            // Theme colors apply to the tree and the context menu. The control exposes no nested
            // colorable children.
            return treeViewMain.GetComponentElements().Concat(contextMenuStripLibrary.GetComponentElements());
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            yield break;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        private void InvertImages()
        {
            if (InvertIcon is null)
            {
                return;
            }

            // The delegate is declared first and assigned afterwards so that the lambda can call
            // itself for child nodes.
            Action<TreeNode> UpdateNodeIconRecursive = null;
            UpdateNodeIconRecursive = node =>
            {
                if (node.ImageIndex != -1)
                {
                    // Each inversion starts from a fresh copy of the untouched source image and
                    // the current back color. Repeated color changes therefore never compound, and
                    // the source list is never modified.
                    _images[node.ImageIndex] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeViewMain.BackColor);
                }
                else if (node.ImageKey != string.Empty)
                {
                    _images[node.ImageKey] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeViewMain.BackColor);
                }

                node.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
            };

            treeViewMain.BeginUpdate();
            treeViewMain.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
            treeViewMain.EndUpdate();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The ReportAdded handler is removed so the library no longer holds a reference to a
            // disposed control.
            if (disposing && _reportsLibraryService is not null)
            {
                _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Pairs the ImageList bound to the tree with a second list that keeps the original images.
        /// As long as images are added only through Add, both lists share the same keys and
        /// indexes, so an index or key taken from a node resolves the same way in both.
        /// </summary>
        private class ImageListWithImmutableCopy
        {
            public ImageList Images { get; } = new ImageList();
            public ImageList SourceImages { get; } = new ImageList();

            public Image this[int index]
            {
                get => Images.Images[index];
                set => Images.Images[index] = value;
            }

            public Image this[string key]
            {
                get => Images.Images[key];
                // The string setter only replaces the shown image and leaves SourceImages as it
                // was; ReportsLibraryNodeImage and PageNodeImage write both lists themselves.
                set => this[Images.Images.IndexOfKey(key)] = value;
            }

            public void Add(string key, Image image)
            {
                Images.Images.Add(key, image);
                SourceImages.Images.Add(key, image);
            }

            /// <summary>
            /// Only the displayed list is checked, which Add keeps in step with the source list.
            /// </summary>
            public bool ContainsKey(string key) => Images.Images.ContainsKey(key);
        }
    }
}
