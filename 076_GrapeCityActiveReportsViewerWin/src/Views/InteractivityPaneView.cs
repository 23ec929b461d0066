/*
 * Shows a report's interactivity scopes as a tree with a filter editor beneath it, and keeps both
 * in step with an InteractivityPanelViewModel. The constructor builds the controls, fills a
 * DPI-scaled icon list, localizes the buttons and binds them to the model. It then builds the tree
 * from the model's RootNodes and rebuilds it on every collection change. Selecting a tree node
 * writes SelectedNode or SelectedFilter back to the model, and clicking a node's filter button
 * picks a filter directly or through a popup menu. The model's SelectedFilterEditor is pushed into
 * the lower editor. SetMode swaps the theme and rebuilds the icon list under the same keys that
 * the tree nodes use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel.Interactivity;
using Size = System.Drawing.Size;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    /// <summary>
    /// Interactivity Pane View for Active Reports Windows Viewer.
    /// </summary>
    internal sealed class InteractivityPaneView : UserControl, IColorableControl
    {
        /// <summary>
        /// Holds the model bindings made in BindToModel so that disposing the pane ends all of them
        /// together.
        /// </summary>
        private readonly DisposablesCollection _listeners = new DisposablesCollection();
        /// <summary>
        /// Set once in the constructor. Both the event handlers and the tree builder read from and
        /// write to it.
        /// </summary>
        private readonly InteractivityPanelViewModel _model;
        /// <summary>
        /// Starts as Modern to match the padding set in InitializeComponent, so calling
        /// SetMode(Modern) on a new pane returns early and changes nothing.
        /// </summary>
        private UITheme _mode = UITheme.Modern;
        /// <summary>
        /// Replaced whenever the theme changes. Nodes refer to its images by key, so every list
        /// must carry the same keys.
        /// </summary>
        private ImageList _nodeImageList = null;

        /// <summary>
        /// Designer container that is disposed along with the pane.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The child controls are created and laid out in InitializeComponent, and the later
        /// methods use them only after it has run.
        /// </summary>
        private Panel treeContainer;
        private SplitContainer splitContainer;
        private AdvancedTreeView treeFilters;
        private TableLayoutPanel panelToolbar;
        private ModernUIButton btnResetAll;
        private ModernUIButton btnRedo;
        private ModernUIButton btnUndo;
        private InteractiveFilterView filterView;

        /// <summary>
        /// The order matters: the icon list must exist before BindToModel, because building the
        /// tree looks up the "filter" image in it and throws if it is missing.
        /// </summary>
        public InteractivityPaneView(InteractivityPanelViewModel model)
        {
            // A null model fails here, before any control is created.
            _model = model ?? throw new ArgumentNullException(nameof(model));

            InitializeComponent();
            InitializeNodeIcons();
            LocalizeComponent();
            BindToModel(model);
            SetAutoScrollSize();
        }

        #region Event Handlers

        /// <summary>
        /// Handles the image button that CreateTreeNode adds to scope nodes that have filters.
        /// </summary>
        private void TreeFilters_NodeButtonClick(object sender, AdvancedTreeView.NodeButtonClickEventArgs e)
        {
            // Clicks on nodes whose Tag is not a scope view model are ignored.
            if (!(e.Node?.Tag is InteractiveScopeNodeViewModel scopeVm)) return;

            // The id matches the key that CreateTreeNode passes to AddImageButtonToNode.
            if (e.ButtonId == "filter")
            {
                // Only the scope's direct children that are filter view models are considered.
                // Other children are skipped.
                var filters = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<InteractiveFilterNodeViewModel>(scopeVm.Children));
                // With one filter the choice is made at once. With none, the click does nothing.
                if (filters.Count == 1)
                {
                    _model.SelectedFilter = filters[0];
                }
                else if (filters.Count > 1)
                {
                    // A new menu is built on every click and lists one entry per filter, labelled
                    // with its DisplayName.
                    var contextMenu = new ContextMenuStrip();
                    foreach (var filter in filters)
                    {
                        var item = new ToolStripMenuItem(filter.DisplayName);
                        // Each foreach iteration gets its own copy of the loop variable, so each
                        // menu item selects the filter it was built for.
                        item.Click += (s, args) =>
                        {
                            _model.SelectedFilter = filter;
                            contextMenu.Close();
                        };
                        contextMenu.Items.Add(item);
                    }
                    // Opens the menu at the mouse position on screen rather than beside the node.
                    contextMenu.Show(System.Windows.Forms.Cursor.Position);
                }
            }
        }

        #endregion Event Handlers


        /// <summary>
        /// Initializes node icons for the tree view.
        /// </summary>
        private void InitializeNodeIcons()
        {
            // Get the DPI scaling factor
            var resolution = ScreenResolutionHelper.ScreenResolution;
            // Scales the 16-pixel base size by the screen DPI over 96. For example, at 144 DPI the
            // size is 16 * 144 / 96 = 24, giving 24x24 icons. At 120 DPI it is 20, which the
            // 24-pixel branch below handles. The cast truncates any fraction.
            var newSize = new Size((int)(16 * resolution.X / 96), (int)(16 * resolution.Y / 96));

            // Dispose the old ImageList if it exists
            _nodeImageList?.Dispose();

            // Create a new ImageList with the scaled size
            _nodeImageList = new ImageList
            {
                ColorDepth = ColorDepth.Depth32Bit, // Ensure support for high-quality icons
                ImageSize = newSize
            };

            // The theme picks which resource set fills the list. Both sets add the same keys.
            if (_mode == UITheme.Modern)
                AddModernIcons(newSize.Width);
            else
                AddClassicIcons(newSize.Width);
            // Fallback icon for unknown node types
            _nodeImageList.Images.Add("Unknown", new Bitmap(newSize.Width, newSize.Height));

            // Set the ImageList for the tree view
            treeFilters.ImageList = _nodeImageList;
        }

        /// <summary>
        /// Picks the smallest stock size that is at least the scaled width: up to 16, up to 24, up
        /// to 32, and 48 above that. A width of 20 therefore uses the 24-pixel images, and the
        /// ImageList draws them at its own ImageSize.
        /// </summary>
        private void AddModernIcons(int sizeWidth)
        {
            if (sizeWidth <= 16)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Modern_16);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Modern_16);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Modern_16);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Modern_16);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Modern_16);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Modern_16);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Modern_16);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Modern_16);
                // In the modern set, table groups reuse the Group image under their own key.
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_Group_Modern_16);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Modern_16);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Modern_16);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Modern_16);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Modern_16);
                // Every branch adds "filter". CreateTreeNode throws if this key is missing.
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Modern_16);
            }
            else if (sizeWidth <= 24)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Modern_24);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Modern_24);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Modern_24);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Modern_24);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Modern_24);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Modern_24);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Modern_24);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Modern_24);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_Group_Modern_24);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Modern_24);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Modern_24);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Modern_32);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Modern_24);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Modern_24);
            }
            else if (sizeWidth <= 32)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Modern_32);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Modern_32);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Modern_32);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Modern_32);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Modern_32);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Modern_32);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Modern_32);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Modern_32);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_Group_Modern_32);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Modern_32);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Modern_32);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Modern_32);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Modern_32);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Modern_32);
            }
            else
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Modern_48);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Modern_48);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Modern_48);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Modern_48);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Modern_48);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Modern_48);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Modern_48);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Modern_48);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_Group_Modern_48);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Modern_48);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Modern_48);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Modern_32);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Modern_48);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Modern_48);
            }
        }

        /// <summary>
        /// Same size thresholds and keys as AddModernIcons, but uses the classic images. Here
        /// TableGroup has an image of its own.
        /// </summary>
        private void AddClassicIcons(int sizeWidth)
        {
            if (sizeWidth <= 16)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Classic_16);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Classic_16);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Classic_16);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Classic_16);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Classic_16);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Classic_16);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Classic_16);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Classic_16);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_TableGroup_Classic_16);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Classic_16);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Classic_16);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Classic_16);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Classic_16);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Classic_16);
            }
            else if (sizeWidth <= 24)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Classic_24);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Classic_24);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Classic_24);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Classic_24);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Classic_24);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Classic_24);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Classic_24);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Classic_24);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_TableGroup_Classic_24);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Classic_24);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Classic_24);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Classic_24);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Classic_24);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Classic_24);
            }
            else if (sizeWidth <= 32)
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Classic_32);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Classic_32);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Classic_32);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Classic_32);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Classic_32);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Classic_32);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Classic_32);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Classic_32);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_TableGroup_Classic_32);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Classic_32);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Classic_32);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Classic_32);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Classic_32);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Classic_32);
            }
            else
            {
                _nodeImageList.Images.Add("DataSet", Resources.Interactivity_DataSet_Classic_48);
                _nodeImageList.Images.Add("List", Resources.Interactivity_List_Classic_48);
                _nodeImageList.Images.Add("BandedList", Resources.Interactivity_BandedList_Classic_48);
                _nodeImageList.Images.Add("Chart", Resources.Interactivity_Chart_Classic_48);
                _nodeImageList.Images.Add("Table", Resources.Interactivity_Table_Classic_48);
                _nodeImageList.Images.Add("Tablix", Resources.Interactivity_Tablix_Classic_48);
                _nodeImageList.Images.Add("Subreport", Resources.Interactivity_Subreport_Classic_48);
                _nodeImageList.Images.Add("Group", Resources.Interactivity_Group_Classic_48);
                _nodeImageList.Images.Add("TableGroup", Resources.Interactivity_TableGroup_Classic_48);
                _nodeImageList.Images.Add("RowHierarchy", Resources.Interactivity_RowHierarchy_Classic_48);
                _nodeImageList.Images.Add("ColumnHierarchy", Resources.Interactivity_ColumnHierarchy_Classic_48);
                _nodeImageList.Images.Add("CustomReportItem", Resources.Interactivity_CustomReportItem_Classic_48);
                _nodeImageList.Images.Add("Sparkline", Resources.Interactivity_Sparkline_Classic_48);
                _nodeImageList.Images.Add("filter", Resources.Interactivity_Filter_Classic_48);
            }
        }

        /// <summary>
        /// Re-theming to the current mode is a no-op. Otherwise the icon list is rebuilt and each
        /// child control is re-themed.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
                return;
            _mode = mode;
            // Batches the padding and button changes into one layout pass. ResumeLayout(false)
            // does not force an immediate relayout.
            SuspendLayout();
            // Existing nodes keep their image keys, so they pick up the new list's images without
            // rebuilding the tree.
            InitializeNodeIcons();
            btnUndo.SetMode(mode);
            btnRedo.SetMode(mode);
            btnResetAll.SetMode(mode);
            filterView.SetMode(mode);
            // Modern mode insets the tree by 5 pixels on each side. Classic mode removes the inset
            // and instead widens the toolbar's side padding from 1 to 3.
            treeContainer.Padding = mode == UITheme.Modern ? new Padding(5, 0, 5, 0) : new Padding(0);
            panelToolbar.Padding = mode == UITheme.Modern ? new Padding(1, 0, 1, 3) : new Padding(3, 0, 3, 3);
            ResumeLayout(false);
        }

        /// <summary>
        /// Localize all the texts
        /// </summary>
        private void LocalizeComponent()
        {
            // Replaces the fixed English texts that InitializeComponent assigned with localized
            // strings.
            btnUndo.Text = ViewerStrings.InteractivityPaneView_btnUndoText;
            btnRedo.Text = ViewerStrings.InteractivityPaneView_btnRedoText;
            btnResetAll.Text = ViewerStrings.InteractivityPaneView_btnResetAllText;
        }

        /// <summary>
        /// Gives the theming code a setter for the pane's own background and text colour. It
        /// appends the elements that each child control reports, so one colour scheme reaches the
        /// whole pane. Concat is lazy, so the children's element lists are read only when
        /// enumerated.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new ColorableElement[]
                    {
                        new ColorableElement
                        {
                           ControlType = ControlType.Panel,
                           ElementType = ElementType.Background,
                           ApplyColor = color => this.BackColor = color,
                        },
                        new ColorableElement
                        {
                           ControlType = ControlType.Panel,
                           ElementType = ElementType.Text,
                           ApplyColor = color => this.ForeColor = color
                        },
                    }
                    .Concat(btnUndo.GetComponentElements())
                    .Concat(btnRedo.GetComponentElements())
                    .Concat(btnResetAll.GetComponentElements())
                    .Concat(treeFilters.GetComponentElements())
                    .Concat(panelToolbar.GetComponentElements())
                    .Concat(splitContainer.GetComponentElements())
                    .Concat(filterView.GetElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // No children are reported as separate colourable controls, because their elements are
            // already included by GetElements.
            return System.Linq.Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// Callback slot that the theming code can assign. This class only stores it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Raises <see cref="UserControl.FontChanged"/> event
        /// </summary>
        /// <param name="e">Event args</param>
        /// <remarks>
        /// This code is executed when the Font changes.
        /// SetAutoScrollSize() method is called to adjust the size accordingly.
        /// </remarks>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Re-applies the scroll minimum after a font change.
            SetAutoScrollSize();
        }

        private void SetAutoScrollSize()
        {
            // The minimum is fixed at 200x200 whatever the font, so the pane scrolls rather than
            // shrinking below that size.
            AutoScrollMinSize = new Size(200, 200);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                components?.Dispose();
                // Ends every binding made in BindToModel, so the model no longer writes into these
                // controls.
                _listeners.Dispose();
                // The pane owns the current icon list. Earlier lists were already disposed by
                // InitializeNodeIcons.
                _nodeImageList?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the three buttons to the model's commands and mirrors Text, HasFilters and
        /// SelectedFilterEditor onto the pane and the editor. It then builds the tree and
        /// subscribes to later changes.
        /// </summary>
        private void BindToModel(InteractivityPanelViewModel model)
        {
            // The HasFilters binding hides the whole pane while the model reports no filters.
            _listeners.Add(
                btnUndo.Bind(model.UndoCommand),
                btnRedo.Bind(model.RedoCommand),
                btnResetAll.Bind(model.ResetAllCommand),
                GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions.Bind(model, m => m.Text, this, (c, text) => c.Text = text),
                GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions.Bind(model, m => m.HasFilters, this, (c, hasFilters) => c.Visible = hasFilters),
                GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions.Bind(model, m => m.SelectedFilterEditor, filterView, (v, filter) => v.Filter = filter)
            );

            // Builds the first tree before the AfterSelect handler is attached, so the initial
            // automatic selection does not update the model or run navigation.
            PopulateFilterTree();

            // Any change to the root collection, whether an add, remove or reset, rebuilds the
            // entire tree from scratch.
            model.RootNodes.CollectionChanged += (s, e) => PopulateFilterTree();

            // From now on, selections made by the user or by a later rebuild reach the model
            // through this handler.
            treeFilters.AfterSelect += TreeFilters_AfterSelect;
        }

        private void PopulateFilterTree()
        {
            // BeginUpdate and EndUpdate stop the tree from repainting for each node added.
            treeFilters.BeginUpdate();
            // Clearing drops the old nodes, so any selection or expansion state is lost on each
            // rebuild.
            treeFilters.Nodes.Clear();

            foreach (var rootNode in _model.RootNodes)
            {
                var treeNode = CreateTreeNode(treeFilters, rootNode);
                treeFilters.Nodes.Add(treeNode);
            }

            // Every level is expanded so filterable scopes are visible without clicking.
            treeFilters.ExpandAll();
            treeFilters.EndUpdate();

            // Find and select the first node with filters
            if (treeFilters.Nodes.Count > 0)
            {
                // If no node has filters the result is null, and assigning it clears the
                // selection.
                var nodeWithFilters = FindFirstNodeWithFilters(treeFilters.Nodes);
                treeFilters.SelectedNode = nodeWithFilters;
            }
        }

        /// <summary>
        /// Builds one tree node per scope view model, recursing through scope children. The view
        /// model is kept in Tag so the event handlers can read it back.
        /// </summary>
        private TreeNode CreateTreeNode(AdvancedTreeView treeView, InteractiveTreeNodeViewModel nodeVm)
        {
            var node = new TreeNode(nodeVm.DisplayName)
            {
                Tag = nodeVm
            };

            // Only scope nodes get an icon and a possible filter button. Other node types are
            // shown with just their text.
            if (nodeVm is InteractiveScopeNodeViewModel scopeVm)
            {
                // Both the normal and the selected key are set, so the icon does not change when
                // the node is selected.
                var imageKey = GetImageKeyForScopeType(scopeVm.ScopeType);
                node.ImageKey = imageKey;
                node.SelectedImageKey = imageKey;

                if (scopeVm.HasFilters)
                {
                    // Reads the image by key from the current list and throws if it is absent
                    // rather than adding a button with no image.
                    treeView.AddImageButtonToNode(node, "filter", _nodeImageList.Images["filter"]??throw new InvalidOperationException("Filter icon not found in image list."));
                }
            }

            // Only scope children become tree nodes. Filters are reached through the node's filter
            // button instead.
            foreach (var childVm in System.Linq.Enumerable.OfType<InteractiveScopeNodeViewModel>(nodeVm.Children))
            {
                node.Nodes.Add(CreateTreeNode(treeView, childVm));
            }

            return node;
        }

        /// <summary>
        /// Maps each scope type to a key that AddModernIcons and AddClassicIcons register. Any
        /// other value maps to the blank "Unknown" image.
        /// </summary>
        private static string GetImageKeyForScopeType(Document.InteractivityScopeType scopeType) => scopeType switch
        {
            Document.InteractivityScopeType.DataSet => "DataSet",
            Document.InteractivityScopeType.List => "List",
            Document.InteractivityScopeType.BandedList => "BandedList",
            Document.InteractivityScopeType.Chart => "Chart",
            Document.InteractivityScopeType.Table => "Table",
            Document.InteractivityScopeType.Tablix => "Tablix",
            Document.InteractivityScopeType.CustomReportItem => "CustomReportItem",
            Document.InteractivityScopeType.Group => "Group",
            Document.InteractivityScopeType.TableGroup => "TableGroup",
            Document.InteractivityScopeType.RowHierarchy => "RowHierarchy",
            Document.InteractivityScopeType.ColumnHierarchy => "ColumnHierarchy",
            Document.InteractivityScopeType.Subreport => "Subreport",
            Document.InteractivityScopeType.Sparkline => "Sparkline",
            _ => "Unknown",
        };

        /// <summary>
        /// Helper method to find the first node with filters.
        /// </summary>
        /// <param name="nodes">The collection of nodes to search.</param>
        /// <returns>The first node with filters, or null if not found.</returns>
        private TreeNode? FindFirstNodeWithFilters(TreeNodeCollection nodes)
        {
            // Searches depth-first and checks each node before its children, so a parent with
            // filters wins over its descendants. For example, with root A having children B (whose
            // child B1 has filters) and C (which has filters), B1 is returned because B's subtree
            // is searched before C.
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is InteractiveScopeNodeViewModel scopeVm && scopeVm.HasFilters)
                {
                    return node; // Return the first node with filters
                }

                // Recursively search child nodes
                var childNodeWithFilters = FindFirstNodeWithFilters(node.Nodes);
                if (childNodeWithFilters != null)
                {
                    return childNodeWithFilters;
                }
            }

            return null; // No node with filters found
        }

        /// <summary>
        /// A filter tag selects that filter. A scope tag records the scope as the model's selected
        /// node.
        /// </summary>
        private void TreeFilters_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node?.Tag is InteractiveFilterNodeViewModel filterVm)
            {
                _model.SelectedFilter = filterVm;
            }
            else if (e.Node?.Tag is InteractiveScopeNodeViewModel scopeVm)
            {
                _model.SelectedNode = scopeVm;

                // Navigation runs only when the scope's command allows it. Both calls pass null as
                // the parameter.
                if (scopeVm.NavigateCommand.CanExecute(null))
                    scopeVm.NavigateCommand.Execute(null);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Splits the pane horizontally: the top half holds the toolbar docked to the top with the
        /// tree filling the rest, and the bottom half holds the filter editor. The toolbar is added
        /// after the tree container, which puts it later in the z-order, so it docks first and
        /// takes the top strip. In the toolbar, column 2 takes the spare width, which pushes Reset
        /// All to the right-hand edge.
        /// </summary>
        private void InitializeComponent()
        {
            treeContainer = new Panel();
            splitContainer = new SplitContainer();
            treeFilters = new AdvancedTreeView();
            panelToolbar = new TableLayoutPanel();
            btnResetAll = new ModernUIButton();
            btnRedo = new ModernUIButton();
            btnUndo = new ModernUIButton();
            filterView = new InteractiveFilterView();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            treeContainer.SuspendLayout();
            panelToolbar.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            // 
            // treeContainer
            // 
            treeContainer.Dock = DockStyle.Fill;
            treeContainer.Name = "treeContainer";
            treeContainer.Padding = new Padding(5, 0, 5, 0);
            treeContainer.Controls.Add(treeFilters);
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.Controls.Add(treeContainer);
            splitContainer.Panel1.Controls.Add(panelToolbar);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.Controls.Add(filterView);
            splitContainer.Size = new Size(250, 400);
            splitContainer.SplitterDistance = 180;
            splitContainer.TabIndex = 0;
            // 
            // panelToolbar
            // 
            panelToolbar.ColumnStyles.Add(new ColumnStyle());
            panelToolbar.ColumnStyles.Add(new ColumnStyle());
            panelToolbar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panelToolbar.ColumnStyles.Add(new ColumnStyle());
            panelToolbar.Controls.Add(btnUndo, 0, 0);
            panelToolbar.Controls.Add(btnRedo, 1, 0);
            panelToolbar.Controls.Add(btnResetAll, 3, 0);
            panelToolbar.Dock = DockStyle.Top;
            panelToolbar.Name = "panelToolbar";
            panelToolbar.Padding = new Padding(1, 0, 1, 3);
            panelToolbar.Size = new Size(250, 32);
            panelToolbar.TabIndex = 0;
            // 
            // btnUndo
            // 
            btnUndo.Name = "btnUndo";
            btnUndo.Size = new Size(55, 23);
            btnUndo.TabIndex = 0;
            btnUndo.Text = "Undo";
            btnUndo.UseVisualStyleBackColor = true;
            // 
            // btnRedo
            // 
            btnRedo.Name = "btnRedo";
            btnRedo.Size = new Size(55, 23);
            btnRedo.TabIndex = 1;
            btnRedo.Text = "Redo";
            btnRedo.UseVisualStyleBackColor = true;
            // 
            // btnResetAll
            // 
            btnResetAll.Name = "btnResetAll";
            btnResetAll.Size = new Size(70, 23);
            btnResetAll.TabIndex = 2;
            btnResetAll.Text = "Reset All";
            btnResetAll.UseVisualStyleBackColor = true;
            // 
            // treeFilters
            // 
            treeFilters.Dock = DockStyle.Fill;
            treeFilters.HideSelection = false;
            treeFilters.Name = "treeFilters";
            treeFilters.Size = new Size(250, 128);
            treeFilters.TabIndex = 2;
            treeFilters.NodeButtonClick += TreeFilters_NodeButtonClick;
            // 
            // filterView
            // 
            filterView.Dock = DockStyle.Fill;
            filterView.Name = "filterView";
            filterView.Size = new Size(250, 216);
            filterView.TabIndex = 0;
            // 
            // InteractivityPaneView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer);
            Name = "InteractivityPaneView";
            Size = new Size(250, 400);
            Padding = new Padding(3);
            treeContainer.ResumeLayout(false);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            panelToolbar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
