/*
 * Stack layout direction with a single member, Vertical, which is zero and the default.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal enum StackLayoutDirection
	{
		Vertical,
	}
}
