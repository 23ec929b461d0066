/*
 * Shows a fixed-border modal dialog that hosts an AdvancedOptionsPanel bound to the given
 * AdvancedOptionsModel. A header sits above the panel, and the OK and Cancel buttons sit below a
 * one-pixel splitter. Cancel closes with no checks. OK first checks every key row against the
 * model, and if any row fails it lists those rows in an error dialog and keeps the form open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using ColumnStyle = System.Windows.Forms.ColumnStyle;
using RowStyle = System.Windows.Forms.RowStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AdvancedOptionsDialog : Form
	{
		private readonly AdvancedOptionsModel _viewModel;
		private readonly DesignControlFactory _ui;
		private Button _okButton;
		private Button _cancelButton;
		private TableLayoutPanel _buttonsPanel;
		private Panel _mainPanel;
		private IContainer components;

		public AdvancedOptionsDialog(AdvancedOptionsModel viewModel, DesignControlFactory ui)
		{
			_viewModel = viewModel;
			_ui = ui;
			InitializeComponent();

			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
			Name = "AdvancedOptionsForm";
			BackColor = _ui.Colors.Window;
			var panel = new TableLayoutPanel { RowCount = 2, ColumnCount = 1, Dock = DockStyle.Fill };
			panel.Padding = new Padding(0, 0, 0, 0);
			panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			// Main Horizontal line
			panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
			panel.RowStyles.Add(new RowStyle());

			var title = DesignControlFactory.Header(DataBindingWizardResources.AdvancedPropertyTitleCaption);
			var grid = new AdvancedOptionsPanel(_viewModel) { Dock = DockStyle.Fill };

			_mainPanel = DesignControlFactory.VStack(title, grid);
			_mainPanel.Padding = LayoutConstants.MainPanelPadding;

			panel.Controls.Add(_mainPanel, 0, 0);

			// Add CancelButton.
			_cancelButton = DesignControlFactory.Button(Resources.SmartPanels.Common.CancelButtonCaption);
			_cancelButton.Dock = DockStyle.Right;
			_cancelButton.DialogResult = DialogResult.Cancel;
			CancelButton = _cancelButton;
			// Add OkButton.
			_okButton = DesignControlFactory.Button(DataBindingWizardResources.OKCaption);
			_okButton.Dock = DockStyle.Right;
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Click += _okButton_Click;
			AcceptButton = _okButton;

			_buttonsPanel = new TableLayoutPanel { Height = 60, BackColor = DesignControlFactory.ButtonsPanelBackColor, Padding = LayoutConstants.ButtonPanelPadding, Dock = DockStyle.Bottom, Margin = Padding.Empty, BorderStyle = BorderStyle.None, RowCount = 1 };
			_buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			_buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnFill());
			_buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());
			_buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnGap());
			_buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());

			_buttonsPanel.Controls.Add(_okButton, 1, 0);
			_buttonsPanel.Controls.Add(_cancelButton, 3, 0);
			panel.Controls.Add(DesignControlFactory.HorizontalSplitter(), 0, 1);
			panel.Controls.Add(_buttonsPanel, 0, 2);

			// Form layout:
			DockPadding.All = 1;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.WindowsDefaultLocation;
			ShowInTaskbar = false;
			MinimumSize = DesignControlFactory.DefaultAdvancedSize with { Height = DesignControlFactory.DefaultAdvancedSize.Height + 60 };
			MaximizeBox = false;
			MinimizeBox = false;

			Controls.Add(panel);

			ResumeLayout(true);
		}

		private void _okButton_Click(object? sender, EventArgs e)
		{
			var invalids = string.Empty;
			foreach (var item in _viewModel.Keys)
			{
				// A row is skipped when its name and value are both empty, or when the model
				// accepts the pair and the item reports a valid name.
				if ((string.IsNullOrEmpty(item.Name) && string.IsNullOrEmpty(item.Value)) || (_viewModel.Validate(item.Name, item.Value) && item.IsValidName))
					continue;

				// Falls back to the value when the name is empty; failing rows "a" and "b" produce
				// the text "a, b".
				var name = string.IsNullOrEmpty(item.Name) ? item.Value : item.Name;
				invalids = string.IsNullOrEmpty(invalids) ? name : invalids + ", " + name;
			}

			if (!string.IsNullOrEmpty(invalids))
			{
				new ErrorDialog(DataBindingWizardResources.AdvancedPropertyTitleCaption, DataBindingWizardResources.Error_AdvancedOption, invalids) { StartPosition = FormStartPosition.CenterParent }.ShowDialog(this);
				// Resetting to None cancels the close that the OK button's DialogResult would
				// otherwise cause.
				DialogResult = DialogResult.None;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
