/*
 * Represents one custom legend entry whose membership is decided by an ICustomLegendItemRule and
 * whose identity is its key string. The owning legend model fills its key-to-point-views map by
 * asking each item's rule and storing matches under _dataPointKey(), and the base class reads that
 * map back with the same key.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _CustomItemizedValuePointLegendItem : _ItemizedPointLegendItemDataModel
{
    private string _key;
    private ICustomLegendItemRule _rule;

    public _CustomItemizedValuePointLegendItem(
        ILegendDataModel legend,
        string title,
        ICustomLegendItemRule rule,
        string key,
        IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
    {
        this.key = key;
        this.rule = rule;
    }

    public string key
    {
        get
        {
            return this._key;
        }
        set
        {
            this._key = value;
        }
    }

    public ICustomLegendItemRule rule
    {
        get
        {
            return this._rule;
        }
        set
        {
            this._rule = value;
        }
    }

    public override GrapeCity.DataVisualization.Options.DataValueType _dataPointKey()
    {
        return _generateKey(key);
    }

    /// <summary>
    /// Both storing (during legend refresh) and lookup (in _getRelatedPointViews) go through this
    /// one conversion, so an item's key string maps the same way each time.
    /// </summary>
    public static GrapeCity.DataVisualization.Options.DataValueType _generateKey(string key)
    {
        return (GrapeCity.DataVisualization.Options.DataValueType)key;
    }
}
