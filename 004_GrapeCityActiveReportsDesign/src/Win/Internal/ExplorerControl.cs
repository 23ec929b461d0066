/*
 * Shows the items of a bound DataWizardService model as a WinForms tree and keeps the tree in step
 * with the model's events. BindToModel subscribes to reset, selection, children, image, label and
 * update-bracket events. Each handler finds the node whose Tag is the changed ExplorerItem and
 * applies the change through ThreadSafeUpdateUI, which runs it on the UI thread and skips it when
 * CanUpdate is false. User selection flows the other way: SelectionChanged writes the model's
 * SelectedItem, while _ignoreSelectionChanged and the Unknown-action check keep the control's own
 * selections from echoing back. Icons live in an ImageStore that is rescaled for DPI and recolored
 * through InvertIcon, and busy nodes get an animated wait image drawn after their text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.PageReportModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Action = global::System.Action;
	using Image = global::System.Drawing.Image;
	internal partial class ExplorerControl : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		#region Animation

		/// <summary>
		/// Stops the animation and releases both the wait image and its timer. Because the image is
		/// cleared, a second call returns at the guard, which matters because Dispose calls this on
		/// every disposal.
		/// </summary>
		private void DeactivateAnimation()
		{
			if (_waitImage == null)
				return;
			ImageAnimator.StopAnimate(_waitImage, OnFrameChangedHandler);
			_waitImage.Dispose();
			_waitImage = null;

			_animationTimer.Tick -= OnAnimationTimerTick;
			_animationTimer.Dispose();
			_animationTimer = null;
		}

		protected Image WaitImage
		{
			get { return _waitImage; }
		}

		private void OnFrameChangedHandler(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Calculate area that is used to paint animation image
		/// </summary>
		/// <param name="node">Current tree node.</param>
		[SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "<Pending>")]
		protected Rectangle CalculateImageArea(TreeNode node)
		{
			if (node == null)
				return Rectangle.Empty;
			// In right-to-left layout X is mirrored from the client width so the image sits 3
			// pixels beyond the node's text edge. For example, client width 200, node Right 120
			// and image width 16 give 200-120-16-3 = 61. This reads _waitImage's size, so both
			// callers check that it is not null first.
			var x = treeView.RightToLeft == RightToLeft.Yes ? treeView.ClientSize.Width - node.Bounds.Right - _waitImage.Width - 3 : node.Bounds.Right + 3;
			return new Rectangle(x, node.Bounds.Top, _waitImage.Width, _waitImage.Height);
		}

		/// <summary>
		/// Check if node should be animated
		/// </summary>
		protected static bool AnimationNeeded( TreeNode node)
		{
			// Nodes whose Tag is not an ExplorerItem, or is null, are never animated.
			var extendedData = node.Tag as ExplorerItem;
			return extendedData != null && extendedData.ShowBusyIndicator;
		}

		/// <summary>
		/// Animation timer event handler.
		/// </summary>
		private void OnAnimationTimerTick(object sender, EventArgs e)
		{
			// Each tick advances the image one frame. It then invalidates only the indicator
			// rectangle of every busy node across the whole tree, so the owner-draw handler
			// repaints the new frame without redrawing whole rows.
			if (_model == null || treeView.Nodes.Count == 0 || _waitImage == null)
				return;
			ImageAnimator.UpdateFrames(_waitImage);
			VisitNodes(treeView.Nodes, node => {
				if (AnimationNeeded(node))
				{
					var needRepaint = CalculateImageArea(node);
					treeView.Invalidate(needRepaint);
				}
			});
		}
		/// <summary>
		/// Visits all the nodes and works with those which are active
		/// </summary>
		private static void VisitNodes(TreeNodeCollection nodes, Action<TreeNode> action)
		{
			// Depth-first, with each parent visited before its children, so the recursion is as
			// deep as the tree.
			foreach (TreeNode node in nodes)
			{
				action(node);
				VisitNodes(node.Nodes, action);
			}
		}

		#endregion

		public ExplorerControl()
		{
			_images = new ImageStore();
			// Gives the field a value before InitializeComponent; the real factor is computed once
			// auto-scaling is set up.
			scaleFactor = new SizeF(1.0f, 1.0f);
				
			InitializeComponent();
			Disposed += OnExplorerDisposed;
			// Derived from CurrentAutoScaleDimensions after InitializeComponent, relative to the 96 DPI
			// baseline. For example, 144/96 gives a factor of 1.5.
			scaleFactor = new SizeF(CurrentAutoScaleDimensions.Width / 96, CurrentAutoScaleDimensions.Height / 96); 
			// The tree draws from the working Images list, while SourceImages holds the originals
			// that InvertImages recolors from.
			treeView.ImageList = _images.Images;
			ColorsChanged += InvertImages;
			treeView.BeforeCollapse += BeforeCollapse;
			treeView.AfterCollapse += AfterCollapse;
			treeView.AfterSelect += SelectionChanged;
			treeView.NodeMouseClick += OnTreeViewMouseClick;
			treeView.MouseDown += OnTreeViewMouseDown;
			treeView.BeforeSelect += BeforeSelect;
			RightToLeftChanged += OnExplorerRightToLeftChanged;
			// Must follow the scale-factor calculation and the ImageList assignment, because it
			// may replace that list with a rescaled one.
			ScaleImages();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ActivateAnimation();
			base.OnPaint(e);
		}

		private void ScaleImages()
		{
			// At 96 DPI or below, the current store is kept; both axes must exceed a factor of 1
			// before anything is rescaled.
			if (scaleFactor.Width <= 1 || scaleFactor.Height <= 1)
				return;

			// Builds a fresh store with both lists sized for the current DPI and re-adds every
			// source image into it. The tree is then pointed at the new list, and InvertImages
			// reapplies the recoloring.
			var scaledImages = new ImageStore();

			scaledImages.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(scaledImages.Images.ImageSize);
			scaledImages.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(scaledImages.SourceImages.ImageSize);
			for (int i=0;i< _images.SourceImages.Images.Count;i++)
			{
				var img = _images.SourceImages.Images[i];
				scaledImages.FindOrAddImage(img);
			}

			_images = scaledImages;
			treeView.ImageList = _images.Images;
			InvertImages();
		}

		private void BeforeSelect( object sender, TreeViewCancelEventArgs e )
		{
			// Mouse selections are cancelled here. OnTreeViewMouseDown sets SelectedNode itself,
			// which is an Unknown action that passes this check, and then calls SelectionChanged
			// directly with ByMouse.
			e.Cancel = e.Action == TreeViewAction.ByMouse;
		}
		
		private void AfterCollapse( object sender, TreeViewEventArgs e )
		{
			// _isCollapsing is true only between BeforeCollapse and AfterCollapse.
			// SelectionChanged reads it to collapse a Page node that gets selected inside that
			// window.
			_isCollapsing = false;
		}
		
		private void BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			_isCollapsing = true;
		}
		
		private void OnExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			// Keeps the inner tree's reading direction and mirrored layout matched to the
			// control's.
			treeView.RightToLeft = RightToLeft;
			treeView.RightToLeftLayout = RightToLeft == RightToLeft.Yes;
		}

		public void BindToModel(DataWizardService model)
		{
			if (model == null)
				throw new ArgumentNullException( "model" );
			// Only one model can be bound at a time, and every event subscribed below is removed
			// again in UnbindFromModel.
			if (_model != null)
				throw new InvalidOperationException( "Previous model not unbinded! Unbind it with .UnbindFromModel() method first" );
			_model = model;
			model.Reset += ModelReset;
			model.SelectionChanged += ModelSelectionChanged;
			model.ItemChildrenChanged += ModelItemChildrenChanged;
			model.ItemImageChanged += ModelItemImageChanged;
			model.ItemLabelChanged += ModelItemLabelChanged;
			model.BeginUpdate += ModelBeginUpdate;
			model.EndUpdate += ModelEndUpdate;
		}

		private void ModelBeginUpdate(object sender, EventArgs e)
		{
			// The model's update brackets map onto the tree's BeginUpdate/EndUpdate, so bulk model
			// changes repaint once.
			ThreadSafeUpdateUI(() => treeView.BeginUpdate());
		}
		
		private void ModelEndUpdate(object sender, EventArgs e)
		{
			ThreadSafeUpdateUI(() => treeView.EndUpdate());
		}

		public TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ExplorerItem item)
		{
			return FindExplorerItemNode(item);
		}

		private TreeNode FindExplorerItemNode(ExplorerItem item)
		{
			// Searches level by level for the node whose Tag is this exact item reference. Callers
			// treat a null result as the item not being shown.
			return treeView.Nodes.Cast<TreeNode>().BreadthFindFirst(d => d.Nodes.Cast<TreeNode>(), node => node.Tag == item );
		}

		private void ModelItemLabelChanged(ExplorerItem item)
		{
			// CanUpdate is checked before the tree search and again inside ThreadSafeUpdateUI,
			// because that action may run later.
			if (!CanUpdate)
				return;

			var explorerItem = FindExplorerItemNode( item );
			if (explorerItem != null)
				ThreadSafeUpdateUI(() => explorerItem.Text = item.Label);
		}
		
		private void ModelItemImageChanged(ExplorerItem item)
		{
			if (!CanUpdate)
				return;

			var node = FindExplorerItemNode(item);
			if (node != null)
			{
				ThreadSafeUpdateUI(() =>
				{
					// The same index is used for the normal and selected states, so the icon does
					// not change when the node is selected.
					int indexForImage = _images.FindOrAddImage(item.Image);
					node.SelectedImageIndex = node.ImageIndex = indexForImage;
				});
			}
		}
		
		private void ModelItemChildrenChanged(ExplorerItem item)
		{
			if (!CanUpdate)
				return;

			var node = FindExplorerItemNode(item);
			if (node == null)
				return;

			// Reconciles the node's children against the model instead of rebuilding the whole
			// tree.
			ThreadSafeUpdateUI(() => UpdateNode(node, item));
		}
		
		private void ThreadSafeUpdateUI(Action action)
		{
			if (!CanUpdate)
				return;
			// When called off the UI thread the action is queued with BeginInvoke and runs later,
			// not before this method returns. Otherwise it runs immediately.
			if (InvokeRequired)
			{
				treeView.BeginInvoke(action);
			}
			else
			{
				action();
			}
		}
		
		public void UnbindFromModel(bool isExplorerBeingClosed)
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

			// While the explorer is closing the nodes are left in place; otherwise the tree is
			// emptied so no node still wraps items of the unbound model.
			if (!isExplorerBeingClosed)
				ClearAllNodes();
		}
		
		protected virtual void ResetNodes( DataWizardService model )
		{
			// Adds every root and, through AddNode, its whole subtree inside
			// CollectionHelper2.UpdateContent.
			CollectionHelper2.UpdateContent( treeView, () => CollectionHelper2.ForEach( model.Roots, (ExplorerItem item) => AddNode( treeView.Nodes, item ) ) );
		}

		private void ClearAllNodes()
		{
			if (!CanUpdate || treeView.Nodes.Count == 0)
				return;

			CollectionHelper2.UpdateContent( treeView, () => { treeView.Nodes.Clear(); } );

			//need to refresh explorer to make it erase invalidated areas
			if (Visible)
			{
				treeView.Refresh();
				// Pumps pending messages so the erased area is painted now. Other queued handlers
				// can also run at this point.
				Application.DoEvents();
			}
		}

		private TreeNode WrapItem(ExplorerItem item)
		{
			// The item is stored as Tag, and every lookup in this class compares Tag by reference.
			// Items without an image keep the node's default image index.
			var wrappedItem = new TreeNode { Text = item.Label, Tag = item };
			if (item.Image != null)
			{
				wrappedItem.SelectedImageIndex = wrappedItem.ImageIndex = _images.FindOrAddImage(item.Image);
			}
			return wrappedItem;
		}

		private void AddNode(TreeNodeCollection nodes, ExplorerItem item)
		{
			var node = WrapItem(item);
			nodes.Add(node);
			// Children are added before Expand so there is something to expand. The SelectedItem
			// check reads _model, so this needs a bound model.
			CollectionHelper2.ForEach(item.Children, childItem => AddNode( node.Nodes, childItem));
			if (item.AutoExpand)
			{
				node.Expand();
			}

			if (item == _model.SelectedItem)
				treeView.SelectedNode = node;
		}

		private void UpdateNode(TreeNode node, ExplorerItem item)
		{
			CollectionHelper2.UpdateContent(treeView, () =>
			{
				// Index -1 means the node shows no icon when the item has no image.
				node.SelectedImageIndex = node.ImageIndex = item.Image == null ? -1 : _images.FindOrAddImage(item.Image);
				node.Text = item.Label;
				// Keeps selection changes caused by removing and inserting children from being
				// written back to the model.
				_ignoreSelectionChanged = true;

				var nodesList = new List<TreeNode>();
				var itemsList = new List<ExplorerItem>();
				// Stale children are collected first and removed after the loop, because removing
				// from node.Nodes while enumerating it would break the enumeration.
				foreach (TreeNode childNode in node.Nodes)
				{
					var expectedItem = (ExplorerItem)childNode.Tag;
					if (!item.Children.Contains(expectedItem))
						nodesList.Add(childNode);
					else
						itemsList.Add(expectedItem);
				}
				nodesList.ForEach(childNode => node.Nodes.Remove(childNode));
				AddNodesPreservingOrder(item.Children, node.Nodes);
				_ignoreSelectionChanged = false;
				InvertImages(node);
			});
		}

		private void AddNodesPreservingOrder(IEnumerable<ExplorerItem> items, TreeNodeCollection nodes)
		{
			// Walks the model order by position, and a slot already holding the right item is
			// kept. Otherwise any existing node for the item is removed and a freshly built node
			// with a full subtree is inserted at i, so a moved item loses its old expansion.
			// Example: nodes [A,C] with items [A,B,C]: i=0 keeps A, i=1 inserts B giving [A,B,C],
			// and i=2 keeps C.
			var itemsList = items.ToArray();
			for (var i = 0; i < itemsList.Length; ++i)
			{
				var currentModelItem = itemsList[i];
				if (i < nodes.Count && currentModelItem == nodes[i].Tag)
					continue;

				var currentNode = nodes.Cast<TreeNode>().FirstOrDefault(node => node.Tag == currentModelItem);
				if (currentNode != null)
				{
					nodes.Remove(currentNode);
				}

				var newNode = WrapItem(currentModelItem);
				nodes.Insert(i, newNode);
				CollectionHelper2.ForEach(itemsList[i].Children, childItem => AddNode(newNode.Nodes, childItem));

				if (itemsList[i].AutoExpand)
				{
					newNode.EnsureVisible();
					newNode.Expand();
				}

				if (_model.SelectedItem == currentModelItem)
					treeView.SelectedNode = newNode;
			}
		}

		private void ModelSelectionChanged(object sender, EventArgs e)
		{
			// Selection events are only expected while a model is bound.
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
				
				// The current selection is kept when it already matches. If the item has no node,
				// SelectedNode becomes null.
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag == selectedItem)
					return;
				var node = treeView.Nodes.Cast<TreeNode>().BreadthFindFirst( d => d.Nodes.Cast<TreeNode>(), d => d.Tag == selectedItem );
				_ignoreSelectionChanged = true;
				treeView.SelectedNode = node;
				if (node != null)
				{
					node.EnsureVisible();
					// Recolors the icons of the newly selected node and its subtree.
					InvertImages(node);
				}
				_ignoreSelectionChanged = false;
			});
		}
		
		private void ModelReset(object sender, EventArgs e)
		{
			if (!CanUpdate)
				return;

			// A reset clears the tree, rebuilds it from the model roots and then recolors every
			// icon.
			ClearAllNodes();
			ResetNodes( _model );
			CollectionHelper2.UpdateContent( treeView, () => InvertImages() );
		}
		private bool CanUpdate
		{
			get
			{
				// Updates are held back while a DataSetTree's designer host supplies a
				// SelectionState with _suppressUpdate set. Otherwise they need a created,
				// undisposed handle.
				var model = _model as DataSetTree;
				if( model != null && model.DesignerHost != null )
				{
					var selectionService = model.DesignerHost.GetService(typeof (ISelectionService)) as SelectionState;
					if( selectionService != null && selectionService._suppressUpdate )
						return false;
				}
				return IsHandleCreated && !IsDisposed;
			}
		}

		private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (_model == null || e.Button != MouseButtons.Left)
				return;
			// The cast relies on every node being built by WrapItem with an ExplorerItem Tag.
			var selectedItem = (ExplorerItem) e.Node.Tag;
			_model.ProcessDoubleClick( selectedItem );
		}

		private void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode selectedTreeNode = e.Item as TreeNode;
			if (selectedTreeNode == null || selectedTreeNode.Tag == null || _model == null)
				return;
			var selectedItem = (ExplorerItem)selectedTreeNode.Tag;
			// Only Draggable items start a drag. The model supplies the drag data, and only
			// copying is offered.
			if (selectedItem.Draggable)
				treeView.DoDragDrop( _model.GetItemDragnDropValue( selectedItem ), DragDropEffects.Copy );
		}
		
		private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
		{
			if (_model == null)
				return;
			_model.ProcessKeyDown(e.KeyCode);
		}

		/// <summary>
		/// Draws the node text and the busy indicator of the node
		/// </summary>
		/// <param name="sender">treeview object</param>
		/// <param name="e">provides data for the DrawTreeNode event</param>
		protected virtual void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs e)
		{
			TreeNode node = e.Node;
			if (!node.IsVisible)
				return;
            // Falls back to the sending tree's font when treeView.Font is null.
            Font font = treeView.Font ?? ((TreeView)sender).Font;
			// The width is rounded up so the text rectangle does not clip the last pixel of the
			// measured text.
			float width = (float) Math.Ceiling(e.Graphics.MeasureString(node.Text, font).Width);
			PointF locPoint = e.Bounds.Location;

			StringFormat strFormat = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near};
			SizeF size = new SizeF(width, node.Bounds.Height);

			if (treeView.RightToLeft == RightToLeft.Yes)
			{
				// Mirrors X from the client width, matching CalculateImageArea.
				locPoint.X = treeView.ClientSize.Width - e.Bounds.X - width;
			}
			RectangleF rect = new RectangleF(locPoint, size);
			// Only the measured text area is filled. Selected nodes use the system Highlight
			// colors rather than the tree's own colors.
			if( !node.IsSelected )
			{
				using( var bgBrush = new SolidBrush( treeView.BackColor ) )
				{
					e.Graphics.FillRectangle( bgBrush, rect );
				}
				using( SolidBrush textBrush = new SolidBrush( treeView.ForeColor ) )
				{
					e.Graphics.DrawString( node.Text, font, textBrush, rect, strFormat );
				}
			}
			else
			{
				using (var bgBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight)))
				{
					e.Graphics.FillRectangle(bgBrush, rect);
				}
				using (SolidBrush textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.HighlightText)))
				{
					e.Graphics.DrawString(node.Text, font, textBrush, rect, strFormat);
				}
			}

			//draw animated image
			if (AnimationNeeded(node) && _waitImage != null)
			{
				var imageRegion = CalculateImageArea(node);
				e.Graphics.DrawImage(_waitImage, imageRegion);
			}
		}
		
		private void OnTreeViewMouseDown(object sender, MouseEventArgs e)
		{
			// Selects on button-down for any mouse button, so a right-click selects the node
			// before OnTreeViewMouseClick opens its context menu.
			TreeNode selectedTreeNode = treeView.GetNodeAt( e.X, e.Y );
			if( selectedTreeNode != null )
			{
				if( !selectedTreeNode.IsSelected )
				{
					treeView.SelectedNode = selectedTreeNode;
					SelectionChanged( null, new TreeViewEventArgs( selectedTreeNode, TreeViewAction.ByMouse ) );
				}
			}
		}
		
		private void OnTreeViewMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node == null || _model == null)
				return;
			var selectedItem = (ExplorerItem)e.Node.Tag;

			// Only the right button opens the model's context menu, at the click point converted
			// to screen coordinates.
			if (e.Button == MouseButtons.Right)
				_model.ProcessContextMenu(selectedItem, PointToScreen(e.Location));
		}

		private void SelectionChanged(object sender, TreeViewEventArgs e)
		{
			// Unknown comes from this class setting SelectedNode in code. Ignoring it stops
			// model-driven selection from being written back.
			if (e.Action == TreeViewAction.Unknown)
				return;
			if (e.Node == null || _model == null || _ignoreSelectionChanged)
				return;
			var selectedItem = (ExplorerItem) e.Node.Tag;
			_model.SelectedItem = selectedItem;
			TreeNode selectedNode = treeView.SelectedNode;
			if (selectedNode != null)
			{
				// A Page node selected while a collapse is in progress is collapsed again.
				if (selectedItem.Tag is Page && _isCollapsing)
				{
					selectedNode.Collapse();
				}
				selectedNode.EnsureVisible();
			}
			// Returns keyboard focus to the tree after a user selection.
			treeView.Focus();
		}

		#region TEST CODE

		public TreeNode FOR_TESTS_ONLY_SelectedTreeNode { get { return treeView.SelectedNode; } }
		public ImageList FOR_TESTS_ONLY_ImageList { get { return _images.Images; } }
		public TreeView FOR_TESTS_ONLY_TreeView { get { return treeView; } }

		#endregion

		#region Implementation of IColorableControl

		public IEnumerable<ColorableElement> GetElements()
		{
			return treeView.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The tree is the only colorable part, so no child controls are reported.
			return Enumerable.Empty<IColorableControl>();
		}

		#endregion

		#region Implementation of IIconicControl

		/// <summary>
		/// Set by the host; while it is null, InvertImages does nothing.
		/// </summary>
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		private void InvertImages()
		{
			InvertImages( null );
		}

		private void InvertImages( TreeNode node )
		{
			if( InvertIcon == null )
				return;

			// Declared as null first so the lambda can call itself. The icon is taken from the
			// node's index, then the node's key, then the tree's default index. Each inversion
			// starts from a fresh copy of the source image against the tree's back color, so
			// repeated calls do not compound.
			Action<TreeNode> UpdateNodeIconRecursive = null;
			UpdateNodeIconRecursive = ( treeNode ) =>
			{
				if( treeNode.ImageIndex != -1 )
				{
					_images[treeNode.ImageIndex] = InvertIcon( new Bitmap( _images.SourceImages.Images[treeNode.ImageIndex] ), treeView.BackColor );
				}
				else if( treeNode.ImageKey != string.Empty )
				{
					_images[treeNode.ImageKey] = InvertIcon( new Bitmap( _images.SourceImages.Images[treeNode.ImageKey] ), treeView.BackColor );
				}
				else if( treeView.ImageIndex != -1 )
				{
					_images[treeView.ImageIndex] = InvertIcon( new Bitmap( _images.SourceImages.Images[treeView.ImageIndex] ), treeView.BackColor );
				}
				CollectionHelper2.ForEach( treeNode.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive );
			};

			if( node != null )
			{
				UpdateNodeIconRecursive( node );
				return;
			}

			// The whole-tree path wraps the update and refreshes the tree. The single-node path
			// above does neither and leaves that to its caller.
			CollectionHelper2.UpdateContent( treeView, () =>
			{
				CollectionHelper2.ForEach( treeView.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive );
			} ).Refresh();
		}

		#endregion

		internal void SetTreeViewBackColor(Color customBackColor)
		{
			if (treeView != null)
				treeView.BackColor = customBackColor;
		}

		private void OnExplorerDisposed(object sender, EventArgs e)
		{
			// Unbinds with true so ClearAllNodes is not run on a control being disposed.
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
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Runs for both disposing and finalizing calls; the early return in
			// DeactivateAnimation covers a second call.
			DeactivateAnimation();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			treeView = new TreeView();
			imageList1 = new ImageList(components);
			SuspendLayout();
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
			imageList1.ColorDepth = ColorDepth.Depth8Bit;
			imageList1.ImageSize = new Size(16, 16);
			imageList1.TransparentColor = Color.Transparent;
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(treeView);
			Name = "GenericExplorer";
			ResumeLayout(false);
		}
	}
}
