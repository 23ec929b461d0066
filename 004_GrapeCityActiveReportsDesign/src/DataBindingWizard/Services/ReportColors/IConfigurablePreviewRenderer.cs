/*
 * Extends the preview renderer with a Setup call that takes options of the type argument.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IConfigurablePreviewRenderer<T> : IPreviewRenderer
	{
		void Setup(T options);
	}
}
