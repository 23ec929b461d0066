namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extended version of a collection of map rulers.
	/// </summary>
	internal interface IMapSpatialTemplates
	{
		/// <summary>
		/// MarkerTemplate is kept apart from this general element template.
		/// </summary>
		PageReportModel.MapSpatialElementTemplate Template { get; }

		PageReportModel.MapSpatialElementTemplate MarkerTemplate { get; }

	}
}
