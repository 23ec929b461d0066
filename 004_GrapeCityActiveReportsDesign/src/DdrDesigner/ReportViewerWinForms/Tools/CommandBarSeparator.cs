/*
 * A command bar item that marks a separator with the text "-".
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
	internal sealed class CommandBarSeparator : CommandBarItem
	{
		public CommandBarSeparator()
			: base("-")
		{
		}
	}
}
