using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Interface for renderers able to output data.
	/// </summary>
	public interface IDataRenderer : IRenderer
	{
		/// <summary>
		/// Returns the rendered item as the <see cref="DataMember"/>.
		/// </summary>
		/// <param name="item">The report item to render.</param>
		DataMember GetData(IReportItem item);
	}
}
