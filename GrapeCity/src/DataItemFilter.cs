/*
 * Filters data items on one field: numeric values pass only when zero or above, while non-numeric
 * values pass unchanged.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

internal class DataItemFilter : IFilter, IQueryInterface
{
	public bool filter(object item, string field)
	{
		DataValueType value = _DataItemExtension._dataValue(item, field);
		if (_DataValueTypeExtension._isNumber(value))
		{
			return _DataValueTypeExtension._toNumber(value) >= 0d;
		}
		return true;
	}

	/// <summary>
	/// Exposes no further interfaces; every requested name yields null.
	/// </summary>
	public IQueryInterface queryInterface(string name)
	{
		return null;
	}
}
