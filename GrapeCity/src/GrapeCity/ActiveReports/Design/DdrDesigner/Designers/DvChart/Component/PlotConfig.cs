/*
 * Adapts a report-model plot configuration to IPlotConfig4 for the chart designer. The constructor
 * builds every nested wrapper once (styles, text, tooltip, bar options, rules, overlays, custom
 * labels and pointers), handing each the same expression evaluator, while scalar settings such as
 * angles, opacity and axis mode read through to the model on each access. Gauge plots with no
 * pointers get a single default pointer that exists only in this wrapper.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.ObjectModel;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal class PlotConfig : IPlotConfig4
	{
		private readonly PageReportModel.DV.PlotConfig _plotConfig;

		public PlotConfig(PageReportModel.DV.PlotConfig plotConfig, IExpressionEvaluatorService expressionEvaluator, PlotChartType plotChartType)
		{
			_plotConfig = plotConfig;
			// Style and BarLineStyle use PlotDesignStyle, which changes how the default border
			// color is found; SymbolStyle keeps the plain DesignStyle.
			Style = new PlotDesignStyle(plotConfig.Style, expressionEvaluator);
			SymbolStyle = new DesignStyle(plotConfig.SymbolStyle, expressionEvaluator);
			Text = new TextConfig(plotConfig.Text, expressionEvaluator);
			Tooltip = new TooltipConfig(plotConfig.Tooltip);
			Bar = new BarOption(plotConfig.Bar);
			Rules = new RuleCollection(plotConfig.Rules, expressionEvaluator);
			Overlays = new OverlayCollection(plotConfig.Overlays, expressionEvaluator);
			BarLineStyle = new PlotDesignStyle(plotConfig.BarLineStyle, expressionEvaluator);
			CustomLabels = new PlotLabelsCollection(plotConfig.CustomLabels, expressionEvaluator);
			Pointers = new PlotPointersCollection(plotConfig.Pointers, expressionEvaluator);

			// A gauge with no pointers in the model replaces the collection built above with one
			// holding a single pointer with a black background and an End of 0; that pointer is
			// not added to the model's own Pointers list, which stays empty.
			if (plotConfig.Pointers.Count == 0 && plotChartType == PlotChartType.Gauge)
			{
				var listPointers = new Collection<Pointer>
				{
					new Pointer
					{
						Style =
						{
							BackgroundColor = ExpressionInfo.Parse("Black"),
						},
						End = ExpressionInfo.Parse("0")
					}
				};

				Pointers = new PlotPointersCollection(listPointers, expressionEvaluator);
			}
		}

		public PageReportModel.Action Action => _plotConfig.Action;
		public bool BarLines => _plotConfig.BarLines;
		public IStyle BarLineStyle { get; }
		public IBarOption Bar { get; }
		public ClippingMode ClippingMode => _plotConfig.ClippingMode;
		public double Offset => _plotConfig.Offset;
		public double Opacity => _plotConfig.Opacity;
		public double SymbolOpacity => _plotConfig.SymbolOpacity;
		public int SymbolSize => _plotConfig.SymbolSize;
		public ShowNulls ShowNulls => _plotConfig.ShowNulls;
		public bool Radial => _plotConfig.Radial;
		public AxisMode AxisMode => _plotConfig.AxisMode;
		public int StartAngle => _plotConfig.StartAngle;
		public int Sweep => _plotConfig.Sweep;
		public double InnerRadius => _plotConfig.InnerRadius;
		public IStyle Style { get; }
		public IStyle SymbolStyle { get; }
		public SymbolShape SymbolShape => _plotConfig.SymbolShape;
		public bool SwapAxes => _plotConfig.SwapAxes;
		public bool Symbols => _plotConfig.Symbols;
		public LineAspect LineAspect => _plotConfig.LineAspect;
		public ITextConfig Text { get; }
		public ITooltipConfig Tooltip { get; }
		public IItemCollection<IRule> Rules { get; }
		public IItemCollection<IOverlay> Overlays { get; }
		public IItemCollection<IPointer> Pointers { get; }
		public IItemCollection<ICustomLabel> CustomLabels { get; }
		public bool UnpivotData => _plotConfig.UnpivotData;

		/// <summary>
		/// Style wrapper for plot-level styles whose default border color comes from evaluating the
		/// model's BorderColor.Default expression.
		/// </summary>
		private class PlotDesignStyle : DesignStyle
		{
			public PlotDesignStyle(Style style, IExpressionEvaluatorService expressionEvaluator)
				: base(style, expressionEvaluator)
			{
			}

			/// <summary>
			/// Evaluates on each read, with an empty string as the fallback passed to
			/// ReportDesignHelpers.Evaluate.
			/// </summary>
			public override string DefaultBorderColor => ReportDesignHelpers.Evaluate<string>(Evaluator, Style.BorderColor.Default, "");
		}
	}
}
