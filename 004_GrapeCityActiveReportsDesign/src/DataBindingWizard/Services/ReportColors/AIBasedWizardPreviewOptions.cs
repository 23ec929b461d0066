/*
 * Holds the inputs for an AI-based wizard preview: a service provider for rendering, the report
 * item descriptor and an optional preview size. The constructor stores each argument unchanged in
 * a get-only property, and a null size leaves PreviewSize unset.
 */
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal class AIBasedWizardPreviewOptions
	{
		/// <summary>
		/// Preview rendering service provider
		/// </summary>
		public IServiceProvider ServiceProvider { get; }

		/// <summary>
		/// Wizard informstion
		/// </summary>
		public ReportItemDescriptor Descriptor { get; }

		/// <summary>
		/// Preview size
		/// </summary>
		public Size? PreviewSize { get; }

		public AIBasedWizardPreviewOptions(IServiceProvider services, ReportItemDescriptor descriptor, Size? previewSize)
		{
			ServiceProvider = services;
			Descriptor = descriptor;
			PreviewSize = previewSize;
		}

	}
}
