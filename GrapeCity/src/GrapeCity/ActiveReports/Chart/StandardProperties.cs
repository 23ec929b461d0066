namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Marks the items that carry the standard per-point settings (custom properties, legend
	/// text): a <see cref="Series"/> and its data points.
	/// </summary>
	public interface StandardProperties
	{
	}
}
