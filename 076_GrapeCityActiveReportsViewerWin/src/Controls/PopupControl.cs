using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Shows a control as a pop-up at a screen point (a touch combo box's drop-down list). When the pop-up closes by
	/// itself (a click elsewhere), its host is told to hide its drop-down, so the host's state follows.
	/// </summary>
	internal sealed class PopupControl
	{
		private ToolStripDropDown _dropDown;

		public IPopupControlHost PopupControlHost { get; set; }

		public bool Visible => _dropDown != null && _dropDown.Visible;

		/// <summary>Shows content at (x, y) on the screen; hostWidth/hostHeight are the host's size (content is at least as wide).</summary>
		public void Show(Control content, int x, int y, int hostWidth, int hostHeight)
		{
			Hide();
			if (content.Width < hostWidth)
				content.Width = hostWidth;
			_dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
			_dropDown.Items.Add(new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size });
			_dropDown.Closed += (sender, e) => PopupControlHost?.HideDropDown();
			// Above the host when the screen has no room below it.
			var screen = Screen.FromPoint(new Point(x, y)).WorkingArea;
			if (y + content.Height > screen.Bottom)
				y -= content.Height + hostHeight;
			_dropDown.Show(new Point(x, y));
		}

		public void Hide()
		{
			var dropDown = _dropDown;
			_dropDown = null;
			if (dropDown != null)
			{
				dropDown.Items.Clear();
				dropDown.Close();
				dropDown.Dispose();
			}
		}
	}
}
