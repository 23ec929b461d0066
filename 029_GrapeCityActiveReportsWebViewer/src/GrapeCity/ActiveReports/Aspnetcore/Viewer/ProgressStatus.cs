/*
 * Names the three states a progress report can carry.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	internal enum ProgressStatus
	{
		Complete,
		Running,
		Cancelled
	}
}
