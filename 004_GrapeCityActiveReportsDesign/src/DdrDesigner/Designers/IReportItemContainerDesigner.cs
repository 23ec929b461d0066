/*
 * Composite designer that also exposes its collection of report item designers.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IReportItemContainerDesigner : IReportItemCompositeDesigner, IDesigner, IDisposable
	{
		ReportItemDesignerCollection Designers { get; }
	}
}
