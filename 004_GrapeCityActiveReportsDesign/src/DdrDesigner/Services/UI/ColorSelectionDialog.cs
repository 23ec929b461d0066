/*
 * Modal dialog that shows a color drop-down and returns the picked color through Color. Picking a
 * color closes it with OK unless the drop-down reports the Other choice; Cancel or Escape leaves
 * Color at its starting value.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
  using GrapeCity.ActiveReports.Rdl.Themes;
  using GrapeCity.ActiveReports.Design.Resources;

  internal partial class ColorSelectionDialog : Form
  {

    /// <summary>
    /// The service provider and start color must be stored before InitializeComponent, which reads
    /// both to build the theme-aware drop-down.
    /// </summary>
    internal ColorSelectionDialog(Color uiColor, IServiceProvider sp)
    {
      // initialize design services
      serviceProvider = sp;
      color = uiColor;
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.panel1 = new PanelEx();

      var theme = this.serviceProvider.GetService(typeof(ITheme)) as ITheme;
      this.colorPanel = new Tools.ColorDropDown(theme, this.color, this.serviceProvider, true, false, false);
      this.btnCancel = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(this.serviceProvider, null);
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.btnCancel);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel1.Location = new System.Drawing.Point(0, 226);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(214, 40);
      this.panel1.TabIndex = 0;
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(120, 9);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(80, 23);
      this.btnCancel.TabIndex = 1;
      this.btnCancel.Text = CommonResources.ColorDialogButtonCancel;
      // 
      // colorPanel
      // 
      this.colorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.colorPanel.SelectedColorChanged += new System.EventHandler(this.OnSelectedColorChanged);
      // 
      // ColorSelectionDialog
      // 
      this.CancelButton = this.btnCancel;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(214, panel1.Height + colorPanel.Height);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.colorPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ColorSelectionDialog";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = CommonResources.ColorDialogTitle;
      this.TopMost = true;
      this.panel1.ResumeLayout(false);
      this.colorPanel.BringToFront();
      this.Width = 208;
      this.ResumeLayout(false);
    }

    internal Color Color
    {
      get
      {
        return this.color;
      }
    }

    private void OnSelectedColorChanged(object sender, EventArgs e)
    {
      // The Other choice keeps the dialog open without changing the color.
      if (this.colorPanel.UserChoice == UserChoice.Other)
      {
        return;
      }

      this.color = this.colorPanel.SelectedColor;
      this.DialogResult = DialogResult.OK;
      this.Close();
    }
  }
}
