using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Graphics;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Vertical is the only layout direction.
	/// </summary>
	internal enum StackLayoutDirection
	{
		Vertical
	}
}
