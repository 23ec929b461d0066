/*
 * Resolves the template tokens for a range-point legend item's text. "from" and "to" become data
 * values built from the item's start and end, formatted through the shared string-formatting
 * service.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedRangePointLegendItemTextProxy : _ItemizedLegendItemTextProxy
    {
        public _ItemizedRangePointLegendItemTextProxy(_ItemizedLegendItemDataModel item, string format, IStringFormatting stringFormatting) : base(item, format, stringFormatting)
        {
        }

        public _ItemizedRangePointLegendItem _itemizedRangePointLegendItem()
        {
            // This uses an as-cast, so it returns null when the wrapped item is not a range-point
            // item.
            return _item as _ItemizedRangePointLegendItem;
        }

        public override IValue getTokenValue(string token, string path, double? index = default)
        {
            switch (token)
            {
                case "from":
                    return new _DataValueInfo(_itemizedRangePointLegendItem().start, _stringFormatting);
                case "to":
                    return new _DataValueInfo(_itemizedRangePointLegendItem().end, _stringFormatting);
                default:
                    // Unrecognized tokens return null instead of going to the base implementation.
                    return null;
            }
        }
    }
}
