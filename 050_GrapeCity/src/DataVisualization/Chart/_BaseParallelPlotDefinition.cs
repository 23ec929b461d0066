/*
 * Base for plot definitions that use the "Parallel" data model. It holds the value encodings and
 * single-field detail encodings built from its encodings definition, the coordinate system type it
 * was given, and a parallel plot config resolved from the plot config option. The constructor
 * fills the encoding arrays first, then creates a comparer that orders this plot's views after
 * other plots' views, and then resolves the parallel config. The plot counts as available only
 * when it has at least one value encoding.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;
	using System.Text.Json;

	public abstract class _BaseParallelPlotDefinition<TParallelEncodingsDefinition> : _BasePlotDefinition<TParallelEncodingsDefinition>, IParallelPlotDefinition where TParallelEncodingsDefinition : IParallelEncodingsDefinition
	{
		private IValueEncodingDefinition[] _valueDefinitions;
		private ISingleDataFieldDetailEncodingDefinition[] _detailDefinitions;
		private readonly string _coordianteSystemType;
		private readonly GrapeCity.DataVisualization.Options.IParallelPlotConfigOption _parallelPlotConfigOption;
		private IComparer<IView> _visualViewOrderComparerValue;
		/// <summary>
		/// Null or empty value definitions both make the plot unavailable.
		/// </summary>
		public override bool _isAvailable()
		{
			if (this._valueDefinitions != null)
			{
				return this._valueDefinitions.Length > 0;
			}
			return false;
		}
		public _BaseParallelPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, string coordianteSystemType, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, IEncodingsDefinitionBuilder<TParallelEncodingsDefinition> encodingsDefinitionBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder, ILegendAdopter legendAdopter) : base(layoutDefinition, schema, option, plotViewBuilder, plotDataBuilder, encodingsDefinitionBuilder, legendSymbolViewBuilder, legendAdopter)
		{
			this._coordianteSystemType = coordianteSystemType;
			// Without encodings the arrays are set to empty rather than left null, so the getters
			// return empty arrays and _isAvailable returns false.
			if (option.encodings == null)
			{
				this._valueDefinitions = new IValueEncodingDefinition[] { };
				this._detailDefinitions = new ISingleDataFieldDetailEncodingDefinition[] { };
			}
			else
			{
				this._buildEncodings();
			}
			this._visualViewOrderComparer = this._createVisualViewOrderComparer();
			this._parallelPlotConfigOption = this._getParallelPlotConfigOptionFromPlotOption(_plotConfigOption);
		}
		public IComparer<IView> _visualViewOrderComparer
		{
			get
			{
				return this._visualViewOrderComparerValue;
			}

			private set
			{
				this._visualViewOrderComparerValue = value;
			}
		}
		public IValueEncodingDefinition[] _getValueDefinitions()
		{
			return this._valueDefinitions;
		}
		public ISingleDataFieldDetailEncodingDefinition[] _getDetailDefinitions()
		{
			return this._detailDefinitions;
		}
		public IParallelCategoryEncodingDefinition _getCategoryEncodingDefinition()
		{
			var categoryEncodingDefinition = this._encodingsDefinition._getCategoryEncodingDefinition();
			if (categoryEncodingDefinition is IParallelCategoryEncodingDefinition)
			{
				return (IParallelCategoryEncodingDefinition)categoryEncodingDefinition;
			}
			return null;
		}
		public GrapeCity.DataVisualization.Options.IParallelPlotConfigOption _getParallelPlotConfigOption()
		{
			return this._parallelPlotConfigOption;
		}
		protected IComparer<IView> _createVisualViewOrderComparer()
		{
			return new VisualViewOrderComparer(this);
		}
		private sealed class VisualViewOrderComparer : IComparer<IView>
		{
			private readonly _BaseParallelPlotDefinition<TParallelEncodingsDefinition> that;

			public VisualViewOrderComparer(_BaseParallelPlotDefinition<TParallelEncodingsDefinition> that)
			{
				this.that = that;
			}

			public int Compare(IView a, IView b)
			{
				// Ownership is tested by reference against this plot definition.
				if (a._plot == that as object)
				{
					if (b._plot == that as object)
					{
						if (a is IParallelValuePointView && b is IParallelValuePointView)
						{
							// Two value point views of this plot sort by ascending value index.
							// For indices 2 and 5 the result is 2 - 5 = -3, so index 2 comes
							// first.
							return ((IParallelValuePointView)a)._valueIndex - ((IParallelValuePointView)b)._valueIndex;
						}
						return 0;
					}
					// A view owned by this plot sorts after a view owned by any other plot.
					return 1;
				}
				else if (b._plot == that as object)
				{
					return -1;
				}
				// Two views that both belong to other plots compare equal, as do owned views that
				// are not both value points.
				return 0;
			}
		}
		/// <summary>
		/// Returns a typed parallel config directly. Otherwise, when the raw JSON option has a
		/// "parallel" property, it wraps that option, and in all other cases it returns null.
		/// </summary>
		private GrapeCity.DataVisualization.Options.IParallelPlotConfigOption _getParallelPlotConfigOptionFromPlotOption(GrapeCity.DataVisualization.Options.IPlotConfigOption plotConfigOption)
		{
			if (plotConfigOption is GrapeCity.DataVisualization.Options.IParallelPlotConfigOption)
			{
				return (GrapeCity.DataVisualization.Options.IParallelPlotConfigOption)plotConfigOption;
			}
			var params_ = plotConfigOption.option();
			if (params_.HasValue)
			{
				if (_JsonElementUtility._hasProperty(params_.Value, "parallel"))
				{
					// Unlike the axis lookup in the coordinate system definition, this passes the
					// whole option JSON, not the "parallel" sub-element.
					return new GrapeCity.DataVisualization.Options._ParallelPlotConfigOption(plotConfigOption.option(), false);
				}
			}
			return null;
		}

		protected void _buildEncodings()
		{
			var parallelEncodingsDefinition = (IParallelEncodingsDefinition)this._encodingsDefinition;
			List<IValueEncodingDefinition> valueDefinitions = new List<IValueEncodingDefinition>();
			var varyingValueDefinitions = parallelEncodingsDefinition._valueEncodingDefinitions;
			if (varyingValueDefinitions != null)
			{
				// Value encodings keep their original order, and a null collection yields an empty
				// array.
				foreach (var valueDef in varyingValueDefinitions)
				{
					ArrayExtension.push(valueDefinitions, new IValueEncodingDefinition[] { valueDef });
				}
			}
			this._valueDefinitions = ArrayExtension.toArray(valueDefinitions);

			List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = new List<ISingleDataFieldDetailEncodingDefinition>();
			var varyingDetailDefinitions = parallelEncodingsDefinition._detailEncodingDefinitions;
			if (varyingDetailDefinitions != null)
			{

				foreach (var detailDefinition in varyingDetailDefinitions)
				{
					// Only single-data-field detail encodings are kept; any other kind of detail
					// encoding is skipped.
					if (detailDefinition is ISingleDataFieldDetailEncodingDefinition)
					{
						var singleDetailEncodingDefinition = (ISingleDataFieldDetailEncodingDefinition)detailDefinition;
						ArrayExtension.push(detailDefinitions, new ISingleDataFieldDetailEncodingDefinition[] { singleDetailEncodingDefinition });
					}
				}
			}
			this._detailDefinitions = ArrayExtension.toArray(detailDefinitions);
		}
		public override IQueryInterface queryInterface(string name)
		{
			return base.queryInterface(name);
		}
		public override string _getDataModelType()
		{
			return "Parallel";
		}
		public override string _getCoordinateSystemType()
		{
			// Returns the type string passed to the constructor unchanged.
			return this._coordianteSystemType;
		}
	}
}
