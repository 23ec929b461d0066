/*
 * Shows a tree of sample reports and, for the selected report, its name, description and
 * thumbnail. The tree is filled once from the view model's SampleReportsTree. Selecting a report
 * node swaps the right column from a prompt label to an information panel and stores the report in
 * SelectedReport. Selecting a group node swaps back and clears all of it. A double-click, or
 * Enter, calls ExecuteFinish. Tab key handling moves focus out of the tree at its ends. Shift+Tab
 * on the first node goes to the caller's buttons panel, and Tab on the last node goes to the next
 * control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataWizardUiFactory;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    [ToolboxItem(false)]
    internal class SampleReportPage : DataWizardPanel
    {
        private SampleReportViewModel _sampleReportViewModel;
        private SampleReportTreeView _reportTree;
        private Label _reportTitle;
        private TextBox _reportDescription;
        private PictureBox _reportPreview;
        private TableLayoutPanel _layout;
        /// <summary>
        /// Owned by the caller. It is only searched for a focus target when Shift+Tab leaves the
        /// tree, and may be null.
        /// </summary>
        private TableLayoutPanel _buttonsPanel;
        /// <summary>
        /// Created the first time a report is selected, then reused on every later swap.
        /// </summary>
        private TableLayoutPanel _infoPanel;
        private Label _selectReportLabel;

        public SampleReportPage(SampleReportViewModel viewModel, DataWizardUiFactory ui, TableLayoutPanel buttonsPanel) : base(ui)
        {
            _buttonsPanel = buttonsPanel;
            // The view model is required, while buttonsPanel is allowed to be null.
            _sampleReportViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            InitializeComponent();

            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            _reportTree.AfterSelect += ReportTree_AfterSelect;
            _reportTree.NodeMouseDoubleClick += ReportTree_OnNodeMouseDoubleClick;
            _reportTree.PreviewKeyDown += ReportTree_OnPreviewKeyDown;
        }

        /// <summary>
        /// Scans the buttons from the last index down and returns the first that is a visible,
        /// enabled tab stop. Because the loop stops at i &gt; 0, index 0 is never tried: with three
        /// buttons only indices 2 and 1 are checked.
        /// </summary>
        private Control FindFocusControl()
        {
            if (_buttonsPanel?.Controls == null)
                return default;

            for (var i = _buttonsPanel.Controls.Count - 1; i > 0; i--)
            {
                var control = _buttonsPanel.Controls[i];

                if (control != null && control.TabStop && control.Visible && control.Enabled)
                    return control;
            }
            return default;
        }

        private void ReportTree_OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            var isFirstNode = _reportTree.IsFirstNode();
            var isLastNode = _reportTree.IsLastNode();

            // A Tab inside the tree is left to SampleReportTreeView.ProcessDialogKey, which moves
            // the selection to the neighbouring node.
            if (e.KeyCode == Keys.Tab && !isFirstNode && !isLastNode)
                return;

            // Shift+Tab on the first node leaves the tree backwards to a button. If no button
            // qualifies, the key falls through to the tree.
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

            // Tab on the last node moves forward to the next tab stop, including nested controls
            // and wrapping at the end.
            if (e.KeyCode == Keys.Tab && e.Modifiers != Keys.Shift && _reportTree.SelectedNode != null && isLastNode)
            {
                this.SelectNextControl(_reportTree, true, true, true, true);
                e.IsInputKey = true;
                return;
            }

            // Enter finishes the wizard whichever node is selected, group or report.
            if (e.KeyCode == Keys.Enter)
            {
                _sampleReportViewModel.ExecuteFinish();
                e.IsInputKey = true;
            }
        }

        private void ReportTree_OnNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _sampleReportViewModel.ExecuteFinish();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);

            _layout = CreateLayout();

            this.Controls.Add(VStack(Header(DataBindingWizardResources.SelectSampleReportTitle), _layout));
            ResumeLayout(true);
        }

        /// <summary>
        /// Two columns split 51/49 percent. The tree sits on the left, and the right cell starts
        /// with the prompt label until a report is selected.
        /// </summary>
        private TableLayoutPanel CreateLayout()
        {
            _reportTree = CreateReportTree();
            _reportTitle = CreateHeader();
            _reportDescription = CreateDescriptionTextBox();
            _reportPreview = CreatePreview();

            _selectReportLabel = CreateSelectReportLabel();

            var layout = DefaultTableLayout(
                2, _ => DefaultRowStyle,
                columnStyles =>
                {
                    columnStyles.Add(ColumnPercent(51));
                    columnStyles.Add(ColumnPercent(49));
                },
                (_reportTree, 0, 0), (_selectReportLabel, 1, 0));

            layout.Controls.Add(_reportTree, 0, 0);

            SetSelectReportLabel(layout);

            return layout;
        }

        private Label CreateHeader()
        {
            var header = Header(string.Empty);
            // Only the top padding changes, to DefaultMarginValue, so the title clears the element
            // above it.
            header.Padding = new Padding(header.Padding.Left, DefaultMarginValue, header.Padding.Right, header.Padding.Bottom);
            return header;
        }

        private TextBox CreateDescriptionTextBox() => TextBox(tb =>
        {
            tb.ReadOnly = true;
            tb.Dock = DockStyle.Fill;
            tb.Height = 100;
            tb.WordWrap = true;
            tb.BackColor = Color.White;
            tb.Margin = new Padding(tb.Margin.Left, tb.Margin.Top, tb.Margin.Right, DefaultMargin.Bottom);
            // Tab order puts the description right after the tree, which has TabIndex 1.
            tb.TabIndex = 2;
        });

        private PictureBox CreatePreview()
        {
            var preview = PictureBox();
            preview.BackColor = ViewSettings.DefaultPreviewBackgroundColor;
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            return preview;
        }

        private SampleReportTreeView CreateReportTree()
        {
            // Named "DefaultFocus", the marker the wizard pages use to pick the control that gets
            // focus.
            var tree = new SampleReportTreeView() {
                Dock = DockStyle.Fill,
                Margin = new Padding(DefaultMarginValue, DefaultMarginValue, DefaultMargin.Bottom, 1),
                Name = "DefaultFocus",
                TabStop = true,
                TabIndex = 1
            };

            FillNodes(tree.Nodes, _sampleReportViewModel.SampleReportsTree);

            return tree;
        }

        /// <summary>
        /// Swaps the right cell back to the prompt. The label is recreated only if it is null.
        /// </summary>
        private void SetSelectReportLabel(TableLayoutPanel layout)
        {
            layout.Controls.Remove(_infoPanel);
            if (_selectReportLabel == null)
            {
                _selectReportLabel = CreateSelectReportLabel();
            }
            layout.Controls.Add(_selectReportLabel, 1, 0);
        }

        /// <summary>
        /// Swaps the right cell to the details panel, building it lazily the first time.
        /// </summary>
        private void SetInformationPanel(TableLayoutPanel layout)
        {
            layout.Controls.Remove(_selectReportLabel);
            if (_infoPanel == null)
            {
                _infoPanel = CreateInformationPanel();
            }
            layout.Controls.Add(_infoPanel, 1, 0);
        }

        private Label CreateSelectReportLabel()
        {
            var label = Header(DataBindingWizardResources.SampleReportSelectReportLabel);
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            return label;
        }

        /// <summary>
        /// Title and description keep the default RowStyle, which sizes them to content. The
        /// preview group's row takes all remaining height.
        /// </summary>
        private TableLayoutPanel CreateInformationPanel()
        {
            var previewGroup = Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _reportPreview);
            previewGroup.Dock = DockStyle.Fill;
            previewGroup.Margin = new Padding(previewGroup.Margin.Left, previewGroup.Margin.Top, previewGroup.Margin.Right, DefaultMarginValue);

            var panel = VStack(_reportTitle, _reportDescription, previewGroup);
            panel.Dock = DockStyle.Fill;
            panel.RowStyles[0] = new RowStyle();
            panel.RowStyles[1] = new RowStyle();
            panel.RowStyles[2] = new RowStyle(SizeType.Percent, 100);
            return panel;
        }

        /// <summary>
        /// Recursive. An item with no name has its descriptors added directly at the current level,
        /// and its Children are not visited. A named item becomes a group node that holds its child
        /// groups first, then its own reports. For example, "Sales" with one child group and two
        /// descriptors becomes a node containing that group node followed by two report nodes.
        /// </summary>
        private void FillNodes(TreeNodeCollection reportTreeNodes, IList<SampleReportNode> nodeItems)
        {
            foreach (var nodeItem in nodeItems)
            {
                if (string.IsNullOrEmpty(nodeItem.Name))
                {
                    foreach (var sampleReportDescriptor in nodeItem.Descriptors)
                    {
                        var node = new SampleReportTreeNode(sampleReportDescriptor);
                        reportTreeNodes.Add(node);
                    }
                }
                else
                {
                    var nodeGroup = new TreeNode(nodeItem.Name);
                    FillNodes(nodeGroup.Nodes, nodeItem.Children);
                    reportTreeNodes.Add(nodeGroup);

                    foreach (var sampleReportDescriptor in nodeItem.Descriptors)
                    {
                        var node = new SampleReportTreeNode(sampleReportDescriptor);
                        nodeGroup.Nodes.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Only SampleReportTreeNode carries a report. Any other node, such as a group, resets the
        /// view model and the details panel.
        /// </summary>
        private void ReportTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node is SampleReportTreeNode node)
            {
                var reportNode = node.Data;

                SetInformationPanel(_layout);

                _sampleReportViewModel.SelectedReport = node.Data;
                _reportTitle.Text = reportNode.Name;
                _reportDescription.Text = reportNode.Description;

                UpdatedReportPreviewImage(reportNode);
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
        /// A missing thumbnail file leaves the preview blank. A file that exists but fails to load
        /// also ends as a blank preview, because the exception is swallowed.
        /// </summary>
        private void UpdatedReportPreviewImage(SampleReportDescriptor reportNode)
        {
            if (!File.Exists(reportNode.ThumbnailPath))
            {
                _reportPreview.Image = null;
                return;
            }

            Image image;

            try
            {
                image = GetPreviewImage(reportNode.ThumbnailPath);
            }
            catch
            {
                image = null;
            }

            _reportPreview.Image = image;
        }

        private Image GetPreviewImage(string thumbnailPath)
        {
            if (string.IsNullOrEmpty(thumbnailPath))
                return null;

            return Image.FromFile(thumbnailPath);
        }
    }
}
