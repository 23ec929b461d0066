/*
 * Base range contract that exposes only the report item owning it.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IContentRange
	{
		Rendering.Components.IReportItem Owner { get; }
	}
}
