using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Win.Dialogs
{
	using System.Windows.Forms;
	using Button = System.Windows.Forms.Button;
	using Form = System.Windows.Forms.Form;
	using Label = System.Windows.Forms.Label;
	using TextBox = System.Windows.Forms.TextBox;
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
	using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;
	using ParameterCollection = GrapeCity.ActiveReports.SectionReportModel.ParameterCollection;

	/// <summary>
	/// The section report's parameter prompt (written from its caller, Win.Services.WinFormsUiService): one input for
	/// each parameter that prompts the user, OK sets the values entered on the parameters, Cancel leaves them.
	/// </summary>
	internal sealed class ParamPromptDialog : Form
	{
		private readonly Dictionary<Parameter, TextBox> _inputs = new Dictionary<Parameter, TextBox>();

		public ParamPromptDialog(ParameterCollection parameters)
		{
			Text = "Parameters";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			int top = 12;
			foreach (Parameter parameter in parameters)
			{
				if (!parameter.PromptUser)
					continue;
				Controls.Add(new Label { Text = string.IsNullOrEmpty(parameter.Prompt) ? parameter.Key : parameter.Prompt, Location = new Point(12, top + 3), Size = new Size(150, 20) });
				var input = new TextBox { Name = parameter.Key, Text = parameter.Value ?? parameter.DefaultValue ?? string.Empty, Location = new Point(170, top), Size = new Size(200, 20) };
				Controls.Add(input);
				_inputs.Add(parameter, input);
				top += 28;
			}
			var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(214, top + 8), Size = new Size(75, 23) };
			var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, top + 8), Size = new Size(75, 23) };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new Size(382, top + 43);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
				foreach (var input in _inputs)
					input.Key.Value = input.Value.Text;
			base.OnFormClosing(e);
		}
	}
}
