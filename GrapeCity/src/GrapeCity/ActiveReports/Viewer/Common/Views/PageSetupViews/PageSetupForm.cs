using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views
{
	/// <summary>
	/// The print dialog's page setup window (its Advanced button): the page setup control bound to the view model,
	/// with OK and Cancel. Written from the print helpers' calls (new PageSetupForm(viewModel, topMost), ShowDialog)
	/// and PageSetupResources' PageSetupForm texts.
	/// </summary>
	internal class PageSetupForm : Form
	{
		public PageSetupForm(PageSetupViewModel viewModel, bool topMost)
		{
			Text = PageSetupResources.PageSetupForm_Title;
			TopMost = topMost;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			var setup = new PageSetupControl { Dock = DockStyle.Fill };
			setup.BindToModel(viewModel);
			var ok = new Button { Text = PageSetupResources.PageSetupForm_btnOk_Text, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
			var cancel = new Button { Text = PageSetupResources.PageSetupForm_btnCancel_Text, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			ok.Location = new Point(buttons.Width - 2 * (ok.Width + 8), 8);
			cancel.Location = new Point(buttons.Width - (cancel.Width + 8), 8);
			buttons.Controls.AddRange(new Control[] { ok, cancel });
			ClientSize = new Size(setup.Width, setup.Height + buttons.Height);
			Controls.Add(setup);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
