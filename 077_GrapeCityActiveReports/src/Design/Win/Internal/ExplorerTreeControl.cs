/*
 * A Windows Forms user control that mirrors an ITreeView model in a TreeView: BindToModel
 * subscribes to the model's events, and each event locates the matching TreeNode by its Tag and
 * patches it through ThreadSafeUpdateUI, while a Reset event rebuilds the whole tree. User input
 * flows the other way: mouse selection, double clicks, right clicks, key presses and drags are
 * forwarded to the model. The flag _ignoreSelectionChanged keeps selection changes made by the
 * control from being echoed back to the model. Node text is owner-drawn, and items flagged
 * ShowBusyIndicator get an animated wait image next to their label, driven by a timer that is
 * started on the first paint. Icons are rescaled above 96 DPI and recoloured through InvertIcon
 * whenever colours or nodes change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using ComRes = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Action = global::System.Action;
	using Image = global::System.Drawing.Image;
	[ExcludeFromCodeCoverage]
	internal partial class ExplorerTreeControl : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		private Image _waitImage;
		private Timer _animationTimer;
		private const int AnimationInterval = 10;

		private void ActivateAnimation()
		{
			// The null check makes this idempotent, so OnPaint can call it on every paint and only
			// the first call loads the image and starts the timer.
			if (this._waitImage == null)
			{
				this._waitImage = ComRes.wait;
				this._animationTimer = new Timer();
				ImageAnimator.Animate(this._waitImage, this.OnFrameChangedHandler);
				// Every 10 ms the tick advances the GIF frame and repaints the busy indicators.
				this._animationTimer.Interval = AnimationInterval;
				this._animationTimer.Tick += this.OnAnimationTimerTick;
				this._animationTimer.Start();
			}
		}

		/// <summary>
		/// Reverses ActivateAnimation in the opposite order and nulls both fields, so a second call
		/// does nothing.
		/// </summary>
		private void DeactivateAnimation()
		{
			if (this._waitImage != null)
			{
				ImageAnimator.StopAnimate(this._waitImage, this.OnFrameChangedHandler);
				this._waitImage.Dispose();
				this._waitImage = null;
				this._animationTimer.Tick -= this.OnAnimationTimerTick;
				this._animationTimer.Dispose();
				this._animationTimer = null;
			}
		}

		protected Image WaitImage
		{
			get
			{
				return this._waitImage;
			}
		}

		/// <summary>
		/// The handler does nothing; it only lets ImageAnimator.Animate be registered, while
		/// repainting is driven by OnAnimationTimerTick.
		/// </summary>
		[SuppressMessage("SonarQube", "S1172", Justification = "Prevent .NET garbage-collecting animated waiting-image")]
		private void OnFrameChangedHandler(object o, EventArgs e)
		{
		}

		/// <summary>
		/// Callers must ensure _waitImage is set, because the size comes from it. Left to right, a
		/// node whose Bounds.Right is 120 gives x = 123, three pixels past the label. Right to
		/// left, with a client width of 300 and a 16-pixel image, the result is 300 - 120 - 16 - 3
		/// = 161, which mirrors the position.
		/// </summary>
		protected Rectangle CalculateImageArea(TreeNode node)
		{
			if (node == null)
			{
				return Rectangle.Empty;
			}

			int x;
			if (this.treeView.RightToLeft == RightToLeft.Yes)
			{
				x = this.treeView.ClientSize.Width - node.Bounds.Right - this._waitImage.Width - 3;
			}
			else
			{
				x = node.Bounds.Right + 3;
			}

			return new Rectangle(x, node.Bounds.Top, this._waitImage.Width, this._waitImage.Height);
		}

		protected static bool AnimationNeeded(TreeNode node)
		{
			var explorerItem = node.Tag as ITreeNode;
			return explorerItem != null && explorerItem.ShowBusyIndicator;
		}

		/// <summary>
		/// Skips work until a model is bound, nodes exist and the animation is active. After that
		/// it invalidates only the small image rectangle of each busy node rather than the whole
		/// tree.
		/// </summary>
		private void OnAnimationTimerTick(object sender, EventArgs e)
		{
			if (this._model == null || this.treeView.Nodes.Count == 0 || this._waitImage == null)
			{
				return;
			}

			ImageAnimator.UpdateFrames(this._waitImage);

			VisitNodes(this.treeView.Nodes, node =>
			{
				if (!AnimationNeeded(node))
				{
					return;
				}

				this.treeView.Invalidate(this.CalculateImageArea(node));
			});
		}

		/// <summary>
		/// Depth-first walk that visits each node and recurses into every child collection,
		/// collapsed ones included.
		/// </summary>
		private static void VisitNodes(TreeNodeCollection collection, Action<TreeNode> visitor)
		{
			foreach (TreeNode node in collection)
			{
				visitor(node);
				if (node.Nodes.Count == 0)
				{
					continue;
				}
				VisitNodes(node.Nodes, visitor);
			}
		}

		/// <summary>
		/// Holds two image lists: SourceImages keeps the original icons and Images holds what the
		/// TreeView shows, which may be recoloured.
		/// </summary>
		private ImageCache2 _images = new ImageCache2();
		private ITreeView _model;
		private SizeF scaleFactor = new SizeF(1, 1);
		/// <summary>
		/// Set while the control changes the selection itself, so SelectionChanged does not push
		/// that change back into the model.
		/// </summary>
		private bool _ignoreSelectionChanged;
		/// <summary>
		/// True only between BeforeCollapse and AfterCollapse; SelectionChanged reads it to keep a
		/// Page node collapsed.
		/// </summary>
		private bool _isCollapsing;
		private readonly SizeF _initialScaleDimensions;

		public ExplorerTreeControl()
		{
			this.InitializeComponent();

			// When the control is disposed, it unbinds without clearing nodes, because isSwitching
			// is true, frees the image cache and detaches its handlers.
			this.Disposed += (sender, args) =>
			{
				if (this._model != null)
				{
					this.UnbindFromModel(true);
				}

				if (this._images != null)
				{
					this._images.Dispose();
					this._images = null;
				}

				this.ColorsChanged -= this.InvertImages;

				this.treeView.AfterSelect -= this.SelectionChanged;
				this.treeView.NodeMouseClick -= this.OnTreeViewMouseClick;
				this.treeView.DrawNode -= this.OnDrawTreeViewNode;
				this.treeView.MouseDown -= this.OnTreeViewMouseDown;
				this.treeView.BeforeSelect -= this.BeforeSelect;
			};

			// CurrentAutoScaleDimensions is the screen's DPI, so the factor is measured against
			// 96 DPI; 144 DPI would give 1.5.
			this.scaleFactor = new SizeF(
			this.CurrentAutoScaleDimensions.Width / 96f,
			this.CurrentAutoScaleDimensions.Height / 96f
			);

			// Event wiring happens after the designer setup so that treeView already exists.
			// ScaleImages runs last because it replaces _images and reassigns the ImageList.
			this.treeView.ImageList = this._images.Images;
			this.ColorsChanged += this.InvertImages;
			this.treeView.BeforeCollapse += this.BeforeCollapse;
			this.treeView.AfterCollapse += this.AfterCollapse;
			this.treeView.AfterSelect += this.SelectionChanged;
			this.treeView.NodeMouseClick += this.OnTreeViewMouseClick;
			this.treeView.MouseDown += this.OnTreeViewMouseDown;
			this.treeView.BeforeSelect += this.BeforeSelect;
			this.RightToLeftChanged += this.OnExplorerRightToLeftChanged;
			this.ScaleImages();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			this.ActivateAnimation();
			base.OnPaint(e);
		}

		private void ScaleImages()
		{
			// Only enlarges icons: at 96 DPI or lower, where either factor is at most 1, the
			// default image size is kept.
			if (this.scaleFactor.Width <= 1 || this.scaleFactor.Height <= 1)
			{
				return;
			}

			// A fresh cache with DPI-scaled sizes is filled by re-adding each source image in
			// order, then swapped in and recoloured.
			ImageCache2 newImages = new ImageCache2();
			newImages.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(newImages.Images.ImageSize);
			newImages.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(newImages.SourceImages.ImageSize);

			for (int i = 0; i < this._images.SourceImages.Images.Count; i++)
			{
				Image image = this._images.SourceImages.Images[i];
				newImages.FindOrAddImage(image);
			}

			this._images = newImages;
			this.treeView.ImageList = this._images.Images;
			this.InvertImages();
		}

		/// <summary>
		/// Mouse-driven selection is cancelled here, and OnTreeViewMouseDown selects the node
		/// itself instead. A programmatic assignment arrives with an action other than ByMouse, so
		/// it passes.
		/// </summary>
		private void BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = e.Action == TreeViewAction.ByMouse;
		}

		private void AfterCollapse(object sender, TreeViewEventArgs e)
		{
			this._isCollapsing = false;
		}

		private void BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			this._isCollapsing = true;
		}

		private void OnExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			this.treeView.RightToLeft = this.RightToLeft;
			this.treeView.RightToLeftLayout = this.RightToLeft == RightToLeft.Yes;
		}

		/// <summary>
		/// Binding only subscribes to events; nodes are built later, when the model raises Reset. A
		/// second model can be bound only after UnbindFromModel.
		/// </summary>
		public void BindToModel(ITreeView model)
		{
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}

			if (this._model != null)
			{
				throw new InvalidOperationException($"Previous model not unbinded! Unbind it with .{nameof(this.UnbindFromModel)}() method first");
			}

			this._model = model;
			model.Reset += this.ModelReset;
			model.SelectionChanged += this.ModelSelectionChanged;
			model.ItemChildrenChanged += this.ModelItemChildrenChanged;
			model.ItemImageChanged += this.ModelItemImageChanged;
			model.ItemLabelChanged += this.ModelItemLabelChanged;
			model.BeginUpdate += this.ModelBeginUpdate;
			model.EndUpdate += this.ModelEndUpdate;
		}

		/// <summary>
		/// BeginUpdate and EndUpdate from the model are forwarded so that a batch of model changes
		/// repaints the tree once.
		/// </summary>
		private void ModelBeginUpdate(object sender, EventArgs e)
		{
			this.ThreadSafeUpdateUI(() => this.treeView.BeginUpdate());
		}

		private void ModelEndUpdate(object sender, EventArgs e)
		{
			this.ThreadSafeUpdateUI(() => this.treeView.EndUpdate());
		}

		public TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ITreeNode explorerItem)
		{
			return this.FindExplorerItemNode(explorerItem);
		}

		/// <summary>
		/// Breadth-first search by reference equality of the node's Tag; it returns null when the
		/// item has no node.
		/// </summary>
		private TreeNode FindExplorerItemNode(ITreeNode explorerItem)
		{
			return FunctionalExtensions.BreadthFindFirst(this.treeView.Nodes.Cast<TreeNode>(), node => node.Nodes.Cast<TreeNode>(),
			node => node.Tag == explorerItem);
		}

		private void ModelItemLabelChanged(ITreeNode item)
		{
			if (!this.CanUpdate)
			{
				return;
			}

			TreeNode explorerItem = this.FindExplorerItemNode(item);
			if (explorerItem != null)
			{
				this.ThreadSafeUpdateUI(() => explorerItem.Text = item.Label);
			}
		}

		private void ModelItemImageChanged(ITreeNode item)
		{
			if (!this.CanUpdate)
			{
				return;
			}

			TreeNode node = this.FindExplorerItemNode(item);
			if (node != null)
			{
				this.ThreadSafeUpdateUI(() =>
				{
					var imageKey = this._images.FindOrAddImage(item.Image);
					node.SelectedImageIndex = node.ImageIndex = imageKey;
				});
			}
		}

		private void ModelItemChildrenChanged(ITreeNode item)
		{
			if (!this.CanUpdate)
			{
				return;
			}

			TreeNode node = this.FindExplorerItemNode(item);
			if (node == null)
			{
				return;
			}

			this.ThreadSafeUpdateUI(() => this.UpdateNode(node, item));
		}

		/// <summary>
		/// Off the UI thread the action is queued asynchronously with BeginInvoke and this returns
		/// at once; on the UI thread it runs immediately. When CanUpdate is false the action is
		/// dropped.
		/// </summary>
		private void ThreadSafeUpdateUI(Action action)
		{
			if (!this.CanUpdate)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.treeView.BeginInvoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Passing isSwitching true keeps the current nodes on screen, for example while another
		/// model is about to be bound.
		/// </summary>
		public void UnbindFromModel(bool isSwitching = false)
		{
			if (this._model == null)
			{
				return;
			}

			this._model.Reset -= this.ModelReset;
			this._model.SelectionChanged -= this.ModelSelectionChanged;
			this._model.ItemChildrenChanged -= this.ModelItemChildrenChanged;
			this._model.ItemImageChanged -= this.ModelItemImageChanged;
			this._model.ItemLabelChanged -= this.ModelItemLabelChanged;
			this._model.BeginUpdate -= this.ModelBeginUpdate;
			this._model.EndUpdate -= this.ModelEndUpdate;
			this._model = null;

			if (!isSwitching)
			{
				this.ClearAllNodes();
			}
		}

		/// <summary>
		/// Rebuilds every root subtree inside UpdateContent so the tree repaints once.
		/// </summary>
		protected virtual void ResetNodes(ITreeView model)
		{
			EnumerableExtensions2.UpdateContent(this.treeView, () => model.Roots.ForEach(item => this.AddNode(this.treeView.Nodes, item)));
		}

		private void ClearAllNodes()
		{
			if (!this.CanUpdate || this.treeView.Nodes.Count == 0)
			{
				return;
			}
			EnumerableExtensions2.UpdateContent(this.treeView, () =>
			{
				this.treeView.Nodes.Clear();
			});
			//treeView leaves line of closed node on background (if it not was redrawn), but with calling refresh all is ok
			if (this.Visible)
			{
				this.treeView.Refresh();
				Application.DoEvents();
			}
		}

		/// <summary>
		/// A node gets an image index only when the item has an image; otherwise the TreeView's
		/// defaults apply.
		/// </summary>
		private TreeNode WrapItem(ITreeNode item)
		{
			var node = new TreeNode
			{
				Text = item.Label,
				Tag = item,
			};
			if (item.Image != null)
			{
				node.SelectedImageIndex = node.ImageIndex = this._images.FindOrAddImage(item.Image);
			}
			return node;
		}

		/// <summary>
		/// Adds children before expanding, so AutoExpand opens a populated node. A node whose item
		/// is the model's current selection becomes selected as it is created.
		/// </summary>
		private void AddNode(TreeNodeCollection parent, ITreeNode item)
		{
			var node = this.WrapItem(item);
			parent.Add(node);
			item.Children.ForEach(child => this.AddNode(node.Nodes, child));
			if (item.AutoExpand)
			{
				node.Expand();
			}

			if (item == this._model.SelectedItem)
			{
				this.treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// First removes child nodes whose items are no longer among item.Children, then reconciles
		/// order and additions. The ignore flag stops the selection changes caused by these
		/// removals and insertions from reaching the model.
		/// </summary>
		private void UpdateNode(TreeNode node, ITreeNode item)
		{
			EnumerableExtensions2.UpdateContent(this.treeView, () =>
			{
				node.SelectedImageIndex = node.ImageIndex = item.Image != null ? this._images.FindOrAddImage(item.Image) : -1;
				node.Text = item.Label;
				this._ignoreSelectionChanged = true;
				var badNodes = new List<TreeNode>();
				var okChildren = new List<ITreeNode>();
				foreach (TreeNode child in node.Nodes)
				{
					var childItem = (ITreeNode)child.Tag;
					if (!item.Children.Contains(childItem))
					{
						badNodes.Add(child);
						continue;
					}
					okChildren.Add(childItem);
				}
				badNodes.ForEach(badNode => node.Nodes.Remove(badNode));
				this.AddNodesPreservingOrder(item.Children, node.Nodes);
				this._ignoreSelectionChanged = false;
				this.InvertImages(node);
			});
		}

		/// <summary>
		/// Walks the model list position by position and only touches mismatches. Example: with
		/// model [A, B] and tree [B, A], at m = 0 the tree holds B, so A is found, removed and
		/// rebuilt at index 0, giving [A, B]; at m = 1 the positions match. A node that moves is
		/// rebuilt from the model rather than moved, so its subtree is recreated.
		/// </summary>
		private void AddNodesPreservingOrder(IEnumerable<ITreeNode> modelItems, TreeNodeCollection treeItems)
		{
			var modelItemsArr = modelItems.ToArray();
			for (int m = 0; m < modelItemsArr.Length; m++)
			{
				var currentModelItem = modelItemsArr[m];

				if (m >= treeItems.Count || currentModelItem != treeItems[m].Tag)
				{
					var removed = treeItems.Cast<TreeNode>().FirstOrDefault(node => node.Tag == currentModelItem);
					if (removed != null)
					{
						treeItems.Remove(removed);
					}
					TreeNode newNode = this.WrapItem(currentModelItem);
					treeItems.Insert(m, newNode);
					modelItemsArr[m].Children.ForEach(item => this.AddNode(newNode.Nodes, item));
					if (modelItemsArr[m].AutoExpand)
					{
						newNode.EnsureVisible();
						newNode.Expand();
					}
					if (this._model.SelectedItem == currentModelItem)
					{
						this.treeView.SelectedNode = newNode;
					}
				}
			}
		}

		/// <summary>
		/// Called by the model, so an event arriving while no model is bound is treated as an
		/// error.
		/// </summary>
		private void ModelSelectionChanged(object sender, EventArgs e)
		{
			if (this._model == null)
			{
				throw new InvalidOperationException("SelectionChanged event while no model binded.");
			}

			this.ThreadSafeUpdateUI(() =>
			{
				var selectedItem = this._model.SelectedItem;
				if (selectedItem == null)
				{
					this.treeView.SelectedNode = null;
					return;
				}

				// Returning early when the tree already shows this item avoids a redundant
				// selection change and scroll.
				if (this.treeView.SelectedNode != null && this.treeView.SelectedNode.Tag == selectedItem)
				{
					return;
				}

				TreeNode newSelectedNode =
					FunctionalExtensions.BreadthFindFirst(this.treeView.Nodes.Cast<TreeNode>(), a => a.Nodes.Cast<TreeNode>(), a => a.Tag == selectedItem);
				this._ignoreSelectionChanged = true;
				this.treeView.SelectedNode = newSelectedNode;

				if (newSelectedNode != null)
				{
					newSelectedNode.EnsureVisible();
					this.InvertImages(newSelectedNode);
				}

				this._ignoreSelectionChanged = false;
			});
		}

		/// <summary>
		/// Clears and rebuilds the whole tree, then recolours every icon because the new nodes
		/// carry untouched images.
		/// </summary>
		private void ModelReset(object sender, EventArgs e)
		{
			if (!this.CanUpdate)
			{
				return;
			}

			this.ClearAllNodes();
			this.ResetNodes(this._model);
			EnumerableExtensions2.UpdateContent(this.treeView, () =>
			{
				this.InvertImages();
			});
		}

		/// <summary>
		/// False while the designer's SelectionService2 suppresses updates, and also before the
		/// handle exists or after disposal, when the TreeView cannot be touched.
		/// </summary>
		private bool CanUpdate
		{
			get
			{
				if (this._model is ReportExplorer2 adeModel && adeModel.DesignerHost != null
					&& (adeModel.DesignerHost.GetService(typeof(System.ComponentModel.Design.ISelectionService)) is SelectionService2 service && service._suppressUpdate))
				{
					return false;
				}
				return this.IsHandleCreated && !this.IsDisposed;
			}
		}

		private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (this._model == null || e.Button != MouseButtons.Left)
			{
				return;
			}

			var explorerItem = (ITreeNode)e.Node.Tag;
			this._model.ProcessDoubleClick(explorerItem);
		}

		private void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			var node = e.Item as TreeNode;
			if (node?.Tag == null || this._model == null)
			{
				return;
			}

			var item = (ITreeNode)node.Tag;
			if (item.Draggable)
			{
				// Only items marked Draggable start a drag; the data object comes from the model
				// and only the Copy effect is offered.
				this.treeView.DoDragDrop(this._model.GetItemDragnDropValue(item), DragDropEffects.Copy);
			}
		}

		private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
		{
			if (this._model == null)
			{
				return;
			}

			this._model.ProcessKeyDown(e.KeyCode);
		}

		/// <summary>
		/// Only the label area is painted, measured with MeasureString and rounded up. In
		/// right-to-left layout the x position is mirrored against the client width, the same way
		/// CalculateImageArea mirrors the wait image.
		/// </summary>
		protected virtual void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs e)
		{
			var node = e.Node;

			// We want to paint only nodes which are visible
			if (!node.IsVisible) { return; }

			Font nodeFont = this.treeView.Font ?? ((TreeView)sender).Font;
			float nodeWidth = (float)Math.Ceiling(e.Graphics.MeasureString(node.Text, nodeFont).Width);

			var point = (PointF)e.Bounds.Location;
			var format = new StringFormat
			{
				LineAlignment = StringAlignment.Center,
				Alignment = StringAlignment.Near
			};
			var size = new SizeF(nodeWidth, (float)node.Bounds.Height);
			if (this.treeView.RightToLeft == RightToLeft.Yes)
			{
				point.X = this.treeView.ClientSize.Width - e.Bounds.X - nodeWidth;
			}
			var bounds = new RectangleF(point, size);
			// Selected nodes use the system Highlight and HighlightText colours; other nodes use
			// the tree's own BackColor and ForeColor.
			if (!node.IsSelected)
			{
				using (var brush = new SolidBrush(this.treeView.BackColor))
				{
					e.Graphics.FillRectangle(brush, bounds);
				}
				using (var brush = new SolidBrush(this.treeView.ForeColor))
				{
					e.Graphics.DrawString(node.Text, nodeFont, brush, bounds, format);
				}
			}
			else
			{
				using (var brush = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight)))
				{
					e.Graphics.FillRectangle(brush, bounds);
				}
				using (var brush = new SolidBrush(Color.FromKnownColor(KnownColor.HighlightText)))
				{
					e.Graphics.DrawString(node.Text, nodeFont, brush, bounds, format);
				}
			}

			// The wait image is drawn after the text so it sits beside the label, in the rectangle
			// the timer invalidates.
			if (AnimationNeeded(node) && this._waitImage != null)
			{
				e.Graphics.DrawImage(this._waitImage, this.CalculateImageArea(node));
			}
		}

		/// <summary>
		/// Because BeforeSelect cancels mouse selection, this handler selects the node itself. That
		/// assignment is not treated as a mouse action, so SelectionChanged is then called directly
		/// with ByMouse to update the model.
		/// </summary>
		private void OnTreeViewMouseDown(object sender, MouseEventArgs e)
		{
			TreeNode treeNode = this.treeView.GetNodeAt(e.X, e.Y);
			if (treeNode != null)
			{
				if (!treeNode.IsSelected)
				{
					this.treeView.SelectedNode = treeNode;
					this.SelectionChanged(null,
						new TreeViewEventArgs(treeNode, TreeViewAction.ByMouse));
				}
			}
		}

		private void OnTreeViewMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node == null || this._model == null)
			{
				return;
			}

			var explorerItem = (ITreeNode)e.Node.Tag;
			// Only the right button opens the model's context menu, at the click position
			// converted to screen coordinates.
			if (e.Button == MouseButtons.Right)
			{
				this._model.ProcessContextMenu(explorerItem, this.PointToScreen(e.Location));
			}
		}

		private void SelectionChanged(object sender, TreeViewEventArgs e)
		{
			// Selections made in code, which arrive without a user action, are ignored, so the
			// model only hears about selections the user makes.
			if (e.Action == TreeViewAction.Unknown)
			{
				return;
			}

			if (e.Node == null || this._model == null || this._ignoreSelectionChanged)
			{
				return;
			}

			var explorerItem = (ITreeNode)e.Node.Tag;
			this._model.SelectedItem = explorerItem;
			var node = this.treeView.SelectedNode;

			if (node != null)
			{
				// When a Page item is selected in the middle of a collapse, the node is collapsed
				// again so that selecting it does not reopen it.
				if (explorerItem.Tag is Page && this._isCollapsing)
				{
					node.Collapse();
				}

				node.EnsureVisible();
			}

			this.treeView.Focus();
		}

		public TreeNode FOR_TESTS_ONLY_SelectedTreeNode
		{
			get { return this.treeView.SelectedNode; }
		}

		public ImageList FOR_TESTS_ONLY_ImageList
		{
			get { return this._images.Images; }
		}

		public TreeView FOR_TESTS_ONLY_TreeView
		{
			get { return this.treeView; }
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return this.treeView.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }
		public Action ColorsChanged { get; set; }
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		private void InvertImages()
		{
			this.InvertImages(null);
		}

		/// <summary>
		/// Each displayed icon is replaced by InvertIcon applied to a copy of the matching
		/// SourceImages entry and the current BackColor. The image comes from the node's
		/// ImageIndex, then its ImageKey, then the tree's default ImageIndex, and the walk recurses
		/// through all descendants. Without an InvertIcon delegate nothing changes.
		/// </summary>
		private void InvertImages(TreeNode node)
		{
			if (this.InvertIcon == null)
			{
				return;
			}

			Action<TreeNode> UpdateNodeIconRecursive = null;
			UpdateNodeIconRecursive = (currentNode) =>
			{
				if (currentNode.ImageIndex != -1)
				{
					this._images[currentNode.ImageIndex] = (Image)this.InvertIcon(new Bitmap(this._images.SourceImages.Images[currentNode.ImageIndex]), this.treeView.BackColor);
				}
				else if (currentNode.ImageKey != string.Empty)
				{
					this._images[currentNode.ImageKey] = (Image)this.InvertIcon(new Bitmap(this._images.SourceImages.Images[currentNode.ImageKey]), this.treeView.BackColor);
				}
				else if (this.treeView.ImageIndex != -1)
				{
					this._images[this.treeView.ImageIndex] = (Image)this.InvertIcon(new Bitmap(this._images.SourceImages.Images[this.treeView.ImageIndex]), this.treeView.BackColor);
				}
				currentNode.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
			};

			if (node != null)
			{
				UpdateNodeIconRecursive(node);
			}
			else
			{
				// With no starting node, every root is processed inside UpdateContent and the tree
				// is repainted afterwards.
				EnumerableExtensions2.UpdateContent(this.treeView, () => this.treeView.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive)).Refresh();
			}
		}

		internal void SetTreeViewBackColor(Color color)
		{
			if (this.treeView != null)
			{
				this.treeView.BackColor = color;
			}
		}

		/// <summary>
		/// The animation is stopped whether or not disposing is true, which releases the timer and
		/// the wait image.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			this.DeactivateAnimation();
			base.Dispose(disposing);
		}
	}
}
