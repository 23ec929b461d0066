/*
 * Holds a Cartesian plot's groups, series and points, and keeps cached sums of absolute point
 * values per group, per series detail value and per x category. Points are reached by walking each
 * group's series and each series' points. _points() flattens that walk, and each total method
 * scans the flat list the first time a key is requested, then reuses the stored sum. Factory
 * methods build groups, series and points, and the point type follows the group's y value
 * definition. X and Y dimensions come from a dimension builder given the first axis option of the
 * matching type, and series filtering sets flags on series and points in place.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _CartesianPlotDataModel : _PlotDataModel, ICartesianPlotDataModel, IPlotDataModel, IDataModel, IQueryInterface
	{
		protected System.Collections.Generic.List<ICartesianGroupDataModel> ___groups;

		protected System.Collections.Generic.List<ICartesianSeriesDataModel> ___seriesList;

		protected System.Collections.Generic.List<ICartesianPointDataModel> ___points;

		/// <summary>
		/// Cache of absolute-value sums keyed by a group's position in ___groups, filled lazily by
		/// _totalValue.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<double, System.Nullable<double>> _totalsByGroup;

		/// <summary>
		/// Two-level cache: the outer key is the group position and the inner key is a series
		/// position, or -1 for a point with no matching series.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<double, System.Nullable<double>>> _totalsByGroupAndSeries;

		/// <summary>
		/// Two-level cache: the outer key is the group position and the inner key is the x value's
		/// position among the group's x dimension values.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<double, System.Nullable<double>>> _totalsByGroupAndCategory;

		public _CartesianPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition) : base(dataSlices, definition)
		{
			// All collections start empty, and the totals caches are filled only on demand by the
			// total methods.
			___groups = new System.Collections.Generic.List<ICartesianGroupDataModel>();
			___seriesList = new System.Collections.Generic.List<ICartesianSeriesDataModel>();
			___points = new System.Collections.Generic.List<ICartesianPointDataModel>();
			_totalsByGroup = new System.Collections.Generic.Dictionary<double, System.Nullable<double>>();
			_totalsByGroupAndSeries = new System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<double, System.Nullable<double>>>();
			_totalsByGroupAndCategory = new System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<double, System.Nullable<double>>>();
		}

		public ICartesianPlotDefinition _cartesianPlotDefinition()
		{
			return _definition() as ICartesianPlotDefinition;
		}

		/// <summary>
		/// Builds a new list on each call from the groups' own series lists, not from
		/// ___seriesList, and leaves out null points, so the total methods never see a null entry.
		/// </summary>
		public override System.Collections.Generic.List<IPointDataModel> _points()
		{
			System.Collections.Generic.List<IPointDataModel> points = new System.Collections.Generic.List<IPointDataModel>();
			foreach (ICartesianGroupDataModel group in _groups())
			{
				foreach (ICartesianSeriesDataModel series in group._seriesList())
				{
					foreach (ICartesianPointDataModel point in series.points())
					{
						if (point != null)
						{
							GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPointDataModel>(points, new IPointDataModel[] { point });
						}
					}
				}
			}
			return points;
		}

		public System.Collections.Generic.List<ICartesianGroupDataModel> _groups()
		{
			return ___groups;
		}

		public System.Collections.Generic.List<ICartesianSeriesDataModel> _seriesList()
		{
			return ___seriesList;
		}

		protected ICartesianGroupDataModel _createGroup(IDimension xDimension, IDimension yDimension, IValueEncodingDefinition xDefinition, IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
		{
			return new _CartesianGroupDataModel(this, xDimension, yDimension, xDefinition, valueDefinition, dataSlices);
		}

		protected ICartesianSeriesDataModel _createSeries(ICartesianGroupDataModel group, IDetailValue detailValue, IDataSlices dataSlices)
		{
			return new _CartesianSeriesDataModel(this, group, detailValue, dataSlices);
		}

		/// <summary>
		/// Returns the sum of absolute values of every point in the same group as the given point.
		/// For example, values 3, -2 and 5 give 10, so mixed signs never cancel.
		/// </summary>
		public double _totalValue(ICartesianPointDataModel point)
		{
			double groupIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(_groups(), point._group());
			System.Nullable<double> total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroup, groupIndex);
			// Only a cache miss triggers a scan. Later calls for the same group position return
			// the stored sum.
			if (!total.HasValue)
			{
				// Seeding the entry with zero lets the loop read and add to it. A group with no
				// points therefore stays at 0.
				GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(_totalsByGroup, groupIndex, 0d);
				foreach (IPointDataModel item in _points())
				{
					ICartesianPointDataModel cartesianPointDataModel = item as ICartesianPointDataModel;
					if (cartesianPointDataModel._group() == point._group())
					{
						total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroup, groupIndex);
						GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(_totalsByGroup, groupIndex, total.Value + GrapeCity.DataVisualization.TypeScript.Math.abs(cartesianPointDataModel._value()));
					}
				}
			}
			total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroup, groupIndex);
			return total.Value;
		}

		/// <summary>
		/// Returns the sum of absolute values of points whose detail value equals the given point's
		/// detail value, stored under the point's group position.
		/// </summary>
		public double _totalValueByDetailsValue(ICartesianPointDataModel point)
		{
			double groupIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(_groups(), point._group());
			// Creates the inner dictionary for this group position the first time it is seen, so
			// the lookups below always have a dictionary to use.
			if (GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroupAndSeries, groupIndex) == null)
			{
				GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(_totalsByGroupAndSeries, groupIndex, new System.Collections.Generic.Dictionary<double, System.Nullable<double>>());
			}
			System.Collections.Generic.Dictionary<double, System.Nullable<double>> dictionary = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroupAndSeries, groupIndex);
			IDetailValue detailValue = point._detailValue();
			// Stays -1 when the point has no detail value or no series in ___seriesList has an
			// equal detail value, so all such points share a single cache entry.
			double seriesIndex = -1;
			if (detailValue != null)
			{
				// The first series with an equal detail value wins, so later series with equal
				// detail values never get their own index.
				for (int i = 0; i < _seriesList().Count; i++)
				{
					ICartesianSeriesDataModel cartesianSeriesDataModel = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ICartesianSeriesDataModel>(_seriesList(), i);
					if (cartesianSeriesDataModel._detailValue() != null && _DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(detailValue, cartesianSeriesDataModel._detailValue()))
					{
						seriesIndex = i;
						break;
					}
				}
			}
			System.Nullable<double> total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, seriesIndex);
			if (!total.HasValue)
			{
				GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(dictionary, seriesIndex, 0d);
				foreach (IPointDataModel item in _points())
				{
					ICartesianPointDataModel cartesianPointDataModel = item as ICartesianPointDataModel;
					IDetailValue pointDetailValue = cartesianPointDataModel._detailValue();
					// Two null detail values count as equal, and a null never matches a non-null
					// value. Matching uses the detail value alone, not the point's group.
					bool matches = pointDetailValue == null
						? detailValue == null
						: detailValue != null && _DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(pointDetailValue, detailValue);
					if (matches)
					{
						total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, seriesIndex);
						GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(dictionary, seriesIndex, total.Value + GrapeCity.DataVisualization.TypeScript.Math.abs(cartesianPointDataModel._value()));
					}
				}
			}
			total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, seriesIndex);
			return total.Value;
		}

		/// <summary>
		/// Returns the sum of absolute values of the points in the point's group that share its x
		/// category. For example, two series at the same category with values 4 and -6 give 10.
		/// </summary>
		public double _totalValueByCategoryValue(ICartesianPointDataModel point)
		{
			double groupIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(_groups(), point._group());
			if (GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroupAndCategory, groupIndex) == null)
			{
				GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(_totalsByGroupAndCategory, groupIndex, new System.Collections.Generic.Dictionary<double, System.Nullable<double>>());
			}
			System.Collections.Generic.Dictionary<double, System.Nullable<double>> dictionary = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(_totalsByGroupAndCategory, groupIndex);
			IDimension xDimension = point._group()._x();
			IDimensionValue dimensionValue = point._xValue();
			// The category key is the x value's position in the x dimension's value list, read
			// from the point's own group.
			double categoryIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(xDimension._dimensionValues(), dimensionValue);
			System.Nullable<double> total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, categoryIndex);
			if (!total.HasValue)
			{
				GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(dictionary, categoryIndex, 0d);
				foreach (IPointDataModel item in _points())
				{
					ICartesianPointDataModel cartesianPointDataModel = item as ICartesianPointDataModel;
					// Points from other groups are skipped, even when their x value is the same
					// object.
					if (point._group() != cartesianPointDataModel._group())
					{
						continue;
					}
					// X values must be the same instance. Two distinct _ZeroDimensionValue objects
					// are also treated as the same category.
					if (cartesianPointDataModel._xValue() == dimensionValue || (cartesianPointDataModel._xValue() is _ZeroDimensionValue && dimensionValue is _ZeroDimensionValue))
					{
						total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, categoryIndex);
						GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set<double, System.Nullable<double>>(dictionary, categoryIndex, total.Value + GrapeCity.DataVisualization.TypeScript.Math.abs(cartesianPointDataModel._value()));
					}
				}
			}
			total = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dictionary, categoryIndex);
			return total.Value;
		}

		/// <summary>
		/// Uses the first axis option of type X, or null when there is none, along with the plot's
		/// detail definitions, to build the dimension.
		/// </summary>
		protected virtual IDimension _createXDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
		{
			_DimensionBuilder builder = new _DimensionBuilder();
			System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Options.IAxisOption>(_definition()._axisOptions, axis => axis.type == GrapeCity.DataVisualization.Options.AxisType.X);
			System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = _cartesianPlotDefinition()._detailDefinitions();
			return builder.build(valueDefinition, detailDefinitions, axisOptions.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Options.IAxisOption>(axisOptions, 0) : null, dataSlices);
		}

		/// <summary>
		/// Works the same way as _createXDimension but uses the first axis option of type Y.
		/// </summary>
		protected virtual IDimension _createYDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
		{
			_DimensionBuilder builder = new _DimensionBuilder();
			System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Options.IAxisOption>(_definition()._axisOptions, axis => axis.type == GrapeCity.DataVisualization.Options.AxisType.Y);
			System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = _cartesianPlotDefinition()._detailDefinitions();
			return builder.build(valueDefinition, detailDefinitions, axisOptions.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Options.IAxisOption>(axisOptions, 0) : null, dataSlices);
		}

		/// <summary>
		/// Sets _filtered flags in place and removes nothing from the list. Series without a detail
		/// value are never filtered here.
		/// </summary>
		protected void _excludeNullsFilterSeriesList(System.Collections.Generic.List<ICartesianSeriesDataModel> seriesList)
		{
			foreach (ICartesianSeriesDataModel cartesianSeriesDataModel in seriesList)
			{
				IDetailValue detailValue = cartesianSeriesDataModel._detailValue();
				// A series with a detail value but no points is filtered. Its points are left
				// unflagged, because there are none to flag.
				if (detailValue != null && cartesianSeriesDataModel._points().Count == 0)
				{
					cartesianSeriesDataModel._filtered = true;
				}
				else if (detailValue != null && detailValue._definition()._excludeNulls && cartesianSeriesDataModel._isNulls())
				{
					cartesianSeriesDataModel._filtered = true;
					foreach (ICartesianPointDataModel cartesianPointDataModel in cartesianSeriesDataModel.points())
					{
						cartesianPointDataModel._filtered = true;
					}
				}
			}
		}

		/// <summary>
		/// A point needs an x value and at least one y value. For example, an empty yValues list
		/// rejects the point even when xValue is set.
		/// </summary>
		protected bool _canCreatePoint(IDimensionValue xValue, System.Collections.Generic.List<IDimensionValue> yValues)
		{
			if (xValue == null)
			{
				return false;
			}
			if (yValues.Count <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null instead of throwing when the inputs or the group's y definition cannot
		/// produce a point. Callers therefore get null points, which _points() leaves out.
		/// </summary>
		protected virtual ICartesianPointDataModel _createPoint(ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, System.Collections.Generic.List<IDimensionValue> yValues, IDetailValue detailValue)
		{
			if (!_canCreatePoint(xValue, yValues))
			{
				return null;
			}
			IValueEncodingDefinition valueEncodingDefinition = group._yValueDefinition();
			if (valueEncodingDefinition == null)
			{
				return null;
			}
			// The checks run in order: range definitions first, then aggregate, then xy. A
			// definition that is both range and aggregate therefore yields a range point.
			IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueEncodingDefinition as IRangeValueEncodingDefinition;
			if (rangeValueEncodingDefinition != null)
			{
				return new _RangeValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue);
			}
			IAggregateValueEncodingDefinition aggregateValueEncodingDefinition = valueEncodingDefinition as IAggregateValueEncodingDefinition;
			if (aggregateValueEncodingDefinition != null)
			{
				// Both aggregate and xy definitions produce the same xy point type. Any other
				// definition type yields null.
				return new _XyValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue);
			}
			IXyValueEncodingDefinition xyValueEncodingDefinition = valueEncodingDefinition as IXyValueEncodingDefinition;
			if (xyValueEncodingDefinition == null)
			{
				return null;
			}
			return new _XyValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue);
		}
	}
}
