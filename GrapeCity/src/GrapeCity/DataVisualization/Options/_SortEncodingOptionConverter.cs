/*
 * Turns a sort-encoding JSON value into an ISortEncodingOption. Null yields null. An object is
 * filled into a new _SortEncodingOption by OptionSerializer.deserialize. Any other value must
 * convert to an OrderType, which becomes the option's only set member.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public class _SortEncodingOptionConverter : _BaseOptionConverter<ISortEncodingOption>
	{
		public _SortEncodingOptionConverter(bool strictMode) : base(strictMode) { }
		public override ISortEncodingOption fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
		{
			int? orderValue = null;
			JsonElement? fieldValue = null;
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			else if (_JsonElementUtility._isObject(json))
			{
				return OptionSerializer.deserialize<_SortEncodingOption>(new _SortEncodingOption(fieldValue, false), json, settings);
			}
			// A string or number that is not a valid OrderType reports UnexpectedValue and returns
			// null.
			orderValue = _AnyTypeExtension._toEnumValueOrNull(json, typeof(OrderType));
			if (orderValue == null)
			{
				_processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
				return null;
			}
			// An unset settings.strictMode counts as false.
			return new _SortEncodingOption(fieldValue, settings.strictMode == null ? false : settings.strictMode.Value)
			{
				order = _NativeExtension._enumValueToEnum<OrderType>(orderValue.Value, typeof(OrderType))
			};
		}
	}
}
