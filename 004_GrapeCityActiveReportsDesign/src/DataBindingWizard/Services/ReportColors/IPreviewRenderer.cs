/*
 * Declares rendering of a style tree into a bitmap. A factory picks a renderer for a report item
 * type and a default style value set.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;


namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IPreviewRenderer
	{
		Bitmap Render(StyleTree styleTree);
	}

	internal interface IPreviewRendererFactory
	{
		IPreviewRenderer GetRenderer(ReportItemType itemType, StyleValues defaultStyle);
	}
}
