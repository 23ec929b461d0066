/*
 * Shows a reports library as a tree in a WinForms control, listing only Page-type reports under
 * one root node. Setting ReportDesigner hooks the designer's report-type changes and looks up the
 * library service from its host. Setting that service subscribes to ReportAdded and rebuilds the
 * tree. Node icons are created on first use and kept in a paired image store, so theme inversion
 * can always start again from the untouched originals. Double-click and drag send PageNodeTag
 * items to the report part service or to drag-and-drop, and the context menu loads a file, clears
 * the library or hides an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.IO;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Theming reaches this control through GetElements, ColorsChanged and InvertIcon, which are
	/// declared in the Coloring region.
	/// </summary>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal class ReportsLibraryView : UserControl, IObservableColorableControl
	{
		/// <summary>
		/// Two ImageLists that always use the same keys. Images is bound to the tree and is
		/// overwritten with inverted copies, while SourceImages keeps the originals. Add writes to
		/// both lists, but the indexer setters write only to Images.
		/// </summary>
		class ImageStore
		{
			public Image this[int index]
			{
				get { return Images.Images[index]; }
				set { Images.Images[index] = value; }
			}

			public Image this[string key]
			{
				get { return Images.Images[key]; }
				// The key is turned into an index first, so it must already have been added
				// through Add.
				set { this[Images.Images.IndexOfKey(key)] = value; }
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

			public ImageList Images { get; } = new ImageList();
			public ImageList SourceImages { get; } = new ImageList();
		}

		internal IReportsLibraryService ReportsLibraryService
		{
			get => _reportsLibraryService;
			set
			{
				// Detaches from the old library before replacing it, so the old library's event
				// stops calling this control.
				if (_reportsLibraryService != null) _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
				// A value that is not a ReportsLibraryService is stored as null, which leaves the
				// tree empty and the menu disabled.
				_reportsLibraryService = value as ReportsLibraryService;
				if (_reportsLibraryService != null) _reportsLibraryService.Library.ReportAdded += OnLibraryReportAdded;
				RefreshItems();
				contextMenuStripLibrary.Enabled = ReportsLibraryService != null;
			}
		}

		internal IServiceProvider ServiceProvider { get; set; }

		private Designer _designer;
		/// <summary>
		/// Remembers the handle that was last scaled for, so ScaleImages runs once per new window
		/// handle.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;
		private ImageStore _images = new ImageStore();
		private readonly TreeNode _rootNode;
		/// <summary>
		/// Reports of any other type are filtered out everywhere. This type's name is also the
		/// image key for report nodes.
		/// </summary>
		private readonly ReportsLibraryReportType _visibleNodesType = ReportsLibraryReportType.Page;

		/// <summary>
		/// Optional hook that gets an item type name and returns its icon. It is tried before
		/// toolbox bitmaps and attributes.
		/// </summary>
		internal Func<string, Image> GetImageFunction;
		private const string EmptyImageKey = "Unknown";
		private static readonly Image EmptyImage = new Bitmap(1, 1);
		private const string rootImageKey = "Root";
		private ReportsLibraryService _reportsLibraryService;

		internal ReportsLibraryView()
		{
			InitializeComponent();

			Font = DefaultFontFactory.ApplicationDefaultFont;
			contextMenuStripLibrary.Font = DefaultFontFactory.ApplicationDefaultFont;
			var libraryNode = new TreeNode(CommonResources.LibraryNodeName)
			{
				ContextMenuStrip = contextMenuStripLibrary,
				Name = "LibraryNode",
				Text = CommonResources.LibraryNodeName,
			};

			treeViewMain.Nodes.Clear();
			treeViewMain.Nodes.AddRange(new[] { libraryNode });
			// This assignment replaces any earlier ColorsChanged value. Theme changes re-invert
			// the icons and repaint child controls too.
			ColorsChanged += () =>
			{
				InvertImages();
				Invalidate(true);
			};
			// Three fixed keys are registered before any node exists: the fallback, the root and
			// the report type (for example "Page").
			_images.Add(EmptyImageKey, EmptyImage);
			_images.Add(rootImageKey, CommonResources.ReportsLibrary);
			_images.Add(_visibleNodesType.ToString(), CommonResources.PageReport);
			_rootNode = treeViewMain.Nodes[0];
			_rootNode.SelectedImageKey = _rootNode.ImageKey = rootImageKey;
			// The tree shows the working list. SourceImages is never bound to the tree.
			treeViewMain.ImageList = _images.Images;
			treeViewMain.DoubleClick += TreeViewMainOnDoubleClick;
		}

		internal Image ReportsLibraryNodeImage
		{
			get => _images[rootImageKey];
			// Writes to both lists so that a custom root icon survives later inversion and
			// rescaling, which both read SourceImages.
			set { _images[rootImageKey] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(rootImageKey)] = value; }
		}

		internal Image PageNodeImage
		{
			get => _images[_visibleNodesType.ToString()];
			set { _images[_visibleNodesType.ToString()] = value; _images.SourceImages.Images[_images.SourceImages.Images.IndexOfKey(_visibleNodesType.ToString())] = value; }
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// OnHandleCreated runs again when the handle is recreated. The check skips rescaling
			// if the handle value has not changed.
			if (Handle == _lastHandle)
			{
				return;
			}

			_lastHandle = Handle;
			if (!DesignMode)
			{
				ScaleImages();
			}
		}

		/// <summary>
		/// Builds a new store whose ImageSize is scaled by DpiScaler for this control. It refills
		/// the store from SourceImages, so originals are rescaled rather than inverted copies. It
		/// then rebinds the tree and inverts again.
		/// </summary>
		private void ScaleImages()
		{
			var newCollection = new ImageStore();
			newCollection.Images.ImageSize = DpiScaler.Scale(this, newCollection.Images.ImageSize);
			newCollection.SourceImages.ImageSize = DpiScaler.Scale(this, newCollection.SourceImages.ImageSize);

			foreach (var name in _images.SourceImages.Images.Keys)
			{
				var image = _images.SourceImages.Images[(string)name];
				newCollection.Add((string)name, image);
			}

			_images = newCollection;
			treeViewMain.ImageList = _images.Images;
			InvertImages();
		}

		private void TreeViewMainOnDoubleClick(object sender, EventArgs eventArgs)
		{
			// Only page nodes are inserted as report parts. Double-clicking any other node does
			// nothing.
			var itemToUse = treeViewMain.SelectedNode.Tag as PageNodeTag;
			if (itemToUse == null) return;
			ComponentServices.FindService<ReportPartService>(GetAvailableServiceProvider()).AddReportPart(itemToUse);
		}

		internal Designer ReportDesigner
		{
			get => _designer;
			set
			{
				// Unhooks the previous designer and drops its library service, which also empties
				// the tree through the service setter.
				if (_designer != null)
				{
					_designer.ReportTypeChanged -= OnDesignerReportTypeChanged;
					ReportsLibraryService = null;
				}

				_designer = value;

				if (_designer != null)
				{
					_designer.ReportTypeChanged += OnDesignerReportTypeChanged;
					// Setting the service rebuilds the tree for the new designer.
					ReportsLibraryService = ComponentServices.FindService<IReportsLibraryService>(_designer.DesignerHost);
				}
			}
		}

		private void OnLibraryReportAdded(ReportLibrary reportsLibrary, ReportNodeTag newReportNode)
		{
			// Other report types are filtered out before any thread marshalling.
			if (newReportNode.Type != _visibleNodesType) return;
			if (InvokeRequired)
			{
				// ReportAdded may arrive off the UI thread, so the call is reposted to the
				// control's thread.
				BeginInvoke(new Action(() => OnLibraryReportAdded(reportsLibrary, newReportNode)));
				return;
			}
			treeViewMain.BeginUpdate();
			// Only the new subtree is appended, with no full rebuild.
			var newNode = AddItemsRecursively(_rootNode.Nodes, newReportNode);
			treeViewMain.EndUpdate();
			// The new nodes may have brought in new image keys, so their icons must be inverted
			// too.
			InvertImages();
			_rootNode.Expand();
			newNode.ExpandAll();
		}

		private void OnDesignerReportTypeChanged(object sender, EventArgs eventArgs)
		{
			// An Undefined report type disables the view. Any other type re-enables it and
			// rebuilds the tree.
			if (((Designer)sender).ReportType != ReportType.Undefined)
			{
				Enabled = true;
				RefreshItems();
			}
			else
				Enabled = false;
		}

		/// <summary>
		/// Lazy icon cache. The first request for a key runs create and stores the result under
		/// that key, using EmptyImage when create returns null. Later requests reuse the stored
		/// image.
		/// </summary>
		private string GetImageKey(string itemType, Func<Image> create)
		{
			if (itemType == null) return EmptyImageKey;
			if (!_images.ContainsKey(itemType))
			{
				var image = create() ?? EmptyImage;
				_images.Add(itemType, image);
			}

			return itemType;
		}

		private Image FindPageImageByItemType(ReportItem2 item)
		{
			// Tries GetImageFunction first, passing Type for custom items and TypeFullName
			// otherwise. If that gives null, it uses the first matching toolbox bitmap from
			// IBitmapResolverService.
			Bitmap imageToReturn = (Bitmap)(GetImageFunction?.Invoke(item.IsCustomReportItem ? item.Type : item.TypeFullName)
			?? (GlobalServices.Instance.GetService(typeof(IBitmapResolverService)) as IBitmapResolverService)?.GetToolboxItems().Where(itemInfo =>
			{
				if (!item.IsCustomReportItem)
				{
					return itemInfo.Type.FullName == item.TypeFullName;
				}

				// Custom items match on the custom type name, or on the short type name when no
				// custom name exists.
				string customItemType = ReportHelper.GetCustomItemTypeName(itemInfo.Type) ?? itemInfo.Type.Name;
				return customItemType == item.Type;
			}).Select(itemInfo => itemInfo.Bitmap).FirstOrDefault());
			imageToReturn?.MakeTransparent();
			return imageToReturn;
		}

		private Image FindSectionImageByItemType(Type itemType)
		{
			// Falls back to the first ToolboxBitmapAttribute on the type, including inherited
			// ones.
			return GetImageFunction?.Invoke(itemType.FullName)
				?? ((object[])itemType.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true)).Select(t => ((ToolboxBitmapAttribute)t).GetImage(itemType)).FirstOrDefault();
		}

		private string GetImageKey(LibraryNodeTag item)
		{
			switch (item)
			{
				case ReportItem2 reportItem:
					{
						// The key joins both names. TypeFullName "A.B" with Type "C" gives "A.BC",
						// so each combination gets its own cached icon.
						return GetImageKey($"{reportItem.TypeFullName}{reportItem.Type}", () => FindPageImageByItemType(reportItem));
					}
				case SectionItem groupItem:
					return GetImageKey(groupItem.Type.Name, () => FindSectionImageByItemType(groupItem.Type));

				case ReportNodeTag node:
					// Report nodes reuse the key registered in the constructor.
					return node.Type.ToString();

				default:
					return EmptyImageKey;
			}
		}

		/// <summary>
		/// Builds the node and its whole subtree before attaching it. It returns the node so the
		/// caller can expand it.
		/// </summary>
		private TreeNode AddItemsRecursively(TreeNodeCollection nodes, LibraryNodeTag item)
		{
			var node = new TreeNode(item.Name)
			{
				Tag = item,
				ImageIndex = 0,
				ContextMenuStrip = contextMenuStripLibrary
			};
			// Setting ImageKey after ImageIndex makes the key the one the node uses for its icon.
			node.SelectedImageKey = node.ImageKey = GetImageKey(item);

			foreach (var child in item.Children)
				AddItemsRecursively(node.Nodes, child);

			nodes.Add(node);

			return node;
		}

		private void RefreshItems()
		{
			treeViewMain.BeginUpdate();
			_rootNode.Nodes.Clear();
			// The root stays empty while the designer has no report type. EndUpdate balances the
			// earlier BeginUpdate. Without a designer the rebuild goes ahead.
			if (_designer != null && _designer.ReportType == ReportType.Undefined)
			{
				treeViewMain.EndUpdate();
				return;
			}

			if (_reportsLibraryService != null)
			{
				// The root carries the library root, so HideSelectedNode can pass it as the parent
				// of top-level report nodes.
				_rootNode.Tag = _reportsLibraryService.Library.Root;
				var visibleNodes = from reportNode in _reportsLibraryService.Library.GetReports()
								   where reportNode.Type == _visibleNodesType
								   select reportNode;
				foreach (var node in visibleNodes)
				{
					AddItemsRecursively(_rootNode.Nodes, node);
				}
			}

			InvertImages();
			treeViewMain.EndUpdate();
			treeViewMain.ExpandAll();
		}

		private void toolStripMenuItemAddFromFile_Click(object sender, EventArgs e)
		{
			// Nothing happens without a service.
			if (_reportsLibraryService == null) return;
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = CommonResources.AddToLibraryDialogFilter;
				var serviceProvider = GetAvailableServiceProvider();
				if (openFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					// The tree is not changed here. It changes only if the service raises
					// ReportAdded.
					_reportsLibraryService.LoadFromFile(new FileInfo(openFileDialog.FileName));
				}
			}
		}

		private void OnClearMenuItemClick(object sender, EventArgs e)
		{
			Clear();
		}

		private void treeViewMain_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Only page nodes can be dragged, and they are offered as a copy of their tag.
			if (!(e.Item is TreeNode treeItem) || !(treeItem.Tag is PageNodeTag)) return;
			var item = (PageNodeTag)treeItem.Tag;

			treeViewMain.DoDragDrop(item, DragDropEffects.Copy);
		}

		private void contextMenuStripLibrary_Opening(object sender, CancelEventArgs e)
		{
			var selectedNode = treeViewMain.SelectedNode;
			if (selectedNode == null) return;

			var selectedNodeTag = selectedNode.Tag as LibraryNodeTag;
			// Hide is offered only for report and page nodes. With no selection, the item keeps
			// its previous visibility.
			hideMenuItem.Visible = selectedNodeTag != null && (selectedNodeTag is ReportNodeTag || selectedNodeTag is PageNodeTag);
		}

		private void hideMenuItem_Click(object sender, EventArgs e)
		{
			HideSelectedNode();
		}

		/// <summary>
		/// Prefers an explicitly set ServiceProvider, then the designer's host, and returns null
		/// when neither exists.
		/// </summary>
		private IServiceProvider GetAvailableServiceProvider()
		{
			var serviceProvider = ServiceProvider;
			if (serviceProvider == null)
			{
				if (_designer == null)
				{
					return null;
				}
				serviceProvider = _designer.DesignerHost;
			}

			return serviceProvider;
		}

		/// <summary>
		/// Adds a report under the report node in the library.
		/// </summary>
		/// <param name="report">Report to add.</param>
		/// <param name="nodeName">Name of a report node to be created under the library node or of already existing report node.</param>
		internal void Add(PageReport report, string nodeName)
		{
			// Does nothing without a service. Any tree change comes through ReportAdded.
			_reportsLibraryService?.AddReport(report, nodeName);
		}

		internal void Clear()
		{
			_reportsLibraryService?.Clear();
			// Rebuilds afterwards so the tree matches the cleared library.
			RefreshItems();
		}

		/// <summary>
		/// The node needs a parent carrying a LibraryNodeTag, so the root itself can never be
		/// hidden. The item is deleted from the library first, and then its tree node is removed.
		/// </summary>
		internal void HideSelectedNode()
		{
			var node = treeViewMain.SelectedNode;
			if (node == null) return;

			var parentNode = node.Parent;
			var item = parentNode?.Tag as LibraryNodeTag;
			if (item == null) return;

			var childItem = node.Tag as LibraryNodeTag;
			if (childItem == null || (!(childItem is ReportNodeTag) && !(childItem is PageNodeTag))) return;

			_reportsLibraryService?.Library.DeleteItem(item, childItem);
			node.Parent.Nodes.Remove(node);
		}

		#region Coloring
		/// <summary>
		///  Colorable child elements that should be considered for coloring
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements()
		{
			// The tree and the context menu are the themed parts. There are no nested colorable
			// controls.
			return treeViewMain.GetComponentElements().Concat(contextMenuStripLibrary.GetComponentElements());
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		/// <summary>
		/// Action that should be called in case some color updated for some reason
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get; set; }

		/// <summary>
		/// Function to be invoked in order to invert icons colors according to theme changes
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <summary>
		/// Walks every node and rebuilds its displayed icon from a copy of the source image, using
		/// the tree's BackColor. Because each pass starts from the originals, repeated calls do not
		/// stack inversions. Images used by no node are left unchanged.
		/// </summary>
		private void InvertImages()
		{
			if (InvertIcon == null)
			{
				return;
			}

			// Declared first as null so the lambda can call itself for child nodes.
			Action<TreeNode> UpdateNodeIconRecursive = null;

			UpdateNodeIconRecursive = (TreeNode node) =>
			{
				if (node.ImageIndex != -1)
				{
					_images[node.ImageIndex] = (Image)(InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeViewMain.BackColor));
				}
				else if (node.ImageKey != string.Empty)
				{
					_images[node.ImageKey] = (Image)(InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeViewMain.BackColor));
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
			// Unsubscribes so that the library's event no longer refers to a disposed control.
			if (disposing && _reportsLibraryService != null) _reportsLibraryService.Library.ReportAdded -= OnLibraryReportAdded;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		internal GrapeCity.ActiveReports.Design.Controls.TreeViewEx treeViewMain;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripLibrary;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddFromFile;
		private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem hideMenuItem;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Mostly properties description")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsLibraryView));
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
			this.toolStripMenuItemAddFromFile.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.AddReportIntoLibraryFromFile;
			this.toolStripMenuItemAddFromFile.Click += new System.EventHandler(this.toolStripMenuItemAddFromFile_Click);
			// 
			// clearToolStripMenuItem
			// 
			this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
			this.clearToolStripMenuItem.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.ClearLibraryReports;
			this.clearToolStripMenuItem.Click += new System.EventHandler(this.OnClearMenuItemClick);
			// 
			// hideMenuItem
			// 
			this.hideMenuItem.Name = "hideMenuItem";
			resources.ApplyResources(this.hideMenuItem, "hideMenuItem");
			this.hideMenuItem.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.HideLibraryItem;
			this.hideMenuItem.Click += new System.EventHandler(this.hideMenuItem_Click);
			// 
			// treeViewMain
			// 
			resources.ApplyResources(this.treeViewMain, "treeViewMain");
			this.treeViewMain.HideSelection = false;
			this.treeViewMain.Name = "treeViewMain";
			this.treeViewMain.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewMain_ItemDrag);
			this.treeViewMain.SelectedTextColor = Color.FromArgb(51, 102, 153);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treeViewMain);
			this.Name = "ReportsLibraryInternal";
			this.contextMenuStripLibrary.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
