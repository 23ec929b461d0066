namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// How a chart area's 3D light falls: ambient only, from the viewer, or from a source point
	/// (near or at infinity).
	/// </summary>
	public enum LightType
	{
		Ambient,
		FixedToCamera,
		Directional,
		InfiniteDirectional
	}
}
