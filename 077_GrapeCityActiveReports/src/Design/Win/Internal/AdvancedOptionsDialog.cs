/*
 * Shows a modal dialog with a header and the key/value grid from AdvancedOptionsPanel, then a
 * splitter and an OK/Cancel bar. The dialog and the grid share the same AdvancedOptionsModel, so
 * grid edits go straight into the model. Pressing OK checks every key; if any fail, it lists them
 * in an error dialog and keeps this dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class AdvancedOptionsDialog : Form
  {
    private readonly AdvancedOptionsModel _viewModel;
    private readonly ControlFactory _ui;
    private Button _okButton;
    private Button _cancelButton;
    private TableLayoutPanel _buttonsPanel;
    private Panel _mainPanel;
    private IContainer components;

    public AdvancedOptionsDialog(AdvancedOptionsModel viewModel, ControlFactory ui)
    {
      this._viewModel = viewModel;
      this._ui = ui;
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new SizeF(96f, 96f);
      Name = "AdvancedOptionsForm";
      BackColor = _ui.Colors.Window;
      TableLayoutPanel tableLayoutPanel = new TableLayoutPanel()
      {
        RowCount = 2,
        ColumnCount = 1,
        Dock = DockStyle.Fill
      };
      tableLayoutPanel.Padding = new Padding(0, 0, 0, 0);
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 1f));
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      Label label = ControlFactory.Header(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AdvancedPropertyTitleCaption);
      AdvancedOptionsPanel optionsPanel = new AdvancedOptionsPanel(this._viewModel)
      {
        Dock = DockStyle.Fill
      };
      this._mainPanel = ControlFactory.VStack((Control) label, (Control) optionsPanel);
      this._mainPanel.Padding = DesignMetrics.MainPanelPadding;
      tableLayoutPanel.Controls.Add((Control) this._mainPanel, 0, 0);
      this._cancelButton = ControlFactory.Button(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.CancelButtonCaption);
      this._cancelButton.Dock = DockStyle.Right;
      this._cancelButton.DialogResult = DialogResult.Cancel;
      this.CancelButton = (IButtonControl) this._cancelButton;
      this._okButton = ControlFactory.Button(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.OKCaption);
      this._okButton.Dock = DockStyle.Right;
      this._okButton.DialogResult = DialogResult.OK;
      this._okButton.Click += new EventHandler(this._okButton_Click);
      this.AcceptButton = (IButtonControl) this._okButton;
      this._buttonsPanel = new TableLayoutPanel()
      {
        Height = 60,
        BackColor = ControlFactory.ButtonsPanelBackColor,
        Padding = DesignMetrics.ButtonPanelPadding,
        Dock = DockStyle.Bottom,
        Margin = Padding.Empty,
        BorderStyle = BorderStyle.None,
        RowCount = 1,
        RowStyles = {
          new RowStyle(SizeType.Percent, 100f)
        },
        ColumnStyles = {
          ControlFactory.ColumnFill(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnGap(),
          ControlFactory.ColumnAuto()
        }
      };
      this._buttonsPanel.Controls.Add((Control) this._okButton, 1, 0);
      this._buttonsPanel.Controls.Add((Control) this._cancelButton, 3, 0);
      tableLayoutPanel.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 1);
      tableLayoutPanel.Controls.Add((Control) this._buttonsPanel, 0, 2);
      this.DockPadding.All = 1;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.WindowsDefaultLocation;
      this.ShowInTaskbar = false;
      this.MinimumSize = new Size(ControlFactory.DefaultAdvancedSize.Width, ControlFactory.DefaultAdvancedSize.Height + 60);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Controls.Add((Control) tableLayoutPanel);
      this.ResumeLayout(true);
    }

    private void _okButton_Click(object sender, EventArgs args)
    {
      string str = string.Empty;
      foreach (KeyValueItem key in (IEnumerable<KeyValueItem>) this._viewModel.Keys)
      {
        // A row is reported unless it is fully blank or passes both the model's Validate and
        // IsValidName. Example: if keys "a" and "b" fail and a third row is blank, the text is "a,
        // b".
        if (!(string.IsNullOrEmpty(key.Name) && string.IsNullOrEmpty(key.Value) || this._viewModel.Validate(key.Name, key.Value) && key.IsValidName))
        {
          // The error text uses the name, and falls back to the value only when the name is null or empty.
          string paramValue = string.IsNullOrEmpty(key.Name) ? key.Value : key.Name;
          str = string.IsNullOrEmpty(str) ? paramValue : str + ", " + paramValue;
        }
      }
      if (string.IsNullOrEmpty(str))
        return;
      new ErrorDialog(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AdvancedPropertyTitleCaption, GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.Error_AdvancedOption, str)
      {
        StartPosition = FormStartPosition.CenterParent
      }.ShowDialog((IWin32Window) this);
      // The OK button has already set the form's DialogResult to OK, so resetting it to None here
      // keeps the dialog open for correction.
      this.DialogResult = DialogResult.None;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }
  }
}
