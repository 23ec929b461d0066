using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Asks for the name of the field that the rich text box's Insert Field command puts at the caret as a [!name]
	/// placeholder (written from its caller, RichTextBoxCommandProcessor, declared in no file of the tree). OK is
	/// enabled once a name is typed; the name is given without surrounding blanks.
	/// </summary>
	internal sealed class RichEditInsertFieldDlg : Form
	{
		private readonly TextBox _name;

		public RichEditInsertFieldDlg()
		{
			var label = new Label { Text = "Field name:", AutoSize = true, Location = new Point(12, 15) };
			_name = new TextBox { Location = new Point(90, 12), Width = 220 };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 44), Enabled = false };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 44) };
			_name.TextChanged += (sender, e) => ok.Enabled = FieldName.Length > 0;
			Text = "Insert Field";
			ClientSize = new Size(322, 78);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { label, _name, ok, cancel });
		}

		/// <summary>
		/// The field name typed.
		/// </summary>
		public string FieldName => _name.Text.Trim();
	}
}
