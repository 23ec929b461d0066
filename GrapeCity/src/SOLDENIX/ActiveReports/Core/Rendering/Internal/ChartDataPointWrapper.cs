/*
 * Presents one chart data point by pairing its report definition with the data cell it belongs to.
 * That cell's scope evaluates every expression the point needs. Values, style, marker, data label,
 * action and tooltip are each computed on first read and kept in a field, so repeated reads return
 * the same object. The chart's RenderingContext supplies style evaluators, action creation and the
 * text formatting used for tooltips. The nested MarkerAdapter and the DataLabelAdapter take the
 * same scope and RenderingContext, so marker and label expressions also resolve against this
 * point's cell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Chart = GrapeCity.ActiveReports.Rendering.Components.Chart.Chart;
	using DataValue = GrapeCity.ActiveReports.PageReportModel.DataValue;
	internal sealed class ChartDataPointWrapper : IChartDataPoint
	{
		private readonly Chart chart;

		private readonly IDataScopeInternal dataScope;

		private readonly DataPoint definition;

		private object[] dataValues;

		private IAction action;

		private string toolTip;

		private IStyle style;

		private IMarker marker;

		private IDataLabel dataLabel;

		private Collection<ImageMapArea> mapAreas;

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
				// Evaluates each DataValue expression in the definition in order, through
				// EvaluateDataValue, and caches the resulting array. The result has one element
				// for each definition value.
				return dataValues ?? (dataValues = definition.DataValues.Select(EvaluateDataValue).ToArray());
			}
		}

		CustomPropertyCollection IChartDataPoint.CustomProperties
		{
			get
			{
				return CustomProperties;
			}
		}

		public CustomPropertyCollection CustomProperties
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string DataElementName
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public Collection<ImageMapArea> MapAreas
		{
			get
			{
				if (mapAreas == null)
				{
					mapAreas = new Collection<ImageMapArea>();
				}
				return mapAreas;
			}
		}

		public IStyle Style
		{
			get
			{
				// The style evaluator is created once, from the point's own style definition, and
				// is bound to this cell's scope.
				return style ?? (style = chart.RenderingContext.CreateStyleEvaluator(definition.Style, ExpressionEvaluator));
			}
		}

		public IMarker Marker
		{
			get
			{
				// With no marker defined, null is returned and nothing is cached, so the check is
				// made on every read.
				if (definition.Marker == null)
				{
					return null;
				}
				return marker ?? (marker = new MarkerAdapter(definition.Marker, ExpressionEvaluator, chart.RenderingContext));
			}
		}

		public IDataLabel DataLabel
		{
			get
			{
				// DataLabelAdapter rejects a null DataLabel with ArgumentNullException, so reading
				// this property needs a definition that has a data label.
				return dataLabel ?? (dataLabel = new DataLabelAdapter(definition.DataLabel, ExpressionEvaluator, chart.RenderingContext));
			}
		}

		/// <summary>
		/// Not cached: each enumeration goes over the chart-level properties again. Properties the
		/// registry does not support are skipped. Each remaining value is evaluated in this point's
		/// scope, so the same chart property can give a different string for each point.
		/// Convert.ToString turns a null result into an empty string.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> StyleProperties
		{
			get
			{
				foreach (Property property in chart.Definition.Properties)
				{
					if (!ChartPropertyRegistry.IsSupported(property.Name))
					{
						continue;
					}
					string value = Convert.ToString(ExpressionEvaluator.Evaluate(property.Value));
					yield return new KeyValuePair<string, string>(property.Name, value);
				}
			}
		}

		public bool ShowBeginEndMarkersOnly
		{
			get
			{
				return definition.ShowBeginEndMarkersOnly;
			}
		}

		/// <summary>
		/// The data cell scope also serves as the expression evaluator, so every expression on this
		/// point resolves against its own series/category cell.
		/// </summary>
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
				// An empty action definition yields null before any action object is created.
				if (definition.Action.IsEmpty())
				{
					return null;
				}
				return action ?? (action = chart.RenderingContext.CreateAction(chart, definition.Action, dataScope, null));
			}
		}

		public string ToolTip
		{
			get
			{
				// A tooltip expression equal to ExpressionInfo.EmptyString returns null without
				// being evaluated. Any other tooltip is evaluated in the cell scope, formatted
				// through the chart's text layout service, and cached.
				if (definition.ToolTip == ExpressionInfo.EmptyString)
				{
					return null;
				}
				return toolTip ?? (toolTip = ChartExtensions2.FormatString(chart, dataScope.Evaluate(definition.ToolTip)));
			}
		}

		public ChartDataPointWrapper(IChart owner, DataPoint definition, IDataScopeInternal dataCell)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			if (definition == null)
			{
				throw new ArgumentNullException("definition");
			}
			if (dataCell == null)
			{
				throw new ArgumentNullException("dataCell");
			}
			// The owner is stored as the concrete Chart so that RenderingContext and Definition
			// can be reached; any other IChart implementation throws InvalidCastException here.
			chart = (Chart)owner;
			this.definition = definition;
			dataScope = dataCell;
		}

		/// <summary>
		/// Projection used by DataValues, where each definition value is evaluated against this
		/// point's cell.
		/// </summary>
		private object EvaluateDataValue(DataValue dataValue)
		{
			return dataScope.Evaluate(dataValue.Value);
		}

		/// <summary>
		/// Exposes the report marker definition as an IMarker, and evaluates its style lazily in
		/// the point's scope.
		/// </summary>
		private sealed class MarkerAdapter : IMarker
		{
			private readonly PageReportModel.Marker marker;

			private readonly IExpressionEvaluatorService expressionEvaluator;

			private readonly IStyleEvaluatorFactory styleFactory;

			private IStyle style;

			public MarkerType Type
			{
				get
				{
					// Converts between the two MarkerType enums by numeric value, so their members
					// must keep matching underlying values.
					return (MarkerType)marker.Type;
				}
			}

			public IStyle Style
			{
				get
				{
					return style ?? (style = styleFactory.CreateStyleEvaluator(marker.Style, expressionEvaluator));
				}
			}

			public PageReportModel.Length Size
			{
				get
				{
					return marker.Size;
				}
			}

			public MarkerAdapter(PageReportModel.Marker marker, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleFactory)
			{
				if (marker == null)
				{
					throw new ArgumentNullException("marker");
				}
				if (expressionEvaluator == null)
				{
					throw new ArgumentNullException("expressionEvaluator");
				}
				this.marker = marker;
				this.expressionEvaluator = expressionEvaluator;
				this.styleFactory = styleFactory;
			}
		}
	}
}
