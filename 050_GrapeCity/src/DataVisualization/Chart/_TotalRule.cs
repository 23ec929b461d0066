/*
 * Custom legend rule and rule builder that select waterfall "Total" points. One shared instance
 * serves as a plugin with fixed name, type and priority, and queries for its own interfaces return
 * that same object.
 */
namespace GrapeCity.DataVisualization.Chart
{
  
  public class _TotalRule
    : ICustomLegendItemRule
      , ICustomLegendItemRuleBuilder
      , IQueryInterface
      , IPlugin
  {
    
    /// <summary>
    /// Shared instance; buildRule hands back this object itself rather than a new rule.
    /// </summary>
    public static readonly _TotalRule _defaultPlugin = new _TotalRule();
    
    public _TotalRule()
      => (this.name, this.type, this.priority) = ("LegendItemRule", "LegendItemRule", 0);

    public string ruleType => "Total";

    public bool conformity(IPointView pointView)
    {
      // Any view that is not cartesian fails, even when it belongs to a waterfall plot.
      if (pointView is ICartesianPointView cartesianPointView && cartesianPointView._getWaterfallPointType() == "Total")
        return true;
      return false;
    }

    public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
    {
      // Both checks are needed: a "Total" request on a non-waterfall plot, or any other rule type,
      // yields null.
      if (plotDefinition is IWaterfallPlotDefinition && type == this.ruleType)
        return this;
      return null;
    }

    string nameValue;
    public string name
    {
      get
      {
        return this.nameValue;
      }

      private set
      {
        this.nameValue = value;
      }
    }

    string typeValue;
    public string type
    {
      get
      {
        return this.typeValue;
      }

      private set
      {
        this.typeValue = value;
      }
    }

    double priorityValue;
    public double priority
    {
      get
      {
        return this.priorityValue;
      }

      private set
      {
        this.priorityValue = value;
      }
    }
    public IQueryInterface queryInterface(string name)
    {

      switch (name)
      {

        case nameof(ICustomLegendItemRule): return this;
        // A string literal is used here, but it matches as nameof would; names not listed give
        // null.
        case "ICustomLegendItemRuleBuilder": return this;
        case nameof(IPlugin): return this;

      }

      return null;

    }
  }
}
