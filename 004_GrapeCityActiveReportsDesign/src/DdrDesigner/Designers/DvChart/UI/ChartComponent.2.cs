using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using IChart = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal partial class ChartComponent : IChart, IServiceProvider, IEvaluationContext
	{
		public IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService;

		public object GetService(Type serviceType)
		{
			return _services.GetService(serviceType);
		}

		/// <summary>
		/// Looked up from the service provider on each access rather than cached.
		/// </summary>
		public IEvaluationContext EvaluationContext => _services.GetService(typeof(IEvaluationContext)) as IEvaluationContext;

		public IEnumerable<IRenderComponent> RenderComponents { get; }

		/// <summary>
		/// Label, bookmark and tooltip are expressions, evaluated on every read so design-time
		/// edits show at once.
		/// </summary>
		public string Label => _expressionEvaluatorService.Evaluate<string>(_chart.Label);

		public void Initialize(IDataScope scope, IPropertyBag properties) { }

		public ChangeResult OnClick(IReportItem clickedItem, int page, int pageWidth, string bookmarkUrl, MouseButton button)
		{
			return ChangeResult.None;
		}

		public string Name => _chart.Name;

		public string DataElementName => _chart.DataElementName;

		public DataElementOutput DataElementOutput { get; }

		public Length Top { get; }

		public Length Left { get; }

		public Length Width => _chart.Width;

		public Length Height => _chart.Height;

		public string Bookmark => _expressionEvaluatorService.Evaluate<string>(_chart.Bookmark);

		public string ToolTip => _expressionEvaluatorService.Evaluate<string>(_chart.ToolTip);

		public int ZIndex { get; }

		public IStyle Style { get; }

		/// <summary>
		/// At design time the chart is always visible and never treated as having no rows.
		/// </summary>
		public bool Hidden => false;

		public IAction Action { get; }

		public string ToggleItem { get; }

		public bool IsDynamicallyHidden { get; }

		public string StyleName { get; }

		public TargetDeviceKind TargetDevice { get; }

		public bool KeepTogether => _chart.KeepTogether;

		public string OverflowName => _chart.OverflowName;

		public bool NewSection { get; }

		public bool PageBreakAtStart { get; }

		public bool PageBreakAtEnd { get; }

		public EndSection EndSection { get; }

		public string DataSetName { get; }

		public string NoRowsMessage { get; }

		/// <summary>
		/// Reports data as present so the designer never switches to the no-rows message.
		/// </summary>
		public bool NoRows => false;

		public ITextBox NoRowsTextBox { get; }

		public IHeaderFooter Footer { get; }

		public IHeaderFooter Header { get; }

		public ChartPalette Palette => _chart.Palette;

		public string[] CustomPalette
		{
			get
			{
				string defaultColor = ColorExpressionDesigner.DefaultPaletteColor;
				// With no custom palette or no evaluator the result is a single default color;
				// entries that evaluate to null also fall back to it.
				return _chart?.CustomPalette == null || _expressionEvaluatorService == null ? new[] { defaultColor } :
					_chart.CustomPalette.Select(a => _expressionEvaluatorService.Evaluate(a)?.ToString() ?? defaultColor).ToArray();
			}
		}

		public IPlotArea PlotArea { get; }

		public IItemCollection<IPlot> Plots { get; }
		IDictionary<string, IAction> IChart.Actions { get; }

		public IEvaluationContext Fork(RenderingContext context)
		{
			return _evaluationContext.Fork(context);
		}

		/// <summary>
		/// The evaluation context is expected to implement both IExpressionContext and
		/// IDynamicObject; these casts throw otherwise.
		/// </summary>
		public CultureInfo Culture => ((IExpressionContext)_evaluationContext).Culture;
		public object GetValue(string fieldName)
		{
			return ((IDynamicObject)_evaluationContext).GetValue(fieldName);
		}

		public object Invoke(string methodName, object[] args)
		{
			return ((IDynamicObject)_evaluationContext).Invoke(methodName, args);
		}
	}

}
