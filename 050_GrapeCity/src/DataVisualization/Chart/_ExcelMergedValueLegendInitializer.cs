/*
 * Builds the legend items for a merged value legend. For each definition in turn, it walks the
 * point views chosen by the built-in data-points policy and keeps the non-empty ones that belong
 * to that definition's plot. It groups them by key in the merged legend's key map and creates one
 * item for each key seen for the first time. Item text comes from the string format plugin when
 * one is found, else from the value's toString. All new items are appended to the legend's item
 * list at the end.
 */
namespace GrapeCity.DataVisualization.Chart 
{
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;
	
	public class _ExcelMergedValueLegendInitializer : _MergedValueLegendInitializer
	{
		public _ExcelMergedValueLegendInitializer(IPlotAreaView plotAreaView, _MergedValueLegendDataModel legend, System.Collections.Generic.List<_SingleDataFieldLegendEncodingDefinition> definition)
		: base(plotAreaView, legend, definition)
		{
		}
		
		/// <summary>
		/// Cartesian points are keyed by their series index as a double, so every point of series 2
		/// shares key 2.0 and one legend item. Other points fall back to their legend value as the
		/// key.
		/// </summary>
		protected DataValueType _buildLegendKey(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
		{
			if (pointView is ICartesianPointView)
			{
				var index = (pointView as ICartesianPointView)._getCartesianSeriesView()._getCartesianSeriesDataModel()._index();
				return (DataValueType)(double)index;
			}
			return this._buildLegendValue(pointView, definition);
		}
		
		protected override void _setUp()
		{
			var plotAreaOption = this._plotAreaView._getDefinition()._plotAreaOption;
			var pluginOptions = plotAreaOption.plugins;
			var pluginsCollection = this._plotAreaView._getDefinition()._pluginCollection;
			var dataPointsPolicy = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._mergedLegend, pluginOptions, pluginsCollection);
			var pointViews = dataPointsPolicy._getPointViews(this._plotAreaView, this._mergedLegend);
			var format = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._plotAreaView._getDefinition()._pluginCollection);
			var groups = this._definitions;
			var items = new System.Collections.Generic.List<_ItemizedValuePointLegendItem>();
			foreach (var group in groups)
			{
				foreach (var pointView in pointViews)
				{
					// Skips points drawn by a plot other than the one this definition belongs to.
					if (pointView._getPlotView()._getDefinition() == group._plotDefinition)
					{
						// Empty models neither create items nor join any key's point list.
						if (!pointView._isEmptyModel())
						{
							var key = this._buildLegendKey(pointView, group);
							// The key map is shared across all definitions, so a key first seen
							// under an earlier definition adds its points to that existing entry
							// instead of making a second item.
							var _dataPoints = this._mergedLegend._dataPointKeysMap._get(key);
							if (_dataPoints == null)
							{
								_dataPoints = new System.Collections.Generic.List<IPointView>();
								this._mergedLegend._dataPointKeysMap._set(key, _dataPoints);
								var legendValue = this._buildLegendValue(pointView, group);
								string legendString = null;
								if (format != null)
								{
									// The format string comes from this definition's field, so
									// definitions can render values differently.
									legendString = format.format(group._fieldDefinition()._format, legendValue, null);
								}
								else
								{
									legendString = legendValue.toString();
								}
								var item = new _ItemizedValuePointLegendItem(this._mergedLegend, legendString, key, legendValue, format);
								item._setSymbol(this._getLegendSymbol());
								items.push(new [] {item});
							}
							_dataPoints.push(new [] {pointView});
						}
					}
				}
			}
			// Items are pushed once, after every group is done, in first-seen key order.
			this._mergedLegend.__items.push(items.toArray());
		}
	}
}
