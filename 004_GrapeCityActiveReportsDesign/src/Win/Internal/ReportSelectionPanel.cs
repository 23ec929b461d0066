/*
 * Shows the sample-report tree from the view model on the left. On the right it shows either a
 * prompt label or a panel with the selected report's title, description and thumbnail. Selecting a
 * node writes the report into the view model's SelectedReport (null for a group node) and swaps
 * the right-hand cell, while a double-click or Enter calls ExecuteFinish. Tab and Shift+Tab are
 * left to ReportTreeView to walk the nodes, except on the first or last node, where focus leaves
 * the tree. The view model must be stored before the controls are built, because the tree is
 * filled from it during construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportSelectionPanel : BindingPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSelectionPanel"/> class.
        /// </summary>
        /// <param name="viewModel">User control view model.</param>
        /// <param name="parent">ControlFactory object.</param>
        /// <param name="layout">TableLayoutPanel for Wizard's buttons.</param>
        public ReportSelectionPanel(SampleReportViewModel viewModel, ControlFactory parent, TableLayoutPanel layout)
            : base(parent)
        {
            _buttonsPanel = layout;
            // Both fields are set before InitializeComponent because CreateReportTree reads
            // SampleReportsTree while the controls are built, so a null view model is rejected
            // here instead of failing inside control creation.
            _sampleReportViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            // Subscribing has to follow InitializeComponent, since _reportTree only exists once
            // CreateLayout has run.
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            _reportTree.AfterSelect += ReportTree_AfterSelect;
            _reportTree.NodeMouseDoubleClick += ReportTree_OnNodeMouseDoubleClick;
            _reportTree.PreviewKeyDown += ReportTree_OnPreviewKeyDown;
        }

        /// <summary>
        /// Returns the focusable control (tab stop, visible, enabled) nearest the end of the
        /// wizard's button panel, checking indexes Count-1 down to 1, or null if the panel is
        /// missing or nothing qualifies; it is the target when Shift+Tab leaves the first tree
        /// node.
        /// </summary>
        private Control FindFocusControl()
        {
            if (_buttonsPanel?.Controls == null)
            {
                return null;
            }

            for (int i = _buttonsPanel.Controls.Count - 1; i > 0; i--)
            {
                Control c = _buttonsPanel.Controls[i];
                if (c != null && c.TabStop && c.Visible && c.Enabled)
                {
                    return c;
                }
            }
            return null;
        }

        private void ReportTree_OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // With an empty tree and no selection, both flags are true, since each compares null
            // with null.
            bool isFirstNode = _reportTree.IsFirstNode();
            bool isLastNode = _reportTree.IsLastNode();

            // On a middle node Tab is not claimed here, so ReportTreeView.ProcessDialogKey moves
            // the selection to the next or previous node.
            if (e.KeyCode == Keys.Tab && !isFirstNode && !isLastNode)
            {
                return;
            }

            // Shift+Tab on the first node sends focus to the button panel, and setting IsInputKey
            // keeps the key away from ProcessDialogKey, which would otherwise wrap the selection
            // to the last node; if no button qualifies, IsInputKey stays false and the tree does
            // wrap.
            if (e.KeyCode == Keys.Tab && e.Modifiers == Keys.Shift && _reportTree.SelectedNode != null && isFirstNode)
            {
                var focusControl = FindFocusControl();
                if (focusControl != null)
                {
                    focusControl.Focus();
                    e.IsInputKey = true;
                }

                return;
            }

            // Tab on the last node moves focus to the next tab stop after the tree within this
            // panel, and IsInputKey stops the tree from wrapping back to the first node.
            if (e.KeyCode == Keys.Tab && e.Modifiers != Keys.Shift && _reportTree.SelectedNode != null && isLastNode)
            {
                SelectNextControl(_reportTree, true, true, true, true);
                e.IsInputKey = true;
                return;
            }

            // Enter finishes the wizard whether or not a report node is selected; SelectedNode is
            // not checked here.
            if (e.KeyCode == Keys.Enter)
            {
                _sampleReportViewModel.ExecuteFinish();
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// A double-click on any node, group or report, finishes with whatever SelectedReport
        /// currently holds.
        /// </summary>
        private void ReportTree_OnNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _sampleReportViewModel.ExecuteFinish();
        }

        /// <summary>
        /// Controls scale from a 96 DPI baseline; the panel is a vertical stack of the page title
        /// above the two-column layout.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            _layout = CreateLayout();
            Controls.Add(ControlFactory.VStack(
                ControlFactory.Header(DataBindingWizardResources.SelectSampleReportTitle),
                _layout));
            ResumeLayout(true);
        }

        /// <summary>
        /// Every child control is created up front, including the title, description and preview
        /// that only appear later inside the lazily built information panel, so AfterSelect can
        /// fill them before that panel is first shown; the tree takes column 0 at 51 percent and
        /// the right cell starts with the prompt label.
        /// </summary>
        private TableLayoutPanel CreateLayout()
        {
            _reportTree = CreateReportTree();
            _reportTitle = CreateHeader();
            _reportDescription = CreateDescriptionTextBox();
            _reportPreview = CreatePreview();
            _selectReportLabel = CreateSelectReportLabel();

            var layout = ControlFactory.DefaultTableLayout(
                2,
                () => ControlFactory.DefaultRowStyle,
                colStyles =>
                {
                    colStyles.Add(ControlFactory.ColumnPercent(51));
                    colStyles.Add(ControlFactory.ColumnPercent(49));
                },
                (_reportTree, 0, 0),
                (_selectReportLabel, 1, 0));

            layout.Controls.Add(_reportTree, 0, 0);
            SetSelectReportLabel(layout);
            return layout;
        }

        /// <summary>
        /// Header for the selected report's name; it starts empty and gets extra top padding equal
        /// to the default margin.
        /// </summary>
        private Label CreateHeader()
        {
            var header = ControlFactory.Header(string.Empty);
            header.Padding = new Padding(
                header.Padding.Left,
                ControlFactory.DefaultMarginValue,
                header.Padding.Right,
                header.Padding.Bottom);

            return header;
        }

        /// <summary>
        /// Read-only, word-wrapped description box of fixed height 100; TabIndex 2 places it right
        /// after the tree (TabIndex 1) in the tab order.
        /// </summary>
        private TextBox CreateDescriptionTextBox()
        {
            return ControlFactory.TextBox(txtBox =>
            {
                txtBox.ReadOnly = true;
                txtBox.Dock = DockStyle.Fill;
                txtBox.Height = 100;
                txtBox.WordWrap = true;
                txtBox.BackColor = System.Drawing.Color.White;
                txtBox.Margin = new Padding(txtBox.Margin.Left, txtBox.Margin.Top, txtBox.Margin.Right, ControlFactory.DefaultMargin.Bottom);
                txtBox.TabIndex = 2;
            }, true);
        }

        private PictureBox CreatePreview()
        {
            var previewPictureBox = ControlFactory.PictureBox();
            previewPictureBox.BackColor = ColumnWidth.DefaultPreviewBackgroundColor;
            previewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            return previewPictureBox;
        }

        private ReportTreeView CreateReportTree()
        {
            var treeView = new ReportTreeView
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(ControlFactory.DefaultMarginValue, ControlFactory.DefaultMarginValue, ControlFactory.DefaultMargin.Bottom, 1),
                Name = "DefaultFocus",
                TabStop = true,
                TabIndex = 1,
            };

            FillNodes(treeView.Nodes, _sampleReportViewModel.SampleReportsTree);
            return treeView;
        }

        /// <summary>
        /// This method and SetInformationPanel swap what occupies cell (1,0): each removes the
        /// other control and adds its own, creating it on first use through ??=, so each control is
        /// built once and reused across selections.
        /// </summary>
        private void SetSelectReportLabel(TableLayoutPanel layout)
        {
            layout.Controls.Remove(_infoPanel);
            _selectReportLabel ??= CreateSelectReportLabel();
            layout.Controls.Add(_selectReportLabel, 1, 0);
        }

        private void SetInformationPanel(TableLayoutPanel layout)
        {
            layout.Controls.Remove(_selectReportLabel);
            _infoPanel ??= CreateInformationPanel();
            layout.Controls.Add(_infoPanel, 1, 0);
        }

        private Label CreateSelectReportLabel()
        {
            var label = ControlFactory.Header(DataBindingWizardResources.SampleReportSelectReportLabel);
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            return label;
        }

        /// <summary>
        /// The first two rows take default row styles and the third gets 100 percent, so the
        /// preview group absorbs whatever height the title and description leave.
        /// </summary>
        private TableLayoutPanel CreateInformationPanel()
        {
            var previewGroup = ControlFactory.Group(
                DataBindingWizardResources.PreviewGroupTitlePageSettings,
                _reportPreview);
            previewGroup.Dock = DockStyle.Fill;
            previewGroup.Margin = new Padding(previewGroup.Margin.Left, previewGroup.Margin.Top, previewGroup.Margin.Right, ControlFactory.DefaultMarginValue);

            var layout = ControlFactory.VStack(_reportTitle, _reportDescription, previewGroup);

            layout.Dock = DockStyle.Fill;
            layout.RowStyles[0] = new RowStyle();
            layout.RowStyles[1] = new RowStyle();
            layout.RowStyles[2] = new RowStyle(SizeType.Percent, 100F);

            return layout;
        }

        /// <summary>
        /// Builds the tree recursively. A group with no name adds its reports straight into the
        /// current collection, and its child groups are not visited. A named group becomes a node
        /// holding its child groups first and then its reports; for example, group A with child
        /// group B and report R gives A containing B, then R.
        /// </summary>
        private void FillNodes(TreeNodeCollection nodes, IList<SampleReportGroup> groups)
        {
            TreeNode node = default;

            foreach (var group in groups)
            {
                if (string.IsNullOrEmpty(group.Name))
                {
                    foreach (var descriptor in group.Descriptors)
                    {
                        var nodeForReport = new SampleReportNode(descriptor);
                        nodes.Add(nodeForReport);
                    }

                    continue;
                }

                node = new TreeNode(group.Name);
                FillNodes(node.Nodes, group.Children);
                nodes.Add(node);

                foreach (var descriptor in group.Descriptors)
                {
                    var nodeForReport = new SampleReportNode(descriptor);
                    node.Nodes.Add(nodeForReport);
                }
            }
        }

        /// <summary>
        /// A report node shows the information panel and publishes its descriptor as
        /// SelectedReport; any other node, such as a group, restores the prompt label and clears
        /// SelectedReport, the title, the description and the image.
        /// </summary>
        private void ReportTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node is SampleReportNode selectedNode)
            {
                var report = selectedNode.Data;
                SetInformationPanel(_layout);
                _sampleReportViewModel.SelectedReport = selectedNode.Data;
                _reportTitle.Text = report.Name;
                _reportDescription.Text = report.Description;

                UpdatedReportPreviewImage(report);
            }
            else
            {
                SetSelectReportLabel(_layout);
                _sampleReportViewModel.SelectedReport = null;
                _reportTitle.Text = null;
                _reportDescription.Text = null;
                _reportPreview.Image = null;
            }
        }

        /// <summary>
        /// A missing thumbnail file, or any exception while loading it, leaves the preview empty
        /// instead of failing the selection.
        /// </summary>
        private void UpdatedReportPreviewImage(SampleReportDescriptor descriptor)
        {
            if (!File.Exists(descriptor.ThumbnailPath))
            {
                _reportPreview.Image = null;
                return;
            }

            System.Drawing.Image previewImage;
            try
            {
                previewImage = GetPreviewImage(descriptor.ThumbnailPath);
            }
            catch
            {
                previewImage = null;
            }

            _reportPreview.Image = previewImage;
        }

        /// <summary>
        /// When called from UpdatedReportPreviewImage, File.Exists has already returned false for
        /// null or empty paths.
        /// </summary>
        private System.Drawing.Image GetPreviewImage(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return System.Drawing.Image.FromFile(path);
        }
    }
}
