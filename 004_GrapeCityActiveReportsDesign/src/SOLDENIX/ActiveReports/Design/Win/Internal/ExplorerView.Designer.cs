using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ExplorerView
    {
        private void DeactivateAnimation()
        {
            if (_waitImage == null)
            {
                return;
            }
            ImageAnimator.StopAnimate(_waitImage, OnFrameChangedHandler);
            _waitImage.Dispose();
            _waitImage = null;
            _animationTimer.Tick -= OnAnimationTimerTick;
            _animationTimer.Dispose();
            _animationTimer = null;
        }

        protected Image WaitImage => _waitImage;
        private void OnFrameChangedHandler(object o, EventArgs e) { }

        protected Rectangle CalculateImageArea(TreeNode node)
        {
            if (node == null)
            {
                return Rectangle.Empty;
            }
            int xPos;
            if (treeView.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
            {
                xPos = treeView.ClientSize.Width - node.Bounds.Right - _waitImage.Width - 3;
            }
            else
            {
                xPos = node.Bounds.Right + 3;
            }
            return new Rectangle(xPos, node.Bounds.Top, _waitImage.Width, _waitImage.Height);
        }

        protected static bool AnimationNeeded(TreeNode node)
        {
            var item = node.Tag as ExplorerItem;
            return item != null && item.ShowBusyIndicator;
        }

        private void OnAnimationTimerTick(object sender, EventArgs e)
        {
            if (_model == null || treeView.Nodes.Count == 0 || _waitImage == null)
            {
                return;
            }
            ImageAnimator.UpdateFrames(_waitImage);
            VisitNodes(treeView.Nodes, node =>
            {
                if (AnimationNeeded(node))
                {
                    treeView.Invalidate(CalculateImageArea(node));
                }
            });
        }

        private static void VisitNodes(TreeNodeCollection nodes, Action<TreeNode> visitor)
        {
            foreach (TreeNode node in nodes)
            {
                visitor(node);
                VisitNodes(node.Nodes, visitor);
            }
        }

        public ExplorerView()
        {
            _images = new ImageCache();
            InitializeComponent();
            Disposed += (sender, args) =>
            {
                if (_model != null)
                {
                    UnbindFromModel(true);
                }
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
            _initialScaleDimensions = AutoScaleDimensions;

            FontChanged += (sender, args) => ScaleImages();

            treeView.ImageList = _images.Images;
            ColorsChanged += InvertImages;
            treeView.BeforeCollapse += BeforeCollapse;
            treeView.AfterCollapse += AfterCollapse;
            treeView.AfterSelect += SelectionChanged;
            treeView.NodeMouseClick += OnTreeViewMouseClick;
            treeView.MouseDown += OnTreeViewMouseDown;
            treeView.BeforeSelect += BeforeSelect;
            RightToLeftChanged += OnExplorerRightToLeftChanged;
            ScaleImages();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // WORKAROUND: нужно запускать анимацию после того как контрол готов отображаться на экран
            // иначе и сама анимация, и перерисовка контрола работают крайне медленно
            ActivateAnimation();
            base.OnPaint(e);
        }

        private SizeF GetScaleFactor()
        {
            var result = DpiScaler.GetScaleFactor(this, _initialScaleDimensions);

            // Для TreeView движка вычисляет неверный размер контрола, используем минимальное значение
            var min = Math.Min(result.Width, result.Height);
            return new SizeF(min, min);
        }

        private void ScaleImages()
        {
            var scaleFactor = GetScaleFactor();
            if (scaleFactor.Width <= 1.0f || scaleFactor.Height <= 1.0f)
            {
                return;
            }
            var new_images = new ImageCache();
            new_images.Images.ImageSize = DpiScaler.ScaleToCurrentDpi(new_images.Images.ImageSize);
            new_images.SourceImages.ImageSize = DpiScaler.ScaleToCurrentDpi(new_images.SourceImages.ImageSize);
            for (int i = 0; i < _images.SourceImages.Images.Count; i++)
            {   
                var storedImage = _images.SourceImages.Images[i];
                new_images.FindOrAddImage(storedImage);
            }

            _images = new_images;
            treeView.ImageList = _images.Images;
            InvertImages();
        }

        private void BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = (e.Action == TreeViewAction.ByMouse);
        }

        private void AfterCollapse(object sender, TreeViewEventArgs e)
        {
            _isCollapsing = false;
        }

        private void BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            _isCollapsing = true;
        }

        private void OnExplorerRightToLeftChanged(object sender, EventArgs e)
        {
            treeView.RightToLeft = RightToLeft;
            treeView.RightToLeftLayout = RightToLeft == System.Windows.Forms.RightToLeft.Yes;
        }

        public void BindToModel(DataWizardService model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (_model != null)
            {
                throw new InvalidOperationException("Previous model not unbinded! Unbind it with .UnbindFromModel() method first");
            }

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
            => ThreadSafeUpdateUI(() => treeView.BeginUpdate());

        private void ModelEndUpdate(object sender, EventArgs e)
            => ThreadSafeUpdateUI(() => treeView.EndUpdate());

        public TreeNode FOR_TESTS_ONLY_FindExplorerItemNode(ExplorerItem item) => FindExplorerItemNode(item);

        private TreeNode FindExplorerItemNode(ExplorerItem item)
        {
            Predicate<TreeNode> predicate = node => node.Tag == item;
            Func<TreeNode, IEnumerable<TreeNode>> nodeselector = n => n.Nodes.Cast<TreeNode>();
            return CollectionExtensions2.BreadthFindFirst<TreeNode>(treeView.Nodes.Cast<TreeNode>(), nodeselector, predicate);
        }

        private void ModelItemLabelChanged(ExplorerItem item)
        {
            if (!CanUpdate)
            {
                return;
            }

            TreeNode explorerItem = FindExplorerItemNode(item);

            if (explorerItem != null)
            {
                ThreadSafeUpdateUI(() => explorerItem.Text = item.Label);
            }
        }

        private void ModelItemImageChanged(ExplorerItem item)
        {
            if (!CanUpdate)
            {
                return;
            }

            TreeNode node = FindExplorerItemNode(item);

            if (node != null)
            {
                ThreadSafeUpdateUI(() =>
                {
                    int index = _images.FindOrAddImage(item.Image);
                    node.SelectedImageIndex = node.ImageIndex = index;
                });
            }
        }

        private void ModelItemChildrenChanged(ExplorerItem item)
        {
            if (!CanUpdate)
            {
                return;
            }

            TreeNode node = FindExplorerItemNode(item);

            if (node == null)
            {
                return;
            }

            ThreadSafeUpdateUI(() => UpdateNode(node, item));
        }

        private void ThreadSafeUpdateUI(Action action)
        {
            if (!CanUpdate)
            {
                return;
            }

            if (InvokeRequired)
            {
                treeView.BeginInvoke((Delegate)action);
            }
            else
            {
                action();
            }
        }

        public void UnbindFromModel(bool preserveNodes)
        {
            if (_model == null)
            {
                return;
            }

            _model.Reset -= ModelReset;
            _model.SelectionChanged -= ModelSelectionChanged;
            _model.ItemChildrenChanged -= ModelItemChildrenChanged;
            _model.ItemImageChanged -= ModelItemImageChanged;
            _model.ItemLabelChanged -= ModelItemLabelChanged;
            _model.BeginUpdate -= ModelBeginUpdate;
            _model.EndUpdate -= ModelEndUpdate;
            _model = null;

            if (!preserveNodes)
            {
                ClearAllNodes();
            }
        }

        protected virtual void ResetNodes(DataWizardService model)
        {
            treeView.UpdateContent(() => model.Roots.ForEach(item => AddNode(treeView.Nodes, item)));
        }

        private void ClearAllNodes()
        {
            if (!CanUpdate || treeView.Nodes.Count == 0)
            {
                return;
            }
            treeView.UpdateContent(() => treeView.Nodes.Clear());
            if (Visible)
            {
                treeView.Refresh();
                Application.DoEvents();
            }
        }

        private TreeNode WrapItem(ExplorerItem child)
        {
            var node = new TreeNode
            {
                Text = child.Label,
                Tag = child
            };

            if (child.Image != null)
            {
                node.SelectedImageIndex = node.ImageIndex = _images.FindOrAddImage(child.Image);
            }
            return node;
        }

        private void AddNode(TreeNodeCollection nodeList, ExplorerItem item)
        {
            TreeNode node = WrapItem(item);
            nodeList.Add(node);
            item.Children.ForEach(c => AddNode(node.Nodes, c));
            if (item.AutoExpand)
                node.Expand();
            if (item == _model.SelectedItem)
                treeView.SelectedNode = node;
        }

        private void UpdateNode(TreeNode node, ExplorerItem item)
        {
            treeView.UpdateContent(() =>
            {
                node.SelectedImageIndex = node.ImageIndex = item.Image == null ? -1 : _images.FindOrAddImage(item.Image);
                node.Text = item.Label;

                _ignoreSelectionChanged = true;
                var nodesToRemove = new List<TreeNode>();
                var itemsAdded = new List<ExplorerItem>();
                foreach (TreeNode childNode in node.Nodes)
                {
                    var childItem = (ExplorerItem)childNode.Tag;
                    if (!item.Children.Contains(childItem))
                    {
                        nodesToRemove.Add(childNode);
                    }
                    else
                    {
                        itemsAdded.Add(childItem);
                    }
                }
                nodesToRemove.ForEach(c => node.Nodes.Remove(c));

                AddNodesPreservingOrder(item.Children, node.Nodes);

                _ignoreSelectionChanged = false;
                InvertImages(node);
            });
        }

        private void AddNodesPreservingOrder(IEnumerable<ExplorerItem> modelChildren, TreeNodeCollection nodes)
        {
            var modelItems = modelChildren.ToArray();
            for (var i = 0; i < modelItems.Length; ++i)
            {
                var currentModelItem = modelItems[i];
                if (i < nodes.Count && currentModelItem == nodes[i].Tag)
                {
                    continue;
                }
                var oldNode = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Tag == currentModelItem);
                if (oldNode != null)
                {
                    nodes.Remove(oldNode);
                }
                var newNode = WrapItem(currentModelItem);
                nodes.Insert(i, newNode);
                modelItems[i].Children.ForEach(c => AddNode(newNode.Nodes, c));

                if (modelItems[i].AutoExpand)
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
            if (_model == null)
            {
                throw new InvalidOperationException("SelectionChanged event while no model binded.");
            }
            ThreadSafeUpdateUI(UpdateExplorerSelection);
        }

        private void UpdateExplorerSelection()
        {
            var selectedItem = _model.SelectedItem;
            if (selectedItem == null)
            {
                treeView.SelectedNode = null;
                return;
            }

            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag == (object)selectedItem)
            {
                return;
            }

            Predicate<TreeNode> predicate = n => n.Tag == (object)selectedItem;
            Func<TreeNode, IEnumerable<TreeNode>> nodeselector = n => n.Nodes.Cast<TreeNode>();
            TreeNode selectedNode = CollectionExtensions2.BreadthFindFirst<TreeNode>(treeView.Nodes.Cast<TreeNode>(), nodeselector, predicate);

            _ignoreSelectionChanged = true;
            treeView.SelectedNode = selectedNode;
            if (selectedNode != null)
            {
                selectedNode.EnsureVisible();
                InvertImages(selectedNode);
            }
            _ignoreSelectionChanged = false;
        }

        private void ModelReset(object sender, EventArgs e)
        {
            if (!CanUpdate)
            {
                return;
            }

            ClearAllNodes();
            ResetNodes(_model);
            treeView.UpdateContent(() => InvertImages());
        }

        private bool CanUpdate
        {
            get
            {
                var designerAwareModel = _model as DataWizardRunner;
                if (designerAwareModel != null)
                {
                    var service = designerAwareModel.DesignerHost?.GetService(typeof(ISelectionService)) as DesignerSelectionService;
                    if (service != null && service._suppressUpdate)
                    {
                        return false;
                    }
                }

                return IsHandleCreated && !IsDisposed;
            }
        }

        private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if ((_model == null) || (e.Button != MouseButtons.Left))
            {
                return;
            }
            var item = (ExplorerItem)e.Node.Tag;
            _model.ProcessDoubleClick(item);
        }

        private void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
        {
            // Object dragged should be our TreeNode
            if (!(e.Item is TreeNode xNode) || xNode.Tag == null || _model == null)
            {
                return;
            }
            var xItem = (ExplorerItem)xNode.Tag;
            if (xItem.Draggable)
            {
                treeView.DoDragDrop(_model.GetItemDragnDropValue(xItem), DragDropEffects.Copy);
            }
        }

        private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
        {
            if (_model == null)
            {
                return;
            }
            _model.ProcessKeyDown(e.KeyCode);
        }

        protected virtual void OnDrawTreeViewNode(object sender, DrawTreeNodeEventArgs e)
        {
            var node = e.Node;
            if (!node.IsVisible)
            {
                return;
            }

            var font = treeView.Font ?? ((TreeView)sender).Font;
            var textWidth = (float)Math.Ceiling(e.Graphics.MeasureString(node.Text, font).Width);
            var origin = (PointF)e.Bounds.Location;

            var alignment = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                Alignment = StringAlignment.Near
            };

            var textSize = new SizeF(textWidth, node.Bounds.Height);

            if (treeView.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
            {
                origin.X = treeView.ClientSize.Width - e.Bounds.X - textWidth;
            }

            RectangleF textRect = new RectangleF(origin, textSize);

            if (!node.IsSelected)
            {
                using (var textBrush = new SolidBrush(treeView.ForeColor))
                {
                    e.Graphics.DrawString(node.Text, font, textBrush, textRect, alignment);
                }
            }
            else
            {
                using (var selectedBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight)))
                {
                    e.Graphics.FillRectangle(selectedBrush, textRect);
                }

                using (var textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.HighlightText)))
                {
                    e.Graphics.DrawString(node.Text, font, textBrush, textRect, alignment);
                }
            }

            if (AnimationNeeded(node) && _waitImage != null)
            {
                e.Graphics.DrawImage(_waitImage, CalculateImageArea(node));
            }
        }

        private void OnTreeViewMouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = treeView.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (!node.IsSelected)
                {
                    treeView.SelectedNode = node;
                    SelectionChanged(null, new TreeViewEventArgs(node, TreeViewAction.ByMouse));
                }
            }
        }

        private void OnTreeViewMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if ((e.Node == null) || (_model == null))
            {
                return;
            }

            var item = (ExplorerItem)e.Node.Tag;

            if (e.Button == MouseButtons.Right)
            {
                _model.ProcessContextMenu(item, PointToScreen(e.Location));
            }
        }

        private void SelectionChanged(object sender, TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.Unknown)
            {
                return;
            }

            if ((e.Node == null) || (_model == null) || _ignoreSelectionChanged)
            {
                return;
            }

            var item = (ExplorerItem)e.Node.Tag;
            _model.SelectedItem = item;
            TreeNode node = treeView.SelectedNode;
            if (node != null)
            {
                if (item.Tag is GrapeCity.ActiveReports.PageReportModel.Page && _isCollapsing)
                {
                    node.Collapse();
                }
                node.EnsureVisible();
            }
            treeView.Focus();
        }

        public TreeNode FOR_TESTS_ONLY_SelectedTreeNode => treeView.SelectedNode;
        public ImageList FOR_TESTS_ONLY_ImageList => _images.Images;
        public TreeView FOR_TESTS_ONLY_TreeView => treeView;

        public IEnumerable<ColorableElement> GetElements()
        {
            return treeView.GetComponentElements();
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// Invert icons recursevly.
        /// </summary>
        private void InvertImages()
        {
            InvertImages(null);
        }

        private void InvertImages(TreeNode node)
        {
            if (InvertIcon == null)
                return;
            Action<TreeNode> UpdateNodeIconRecursive = null;
            UpdateNodeIconRecursive = n =>
            {
                if (n.ImageIndex != -1)
                {
                    _images[n.ImageIndex] = InvertIcon(new Bitmap(_images.SourceImages.Images[n.ImageIndex]), treeView.BackColor);
                }
                else if (n.ImageKey != string.Empty)
                {
                    _images[n.ImageKey] = InvertIcon(new Bitmap(_images.SourceImages.Images[n.ImageKey]), treeView.BackColor);
                }
                else if (treeView.ImageIndex != -1)
                {
                    _images[treeView.ImageIndex] = InvertIcon(new Bitmap(_images.SourceImages.Images[treeView.ImageIndex]), treeView.BackColor);
                }
                n.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
            };
            if (node != null)
            {
                UpdateNodeIconRecursive(node);
            }
            else
            {
                treeView.UpdateContent(
                    () =>
                    {
                        treeView.Nodes.Cast<TreeNode>().ForEach(UpdateNodeIconRecursive);
                    }).Refresh();
            }
        }

        internal void SetTreeViewBackColor(Color color)
        {
            if (treeView != null)
            {
                treeView.BackColor = color;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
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

            this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new Size(16, 16);
            this.imageList1.TransparentColor = Color.Transparent;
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
