using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// File dialogs that ask for more than the file: a control of further settings (the map's ESRI import quality). The
	/// common dialog is shown as it is; what it does not hold is asked right after, in a small dialog of its own. Written
	/// from its callers (declared nowhere). The open dialog's extra ways to open a file ("open as library") are
	/// OpenFileDialogExtension's.
	/// </summary>
	internal static class FileDialogExtension
	{
		/// <summary>Shows the dialog, then <paramref name="customControl"/>; Cancel in either cancels.</summary>
		public static DialogResult ShowDialog(this FileDialog dialog, IWin32Window owner, Control customControl)
		{
			var result = dialog.ShowDialog(owner);
			if (result != DialogResult.OK || customControl == null)
				return result;
			customControl.Dock = DockStyle.Fill;
			return ShowExtra(owner, dialog.Title, customControl, customControl.PreferredSize);
		}

		private static DialogResult ShowExtra(IWin32Window owner, string title, Control content, Size contentSize)
		{
			using (var form = new Form
			{
				Text = title,
				FormBorderStyle = FormBorderStyle.FixedDialog,
				StartPosition = FormStartPosition.CenterParent,
				MinimizeBox = false,
				MaximizeBox = false,
				ShowInTaskbar = false,
				ClientSize = new Size(System.Math.Max(contentSize.Width, 240), contentSize.Height + 40)
			})
			{
				var ok = new Button { Text = CommonResources.OK, DialogResult = DialogResult.OK, Width = 75 };
				var cancel = new Button { Text = CommonResources.Cancel, DialogResult = DialogResult.Cancel, Width = 75 };
				var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				form.Controls.Add(content);
				form.Controls.Add(buttons);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				var result = form.ShowDialog(owner);
				// The content belongs to the caller, which disposes of it.
				form.Controls.Remove(content);
				return result;
			}
		}
	}
}
