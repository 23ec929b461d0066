/*
 * Turns a JSON padding value into an IPaddingOption. It accepts an object, which is deserialized
 * field by field; a comma-separated string, read as CSS-style shorthand; or a single number, which
 * is applied to all four sides. Null, empty objects and empty strings yield null, and any other
 * JSON kind is reported through _processError and then also yields null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _CoordinateSystemPaddingOptionConverter : _BaseOptionConverter<IPaddingOption>
	{
		public _CoordinateSystemPaddingOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		public override IPaddingOption? fromJson(JsonElement json, JsonSerializerSettings? settings = null)
		{
			if (_JsonElementUtility._isNull(json))
				return null;

			bool? strictMode;
			List<IValueOption> circ1;
			string str1;
			_CoordinateSystemPaddingOption circ2;
			if (_JsonElementUtility._isObject(json))
			{
				if (_JsonElementUtility._isEmpty(json))
					return null;
				return OptionSerializer.deserialize<_CoordinateSystemPaddingOption>(new _CoordinateSystemPaddingOption(), json, settings);
			}
			else if (_JsonElementUtility._isString(json))
			{
				str1 = _JsonElementUtility._getAsString(json);
				if (_NativeExtension._isNullOrEmptyString(str1))
				{
					return null;
				}
				// The string and number branches dereference settings, so callers must pass
				// non-null settings for these inputs; its strictMode is handed on to the new
				// option.
				strictMode = settings!.strictMode;
				circ2 = new _CoordinateSystemPaddingOption(null, strictMode == true);
				circ1 = StringExtension.split(str1, ",", 4).map(i => _parseStringValueOption(i)!);
				// Parts map to sides in CSS padding order: for "10,20" circ1 has two items, so top
				// and bottom get 10 and left and right get 20.
				switch (circ1.Count)
				{
					case 1:
						circ2.left = circ2.right = circ2.top = circ2.bottom = ArrayExtension.get(circ1, 0);
						return circ2;
					case 2:
						circ2.top = circ2.bottom = ArrayExtension.get(circ1, 0);
						circ2.left = circ2.right = ArrayExtension.get(circ1, 1);
						return circ2;
					case 3:
						circ2.top = ArrayExtension.get(circ1, 0);
						circ2.left = circ2.right = ArrayExtension.get(circ1, 1);
						circ2.bottom = ArrayExtension.get(circ1, 2);
						return circ2;
					case 4:
						circ2.top = ArrayExtension.get(circ1, 0);
						circ2.right = ArrayExtension.get(circ1, 1);
						circ2.bottom = ArrayExtension.get(circ1, 2);
						circ2.left = ArrayExtension.get(circ1, 3);
						return circ2;
					// Any other count returns the option with all four sides still unset.
					default:
						return circ2;
				}
			}
			else if (_JsonElementUtility._isNumber(json))
			{
				// A bare number such as 5 becomes one value shared by left, right, top and bottom.
				var l = _ValueOptionExtension._parseNumberPixelPercentageValueOption(_JsonElementUtility._getAsDouble(json), 0, 1, true, false);
				return new _CoordinateSystemPaddingOption(null, settings!.strictMode == true) { left = l, right = l, top = l, bottom = l };
			}
			else
			{
				_processError(json, ErrorCode.UnexpectedValue);
				return null;
			}
		}

		private IValueOption _parseStringValueOption(string s) => _ValueOptionExtension._parseStringPixelPercentageValueOption(s, 0, 1, true, false);
	}
}
