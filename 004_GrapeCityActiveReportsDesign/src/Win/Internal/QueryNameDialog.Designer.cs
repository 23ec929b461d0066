// The layout half of QueryNameDialog (not in the tree), written from QueryNameDialog.cs: the message, the style sheet
// name box (a list of the embedded style sheets), OK and Cancel, and the name the dialog hands back.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class QueryNameDialog
	{
		private System.ComponentModel.IContainer components = null;
		private List<EmbeddedStyleSheet> _styleSheets;
		private bool _allowTextInput;
		private Label lText;
		private ComboBox cbStyleSheetName;
		private Button bOk;
		private Button bCancel;
		private ErrorProvider errorProvider;

		/// <summary>The style sheet name typed or chosen.</summary>
		public string StyleSheetName { get; private set; }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lText = new Label();
			this.cbStyleSheetName = new ComboBox();
			this.bOk = new Button();
			this.bCancel = new Button();
			this.errorProvider = new ErrorProvider(this.components);
			this.SuspendLayout();

			this.lText.Location = new Point(12, 9);
			this.lText.Size = new Size(288, 30);

			this.cbStyleSheetName.Location = new Point(12, 45);
			this.cbStyleSheetName.Size = new Size(288, 21);
			this.cbStyleSheetName.TabIndex = 0;
			this.cbStyleSheetName.TextChanged += new System.EventHandler(this.cbStyleSheetName_TextChanged);

			this.bOk.Location = new Point(144, 80);
			this.bOk.Size = new Size(75, 23);
			this.bOk.TabIndex = 1;
			this.bOk.Click += new System.EventHandler(this.bOk_Click);

			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new Point(225, 80);
			this.bCancel.Size = new Size(75, 23);
			this.bCancel.TabIndex = 2;

			this.errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;

			this.AcceptButton = this.bOk;
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(324, 115);
			this.Controls.Add(this.lText);
			this.Controls.Add(this.cbStyleSheetName);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.ChooseStyleSheetDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
