using System.IO;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Describes a pluggable class to do report rendering.
	/// </summary>
	public interface ITextRenderer : IRenderer
	{
		/// <summary>
		/// Performs rendering operation.
		/// </summary>
		/// <param name="stringWriter">String writer used for rendering.</param>
		/// <param name="reportItem">Report item to be rendered.</param>
		/// <param name="bookmarkService">Optional bookmark service</param>
		void Render(StringWriter stringWriter, Rendering.Components.IReportItem reportItem, IBookmarkService bookmarkService = null);

		/// <summary>
		/// Performs rendering operation.
		/// </summary>
		/// <param name="stringWriter">String writer used for rendering.</param>
		/// <param name="area">Layout area to be rendered.</param>
		/// <param name="bookmarkService">Optional bookmark service</param>
		void Render(StringWriter stringWriter, ILayoutArea area, IBookmarkService bookmarkService = null);
	}
}
