/*
 * Modal prompt that collects a user name and password for a named data source and exposes them
 * through UserName and Password. The constructor builds the controls, applies the application font
 * and the localized captions, then puts the data source name into the title and shows the caller's
 * prompt text. Pressing Enter or Escape in either text box, or on the form itself, sets
 * DialogResult to OK or Cancel. Setting DialogResult closes a dialog shown with ShowDialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs
{
	/// <summary>
	/// Summary description for CredentialsDialog.
	/// </summary>
	internal sealed class CredentialsDialog : System.Windows.Forms.Form
	{
    /// <description>
    /// Gets the user name that was entered.
    /// </description>
    public string UserName => txtUser.Text;

    /// <description>
    /// Gets the password that was entered.
    /// </description>
    public string Password => txtPassword.Text;

    private System.Windows.Forms.Label lblUser;
    private System.Windows.Forms.Label lblPassword;
    private System.Windows.Forms.TextBox txtUser;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.TextBox txtPassword;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label lblPrompt;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Creates a new CredentialsDialog.
    /// </summary>
    public CredentialsDialog(string dataSourceName, string prompt)
    {
      InitializeComponent();
      this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
      // LocalizeComponent overwrites the title, so it has to run before the string.Format below;
      // in the other order the data source name would be lost.
      LocalizeComponent();

      // The size captured here, after the font change, becomes the minimum. The width may grow to
      // twice that while the height stays fixed: a 300x150 form can be 300 to 600 wide, always 150
      // high.
      this.MaximumSize = new Size(this.Size.Width * 2, this.Size.Height);
      this.MinimumSize = this.Size;
            // Any {0} placeholder in the localized title receives the data source name.
            this.Text = string.Format(this.Text, dataSourceName);
            lblPrompt.Text = prompt;
            // handle enter and escape keys on behalf of the buttons
            txtUser.KeyDown += CredentialsDialog_KeyDown;
            txtPassword.KeyDown += CredentialsDialog_KeyDown;
            // The form also handles key presses that it receives itself, so Enter and Escape are
            // not limited to the text boxes.
            KeyDown += CredentialsDialog_KeyDown;
    }

    private void LocalizeComponent()
    {
      this.lblUser.Text = CommonResources.CredentialsDialog_lblUserText;
      this.lblPassword.Text = CommonResources.CredentialsDialog_lblPasswordText;
      this.Text = CommonResources.CredentialsDialog_Text;
      this.btnOK.Text = CommonResources.CredentialsDialog_btnOKText;
      this.btnCancel.Text = CommonResources.CredentialsDialog_btnCancelText;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The error provider was created with this container, so disposing the container releases
        // it as well.
        components?.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Part of designer generated code", "SA1214", Justification = "Refactoring this is not a priority at this time.")]
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsDialog));
            this.lblUser = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPrompt = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblUser
            // 
            resources.ApplyResources(this.lblUser, "lblUser");
            this.lblUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUser.Name = "lblUser";
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPassword.Name = "lblPassword";
            // 
            // txtUser
            // 
            resources.ApplyResources(this.txtUser, "txtUser");
            this.txtUser.Name = "txtUser";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // lblPrompt
            // 
            resources.ApplyResources(this.lblPrompt, "lblPrompt");
            this.lblPrompt.AutoEllipsis = true;
            this.lblPrompt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblPrompt.Name = "lblPrompt";
            // 
            // CredentialsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUser);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CredentialsDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    /// <summary>
    /// Support enter and escape keys.
    /// </summary>
    private void CredentialsDialog_KeyDown(object sender,
      System.Windows.Forms.KeyEventArgs e)
    {
      // Enter accepts without checking the fields, so an empty user name or password comes back as
      // an empty string. All other keys are ignored.
      switch (e.KeyCode)
      {
        case Keys.Enter:
          this.DialogResult = DialogResult.OK;
          break;

        case Keys.Escape:
          this.DialogResult = DialogResult.Cancel;
          break;
      }
    }
  }
}
