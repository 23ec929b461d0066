/*
 * Declares read-only page width, height and margin values.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IPageSettings
	{
		Length Width { get; }

		Length Height { get; }

		Margin MarginValue { get; }
	}
}
