// The layout half of NewStyleDialog (not in the tree), written from NewStyleDialog.cs: the style name box, the base
// style list, OK and Cancel.
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

partial class NewStyleDialog
{
	private System.ComponentModel.IContainer components = null;
	private GrapeCity.ActiveReports.SectionReportModel.StyleSheet m_styleSheet;
	private string m_name;
	private string m_parentName;
	private Label label1;
	private Label label2;
	private TextBox txtName;
	private ComboBox cbBaseStyle;
	private Button btnOK;
	private Button btnCancel;

	private void InitializeComponent()
	{
		this.label1 = new Label();
		this.label2 = new Label();
		this.txtName = new TextBox();
		this.cbBaseStyle = new ComboBox();
		this.btnOK = new Button();
		this.btnCancel = new Button();
		this.SuspendLayout();

		this.label1.AutoSize = true;
		this.label1.Location = new Point(12, 15);
		this.txtName.Location = new Point(100, 12);
		this.txtName.Size = new Size(200, 20);
		this.txtName.TabIndex = 0;

		this.label2.AutoSize = true;
		this.label2.Location = new Point(12, 45);
		this.cbBaseStyle.DropDownStyle = ComboBoxStyle.DropDownList;
		this.cbBaseStyle.Location = new Point(100, 42);
		this.cbBaseStyle.Size = new Size(200, 21);
		this.cbBaseStyle.TabIndex = 1;

		this.btnOK.DialogResult = DialogResult.OK;
		this.btnOK.Location = new Point(144, 80);
		this.btnOK.Size = new Size(75, 23);
		this.btnOK.TabIndex = 2;
		this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

		this.btnCancel.DialogResult = DialogResult.Cancel;
		this.btnCancel.Location = new Point(225, 80);
		this.btnCancel.Size = new Size(75, 23);
		this.btnCancel.TabIndex = 3;
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

		this.AcceptButton = this.btnOK;
		this.CancelButton = this.btnCancel;
		this.ClientSize = new Size(312, 115);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.txtName);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.cbBaseStyle);
		this.Controls.Add(this.btnOK);
		this.Controls.Add(this.btnCancel);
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
