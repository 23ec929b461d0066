using GrapeCity.ActiveReports.PageReportModel;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapSpatialTemplates
	{
		MapSpatialElementTemplate Template { get; }

		MapSpatialElementTemplate MarkerTemplate { get; }
	}
}
