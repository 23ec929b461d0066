namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes a report Rectangle.
	/// </summary>
	public interface IRectangle : IShape, IReportItemContainer, IPageRegion
	{
		/// <summary>
		/// Whole rectangle tree cannot grow the rectangle beyond the available space if available white space would been consumed.
		/// </summary>
		bool ConsumeWhiteSpace { get; }
	}
}
