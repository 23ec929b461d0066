/*
 * Shows a drop-down tree in the report designer's property grid so the user can pick a report's
 * data source, and then applies that pick. DataSourceUIEditor.EditValue creates a
 * DataSourceEditorControl and calls Start, which fills the tree, sizes it and blocks in
 * DropDownControl until a click or Enter closes the drop-down. The pick is then read from
 * SelectedItem and the editor branches on its type. A built-in data source type opens
 * DatasourceDialog, the empty-string tag clears the source, and a DataSet or DataView is returned
 * directly. Every branch that changes the source also resets the report's DataMember property when
 * the report has one.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    /// <summary>
    /// Tree of choices whose node Tags carry the candidate values: six built-in data source
    /// objects, the DataSets and DataViews sited in the designer container, and an empty string for
    /// "no data source". Category nodes have a null Tag and cannot be chosen.
    /// </summary>
    [ToolboxItem(false)]
    internal class DataSourceEditorControl : TreeView
    {
        /// <summary>
        /// Result read by DataSourceUIEditor once the drop-down closes. Fill presets it to the
        /// current value's node, so closing without a click keeps that value.
        /// </summary>
        object _selectedItem;
        /// <summary>
        /// Value passed to Start. Fill uses it to mark the matching node and to reuse the same
        /// object as that node's Tag.
        /// </summary>
        object _currentSelectedItem;
        IWindowsFormsEditorService _edSvc = null;
        ISite _site = null;
        /// <summary>
        /// True between a BeforeExpand/BeforeCollapse event and its matching After event. A left
        /// click that is handled while it is set is not taken as a selection.
        /// </summary>
        bool _expansionSignClicked;
        /// <summary>
        /// Stays false until Fill has built the tree, so WndProc ignores clicks that arrive
        /// earlier.
        /// </summary>
        bool _allowSelection;
        private System.Windows.Forms.ImageList _dataSourceImages;
        private IContainer components;

        /// <summary>
        /// Used only for the TVM_HITTEST hit test in GetNodeAtXAndY.
        /// </summary>
        [DllImport("user32.dll",
        CharSet=System.Runtime.InteropServices.CharSet.Auto, 
        EntryPoint="SendMessage")]
        public static extern IntPtr SendMessage(IntPtr a, int b, int c, TV_HITTESTINFO d);

        public DataSourceEditorControl()
        {
            this.InitializeComponent();
            this._expansionSignClicked = false;
            this._allowSelection = false;
        }

        /// <summary>
        /// The calls must run in this order, because sizing measures the nodes that Fill creates.
        /// DropDownControl returns only after CloseDropDown, so SelectedItem is ready when Start
        /// returns.
        /// </summary>
        public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, ISite site, object value)
        {
            this._edSvc = edSvc;
            this._currentSelectedItem = value;
            this._site = site;

            this.Fill();

            // Width is the widest node right edge plus two scroll bar widths. For example, a right
            // edge of 150 with a 17-pixel scroll bar gives 184.
            this.Width = GetMaxItemWidth(this.Nodes) + SystemInformation.VerticalScrollBarWidth*2;
            Height = 180;
            this._edSvc.DropDownControl(this);
        }

        /// <summary>
        /// Recursively returns the largest right edge (Left + Width) of the nodes in the collection
        /// and all their descendants. Each node is expanded while its children are measured and is
        /// collapsed again afterwards if it started collapsed.
        /// </summary>
        private int GetMaxItemWidth(TreeNodeCollection items)
        {
            int maxItemWidth = 0;

            foreach (TreeNode item in items)
            {
                Rectangle bounds = item.Bounds;
                int bondBoxRight = bounds.Left + bounds.Width;
                bool isExpanded = item.IsExpanded;

                try
                {
                    maxItemWidth = Math.Max(bondBoxRight, maxItemWidth);

                    // Expanding makes the children visible, so their Bounds can be measured. The
                    // finally block undoes the expansion even if measuring throws.
                    item.Expand();
                    maxItemWidth = Math.Max(maxItemWidth, GetMaxItemWidth(item.Nodes));
                }
                finally
                {
                    // Collapse node to restore its state
                    if (!isExpanded)
                        item.Collapse();
                }
            }

            return maxItemWidth;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The images are added in the order of the index values Fill uses: 0 for built-in sources,
        /// 1 for DataSets, 2 for DataViews and 3 for the blank 16x16 bitmap on the "no data source"
        /// node.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataSourceEditorControl));
            this._dataSourceImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // dataSourcesImages
            // 
            this._dataSourceImages.ImageSize = new System.Drawing.Size(16, 16);
            this._dataSourceImages.Images.Clear();
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdActiveReportsDataSource);
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdDataSetDataSource);
            this._dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.Images.CmdDataViewDataSource);
            this._dataSourceImages.Images.Add(new System.Drawing.Bitmap(16, 16));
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
        /// Rebuilds the tree from scratch on every call. Each of the six built-in type nodes
        /// carries the current value if it has that type, and a new instance otherwise. If the
        /// current value is a CsvDataSource, for example, the Csv node holds that object and keeps
        /// its settings.
        /// </summary>
        public void Fill()
        {
            this.Nodes.Clear();
            // The root node has no Tag, so SetSelectedItem yields null for it and neither Enter
            // nor a click can close the drop-down on it.
            TreeNode InitialDataSources = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.CalroRenamicsDataSources) { ImageIndex = 0, SelectedImageIndex = 0 };

            TreeNode selectedNode = null;
            TreeNode childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.OleDBDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is OleDBDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new OleDBDataSource();

            InitialDataSources.Nodes.Add(childNode);
            childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.OdbcDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is OdbcDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new OdbcDataSource();

            InitialDataSources.Nodes.Add(childNode);
            childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.SqlDBDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is SqlDBDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new SqlDBDataSource();

            InitialDataSources.Nodes.Add(childNode);
            childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.XMLDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is XMLDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new XMLDataSource();

            InitialDataSources.Nodes.Add(childNode);
            childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.CsvDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is CsvDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new CsvDataSource();
            
            InitialDataSources.Nodes.Add(childNode);
            childNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.JsonDataSource);
            childNode.ImageIndex = 0;
            childNode.SelectedImageIndex = 0;
            if (this._currentSelectedItem != null && this._currentSelectedItem is JsonDataSource)
            {
                selectedNode = childNode;
                childNode.Tag = this._currentSelectedItem;
            }
            else
                childNode.Tag = new JsonDataSource();

            InitialDataSources.Nodes.Add(childNode);

            this.Nodes.Add(InitialDataSources);

            TreeNode DataSets = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataSets) { ImageIndex = 1, SelectedImageIndex = 1 };
            TreeNode DataViews = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataViews) { ImageIndex = 2, SelectedImageIndex = 2 };
            IComponent component;
            TreeNode noDataSourceItem;

            // Requires the site given to Start to supply an IDesignerHost. Only the components in
            // its container are listed.
            IDesignerHost designer = (IDesignerHost)this._site.GetService(typeof(IDesignerHost));
            
            foreach (System.ComponentModel.IComponent component_loopVariable in designer.Container.Components)
            {
                component = component_loopVariable;
                // Unsited components are skipped because the node text and the match both use
                // Site.Name.
                if (component.Site != null)
                {
                    // Add dataSet
                    if (component is DataSet)
                    {
                        DataSet dSet = component as DataSet;
                        childNode = new TreeNode(dSet.Site.Name);
                        childNode.ImageIndex = 1;
                        childNode.SelectedImageIndex = 1;
                        if (this._currentSelectedItem != null && this._currentSelectedItem is DataSet)
                        {
                            // DataSets are matched by site name rather than by reference. On a
                            // match the node carries the current object itself.
                            if ((this._currentSelectedItem as DataSet).Site.Name == dSet.Site.Name)
                            {
                                selectedNode = childNode;
                                childNode.Tag = this._currentSelectedItem;
                            }
                            else
                                childNode.Tag = dSet;
                        }
                        else
                            childNode.Tag = dSet;
                        
                        DataSets.Nodes.Add(childNode);
                    }
                    // Add dataView
                    else if (component is DataView)
                    {
                        DataView dView = component as DataView;
                        
                        childNode = new TreeNode(dView.Site.Name);
                        childNode.ImageIndex = 2;
                        childNode.SelectedImageIndex = 2;
                        if (this._currentSelectedItem != null && this._currentSelectedItem is DataView)
                        {
                            // DataViews use the same name matching as DataSets.
                            if ((this._currentSelectedItem as DataView).Site.Name == dView.Site.Name)
                            {
                                selectedNode = childNode;
                                childNode.Tag = this._currentSelectedItem;
                            }
                            else
                                childNode.Tag = dView;
                        }
                        else
                            childNode.Tag = dView;
                        
                        DataViews.Nodes.Add(childNode);
                    }
                }
            }

            // Group nodes are added only when they have children, so an empty DataSets or
            // DataViews heading never appears.
            if (DataSets.Nodes.Count > 0)
                this.Nodes.Add(DataSets);
            if (DataViews.Nodes.Count > 0)
                this.Nodes.Add(DataViews);

            // The empty-string Tag is non-null, so this node can be chosen, and EditValue turns it
            // into a null data source.
            noDataSourceItem = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.NODATASOURCE) { ImageIndex = 3, SelectedImageIndex = 3, Tag = string.Empty };
            this.Nodes.Add(noDataSourceItem);
            
            // Clicks count from here on. If a node matched the current value, it is selected and
            // stored as the result, so the drop-down opens with the current source highlighted.
            _allowSelection = true;
            if (selectedNode != null)
            {
                this.SelectedNode = selectedNode;
                SetSelectedItem(selectedNode);
            }
        }
            
        public object SelectedItem
        {
            get { return this._selectedItem; }
        }

        /// <summary>
        /// Marking Return as an input key delivers it to the tree's key events instead of letting
        /// the host handle it, so OnKeyUp below sees Enter.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Return || base.IsInputKey(keyData);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Enter takes the focused node's Tag. The drop-down closes only when that Tag is
            // non-null, so Enter on a category node leaves it open.
            if ((e.KeyData == Keys.Return))
            {
                SetSelectedItem(this.SelectedNode);
                if (this._selectedItem != null)
                    this._edSvc.CloseDropDown();
            }
        }
        
        /// <summary>
        /// Copies the node's Tag into the result, or sets null when there is no node or Tag.
        /// </summary>
        private void SetSelectedItem(TreeNode node)
        {
            if (node == null || node.Tag == null)
                this._selectedItem = null;
            else
                this._selectedItem = node.Tag;
        }

        private bool ExpansionSignClicked
        {
            get { return this._expansionSignClicked; }
            set { this._expansionSignClicked = value; }
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            this.ExpansionSignClicked = false;
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            this.ExpansionSignClicked = false;
        }

        /// <summary>
        /// Raised before the tree expands or collapses a node. It marks the click as a toggle so
        /// WndProc does not treat it as a pick.
        /// </summary>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            this.ExpansionSignClicked = true;
            base.OnBeforeCollapse(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            this.ExpansionSignClicked = true;
            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// Returns the node under the point only when the native hit test reports exactly the label
        /// or icon flag. Clicks on the plus/minus sign, the indent or the empty area return null.
        /// </summary>
        TreeNode GetNodeAtXAndY(int XPos, int YPos)
        {
            const int TVM_HITTEST = 0x1111;
            const int TVHT_ONITEMLABEL = 0x0004;
            const int TVHT_ONITEMICON = 0x0002;

            TV_HITTESTINFO tvht = new TV_HITTESTINFO();
            tvht.pt_x = XPos;
            tvht.pt_y = YPos;

            // A zero result means no item is under the point.
            if (SendMessage(this.Handle, TVM_HITTEST, 0, tvht) == IntPtr.Zero)
                return null;

            if ((tvht.flags != TVHT_ONITEMLABEL) && (tvht.flags != TVHT_ONITEMICON))
                return null;

            return GetNodeAt(XPos, YPos);
        }
        
        //WM_LBUTTONDOWN
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Only left-button-down gets special handling. All other messages go straight to the
            // base TreeView.
            const int WM_LBUTTONDOWN = 0x0201;
            if (m.Msg != WM_LBUTTONDOWN)
            {
                base.WndProc(ref m);
                return;
            }

            // The base runs first so the tree applies its normal selection or expand behaviour
            // before the click is checked.
            base.WndProc(ref m);
            if (this._allowSelection)
            {
                // LParam packs the client coordinates: the low 16 bits hold x, read as a signed
                // short, and the upper bits hold y. For example, 0x00500020 gives x = 32 and y =
                // 80.
                int xPos = (short)(int)m.LParam;
                int yPos = (int)m.LParam >> 16;

                TreeNode hitNode = GetNodeAtXAndY(xPos, yPos);
                // A click closes the drop-down only on a selectable label or icon and only when no
                // expand or collapse is in progress.
                if (hitNode != null && hitNode.Tag != null && !ExpansionSignClicked)
                {
                    SetSelectedItem(hitNode);
                    this._edSvc.CloseDropDown();
                }
                // Reset after every handled click, so one toggle cannot suppress a later
                // selection.
                ExpansionSignClicked = false;
            }
        }


        #region External Interfaces/Structures Used (TV_HITTESTINFO)

        /// <summary>
        /// Sequential, packed layout for the native hit test: the point goes in before the call,
        /// and flags is read after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto, Pack=1), ComVisible(false)]
        public class TV_HITTESTINFO
        {
            public int pt_x;
            public int pt_y;
            public int flags;

            public TV_HITTESTINFO()
            {
                this.flags = 0;
            }

        }

        #endregion

    }

    /// <summary>
    /// Drop-down editor for a SectionReport's data source. Each edit creates a new
    /// DataSourceEditorControl.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DataSourceUIEditor : System.Drawing.Design.UITypeEditor
    {
        private DataSourceEditorControl _dataSourceEditor;

        public DataSourceUIEditor() : base() { }
        
        /// <summary>
        /// Returns the unchanged value when the editor service is missing, when the instance is not
        /// a SectionReport or not a component, or when the designer service hides the data source
        /// icon.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (edSvc == null)
                return value;

            var report = context.Instance as SectionReport;
            if (report == null)
                return value;
            var comp = context.Instance as IComponent;
            if (comp == null)
                return value;
            var designer = comp.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
            if (designer != null && !designer.ShowDataSourceIcon)
                return value;

            this._dataSourceEditor = new DataSourceEditorControl();

            // The DataMember descriptor may be null. Each reset below is skipped in that case.
            var dataMember = TypeDescriptor.GetProperties(report)["DataMember"];

            this._dataSourceEditor.Start(context, edSvc, comp.Site, report.DataSource);
            object dataSource = this._dataSourceEditor.SelectedItem;

            // Built-in types open the data source dialog with the chosen object. It is the
            // report's current object when the types match, otherwise a fresh instance from Fill.
            if (dataSource is OleDBDataSource || dataSource is OdbcDataSource || dataSource is SqlDBDataSource || dataSource is XMLDataSource ||  dataSource is CsvDataSource || dataSource is JsonDataSource)
            {
                IUIService uiService = comp.Site.GetService(typeof(IUIService)) as IUIService;
                if (uiService == null)
                    return value;

                IARDesignerService designerService = comp.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
                var ardv = designerService as Designer;
                var tr = ardv != null ? ardv.GetCredentialsService() : null;
                // The third argument is true when the site provides no IARDesignerService.
                var dialog = new ArDesigner.Dialogs.DatasourceDialog(report, uiService, designerService == null, tr);

                dialog.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.REPORTDATASOURCETITLE;

                dialog.DataSource = dataSource;
                // OK returns the configured source and clears DataMember. Cancel returns the
                // report's existing source, so nothing changes.
                if (uiService.ShowDialog(dialog) == DialogResult.OK)
                {
                    if (dataMember != null)
                    {
                        dataMember.SetValue(report, null);
                    }
                    return dialog.DataSource;
                }
                return report.DataSource;
            }
            else if (dataSource is string && (string)dataSource == string.Empty)
            {
                // The "no data source" node clears both DataMember and the data source.
                if (dataMember != null)
                {
                    dataMember.SetValue(report, null);
                }

                return null;
            }
            else
            {
                // For a DataSet, a DataView or any other result, DataMember is cleared only when
                // the source actually changes. Picking the current DataSet again keeps it.
                if (dataSource != report.DataSource && dataMember != null)
                {
                    dataMember.SetValue(report, null);
                }

                return dataSource;
            }
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
    }

}
