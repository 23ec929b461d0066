namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A chart item that other items refer to by name (a chart area, an axis, a legend, ...).
	/// </summary>
	public interface INamedComponent : IGraphItem
	{
		/// <summary>Gets or sets the item's name.</summary>
		string Name { get; set; }
	}
}
