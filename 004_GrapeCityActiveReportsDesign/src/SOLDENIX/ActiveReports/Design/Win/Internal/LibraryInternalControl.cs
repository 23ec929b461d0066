/*
 * A WinForms user control that shows a reports library as a tree and keeps it in step with the
 * designer and the library service. Setting ReportDesigner subscribes to the designer's
 * report-type changes and takes the library service from the designer host. Setting
 * ReportsLibraryService subscribes to ReportAdded and rebuilds the tree, keeping only reports
 * whose Type equals _visibleNodesType. Each node gets an image key whose image is looked up once
 * and cached in a pair of image lists, one holding originals and one holding the displayed images.
 * When InvertIcon is set, the displayed images are regenerated from the originals against the
 * tree's background after each rebuild, rescale or color change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class LibraryInternalControl : UserControl, IObservableColorableControl, IIconicControl
    {
        /// <summary>
        /// The old library's ReportAdded handler is removed before switching, so a replaced library
        /// cannot push nodes into this tree. The value is cast to the concrete
        /// ReportsLibraryService, so any other implementation is stored as null; the tree is then
        /// emptied and the context menu disabled.
        /// </summary>
        internal IReportsLibraryService ReportsLibraryService
        {
            set
            {
                if (_reportsLibraryService != null)
                    _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;

                _reportsLibraryService = value as ReportsLibraryService;

                if (_reportsLibraryService != null)
                    _reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;

                RefreshItems();
                contextMenuStripLibrary.Enabled = ReportsLibraryService != null;
            }
            get { return _reportsLibraryService; }
        }

        internal IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// The setter writes both the displayed list and the source list, so a later inversion
        /// starts from the new image instead of restoring the old original. The key must already
        /// exist in the source list.
        /// </summary>
        internal Image ReportsLibraryNodeImage
        {
            get
            {
                return _images[rootImageKey];
            }
            set
            {
                _images[rootImageKey] = value;
                _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value;
            }
        }

        internal Image PageNodeImage
        {
            get { return _images["Page"]; }
            set { _images["Page"] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey("Page")] = value; }
        }

        [SuppressMessage("Minor Code Smell", "S1854:Unused assignments should be removed", Justification = "Unused value should be refactored")]
        [SuppressMessage("?", "IDE0059:Remove unused value assignment", Justification = "Unused value should be refactored")]
        private void ScaleImages()
        {
            // Builds a fresh pair whose lists are sized for the current DPI and re-adds every
            // original from the source list, so both new lists start out holding uninverted
            // originals. That is why inversion must run again after the swap.
            var scaledImages = new ImageCollectionPair();
           
            scaledImages.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(scaledImages.Images.ImageSize);
            scaledImages.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(scaledImages.SourceImages.ImageSize);

            foreach (var key in _images.SourceImages.Images.Keys)
            {
                var image = _images.SourceImages.Images[key];
                scaledImages.Add(key, image);
            }

            _images = scaledImages;
            treeViewMain.ImageList = _images.Images;

            InvertImages();
        }

        /// <summary>
        /// Only nodes tagged with a LibraryFolderItem are inserted into the report; a double-click
        /// on a report, section or empty area does nothing.
        /// </summary>
        private void TreeViewMainOnDoubleClick(object sender, EventArgs e)
        {
            var selectedNode = treeViewMain.SelectedNode;

            var reportPart = selectedNode?.Tag as LibraryFolderItem;

            if (reportPart == null)
            {
                return;
            }

            var dropAdapter = GetAvailableServiceProvider().GetService<ReportPartService>();

            dropAdapter.AddReportPart(reportPart);
        }

        internal Designer ReportDesigner
        {
            set
            {
                // Dropping the old designer also sets ReportsLibraryService to null, which
                // unsubscribes from its library and clears the tree before the new designer is
                // attached.
                if (_designer != null)
                {
                    _designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
                    ReportsLibraryService = null;
                }

                _designer = value;

                if (_designer != null)
                {
                    _designer.ReportTypeChanged += OnDesignerReportTypeChanged;

                    ReportsLibraryService = _designer.DesignerHost.GetService<IReportsLibraryService>() as ReportsLibraryService;
                }
            }
            get
            {
                return _designer;
            }
        }

        /// <summary>
        /// Items of other report types are discarded before any thread marshalling. When the event
        /// arrives off the UI thread, the method posts itself back through BeginInvoke and returns.
        /// Freshly added nodes carry uninverted images, so inversion runs after the node is added.
        /// </summary>
        private void OnLibraryReportAdded(ReportLibrary reportsLibrary, LibraryReportItem newReportNode)
        {
            if (newReportNode.Type != _visibleNodesType)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnLibraryReportAdded(reportsLibrary, newReportNode)));
                return;
            }

            treeViewMain.BeginUpdate();

            var addedNode = AddItemsRecursively(_rootNode.Nodes, newReportNode);

            treeViewMain.EndUpdate();

            InvertImages();

            _rootNode.Expand();
            addedNode.ExpandAll();
        }

        /// <summary>
        /// ReportType None only disables the control and leaves the existing nodes. Any other type
        /// re-enables it and rebuilds, because the visible report type may have changed.
        /// </summary>
        private void OnDesignerReportTypeChanged(object sender, EventArgs e)
        {
            if (((Designer)sender).ReportType == ReportType.None)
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
        /// A null key maps to EmptyImageKey. For an unknown key the producer runs once, falls back
        /// to the 1x1 EmptyImage when it yields null, and the result is added to both lists. Later
        /// calls with the same key reuse the cached entry without calling the producer.
        /// </summary>
        private string GetImageKey(string key, Func<Image> defaultValueProducer)
        {
            if (key == null)
            {
                return EmptyImageKey;
            }
            if (!_images.ContainsKey(key))
            {
                var image = defaultValueProducer.Invoke() ?? EmptyImage;
                _images.Add(key, image);
            }
            return key;
        }

        /// <summary>
        /// GetImageFunction is asked first, using the custom item type name or the full type name.
        /// Failing that, the toolbox items are searched by custom name (falling back to the class
        /// name) or by full name, and the first match wins.
        /// </summary>
        private Image FindPageImageByItemType(ComponentDropInfo item)
        {
            var image = (Bitmap)GetImageFunction?.Invoke(item.IsCustomReportItem ? item.Type : item.TypeFullName);

            if (image == null)
            {
                var toolbox = new InternalService();
                image = toolbox.GetToolboxItems().Where(d => item.IsCustomReportItem ? (DesignerUtilities.GetCustomItemTypeName(d.Type) ?? d.Type.Name) == item.Type : d.Type.FullName == item.TypeFullName).Select(d => d.Bitmap).FirstOrDefault();
            }

            image?.MakeTransparent();

            return image;
        }

        /// <summary>
        /// The ToolboxBitmapAttribute fallback includes inherited attributes and uses only the
        /// first one found.
        /// </summary>
        private Image FindSectionImageByItemType(Type typeOfItem)
        {
            var image = GetImageFunction?.Invoke(typeOfItem.FullName);

            if (image == null)
            {
                // Check for bitmap attributes if image function set is null or it could not find any image for node
                var attribs = typeOfItem.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
                image = attribs.Length != 0 ? ((ToolboxBitmapAttribute)attribs[0]).GetImage(typeOfItem) : null;
            }

            return image;
        }
        /// <summary>
        /// Part keys join the full type name and Type, e.g. "A.B" and "C" give "A.BC". Section keys
        /// use only the short type name, so section types with the same Name share one cached
        /// image. Report keys are the Type value's name and are not looked up, so that image must
        /// already be in the lists.
        /// </summary>
        private string GetImageKey(LibraryItem reportNode)
        {
            if (reportNode is ComponentDropInfo reportPart)
            {
                return GetImageKey(reportPart.TypeFullName + reportPart.Type, () => FindPageImageByItemType(reportPart));
            }
            if (reportNode is SectionItem sectionRepPart)
            {
                return GetImageKey(sectionRepPart.Type.Name, () => FindSectionImageByItemType(sectionRepPart.Type));
            }
            if (reportNode is LibraryReportItem rn)
            {
                return rn.Type.ToString();
            }

            return EmptyImageKey;
        }

        /// <summary>
        /// Children are built depth-first and attached before the node joins the collection.
        /// Setting ImageKey resets ImageIndex to -1, because the two TreeNode properties are
        /// mutually exclusive, so InvertImages finds these nodes by key.
        /// </summary>
        private TreeNode AddItemsRecursively(TreeNodeCollection treeNodeCollection, LibraryItem ri)
        {
            var currentNode = new TreeNode(ri.Name) 
            {
                Tag = ri,
                ImageIndex = 0,
                ContextMenuStrip = contextMenuStripLibrary,
            };

            currentNode.SelectedImageKey = currentNode.ImageKey = GetImageKey(ri);

            foreach (var child in ri.Children)
            {
                AddItemsRecursively(currentNode.Nodes, child);
            }

            treeNodeCollection.Add(currentNode);

            return currentNode;
        }

        /// <summary>
        /// With a designer whose report type is None, the tree is left empty. The root's Tag is set
        /// to the library root so that HideSelectedNode can delete top-level items, since it
        /// requires a parent tagged with a LibraryItem.
        /// </summary>
        private void RefreshItems()
        {
            treeViewMain.BeginUpdate();
            _rootNode.Nodes.Clear();

            if (_designer != null && _designer.ReportType == ReportType.None)
            {
                treeViewMain.EndUpdate();
                return;
            }

            if (_reportsLibraryService != null)
            {
                _rootNode.Tag = _reportsLibraryService.Library.Root;
                foreach (var node in _reportsLibraryService.Library.GetReports().Where(a => a.Type == _visibleNodesType))
                {
                    AddItemsRecursively(_rootNode.Nodes, node);
                }
            }

            InvertImages();
            treeViewMain.EndUpdate();
            treeViewMain.ExpandAll();
        }

        /// <summary>
        /// When no IUIService is available, a warning is shown instead of the dialog. A loaded
        /// report reaches the tree only through the ReportAdded event, and only if its type is the
        /// visible one.
        /// </summary>
        private void toolStripMenuItemAddFromFile_Click(object sender, EventArgs e)
        {
            if (_reportsLibraryService == null) return;

            OpenFileDialog openFileDialog = new OpenFileDialog();

            try
            {
                openFileDialog.Filter = CommonResources.AddToLibraryDialogFilter;

                if (GetAvailableServiceProvider().GetService<System.Windows.Forms.Design.IUIService>() == null)
                {
                    ArMessageBox.Show(this, CommonResources.WarningReportIsNotOpen, CommonResources.WarningCaption, CommonResources.WarningCaption, MessageBoxIcon.Warning);
                }
                else
                {
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        _reportsLibraryService.LoadFromFile(new FileInfo(openFileDialog.FileName));
                    }
                }
            }
            finally
            {
                openFileDialog?.Dispose();
            }
        }

        private void OnClearMenuItemClick(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Only folder items can be dragged, and the LibraryFolderItem itself is the drag data,
        /// offered for copy only.
        /// </summary>
        private void treeViewMain_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (!(e.Item is TreeNode node) ||
                !(node.Tag is LibraryFolderItem))
            {
                return;
            }

            var reportPart = (LibraryFolderItem)node.Tag;

            treeViewMain.DoDragDrop(reportPart, DragDropEffects.Copy);
        }

        /// <summary>
        /// With no selection the method returns early, so the hide item keeps whatever visibility
        /// it had last time.
        /// </summary>
        private void contextMenuStripLibrary_Opening(object sender, CancelEventArgs e)
        {
            var selectedNode = treeViewMain.SelectedNode;
            if (selectedNode == null)
                return;

            var currentNode = selectedNode.Tag as LibraryItem;

            hideMenuItem.Visible = currentNode != null && (currentNode is LibraryReportItem || currentNode is LibraryFolderItem);
        }

        private void hideMenuItem_Click(object sender, EventArgs e)
        {
            HideSelectedNode();
        }

        /// <summary>
        /// An explicitly set ServiceProvider takes precedence over the designer host.
        /// </summary>
        private IServiceProvider GetAvailableServiceProvider()
        {
            return ServiceProvider ?? _designer?.DesignerHost;
        }

        /// <summary>
        /// Does nothing without a service; the new report appears through ReportAdded rather than
        /// through a direct rebuild.
        /// </summary>
        internal void Add(PageReport report, string name)
        {
            _reportsLibraryService?.AddReport(report, name);
        }

        /// <summary>
        /// No library event covers clearing, so the tree is rebuilt explicitly afterwards.
        /// </summary>
        internal void Clear()
        {
            ((IReportsLibraryService)_reportsLibraryService)?.Clear();
            RefreshItems();
        }

        /// <summary>
        /// The item is deleted from its parent in the library and then removed from the tree.
        /// Without a service only the tree node is removed.
        /// </summary>
        internal void HideSelectedNode()
        {
            var node = treeViewMain.SelectedNode;
            if (node == null)
                return;

            var parentNode = node.Parent;
            var parentReportNode = parentNode?.Tag as LibraryItem;
            if (parentReportNode == null)
                return;

            var currentNode = node.Tag as LibraryItem;
            if (currentNode == null || !(currentNode is LibraryReportItem) && !(currentNode is LibraryFolderItem))
                return;

            _reportsLibraryService?.Library.DeleteItem(parentReportNode, currentNode);

            node.Parent.Nodes.Remove(node);
        }

        /// <summary>
        /// Gets list of elements which will be colored as the owner control when the Colorable child control is hosted (by ColorableContainerControl),
        /// or when it has been added to the list of controls children of another Colorable control (by <see cref="GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl.GetChildControls"/>)
        /// </summary>
        /// <returns>Returns owned list of elements</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return treeViewMain.GetComponentElements()
                .Concat(contextMenuStripLibrary.GetComponentElements());
        }

        /// <summary>
        /// Gets list of <b>direct</b> colorable child controls.
        /// Direct means that ColorableControl will recursively check each control's GetChildControls() method 
        /// until return null or empty enumerable to collect list of all child controls down the hierarchy
        /// </summary>
        /// <returns>Returns owned list of colorable child controls, null or empty enumerable</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// EmptyImage is the shared 1x1 fallback for items whose image cannot be found.
        /// </summary>
        static LibraryInternalControl()
        {
            EmptyImage = new Bitmap(1, 1);
        }

        /// <summary>
        /// Defines function to invert icon basing on current hwb color and background color
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// Each displayed image is rebuilt from a copy of its source original, so repeated calls
        /// never invert an already inverted icon. The lambda is declared as null first so it can
        /// call itself on child nodes. A node with neither an index nor a key is skipped, but its
        /// children are still visited.
        /// </summary>
        private void InvertImages()
        {
            if (InvertIcon == null)
                return;

            Action<TreeNode> UpdateNodeIconRecursive = null;
            UpdateNodeIconRecursive = new Action<TreeNode>((node) =>
              {
                  if (node.ImageIndex != -1)
                  {
                      _images[node.ImageIndex] = InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeViewMain.BackColor);
                  }
                  else if (node.ImageKey != String.Empty)
                  {
                      _images[node.ImageKey] = InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeViewMain.BackColor);
                  }

                  node.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
              });

            treeViewMain.BeginUpdate();
            treeViewMain.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
            treeViewMain.EndUpdate();
        }

        /// <summary>
        /// Unsubscribing from ReportAdded stops the library from calling into this control after it
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && _reportsLibraryService != null)
            {
                _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
            }

            base.Dispose(disposing);
        }

        private void OnScaleRequired(object sender, EventArgs e)
        {
            ScaleImages();
        }

        /// <summary>
        /// Inversion is redone against the current BackColor, and child controls are invalidated so
        /// that they repaint.
        /// </summary>
        private void OnColorChanged()
        {
            InvertImages();
            this.Invalidate(true);
        }

        private partial class ImageCollectionPair
        {
            /// <summary>
            /// Writes go only to the displayed list; the originals in SourceImages stay untouched
            /// for later inversions.
            /// </summary>
            public Image this[int index]
            {
                get { return Images.Images[index]; }
                set
                {
                    Images.Images[index] = value;
                }
            }

            /// <summary>
            /// The key is resolved to an index and the write goes through the int indexer.
            /// </summary>
            public Image this[string key]
            {
                get { return Images.Images[key]; }
                set
                {
                    this[Images.Images.IndexOfKey(key)] = value;
                }
            }

            /// <summary>
            /// The same image goes into both lists, so the displayed and source entries start out
            /// identical.
            /// </summary>
            public void Add(string key, Image image)
            {
                Images.Images.Add(key, image);
                SourceImages.Images.Add(key, image);
            }

            /// <summary>
            /// Only the displayed list is checked, on the basis that Add keeps both lists' keys in
            /// step.
            /// </summary>
            public bool ContainsKey(string key)
            {
                return Images.Images.ContainsKey(key);
            }

            public ImageCollectionPair()
            {
                Images = new ImageList();
                SourceImages = new ImageList();
            }
        }

        /// <summary>
        /// Applies the same type test that RefreshItems and OnLibraryReportAdded use to filter
        /// reports.
        /// </summary>
        private bool OnlyVisibleNodes(LibraryReportItem node)
        {
            return node.Type == _visibleNodesType;
        }
    }
}
