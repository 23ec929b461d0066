/*
 * Help hook: it names a help entity and shows the topic that matches an F1 keyword.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

public interface IEnvironmentHelp
{
	string HelpEntity { get; }

	void DisplayTopicFromF1Keyword(string keyword);
}
