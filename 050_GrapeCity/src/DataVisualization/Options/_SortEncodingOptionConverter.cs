/*
 * Reads a sort encoding option from JSON in one of three shapes. A null yields null, and an object
 * is filled in by OptionSerializer. Any other value must convert to an OrderType, which becomes
 * the option's order; otherwise _processError reports UnexpectedValue and null is returned.
 */
using System.Text.Json;

#nullable enable

namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;

  public class _SortEncodingOptionConverter : _BaseOptionConverter<ISortEncodingOption>
  {
    public _SortEncodingOptionConverter(bool strictMode) : base(strictMode)
    {
    }

    public override ISortEncodingOption fromJson(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      JsonElement? content = default(JsonElement?);
      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
      {
        return null!;
      }

      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
      {
        // The object path builds the option with strict mode off; only the OrderType path below
        // passes on settings.strictMode.
        return OptionSerializer.deserialize<_SortEncodingOption>(new _SortEncodingOption(content, false), json, settings);
      }

      int? enumValue = GrapeCity.DataVisualization.Chart._AnyTypeExtension._toEnumValueOrNull(json, typeof(OrderType));
      if (!enumValue.HasValue)
      {
        _processError(json, ErrorCode.UnexpectedValue);
        return null!;
      }

      OrderType order = GrapeCity.DataVisualization.Chart._NativeExtension._enumValueToEnum<OrderType>(enumValue.Value, typeof(OrderType));
      return new _SortEncodingOption(content, settings.strictMode == true)
      {
        order = order
      };
    }
  }
}
