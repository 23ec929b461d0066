namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A report item whose content is laid out as one fixed block (image, chart, map, barcode).
	/// </summary>
	public interface IStaticItem : IReportItem
	{
	}
}
