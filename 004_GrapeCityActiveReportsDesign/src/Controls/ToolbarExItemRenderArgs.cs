using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class ToolbarExItemRenderArgs : ToolbarExRenderArgs
	{
		public ToolbarExItemRenderArgs(ToolbarEx control, Rectangle clipRect, Graphics graphics, ToolbarExItem item)
			: base(control, clipRect, graphics)
		{
			_item = item;
		}

		public ToolbarExItem Item
		{
			get { return _item; }
		}

		/// <summary>
		/// Indicates whether item is hot tracked.
		/// </summary>
		public bool IsMouseOver
		{
			// Evaluated from the cursor position at the moment it is read, not from the last mouse
			// event.
			get { return Item.Bounds.Contains(Toolbar.PointToClient(Cursor.Position)); }
		}

		/// <summary>
		/// Indicates whether ShowFocusCues is set to true and item is focused.
		/// </summary>
		public bool Focused
		{
			// False while ShowFocusCues is off, even if the item has focus.
			get { return Item.Focused && Toolbar.ShowFocusCues; }
		}
	}
}
