/*
 * Sets up and applies a continuous, gradient-style legend that merges several numeric definitions.
 * `_setUp` scans the point views chosen by the default legend data-points policy and widens the
 * merged legend's minimum and maximum with each definition's aggregated value. `_apply` then
 * handles color legends with gradients enabled. It builds color stops, rounds the range to nice
 * tick bounds through a linear axis scale, and writes the ticks, domain and stops into the
 * legend's linear scale. `_getColorByPoint` later reads that scale to map a point's value to a
 * color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.DataModel;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Dt = GrapeCity.DataVisualization.Chart.DataModel;
using Rd = GrapeCity.DataVisualization.Chart.RenderingData;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedLinearLegendInitializer : 
_MergedLegendInitializer<_MergedLinearLegendDataModel, 
_NumbericBaseLegendEncodingDefinition>
	{
		public _MergedLinearLegendInitializer(IPlotAreaView plotAreaView, _MergedLinearLegendDataModel legend, List<_NumbericBaseLegendEncodingDefinition> definition):base( plotAreaView,  legend,  definition) {
		}

		protected override void _setUp() {
			var pluginOptions = _plotAreaView._getDefinition()._plotAreaOption.plugins;
			var pluginCollection = _plotAreaView._getDefinition()._pluginCollection; /* PluginCollection */
			// The points scanned are the ones the default policy returns for this legend, the plot
			// area's plugin options and its plugin collection.
			var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend, pluginOptions, pluginCollection)._getPointViews(_plotAreaView, _mergedLegend);
			foreach(var def in _definitions)
            {
				foreach(var pv in pointViews)
                {
					// A definition only counts points from its own plot, so values from other
					// plots never enter its range.
					if (pv._getPlotView()._getDefinition() != def._plotDefinition) {
						continue;
					}
					double? v = (double?)pv._getAggregateValue(def._fieldDefinition()._dataField, new Aggregate?(def._aggregate()), (int?)null); /* number */
					// Null and NaN values are skipped. If every value is skipped, the minimum and
					// maximum keep their earlier values, which may still be null.
					if (v == null || Functions.isNaN(v)) {
						continue;
					}
					// Example: aggregated values 3, 8 and 5 leave the maximum at 8 and the minimum
					// at 3.
					if (_mergedLegend.__maximum == null || _mergedLegend.__maximum < v) {
						_mergedLegend.__maximum = v;
					}
					if (_mergedLegend.__minimum == null || _mergedLegend.__minimum > v) {
						_mergedLegend.__minimum = v;
					}
				}
			}
		}

		protected override void _apply() {
			if (_LegendUtility._isType(_mergedLegend, LegendType.Color)) {
				_applyColor(_plotAreaView);
			}
			
			// The adopter step runs for every legend type, after any color work.
			_adopterApply(_plotAreaView);
		}

		public void _applyColor(IPlotAreaView plotAreaView) {
			List<string> colors = default(List<string>);
			List<IColorStop> colorStops; int i1 = default(int);
			var gradient = _mergedLegend._option.gradient; /* ILegendGradientOption */
			if (!gradient.enabled) {
				return;
			}
			colorStops = new List<IColorStop>();
			colors = gradient.palette;
			// With no palette, the first CSS color from the plot area's iterator is used at both
			// ends, giving a flat gradient; it may be null if the iterator has none.
			if (colors == null || colors.Count <= 0) {
				colorStops = new List<IColorStop>() { new _ColorStop(_defaultColor(plotAreaView), 0), new _ColorStop(_defaultColor(plotAreaView), 1)};
			} else if (colors.Count == 1) {
				colorStops = new List<IColorStop>() { new _ColorStop(colors[0], 0), new _ColorStop(colors[0], 1)};
			} else {
				for (i1 = 0; i1 < colors.Count; i1++) {
					// Stops are evenly spaced. For example, three colors get offsets 0, 0.5 and 1.
					colorStops.Add(new _ColorStop(colors[i1], (double)i1 / (double)(colors.Count - 1)));
				}
			}
			_updateGradientLegendDomain(colorStops, gradient);
		}

		private string _defaultColor(IPlotAreaView plotAreaView) {
			var it = _getColorIterator(plotAreaView);
			var c = it._next(true); /* Chart.IColor */
			// Non-CSS colors are skipped until a CSS color appears or the iterator returns null.
			while (c is not _CssColor && c != null) {
				c = it._next(true);
			}
			
			if (c is _CssColor) {
				return ((_CssColor)c).color;;
			}
			
			return null;
		}

		private void _updateGradientLegendDomain(List<IColorStop> colorStops, ILegendGradientOption legendGradientOption) {
			var scale = new _LinearAxisScale(_YLinearAxisScalePolicy._yLinearAxisScalePolicy, null); /* Chart.ILinearAxisScale */
			scale._setDomain(new List<double?>() { _mergedLegend.__minimum, _mergedLegend.__maximum});
			scale._setRange(new List<double>() { 0});
			double? unit = legendGradientOption.unit; /* number */
			if (unit != null) {
				// The major unit is overridden only when the gradient option supplies one;
				// otherwise the scale keeps its own unit.
				scale._setMajorUnit(legendGradientOption.unit);
			}
			// The data minimum and maximum are replaced by the scale's rounded bounds, so the
			// stored range can be wider than the data.
			_mergedLegend.__maximum = scale.niceMax();
			_mergedLegend.__minimum = scale.niceMin();
			var ticks = scale.ticks();
			_mergedLegend.__ticks = ticks;
			// A single tick sets only the lower domain end, passing null for the upper. With no
			// ticks, the domain is left untouched, but the color stops below are still applied.
			if (ticks.Count == 1) {
				_mergedLegend._linearScale()._updateDomain(ticks[0], null);
			} else if (ticks.Count > 1) {
				_mergedLegend._linearScale()._updateDomain(ticks[0], ticks[ticks.Count - 1]);
			}
			_mergedLegend._linearScale()._updateRange(colorStops);
		}

		public IColor _getColorByPoint(IPointView pointView) {
			double? v = default(double?);
			// Only the first definition decides point colors, even when several definitions are
			// merged.
			var def = ArrayExtension.get(_definitions, 0); /* Dt._NumbericBaseLegendEncodingDefinition */
			if (Is._NumbericLegendEncodingDefinition(def)) {
				var d = (Dt._NumbericLegendEncodingDefinition)def; /* Dt._NumbericLegendEncodingDefinition */
				v = (double?)pointView._getAggregateValue(d._fieldDefinition()._dataField, new Aggregate?(d._aggregate()), (int?)null); /* number */
				// A point with no aggregated value, or a definition that is not the plain numeric
				// kind, gets no color (null).
				if (v == null) {
					return null;;
				}
				
				return new _CssColor(_mergedLegend._linearScale()._scaleValue((double)v).color);
			}
			
			return null;
		}
	}
}
