/*
 * Works out and caches the color of each Sankey flow from the plot's flow color mode.
 * _calculateColor returns a color already stored on the flow view; otherwise _calculateColorFlow
 * picks one. Iterator mode maps the flow weight to a value color or falls back to an iterator.
 * Source and Target use a node's palette color, and Gradient joins both node colors into a
 * two-stop gradient.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization;



using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;



namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyFlowPointColorBuilder : _PointColorBuilder<ISankeyFlowView>, ISankeyFlowPointColorBuilder
	{
		/// <summary>
		/// Only flow views can be colored here; any other point view raises an Unknown runtime
		/// error.
		/// </summary>
		protected override ISankeyFlowView _toPointView(IPointView pointView)
		{
			if (pointView is ISankeyFlowView)
			{
				return (ISankeyFlowView)pointView;
			}
			throw new RuntimeError(ErrorCode.Unknown);
		}
		protected override IColor _calculateColor(ISankeyFlowView pointView)
		{
			// The result is stored on the flow view so later calls skip the work; a null result is
			// stored too but counts as uncached, so it is recomputed next call.
			if (pointView._color != null)
			{
				return pointView._color;
			}
			else
			{
				IColor color = null;
				color = this._calculateColorFlow(pointView);
				pointView._color = color;
				return color;
			}
		}
		private IColor _calculateColorFlow(ISankeyFlowView flowView)
		{
			IColor color = null;
			// The mode is read from the owning plot's flow configuration, so every flow of one
			// plot uses the same mode.
			var colorMode = flowView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.colorMode;
			switch (colorMode)
			{
				case GrapeCity.DataVisualization.Options.SankeyColorMode.Iterator:
				{
					color = this._calculateValueFlowColor(flowView);
					// A value color from the weight wins; only when it is null does the flow take
					// the next iterator color.
					if (color == null)
					{
						color = this._iterateFlowColor(flowView._getSankeyPlotView()).NextColor(true);
					}
					break;
				}
				case GrapeCity.DataVisualization.Options.SankeyColorMode.Source:
				{
					color = flowView._getSourceNodeView()._paletteColor;
					break;
				}
				case GrapeCity.DataVisualization.Options.SankeyColorMode.Target:
				{
					// A missing target node yields null rather than an error.
					color = _getTargetModeColor(flowView._getTargetNodeView());
					break;
				}
				case GrapeCity.DataVisualization.Options.SankeyColorMode.Gradient:
				{
					color = _getGradientModeColor(flowView._getSourceNodeView(), flowView._getTargetNodeView());
					break;
				}
			}
			return color;
		}
		private IColorIterator _iterateFlowColor(ISankeyPlotView plotView)
		{
			// A flow-specific iterator on the plot definition takes precedence over the plot
			// area's shared iterator.
			IColorIterator colorIterator = plotView._getSankeyPlotDefinition()._flowColorIterator();
			if (colorIterator != null)
			{
				return colorIterator;
			}
			else
			{
				return plotView._getLayoutView()._getPlotAreaView()._colorIterator;
			}
		}
		private IColor _calculateValueFlowColor(ISankeyFlowView flowView)
		{
			var plotView = flowView._getSankeyPlotView();
			var valueColorProvider = plotView._getSankeyPlotDefinition()._flowValueColorProvider;
			var valueEncodingDefinitions = plotView._getSankeyPlotDefinition()._encodingsDefinition._valueEncodingDefinitions;
			// Without any value encoding there is nothing to map, so null is returned and Iterator
			// mode falls back to the iterator.
			if (valueEncodingDefinitions.Count > 0)
			{
				// Only the first value encoding's data field is consulted, to decide whether the
				// weight is read as a date.
				var valueDataField = (valueEncodingDefinitions[0] as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._dataField;
				var colorField = flowView._weight;
				DataValueType colorValue = _DataValueTypeExtension._toDataValueType(colorField);
				if (valueDataField is IDateDataField)
				{
					// For a date field with a weight present, the weight is wrapped as a Date for
					// the provider; a null weight keeps the value from _toDataValueType.
					if (colorField.HasValue)
					{
						colorValue = (DataValueType)new Date(colorField, (TimeZoneInfo)null);
					}
					return valueColorProvider._colorWithValue(colorValue);
				}
				else
				{
					return valueColorProvider._colorWithValue(colorValue);
				}
			}
			return null;
		}
		protected virtual IColor? _getTargetModeColor(ISankeyNodeView targetNode)
		{
			if (targetNode != null)
			{
				return targetNode._paletteColor;
			}
			else
			{
				return null;
			}
		}
		protected virtual IColor? _getGradientModeColor(ISankeyNodeView sourceNode, ISankeyNodeView? targetNode)
		{
			IColor? sourceColor = null;
			IColor? targetColor = null;
			// Gradient mode needs a target node and palette colors on both nodes; otherwise it
			// yields null.
			if (targetNode != null)
			{
				sourceColor = sourceNode._paletteColor;
				targetColor = targetNode._paletteColor;
				if (sourceColor != null && targetColor != null)
				{
					return this._createFlowGradientColor(sourceColor, targetColor);
				}
			}
			return null;
		}
		public IColor _createFlowGradientColor(IColor sourceColor, IColor targetColor)
		{
			// Each matched pair joins the source's last color stop to the target's first stop.
			// Example: source linear stops red then blue with target CSS green give a linear
			// gradient from blue at 0 to green at 1.
			if (sourceColor is ICssColor cssSourceColorObj && targetColor is ICssColor cssTargetColorObj)
			{
				return this._createFlowLinearGradientColor(cssSourceColorObj.color, cssTargetColorObj.color); //change it to linear gradient for link and node color gradient sync
			}
			else if (sourceColor is ILinearGradientColor sourceLinearGradientColor && targetColor is ICssColor targetCssColor)
			{
				return this._createFlowLinearGradientColor(sourceLinearGradientColor.colorStops[sourceLinearGradientColor.colorStops.Count - 1].color, targetCssColor.color);
			}
			else if (sourceColor is ICssColor sourceCssColor && targetColor is ILinearGradientColor targetLinearGradientColor)
			{
				return this._createFlowLinearGradientColor(sourceCssColor.color, targetLinearGradientColor.colorStops[0].color);
			}
			else if (sourceColor is ICssColor sourceCssColorType && targetColor is IRadialGradientColor targetRadialGradientColor)
			{
				// A radial side makes the result radial; a linear source with a radial target, or
				// the reverse, matches no pair and returns the source color.
				return this._createFlowRadialGradientColor(sourceCssColorType.color, targetRadialGradientColor.colorStops[0].color);
			}
			else if (sourceColor is IRadialGradientColor sourceRadialGradientColor && targetColor is ICssColor targetCssColorStyle)
			{
				return this._createFlowRadialGradientColor(sourceRadialGradientColor.colorStops[sourceRadialGradientColor.colorStops.Count - 1].color, targetCssColorStyle.color);
			}
			else if (sourceColor is IRadialGradientColor sourceRadialColor && targetColor is IRadialGradientColor targetRadialColor)
			{
				return this._createFlowRadialGradientColor(sourceRadialColor.colorStops[sourceRadialColor.colorStops.Count - 1].color, targetRadialColor.colorStops[0].color);
			}
			else if (sourceColor is ILinearGradientColor sourceLinearColor && targetColor is ILinearGradientColor targetLinearColor)
			{
				return this._createFlowLinearGradientColor(sourceLinearColor.colorStops[sourceLinearColor.colorStops.Count - 1].color, targetLinearColor.colorStops[0].color);
			}
			else if (sourceColor is IPatternColor)
			{
				return sourceColor;
			}
			else if (targetColor is ICssColor || targetColor is ILinearGradientColor || targetColor is IRadialGradientColor)
			{
				return sourceColor;
			}
			return sourceColor;


		}

		private ILinearGradientColor _createFlowLinearGradientColor(string startColor, string endColor)
		{
			var colorStops = new List<IColorStop>()
			{
				new _ColorStop(startColor,0),
				new _ColorStop(endColor,1),
			};
			// Stops at offsets 0 and 1 span the whole gradient, laid along a 90-degree angle.
			return _LinearGradientColor._fromDegree(90, colorStops);
		}
		private IRadialGradientColor _createFlowRadialGradientColor(string startColor, string endColor)
		{
			var colorStops = new List<IColorStop>()
			{
				new _ColorStop(startColor,0),
				new _ColorStop(endColor,1),
			};
			// Start and end circles share the center (0.5, 0.5) and radius 0.5.
			var center = new Point(0.5, 0.5);
			return new _RadialGradientColor(center, 0.5, center, 0.5, colorStops);
		}
	}
}
