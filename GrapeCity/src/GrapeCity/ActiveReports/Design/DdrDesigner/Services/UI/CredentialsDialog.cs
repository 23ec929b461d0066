/*
 * Shows a modal sign-in form for a server and hands back the user name and password typed into it.
 * The constructor builds the controls, applies the application font and localized texts, then
 * fills the server name into the title and shows the caller's prompt. Enter or Escape pressed in
 * either text box or on the form sets DialogResult to OK or Cancel. The caller reads UserName and
 * Password afterwards, while the form is not yet disposed.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	/// <summary>
	/// Summary description for CredentialsDialog.
	/// </summary>
	internal sealed class CredentialsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblPrompt;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Read straight from the text box, so this is only meaningful before the form is disposed.
		/// </summary>
		public string UserName
		{
			get { return txtUser.Text; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
		}

		public CredentialsDialog(string server, string prompt)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			// The limits come from the size after layout and font changes, so the user can widen
			// the form up to twice its width but not change its height.
			MaximumSize = new System.Drawing.Size(Size.Width * 2, Size.Height);
			MinimumSize = this.Size;
            // This must follow LocalizeComponent, which sets Text from resources; the localized
            // title is used as a format string, so server fills any {0} placeholder in it.
            this.Text = string.Format(this.Text, server);
			lblPrompt.Text = prompt;
			// Both text boxes and the form itself get the handler, so Enter or Escape works
			// wherever focus is.
			txtUser.KeyDown += new System.Windows.Forms.KeyEventHandler(CredentialsDialog_KeyDown);
			txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(CredentialsDialog_KeyDown);
			KeyDown += new System.Windows.Forms.KeyEventHandler(CredentialsDialog_KeyDown);
		}

		private void LocalizeComponent()
		{
			lblUser.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CredentialsDialog_lblUserText;
			lblPassword.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CredentialsDialog_lblPasswordText;
			Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CredentialsDialog_Text;
			btnOK.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CredentialsDialog_btnOKText;
			btnCancel.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CredentialsDialog_btnCancelText;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
		#endregion

		/// <summary>
		/// On a modal form, setting DialogResult closes it; other keys are ignored and type
		/// normally.
		/// </summary>
		private void CredentialsDialog_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					DialogResult = System.Windows.Forms.DialogResult.OK;
					break;
				case Keys.Escape:
					DialogResult = System.Windows.Forms.DialogResult.Cancel;
					break;
			}
		}

	}
}
