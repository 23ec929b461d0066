/*
 * Reads padding from JSON in one of several forms. A number sets all four sides to that pixel
 * value. A comma-separated string is used like CSS shorthand. An object is deserialized field by
 * field. Null, an empty string or an empty object gives null, and any other JSON kind is reported
 * as an error.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
	public class _PaddingOptionConverter : _BaseOptionConverter<IPaddingOption>
	{
		public _PaddingOptionConverter(bool strictMode)
			: base(strictMode) { }

		public override IPaddingOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			// A missing strictMode setting counts as non-strict.
			bool isStrictMode = settings.strictMode != null ? settings.strictMode.Value : false;
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			if (_JsonElementUtility._isString(json))
			{
				string json_string_value = _JsonElementUtility._getAsString(json);
				if (_NativeExtension._isNullOrEmptyString(json_string_value))
				{
					return null;
				}
				// Each comma piece is parsed on its own as a pixel value option.
				var valuesArray = json_string_value.split(",", 4);
				var valueOptions = valuesArray.map(arrayItem =>
					_ValueOptionExtension._parseStringPixelValueOption(arrayItem)
				);
				var _ret = new _PaddingOption(null, isStrictMode);
				// The number of pieces decides which sides get which value: "10,20" gives top and
				// bottom 10 and left and right 20. Any other count leaves every side unset on the
				// returned option.
				if (valueOptions.Count == 1)
				{
					_ret.left = valueOptions[0];
					_ret.right = valueOptions[0];
					_ret.top = valueOptions[0];
					_ret.bottom = valueOptions[0];
				}
				else if (valueOptions.Count == 2)
				{
					_ret.top = valueOptions[0];
					_ret.bottom = valueOptions[0];
					_ret.left = valueOptions[1];
					_ret.right = valueOptions[1];
				}
				else if (valueOptions.Count == 3)
				{
					// With three values, the middle one covers both left and right, so "1,2,3"
					// gives top 1, left and right 2, and bottom 3.
					_ret.top = valueOptions[0];
					_ret.left = valueOptions[1];
					_ret.right = valueOptions[1];
					_ret.bottom = valueOptions[2];
				}
				else if (valueOptions.Count == 4)
				{
					// Four values run clockwise from the top: top, right, bottom, left.
					_ret.top = valueOptions[0];
					_ret.right = valueOptions[1];
					_ret.bottom = valueOptions[2];
					_ret.left = valueOptions[3];
				}
				return _ret;
			}
			else if (_JsonElementUtility._isNumber(json))
			{
				double result = _JsonElementUtility._getAsDouble(json);
				var paddingOption = new _PaddingOption(null, isStrictMode);
				var pixelOption = _ValueOptionExtension._pixelValueOption(result);
				paddingOption.left = pixelOption;
				paddingOption.right = pixelOption;
				paddingOption.top = pixelOption;
				paddingOption.bottom = pixelOption;
				return paddingOption;
			}
			else if (_JsonElementUtility._isObject(json))
			{
				// An object with no properties is treated like null rather than as padding with no
				// sides set.
				if (_JsonElementUtility._isEmpty(json))
				{
					return null;
				}
				return OptionSerializer.deserialize<_PaddingOption>(new _PaddingOption(null, false), json, settings);
			}
			else
			{
				// Booleans and any other unsupported kinds are reported as an unexpected value,
				// and null is returned.
				_processError(json, ErrorCode.UnexpectedValue);
				return null;
			}
		}
	}
}
