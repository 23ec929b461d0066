/*
 * Describes the rendering operations the viewer backend relies on: turning a report into a
 * document, and rendering that document to HTML streams or exporting it to a stream. It also
 * covers reading report information and parameter values. Reports and documents pass as plain
 * objects, so each implementation fixes their concrete types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface IRenderingService
	{
		ExportFormatInfo Export(object document, Stream stream, ExportSettings settings, CancellationToken cancel);
		/// <summary>
		/// Output streams come from the getOutStream callback, and onPageReady is handed in for
		/// signalling pages.
		/// </summary>
		void RenderView(object document, Func<HtmlStreamInfo, HtmlStream> getOutStream, ExportSettings settings, Action onPageReady, CancellationToken token);
		object RenderDocument(string reportId, object report, RenderSettings renderSettings, ResourceLocator resourceLocator, CancellationToken cancel, bool skipValidValues);
		ReportInfoModel GetReportInfo(object report, bool skipValidValues);
		object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters, Dictionary<string, object[]> parametersValues);
		object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters, Dictionary<string, string[]> parametersFields, Dictionary<string, object[]> parametersValues);
	}
}
