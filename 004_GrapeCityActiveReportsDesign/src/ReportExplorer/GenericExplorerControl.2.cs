/*
 * Shows a tree of explorer items from a bound DataWizardService in an owner-drawn Windows Forms
 * tree view, keeping the tree in step with model events and passing user actions back to the
 * model. BindToModel subscribes to the model's events. ModelReset rebuilds every node from
 * model.Roots, while the children, label, image and selection events locate the matching node by a
 * breadth-first search over node Tags and patch it, routed to the UI thread by ThreadSafeUpdateUI
 * and gated by CanUpdate. Mouse, key, drag and selection events flow the other way into the model.
 * Images live in an ExplorerImageStore that keeps source images beside displayed ones, so
 * InvertIcon can recolor them against the back color; they are rescaled whenever a new handle is
 * created. A model must be released with UnbindFromModel before another can be bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using ALData = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	using Action = System.Action;
	using Image = System.Drawing.Image;
	using ExplorerItem = IExplorerItem;
	/// <summary>
	/// Represents a user control to explore a code-dom structure or platform-specific reports structures
	/// </summary>
	/// <remarks>
	/// General-purpose user control that is a entry point into exploring a code-dom structure or platform-specific reports documents.
	/// Consists of a treeview and map tags to an Model that is provides tree nodes on demand to visualize the given structure.
	/// </remarks>
	internal class GenericExplorerControl : UserControl, IObservableColorableControl
	{
		/// <summary>
		/// Doubles as the animation on/off flag: non-null means the wait animation and its timer
		/// are running.
		/// </summary>
		private Image _waitImage;
		private Timer _animationTimer;
		/// <summary>
		/// Timer period in milliseconds; each tick advances the animation frame and repaints the
		/// busy nodes' image areas.
		/// </summary>
		private const int AnimationInterval = 10;
		private DataWizardService _model;
		/// <summary>
		/// Raised while the control itself changes the selection or rebuilds children, so
		/// SelectionChanged does not write that change back into the model.
		/// </summary>
		private bool _ignoreSelectionChanged;
		/// <summary>
		/// True between BeforeCollapse and AfterCollapse; SelectionChanged reads it to collapse a
		/// Page node that gets selected during a collapse.
		/// </summary>
		private bool _isCollapsing;
		private IContainer components;
		protected CustomTreeView treeView;
		protected ImageList imageList1;

		/// <summary>
		/// Creates a new instance of GenericExplorerControl
		/// </summary>
		public GenericExplorerControl()
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			// Unbinding with disposing=true skips ClearAllNodes, because the tree's native objects
			// are being torn down anyway.
			Disposed += (a, b) =>
			{
				if (_model != null)
					UnbindFromModel(true);

				if (_images != null)
				{
					_images.Dispose();
					_images = null;
				}

				ColorsChanged -= InvertImages;
				treeView.AfterSelect -= SelectionChanged;
				treeView.NodeMouseClick -= OnTreeViewMouseClick;
				treeView.DrawNode -= OnDrawTreeViewNode;
				treeView.MouseDown -= OnTreeViewMouseDown;
				treeView.BeforeSelect -= BeforeSelect;
			};
			// The image list must be attached before any node receives an image index; ScaleImages
			// swaps in a scaled list later.
			treeView.ImageList = _images.Images;
			ColorsChanged +=InvertImages;
			treeView.BeforeCollapse += BeforeCollapse;
			treeView.AfterCollapse += AfterCollapse;
			treeView.AfterSelect += SelectionChanged;
			treeView.NodeMouseClick += OnTreeViewMouseClick;
			treeView.MouseDown += OnTreeViewMouseDown;
			treeView.BeforeSelect += BeforeSelect;
			RightToLeftChanged += OnExplorerRightToLeftChanged;
		}

		/// <summary>
		/// Returns early once _waitImage is set, so calling it from every OnPaint starts the timer
		/// only once.
		/// </summary>
		private void ActivateAnimation()
		{
			if (_waitImage != null)
				return;
			_waitImage = ALData.wait;
			_animationTimer = new Timer();
			// Registering with ImageAnimator lets UpdateFrames in the tick handler advance the
			// frames of this image.
			ImageAnimator.Animate(_waitImage, OnFrameChangedHandler);
			_animationTimer.Interval = AnimationInterval;
			_animationTimer.Tick += OnAnimationTimerTick;
			_animationTimer.Start();
		}

		private void DeactivateAnimation()
		{
			if (_waitImage == null)
				return;
			ImageAnimator.StopAnimate(_waitImage, OnFrameChangedHandler);
			// WARNING! Dispose WaitImage after ImageAnimator.StopAnimate() otherwise it cause a memory violation and application crashes.
			_waitImage.Dispose();
			_waitImage = null;
			_animationTimer.Tick -= OnAnimationTimerTick;
			_animationTimer.Dispose();
			_animationTimer = null;
		}

		protected Image WaitImage => _waitImage;

		private void OnFrameChangedHandler(object sender, EventArgs eventArgs)
		{
			// Do nothing, we just need to call Image.SelectFrame to naturally update animation on each tree view painting
		}

		/// <summary>
		/// Places the wait image 3 pixels past the node's text, mirrored in right-to-left mode.
		/// Example: with Bounds.Right 120, the left-to-right x is 123. With client width 300 and a
		/// 16-pixel image, the right-to-left x is 300-120-16-3=161. Callers must make sure
		/// _waitImage is not null.
		/// </summary>
		protected Rectangle CalculateImageArea(TreeNode node)
		{
			if (node == null)
				return Rectangle.Empty;
			var x = treeView.RightToLeft == RightToLeft.Yes ?
				treeView.ClientSize.Width - node.Bounds.Right - _waitImage.Width - 3 :
				node.Bounds.Right + 3;
			var loc = new Point(x, node.Bounds.Top);
			return new Rectangle(loc, new Size(_waitImage.Width, _waitImage.Height));
		}

		/// <summary>
		/// Nodes whose Tag is not an explorer item never animate.
		/// </summary>
		protected static bool AnimationNeeded(TreeNode node)
		{
			var tag = node.Tag as ExplorerItem;
			return tag != null && tag.ShowBusyIndicator;
		}

		private void OnAnimationTimerTick(object sender, System.EventArgs e)
		{
			// Skips ticks when there is no model, no node, or no running animation, because
			// CalculateImageArea needs _waitImage.
			if (_model == null || treeView.Nodes.Count == 0 || _waitImage == null)
				return;

			ImageAnimator.UpdateFrames(_waitImage);

			// Invalidates only each busy node's image rectangle rather than the whole tree, so
			// each tick repaints a small area.
			VisitNodes(treeView.Nodes, node =>
			{
				if (AnimationNeeded(node))
					treeView.Invalidate(CalculateImageArea(node));
			});
		}

		/// <summary>
		/// Depth-first, pre-order walk over every node, including nodes under collapsed parents.
		/// </summary>
		private static void VisitNodes(TreeNodeCollection nodes, Action<TreeNode> action)
		{
			foreach (TreeNode node in nodes)
			{
				action(node);
				VisitNodes(node.Nodes, action);
			}
		}

		/// <summary>
		/// Handle used when images were last scaled; a different handle triggers rescaling.
		/// </summary>
		nint _lastHandle = IntPtr.Zero;
		/// <summary>
		/// Holds source images and their displayed, possibly recolored, copies under the same index
		/// or key.
		/// </summary>
		private ExplorerImageStore _images = new ExplorerImageStore();

		/// <summary>
		/// The animation starts lazily here, on the first paint, rather than in the constructor.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			ActivateAnimation();

			base.OnPaint(e);
		}

		
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Handle is not equal because DPI has changed
			if (Handle == _lastHandle) return;
			_lastHandle = Handle;
			if (!DesignMode)
				ScaleImages();
		}

		/// <summary>
		/// Builds a new store with DPI-scaled image sizes and re-adds each source image in index
		/// order. Its displayed images are then uncolored again, so InvertImages reapplies the
		/// recoloring.
		/// </summary>
		private void ScaleImages()
		{
			var scaled = new ExplorerImageStore();
			scaled.Images.ImageSize = DpiScaling.Scale(this, scaled.Images.ImageSize);
			scaled.SourceImages.ImageSize = DpiScaling.Scale(this, scaled.SourceImages.ImageSize);
			for (var i = 0; i < _images.SourceImages.Images.Count; i++)
			{
				var image = _images.SourceImages.Images[i];
				scaled.FindOrAddImage(image);
			}
			_images = scaled;
			treeView.ImageList = _images.Images;
			InvertImages();
		}

		/// <summary>
		/// Mouse-driven selection is cancelled here and done in OnTreeViewMouseDown instead. There,
		/// setting SelectedNode in code raises AfterSelect with action Unknown, which
		/// SelectionChanged ignores, so the handler then calls SelectionChanged itself with
		/// ByMouse. Keyboard selection passes through unchanged.
		/// </summary>
		private void BeforeSelect(object sender, TreeViewCancelEventArgs ea)
		{
			//Cancel changes after double-click
			//Otherwise the selected node would be the first child
			ea.Cancel = ea.Action == TreeViewAction.ByMouse;
		}

		void AfterCollapse(object sender, TreeViewEventArgs treeViewEventArgs)
		{
			_isCollapsing = false;
		}

		void BeforeCollapse(object sender, TreeViewCancelEventArgs treeViewCancelEventArgs)
		{
			_isCollapsing = true;
		}

		void OnExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			treeView.RightToLeft = RightToLeft;
			treeView.RightToLeftLayout = RightToLeft == RightToLeft.Yes;
		}

		#region Binding to model

		/// <summary>
		/// Only one model can be bound at a time; binding a second throws until UnbindFromModel is
		/// called.
		/// </summary>
		public void BindToModel(DataWizardService model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));

			if (_model != null)
				throw new InvalidOperationException("Previous model not unbinded! Unbind it with .UnbindFromModel() method first");

			_model = model;

			model.Reset += ModelReset;
			model.SelectionChanged += ModelSelectionChanged;
			model.ItemChildrenChanged += ModelItemChildrenChanged;
			model.ItemImageChanged += ModelItemImageChanged;
			model.ItemLabelChanged += ModelItemLabelChanged;
			model.BeginUpdate += ModelBeginUpdate;
			model.EndUpdate += ModelEndUpdate;
		}

		/// <summary>
		/// The model's BeginUpdate/EndUpdate events map onto the tree's, suspending redraw while
		/// the model makes a batch of changes.
		/// </summary>
		void ModelBeginUpdate(object sender, EventArgs e)
		{
			ThreadSafeUpdateUI(() =>
			{
				treeView.BeginUpdate();
			});
		}

		void ModelEndUpdate(object sender, EventArgs e)
		{
			ThreadSafeUpdateUI(() =>
			{
				treeView.EndUpdate();
			});
		}

		public TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ExplorerItem item)
		{
			return FindExplorerItemNode(item);
		}

		/// <summary>
		/// Compares Tag by reference, breadth-first over the whole tree; returns null when the item
		/// has no node. This costs a walk over all nodes per model event.
		/// </summary>
		private TreeNode FindExplorerItemNode(ExplorerItem tag)
		{
			Predicate<TreeNode> Predicate = node => node.Tag == tag;
			Func<TreeNode, IEnumerable<TreeNode>> childrenEnumerator = node => node.Nodes.Cast<TreeNode>();
			return CollectionHelper.BreadthFindFirst(treeView.Nodes.Cast<TreeNode>(), childrenEnumerator, Predicate);
		}

		/// <summary>
		/// The node lookup runs on the calling thread; only the text assignment is routed through
		/// ThreadSafeUpdateUI.
		/// </summary>
		private void ModelItemLabelChanged(ExplorerItem item)
		{
			if (!CanUpdate) return;
			var explorerItem = FindExplorerItemNode(item);
			if (explorerItem != null)
			{
				ThreadSafeUpdateUI(() =>
				{
					explorerItem.Text = item.Label;
				});
			}
		}

		/// <summary>
		/// Both the normal and the selected image index are set to the index FindOrAddImage
		/// returns, so the icon does not change when the node is selected.
		/// </summary>
		private void ModelItemImageChanged(ExplorerItem item)
		{
			if (!CanUpdate) return;
			var node = FindExplorerItemNode(item);
			if (node != null)
			{
				ThreadSafeUpdateUI(() =>
				{
					var index = _images.FindOrAddImage(item.Image);
					node.SelectedImageIndex = node.ImageIndex = index;
				});
			}
		}

		/// <summary>
		/// Changes to an item's children trigger a full reconcile of that node through UpdateNode.
		/// </summary>
		private void ModelItemChildrenChanged(ExplorerItem item)
		{
			if (!CanUpdate) return;
			var node = FindExplorerItemNode(item);
			if (node == null)
				return;
			ThreadSafeUpdateUI(() =>
			{
				UpdateNode(node, item);
			});
		}

		/// <summary>
		/// Off the UI thread the action is queued with BeginInvoke, so this returns before the
		/// update runs. CanUpdate is checked only at queue time.
		/// </summary>
		private void ThreadSafeUpdateUI(Action updateAction)
		{
			if (!CanUpdate) return;
			if (InvokeRequired)
			{
				treeView.BeginInvoke(updateAction);
				return;
			}
			updateAction();
		}

		/// <summary>
		/// Detaches every handler attached in BindToModel; the nodes are cleared only when the
		/// control is not being disposed.
		/// </summary>
		public void UnbindFromModel(bool disposing)
		{
			if (_model == null)
				return;
			_model.Reset -= ModelReset;
			_model.SelectionChanged -= ModelSelectionChanged;
			_model.ItemChildrenChanged -= ModelItemChildrenChanged;
			_model.ItemImageChanged -= ModelItemImageChanged;
			_model.ItemLabelChanged -= ModelItemLabelChanged;
			_model.BeginUpdate -= ModelBeginUpdate;
			_model.EndUpdate -= ModelEndUpdate;
			_model = null;

			// In the dispose case all native objects are disposing, it's safe to skip this computing 
			if (!disposing)
				ClearAllNodes();
		}

		#endregion

		#region Populating tree view

		#region Nodes removing/resetting

		/// <summary>
		/// Fills the empty tree from the model roots; AddNode recurses into children, expands
		/// auto-expand items and selects the model's selected item.
		/// </summary>
		protected virtual void ResetNodes(DataWizardService model)
		{
			CollectionExtensions2.UpdateContent(treeView, () => CollectionExtensions2.ForEach(model.Roots, item => { AddNode(treeView.Nodes, item); }));
		}

		/// <summary>
		/// When visible, Refresh and DoEvents let the emptied tree paint before the caller
		/// repopulates it.
		/// </summary>
		private void ClearAllNodes()
		{
			if (!CanUpdate || treeView.Nodes.Count == 0)
				return;
			CollectionExtensions2.UpdateContent(treeView, () => treeView.Nodes.Clear());
			if (Visible)
			{
				treeView.Refresh();
				Application.DoEvents();
			}
		}

		#endregion

		#region Node add/update

		/// <summary>
		/// The item is stored as Tag; every later lookup matches nodes by this reference. Items
		/// without an image keep the tree's default index.
		/// </summary>
		private TreeNode WrapItem(ExplorerItem item)
		{
			var node = new TreeNode
			{
				Text = item.Label,
				Tag = item,
			};
			if (item.Image != null)
				node.SelectedImageIndex = node.ImageIndex = _images.FindOrAddImage(item.Image);
			return node;
		}

		/// <summary>
		/// Needs a bound model, because it compares the item with _model.SelectedItem.
		/// </summary>
		private void AddNode(TreeNodeCollection parentNodes, ExplorerItem item)
		{
			var node = WrapItem(item);
			parentNodes.Add(node);
			CollectionExtensions2.ForEach(item.Children, i => { AddNode(node.Nodes, i); });

			if (item.AutoExpand)
				node.Expand();

			if (item == _model.SelectedItem)
				treeView.SelectedNode = node;
		}

		/// <summary>
		/// Reconciles one node: it refreshes the node's own image and label, removes child nodes
		/// whose items are no longer among item.Children, and then inserts the missing children in
		/// model order. The selection flag is raised meanwhile so that node removals and
		/// reselection are not pushed to the model.
		/// </summary>
		private void UpdateNode(TreeNode node, ExplorerItem item)
		{
			CollectionExtensions2.UpdateContent(treeView, () =>
			{
				// -1 clears the icon when the item has no image.
				node.SelectedImageIndex = node.ImageIndex = item.Image is null ? -1 : _images.FindOrAddImage(item.Image);
				node.Text = item.Label;
				_ignoreSelectionChanged = true;
				var toRemove = new List<TreeNode>();
				var existing = new List<ExplorerItem>();
				foreach (TreeNode n in node.Nodes)
				{
					var existingModelItem = (ExplorerItem) n.Tag;
					if (!item.Children.Contains(existingModelItem))
						toRemove.Add(n);
					else
						existing.Add(existingModelItem);
				}

				toRemove.ForEach(n => node.Nodes.Remove(n));
				AddNodesPreservingOrder(item.Children, node.Nodes);
				_ignoreSelectionChanged = false;
				InvertImages(node);
			});
		}

		/// <summary>
		/// Walks items by position. Example: with nodes [A,B] and items [A,C,B], i=1 finds B
		/// instead of C and inserts a new C node, giving [A,C,B]. With nodes [B,A] and items [A,B],
		/// the A node is removed and rebuilt at 0, so its subtree and expansion state are recreated
		/// from the model.
		/// </summary>
		private void AddNodesPreservingOrder(IEnumerable<ExplorerItem> items, TreeNodeCollection nodes)
		{
			var itemsArray = items.ToArray();
			for (var i = 0; i < itemsArray.Length; i++)
			{
				var currentModelItem = itemsArray[i];

				// i >= nodes.Count covers items appended after the last existing node.
				if (i >= nodes.Count || currentModelItem != nodes[i].Tag)
				{
					var existingNode =
						nodes.Cast<TreeNode>().FirstOrDefault(node => node.Tag == currentModelItem);
					if (existingNode != null)
						nodes.Remove(existingNode);

					var newNode = WrapItem(currentModelItem);
					nodes.Insert(i, newNode);

					CollectionExtensions2.ForEach(itemsArray[i].Children,
						item => { AddNode(newNode.Nodes, item); });

					if (itemsArray[i].AutoExpand)
					{
						newNode.EnsureVisible();
						newNode.Expand();
					}

					if (_model.SelectedItem == currentModelItem)
						treeView.SelectedNode = newNode;
				}
			}
		}

		#endregion

		#region Model->View event handling

		/// <summary>
		/// Pushes the model's selection into the tree. It returns early when the selection is
		/// already correct, and clears the tree selection when the model has none.
		/// </summary>
		private void ModelSelectionChanged(object sender, EventArgs e)
		{
			if (_model == null)
				throw new InvalidOperationException("SelectionChanged event while no model binded.");
			ThreadSafeUpdateUI(() =>
			{
				var selectedItem = _model.SelectedItem;
				if (selectedItem == null)
				{
					treeView.SelectedNode = null;
					return;
				}

				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag == selectedItem)
					return;

				Predicate<TreeNode> Predicate = node => node.Tag == selectedItem;
				Func<TreeNode, IEnumerable<TreeNode>> childrenEnumerator = node => node.Nodes.Cast<TreeNode>();
				var found = CollectionHelper.BreadthFindFirst(treeView.Nodes.Cast<TreeNode>(), childrenEnumerator, Predicate);

				// The flag stops SelectionChanged from sending this programmatic selection back to
				// the model.
				_ignoreSelectionChanged = true;
				treeView.SelectedNode = found;
				if (found != null)
				{
					found.EnsureVisible();
					InvertImages(found);
				}
				_ignoreSelectionChanged = false;
			});
		}

		/// <summary>
		/// A reset clears, rebuilds and then recolors all icons, because new nodes get uncolored
		/// images.
		/// </summary>
		private void ModelReset(object sender, EventArgs e)
		{
			if (!CanUpdate)
				return;
			ClearAllNodes();
			ResetNodes(_model);
			CollectionExtensions2.UpdateContent(treeView, () => InvertImages());
		}


		/// <summary>
		/// Can safety update this control?
		/// </summary>
		private bool CanUpdate
		{
			// False while the designer's selection service suppresses updates (checked only when
			// the model is a ReportExplorerTree), before the handle exists, or after disposal.
			get
			{
				var dths = _model as ReportExplorerTree;
				if (dths?.DesignerHost != null)
				{
					var selectionService = dths.DesignerHost.GetService(typeof(ISelectionService)) as DesignSelectionService;
					if (selectionService?._suppressUpdate == true)
						return false;
				}

				return IsHandleCreated && !IsDisposed;
			}
		}

		#endregion

		#region View->Model event handling

		/// <summary>
		/// Only left-button double-clicks are forwarded to the model.
		/// </summary>
		private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (_model == null || e.Button != MouseButtons.Left)
				return;
			var item = (ExplorerItem) e.Node.Tag;

			_model.ProcessDoubleClick(item);
		}

		/// <summary>
		/// Only items marked Draggable start a copy drag, carrying the value the model supplies.
		/// </summary>
		private void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			var node = e.Item as TreeNode;
			if (node == null || node.Tag == null || _model == null)
				return;
			var item = (ExplorerItem) node.Tag;
			if (item.Draggable)
				treeView.DoDragDrop(_model.GetItemDragnDropValue(item), DragDropEffects.Copy);
		}

		/// <summary>
		/// Every key pressed in the tree is forwarded to the model.
		/// </summary>
		private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
		{
			if (_model == null)
				return;

			_model.ProcessKeyDown(e.KeyCode);
		}

		/// <summary>
		/// With OwnerDrawText, only the label is painted here. The rectangle is as wide as the
		/// measured text, rounded up, and as tall as the node. Example: in right-to-left mode with
		/// client width 300, Bounds.X 40 and text width 50, the text starts at x=210.
		/// </summary>
		protected virtual void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs e)
		{
			var node = e.Node;
			if (!node.IsVisible)
				return;

			var font = treeView.Font ?? ((TreeView) sender).Font;
			var textWidth = (float) Math.Ceiling(e.Graphics.MeasureString(node.Text, font).Width);
			var loc = (PointF) e.Bounds.Location;
			var format = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near };
			var sz = new SizeF(textWidth, node.Bounds.Height);
			if (treeView.RightToLeft == RightToLeft.Yes)
				loc.X = treeView.ClientSize.Width - e.Bounds.X - textWidth;
			var rect = new RectangleF(loc, sz);

			if (!node.IsSelected)
			{
				using (var highliteBrush = new SolidBrush(treeView.BackColor))
					e.Graphics.FillRectangle(highliteBrush, rect);
				using (var brush = new SolidBrush(treeView.ForeColor))
					e.Graphics.DrawString(node.Text, font, brush, rect, format);
			}
			else
			{
				using (var highliteBrush = new SolidBrush(treeView.SelectedColor))
					e.Graphics.FillRectangle(highliteBrush, rect);
				using (var brush = new SolidBrush(treeView.SelectedTextColor))
					e.Graphics.DrawString(node.Text, font, brush, rect, format);
			}

			// The busy indicator is drawn after the text, beside it, only while the animation is
			// active.
			if (AnimationNeeded(node) && _waitImage != null)
				e.Graphics.DrawImage(_waitImage, CalculateImageArea(node));
		}

		/// <summary>
		/// Clicking an unselected node selects it in code and then reports a ByMouse change, which
		/// pairs with BeforeSelect cancelling the native mouse selection.
		/// </summary>
		private void OnTreeViewMouseDown(object sender, MouseEventArgs e)
		{
			//Select node under the mouse
			var node = treeView.GetNodeAt(e.X, e.Y);
			if (node != null)
			{
				if (!node.IsSelected)
				{
					treeView.SelectedNode = node;
					SelectionChanged(null, new TreeViewEventArgs(node, TreeViewAction.ByMouse));
				}
			}
		}

		/// <summary>
		/// The tree is docked to fill at (0,0), so its click location also works as a point in this
		/// control for PointToScreen.
		/// </summary>
		private void OnTreeViewMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node == null || _model == null)
				return;
			var item = (ExplorerItem) e.Node.Tag;


			if (e.Button == MouseButtons.Right)
				_model.ProcessContextMenu(item, PointToScreen(e.Location));
		}

		/// <summary>
		/// Action Unknown marks selections set in code, which are not echoed back to the model.
		/// </summary>
		private void SelectionChanged(object sender, TreeViewEventArgs e)
		{
			if (e.Action == TreeViewAction.Unknown)
				return;

			if (e.Node == null || _model == null || _ignoreSelectionChanged)
				return;
			var item = (ExplorerItem) e.Node.Tag;

			_model.SelectedItem = item;
			var currentNode = treeView.SelectedNode;
			if (currentNode != null)
			{
				// Selecting a Page node during a collapse collapses it again, so the collapse is
				// not undone by the selection.
				if (item.Tag is Page && _isCollapsing)
					currentNode.Collapse();
				currentNode.EnsureVisible();
			}
			treeView.Focus();
		}

		#endregion

		#endregion

		#region FOR_TESTS ONLY

		public TreeNode FOR_TESTS_ONLY_SelectedTreeNode => treeView.SelectedNode;

		public ImageList FOR_TESTS_ONLY_ImageList => _images.Images;

		public TreeView FOR_TESTS_ONLY_TreeView => treeView;

		#endregion

		#region IObservableColorableControl Implementation

		public IEnumerable<ColorableElement> GetElements()
		{
			return treeView.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		public Action ColorsChanged { get; set; }

		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <summary>
		/// Recolors the icons of the whole tree and then refreshes it.
		/// </summary>
		private void InvertImages()
		{
			InvertImages(null);
		}

		/// <summary>
		/// Each displayed image is rebuilt from a fresh copy of its source image, so repeated calls
		/// never recolor an already recolored icon. A node without an index falls back to its
		/// ImageKey, then to the tree's default ImageIndex, and children are handled recursively.
		/// Does nothing when no InvertIcon function is set.
		/// </summary>
		private void InvertImages(TreeNode treeNode)
		{
			if (InvertIcon == null)
				return;

			Action<TreeNode> UpdateNodeIconRecursive = null;
			UpdateNodeIconRecursive = node =>
			{
				if (node.ImageIndex != -1)
					_images[node.ImageIndex] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeView.BackColor);
				else if (node.ImageKey != string.Empty)
					_images[node.ImageKey] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeView.BackColor);
				else if (treeView.ImageIndex != -1)
					_images[treeView.ImageIndex] = (Image)InvertIcon(new Bitmap(_images.SourceImages.Images[treeView.ImageIndex]), treeView.BackColor);
				CollectionExtensions2.ForEach(node.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
			};

			if (treeNode != null)
			{
				UpdateNodeIconRecursive(treeNode);
				return;
			}

			CollectionExtensions2.UpdateContent(treeView, () => CollectionExtensions2.ForEach(treeView.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive)).Refresh();
		}

		#endregion

		/// <summary>
		/// It is only inline event handler, we need this method to call from the ReportView
		/// </summary>
		/// <param name="backColor">Returns a new background <see cref="Color"/>.</param>
		internal void SetTreeViewBackColor(Color backColor)
		{
			// Guards against calls made before the tree view exists.
			if (treeView != null)
				treeView.BackColor = backColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Stops and disposes the wait animation; this does nothing if no paint ever started
			// it.
			DeactivateAnimation();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			treeView = new CustomTreeView();
			imageList1 = new ImageList(components);
			SuspendLayout();
			// 
			// treeView
			// 
			treeView.Dock = DockStyle.Fill;
			treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			treeView.HideSelection = false;
			treeView.Location = new Point(0, 0);
			treeView.Name = "treeView";
			treeView.Size = new Size(150, 150);
			treeView.TabIndex = 0;
			treeView.NodeMouseDoubleClick += OnTreeViewNodeMouseDoubleClick;
			treeView.DrawNode += OnDrawTreeViewNode;
			treeView.KeyDown += OnTreeViewKeyDown;
			treeView.ItemDrag += OnTreeViewItemDrag;
			// 
			// imageList1
			// 
			imageList1.ColorDepth = ColorDepth.Depth8Bit;
			imageList1.ImageSize = new Size(16, 16);
			imageList1.TransparentColor = Color.Transparent;
			// 
			// GenericExplorer
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(treeView);
			Name = "GenericExplorer";
			ResumeLayout(false);

		}

		#endregion
	}
}
