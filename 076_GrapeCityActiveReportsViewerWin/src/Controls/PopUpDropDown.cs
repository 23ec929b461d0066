using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// The drop-down a pop-up button opens: it hosts the button's PopUpPanel and shows it below the button (IsDropDown)
	/// or above it, moved by the button's panel offsets.
	/// </summary>
	[ToolboxItem(false)]
	internal sealed class PopUpDropDown : ToolStripDropDown
	{
		private readonly PopUpPanel _panel;
		private readonly int _verticalOffset;
		private readonly int _horizontalOffset;

		public PopUpDropDown(PopUpPanel panel, int verticalOffset, int horizontalOffset)
		{
			_panel = panel;
			_verticalOffset = verticalOffset;
			_horizontalOffset = horizontalOffset;
			Padding = Padding.Empty;
			Items.Add(new ToolStripControlHost(panel) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = panel.Size });
		}

		/// <summary>True: the panel opens below the button; false: above it.</summary>
		public bool IsDropDown { get; set; }

		public void Show(Control owner)
		{
			var y = IsDropDown ? owner.Height + _verticalOffset : -_panel.Height - _verticalOffset;
			Show(owner, new Point(_horizontalOffset, y));
		}
	}
}
