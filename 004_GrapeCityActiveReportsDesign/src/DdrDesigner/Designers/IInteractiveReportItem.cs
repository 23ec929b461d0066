/*
 * Report item whose page report model action can be read and replaced.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IInteractiveReportItem
	{
		PageReportModel.Action Action { get; set; }
	}
}
