namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Exposes a region layout that can be replaced.
	/// </summary>
	internal interface IRegionHolder
	{
		IRegionLayout Region { get; set; }
	}
}
