/*
 * Maps a report component to its component designer.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IReportDesignerFactory
	{
		ReportComponentDesigner GetDesigner(IReportComponent reportItem);
	}
}
