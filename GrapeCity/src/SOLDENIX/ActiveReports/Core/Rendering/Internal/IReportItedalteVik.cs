/*
 * Rendered report item that also exposes its data scope, item program, report item definition and
 * key, and whether it requires rendering services.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IReportItedalteVik : IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem
	{
		/// <summary>
		/// Data scope in which this item's expressions are evaluated; selectors of type
		/// DataScopeSelector take a scope of this type.
		/// </summary>
		IDataScopeInternal DataScope { get; }

		IReportItemProgram<ReportItem> Program { get; }

		ReportItem ReportItemDefinition { get; }

		ReportItemKey ReportItemKey { get; }

		bool RequiresRenderingServices { get; }
	}
}
