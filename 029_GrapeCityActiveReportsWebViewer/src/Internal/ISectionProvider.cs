/*
 * Exposes the available section names as an array of strings.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface ISectionProvider
	{
		string[] Sections { get; }
	}
}
