/*
 * A modal dialog that asks for a user name and password for a named resource and returns what was
 * typed through UserName and Password. The constructor builds the controls and applies the
 * application font and localized captions. It then fills the title with the resource name and
 * shows the prompt. Return and Escape close it as OK or Cancel.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    sealed internal class CredentialsDialog : Form {
		private Label lblUser;
		private Label lblPassword;
		private TextBox txtUser;
		private Button btnOK;
		private ErrorProvider errorProvider1;
		private TextBox txtPassword;
		private Button btnCancel;
		private Label lblPrompt;
		private System.ComponentModel.IContainer components;

		public string UserName => txtUser.Text;
		public string Password => txtPassword.Text;

		public CredentialsDialog( string resource, string prompt ) {
			this.InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			// The window can widen to double its starting width but cannot change height.
			MaximumSize = new Size(this.Size.Width*2, this.Size.Height);
			MinimumSize=this.Size;
			// The localized title from LocalizeComponent acts as the format string here, so
			// localization must run first.
			Text = String.Format(Text,resource);
			lblPrompt.Text = prompt;
			txtUser.KeyDown += this.CredentialsDialog_KeyDown;
			txtPassword.KeyDown += this.CredentialsDialog_KeyDown;
			this.KeyDown += this.CredentialsDialog_KeyDown;
		}

		private void LocalizeComponent()
		{
			this.lblUser.Text = CommonResources.CredentialsDialog_lblUserText;
			this.lblPassword.Text = CommonResources.CredentialsDialog_lblPasswordText;
			Text = CommonResources.CredentialsDialog_Text;
			btnOK.Text = CommonResources.CredentialsDialog_btnOKText;
			btnCancel.Text = CommonResources.CredentialsDialog_btnCancelText;
		}

		protected override void Dispose( bool disposing ) {
		if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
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
		#endregion

		/// <summary>
		/// This handler is attached to both text boxes and the form. Setting DialogResult closes
		/// the modal form, and other keys are ignored.
		/// </summary>
		void CredentialsDialog_KeyDown(Object sender, KeyEventArgs e) {
			switch(e.KeyCode) {
				case Keys.Return :
					this.DialogResult = DialogResult.OK;
					break;
				case Keys.Escape :
					this.DialogResult = DialogResult.Cancel;
					break;
			}
		}
	}
}
