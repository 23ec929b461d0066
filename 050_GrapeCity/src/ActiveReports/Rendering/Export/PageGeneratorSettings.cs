/*
 * Holds settable options with defaults; each instance creates its own page controller settings
 * object, so changing one instance's page settings does not affect another's.
 */
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	public class PageGeneratorSettings
	{
		public PageGeneratorSettings()
		{
		}

		public bool IsDelayedContentSupported { get; set; }

		public bool ProfessionalEdition { get; set; }

		public Extensibility.Layout.EvalPosition EvalPosition { get; set; } = Extensibility.Layout.EvalPosition.Bottom;

		/// <summary>
		/// The default ORs three flags together, so screen, paper and embedded targets are all set
		/// until a caller narrows them.
		/// </summary>
		public TargetDeviceKind TargetDeviceKind { get; set; } = TargetDeviceKind.Screen | TargetDeviceKind.Paper | TargetDeviceKind.Embedded;

		public WatermarkSettings Watermark { get; set; }

		public bool IncludePageMargins { get; set; } = true;

		public PageControllerSettings PageSettings { get; set; } = new PageControllerSettings();

		public InteractivityType InteractivitySupport { get; set; }
	}
}
