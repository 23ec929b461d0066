/*
 * Shows a reports library as a tree in a WinForms designer panel: one fixed root node, with the
 * library's reports of the visible type (initially Page) and their children beneath it. The
 * library service is attached either directly or through the designer's host. Attaching it
 * subscribes to ReportAdded so new reports are appended, and each attach or detach rebuilds the
 * tree through RefreshItems. Node images live in an ImageStore that keeps untouched source images
 * beside the images the tree displays, and InvertImages regenerates the displayed ones from the
 * sources through the InvertIcon callback. Report parts reach the designer by double-click (via
 * IReportPartHost) or by drag-and-drop, while the context menu adds from file, clears the library
 * or hides an item.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.ReportsLibrary;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.IO;

	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal partial class ReportsLibraryControl : UserControl, Viewer.Win.Theming.IObservableColorableControl, Viewer.Win.Theming.IIconicControl
	{
		/// <summary>
		/// Shared 1x1 fallback image, used whenever no image can be found for an item type.
		/// </summary>
		private static readonly Image EmptyImage = new Bitmap(1, 1);
		private ImageStore _images = new ImageStore();
		private Designer _designer;
		private readonly TreeNode _rootNode;
		private const string EmptyImageKey = "Unknown";
		private const string rootImageKey = "Root";
		private readonly SizeF _initialScaleDimensions;
		/// <summary>
		/// Only reports whose Type equals this value are listed, both by RefreshItems and by
		/// OnLibraryReportAdded.
		/// </summary>
		private ReportsLibraryReportType? _visibleNodesType = ReportsLibraryReportType.Page;

		/// <summary>
		/// A function used to retrieve an image for a toolbox item based on its type name.
		/// </summary>
		internal Func<string, Image> GetImageFunction;

		/// <summary>
		/// Held as the concrete type: the setter casts with 'as', so any other
		/// IReportsLibraryService implementation is stored as null.
		/// </summary>
		private ReportsLibraryService _reportsLibraryService;

		internal ReportsLibraryControl()
		{
			InitializeComponent();

			var rootNode = new TreeNode(CommonResources.LibraryNodeName)
			{
				ContextMenuStrip = contextMenuStripLibrary,
				Name = "LibraryNode",
				Text = CommonResources.LibraryNodeName
			};
			// Drops the node that InitializeComponent loads from resources, so the tree's only
			// top-level node is the root created here.
			treeViewMain.Nodes.Clear();
			treeViewMain.Nodes.AddRange(new TreeNode[] { rootNode });

			// On a theme change, icons are regenerated against the new background color and the
			// control and its children are repainted.
			ColorsChanged += () =>
			{
				InvertImages();
				Invalidate(true);
			};

			// These keys must be registered before ScaleImages, which rebuilds the store from the
			// current source list.
			_images.Add(EmptyImageKey, EmptyImage);
			_images.Add(rootImageKey, CommonResources.ReportsLibrary);
			_images.Add("Page", CommonResources.PageReport);

			_rootNode = treeViewMain.Nodes[0];
			_rootNode.SelectedImageKey = _rootNode.ImageKey = rootImageKey;

			treeViewMain.ImageList = _images.Images;
			treeViewMain.DoubleClick += TreeViewMainOnDoubleClick;

			ScaleImages();
		}

		internal Image ReportsLibraryNodeImage
		{
			get => _images[rootImageKey];
			// Writes both lists so that later inversions start from the new image instead of the
			// replaced one.
			set { _images[rootImageKey] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value; }
		}

		internal Image PageNodeImage
		{
			get => _images["Page"];
			set { _images["Page"] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey("Page")] = value; }
		}

		/// <summary>
		/// Used to scale the images to the current dpi.
		/// </summary>
		private void ScaleImages()
		{
			var sourceImagesNew = new ImageStore();
			// Both lists of the fresh store get the default ImageList size scaled to the current
			// DPI before any image is copied in.
			sourceImagesNew.Images.ImageSize = DpiScaling.ScaleToCurrentDpi(sourceImagesNew.Images.ImageSize);
			sourceImagesNew.SourceImages.ImageSize = DpiScaling.ScaleToCurrentDpi(sourceImagesNew.SourceImages.ImageSize);
			foreach (string key in _images.SourceImages.Images.Keys)
			{
				Image image = _images.SourceImages.Images[key];
				sourceImagesNew.Add(key, image);
			}
			_images = sourceImagesNew;
			// The tree still points at the old store's list, so it must be reassigned after the
			// swap.
			treeViewMain.ImageList = _images.Images;
			InvertImages();
		}

		private void TreeViewMainOnDoubleClick(object sender, EventArgs e)
		{
			// Only report parts react; report nodes and the root are ignored.
			if (!(treeViewMain.SelectedNode?.Tag is ReportPartItem data))
				return;
			var reportPartHost = GetAvailableServiceProvider().GetService<IReportPartHost>();
			reportPartHost.AddReportPart(data);
		}

		internal IReportsLibraryService ReportsLibraryService
		{
			get { return _reportsLibraryService; }
			set
			{
				// Unsubscribes from the old library first, so it stops pushing additions into this
				// control.
				if (_reportsLibraryService != null)
				{
					_reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
				}
				_reportsLibraryService = value as ReportsLibraryService;
				if (_reportsLibraryService != null)
				{
					_reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;
				}
				RefreshItems();
				// The menu stays disabled while no service is attached.
				contextMenuStripLibrary.Enabled = ReportsLibraryService != null;
			}
		}

		internal Designer ReportDesigner
		{
			get { return _designer; }
			set
			{
				if (_designer != null)
				{
					_designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
					// Goes through the property setter, so the old library's event is detached and
					// the tree is rebuilt empty.
					ReportsLibraryService = null;
				}
				_designer = value;
				if (_designer != null)
				{
					_designer.ReportTypeChanged += OnDesignerReportTypeChanged;
					ReportsLibraryService = _designer.DesignerHost.GetService<IReportsLibraryService>() as ReportsLibraryService;
				}
			}
		}

		internal System.IServiceProvider ServiceProvider { get; set; }

		private void OnLibraryReportAdded(ReportLibrary reportsLibrary, ReportItem2 newReportNode)
		{
			// Reports of other types are dropped before any thread marshaling.
			if (newReportNode.Type != _visibleNodesType)
				return;
			// ReportAdded may be raised off the UI thread; the call is re-posted to the UI thread,
			// where it repeats the type check and then adds the node.
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => OnLibraryReportAdded(reportsLibrary, newReportNode)));
				return;
			}

			treeViewMain.BeginUpdate();
			var textNode = AddItemsRecursively(_rootNode.Nodes, newReportNode);
			treeViewMain.EndUpdate();
			// The new subtree may have added image keys, so icons are regenerated to match the
			// current theme.
			InvertImages();
			_rootNode.Expand();
			textNode.ExpandAll();
		}
		private void OnDesignerReportTypeChanged(object sender, EventArgs e)
		{
			// An undefined report type disables the whole control; RefreshItems would also show
			// only the root in that state.
			if (((Designer)sender).ReportType != ReportType.Undefined)
			{
				Enabled = true;
				RefreshItems();
			}
			else
			{
				Enabled = false;
			}
		}

		/// <summary>
		/// The type string itself becomes the image key, and the image is looked up once per key; a
		/// null result caches EmptyImage under that key, so the lookup is not retried. A null type
		/// maps to the empty image.
		/// </summary>
		private string GetImageKey(string type, Func<Image> func)
		{
			if (type == null)
				return EmptyImageKey;
			if (!_images.ContainsKey(type))
			{
				Image image = func() ?? EmptyImage;
				//We store the same source image in two images list.
				_images.Add(type, image);
			}
			return type;
		}

		private Image FindPageImageByItemType(PageReportItem item)
		{
			// Custom report items are looked up by Type, all others by TypeFullName.
			var image = (Bitmap)GetImageFunction?.Invoke(item.IsCustomReportItem ? item.Type : item.TypeFullName);
			if (image == null)
			{
				// Fallback search over toolbox items: custom items match on their custom type name
				// (or the class name when there is none), others on full type name.
				var range = new ToolboxItemProvider().GetToolboxItems();
				image = range.Where(d => item.IsCustomReportItem ? (DesignerHelpers.GetCustomItemTypeName(d.Type) ?? d.Type.Name) == item.Type : d.Type.FullName == item.TypeFullName)
					.Select(d => d.Bitmap)
					.FirstOrDefault();
			}
			image?.MakeTransparent();
			return image;
		}

		private Image FindSectionImageByItemType(Type type)
		{
			// Tries the callback by full name first, then a ToolboxBitmapAttribute on the type,
			// including inherited ones.
			Image image = GetImageFunction?.Invoke(type.FullName);
			if (image == null)
			{
				var list = type.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
				image = (list.Length == 0) ? null : ((ToolboxBitmapAttribute)list[0]).GetImage(type);
			}
			return image;
		}

		private string GetImageKey(LibraryItem item)
		{
			if (item is PageReportItem pageItem)
			{
				// The key joins TypeFullName and Type, so custom items that share a full type name
				// still get separate entries.
				return GetImageKey(pageItem.TypeFullName + pageItem.Type, () => FindPageImageByItemType(pageItem));
			}
			else if (item is SectionItem sectionItem)
			{
				return GetImageKey(sectionItem.Type.Name, () => FindSectionImageByItemType(sectionItem.Type));
			}
			else if (item is ReportItem2 treeNode)
				return treeNode.Type.ToString();
			return EmptyImageKey;
		}

		private TreeNode AddItemsRecursively(TreeNodeCollection collection, LibraryItem item)
		{
			// Children are attached before the node joins the collection, so each subtree is added
			// in one step.
			var node = new TreeNode(item.Name)
			{
				Tag = item,
				ImageIndex = 0,
				ContextMenuStrip = contextMenuStripLibrary
			};
			node.SelectedImageKey = node.ImageKey = GetImageKey(item);

			foreach (LibraryItem itemChild in item.Children)
			{
				AddItemsRecursively(node.Nodes, itemChild);
			}
			collection.Add(node);

			return node;
		}

		private void RefreshItems()
		{
			treeViewMain.BeginUpdate();
			// Clearing happens before the Undefined check, so an undefined report type leaves only
			// the empty root.
			_rootNode.Nodes.Clear();
			if (_designer != null)
			{
				if (_designer.ReportType == ReportType.Undefined)
				{
					treeViewMain.EndUpdate();
					return;
				}
			}
			if (_reportsLibraryService != null)
			{
				// The root's Tag holds the library root, so HideSelectedNode can find a parent
				// LibraryItem for top-level reports.
				_rootNode.Tag = _reportsLibraryService.Library.Root;
				foreach (ReportItem2 reportItem in from d in _reportsLibraryService.Library.GetReports()
															where d.Type == _visibleNodesType
															select d)
				{
					AddItemsRecursively(_rootNode.Nodes, reportItem);
				}
			}
			InvertImages();
			treeViewMain.EndUpdate();
			treeViewMain.ExpandAll();
		}

		internal void Add(PageReport report, string fileName)
		{
			// No-op without a service; the tree learns of the report only through ReportAdded.
			_reportsLibraryService?.AddReport(report, fileName);
		}

		private void toolStripMenuItemAddFromFile_Click(object sender, EventArgs e)
		{
			if (_reportsLibraryService == null)
				return;
			using (var dialog = new OpenFileDialog())
			{
				dialog.Filter = CommonResources.AddToLibraryDialogFilter;
				// A missing IUIService is treated as no open report: a warning is shown and the
				// dialog is never opened.
				if (GetAvailableServiceProvider().GetService<IUIService>() == null)
				{
					ArMessageBox.Show(this, CommonResources.WarningReportIsNotOpen, CommonResources.WarningCaption, CommonResources.WarningCaption, MessageBoxIcon.Exclamation);
					return;
				}
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				var info = new FileInfo(dialog.FileName);
				_reportsLibraryService.LoadFromFile(info);
			}
		}

		private void OnClearMenuItemClick(object sender, EventArgs e)
		{
			Clear();
		}

		internal void Clear()
		{
			((IReportsLibraryService)_reportsLibraryService)?.Clear();
			RefreshItems();
		}

		/// <summary>
		/// Hides only report or report-part nodes whose parent node carries a LibraryItem, so the
		/// root itself cannot be hidden. The item is deleted from the library first, then its tree
		/// node is removed; the node is removed even when no service is attached.
		/// </summary>
		internal void HideSelectedNode()
		{
			TreeNode selected = treeViewMain.SelectedNode;
			if (selected == null)
				return;
			
			TreeNode parentTreeNode = selected.Parent;
			if (parentTreeNode == null)
				return;
			
			LibraryItem parentNode = parentTreeNode.Tag as LibraryItem;
			if (parentNode == null)
				return;

			TreeNode treeNode = selected;
			LibraryItem libraryItem = treeNode.Tag as LibraryItem;
			if (libraryItem == null || !(libraryItem is ReportItem2 || libraryItem is ReportPartItem))
				return;
			
			_reportsLibraryService?.Library.DeleteItem(parentNode, libraryItem);
			treeNode.Parent.Nodes.Remove(selected);
		}

		#region IColorable

		/// <summary>
		/// Gets all colorable elements for given control
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<Viewer.Win.Theming.ColorableElement> GetElements()
		{
			return treeViewMain.GetComponentElements()
				.Concat(contextMenuStripLibrary.GetComponentElements());
		}

		/// <summary>
		/// Gets all childs that are implement IColorableControl interface
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<Viewer.Win.Theming.IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<Viewer.Win.Theming.IColorableControl>();
		}

		/// <summary>
		/// Gets or sets default colors reapplying method
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<Viewer.Win.Theming.IColorableControl> ReApplyColors { get; set; }

		#endregion

		#region IObservableColorable

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get; set; }

		#endregion

		#region IIconicControl

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		private void InvertImages()
		{
			if (InvertIcon == null)
				return;

			// Declared first and assigned afterwards so the lambda can call itself for child
			// nodes.
			Action<TreeNode> UpdateNodeIconRecursive = null;
			UpdateNodeIconRecursive = new Action<TreeNode>((currentNode) =>
			{
				if (currentNode.ImageIndex != -1)
				{
					// Copies the source bitmap so the source stays unchanged, and stores the
					// result at the same position in the displayed list. A node with an index is
					// handled by index, otherwise by a non-empty key; a node with neither is
					// skipped but its children are still visited.
					_images[currentNode.ImageIndex] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[currentNode.ImageIndex]), treeViewMain.BackColor);
				}
				else if (currentNode.ImageKey != string.Empty)
				{
					_images[currentNode.ImageKey] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[currentNode.ImageKey]), treeViewMain.BackColor);
				}
				currentNode.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
			});

			treeViewMain.BeginUpdate();
			treeViewMain.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
			treeViewMain.EndUpdate();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Detaches from the library so it no longer holds a reference to this disposed
			// control.
			if (disposing && _reportsLibraryService != null)
			{
				_reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		internal Controls.TreeViewEx treeViewMain;
		private ContextMenuStrip contextMenuStripLibrary;
		private ToolStripMenuItem toolStripMenuItemAddFromFile;
		private ToolStripMenuItem clearToolStripMenuItem;
		private ToolStripMenuItem hideMenuItem;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsLibraryControl));
			this.contextMenuStripLibrary = new ContextMenuStrip(this.components);
			this.toolStripMenuItemAddFromFile = new ToolStripMenuItem();
			this.clearToolStripMenuItem = new ToolStripMenuItem();
			this.hideMenuItem = new ToolStripMenuItem();
			this.treeViewMain = new Controls.TreeViewEx();
			this.contextMenuStripLibrary.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStripLibrary
			// 
			this.contextMenuStripLibrary.Items.AddRange(new ToolStripItem[] {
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
			this.treeViewMain.Nodes.AddRange(new TreeNode[] {
				(TreeNode)resources.GetObject("treeViewMain.Nodes")});
			this.treeViewMain.ItemDrag += new ItemDragEventHandler(this.treeViewMain_ItemDrag);
			// 
			// ReportsLibraryControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.treeViewMain);
			this.Name = "ReportsLibraryInternal";
			this.contextMenuStripLibrary.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Two ImageLists filled together by Add, so keys and positions line up: Images is what the
		/// tree shows, and SourceImages keeps the originals for re-inversion.
		/// </summary>
		private class ImageStore
		{
			public Image this[int index]
			{
				get { return Images.Images[index]; }
				set { Images.Images[index] = value; }
			}

			public Image this[string key]
			{
				get { return Images.Images[key]; }
				// Resolves the position in the displayed list and writes only there; SourceImages
				// is left untouched.
				set { this[Images.Images.IndexOfKey(key)] = value; }
			}

			public void Add(string key, Image image)
			{
				Images.Images.Add(key, image);
				SourceImages.Images.Add(key, image);
			}

			/// <summary>
			/// Checks only the displayed list, which Add keeps in step with the source list.
			/// </summary>
			public bool ContainsKey(string key) => Images.Images.ContainsKey(key);

			public ImageList Images { get; } = new ImageList();
			public ImageList SourceImages { get; } = new ImageList();
		}

		private void treeViewMain_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Only report parts can be dragged, and only as a copy.
			if (!(e.Item is TreeNode treeNode) || !(treeNode.Tag is ReportPartItem))
				return;
			ReportPartItem data = (ReportPartItem)treeNode.Tag;
			treeViewMain.DoDragDrop(data, DragDropEffects.Copy);
		}

		private void contextMenuStripLibrary_Opening(object sender, CancelEventArgs e)
		{
			TreeNode selected = treeViewMain.SelectedNode;
			if (selected == null)
				return;
			LibraryItem libraryItem = selected.Tag as LibraryItem;
			// With no selection, the item's visibility is left as it was the last time the menu
			// opened.
			hideMenuItem.Visible = libraryItem != null && (libraryItem is ReportItem2 || libraryItem is ReportPartItem);
		}

		private void hideMenuItem_Click(object sender, EventArgs e)
		{
			HideSelectedNode();
		}

		/// <summary>
		/// An explicitly set ServiceProvider takes precedence over the designer host; the result is
		/// null when neither is present.
		/// </summary>
		private IServiceProvider GetAvailableServiceProvider() => ServiceProvider ?? _designer?.DesignerHost;
	}
}
