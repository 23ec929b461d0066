/*
 * Modal dialog that hosts a ThemeEditor control above OK and Cancel buttons. Theme and IsDirty
 * pass straight through to the hosted control. The buttons' DialogResult values, together with
 * AcceptButton and CancelButton, let Enter and Escape close the dialog.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Rdl.Themes;
  using GrapeCity.ActiveReports.Viewer.Win;
  using System;
  using System.Windows.Forms;

  internal partial class ThemeEditorForm : Form
  {
    public ThemeEditorForm(IServiceProvider serviceProvider)
    {
      // _serviceProvider must be set first because InitializeComponent passes it to the
      // ThemeEditor. Localize must run after InitializeComponent, since it replaces the fixed
      // English button and title texts set there.
      _serviceProvider = serviceProvider;
      InitializeComponent();
      Font = DefaultFontFactory.ApplicationDefaultFont;
      Localize();
    }

    private void Localize()
    {
      btnOK.Text = CommonResources.OK;
      btnCancel.Text = CommonResources.Cancel;
      Text = CommonResources.ThemeEditorFormText;
    }

    public bool IsDirty => mainControl1.IsDirty;
    public Theme Theme { get => mainControl1.Theme; set => mainControl1.Theme = value; }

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      mainControl1 = new ThemeEditor(_serviceProvider);
      btnCancel = new Button();
      btnOK = new Button();
      SuspendLayout();
      // 
      // mainControl1
      // 
      mainControl1.Dock = DockStyle.Top;
      mainControl1.Location = new System.Drawing.Point(0, 0);
      mainControl1.Name = "mainControl1";
      mainControl1.Size = new System.Drawing.Size(584, 496);
      mainControl1.TabIndex = 0;
      // 
      // btnCancel
      // 
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Location = new System.Drawing.Point(497, 508);
      btnCancel.Name = "btnCancel";
      btnCancel.Size = new System.Drawing.Size(75, 25);
      btnCancel.TabIndex = 1;
      btnCancel.Text = "Cancel";
      btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Location = new System.Drawing.Point(417, 508);
      btnOK.Name = "btnOK";
      btnOK.Size = new System.Drawing.Size(75, 25);
      btnOK.TabIndex = 2;
      btnOK.Text = "OK";
      btnOK.UseVisualStyleBackColor = true;
      // 
      // ThemeEditorForm
      // 
      AcceptButton = btnOK;
      AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      AutoScaleMode = AutoScaleMode.Dpi;
      CancelButton = btnCancel;
      ClientSize = new System.Drawing.Size(584, 545);
      Controls.Add(btnOK);
      Controls.Add(btnCancel);
      Controls.Add(mainControl1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "ThemeEditorForm";
      StartPosition = FormStartPosition.CenterParent;
      Text = "Theme Editor";
      ResumeLayout(false);
    }

    #endregion
  }
}
