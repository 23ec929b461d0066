namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A line report item; its Width and Height give the direction in which it is drawn.
	/// </summary>
	public interface ILine : IReportItem
	{
	}
}
