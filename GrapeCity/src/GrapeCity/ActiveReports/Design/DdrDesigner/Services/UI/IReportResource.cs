/*
 * A report resource that has a name and a path.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

internal interface IReportResource
{
	string Name { get; }

	string Path { get; }
}
