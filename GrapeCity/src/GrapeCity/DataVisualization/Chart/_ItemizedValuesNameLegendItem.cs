/*
 * A legend item tied to one value-series name and an optional key, whose data point key joins the
 * two.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedValuesNameLegendItem : _ItemizedPointLegendItemDataModel
    {
        private readonly string key;
        private readonly string valuesName;

        /// <summary>
        /// An item for the points of one value series and key; its data point key is built from
        /// both by _generateKey.
        /// </summary>
        public _ItemizedValuesNameLegendItem(ILegendDataModel legend, string valuesName, string key, string title, IStringFormatting stringFormatting)
            : base(legend, title, stringFormatting)
        {
            this.valuesName = valuesName;
            this.key = key;
        }

        public string _valuesName()
        {
            return this.valuesName;
        }

        public string _key()
        {
            return this.key;
        }

        public override DataValueType _dataPointKey()
        {
            return _ItemizedValuesNameLegendItem._generateKey(this.valuesName, this.key);
        }

        /// <summary>
        /// Static, so the same key can be built without an item. For valuesName "Sales" and key
        /// "East" it gives "Sales-East". A null key gives just "Sales", while an empty key still
        /// adds the dash and gives "Sales-".
        /// </summary>
        public static DataValueType _generateKey(string valuesName, string key)
        {
            if (key == null) {
                return (DataValueType)valuesName;
            }
            return (DataValueType)(valuesName + "-" + key);
        }
    }
}
