/*
 * Legend item that stands for one custom rule, identified by a string key. The key is turned into
 * a DataValueType so the owning legend can file matching point views under it and this item can
 * look them up later. Both key and rule are settable after construction.
 */
namespace GrapeCity.DataVisualization.Chart
{
  
  using GrapeCity.DataVisualization.Options;
  
  public class _CustomItemizedValuePointLegendItem
    : _ItemizedPointLegendItemDataModel
  {

    string keyValue;

    public string key
    {
      get
      {
        return this.keyValue;
      }

      set
      {
        this.keyValue = value;
      }
    }

    ICustomLegendItemRule ruleValue;

    public ICustomLegendItemRule rule
    {
      get
      {
        return this.ruleValue;
      }

      set
      {
        this.ruleValue = value;
      }
    }

    public _CustomItemizedValuePointLegendItem(ILegendDataModel legend, string title, ICustomLegendItemRule rule,string key, IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
    {
      this.key = key;
      this.rule = rule;
    }

    public override DataValueType _dataPointKey()
    {
      return _generateKey(key);
    }

    /// <summary>
    /// Static so the same string always produces the same map key, whether it is computed by an
    /// item or by other callers holding only the string.
    /// </summary>
    public static DataValueType _generateKey(string key)
    {
      return (DataValueType)key;
    }
  }
}
