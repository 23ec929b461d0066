using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Asks for the name of a style sheet embedded in the report. Saving (allowNewName) takes an
	/// existing name or a new one; opening takes one of the embedded style sheets only.
	/// </summary>
	internal sealed class StyleSheetNameDialog : Form
	{
		private readonly Label _message;
		private readonly ComboBox _names;
		private readonly Button _ok;

		public StyleSheetNameDialog(IEnumerable<EmbeddedStyleSheet> styleSheets, bool allowNewName)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(320, 110);

			_message = new Label { Left = 12, Top = 12, Width = 296, AutoSize = false };
			_names = new ComboBox
			{
				Left = 12, Top = 38, Width = 296,
				DropDownStyle = allowNewName ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList
			};
			_names.Items.AddRange(styleSheets.Select(s => (object)s.Name).ToArray());
			_names.TextChanged += (s, e) => _ok.Enabled = !string.IsNullOrWhiteSpace(_names.Text);
			_names.SelectedIndexChanged += (s, e) => _ok.Enabled = !string.IsNullOrWhiteSpace(_names.Text);

			_ok = new Button { Text = CommonResources.OK, DialogResult = DialogResult.OK, Left = 152, Top = 74, Width = 75, Enabled = false };
			var cancel = new Button { Text = CommonResources.Cancel, DialogResult = DialogResult.Cancel, Left = 233, Top = 74, Width = 75 };
			Controls.AddRange(new Control[] { _message, _names, _ok, cancel });
			AcceptButton = _ok;
			CancelButton = cancel;
		}

		/// <summary>The text above the name box.</summary>
		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		/// <summary>The chosen or typed name, trimmed.</summary>
		public string StyleSheetName => _names.Text.Trim();
	}
}
