using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Point=System.Drawing.Point;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Provides base tree view control for explorers (page/report). 
  /// </summary>
  internal class GenericExplorer : UserControl,IObservableColorableControl,IIconicControl
  {
    private Image _waitImage;

    /// <summary>
    /// Timer used for the image animations. The images for the animations are Animated GIFs, so a timer
    /// is used to advance their frames and to invalidate the areas where they are drawn. The actual display
    /// of the image is taken care of by the .NET framework (it is drawn on a graphics object).
    /// </summary>
    private Timer _animationTimer;
    /// <summary>
    /// The frame interval for the animation (10 means 100 fps for example)
    /// </summary>
    private const int AnimationInterval = 10;
    private ITreeViewModel _model;
    private bool _ignoreSelectionChanged=false;
    private bool _isCollapsing;
    private readonly SizeF _initialScaleDimensions;
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.TreeView treeView;
    protected System.Windows.Forms.ImageList imageList1;

    private void ActivateAnimation()
    {
      if(_waitImage!=null)
        return;
      _waitImage = GrapeCity.ActiveReports.Design.Resources.CommonResources.wait;

      _animationTimer = new Timer();
      ImageAnimator.Animate(_waitImage, OnFrameChangedHandler);
      _animationTimer.Interval = AnimationInterval;
      _animationTimer.Tick += OnAnimationTimerTick;
      _animationTimer.Start();
    }

    private void DeactivateAnimation()
    {
      // Deactivation is allowed more than once because the image field marks whether the animation
      // is running.
      if (_waitImage == null)
        return;
      ImageAnimator.StopAnimate(_waitImage, OnFrameChangedHandler);
      _waitImage.Dispose();
      _waitImage = null;
      _animationTimer.Tick -= OnAnimationTimerTick;
      _animationTimer.Dispose();
      _animationTimer = null;
    }

    protected Image WaitImage { get { return _waitImage; } }

    private void OnFrameChangedHandler(object sender,EventArgs e)
    {
    }

    /// <summary>
    /// Calculates the area of the tree view where a TreeNode it's "busy icons" will be drawn.
    /// </summary>
    protected Rectangle CalculateImageArea(TreeNode node)
    {
      // An empty rectangle is returned for a missing node, so invalidating it repaints nothing.
      if(node == null)
        return Rectangle.Empty;
      int left;
      if (treeView.RightToLeft == RightToLeft.Yes)
        left = treeView.ClientSize.Width - node.Bounds.Right - _waitImage.Width-3; // -3 is a padding hack
      else
        left = node.Bounds.Right + 3; // +3 is a padding hack
      return new Rectangle(left, node.Bounds.Top, _waitImage.Width, _waitImage.Height);
    }

    protected static bool AnimationNeeded(TreeNode node)
    {
      var item=node.Tag as ITreeViewItem;
      return item!=null && item.ShowBusyIndicator;
    }

    private void OnAnimationTimerTick(object sender,EventArgs e)
    {
      // Frames are not advanced while the tree is empty or unbound, which avoids walking nodes for
      // nothing.
      if (_model == null || treeView.Nodes.Count == 0 || _waitImage == null)
        return;
      ImageAnimator.UpdateFrames(_waitImage);

      // Every node is visited on each tick, so the cost grows with the size of the tree.
      VisitNodes(treeView.Nodes, node =>
        {
          //if we need to animate these node, we need to invalidate the control region it wants to be drawn
          if (AnimationNeeded(node))
            treeView.Invalidate(CalculateImageArea(node));
      });      
    }

    /// <summary>
    /// Traverses the tree view and invokes an action for each tree node found.
    /// </summary>
    /// <param name="nodes">The node collection to traverse</param>
    /// <param name="action">The action to be performed for each node found in the tree view</param>
    private static void VisitNodes(TreeNodeCollection nodes, Action<TreeNode> action)
    {
      foreach (TreeNode node in nodes)
      {
        action(node);
        VisitNodes(node.Nodes, action);
      }
    }

    private ImageListCache _images = new ImageListCache();

    public GenericExplorer()
    {
      this.InitializeComponent();
      // On disposal the model is unbound with removeNodes set to true and the image cache is
      // released before handlers are detached.
      Disposed += (object sender, EventArgs e) =>
        {
          if (this._model != null)
            UnbindFromModel(removeNodes: true);
          if (this._images != null)
          {
            this._images.Dispose();
            this._images = null;
          }
          ColorsChanged -= InvertImages;
          treeView.AfterSelect -= SelectionChanged;
          treeView.NodeMouseClick -= OnTreeViewMouseClick;
          treeView.DrawNode -= OnDrawTreeViewNode;
          treeView.MouseDown -= OnTreeViewMouseDown;
          treeView.BeforeSelect -= this.BeforeSelect;
        };
      // The design-time scale dimensions are saved before any scaling so later DPI factors are
      // measured against them.
      _initialScaleDimensions = AutoScaleDimensions;
      FontChanged += (object sender,EventArgs e) => ScaleImages();
      treeView.ImageList = _images.Images;
      ColorsChanged += InvertImages;
      treeView.BeforeCollapse += BeforeCollapse;
      treeView.AfterCollapse += AfterCollapse;
      treeView.AfterSelect += SelectionChanged;
      // Force both mouse click and mouse down to select the node.
      treeView.NodeMouseClick += OnTreeViewMouseClick;
      treeView.MouseDown += OnTreeViewMouseDown;
      treeView.BeforeSelect += this.BeforeSelect;
      RightToLeftChanged += OnExplorerRightToLeftChanged;
      // Scaling runs once at construction, and again whenever the font changes, because the scale
      // factor is font based.
      ScaleImages();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // The busy animation starts on the first paint; ActivateAnimation does nothing when the wait
      // image is already loaded.
      ActivateAnimation();
      base.OnPaint(e);
    }

    private SizeF GetScaleFactor()
    {
      var scale = DpiScaler.GetScaleFactor(this, _initialScaleDimensions);
      // Both axes take the smaller factor so icons stay square; for example 1.5 by 1.25 becomes
      // 1.25 by 1.25.
      var max = Math.Min(scale.Width, scale.Height);
      return new SizeF(max, max);
    }

    private void ScaleImages()
    {
      var scale = GetScaleFactor();
      // A factor of 1 or less keeps the current 16x16 lists; only enlarged DPI rebuilds them, so
      // icons are never shrunk below their designed size.
      if (scale.Width <= 1 || scale.Height <= 1)
        return;

      var newImages=new ImageListCache();
      // The rebuilt cache gets sizes scaled to the current DPI before any image is added, so every
      // source image is re-added at the new size.
      newImages.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(newImages.Images.ImageSize);
      newImages.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(newImages.SourceImages.ImageSize);
      for (var i=0; i < _images.SourceImages.Images.Count; i++)
      {
        var image = _images.SourceImages.Images[i];
        newImages.FindOrAddImage(image);
      }
      // The tree is pointed at the new list only after it is fully built, and icons are recoloured
      // again because the rebuilt list holds only source images.
      _images = newImages;
      treeView.ImageList = _images.Images;
      InvertImages();
    }

    private void BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      // Selection by mouse is cancelled here because OnTreeViewMouseDown sets the selected node
      // itself and raises SelectionChanged directly.
      e.Cancel = e.Action == TreeViewAction.ByMouse;
    }

    private void AfterCollapse(object sender, TreeViewEventArgs e) => _isCollapsing = false;

    private void BeforeCollapse(object sender, TreeViewCancelEventArgs e) => _isCollapsing = true;

    private void OnExplorerRightToLeftChanged(object sender, EventArgs e)
    {
      treeView.RightToLeft = this.RightToLeft;
      treeView.RightToLeftLayout = this.RightToLeft == RightToLeft.Yes;
    }

    /// <summary>
    /// Binds explorer model to the explorer view. Explorer view will reflect the model's further item changes
    /// (children, images and labels), selection changes, resets and update batches.
    /// </summary>
    /// <param name="model">Non null explorer model</param>
    public void BindToModel(ITreeViewModel model)
    {
      if (model == null)
        throw new ArgumentNullException("model");

      // Only one model may be bound at a time; a second bind without an unbind throws rather than
      // leaving the old subscriptions active.
      if (_model != null)
        throw new InvalidOperationException("Previous model not unbinded! Unbind it with ." + nameof(UnbindFromModel) + 
          "() method first");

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
      ThreadSafeUpdateUI(() =>
      {
        treeView.BeginUpdate();
      });
    }

    private void ModelEndUpdate(object sender, EventArgs e)
    {
      ThreadSafeUpdateUI(() =>
      {
        treeView.EndUpdate();        
      });
    }

    public TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ITreeViewItem item) => FindExplorerItemNode(item);

    private TreeNode FindExplorerItemNode(ITreeViewItem item) => EnumerableExtensions3.BreadthFindFirst(treeView.Nodes.Cast<TreeNode>(), 
      v => v.Nodes.Cast<TreeNode>(), v=>v.Tag == item);
    
    private void ModelItemLabelChanged(ITreeViewItem changedItem)
    {
      if (!CanUpdate)
        return;
      var item = changedItem;
      var explorerItem = FindExplorerItemNode(item);
      if (explorerItem != null)
        ThreadSafeUpdateUI(() => explorerItem.Text = item.Label);
    }

    private void ModelItemImageChanged(ITreeViewItem changedItem)
    {
      if (!CanUpdate)
        return;
      var item = changedItem;
      var node = FindExplorerItemNode(item);
      if (node != null)
        ThreadSafeUpdateUI(() =>
        {
          var img = _images.FindOrAddImage(item.Image);
          node.SelectedImageIndex = node.ImageIndex = img;
        });

    }

    /// <summary>
    /// Explorer model fires a this event when the content of dedicated item (for example page in the pages explorer)
    /// has been modified. Actual nodes for this model item will be updated too (there is a new list of children
    /// for model item) - added/removed.
    /// </summary>
    /// <param name="changedItem">Direct access to the modified model item.</param>
    private void ModelItemChildrenChanged(ITreeViewItem changedItem)
    {
      if (!CanUpdate)
        return;
      var item = changedItem;
      var node = FindExplorerItemNode(item);
      if (node == null)
        return;

      ThreadSafeUpdateUI(() => UpdateNode(node, item));
    }

    /// <summary>
    /// Explorer and it's controls may be modified not only in the UI thread. Because of that all modifications
    /// to the controls should act through this method.
    /// </summary>
    /// <param name="action">Action to perform. Explorer and it's controls should not be modified in other manner.</param>
    private void ThreadSafeUpdateUI(Action action)
    {
      // Updates are dropped with no error when there is no handle, the control is disposed, or the
      // designer selection service suppresses updates.
      if (!CanUpdate)
        return;
      // Calls from other threads are queued on the tree's UI thread with BeginInvoke and run
      // later, so the caller does not wait.
      if (this.InvokeRequired)
        treeView.BeginInvoke(action);
      else
        action();
    }

    /// <summary>
    /// Removes binding and event subscription to the current model.
    /// </summary>
    public void UnbindFromModel(bool removeNodes)
    {
      if (_model == null)
        return;
      // BeginUpdate and EndUpdate are not unsubscribed here, so those handlers stay attached to
      // the old model.
      _model.Reset -= ModelReset;
      _model.SelectionChanged -= ModelSelectionChanged;
      _model.ItemChildrenChanged -= ModelItemChildrenChanged;
      _model.ItemImageChanged -= ModelItemImageChanged;
      _model.ItemLabelChanged -= ModelItemLabelChanged;
      _model = null;
      // Nodes are cleared only when removeNodes is false; when it is true the nodes remain in the
      // tree.
      if (!removeNodes)
        ClearAllNodes();
    }

    protected virtual void ResetNodes(ITreeViewModel model)
    {
      EnumerableExtensions2.UpdateContent(treeView, () => 
        EnumerableExtensions2.ForEach(model.Roots, item => AddNode(treeView.Nodes, item) ));
    }

    /// <summary>
    /// Removes all nodes from the view. Explorer will call this method on model reset.
    /// </summary>
    private void ClearAllNodes()
    {
      if (!CanUpdate)
        return;
      if (treeView.Nodes.Count > 0)
      {
        // Nodes are cleared inside UpdateContent so the tree draws once rather than once per
        // removed node.
        EnumerableExtensions2.UpdateContent(treeView, () => treeView.Nodes.Clear());
        if (Visible)
        {
          treeView.Refresh();
          // When visible, pending messages are handled so the empty tree is shown before it is
          // filled again.
          System.Windows.Forms.Application.DoEvents();
        }
      }
    }

    private TreeNode WrapItem(ITreeViewItem modelItem)
    {
      var node = new TreeNode
      {
        Text = modelItem.Label, Tag = modelItem
      };

      if (modelItem.Image != null)
        node.SelectedImageIndex = node.ImageIndex = _images.FindOrAddImage(modelItem.Image);
      return node;
    }

    /// <summary>
    /// Adds model item to the node collection.
    /// </summary>
    /// <param name="nodes">Node collection to add new node to</param>
    /// <param name="modelItem">Model item to add</param>
    private void AddNode(TreeNodeCollection nodes, ITreeViewItem modelItem)
    {
      var node = WrapItem(modelItem);
      nodes.Add(node);
      EnumerableExtensions2.ForEach(modelItem.Children, child => AddNode(node.Nodes, child));

      if (modelItem.AutoExpand)
        node.Expand();
      // A node that matches the model's selected item is selected while it is built, so the
      // selection survives a reset.
      if (modelItem == _model.SelectedItem)
        treeView.SelectedNode = node;
    }

    private void UpdateNode(TreeNode node, ITreeViewItem item)
    {
      EnumerableExtensions2.UpdateContent(treeView, () =>
      {
        node.SelectedImageIndex = node.ImageIndex = item.Image == null ? -1 : _images.FindOrAddImage(item.Image);
        node.Text = item.Label;
        // While children are rebuilt, selection set from code must not be pushed back into the
        // model as a user choice.
        _ignoreSelectionChanged = true;
        var childrenToRemove = new List<TreeNode>();
        var itemsToKeep = new List<ITreeViewItem>();
        foreach (TreeNode n in node.Nodes)
        {
          var i = (ITreeViewItem)n.Tag;
          if (!item.Children.Contains(i))
            childrenToRemove.Add(n);
          else
            itemsToKeep.Add(i);
        }
        // Removal happens after the loop because a node collection cannot change while it is being
        // enumerated.
        childrenToRemove.ForEach(i => node.Nodes.Remove(i));
        AddNodesPreservingOrder(item.Children, node.Nodes);
        _ignoreSelectionChanged = false;
        InvertImages(node);
      });
    }

    private void AddNodesPreservingOrder(IEnumerable<ITreeViewItem> nodes, TreeNodeCollection collection)
    {
      var array = nodes.ToArray();
      for (var i = 0; i<array.Length; i++)
      {
        var currentModelItem = array[i];
        // A node already at the model position is left alone, so its expansion state and children
        // stay as they are.
        if (i < collection.Count && currentModelItem == collection[i].Tag)
          continue;

        // A node that exists further down is removed and then rebuilt at the model position, so
        // its subtree is recreated from the model item.
        var currentNode = collection.Cast<TreeNode>().FirstOrDefault(node => node.Tag == currentModelItem);
        if (currentNode != null)
          collection.Remove(currentNode);

        var newNode = WrapItem(currentModelItem);
        collection.Insert(i, newNode);
        EnumerableExtensions2.ForEach(array[i].Children, child => AddNode(newNode.Nodes, child));
        if (array[i].AutoExpand)
        {
          newNode.EnsureVisible();
          newNode.Expand();
        }
        if (_model.SelectedItem == currentModelItem)
          treeView.SelectedNode = newNode;
      }
    }

    private void ModelSelectionChanged(object sender,EventArgs e)
    {
      if (_model == null)
        throw new InvalidOperationException("SelectionChanged event while no model binded.");
      ThreadSafeUpdateUI(() =>
      {
        var selectedItem = _model.SelectedItem;
        if (selectedItem != null)
        {
          // When the selected node already shows the model's item, nothing is done, which stops
          // selection from bouncing between view and model.
          if (treeView.SelectedNode != null && treeView.SelectedNode.Tag == selectedItem)
              return;
          var node = EnumerableExtensions3.BreadthFindFirst(treeView.Nodes.Cast<TreeNode>(), (TreeNode n) => n.Nodes.Cast<TreeNode>(), n => n.Tag == selectedItem);
          // The guard is set so the AfterSelect raised by this assignment is not sent back to the
          // model.
          _ignoreSelectionChanged = true;
          treeView.SelectedNode = node;
          if ( node != null)
          { 
            node.EnsureVisible();
            InvertImages(node);
          }
          _ignoreSelectionChanged = false;
        }
        else
          treeView.SelectedNode = null;
      });
    }

    private void ModelReset(object sender,EventArgs e)
    {
      if(!CanUpdate)
        return;
      // A reset always rebuilds all nodes from the model roots, then recolours every icon once
      // they exist.
      ClearAllNodes();
      ResetNodes(_model);
      EnumerableExtensions2.UpdateContent(treeView, ()=>InvertImages());
    }

    /// <summary>
    /// Gets whether the view may be updated now: the handle exists, the control is not disposed and
    /// the designer's selection service does not suppress updates.
    /// </summary>
    private bool CanUpdate
    {
      get
      {
        var explorer = _model as ReportExplorer2;
        if (explorer != null && explorer.DesignerHost != null)
        {
          var selection = explorer.DesignerHost.GetService(typeof(ISelectionService)) as DesignSelectionService;
          if (selection != null && selection._suppressUpdate)
            return false;
        }
        return IsHandleCreated && !IsDisposed;
      }
    }

    private void OnTreeViewNodeMouseDoubleClick(object sender,TreeNodeMouseClickEventArgs e)
    {
      if (_model == null || e.Button != MouseButtons.Left)
        return;

      var item = (ITreeViewItem)e.Node.Tag;
      _model.ProcessDoubleClick(item);
    }

    private void OnTreeViewItemDrag(object sender,ItemDragEventArgs e)
    {
      var node = e.Item as TreeNode;

      if (node == null || node.Tag == null || _model == null)
        return;

      var modelItem = (ITreeViewItem)node.Tag;

      if (modelItem.Draggable)
        treeView.DoDragDrop(_model.GetItemDragnDropValue(modelItem), DragDropEffects.Copy);
    }

    private void OnTreeViewKeyDown(object sender,KeyEventArgs e)
    {
      if (_model == null)
        return;
      _model.ProcessKeyDown(e.KeyCode);
    }

    protected virtual void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs args)
    {
      var node = args.Node;
      if (!node.IsVisible)
        return;

      var font = treeView.Font ?? ((TreeView)sender).Font;
      var textWidth = (float)Math.Ceiling(args.Graphics.MeasureString(node.Text, font).Width);
      var position = (PointF)args.Bounds.Location;
      var sf = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near };
      var size = new SizeF(textWidth, node.Bounds.Height);

      if (treeView.RightToLeft == RightToLeft.Yes)
        position.X = treeView.ClientSize.Width - args.Bounds.X - textWidth;

      var rc = new RectangleF(position, size);

      // Only the text area is owner drawn; the selected node gets system highlight colours,
      // because the tree hides its own highlight in this draw mode.
      if (!node.IsSelected)
      {
        using (var brush = new SolidBrush(treeView.ForeColor))
          args.Graphics.DrawString(node.Text, font, brush, rc, sf);
      }
      else
      {
        using (var brush=new SolidBrush(Color.FromKnownColor(KnownColor.Highlight)))
          args.Graphics.FillRectangle(brush, rc);
        using (var brush = new SolidBrush(Color.FromKnownColor(KnownColor.HighlightText)))
          args.Graphics.DrawString(node.Text, font, brush, rc, sf); 
      }

      // The busy marker is drawn just when the item asks for it and the animation image is loaded.
      if (AnimationNeeded(node) && _waitImage != null)
        args.Graphics.DrawImage(_waitImage, CalculateImageArea(node));
    }

    private void OnTreeViewMouseDown(object sender, MouseEventArgs args)
    {
      var node = treeView.GetNodeAt(args.X, args.Y);
      // A press on an unselected node selects it at once, so drag and context menu act on the node
      // under the cursor.
      if (node != null && !node.IsSelected)
      {
        treeView.SelectedNode = node;
        SelectionChanged(null, new TreeViewEventArgs(node, TreeViewAction.ByMouse));
      }
    }

    private void OnTreeViewMouseClick(object sender,TreeNodeMouseClickEventArgs e)
    {
      if (e.Node == null || _model == null)
        return;
      var item = (ITreeViewItem)e.Node.Tag;
      // left button is going to be handled in OnTreeViewMouseDown handler
      if (e.Button == MouseButtons.Right)
        _model.ProcessContextMenu(item, (PointToScreen(e.Location)));
    }

    private void SelectionChanged(object sender, TreeViewEventArgs e)
    {
      // Selections the tree makes without a user action, such as after node removal, are not
      // forwarded to the model.
      if (e.Action == TreeViewAction.Unknown)
        return;

      if (e.Node == null || _model == null || _ignoreSelectionChanged)
        return;
      var item = (ITreeViewItem)e.Node.Tag;
      _model.SelectedItem = item;
      var selectedNode = treeView.SelectedNode;
      if (selectedNode != null)
      {
        // When a page node is chosen while its parent collapses, it is folded back so the collapse
        // is not undone by EnsureVisible.
        if (item.Tag is GrapeCity.ActiveReports.PageReportModel.Page && _isCollapsing)
          selectedNode.Collapse();
        selectedNode.EnsureVisible();
      }
      treeView.Focus();
    }

    #region 'FOR TESTS ONLY' members
    public TreeNode FOR_TESTS_ONLY_SelectedTreeNode{get{return treeView.SelectedNode;}}

    public ImageList FOR_TESTS_ONLY_ImageList{get{return _images.Images;}}

    public TreeView FOR_TESTS_ONLY_TreeView{get{return treeView;}}
    #endregion

    #region Implementation of IObservableColorableControl
    /// <summary>
    /// Gets elements of the control for styling.
    /// </summary>
    /// <returns>Elements of the control for styling.</returns>
    public IEnumerable<ColorableElement> GetElements()
    {
      return this.treeView.GetComponentElements();

    }

    /// <summary>
    /// Gets child controls for styling.
    /// </summary>
    /// <returns>Child controls for styling.</returns>
    public IEnumerable<IColorableControl> GetChildControls()
    {
      return Enumerable.Empty<IColorableControl>();
    }

    /// <summary>
    /// Gets or sets action which re-apply styling to child controls.
    /// </summary>
    public Action<IColorableControl> ReApplyColors { get; set; }

    /// <summary>
    /// Gets or sets action which performs to support colors changing in Viewer.
    /// </summary>
    public Action ColorsChanged { get; set; }
    #endregion

    #region Implementation of IIconicControl
    /// <summary>
    /// Gets or sets the action for inverting icons to support colors changing in Viewer.
    /// </summary>
    public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

    /// <summary>
    /// Inverts icons in all tree.
    /// </summary>
    private void InvertImages() => InvertImages(null);

    /// <summary>
    /// Inverts icons in tree from given tree node.
    /// </summary>
    private void InvertImages(TreeNode treeNode)
    {
      if (InvertIcon == null) return;

      void UpdateNodeIconRecursive(TreeNode node)
      {
        // Recolouring always starts from the untouched source image, so applying it again does not
        // recolour an already recoloured icon.
        if (node.ImageIndex != -1)
          _images[node.ImageIndex] = InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageIndex]), treeView.BackColor);
        else if (node.ImageKey != string.Empty)
          _images[node.ImageKey] = InvertIcon(new Bitmap(_images.SourceImages.Images[node.ImageKey]), treeView.BackColor);
        else if (treeView.ImageIndex!=-1)
          _images[treeView.ImageIndex] = InvertIcon(new Bitmap(_images.SourceImages.Images[treeView.ImageIndex]), treeView.BackColor);

        EnumerableExtensions2.ForEach(node.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive);
      }  

      if (treeNode != null)
      {
        UpdateNodeIconRecursive(treeNode); 
        return;
      }

      // A full-tree recolour is wrapped in UpdateContent and then refreshed so the tree repaints
      // once with the new icons.
      EnumerableExtensions2.UpdateContent(treeView, () => EnumerableExtensions2.ForEach(treeView.Nodes.Cast<TreeNode>(), UpdateNodeIconRecursive)).Refresh();
    }

    /// <summary>
    /// Sets BackColor for Tree View.
    /// </summary>
    internal void SetTreeViewBackColor(Color value)
    {
      if (treeView != null)
        treeView.BackColor = value;
    }
    #endregion

    #region Windows Forms Designer

    protected override void Dispose(bool disposing)
    {
      // The animation is stopped even when disposing is false, which releases the timer and image
      // on every path.
      if (disposing && components != null)
        components.Dispose();
      DeactivateAnimation();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.treeView = new System.Windows.Forms.TreeView();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // treeView
      // 
      this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.treeView.HideSelection = false;
      this.treeView.Location = new System.Drawing.Point(0, 0);
      this.treeView.Name = "treeView";
      this.treeView.Size = new System.Drawing.Size(150, 150);
      this.treeView.TabIndex = 0;
      this.treeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnTreeViewNodeMouseDoubleClick);
      this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.OnDrawTreeViewNode);
      this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTreeViewKeyDown);
      this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnTreeViewItemDrag);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // GenericExplorer
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.treeView);
      this.Name = "GenericExplorer";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
