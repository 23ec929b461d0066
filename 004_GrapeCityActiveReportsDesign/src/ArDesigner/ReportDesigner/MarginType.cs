/*
 * Declares a margin-change event delegate and three margin kinds, with None as the default.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs e);

	internal enum MarginType
	{
		None,
		First,
		Second
	}
}
