using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using GrapeCity.ActiveReports.Export.Text.Page;

namespace GrapeCity.ActiveReports.Export.Xml.Page
{
	/// <summary>
	/// Describes how object is rendered to Xml.
	/// </summary>
	[Flags]
	public enum DataElementOutputResults
	{
		/// <summary>
		/// Value is not available.
		/// </summary>
		Default =
			XmlElement |
			DynamicContent,

		/// <summary>
		/// NoOutput.
		/// </summary>
		NoContent = 0,

		/// <summary>
		/// StaticOutput.
		/// </summary>
		StaticContent = 1,

		/// <summary>
		/// AttributeOutput.
		/// </summary>
		XmlAttribute = 2,

		/// <summary>
		/// ElementOutput.
		/// </summary>
		XmlElement = 4,

		/// <summary>
		/// DynamicContent.
		/// </summary>
		DynamicContent = 8,
	}

	/// <summary>
	/// Interface for renderers able to output Xml.
	/// </summary>
	public interface IXmlDataRenderer : IRenderer
	{
		/// <summary>
		/// Writes xml output with report item data.
		/// </summary>
		/// <param name="context">Rendering context.</param>
		/// <param name="reportItem">Rendered item.</param>
		DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem);

		/// <summary>
		/// Returns how the item will be rendered.
		/// </summary>
		DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem);
	}
}
