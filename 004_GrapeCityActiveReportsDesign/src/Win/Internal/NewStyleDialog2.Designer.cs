// The layout half of NewStyleDialog2 (not in the tree), written from NewStyleDialog2.cs: the style name box, the
// style type and parent style lists, OK and Cancel, and the values the dialog hands back to the style sheet editor.
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using TextBox = System.Windows.Forms.TextBox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class NewStyleDialog2
	{
		private System.ComponentModel.IContainer components = null;
		private StyleSheet _styleSheet;
		private Label lName;
		private Label lType;
		private Label lParent;
		private TextBox tbName;
		private ComboBox cbType;
		private ComboBox cbParent;
		private Button bOk;
		private Button bCancel;
		private ErrorProvider errorProvider;

		/// <summary>The name typed for the new style.</summary>
		public string StyleName { get; private set; }

		/// <summary>The chosen parent style, or null for "(None)".</summary>
		public Style StyleParent { get; private set; }

		/// <summary>The chosen style type.</summary>
		public StyleType StyleType { get; private set; }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lName = new Label();
			this.lType = new Label();
			this.lParent = new Label();
			this.tbName = new TextBox();
			this.cbType = new ComboBox();
			this.cbParent = new ComboBox();
			this.bOk = new Button();
			this.bCancel = new Button();
			this.errorProvider = new ErrorProvider(this.components);
			this.SuspendLayout();

			this.lName.AutoSize = true;
			this.lName.Location = new Point(12, 15);
			this.tbName.Location = new Point(100, 12);
			this.tbName.Size = new Size(200, 20);
			this.tbName.TabIndex = 0;
			this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);

			this.lType.AutoSize = true;
			this.lType.Location = new Point(12, 45);
			this.cbType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbType.Location = new Point(100, 42);
			this.cbType.Size = new Size(200, 21);
			this.cbType.TabIndex = 1;
			this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);

			this.lParent.AutoSize = true;
			this.lParent.Location = new Point(12, 75);
			this.cbParent.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbParent.Location = new Point(100, 72);
			this.cbParent.Size = new Size(200, 21);
			this.cbParent.TabIndex = 2;

			this.bOk.Location = new Point(144, 110);
			this.bOk.Size = new Size(75, 23);
			this.bOk.TabIndex = 3;
			this.bOk.Click += new System.EventHandler(this.bOk_Click);

			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new Point(225, 110);
			this.bCancel.Size = new Size(75, 23);
			this.bCancel.TabIndex = 4;

			this.errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;

			this.AcceptButton = this.bOk;
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(324, 145);
			this.Controls.Add(this.lName);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.lType);
			this.Controls.Add(this.cbType);
			this.Controls.Add(this.lParent);
			this.Controls.Add(this.cbParent);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.NewStyleDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
