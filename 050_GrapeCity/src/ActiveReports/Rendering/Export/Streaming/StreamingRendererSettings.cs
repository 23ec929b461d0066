/*
 * Holds the options read by DocumentStreamingRenderer.Render. By default the target is HTML, page
 * margins are included, evaluation messages go at the bottom, and page settings start as a new
 * PageControllerSettings. Watermark stays null, so no watermark is drawn, and InteractivitySupport
 * keeps its enum default.
 */
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Rendering.Export.Streaming
{
	public class StreamingRendererSettings
	{
		public StreamingRendererSettings()
		{
			TargetDeviceKind = TargetDeviceKind.Html;
			IncludePageMargins = true; 
			PageSettings = new PageControllerSettings();
			EvalPosition = EvalPosition.Bottom;
		}

		public PageControllerSettings PageSettings { get; set; }

		public WatermarkSettings Watermark { get; set; }

		public TargetDeviceKind TargetDeviceKind { get; set; }

		public bool IncludePageMargins { get; set; }

		public EvalPosition EvalPosition { get; set; }

		public InteractivityType InteractivitySupport {get; set; }
	}
}
