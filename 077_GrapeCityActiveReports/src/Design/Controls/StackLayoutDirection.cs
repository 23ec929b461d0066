/*
 * Stack layout direction; Vertical is the only value defined.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal enum StackLayoutDirection
	{
		Vertical
	}
}
