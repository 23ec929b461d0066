/*
 * Declares the context that report items are rendered in, combining program services, style
 * evaluator creation and service lookup. It exposes the report store, interactivity state, toggle
 * map, resource locator, report language and document map contexts. For a given data scope it
 * creates style programs, styles, report items, subreport reports, actions and colour palettes.
 * Subreports show in IsSubreport, in the root context and in a separate parent document map
 * context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Interfaces
{
	public interface IReportRenderingContext : IProgramServices, IStyleEvaluatorFactory, IServiceProvider
	{
		ReportStore ReportStore { get; }

		string ReportInternalName { get; }

		InteractiveStateStore Interactivity { get; }

		Interactivity.ToggleMap ToggleMap { get; }

		/// <summary>
		/// IServiceProvider already declares GetService(Type), so one public method with this
		/// signature satisfies both declarations.
		/// </summary>
		object GetService(Type serviceType);

		IReport Report { get; set; }

		/// <summary>
		/// The StyleProgram returned here is the input that the first CreateStyle overload accepts,
		/// so a style can be built from a definition in two steps; the evaluator defaults to null.
		/// </summary>
		StyleProgram GetProgram(PageReportModel.Style style, IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluator = null);

		IStyle CreateStyle(StyleProgram program, IDataScopeInternal dataScope);

		IStyle CreateStyle(PageReportModel.Style style, IServiceProvider item);

		IStyle CreateStyle(PageReportModel.Style style, IExpressionEvaluatorService expressionEvaluator);

		string ReportLanguage { get; }

		IExpressionEvaluatorService ConstEvaluator { get; }

		IReportRenderingContext RootReportRenderingContext { get; }

		IDocumentMapProvider DocumentMapContext { get; }

		IDocumentMapProvider ParentDocumentMapContext { get; }

		bool IsSubreport { get; }

		IReportItemProgram<PageReportModel.ReportItem> GetProgram(PageReportModel.ReportItem item, IDataScopeInternal dataScope);

		IEnumerable<IReportItem> CreateReportItems(IEnumerable<PageReportModel.ReportItem> items, IDataScopeInternal dataScope);

		IReportItem CreateReportItem(PageReportModel.ReportItem item, IDataScopeInternal dataScope);

		ResourceLocator ResourceLocator { get; }

		IReport CreateSubreportReport(PageReportModel.Subreport def, IDataScopeInternal dataScope, CultureInfo language = null);

		IAction CreateAction(IReportItem owner, PageReportModel.Action action, IDataScopeInternal dataScope, IExpressionEvaluatorService evaluator = null);

		Color[] CreateColorPalette(string name, PageReportModel.CustomPaletteColorsCollection customPalette, IExpressionEvaluatorService expressionEvaluator);

		IReportItem CreateCustomReportItem(PageReportModel.CustomReportItem customAdapterReportItemDefinition, IDataScopeInternal dataScope, IReportItemProgram<PageReportModel.ReportItem> customAdapterProgram);
	}
}
