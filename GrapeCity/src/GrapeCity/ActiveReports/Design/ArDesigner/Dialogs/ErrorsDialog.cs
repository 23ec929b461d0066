using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Lists the errors that loading a layout reported (written from ReportDesignerCommandProcessor, which shows it
	/// with the errors of SectionReport.LoadLayout when no package output window takes them).
	/// </summary>
	internal sealed class ErrorsDialog : Form
	{
		private readonly ListBox _list;

		public ErrorsDialog()
		{
			_list = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true, IntegralHeight = false };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Text = "Errors";
			ClientSize = new Size(480, 260);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			AcceptButton = ok;
			Controls.Add(_list);
			Controls.Add(ok);
		}

		/// <summary>
		/// The errors shown, one line each.
		/// </summary>
		public ArrayList Errors
		{
			get
			{
				return new ArrayList(_list.Items);
			}
			set
			{
				_list.Items.Clear();
				if (value != null)
				{
					foreach (var error in value)
					{
						_list.Items.Add(error?.ToString() ?? string.Empty);
					}
				}
			}
		}
	}
}
