using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Provides a control base, specialized for viewing report items and linking them to designer controls.
	/// </summary>
	internal class GenericExplorerControl : UserControl, IObservableColorableControl, IIconicControl
	{
		/// <summary>
		/// The underlying control for embedding - not intended for public consumption.
		/// </summary>
		protected CustomTreeView treeView;

		#region Animation

		private Image _waitImage;
		private Timer _animationTimer;
		private readonly HashSet<ExplorerItem2> _busyItems = new HashSet<ExplorerItem2>();
		private readonly List<Rectangle> _animatedAreas = new List<Rectangle>();
		private const int AnimationInterval = 50;

		private void ActivateAnimationIfNeeded(ExplorerItem2 item)
		{
			if (!item.ShowBusyIndicator)
				return;
			_busyItems.Add(item);
			StartAnimation();
		}

		private void StartAnimation()
		{
			if (IsAnimationRunning)
				return;
			// The image and timer are created once on first use and reused across restarts until
			// DeactivateAnimation.
			if (_waitImage == null)
			{
				_waitImage = CommonResources.wait;
				_animationTimer = new Timer { Interval = AnimationInterval };
				_animationTimer.Tick += OnAnimationTimerTick;
			}
			// Frames are advanced explicitly by UpdateFrames in each tick, and the 50 ms timer
			// drives repainting; the handler is empty because Animate requires one.
			ImageAnimator.Animate(_waitImage, OnFrameChangedHandler);
			_animationTimer.Start();
		}

		private void StopAnimation()
		{
			if (!IsAnimationRunning)
				return;
			_animationTimer.Stop();
			ImageAnimator.StopAnimate(_waitImage, OnFrameChangedHandler);
		}

		private void DeactivateAnimation()
		{
			StopAnimation();
			_busyItems.Clear();
			_animatedAreas.Clear();
			// A null image means animation never started, so there is no timer to release.
			if (_waitImage == null)
				return;
			_animationTimer.Tick -= OnAnimationTimerTick;
			_animationTimer.Dispose();
			_animationTimer = null;
			_waitImage.Dispose();
			_waitImage = null;
		}

		private void OnFrameChangedHandler(object sender, EventArgs eventArgs)
		{
		}

		/// <summary>
		/// The indicator sits 3 px past the node text and is mirrored in right-to-left layout. For
		/// example, with client width 200, node Right 120 and image width 16, x is 61 in RTL and
		/// 123 otherwise. Requires _waitImage to be non-null.
		/// </summary>
		private Rectangle CalculateImageArea(TreeNode node)
		{
			// no need to precisely compute width or height here, just need to know if the click is on
			// the indicator
			if (node == null)
				return Rectangle.Empty;
			int x;
			if (treeView.RightToLeft == RightToLeft.Yes)
				x = treeView.ClientSize.Width - node.Bounds.Right - _waitImage.Width - 3;
			else
				x = node.Bounds.Right + 3;
			return new Rectangle(
				x,
				node.Bounds.Top,
				_waitImage.Width,
				_waitImage.Height);
		}

		private static bool AnimationNeeded(TreeNode node)
		{
			return node.Tag is ExplorerItem2 item && item.ShowBusyIndicator;
		}

		/// <summary>
		/// False when the timer was never created.
		/// </summary>
		internal bool IsAnimationRunning => _animationTimer?.Enabled ?? false;

		private void OnAnimationTimerTick(object sender, EventArgs e)
		{
			AnimationTick();
		}

		internal void AnimationTick()
		{
			// The previous frame's areas are repainted first, so an indicator that just stopped is
			// erased.
			if (_waitImage == null)
				return;

			// Invalidate the previously animated areas
			_animatedAreas.ForEach(area => treeView.Invalidate(area));
			_animatedAreas.Clear();

			// Items no longer busy or no longer in the tree are dropped, and the timer stops when
			// none remain.
			_ = _busyItems.RemoveWhere(item => !item.ShowBusyIndicator || FindExplorerItemNode(item) == null);
			if (_busyItems.Count == 0)
			{
				StopAnimation();
				return;
			}

			// Move to next frame of animation
			ImageAnimator.UpdateFrames(_waitImage);

			// Calculate invalidate rect
			foreach (var busyItem in _busyItems)
			{
				// Never null here, because RemoveWhere above dropped items without a node.
				var node = FindExplorerItemNode(busyItem);
				if (node.IsVisible)
					_animatedAreas.Add(CalculateImageArea(node));
			}

			_animatedAreas.ForEach(area => treeView.Invalidate(area));
		}

		#endregion

		#region Images

		// The image list used by the tree view, rebuilt when the icon size changes.
		private IndexedImageList _images = new IndexedImageList();

		#endregion

		#region Construction

		public GenericExplorerControl()
		{
			InitializeComponent();

			Font = DefaultFontFactory.ApplicationDefaultFont;

			_nodes = new NodeMap(
				GetImageIndex,
				SelectNode,
				ActivateAnimationIfNeeded);

			treeView.ImageList = _images.Images;

			// Initialize event handlers.
			treeView.BeforeCollapse += BeforeCollapse;
			treeView.AfterCollapse += AfterCollapse;
			treeView.AfterSelect += SelectionChanged;
			treeView.NodeMouseClick += OnTreeViewMouseClick;
			treeView.MouseDown += OnTreeViewMouseDown;
			treeView.BeforeSelect += BeforeSelect;
			RightToLeftChanged += OnExplorerRightToLeftChanged;
		}

		/// <summary>
		/// Clean up event handlers and the renderer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Unbinding and stopping the timer come before base disposal; the image list and
			// renderer are released only after the tree view that uses them is gone.
			if (disposing)
			{
				UnbindFromModel(true);
				DeactivateAnimation();
			}
			base.Dispose(disposing);
			if (disposing)
			{
				_images?.Dispose();
				_images = null;
				_renderer.Dispose();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!DesignMode)
			{
				UpdateScaling();
			}
			// RunOnUiThread does nothing without a handle, so a model bound before handle creation
			// is only populated here.
			if (_model != null && treeView.Nodes.Count == 0)
			{
				// Populate the tree if it wasn't already.
				RunOnUiThread(RebuildTree);
			}
		}

		protected override void OnDpiChangedAfterParent(EventArgs e)
		{
			base.OnDpiChangedAfterParent(e);
			if (!DesignMode)
				UpdateScaling();
		}

		#endregion

		#region Icon scaling and theming

		/// <summary>
		/// Returns the natural size for icons this control works with.
		/// This property is overridden on the derived control that works with report items.
		/// </summary>
		protected virtual Size IconSize => new Size(16,16);

		/// <summary>
		/// Updates icon scaling factor based on the scaling factor of this control.
		/// This method is used by the derived report items control to re-scale its icons as well.
		/// </summary>
		protected virtual void UpdateScaling()
		{
			ScaleImages();
		}

		private void ScaleImages()
		{
			// Desired size is based on the natural size of the icons and scaling factor of this control
			var scaledSize = DpiScaler.Scale(this, IconSize);

			// The list is rebuilt only when the DPI-scaled size actually changes.
			if (_images.Images.ImageSize == scaledSize)
				return;

			// Create a new list of icons of desired size
			var oldImages = _images;
			_images = _images.WithImageSize(scaledSize);

			// Subscribe this.treeView to the new list
			treeView.ImageList = _images.Images;

			// Dispose of the old icons
			oldImages.Dispose();
		}

		/// <summary>
		/// Gets or creates the index into this.images for an icon.
		/// </summary>
		/// <param name="image"></param>
		/// <returns>-1 if there is no image list or the image cannot be added, otherwise the index
		/// in this.images of the image.</returns>
		private int GetImageIndex(Image image)
		{
			if (_images == null)
				return -1;

			try
			{
				return _images.FindOrAddImage(image);
			}
			catch (ArgumentException)
			{
				return -1;
			}
		}


		#endregion

		private void BeforeSelect(object sender, TreeViewCancelEventArgs ea)
		{
			// Mouse selection is cancelled here because OnTreeViewMouseDown already performs it
			// through HandleNodeMouseDown.
			ea.Cancel = ea.Action == TreeViewAction.ByMouse;
		}

		private void AfterCollapse(object sender, TreeViewEventArgs treeViewEventArgs)
		{
			_isCollapsing = false;
		}

		private void BeforeCollapse(object sender, TreeViewCancelEventArgs treeViewCancelEventArgs)
		{
			// Signal that the next change is due to a collapse
			_isCollapsing = true;
		}

		private void OnExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			treeView.RightToLeft = RightToLeft;
			// RightToLeftLayout mirrors the tree's layout together with its text direction.
			treeView.RightToLeftLayout = RightToLeft == RightToLeft.Yes;
		}

		#region Data Binding

		public void BindToModel(ExplorerModel model)
		{
			if (model == null)
				throw new ArgumentNullException("model");
			if (_model != null)
				throw new InvalidOperationException("The previous model is not unbound. Unbind it with UnbindFromModel() first.");
			// The version is bumped before the model is stored, so closures still queued from an
			// earlier binding fail their version check.
			_bindingVersion++;
			_model = model;
			Subscribe(model);
			RunOnUiThread(RebuildTree);
		}

		private void Subscribe(ExplorerModel model)
		{
			model.Reset += ModelReset;
			model.SelectionChanged += ModelSelectionChanged;
			model.ItemChildrenChanged += ModelItemChildrenChanged;
			model.ItemImageChanged += ModelItemImageChanged;
			model.ItemLabelChanged += ModelItemLabelChanged;
			model.BeginUpdate += ModelBeginUpdate;
			model.EndUpdate += ModelEndUpdate;
		}

		private void Unsubscribe(ExplorerModel model)
		{
			model.Reset -= ModelReset;
			model.SelectionChanged -= ModelSelectionChanged;
			model.ItemChildrenChanged -= ModelItemChildrenChanged;
			model.ItemImageChanged -= ModelItemImageChanged;
			model.ItemLabelChanged -= ModelItemLabelChanged;
			model.BeginUpdate -= ModelBeginUpdate;
			model.EndUpdate -= ModelEndUpdate;
		}

		public void UnbindFromModel(bool disposing)
		{
			if (_model == null)
				return;
			Unsubscribe(_model);
			_model = null;
			// Queued closures that captured the old version now no-op. ResumeTreeUpdate(all)
			// balances any model BeginUpdate that never got its EndUpdate.
			_bindingVersion++;
			_busyItems.Clear();
			ResumeTreeUpdate(all: true);
			// When disposing, the tree is being torn down, so its nodes are not cleared one by
			// one.
			if (!disposing)
				ClearAllNodes();
		}

		/// <summary>
		/// Runs an update against the current model on the UI thread. Updates from other threads
		/// are queued and drained by a single BeginInvoke. Any update whose binding version no
		/// longer matches is dropped, as are updates while the model suppresses them unless
		/// evenIfSuppressed is set.
		/// </summary>
		private void RunOnUiThread(
			Action<ExplorerModel> update,
			bool evenIfSuppressed = false)
		{
			// _bindingVersion is written on the UI thread but may be read here from a model
			// thread.
			var version = System.Threading.Volatile.Read(ref _bindingVersion);
			var model = _model;
			if (model == null || !IsHandleCreated || IsDisposed)
				return;
			if (!InvokeRequired)
			{
				if (_bindingVersion != version || !IsHandleCreated || IsDisposed)
					return;
				if (!evenIfSuppressed && model.IsUpdateSuppressed)
					return;
				update(model);
				return;
			}
			var postPending = false;
			lock (_postedUpdates)
			{
				_postedUpdates.Enqueue(() =>
				{
					if (_bindingVersion != version || !IsHandleCreated || IsDisposed)
						return;
					if (!evenIfSuppressed && model.IsUpdateSuppressed)
						return;
					update(model);
				});
				// Only the caller that finds no post pending schedules one; later callers join the
				// same batch until RunPostedUpdates drains it.
				if (!_postPending)
					postPending = _postPending = true;
			}
			if (postPending)
				try
				{
					BeginInvoke((Action)RunPostedUpdates);
				}
				catch (InvalidOperationException)
				{
					// The handle may have been destroyed, e.g. just as RunOnUiThread was called.
					ForgetPostedUpdates();
				}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Drop pending updates unless the handle is only being recreated.
			if (!RecreatingHandle) ForgetPostedUpdates();
			base.OnHandleDestroyed(e);
		}

		private void ForgetPostedUpdates()
		{
			lock (_postedUpdates)
			{
				_postedUpdates.Clear();
				_postPending = false;
			}
		}

		/// <summary>
		/// The queue is swapped out under the lock and run outside it, so updates enqueued while
		/// these run get a fresh post instead of being lost.
		/// </summary>
		private void RunPostedUpdates()
		{
			Action[] updates;
			lock (_postedUpdates)
			{
				updates = _postedUpdates.ToArray();
				_postedUpdates.Clear();
				_postPending = false;
			}
			if (updates.Length == 0 || !IsHandleCreated || IsDisposed)
				return;
			if (updates.Length == 1)
			{
				updates[0]();
				return;
			}
			// Performance optimization
			List<Exception> failures = new List<Exception>();
			ChangeTree(() =>
			{
				foreach (var update in updates)
				{
					try
					{
						update();
					}
					catch (Exception ex)
					{
						failures.Add(ex);
					}
				}
			});
			if (failures.Count == 1)
				ExceptionDispatchInfo.Capture(failures[0]).Throw();
			if (failures.Count > 1)
				throw new AggregateException(failures);
		}

		/// <summary>
		/// Gets whether this.treeView has suspended drawing due to calls
		/// to BeginUpdate without EndUpdate.
		/// </summary>
		internal bool IsTreeUpdateSuspended => _treeUpdateDepth > 0;

		private void ResumeTreeUpdate(bool all)
		{
			// With all set, every nested model BeginUpdate is unwound; otherwise one level is. The
			// draw depth is still decremented when the tree is already disposed, keeping both
			// counters in step.
			while (_treeUpdateDepth > 0)
			{
				_treeUpdateDepth--;
				if (!treeView.IsDisposed)
					treeView.EndUpdate();
				EndNormalDraw();
				if (!all)
					break;
			}
		}

		private void BeginNormalDraw()
		{
			// The tree draws in Normal mode while updates are suspended. OwnerDrawText returns
			// only when the outermost EndNormalDraw brings the depth back to zero.
			if (_normalDrawDepth++ == 0)
				treeView.DrawMode = TreeViewDrawMode.Normal;
		}

		private void EndNormalDraw()
		{
			// The depth is guarded against going below zero when EndNormalDraw runs without a
			// matching begin.
			if (_normalDrawDepth > 0 && --_normalDrawDepth == 0)
			{
				if (!treeView.IsDisposed)
					treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			}
		}

		/// <summary>
		/// Performs a change on this.treeView with BeginUpdate/EndUpdate and Normal draw mode wrapping.
		/// </summary>
		private void ChangeTree(Action change)
		{
			BeginNormalDraw();
			treeView.BeginUpdate();
			try
			{
				change();
			}
			finally
			{
				treeView.EndUpdate();
				EndNormalDraw();
			}
		}

		// Change an action in such a way that it won't sent SelectionChanged events when updating things
		// that also fire when the selection changes.
		private void WithoutSelectionEvents(Action action)
		{
			var prevIgnoreSelectionChanged = _ignoreSelectionChanged;
			_ignoreSelectionChanged = true;
			try
			{
				action();
			}
			finally
			{
				_ignoreSelectionChanged = prevIgnoreSelectionChanged;
			}
		}

		/// <summary>
		/// Resets the child nodes of this.treeView to the data in model.
		/// </summary>
		protected virtual void ResetNodes(ExplorerModel model)
		{
			ChangeTree(() => _nodes.AddNodes(treeView.Nodes, model.Roots, model.SelectedItem));
		}

		/// <summary>
		/// Rebuilds the tree view root based on the data in model.
		/// </summary>
		private void RebuildTree(ExplorerModel model)
		{
			ClearAllNodes();
			ResetNodes(model);
		}

		private void ClearAllNodes()
		{
			_busyItems.Clear();
			// treeView is already disposed during dispose.
			if (IsDisposed)
				return;
			// With no nodes, the node map is left as it is and no repaint is forced.
			if (treeView.Nodes.Count == 0)
				return;
			ChangeTree(() => treeView.Nodes.Clear());
			_nodes.Clear();
			// Refresh repaints immediately instead of waiting for the suspended or invalidated
			// state to clear.
			if (Visible && IsHandleCreated)
				treeView.Refresh();
		}

		private TreeNode FindExplorerItemNode(ExplorerItem2 item)
		{
			return _nodes.Find(item);
		}

		private void SelectNode(TreeNode node)
		{
			if (treeView.SelectedNode != node)
				treeView.SelectedNode = node;
		}

		private void ModelReset(object sender, EventArgs e)
		{
			RunOnUiThread(model => RebuildTree(model));
		}

		private void ModelBeginUpdate(object sender, EventArgs e)
		{
			// evenIfSuppressed keeps BeginUpdate/EndUpdate pairs balanced even while other model
			// updates are being skipped.
			RunOnUiThread(_ =>
			{
				BeginNormalDraw();
				treeView.BeginUpdate();
				_treeUpdateDepth++;
			}, evenIfSuppressed: true);
		}

		private void ModelEndUpdate(object sender, EventArgs e)
		{
			RunOnUiThread(_ => ResumeTreeUpdate(all: false), evenIfSuppressed: true);
		}

		private void ModelItemLabelChanged(ExplorerItem2 item)
		{
			RunOnUiThread(_ =>
			{
				var node = FindExplorerItemNode(item);
				if (node == null)
					return;
				node.Text = item.Label;
				ActivateAnimationIfNeeded(item);
			});
		}

		private void ModelItemImageChanged(ExplorerItem2 item)
		{
			RunOnUiThread(_ =>
			{
				var node = FindExplorerItemNode(item);
				if (node == null)
					return;
				NodeMap.SetNodeImage(node, item.Image == null ? -1 : GetImageIndex(item.Image));
				ActivateAnimationIfNeeded(item);
			});
		}

		private void ModelItemChildrenChanged(ExplorerItem2 item)
		{
			RunOnUiThread(model =>
			{
				var node = FindExplorerItemNode(item);
				if (node != null)
				{
					// This change might affect selection, and raising a selection event could
					// undo the actual change we want to do
					ChangeTree(() => WithoutSelectionEvents(() => _nodes.SyncNode(node, item, model.SelectedItem)));
				}
			});
		}

		private void ModelSelectionChanged(object sender, EventArgs e)
		{
			RunOnUiThread(model =>
			{
				var itemToSelect = model.SelectedItem;
				if (itemToSelect == null)
				{
					treeView.SelectedNode = null;
					return;
				}

				// Nothing is done if the item is already selected. The selection set below runs
				// without selection events so it is not pushed back to the model; a null node
				// clears the selection.
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag == itemToSelect)
					return;

				var nodeToSelect = FindExplorerItemNode(itemToSelect);
				WithoutSelectionEvents(() =>
				{
					treeView.SelectedNode = nodeToSelect;
					nodeToSelect?.EnsureVisible();
				});
			});
		}

		#endregion

		#region Event Handling

		private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				HandleNodeDoubleClick(e.Node);
		}

		private void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			if (TryGetDragValue(e.Item as TreeNode, out var value))
				treeView.DoDragDrop(value, DragDropEffects.Copy);
		}

		private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
		{
			HandleKeyDown(e.KeyCode);
		}

		private void OnTreeViewMouseDown(object sender, MouseEventArgs e)
		{
			HandleNodeMouseDown(treeView.GetNodeAt(e.X, e.Y));
		}

		private void OnTreeViewMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				HandleContextMenu(e.Node, treeView.PointToScreen(e.Location));
		}

		private void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs e)
		{
			if (!e.Node.IsVisible)
				return;
			_renderer.DrawNodeText(e, treeView);
			if (AnimationNeeded(e.Node) && _waitImage != null)
				e.Graphics.DrawImage(_waitImage, CalculateImageArea(e.Node));
		}

		#endregion

		#region Test Hooks

		/// <summary>
		/// Handles double-clicking on a node.
		/// </summary>
		internal void HandleNodeDoubleClick(TreeNode node)
		{
			if (_model != null && node?.Tag is ExplorerItem2 item)
				_model.ProcessDoubleClick(item);
		}

		/// <summary>
		/// Gets a drag value for a node if it exists and has one.
		/// </summary>
		internal bool TryGetDragValue(TreeNode node, out object value)
		{
			value = null;
			// Returns true only for a draggable item whose drag value is not null.
			if (_model == null || !(node?.Tag is ExplorerItem2 item) || !item.Draggable)
				return false;
			value = _model.GetItemDragnDropValue(item);
			return value != null;
		}

		/// <summary>
		/// Handles key down.
		/// </summary>
		internal void HandleKeyDown(Keys key)
		{
			_model?.ProcessKeyDown(key);
		}

		/// <summary>
		/// Handles mouse down on a node.
		/// </summary>
		internal void HandleNodeMouseDown(TreeNode node)
		{
			if (node == null || node.IsSelected)
				return; // If the node is already selected, keep selection
			treeView.SelectedNode = node;
			// Setting SelectedNode here raises AfterSelect with an Unknown action, which
			// SelectionChanged ignores. It is therefore called again as ByMouse so the model
			// receives the choice.
			SelectionChanged(null, new TreeViewEventArgs(node, TreeViewAction.ByMouse));
		}

		/// <summary>
		/// Handles a context menu request.
		/// </summary>
		internal void HandleContextMenu(TreeNode node, Point screenLocation)
		{
			if (_model != null && node?.Tag is ExplorerItem2 item)
				_model.ProcessContextMenu(item, screenLocation);
		}

		private void SelectionChanged(object sender, TreeViewEventArgs e)
		{
			if (e.Action == TreeViewAction.Unknown) // indicates changed programmatically, so don't try to invoke the model item's selection
				return;
			if (_model == null || _ignoreSelectionChanged)
				return;
			if (!(e.Node?.Tag is ExplorerItem2 item))
				return;
			_model.SelectedItem = item;
			var treeNode = treeView.SelectedNode;
			if (treeNode != null)
			{
				// A selection that arrives between BeforeCollapse and AfterCollapse is caused by
				// the collapse, so items that ask for it stay collapsed.
				if (item.KeepCollapsedOnSelect && _isCollapsing)
					treeNode.Collapse();
				treeNode.EnsureVisible();
			}

			// After a change in the selected item within the tree we need to put focus back to the treeview,
			// otherwise Up/Down keys will not work
			treeView.Focus();
		}

		#endregion

		#region Test Only Accessor

		/// <summary>
		/// FOR TESTS ONLY: Finds the node of an item (doesn't affect the TreeView's current selection).
		/// </summary>
		internal TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ExplorerItem2 item)
		{
			return FindExplorerItemNode(item);
		}


		/// <summary>
		/// FOR TESTS ONLY: Gets the currently selected tree node.
		/// </summary>
		internal TreeNode FOR_TESTS_ONLY_SelectedTreeNode => treeView.SelectedNode;

		/// <summary>
		/// FOR TESTS ONLY: Gets this object's image list.
		/// </summary>
		internal ImageList FOR_TESTS_ONLY_ImageList => _images.Images;

		/// <summary>
		/// FOR TESTS ONLY: Gets this object's tree.
		/// </summary>
		internal TreeView FOR_TESTS_ONLY_TreeView => treeView;

		#endregion

		#region Color Theming
		public IEnumerable<ColorableElement> GetElements() => treeView.GetComponentElements();

		public IEnumerable<IColorableControl> GetChildControls()
		{
			yield break;
		}

		/// <summary>
		/// A callback to re-apply current colors in current theme.
		/// </summary>
		public Action<IColorableControl> ReApplyColors { get; set; }

		public Action ColorsChanged
		{
			// The getter always puts ApplyIconColors in front and the setter strips it again, so a
			// caller's "ColorsChanged += h" stores only the old handlers plus h. For example, old
			// = a gives a get of Apply+a, the caller's set of Apply+a+h, and a stored a+h, so
			// Apply never piles up.
			get => (Action)ApplyIconColors + _colorsChanged;
			set => _colorsChanged = value - (Action)ApplyIconColors;
		}

		private Action _colorsChanged;
		private Func<Bitmap, Color, Bitmap> _invertIcon;

		public Func<Bitmap, Color, Bitmap> InvertIcon
		{
			get => _invertIcon;
			set
			{
				_invertIcon = value;
				ApplyIconColors();
			}
		}

		private void ApplyIconColors()
		{
			if (_images == null || treeView == null)
				return;

			var invertIcon = InvertIcon;
			// With no inverter and no transform in place there is nothing to change or repaint.
			if (invertIcon == null && _images.DisplayTransform == null)
				return;

			var backColor = treeView.BackColor;
			// The back color is captured at this call, which is why SetTreeViewBackColor
			// re-applies the transform. A null InvertIcon clears an existing transform.
			_images.DisplayTransform = invertIcon == null ? null : image => Invert(invertIcon, image, backColor);
			treeView.Invalidate();
		}

		private static Image Invert(Func<Bitmap, Color, Bitmap> invertIcon, Image image, Color backColor)
		{
			// The inverter gets a copy; the copy is disposed unless the inverter returned that
			// same instance.
			var bmp = new Bitmap(image);
			var inverted = invertIcon(bmp, backColor);
			if (inverted != bmp) bmp.Dispose();
			return inverted;
		}

		internal void SetTreeViewBackColor(Color backColor)
		{
			if (treeView == null)
				return;
			treeView.BackColor = backColor;
			ApplyIconColors();
		}

		#endregion

		#region Auto-Generated

		/// <summary>
		/// A map from visible tree nodes to their corresponding item in the current explorer control model.
		/// </summary>
		private readonly NodeMap _nodes;

		/// <summary>
		/// Renderer for fonts and colors.
		/// </summary>
		private readonly NodeTextPainter _renderer = new NodeTextPainter();

		/// <summary>
		/// Updates posted to the UI thread and not yet run.
		/// </summary>
		private readonly Queue<Action> _postedUpdates = new Queue<Action>();

		/// <summary>
		/// Changes whenever a model is bound or unbound, so that updates posted for a previous binding are dropped.
		/// </summary>
		private int _bindingVersion;

		/// <summary>
		/// Depth of nested suspension calls on this.treeView.
		/// </summary>
		private int _treeUpdateDepth;

		/// <summary>
		/// Depth of calls to set the draw mode to normal.
		/// </summary>
		private int _normalDrawDepth;

		private bool _ignoreSelectionChanged;
		private bool _isCollapsing;
		private bool _postPending;
		private ExplorerModel _model;

		private void InitializeComponent()
		{
			treeView = new CustomTreeView();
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
			// GenericExplorerControl
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(treeView);
			Name = "GenericExplorer";
			ResumeLayout(false);
		}
		#endregion Auto-generated
	}
}
