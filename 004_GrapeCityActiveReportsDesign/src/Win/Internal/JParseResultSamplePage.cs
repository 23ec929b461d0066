/*
 * Two wizard pages built from DesignControlFactory layouts. SampleReportStep fills a tree from the
 * selector's SampleReportsTree and writes the chosen descriptor back to the selector's
 * SelectedReport. Once a report is picked, the right column swaps from a prompt label to a panel
 * with title, description and thumbnail. Double-click or Enter calls ExecuteFinish, and Tab on the
 * first or last node moves focus out of the tree. ConnectionStringChooser<T> switches between a
 * named connection string from configuration and a caller-supplied data source editor through
 * bindings to the page view model. The name "DefaultFocus" marks the control that should take
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ConnectionSourceModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IConnectionViewModel;

	internal class SampleReportStep : BindableControl
	{
		private SampleReportSelector _sampleReportViewModel;

		private SampleReportTree _reportTree;
		private Label _reportTitle;
		private TextBox _reportDescription;
		private PictureBox _reportPreview;
		private TableLayoutPanel _layout;
		/// <summary>
		/// Supplied by the caller and only read by FindFocusControl to find the Shift+Tab target.
		/// </summary>
		TableLayoutPanel _buttonsPanel;
		private TableLayoutPanel _infoPanel;
		private Label _selectReportLabel;

		public SampleReportStep(SampleReportSelector viewModel, DesignControlFactory ui, TableLayoutPanel buttonsPanel)
			: base(ui)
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
		/// Scans children from the last index down to index 1, so child 0 is never returned; the
		/// result is the last child that is a visible, enabled tab stop. Example: with three
		/// children where index 2 is disabled, index 1 is returned.
		/// </summary>
		private Control FindFocusControl()
		{
			if (_buttonsPanel?.Controls == null) return null;
			for (var i = _buttonsPanel.Controls.Count - 1; i > 0; i--)
			{
				var control = _buttonsPanel.Controls[i];
				if (control != null && control.TabStop && control.Visible && control.Enabled)
				{
					return control;
				}
			}
			return null;
		}


		/// <summary>
		/// Tab on a middle node returns at once so the tree handles it itself. Shift+Tab on a
		/// selected first node jumps to a button, plain Tab on a selected last node goes to the
		/// next control, and Enter finishes whether or not a report is selected.
		/// </summary>
		private void ReportTree_OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			bool isFirstNode = _reportTree.IsFirstNode();
			bool isLastNode = _reportTree.IsLastNode();
			if (e.KeyCode == Keys.Tab)
			{
				if (!isFirstNode && !isLastNode)
				{
					return;
				}
			}
			// Modifiers must equal Shift exactly, so Ctrl+Shift+Tab falls through to the other
			// checks.
			if (e.KeyCode == Keys.Tab && e.Modifiers == Keys.Shift && _reportTree.SelectedNode != null && isFirstNode)
			{
				var control = FindFocusControl();
				if (control != null) { control.Focus(); e.IsInputKey = true; }
				return;
			}
			if (e.KeyCode == Keys.Tab && e.Modifiers != Keys.Shift && _reportTree.SelectedNode != null && isLastNode)
			{
				SelectNextControl(_reportTree, true, true, true, true);
				e.IsInputKey = true;
				return;
			}
			if (e.KeyCode == Keys.Return)
			{
				_sampleReportViewModel.ExecuteFinish();
				e.IsInputKey = true;
			}
		}

		private void ReportTree_OnNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			_sampleReportViewModel.ExecuteFinish();
		}

		void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96, 96);

			_layout = CreateLayout();

			Controls.Add(
				DesignControlFactory.VStack(
					DesignControlFactory.Header(DataBindingWizardResources.SelectSampleReportTitle),
					_layout
					));

			ResumeLayout(true);
		}


		/// <summary>
		/// The tree and prompt label must exist before the layout is built because it places them.
		/// The info panel is not created here; SetInformationPanel builds it on the first report
		/// selection.
		/// </summary>
		private TableLayoutPanel CreateLayout()
		{
			_reportTree = CreateReportTree();
			_reportTitle = CreateHeader();
			_reportDescription = CreateDescriptionTextBox();
			_reportPreview = CreatePreview();
			_selectReportLabel = CreateSelectReportLabel();

			var layout = DesignControlFactory.DefaultTableLayout(
				2,
				i => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(51));
					columnStyles.Add(DesignControlFactory.ColumnPercent(49));
				},
				(_reportTree, 0, 0),
				(_selectReportLabel, 1, 0)
				);
			layout.Controls.Add(_reportTree, 0, 0);
			SetSelectReportLabel(layout);

			return layout;
		}


		private Label CreateHeader()
		{
			var header = DesignControlFactory.Header(string.Empty);
			header.Padding = new Padding(header.Padding.Left, DesignControlFactory.DefaultMarginValue, header.Padding.Right, header.Padding.Bottom);
			return header;
		}

		private TextBox CreateDescriptionTextBox()
		{
			return DesignControlFactory.TextBox(
				tb =>
				{
					tb.ReadOnly = true;
					tb.Dock = DockStyle.Fill;
					tb.Height = 100;
					tb.WordWrap = true;
					tb.BackColor = Color.White;
					tb.Margin = new Padding(tb.Margin.Left, tb.Margin.Top, tb.Margin.Right, DesignControlFactory.DefaultMargin.Bottom);
					tb.TabIndex = 2;
				});
		}

		private PictureBox CreatePreview()
		{
			var previewBox = DesignControlFactory.PictureBox();
			previewBox.BackColor = LayoutConstants.DefaultPreviewBackgroundColor;
			previewBox.SizeMode = PictureBoxSizeMode.Zoom;
			return previewBox;
		}

		private SampleReportTree CreateReportTree()
		{
			// The "DefaultFocus" name is the same marker that ConnectionStringChooser looks for
			// when choosing a focus target.
			SampleReportTree reportTree = new SampleReportTree { Dock = DockStyle.Fill, Margin = new Padding(DesignControlFactory.DefaultMarginValue, DesignControlFactory.DefaultMarginValue, DesignControlFactory.DefaultMargin.Bottom, 1), Name = "DefaultFocus", TabStop = true, TabIndex = 1 };

			FillNodes(reportTree.Nodes, _sampleReportViewModel.SampleReportsTree);

			return reportTree;
		}

		/// <summary>
		/// This and SetInformationPanel swap what sits in cell (1,0), each removing the other's
		/// control before adding its own so the cell holds one at a time.
		/// </summary>
		private void SetSelectReportLabel(TableLayoutPanel layout)
		{
			layout.Controls.Remove(_infoPanel);
			if (_selectReportLabel == null) _selectReportLabel = CreateSelectReportLabel();
			layout.Controls.Add(_selectReportLabel, 1, 0);
		}


		private void SetInformationPanel(TableLayoutPanel layout)
		{
			layout.Controls.Remove(_selectReportLabel);
			if (_infoPanel == null) _infoPanel = CreateInformationPanel();
			layout.Controls.Add(_infoPanel, 1, 0);
		}

		private Label CreateSelectReportLabel()
		{
			var label = DesignControlFactory.Header(DataBindingWizardResources.SampleReportSelectReportLabel);
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			return label;
		}


		/// <summary>
		/// The preview group reuses _reportPreview, and the title and description come from
		/// CreateLayout, so this must run after CreateLayout.
		/// </summary>
		private TableLayoutPanel CreateInformationPanel()
		{
			var previewGroup = DesignControlFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _reportPreview);
			previewGroup.Dock = DockStyle.Fill;
			previewGroup.Margin = new Padding(previewGroup.Margin.Left, previewGroup.Margin.Top, previewGroup.Margin.Right, DesignControlFactory.DefaultMarginValue);

			var infoPanel = DesignControlFactory.VStack(_reportTitle, _reportDescription, previewGroup);
			infoPanel.Dock = DockStyle.Fill;

			// The title and description rows get default (auto-size) styles and the preview group
			// row takes all remaining height.
			infoPanel.RowStyles[0] = new RowStyle();
			infoPanel.RowStyles[1] = new RowStyle();
			infoPanel.RowStyles[2] = new RowStyle(SizeType.Percent, 100);
			return infoPanel;
		}

		/// <summary>
		/// Recursive. An entry with an empty name is not shown as a folder: its descriptors are
		/// added directly at the current level and its Children are not visited. A named entry
		/// becomes a folder node whose child folders are filled first and whose descriptors follow
		/// them. Example: an unnamed root with two descriptors yields two top-level leaves.
		/// </summary>
		private void FillNodes(TreeNodeCollection reportTreeNodes, IList<SampleReportNode> nodeItems)
		{
			foreach (var nodeItem in nodeItems)
			{
				if (string.IsNullOrEmpty(nodeItem.Name))
				{
					foreach (var reportNode in nodeItem.Descriptors)
					{
						var reportNodeItem = new SampleReportTreeNode(reportNode);
						reportTreeNodes.Add(reportNodeItem);
					}
					continue;
				}

				var node = new TreeNode(nodeItem.Name);
				FillNodes(node.Nodes, nodeItem.Children);
				reportTreeNodes.Add(node);

				foreach (var reportNode in nodeItem.Descriptors)
				{
					var reportNodeItem = new SampleReportTreeNode(reportNode);
					node.Nodes.Add(reportNodeItem);
				}
			}
		}

		/// <summary>
		/// Only leaf nodes carry a report; selecting a folder clears the selection, text and image
		/// and brings back the prompt label.
		/// </summary>
		private void ReportTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node is SampleReportTreeNode reportTreeViewItem)
			{
				var reportData = reportTreeViewItem.Data;
				SetInformationPanel(_layout);

				_sampleReportViewModel.SelectedReport = reportTreeViewItem.Data;
				_reportTitle.Text = reportData.Name;
				_reportDescription.Text = reportData.Description;

				UpdatedReportPreviewImage(reportData);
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
		/// Updates preview image.
		/// </summary>
		/// <param name="reportNode">Report tree node.</param>
		private void UpdatedReportPreviewImage(SampleReportDescriptor reportNode)
		{
			// A missing thumbnail file, or any exception while loading it, leaves the preview
			// empty rather than failing the selection.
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
			// Empty paths return null before Image.FromFile is called.
			if (string.IsNullOrEmpty(thumbnailPath)) return null;
			return Image.FromFile(thumbnailPath);
		}

	}


	/// <summary>
	/// T is limited to connection view models so the page view model can offer their connection
	/// strings.
	/// </summary>
	internal class ConnectionStringChooser<T> : BindableControl where T : ConnectionSourceModel
	{
		private RadioButton _configBtn, _manualBtn;
		private ComboBox _connectionStringNames;
		private readonly Control _dataSourceEditor;
		private readonly GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SelectConnectionPageViewModel<T> _viewModel;
		private readonly string _title;
		private GroupBox _choiceGroup;

		public ConnectionStringChooser(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SelectConnectionPageViewModel<T> model, DesignControlFactory ui, string title, Control dataSourceControl)
			: base(ui)
		{
			_viewModel = model;
			_title = title;
			_dataSourceEditor = dataSourceControl;
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96, 96);

			var configTable = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.Column(156), DesignControlFactory.ColumnPercent(100) },
					new Control[] { _configBtn = DesignControlFactory.RadioButton(DataBindingWizardResources.FromConfigText) },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.SelectConnectionString), _connectionStringNames = DesignControlFactory.ComboBox(false, false) },
					new Control[] { _manualBtn = DesignControlFactory.RadioButton(DataBindingWizardResources.FromManualText) });

			configTable.SetColumnSpan(_configBtn, 2);
			configTable.SetColumnSpan(_manualBtn, 2);

			_configBtn.CheckedChanged += _configBtn_CheckedChanged;
			_manualBtn.CheckedChanged += _configBtn_CheckedChanged;

			_dataSourceEditor.Dock = DockStyle.Fill;
			_dataSourceEditor.Margin = Padding.Empty;
			_dataSourceEditor.Padding = Padding.Empty;

			Controls.Add(
				DesignControlFactory.VStack(
					DesignControlFactory.Header(_title),
					_choiceGroup = DesignControlFactory.Group("", configTable),
					_dataSourceEditor
					));

			if (_viewModel.IsConnectionStringFromConfig)
			{
				SetControlNameToFocused(_configBtn);
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// Both radio buttons share this handler. WinForms turns off TabStop on unchecked radio
		/// siblings, so both are reset to keep each reachable by Tab.
		/// </summary>
		private void _configBtn_CheckedChanged(object sender, EventArgs e)
		{
			_configBtn.TabStop = true;
			_manualBtn.TabStop = true;
		}

		/// <summary>
		/// Only renames the control. Callers clear the other radio's name so only one carries the
		/// marker.
		/// </summary>
		private void SetControlNameToFocused(Control control)
		{
			if (control == null) return;
			control.Name = "DefaultFocus";
		}

		/// <summary>
		/// Clears earlier bindings before adding new ones. The choice group is shown only when
		/// settings allow config strings, and the editor is hidden in config mode.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();

			_choiceGroup.Visible = _viewModel.SettingsAllowsStringsFromConfig;
			_dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;

			// A null ConnectionStrings list becomes an empty array. Names are sorted before being
			// added to the combo box.
			string[] connectionStringNames = _viewModel.ConnectionStrings?.Select(cs => cs.Name).ToArray() ?? new string[0];
			Array.Sort(connectionStringNames);
			_connectionStringNames.Items.AddRange(connectionStringNames);

			AddBindings(
			_configBtn.Bind(_viewModel.SelectExist),
			_configBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (rbtn, st) =>
							 {
								 // Moves the focus marker to the config radio only when config
								 // mode is active and allowed.
								 if (_viewModel.IsConnectionStringFromConfig == true && _viewModel.SettingsAllowsStringsFromConfig == true)
								 {
									 SetControlNameToFocused(_configBtn);
									 _manualBtn.Name = string.Empty;
								 }

								 rbtn.Checked = _viewModel.IsConnectionStringFromConfig;
							 }),

			_manualBtn.Bind(_viewModel.SelectManually),
					  _manualBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (rbtn, st) =>
										{
											// Mirror of the config radio's binding: the manual
											// radio takes the marker when manual mode is active
											// and config strings are allowed.
											if (_viewModel.IsConnectionStringFromConfig == false && _viewModel.SettingsAllowsStringsFromConfig == true)
											{
												SetControlNameToFocused(_manualBtn);
												_configBtn.Name = string.Empty;
											}

											rbtn.Checked = !_viewModel.IsConnectionStringFromConfig;
										}),

					  _connectionStringNames.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (combo, st) =>
											 {
												 // The name list can only be changed while config
												 // mode is selected.
												 combo.Enabled = _viewModel.IsConnectionStringFromConfig;
											 }),

					  _connectionStringNames.TwoWayBind(_viewModel, m => m.ConnectionName, (m, s) => m.ConnectionName = s, new ComboBoxTextAdapter(_connectionStringNames)),

					  _viewModel.Listen(x => x.IsConnectionStringFromConfig, b =>
					  {
						  // Searches the editor's whole control tree for the first "DefaultFocus"
						  // child and selects it when the editor becomes visible.
						  _dataSourceEditor.Visible = !b.IsConnectionStringFromConfig;
						  _dataSourceEditor.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
					  }));
		}
	}
}
