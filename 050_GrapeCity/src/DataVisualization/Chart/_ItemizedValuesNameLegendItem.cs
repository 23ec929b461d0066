/*
 * Builds a legend item keyed by a values name plus an optional key.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemizedValuesNameLegendItem : _ItemizedPointLegendItemDataModel
	{
		public string _valuesName()
		{
			return ValuesName;
		}

		public string _key()
		{
			return Key;
		}

		private readonly string Key;
		private readonly string ValuesName;

		public override DataValueType _dataPointKey()
		{
			return _generateKey(ValuesName, Key);
		}

		public static DataValueType _generateKey(string valuesName, string key)
		{
			// Example: ("Sales", "East") gives "Sales-East". With a null key the result is just
			// "Sales".
			return key == null ? valuesName : valuesName + "-" + key;
		}
	}
}
