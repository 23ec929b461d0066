namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Licensing.Resources;

	/// <summary>
	/// The viewer's licence dialog, which the licence providers show when a component's licence is missing, invalid
	/// or a trial: the title, header and body texts and the kind of icon come from LicenseDialogHelper. Written from
	/// the providers' calls (LicenseDialog.ShowDialog); OK closes it, the About button shows the product's About box.
	/// </summary>
	internal sealed class LicenseDialog : Form
	{
		private LicenseDialog(Action<Type> showAboutBox, Type type, LicenseInfo info)
		{
			Text = LicenseDialogHelper.GetDialogTitle(info);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(480, 240);
			var kind = LicenseDialogHelper.GetDialogKind(info);
			var icon = new PictureBox
			{
				Image = (kind == LicenseDialogKind.Error ? SystemIcons.Error : kind == LicenseDialogKind.Warning ? SystemIcons.Warning : SystemIcons.Information).ToBitmap(),
				Location = new Point(12, 12), Size = new Size(32, 32)
			};
			var header = new Label { Name = "header", Text = LicenseDialogHelper.GetDialogHeaderText(type, info), Location = new Point(56, 12), Size = new Size(412, 60) };
			header.Font = new Font(header.Font, FontStyle.Bold);
			var body = new Label { Name = "body", Text = LicenseDialogHelper.GetDialogBodyText(type, info, out _), Location = new Point(56, 76), Size = new Size(412, 110) };
			var about = new Button { Text = LicenseResource.AboutButtonText, Location = new Point(12, 200), Size = new Size(90, 28) };
			about.Click += (sender, e) => showAboutBox(type);
			var ok = new Button { Name = "okButton", Text = LicenseResource.OKButtonText, DialogResult = DialogResult.OK, Location = new Point(378, 200), Size = new Size(90, 28) };
			Controls.AddRange(new Control[] { icon, header, body, about, ok });
			AcceptButton = CancelButton = ok;
		}

		public static DialogResult ShowDialog(Action<Type> showAboutBox, Type type, LicenseInfo info, Assembly licensedAssembly, object component)
		{
			try
			{
				using (var dialog = new LicenseDialog(showAboutBox, type, info))
					return dialog.ShowDialog();
			}
			catch (Exception)
			{
				// No window can be shown (no display): the caller goes on as after a closed dialog.
				return DialogResult.None;
			}
		}
	}
}
