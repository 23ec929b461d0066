/*
 * Shows a drop-down tree in the property grid for picking a report data source. The tree has a
 * fixed group of six connection-type data sources, groups for the DataSet and DataView components
 * in the designer container, and a node that clears the choice. Start stores the editor service
 * and the current value, then calls Fill to build the tree and sizes the control. It then calls
 * DropDownControl, which does not return until the drop-down closes, so the caller reads
 * SelectedItem afterwards. Each selectable node carries its value in Tag, while group headers have
 * a null Tag and cannot be picked. A left click on a node, or Enter on the selected node, stores
 * that node's Tag and closes the drop-down.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Resources;

using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [ToolboxItem(false)]
    internal partial class DataSourceEditorControl : TreeView
    {
        [ComVisible(false)]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
        public partial class TV_HITTESTINFO
        {
            public TV_HITTESTINFO() { this.flags = 0; }
        }

        /// <summary>
        /// Clicks are ignored until Fill sets _allowSelection, and the expansion flag starts
        /// cleared.
        /// </summary>
        public DataSourceEditorControl()
        {
            InitializeComponent();
            this._expansionSignClicked = false; ;
            _allowSelection = false;
        }

        /// <summary>
        /// context is not used here. data is the current value, and Fill puts this same object back
        /// as the Tag of its matching node, so picking the already assigned node returns it
        /// unchanged. Fill must run before the width is measured because GetMaxItemWidth reads node
        /// bounds.
        /// </summary>
        public void Start(
            ITypeDescriptorContext context,
            IWindowsFormsEditorService edSvc,
            ISite sitePara,
            object data)
        {
            this._edSvc = edSvc;
            this._currentSelectedItem = data;
            _site = sitePara;
            Fill();
            // Width is the widest node's right edge plus two scroll bar widths. For a widest edge
            // of 150 and a 17-pixel scroll bar that gives 184. The height is fixed.
            Width = this.GetMaxItemWidth(Nodes) + SystemInformation.VerticalScrollBarWidth*2;
            Height = 180;
            // Blocks until CloseDropDown is called from OnKeyUp or WndProc, or until the user
            // dismisses the drop-down.
            this._edSvc.DropDownControl(this);
        }

        /// <summary>
        /// Returns the largest right edge (Left plus Width of Bounds) among the nodes and all their
        /// descendants, and 0 for an empty collection. Each node is expanded so its children get
        /// bounds to measure. The finally block collapses the node again if it was collapsed
        /// before, so the tree's expansion state is left as it was even if measuring throws.
        /// </summary>
        private int GetMaxItemWidth(TreeNodeCollection items)
        {
            int maxWidth = 0;
            foreach (TreeNode item in items)
            {
                var rectangle = item.Bounds;
                var currWidth = rectangle.Left + rectangle.Width;
                var isExpanded  = item.IsExpanded;
                try
                {
                    maxWidth = Math.Max(currWidth, maxWidth);
                    item.Expand();
                    maxWidth = Math.Max(maxWidth, GetMaxItemWidth(item.Nodes));
                }
                finally
                {
                    if (!isExpanded)
                        item.Collapse();
                }

            }
            return maxWidth;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataSourceEditorControl));
            this._dataSourceImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // _dataSourceImages
            // 
            this._dataSourceImages.ImageSize = new System.Drawing.Size(16, 16);
            this._dataSourceImages.Images.Clear();
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdActiveReportsDataSource);
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdDataSetDataSource);
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdDataViewDataSource);
            this._dataSourceImages.Images.Add(new Bitmap(16, 16));
            this._dataSourceImages.TransparentColor = System.Drawing.Color.Lime;
            // 
            // dataSourcesTreeView
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ImageList = this._dataSourceImages;
            this.Location = new System.Drawing.Point(0, 0);

            this.Name = "dataSourcesTreeView";
            this.Size = new System.Drawing.Size(180, 180);
            this.TabIndex = 0;
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Rebuilds the whole tree from scratch. For each of the six connection types, the node's
        /// Tag is the current value when it has that type, and otherwise a fresh instance, so
        /// picking a type always yields an object of that type. selectedNode records the node that
        /// holds the current value, if any.
        /// </summary>
        public void Fill()
        {
            Nodes.Clear();

            TreeNode root = new TreeNode(CommonResources.CalroRenamicsDataSources)
            {
                ImageIndex = 0,
                SelectedImageIndex = 0
            };
            TreeNode selectedNode = null;
            TreeNode child = new TreeNode()
            {
                Text = CommonResources.OleDBDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is OleDBDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new OleDBDataSource();
            }
            root.Nodes.Add(child);

            child = new TreeNode()
            {
                Text = CommonResources.OdbcDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is OdbcDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new OdbcDataSource();
            }
            root.Nodes.Add(child);

            child = new TreeNode()
            {
                Text = CommonResources.SqlDBDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is SqlDBDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new SqlDBDataSource();
            }
            root.Nodes.Add(child);

            child = new TreeNode()
            {
                Text = CommonResources.XMLDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is XMLDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new XMLDataSource();
            }
            root.Nodes.Add(child);

            child = new TreeNode()
            {
                Text = CommonResources.CsvDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is CsvDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new CsvDataSource();
            }
            root.Nodes.Add(child);

            child = new TreeNode()
            {
                Text = CommonResources.JsonDataSource,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };

            if (_currentSelectedItem != null && _currentSelectedItem is JsonDataSource)
            {
                selectedNode = child;
                child.Tag = _currentSelectedItem;
            }
            else
            {
                child.Tag = new JsonDataSource();
            }
            root.Nodes.Add(child);

            //add root
            Nodes.Add(root);

            //here must come rest leaves 
            //setup for second root
            TreeNode rootDs = new TreeNode(CommonResources.DataSets)
            {
                ImageIndex = 1,
                SelectedImageIndex = 1
            };

            //setup for third root
            TreeNode rootDataView = new TreeNode(CommonResources.DataViews)
            {
                ImageIndex = 2,
                SelectedImageIndex = 2
            };

            // Requires a site that provides IDesignerHost; the host container's components supply
            // the DataSet and DataView entries.
            var host = _site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var containerComponent = host.Container.Components;

            // Toolbox a recent control - no runtime child components are included.

            foreach (IComponent component in containerComponent)
            {
                // Components without a site have no name to show or match, so they are left out of
                // the tree.
                if (component.Site == null) continue;
                if (component is DataSet)
                {
                    DataSet curSet = component as DataSet;
                    child = new TreeNode()
                    {
                        Text = curSet.Site.Name,
                        ImageIndex = 1,
                        SelectedImageIndex = 1
                    };

                    // A DataSet or DataView is matched to the current value by site name, not by
                    // reference. On a match the node keeps the current object itself as its Tag.
                    if (_currentSelectedItem != null && _currentSelectedItem is DataSet)
                    {
                        if ((_currentSelectedItem as DataSet).Site?.Name == curSet.Site.Name)
                        {
                            selectedNode = child;
                            child.Tag = _currentSelectedItem;
                        }
                        else
                        {
                            child.Tag = curSet;
                        }
                    }
                    else
                    {
                        child.Tag = curSet;
                    }
                    rootDs.Nodes.Add(child);
                }
                else if (component is DataView)
                {
                    DataView curDataView = component as DataView;
                    child = new TreeNode()
                    {
                        Text = curDataView.Site.Name,
                        ImageIndex = 2,
                        SelectedImageIndex = 2
                    };

                    if (_currentSelectedItem != null && _currentSelectedItem is DataView)
                    {
                        if ((_currentSelectedItem as DataView).Site.Name == curDataView.Site.Name)
                        {
                            selectedNode = child;
                            child.Tag = _currentSelectedItem;
                        }
                        else
                        {
                            child.Tag = curDataView;
                        }
                    }
                    else
                    {
                        child.Tag = curDataView;
                    }

                    rootDataView.Nodes.Add(child);
                }
            }

            // add rest of roots as datasets are exists.
            if (rootDs.Nodes.Count > 0)
            {
                // Group headers are added only when they have children, so an empty group never
                // appears.
                Nodes.Add(rootDs);
            }

            if (rootDataView.Nodes.Count > 0)
            {
                Nodes.Add(rootDataView);
            }

            // The clear node's Tag is an empty string rather than null, so it passes the Tag !=
            // null checks. DataSourceUIEditor turns that empty string into a null data source.
            TreeNode emptyDS = new TreeNode(CommonResources.NODATASOURCE)
            {
                ImageIndex = 3,
                SelectedImageIndex = 3,
                Tag = string.Empty
            };

            Nodes.Add(emptyDS);

            // From here on, clicks may select. Pre-selecting the matching node also sets
            // _selectedItem, so closing the drop-down without a pick still yields the current
            // value.
            _allowSelection = true;
            if (selectedNode != null)
            {
                SelectedNode = selectedNode;
                SetSelectedItem(selectedNode);
            }
        }

        public object SelectedItem => _selectedItem;

        /// <summary>
        /// Enter is reported as an input key so it reaches this control's key handling instead of
        /// being consumed as a dialog key.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Enter picks the selected node. On a group header the Tag is null, so _selectedItem
        /// becomes null and the drop-down stays open.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyData == Keys.Enter)
            {
                SetSelectedItem(SelectedNode);
                if (_selectedItem != null)
                {
                    _edSvc.CloseDropDown();
                }
            }
        }

        /// <summary>
        /// A null node, or a node with a null Tag, clears the selection rather than keeping the
        /// previous one.
        /// </summary>
        void SetSelectedItem(TreeNode node)
        {
            if (node == null || node.Tag == null)
            {
                _selectedItem = null;
                return;
            }
            _selectedItem = node.Tag;
        }

        /// <summary>
        /// Set to true by the Before expand and collapse handlers, and set to false by the After
        /// handlers and by WndProc after each left click. WndProc skips selection while it is true.
        /// </summary>
        bool ExpansionSignClicked
        {
            get { return _expansionSignClicked; }
            set { _expansionSignClicked = value; }
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            ExpansionSignClicked = false;
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            ExpansionSignClicked = false;
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            ExpansionSignClicked = true;
            base.OnBeforeCollapse(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            ExpansionSignClicked = true;
            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// Sends TVM_HITTEST with the point in client coordinates. It returns the node only when
        /// the message result is non-zero and flags is 4 or TVHT_ONITEMICON; any other flags value
        /// yields null.
        /// </summary>
        TreeNode GetNodeAtXAndY(int x, int y)
        {
            TV_HITTESTINFO tvhti = new TV_HITTESTINFO { pt_x = x, pt_y = y };
            if (SendMessage(this.Handle, TVM_HITTEST, 0, tvhti) == IntPtr.Zero)
                return null;
            if (tvhti.flags != 4 && tvhti.flags != TVHT_ONITEMICON)
                return null;
            return this.GetNodeAt(x, y);
        }

        /// <summary>
        /// The left-button message goes to the base first so the tree does its own selection and
        /// expansion. After that, the hit node is picked only if it has a Tag and the expansion
        /// flag is clear.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                base.WndProc(ref m);
                if (!_allowSelection) return;
                // lParam holds x in the low 16 bits and y in the high 16 bits; for 0x00320014 this
                // gives x = 20 and y = 50. The short cast keeps a negative x signed.
                TreeNode hitNode = GetNodeAtXAndY((short)m.LParam, (int)m.LParam >> 16 );
                if ((hitNode != null) && (hitNode.Tag != null) && (!ExpansionSignClicked))
                {
                    SetSelectedItem(hitNode);
                    _edSvc.CloseDropDown();
                }
                // The flag is cleared after every click so a leftover value cannot block the next
                // click.
                ExpansionSignClicked = false;
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
