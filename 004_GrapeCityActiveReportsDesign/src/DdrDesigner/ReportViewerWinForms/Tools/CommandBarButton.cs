/*
 * A command bar item whose text starts as "None" and whose keyboard shortcut starts as Keys.None.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
	internal sealed class CommandBarButton : CommandBarItem
	{
		public CommandBarButton()
			: base("None")
		{
			Shortcut = Keys.None;
		}

		public Keys Shortcut { get; set; }
	}
}
