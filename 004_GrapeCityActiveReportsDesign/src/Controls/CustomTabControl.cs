using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// The designer's tab control: a <see cref="TabControl"/> that tells which tab is under the
	/// mouse pointer. Written from its callers (declared in no file of the tree).
	/// </summary>
	internal class CustomTabControl : TabControl
	{
		/// <summary>
		/// The index of the tab under the mouse pointer, or -1 when the pointer is over none.
		/// </summary>
		public int ActiveIndex
		{
			get
			{
				var point = PointToClient(MousePosition);
				for (int i = 0; i < TabCount; i++)
				{
					if (GetTabRect(i).Contains(point))
						return i;
				}
				return -1;
			}
		}
	}
}
