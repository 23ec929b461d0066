/*
 * Builds the data model for a cartesian plot in which each value encoding gets its own group and
 * all groups share one x dimension. Initialization runs in a fixed order. First the groups are
 * created. Then each group receives its series: one per detail key, or a single series when no
 * non-mirror detail exists. Points are then built from each group's filtered series list. Finally
 * null-excluding filters run and the filtered series are gathered into the plot-wide series list.
 * Each point is added to the plot list, its series and its group together, so all three stay in
 * step.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Basic.Collections;
	using GrapeCity.DataVisualization.Chart.Abstract;
	using System.Linq;
	using GrapeCity.DataVisualization.Chart.AreaChart;
	using GrapeCity.DataVisualization.Chart.BarChart;
	using GrapeCity.DataVisualization.Chart.BoxChart;
	using GrapeCity.DataVisualization.Chart.BubbleChart;
	using GrapeCity.DataVisualization.Chart.ColumnChart;
	using GrapeCity.DataVisualization.Chart.Highlight;
	using GrapeCity.DataVisualization.Chart._20x20_3D;
	using GrapeCity.DataVisualization.Chart.Line3DChart;
	using GrapeCity.DataVisualization.Chart.LineChart;
	using GrapeCity.DataVisualization.Chart.Marker;
	using GrapeCity.DataVisualization.Chart.ParetoChart;
	using GrapeCity.DataVisualization.Chart.PieChart;
	using GrapeCity.DataVisualization.Chart.PieChart.Label;
	using GrapeCity.DataVisualization.Chart.PieChart.Label.Visitor;
	using GrapeCity.DataVisualization.Chart.PolarChart;
	using GrapeCity.DataVisualization.Chart.PolarChart.Abstract;
	using GrapeCity.DataVisualization.Chart.PolarChart.Label;
	using GrapeCity.DataVisualization.Chart.PolarChart.Label.Visitor;
	using GrapeCity.DataVisualization.Chart.RadarChart;
	using GrapeCity.DataVisualization.Chart.ScatterChart;
	using GrapeCity.DataVisualization.Chart.Style;
	using GrapeCity.DataVisualization.Chart.Style.Abstract;
	using GrapeCity.DataVisualization.Chart.Text;
	using GrapeCity.DataVisualization.Chart.Trendline;
	using GrapeCity.DataVisualization.Chart.Trendline.Abstract;
	using GrapeCity.DataVisualization.Infrastructure;
	using GrapeCity.DataVisualization.Options;

	public class _CartesianSingleValuePlotDataModel : _CartesianPlotDataModel
	{
		public _CartesianSingleValuePlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition) : base(dataSlices, definition)
		{
		}

		/// <summary>
		/// The x dimension is built once and shared by every group, while each y dimension comes
		/// from its own value definition. For example, two value definitions give two groups with
		/// the same x.
		/// </summary>
		protected List<ICartesianGroupDataModel> _createGroups()
		{
			List<ICartesianGroupDataModel> groups = new List<ICartesianGroupDataModel>();

			IValueEncodingDefinition[] valueDefinitions = this._cartesianPlotDefinition()._valueDefinitions();
			IDimension xDimension = this._createXDimension(null, this._dataSlices);

			for (int i = 0; i < valueDefinitions.Length; i++)
			{
				IValueEncodingDefinition valueDefinition = valueDefinitions[i];
				IDimension yDimension = this._createYDimension(valueDefinition, this._dataSlices);
				groups.push(this._createGroup(xDimension, yDimension, null, valueDefinition, this._dataSlices));
			}

			return groups;
		}

		/// <summary>
		/// Series must be attached to groups before _createPoints runs, because points are created
		/// per series of each group. The plot series list is replaced with a new list here, so each
		/// group's filtered series are appended only after its null filter has been applied.
		/// </summary>
		public override void _initialize()
		{
			List<ICartesianGroupDataModel> groups = this._createGroups();
			this._createGroupSeriesList(groups);
			this.___groups = groups;
			this.___points = this._createPoints(groups);
			this.___seriesList = new List<ICartesianSeriesDataModel>();

			foreach (ICartesianGroupDataModel group in groups)
			{
				this._excludeNullsFilterSeriesList(group._seriesList());
				this.___seriesList.push(group._filteredSeriesList().toArray());
			}
		}

		protected void _createGroupSeriesList(List<ICartesianGroupDataModel> groups)
		{
			// Details in the Mirror group never split series. Of the remaining definitions, only
			// the first one is used.
			List<ISingleDataFieldDetailEncodingDefinition> detailSliceDefinitions = this._cartesianPlotDefinition()._detailDefinitions().filter(detailDefinition => detailDefinition._group != Group.Mirror);

			// With no splitting detail, each group gets one series over the group's own slices,
			// and a null result is not added.
			if (detailSliceDefinitions == null || detailSliceDefinitions.Count <= 0)
			{
				foreach (ICartesianGroupDataModel grp in groups)
				{
					ICartesianSeriesDataModel cartesianSeries = this._createSeries(grp, null, grp._dataSlices);
					if (cartesianSeries != null)
						grp._seriesList().push(cartesianSeries);
				}

				return;
			}

			ISingleDataFieldDetailEncodingDefinition ddef = detailSliceDefinitions.get(0);

			IQuery query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(this._dataSlices, null, null);
			// Groups the plot's data slices by the detail field, ordered by its sort definition,
			// and walks the resulting grouping tree depth first. For each visited node, every
			// group gets a series keyed by the node's key and limited to that node's slices. For
			// example, detail keys A and B with two groups yield two series in each group.
			_TreeNodeUtility._traverseDFS<IQueryGrouping>(
				query
					.groupBy(new List<QueryGroupByOption>
					{
						new QueryGroupByOption(new _GroupingDefinition(ddef._dataFieldDefinition, ddef._sortDefinition, null))
					})
					.query()
					.groups,
				new _TreeNodeTraverseCallback<IQueryGrouping>(
					(target, depth) =>
					{
						foreach (ICartesianGroupDataModel group in groups)
						{
							ICartesianSeriesDataModel cartesianSeries = this._createSeries(group, new _DetailValue(ddef, target.key), target._dataSlices);
							group._seriesList().push(cartesianSeries);
						}
					}),
				0);
		}

		/// <summary>
		/// Produces one point per series, or one point per data slice of the series when the y
		/// definition uses the List aggregate.
		/// </summary>
		protected List<ICartesianPointDataModel> _createPoints(List<ICartesianGroupDataModel> groups)
		{
			List<ICartesianPointDataModel> points = new List<ICartesianPointDataModel>();

			foreach (ICartesianGroupDataModel group in groups)
			{
				IDimensionValueBuilder buildInDimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(group._yValueDefinition(), null, null);
				IDimension y = group._y();
				List<ICartesianSeriesDataModel> seriesList = group._filteredSeriesList();
				IValueEncodingDefinition yDef = group._yValueDefinition();

				// A group whose y definition has no built-in value builder contributes no points.
				if (buildInDimensionValueBuilder == null)
					continue;

				// A single zero dimension value is shared by all points of the group.
				_ZeroDimensionValue zeroDimensionValue = new _ZeroDimensionValue();

				foreach (ICartesianSeriesDataModel series in seriesList)
				{
					IAggregateValueEncodingDefinition aggrDef = yDef as IAggregateValueEncodingDefinition;
					bool isListAggregate = aggrDef != null && aggrDef._getAggregate() == Aggregate.List;

					if (isListAggregate)
					{
						series._dataSlices.forEach(
							new IIterableCallBackType<IDataSlices>(dataSlices =>
							{
								List<IDimensionValue> sliceDimensionValues = buildInDimensionValueBuilder._buildDimensionValues(dataSlices, yDef);
								List<IDimensionValue> sliceUniqueDimensionValues = new List<IDimensionValue>();

								// For an ordinal y, raw values are mapped back to the dimension's
								// own value objects by data-type equality, keeping the first
								// match. A value with no match is dropped. For example, raw values
								// 3 and 7 against a dimension holding only 7 keep just the
								// dimension's 7.
								if (y is IOrdinalDimension)
								{
									foreach (IDimensionValue value in sliceDimensionValues)
									{
										foreach (IDimensionValue dimensionValue in y._dimensionValues())
										{
											if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, value.rawValue))
											{
												sliceUniqueDimensionValues.push(dimensionValue);
												break;
											}
										}
									}
								}
								else
								{
									sliceUniqueDimensionValues = sliceDimensionValues;
								}

								ICartesianPointDataModel slicePoint = this._createPoint(group, dataSlices, zeroDimensionValue, sliceUniqueDimensionValues, series._detailValue());
								// This return leaves only the callback for this slice, so the
								// remaining slices still produce points.
								if (slicePoint == null)
									return;

								points.push(slicePoint);
								// The point is linked to its series and then registered in the
								// series and group lists as well as the plot list.
								slicePoint._setSeries(series);
								series.points().push(slicePoint);
								group._points().push(slicePoint);
							}));

						continue;
					}

					// Non-list path: the same mapping as above, but over all of the series' slices
					// at once, giving at most one point per series.
					List<IDimensionValue> dimensionValues = buildInDimensionValueBuilder._buildDimensionValues(series._dataSlices, yDef);

					List<IDimensionValue> uniqueDimensionValues = new List<IDimensionValue>();

					if (y is IOrdinalDimension)
					{
						foreach (IDimensionValue value in dimensionValues)
						{
							foreach (IDimensionValue dimensionValue in y._dimensionValues())
							{
								if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, value.rawValue))
								{
									uniqueDimensionValues.push(dimensionValue);
									break;
								}
							}
						}
					}
					else
					{
						uniqueDimensionValues = dimensionValues;
					}

					ICartesianPointDataModel point = this._createPoint(group, series._dataSlices, zeroDimensionValue, uniqueDimensionValues, series._detailValue());
					if (point == null)
						continue;

					points.push(point);
					point._setSeries(series);
					series.points().push(point);
					group._points().push(point);
				}
			}

			return points;
		}
	}
}
