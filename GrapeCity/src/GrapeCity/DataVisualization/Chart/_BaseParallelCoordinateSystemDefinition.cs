/*
 * Finds the parallel-axis settings for a coordinate system, either from a typed parallel plot-area
 * option or from a "parallel" property in the raw JSON option. It clears the axis's plot list and
 * forces its type to Y. The constructor does this once, and the getter returns the stored result,
 * which may be null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
  /** @ignore */
  public abstract class _BaseParallelCoordinateSystemDefinition : _BaseCoordinateSystemDefinition, IParallelCoordinateSystemDefinition
  {
    /// <summary>
    /// Set once in the constructor; stays null when the plot area carries no parallel axis
    /// settings.
    /// </summary>
    private IParallelAxisOption __parallelAxisOption;

    /** @ignore */
    public _BaseParallelCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder)
    : base(layoutDefinition, type, hAlign, vAlign, coordinateSystemViewBuilder)
    {
      this.__parallelAxisOption = this._createParallelAxisOption(this._plotAreaOption);
    }

    /// <summary>
    /// Both branches normalise the axis the same way. The JSON branch wraps only the "parallel"
    /// sub-object, so a typed option and a JSON option yield equivalent axis settings.
    /// </summary>
    private IParallelAxisOption _createParallelAxisOption(IPlotAreaOption plotAreaOption)
    {
      if (plotAreaOption is IParallelPlotAreaOption)
      {
        var parallelConfigOption = ((IParallelPlotAreaOption)plotAreaOption).parallel;
        var axisOption = parallelConfigOption != null ? parallelConfigOption.axis : null;
        if (axisOption != null)
        {
          // Truncating plots to length zero drops any plot bindings carried in the option.
          ArrayExtension.setLength(axisOption.plots, 0);
          axisOption.type = AxisType.Y;
        }
        return axisOption;
      }
      else
      {
        JsonElement? optionJSO = plotAreaOption.option();
        if (optionJSO != null)
        {
          optionJSO = plotAreaOption.option();
          if (_JsonElementUtility._hasProperty(optionJSO.Value, "parallel"))
          {
            optionJSO = plotAreaOption.option();
            var jso = _JsonElementUtility._getProperty(optionJSO.Value, "parallel");
            // The second constructor argument is passed as false here, as in the plot definition's
            // JSON path.
            var option = new _ParallelConfigOption(jso, false);
            var axisOption = option.axis;
            if (axisOption != null)
            {
              ArrayExtension.setLength(axisOption.plots, 0);
              axisOption.type = AxisType.Y;
            }
            return axisOption;
          }
        }
      }
      // Reached when the JSON option is null or lacks "parallel".
      return null;
    }

    /** @ignore */
    public IParallelAxisOption _getParallelAxisOption()
    {
      return this.__parallelAxisOption;
    }
  }
}
