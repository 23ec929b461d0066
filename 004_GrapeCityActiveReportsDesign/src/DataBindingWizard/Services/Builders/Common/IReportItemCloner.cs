/*
 * Declares one operation that returns a clone of a given report item.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
	internal interface IReportItemCloner
	{
		ReportItem Clone(ReportItem source);
	}
}
