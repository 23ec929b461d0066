/*
 * Maps a report item type to a new preview renderer built with the given default style. Chart,
 * Tablix and Table each get their own renderer class, and any other type throws
 * NotSupportedException naming the type. Every call creates a fresh renderer.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal class PreviewRendererFactory : IPreviewRendererFactory
	{
		public IPreviewRenderer GetRenderer(ReportItemType itemType, StyleValues defaultStyle)
		{
			return itemType switch
			{
				ReportItemType.Chart => new ChartPreviewRenderer(defaultStyle),
				ReportItemType.Tablix => new TablixPreviewRenderer(defaultStyle),
				ReportItemType.Table => new TablePreviewRenderer(defaultStyle),
				_ => throw new NotSupportedException($"Not supported type \"{itemType}\"")
			};
		}
	}
}
