/*
 * Shows a header above a two-column page for choosing a sample report. On the left is a tree
 * filled recursively from the view model's report hierarchy. The right column holds either a
 * "select a report" label or an information panel with title, description and preview image.
 * Selecting a report node swaps in the panel and sets the view model's SelectedReport. Selecting a
 * group node swaps the label back and clears it. A double click or Enter calls ExecuteFinish. At
 * the tree's first and last nodes, Tab and Shift+Tab move focus out of the tree to the next
 * control or to the buttons panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SampleReportPage : PanelBase
    {
        #region Fields

        private SampleReportsViewModel _sampleReportViewModel;
        private SampleReportTree _reportTree;
        private Label _reportTitle;
        private TextBox _reportDescription;
        private PictureBox _reportPreview;
        private TableLayoutPanel _layout;
        private TableLayoutPanel _buttonsPanel;
        private TableLayoutPanel _infoPanel;
        private Label _selectReportLabel;

        #endregion

        #region Ctor 

        /// <summary>
        /// viewModel must not be null; the tree is built and filled in InitializeComponent before
        /// its events are hooked up.
        /// </summary>
        public SampleReportPage(SampleReportsViewModel viewModel, ControlFactory ctx, TableLayoutPanel buttonsPanel)
            : base(ctx)
        {
            _buttonsPanel = buttonsPanel;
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
        ///  Returns the last control on Buttons Panel, which is Focusable.
        /// </summary>
        private Control FindFocusControl()
        {
            // Walks the buttons panel from its last control downward and returns the first one
            // that is a tab stop, visible and enabled; returns null if there is no panel or no
            // match.
            if (_buttonsPanel?.Controls == null)
            {
                return null;
            }
            for (int i = _buttonsPanel.Controls.Count - 1; i > 0; i--)
            {
                Control control = _buttonsPanel.Controls[i];
                if (control != null && control.TabStop && control.Visible && control.Enabled)
                {
                    return control;
                }
            }
            return null;
        }

        private void ReportTree_OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Also works with a single node, where both flags are true: Tab leaves forward and
            // Shift+Tab jumps to the buttons.
            bool isFirstNode = _reportTree.IsFirstNode();
            bool isLastNode = _reportTree.IsLastNode();
            // Tab on a middle node is left to SampleReportTree.ProcessDialogKey, which moves the
            // selection between nodes.
            if (e.KeyCode == Keys.Tab && !isFirstNode && !isLastNode)
                return;

            if (e.KeyCode == Keys.Tab && e.Modifiers == Keys.Shift &&
                _reportTree.SelectedNode != null)
            {
                if (isFirstNode)
                {
                    // Shift+Tab from the first node wraps back to the last usable button instead
                    // of cycling inside the tree.
                    var control = FindFocusControl();
                    if (control != null)
                    {
                        control.Focus();
                        e.IsInputKey = true;
                    }
                }
            }
            else if (e.KeyCode == Keys.Tab && e.Modifiers != Keys.Shift &&
                     _reportTree.SelectedNode != null)
            {
                if (isLastNode)
                {
                    // Tab from the last node moves focus forward to the next tab stop after the
                    // tree, wrapping if needed.
                    this.SelectNextControl(_reportTree, true, true, true, true);
                    e.IsInputKey = true;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Enter finishes the wizard whether or not a report node is selected.
                _sampleReportViewModel.ExecuteFinish();
                e.IsInputKey = true;
            }
        }

        private void ReportTree_OnNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _sampleReportViewModel.ExecuteFinish();
        }

        #endregion

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            _layout = CreateLayout();
            Controls.Add(
                ControlFactory.VStack(
                    ControlFactory.Header(DataBindingWizardResources.SelectSampleReportTitle),
                    _layout
                )
            );
            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            _reportTree = CreateReportTree();
            _reportTitle = CreateHeader();
            _reportDescription = CreateDescriptionTextBox();
            _reportPreview = CreatePreview();
            _selectReportLabel = CreateSelectReportLabel();
            // The right cell starts with the select-report label; SetSelectReportLabel then
            // confirms that state.
            var layout = ControlFactory.DefaultTableLayout(rowCount: 2, () => ControlFactory.DefaultRowStyle,
                columns =>
                    {
                        columns.Add(ControlFactory.ColumnPercent(51));
                        columns.Add(ControlFactory.ColumnPercent(49));
                    },
                (_reportTree, column: 0, row: 0),
                (_selectReportLabel, column: 1, row: 0));
            layout.Controls.Add(_reportTree, 0, 0);
            SetSelectReportLabel(layout);
            return layout;
        }

        /// <summary>
        /// Creates report name header
        /// </summary>
        private Label CreateHeader()
        {
            // Only the top padding changes, set to the default margin, so the title sits apart
            // from the cell's top edge.
            var h = ControlFactory.Header(string.Empty);
            h.Padding = new Padding(h.Padding.Left, ControlFactory.DefaultMarginValue, h.Padding.Right, h.Padding.Bottom);
            return h;
        }

        /// <summary>
        /// Creates report information text description.
        /// </summary>
        private TextBox CreateDescriptionTextBox()
        {
            return ControlFactory.TextBox(txt =>
            {
                txt.ReadOnly = true;
                txt.Dock = DockStyle.Fill;
                txt.Height = 100;
                txt.WordWrap = true;
                txt.BackColor = Color.White;
                txt.Margin = new Padding(txt.Margin.Left, txt.Margin.Top, txt.Margin.Right, ControlFactory.DefaultMargin.Bottom);
                // Follows the tree's TabIndex 1 in tab order.
                txt.TabIndex = 2;
            }, multiline: true);
        }

        /// <summary>
        /// Creates report preview image.
        /// </summary>
        private PictureBox CreatePreview()
        {
            var preview = ControlFactory.PictureBox();
            preview.BackColor = DesignMetrics.DefaultPreviewBackgroundColor;
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            return preview;
        }

        /// <summary>
        /// Creates report tree view control, add fills it with corresponded nodes.
        /// </summary>
        private SampleReportTree CreateReportTree()
        {
            var reportTree = new SampleReportTree
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(ControlFactory.DefaultMarginValue, ControlFactory.DefaultMarginValue, ControlFactory.DefaultMargin.Bottom, 1),
                Name = "DefaultFocus",
                TabStop = true,
                TabIndex = 1
            };
            FillNodes(reportTree.Nodes, _sampleReportViewModel.SampleReportsTree);
            return reportTree;
        }

        /// <summary>
        /// Sets up "Select Report" label.
        /// </summary>
        private void SetSelectReportLabel(TableLayoutPanel layout)
        {
            // Swaps the right cell back to the label, recreating it only if it is missing.
            layout.Controls.Remove(_infoPanel);
            if (_selectReportLabel == null)
                _selectReportLabel = CreateSelectReportLabel();
            layout.Controls.Add(_selectReportLabel, column: 1, row: 0);
        }

        /// <summary>
        /// Sets up information panel.
        /// </summary>
        private void SetInformationPanel(TableLayoutPanel layout)
        {
            // Swaps the right cell to the information panel, which is built on first use and
            // reused on later selections.
            layout.Controls.Remove(_selectReportLabel);
            if (_infoPanel == null)
                _infoPanel = CreateInformationPanel();
            layout.Controls.Add(_infoPanel, column: 1, row: 0);
        }

        /// <summary>
        /// Creates "Select Report" label.
        /// </summary>
        private Label CreateSelectReportLabel()
        {
            var selectReportLabel = ControlFactory.Header(DataBindingWizardResources.SampleReportSelectReportLabel);
            selectReportLabel.Dock = DockStyle.Fill;
            selectReportLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            return selectReportLabel;
        }

        /// <summary>
        /// Creates information panel with report header, description, and preview.
        /// </summary>
        private TableLayoutPanel CreateInformationPanel()
        {
            var group = ControlFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _reportPreview);
            group.Dock = DockStyle.Fill;
            group.Margin = new Padding(group.Margin.Left, group.Margin.Top, group.Margin.Right, ControlFactory.DefaultMarginValue);
            var layout = ControlFactory.VStack(_reportTitle, _reportDescription, group);
            layout.Dock = DockStyle.Fill;
            // Title and description rows size to their content, and the preview group gets all
            // remaining height.
            layout.RowStyles[0] = new RowStyle();
            layout.RowStyles[1] = new RowStyle();
            layout.RowStyles[2] = new RowStyle(SizeType.Percent, 100);
            return layout;
        }

        /// <summary>
        /// Entries with an empty name are flattened into the current level, and only their
        /// descriptors are added. A named entry becomes a group node whose child groups come first
        /// and its own reports after them. For example, "Basic" with child group "Charts" and
        /// report X yields Basic → Charts, then X.
        /// </summary>
        private void FillNodes(TreeNodeCollection nodes, IList<SampleReportNode2> sampleReports)
        {
            foreach (SampleReportNode2 item in sampleReports)
            {
                if (string.IsNullOrEmpty(item.Name))
                {
                    foreach (SampleReportDescriptor descriptor in item.Descriptors)
                    {
                        nodes.Add(new SampleReportNode(descriptor));
                    }
                    continue;
                }
                var groupNode = new TreeNode(item.Name);
                FillNodes(groupNode.Nodes, item.Children);
                nodes.Add(groupNode);
                foreach (SampleReportDescriptor descriptor in item.Descriptors)
                {
                    groupNode.Nodes.Add(new SampleReportNode(descriptor));
                }
            }
        }

        private void ReportTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only report leaves carry a descriptor; selecting a group node falls to the else
            // branch and clears both the selection and the details.
            if (e.Node is SampleReportNode node)
            {
                var desc = node.Data;
                SetInformationPanel(_layout);
                _sampleReportViewModel.SelectedReport = node.Data;

                _reportTitle.Text = desc.Name;
                _reportDescription.Text = desc.Description;

                UpdatedReportPreviewImage(desc);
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

        private void UpdatedReportPreviewImage(SampleReportDescriptor desc)
        {
            // A missing file, including a null or empty path, just leaves the preview blank.
            if (!System.IO.File.Exists(desc.ThumbnailPath))
            {
                _reportPreview.Image = null;
            }
            else
            {
                Image image;

                // Any failure while loading the image is swallowed, so a broken thumbnail shows as
                // no preview instead of an error.
                try
                {
                    image = GetPreviewImage(desc.ThumbnailPath);
                }
                catch
                {
                    image = null;
                }

                _reportPreview.Image = image;
            }
        }

        private Image GetPreviewImage(string thumnailFileName)
        {
            // Guards callers that skip the existence check.
            if (string.IsNullOrEmpty(thumnailFileName))
                return null;
            return Image.FromFile(thumnailFileName);
        }
    }
}
