namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extended version of a map marker collection.
	/// </summary>
	internal interface IMapMarkerAppearance
	{
		/// <summary>
		/// Read-only here; this contract cannot change the marker style or image.
		/// </summary>
		Extensibility.Rendering.Components.Map.MapMarkerStyle MarkerStyle { get; }

		Extensibility.Rendering.Components.Map.IMapMarkerImage MarkerImage { get; }

	}
}
