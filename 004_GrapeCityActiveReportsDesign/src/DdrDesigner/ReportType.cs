/*
 * Five page report kinds, with Cpl at zero as the default.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	internal enum ReportType
	{
		Cpl,
		Master,
		Fpl,
		CplMultiSection,
		CplDashboard,
	}
}
