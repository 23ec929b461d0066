/*
 * Shows a reports library as a tree of reports, parts and sections, and keeps it in step with a
 * library service and the hosting designer. Setting ReportDesigner subscribes to report-type
 * changes and takes the library service from the designer host. Setting ReportsLibraryService
 * rewires the ReportAdded subscription and rebuilds the tree through RefreshItems.
 * AddItemsRecursively builds the nodes, and their icons are cached by key in an ImageListPair that
 * keeps an untouched source copy of each image, so InvertImages can recolour icons from the source
 * copy. Double-click and drag hand report parts to the designer, and the context menu adds from
 * file, clears or hides nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using TreeNode = System.Windows.Forms.TreeNode;
using TreeNodeCollection = System.Windows.Forms.TreeNodeCollection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal partial class ReportsLibraryView : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		static ReportsLibraryView()
		{
			// This is a shared 1x1 bitmap, stored whenever no icon can be found for a key.
			EmptyImage = new Bitmap(1, 1);
		}

		#region Fields
		internal IReportsLibraryService ReportsLibraryService
		{
			set
			{
				// Unsubscribing from the old library first stops its ReportAdded events from still
				// reaching this view.
				if (_reportsLibraryService != null)
				{
					_reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
				}
				// Only the concrete ReportsLibraryService type is kept; any other implementation
				// of the interface leaves the field null.
				_reportsLibraryService = value as ReportsLibraryService;
				if (_reportsLibraryService != null)
				{
					_reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;
				}
				// The tree is rebuilt for the new service; with null, the root is simply emptied.
				RefreshItems();
				contextMenuStripLibrary.Enabled = ReportsLibraryService != null;
			}
			get => _reportsLibraryService;
		}

		internal IServiceProvider ServiceProvider { get; set; }

		internal Image ReportsLibraryNodeImage
		{
			get => _images[rootImageKey];
			// The image is written to both the display list and the source list, so a later
			// InvertImages recolours the new image rather than the old one.
			set { _images[rootImageKey] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value; }
		}

		internal Image PageNodeImage
		{
			get => _images["Page"];
			set { _images["Page"] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey("Page")] = value; }
		}

		#endregion

		#region Handlers
		/// <summary>
		/// Creates a fresh pair of lists at DPI-scaled sizes and re-adds every source image by key,
		/// so the images are stored at the new size. Icons are inverted again because the re-added
		/// copies start uninverted.
		/// </summary>
		private void ScaleImages()
		{
			var images = new ImageListPair();
			images.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(images.Images.ImageSize);
			images.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(images.SourceImages.ImageSize);

			foreach (string key in _images.SourceImages.Images.Keys)
			{
				var image = _images.SourceImages.Images[key];
				images.Add(key, image);
			}

			_images = images;
			treeViewMain.ImageList = _images.Images;
			InvertImages();
		}

		private void TreeViewMainOnDoubleClick(object sender, EventArgs e)
		{
			// Only nodes tagged with a ReportPartNode react; the part goes to the
			// ReportPartService of whichever provider GetAvailableServiceProvider returns.
			if (!(treeViewMain.SelectedNode?.Tag is ReportPartNode report))
				return;

			GetAvailableServiceProvider()!.GetService<ReportPartService>().AddReportPart(report);
		}
		#endregion

		internal Designer ReportDesigner
		{
			get => _designer;
			set
			{
				if (_designer != null)
				{
					_designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
					// Clearing the service also empties the tree through the property setter.
					ReportsLibraryService = null;
				}
				_designer = value;

				if (_designer != null)
				{
					_designer.ReportTypeChanged += OnDesignerReportTypeChanged;
					ReportsLibraryService = ((IServiceProvider)_designer.DesignerHost).GetService<IReportsLibraryService>() as ReportsLibraryService;
				}
			}
		}

		#region Methods. Public

		private void OnLibraryReportAdded(ReportLibrary reportsLibrary, ReportNode newReportNode)
		{
			// Reports of a type other than the one currently shown are ignored.
			if (newReportNode.Type != _visibleNodesType) return;
			if (this.InvokeRequired)
			{
				// The event may be raised off the UI thread, so the handler re-enters itself there
				// through BeginInvoke.
				this.BeginInvoke(new Action(() => this.OnLibraryReportAdded(reportsLibrary, newReportNode)));
				return;
			}
			treeViewMain.BeginUpdate();
			var treeNode = AddItemsRecursively(_rootNode.Nodes, newReportNode);
			treeViewMain.EndUpdate();
			// The new subtree's icons start uninverted, so they are inverted before the root and
			// the new node are expanded.
			InvertImages();
			_rootNode.Expand();
			treeNode.ExpandAll();
		}
		#endregion

		#region Methods. Private

		private void OnDesignerReportTypeChanged(object sender, EventArgs e)
		{
			// The whole view is disabled while the designer has no valid report type, and it is
			// rebuilt once a valid type returns.
			if (((Designer)sender).ReportType != ReportType.Invalid)
			{
				Enabled = true;
				RefreshItems();
			}
			else
				Enabled = false;
		}

		/// <summary>
		/// Acts as a lazy icon cache. A null key maps to EmptyImageKey, and an unseen key calls the
		/// provider once, storing its image or EmptyImage when it returns null, so later nodes with
		/// that key reuse the entry.
		/// </summary>
		private string GetImageKey(string imageKey, Func<Image> imageProvider)
		{
			if (imageKey == null)
				return EmptyImageKey;
			if (!_images.ContainsKey(imageKey))
			{
				var image = imageProvider() ?? EmptyImage;
				_images.Add(imageKey, image);
			}
			return imageKey;
		}

		private Image FindPageImageByItemType(ComponentCandidate item)
		{
			// A custom report item is looked up by its Type string, and any other item by its full
			// type name. The same matching is used for the toolbox fallback, where the first match
			// wins.
			Bitmap image = (Bitmap)GetImageFunction?.Invoke(item.IsCustomReportItem ? item.Type : item.TypeFullName);
			if (image == null)
			{
				var controlsToolBoxService = new ApplicationService();
				image = controlsToolBoxService.GetToolboxItems().Where(d => item.IsCustomReportItem ? (DesignerHelper.GetCustomItemTypeName(d.Type) ?? d.Type.Name) == item.Type : d.Type.FullName == item.TypeFullName).Select(d => d.Bitmap).FirstOrDefault();
			}
			image?.MakeTransparent();
			return image;
		}

		private Image FindSectionImageByItemType(Type targetType)
		{
			var image = GetImageFunction?.Invoke(targetType.FullName);
			if (image == null)
			{
				// Inherited ToolboxBitmap attributes count too; the result is null when neither
				// source yields an image.
				var attributes = targetType.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
				image = attributes.Length == 0 ? null : ((ToolboxBitmapAttribute)attributes[0]).GetImage(targetType);
			}
			return image;
		}

		private string GetImageKey(LibraryNode item)
		{
			if (item is ComponentCandidate itemReport)
				return GetImageKey($"{itemReport.TypeFullName}{itemReport.Type}", () => FindPageImageByItemType(itemReport));
			if (item is SectionItemInfo itemReportSection)
				return GetImageKey(itemReportSection.Type.Name, () => FindSectionImageByItemType(itemReportSection.Type));
			if (item is ReportNode itemReports)
				return itemReports.Type.ToString();

			return EmptyImageKey;
		}

		private TreeNode AddItemsRecursively(TreeNodeCollection nodes, LibraryNode report)
		{
			var libraryItemNode = new TreeNode(report.Name)
			{
				Tag = report,
				ImageIndex = 0,
				ContextMenuStrip = contextMenuStripLibrary
			};
			// Assigning ImageKey resets the ImageIndex of 0, so the node's icon is resolved by
			// key, which is the branch InvertImages then takes.
			libraryItemNode.SelectedImageKey = libraryItemNode.ImageKey = GetImageKey(report);

			// Children are built before the node joins the collection; the node is returned so the
			// caller can expand it.
			foreach (var item in report.Children)
				AddItemsRecursively(libraryItemNode.Nodes, item);

			nodes.Add(libraryItemNode);
			return libraryItemNode;
		}

		private void RefreshItems()
		{
			treeViewMain.BeginUpdate();

			_rootNode.Nodes.Clear();
			if (_designer != null)
			{
				// With an invalid report type, the tree is left empty.
				if (_designer.ReportType == ReportType.Invalid)
				{
					treeViewMain.EndUpdate();
					return;
				}
			}

			if (_reportsLibraryService != null)
			{
				// The root's Tag is the library root, so hiding a top-level report still finds a
				// LibraryNode parent to delete from.
				_rootNode.Tag = _reportsLibraryService.Library.Root;
				// Only reports matching _visibleNodesType are added.
				foreach (var reportsLibraryReport in _reportsLibraryService.Library.GetReports().Where(report => report.Type == _visibleNodesType))
					AddItemsRecursively(_rootNode.Nodes, reportsLibraryReport);
			}

			InvertImages();
			treeViewMain.EndUpdate();

			treeViewMain.ExpandAll();
		}

		private void toolStripMenuItemAddFromFile_Click(object sender, EventArgs e)
		{
			if (_reportsLibraryService == null)
				return;

			using (var dialog = new OpenFileDialog())
			{
				dialog.Filter = CommonResources.AddToLibraryDialogFilter;
				// Without an IUIService a warning is shown and the dialog never opens; a file
				// loads only when the user confirms with OK.
				if (GetAvailableServiceProvider()!.GetService<IUIService>() == null)
				{
					ArMessageBox.Show(this, CommonResources.WarningReportIsNotOpen, CommonResources.WarningCaption, CommonResources.WarningCaption, MessageBoxIcon.Warning);
					return;
				}

				if (dialog.ShowDialog() == DialogResult.OK)
					_reportsLibraryService.LoadFromFile(new FileInfo(dialog.FileName));
			}
		}

		private void OnClearMenuItemClick(object sender, EventArgs e)
		{
			Clear();
		}

		#endregion

		private void treeViewMain_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Only report parts can be dragged, and they are offered as copy data.
			if (!(e.Item is TreeNode item) || !(item.Tag is ReportPartNode))
				return;

			var reportItem = (ReportPartNode)item.Tag;
			treeViewMain.DoDragDrop(reportItem, DragDropEffects.Copy);
		}

		private void contextMenuStripLibrary_Opening(object sender, CancelEventArgs e)
		{
			var node = treeViewMain.SelectedNode;
			if (node == null)
				return;

			// With no selection the menu keeps its previous Hide visibility; otherwise Hide shows
			// only for report and report part nodes.
			hideMenuItem.Visible = node.Tag is LibraryNode reportItem && (reportItem is ReportNode || reportItem is ReportPartNode);
		}

		private void hideMenuItem_Click(object sender, EventArgs e)
		{
			HideSelectedNode();
		}

		private IServiceProvider GetAvailableServiceProvider()
		{
			// An explicitly set ServiceProvider wins over the designer host; the result is null
			// when neither is available.
			return ServiceProvider ?? _designer?.DesignerHost;
		}

		internal void Add(PageReport pageReport, string fileName)
		{
			_reportsLibraryService?.AddReport(pageReport, fileName);
		}

		internal void Clear()
		{
			((IReportsLibraryService)_reportsLibraryService)?.Clear();
			RefreshItems();
		}

		internal void HideSelectedNode()
		{
			var selectedNode = treeViewMain.SelectedNode;
			if (selectedNode == null)
				return;

			var parent = selectedNode.Parent;
			// A node is hidden only when its parent carries a LibraryNode and the node itself is a
			// report or report part. It is removed from the library first, then from the tree.
			if (!(parent?.Tag is LibraryNode parentNode))
				return;

			if (!(selectedNode.Tag is LibraryNode node))
				return;

			if (!(node is ReportNode) && !(node is ReportPartNode))
				return;

			_reportsLibraryService?.Library.DeleteItem(parentNode, node);
			selectedNode.Parent.Nodes.Remove(selectedNode);
		}

		#region IObservableColorableControl
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements()
		{
			// The themeable elements are those of the tree and its context menu; the view has no
			// nested colorable controls.
			return treeViewMain.GetComponentElements().Concat(
				contextMenuStripLibrary.GetComponentElements()
			);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		#endregion

		#region IIconicControl

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <summary>
		/// Walks every node and rebuilds its displayed icon from a fresh copy of the untouched
		/// source image, using the tree's background colour. Because the source is never changed,
		/// repeated calls do not compound the inversion. Nodes that share a key are recomputed on
		/// each visit.
		/// </summary>
		private void InvertImages()
		{
			if (InvertIcon == null)
				return;

			Action<TreeNode> UpdateNodeIconRecursive = null;
			UpdateNodeIconRecursive = node =>
			{
				if (node.ImageIndex != -1)
					_images[node.ImageIndex] = (Image)InvertIcon.Invoke(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeViewMain.BackColor);
				else if (node.ImageKey != string.Empty)
					_images[node.ImageKey] = (Image)InvertIcon.Invoke(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeViewMain.BackColor);
				CollectionHelper.ForEach(node.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
			};

			treeViewMain.BeginUpdate();
			CollectionHelper.ForEach(treeViewMain.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
			treeViewMain.EndUpdate();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The ReportAdded handler is detached so the library's event no longer holds a
			// reference to the disposed view.
			if (disposing && _reportsLibraryService != null)
			{
				_reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Images is the list the tree displays and the one that gets recoloured, while
		/// SourceImages keeps the originals. Add always writes both under the same key so their
		/// indices line up, and both indexers write only to the display list.
		/// </summary>
		private class ImageListPair
		{
			public readonly ImageList Images = new ImageList();
			public readonly ImageList SourceImages = new ImageList();

			public Image this[int index]
			{
				get => Images.Images[index];
				set => Images.Images[index] = value;
			}
			public Image this[string key]
			{
				get => Images.Images[key];
				set => this[Images.Images.IndexOfKey(key)] = value;
			}

			public void Add(string key, Image image)
			{
				Images.Images.Add(key, image);
				SourceImages.Images.Add(key, image);
			}

			public bool ContainsKey(string key)
			{
				return Images.Images.ContainsKey(key);
			}
		}
	}
}
