/*
 * Represents one chart data point for rendering. It combines the point's report-model definition
 * with the data cell it belongs to, and that cell also acts as the expression evaluator. Data
 * values, style, marker, data label, action and tooltip are each built or evaluated on first
 * access and then cached in a field. Style, marker, label and action objects are created through
 * the owning chart's rendering context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using ActionType = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed partial class ChartDataPoint2 : IChartDataPoint
	{
		/// <summary>
		/// The owner passed in as IChart is cast to the concrete Chart, so any other IChart
		/// implementation causes an InvalidCastException in the constructor.
		/// </summary>
		private readonly Chart chart;

		private readonly IDataScopeInternal dataScope;

		private readonly PageReportModel.DataPoint dataPoint;

		/// <summary>
		/// Holds the results of evaluating each DataValue expression in the data cell, in
		/// definition order; it stays null until DataValues is first read.
		/// </summary>
		private object[] dataValues;

		private IAction action;

		private string toolTip;

		private IStyle style;

		private IMarker marker;

		private IDataLabel dataLabel;

		private System.Collections.ObjectModel.Collection<ImageMapArea> mapAreas;

		public ChartDataPoint2(IChart owner, PageReportModel.DataPoint definition, IDataScopeInternal dataCell)
		{
			if (owner == null)
			{
				throw new ArgumentNullException(nameof(owner));
			}
			if (definition == null)
			{
				throw new ArgumentNullException(nameof(definition));
			}
			if (dataCell == null)
			{
				throw new ArgumentNullException("dataCell");
			}
			chart = (Chart)owner;
			dataPoint = definition;
			dataScope = dataCell;
		}

		public DataElementOutput DataElementOutput
		{
			get
			{
				return DataElementOutput.Output;
			}
		}

		public object[] DataValues
		{
			get
			{
				// For example, a definition with two data values yields a two-element array,
				// evaluated once in this point's scope.
				return dataValues ?? (dataValues = dataPoint.DataValues.Select((PageReportModel.DataValue value) => dataScope.Evaluate(value.Value)).ToArray());
			}
		}

		CustomPropertyCollection IChartDataPoint.CustomProperties
		{
			get
			{
				return CustomProperties;
			}
		}

		public System.Collections.ObjectModel.Collection<ImageMapArea> MapAreas
		{
			get
			{
				if (mapAreas == null)
				{
					mapAreas = new System.Collections.ObjectModel.Collection<ImageMapArea>();
				}
				return mapAreas;
			}
		}

		public IStyle Style
		{
			get
			{
				return style ?? (style = chart.RenderingContext.CreateStyleEvaluator(dataPoint.Style, ExpressionEvaluator));
			}
		}

		public IMarker Marker
		{
			get
			{
				// A missing marker definition returns null and nothing is cached, so the
				// definition is checked again on each read.
				if (dataPoint.Marker == null)
				{
					return null;
				}
				return marker ?? (marker = new ChartMarker(dataPoint.Marker, ExpressionEvaluator, chart.RenderingContext));
			}
		}

		public IDataLabel DataLabel
		{
			get
			{
				// The chart's rendering context serves as the style evaluator factory for the
				// label.
				return dataLabel ?? (dataLabel = new ChartDataLabel(dataPoint.DataLabel, ExpressionEvaluator, chart.RenderingContext));
			}
		}

		public IEnumerable<KeyValuePair<string, string>> StyleProperties
		{
			get
			{
				// Yields only the chart-level properties whose names SupportedChartProperties
				// accepts, evaluating each value in this data point's scope. Nothing is cached, so
				// every enumeration evaluates again, and Convert.ToString turns a null result into
				// an empty string.
				foreach (PageReportModel.Property item in chart.Definition.Properties)
				{
					if (SupportedChartProperties.IsSupported(item.Name))
					{
						string value = Convert.ToString(ExpressionEvaluator.Evaluate(item.Value));
						yield return new KeyValuePair<string, string>(item.Name, value);
					}
				}
			}
		}

		public bool ShowBeginEndMarkersOnly
		{
			get
			{
				return dataPoint.ShowBeginEndMarkersOnly;
			}
		}

		private IExpressionEvaluatorService ExpressionEvaluator
		{
			get
			{
				return dataScope;
			}
		}

		public IAction Action
		{
			get
			{
				// No action object is created when the definition's action is empty.
				if (dataPoint.Action.IsEmpty())
				{
					return null;
				}
				return action ?? (action = chart.RenderingContext.CreateAction(chart, dataPoint.Action, dataScope, null));
			}
		}

		public string ToolTip
		{
			get
			{
				// An empty tooltip expression returns null. Otherwise the evaluated value is
				// formatted through the chart's FormatString, which maps null and DBNull to an
				// empty string.
				if (dataPoint.ToolTip == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				{
					return null;
				}
				return toolTip ?? (toolTip = chart.FormatString(dataScope.Evaluate(dataPoint.ToolTip)));
			}
		}

		/// <summary>
		/// Marker view over a model marker definition. Its style evaluator is created once and
		/// cached, while type and size are read from the definition on each access.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		
		private sealed class ChartMarker : IMarker
		{
			private readonly PageReportModel.Marker markerDefinition;

			private readonly IExpressionEvaluatorService evaluator;

			private readonly IStyleEvaluatorFactory styleFactory;

			private IStyle style;

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.LayoutRules", "SA1500:CurlyBracketsForMultiLineStatementsMustNotShareLine", Justification = "Reviewed. Suppression is OK here.")]
			public ChartMarker(PageReportModel.Marker marker, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			{
				if (marker == null) { throw new ArgumentNullException(nameof(marker)); }
				if (expressionEvaluator == null) { throw new ArgumentNullException(nameof(expressionEvaluator)); }
				markerDefinition = marker;
				evaluator = expressionEvaluator;
				styleFactory = styleEvaluatorFactory;
			}

			public MarkerType Type
			{
				get
				{
					// The cast maps the model marker type to the rendering MarkerType by its
					// underlying numeric value.
					return (MarkerType)markerDefinition.Type;
				}
			}

			public IStyle Style
			{
				get
				{
					return style ?? (style = styleFactory.CreateStyleEvaluator(markerDefinition.Style, evaluator));
				}
			}

			public PageReportModel.Length Size
			{
				get
				{
					return markerDefinition.Size;
				}
			}
		}
	}
}
