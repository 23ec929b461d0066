/*
 * Defines a plot on parallel coordinates, built from its encodings and plot option. The
 * constructor stores the coordinate-system type, then collects the value encodings and the
 * single-field detail encodings into arrays. With no encodings, both arrays are empty. It then
 * creates the view-order comparer and the parallel plot config option, which the getters expose.
 * The plot counts as available only when at least one value encoding exists.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  /** @ignore */
  public abstract class _BaseParallelPlotDefinition<TParallelEncodingsDefinition> : _BasePlotDefinition<TParallelEncodingsDefinition>, IParallelPlotDefinition where TParallelEncodingsDefinition : IParallelEncodingsDefinition
  {
    private IValueEncodingDefinition[] __valueDefinitions;
    private ISingleDataFieldDetailEncodingDefinition[] __detailDefinitions;
    private readonly string __coordianteSystemType;
    private readonly IParallelPlotConfigOption __parallelPlotConfigOption;

    public _BaseParallelPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, string coordianteSystemType, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, IEncodingsDefinitionBuilder<TParallelEncodingsDefinition> encodingsDefinitionBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder, ILegendAdopter legendAdopter)
    : base(layoutDefinition, schema, option, plotViewBuilder, plotDataBuilder, encodingsDefinitionBuilder, legendSymbolViewBuilder, legendAdopter)
    {
      this.__coordianteSystemType = coordianteSystemType;
      // Without encodings, both arrays are left empty rather than null, so the getters return
      // empty arrays and _isAvailable reports false.
      if (option.encodings == null)
      {
        this.__valueDefinitions = new IValueEncodingDefinition[]{};
        this.__detailDefinitions = new ISingleDataFieldDetailEncodingDefinition[]{};
      }
      else
      {
        this._buildEncodings();
      }
      // The comparer receives this instance, so it is created only after the encoding arrays are
      // filled.
      this._visualViewOrderComparer = this._createVisualViewOrderComparer();
      this.__parallelPlotConfigOption = this._createParallelPlotConfigOption(this._plotConfigOption);
    }

    public override bool _isAvailable()
    {
      if (this.__valueDefinitions != null)
      {
        // For example, a plot with two value encodings is available, while one with zero is not.
        return this.__valueDefinitions.Length > 0;
      }
      return false;
    }

    public IComparer<IView> _visualViewOrderComparer { get; private set; }

    public IValueEncodingDefinition[] _getValueDefinitions()
    {
      return this.__valueDefinitions;
    }

    public ISingleDataFieldDetailEncodingDefinition[] _getDetailDefinitions()
    {
      return this.__detailDefinitions;
    }

    public IParallelCategoryEncodingDefinition _getCategoryEncodingDefinition()
    {
      var parallelCategoryEncodingDefinition = this._encodingsDefinition._getCategoryEncodingDefinition();
      // Returns null when the category encoding does not implement the parallel interface,
      // including when it is null.
      if (parallelCategoryEncodingDefinition is IParallelCategoryEncodingDefinition)
      {
        return (IParallelCategoryEncodingDefinition)(object)parallelCategoryEncodingDefinition;
      }
      return null;
    }

    public IParallelPlotConfigOption _getParallelPlotConfigOption()
    {
      return this.__parallelPlotConfigOption;
    }

    /** @ignore */
    protected IComparer<IView> _createVisualViewOrderComparer()
    {
      return new CompositeViewComparer(this);
    }

    private IParallelPlotConfigOption _createParallelPlotConfigOption(IPlotConfigOption option)
    {
      // A typed parallel config is returned as is.
      if (option is IParallelPlotConfigOption)
      {
        return (IParallelPlotConfigOption)option;
      }
      JsonElement? optionJSO = option.option();
      if (optionJSO != null)
      {
        optionJSO = option.option();
        if (_JsonElementUtility._hasProperty(optionJSO.Value, "parallel"))
        {
          // Unlike the axis lookup, the whole option JSON is wrapped here, not just its "parallel"
          // property. The property only has to be present.
          return new _ParallelPlotConfigOption(option.option(), false);
        }
      }
      return null;
    }

    /** @ignore */
    protected void _buildEncodings()
    {
      // The cast throws InvalidCastException if the builder produced an encodings definition that
      // is not IParallelEncodingsDefinition.
      var encodingsDefinition = (IParallelEncodingsDefinition)this._encodingsDefinition;
      var valueDefinitions = new List<IValueEncodingDefinition>();
      var encodingDefinitions = encodingsDefinition._valueEncodingDefinitions;
      if (encodingDefinitions != null)
      {
        var valueEncodingArray = encodingDefinitions;
        // Value encodings are copied in their original order, and null arrays yield an empty
        // result.
        for (var valueIndex = 0; valueIndex < valueEncodingArray.Length; valueIndex++)
        {
          var encodingDefinition = valueEncodingArray[valueIndex];
          {
            ArrayExtension.push(valueDefinitions, encodingDefinition);
          }
        }
      }
      this.__valueDefinitions = ArrayExtension.toArray(valueDefinitions);
      var detailDefinitions = new List<ISingleDataFieldDetailEncodingDefinition>();
      if (encodingsDefinition._detailEncodingDefinitions != null)
      {
        var detailEncodingArray = encodingsDefinition._detailEncodingDefinitions;
        for (var detailIndex = 0; detailIndex < detailEncodingArray.Length; detailIndex++)
        {
          var encodingDefinition = detailEncodingArray[detailIndex];
          {
            // Only single-field detail encodings are kept. For example, three detail encodings,
            // one of which is multi-field, leave two entries.
            if (encodingDefinition is ISingleDataFieldDetailEncodingDefinition)
            {
              var singleDataFieldDefinition = (ISingleDataFieldDetailEncodingDefinition)encodingDefinition;
              ArrayExtension.push(detailDefinitions, singleDataFieldDefinition);
            }
          }
        }
      }
      this.__detailDefinitions = ArrayExtension.toArray(detailDefinitions);
    }

    /** @ignore */
    public override IQueryInterface queryInterface(string name)
    {
      // Adds no parallel-specific interfaces; every name is resolved by the base class.
      return base.queryInterface(name);
    }

    /** @ignore */
    public override string _getDataModelType()
    {
      // Every parallel plot reports the fixed data-model type "Parallel", whatever
      // coordinate-system type it was given.
      return "Parallel";
    }

    /** @ignore */
    public override string _getCoordinateSystemType()
    {
      // Returns the coordinate-system type string passed to the constructor unchanged.
      return this.__coordianteSystemType;
    }
  }
}
