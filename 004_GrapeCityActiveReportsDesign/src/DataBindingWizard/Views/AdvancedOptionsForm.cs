/*
 * Shows the advanced connection-string key grid in a fixed-size dialog with OK and Cancel buttons
 * below a one-pixel splitter. The constructor stores the view model and UI factory, and then
 * InitializeComponent builds the layout from them. When OK is clicked, each non-blank key is
 * checked through the view model. Any failures are listed in an error dialog, and the form stays
 * open.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class AdvancedOptionsForm : Form
	{
		#region Non-Public

		readonly ConnectionStringKeysViewModel _viewModel;

		readonly DataWizardUiFactory _ui;

		#endregion

		#region Designer Fields

		private Button _okButton;
		private Button _cancelButton;

		private TableLayoutPanel _buttonsPanel;
		private Panel _mainPanel;
		private System.ComponentModel.IContainer components;

		#endregion

		public AdvancedOptionsForm(
			ConnectionStringKeysViewModel viewModel,
			DataWizardUiFactory ui)
		{
			// Both fields must be set before InitializeComponent, because it reads
			// _ui.Colors.Window and passes _viewModel to AdvancedOptionsPanel. Calling it first
			// would hit null fields.
			_viewModel = viewModel;
			_ui = ui;
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		#region Designer generated code	
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.Name = "AdvancedOptionsForm";
			this.BackColor = _ui.Colors.Window;

			var container = new TableLayoutPanel
			{
				RowCount = 2, ColumnCount = 1, Dock = DockStyle.Fill,
			};

			container.Padding = new Padding(0, 0, 0, 0);
			container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			container.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			container.RowStyles.Add(new RowStyle(SizeType.Absolute, 1)); //splitter
			container.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			var titleLabel = DataWizardUiFactory.Header(
				DataBindingWizardResources.AdvancedPropertyTitleCaption);
			var data = new AdvancedOptionsPanel(_viewModel) { Dock = DockStyle.Fill, };
			_mainPanel = DataWizardUiFactory.VStack(titleLabel, data);
			_mainPanel.Padding = ViewSettings.MainPanelPadding;
			container.Controls.Add(_mainPanel, 0, 0);

			_cancelButton = DataWizardUiFactory.Button(ActiveReports.Design.Resources.SmartPanels.Common.CancelButtonCaption);
			_cancelButton.Dock = DockStyle.Right;
			_cancelButton.DialogResult = DialogResult.Cancel;
			CancelButton = _cancelButton;

			_okButton = DataWizardUiFactory.Button(DataBindingWizardResources.OKCaption);
			_okButton.Dock = DockStyle.Right;
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Click += _okButton_Click;
			AcceptButton = _okButton;

			_buttonsPanel = new TableLayoutPanel
			{
				Height = 60,
				BackColor = DataWizardUiFactory.ButtonsPanelBackColor,
				Padding = ViewSettings.ButtonPanelPadding,
				Dock = DockStyle.Bottom,
				Margin = Padding.Empty,
				BorderStyle = BorderStyle.None,
				RowCount = 1,
				RowStyles =
				{
					new RowStyle(SizeType.Percent, 100),
				},
				ColumnStyles =
				{
					DataWizardUiFactory.ColumnFill(),
					DataWizardUiFactory.ColumnAuto(),
					DataWizardUiFactory.ColumnGap(),
					DataWizardUiFactory.ColumnAuto(),
				}
			};
			_buttonsPanel.Controls.Add(_okButton, 1, 0);
			_buttonsPanel.Controls.Add(_cancelButton, 3, 0);

			container.Controls.Add(DataWizardUiFactory.HorizontalSplitter(), 0, 1);
			container.Controls.Add(_buttonsPanel, 0, 2);

			this.DockPadding.All = 1;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.WindowsDefaultLocation;
			ShowInTaskbar = false;
			MinimumSize = new Size(
				DataWizardUiFactory.DefaultAdvancedSize.Width,
				DataWizardUiFactory.DefaultAdvancedSize.Height + 60);
			MaximizeBox = false;
			MinimizeBox = false;
			Controls.Add(container);
			ResumeLayout(true);
		}

		/// <summary>
		/// Rows whose name and value are both empty are skipped, which includes the blank row the
		/// panel keeps at the end. A row fails when Validate rejects its name and value or when
		/// IsValidName is false. For example, a failing key "Timeout" and a nameless row with value
		/// "x" produce "Timeout, x".
		/// </summary>
		private void _okButton_Click(object sender, EventArgs e)
		{
			var invalidKeys = string.Empty;
			foreach (var keyVM in _viewModel.Keys)
			{
				if (!string.IsNullOrEmpty(keyVM.Name) || !string.IsNullOrEmpty(keyVM.Value))
				{
					bool isValid = _viewModel.Validate(keyVM.Name, keyVM.Value);

					if (!isValid || !keyVM.IsValidName)
					{
						// A key with a null or empty name is listed by its value.
						var key = string.IsNullOrEmpty(keyVM.Name) ? keyVM.Value : keyVM.Name;
						invalidKeys = string.IsNullOrEmpty(invalidKeys) ? key : invalidKeys + ", " + key;
					}
				}
			}
			if (!string.IsNullOrEmpty(invalidKeys))
			{
				new ErrorForm(DataBindingWizardResources.AdvancedPropertyTitleCaption, 
					DataBindingWizardResources.Error_AdvancedOption, 
					invalidKeys) { StartPosition = FormStartPosition.CenterParent }.ShowDialog(this);
				// The OK button's DialogResult would otherwise close the form. Resetting it to
				// None keeps the dialog open so the keys can be corrected.
				DialogResult = DialogResult.None;
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
