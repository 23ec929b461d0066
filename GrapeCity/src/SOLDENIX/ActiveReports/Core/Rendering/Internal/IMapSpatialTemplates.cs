/*
 * Provides the spatial element template and a separate template used for markers.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapSpatialTemplates
	{
		MapSpatialElementTemplate Template { get; }

		MapSpatialElementTemplate MarkerTemplate { get; }
	}
}
