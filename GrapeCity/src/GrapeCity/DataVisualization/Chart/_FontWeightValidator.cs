/*
 * Validates a font weight string. It accepts a FontWeight enum name, a number that maps to a
 * FontWeight value (returned as that enum name), or any number from 1 to 1000. A trailing
 * _NumberFlag_ marker is stripped first and shows the input was numeric. For such input the parsed
 * number, rather than the text, is reported on failure.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FontWeightValidator : _BaseValidator<string>
    {
        private const int MinFontWeight = 1;
        private const int MaxFontWeight = 1000;

        public _FontWeightValidator(bool strictMode) : base(strictMode) { }

        public override string validate(string value, string propName, object instance)
        {
            int? fontWeightNumber = null;
            bool isNumberWithSuffix=false;

            switch (true)
            {
                case bool _ when value == null:
                    return null;
            }

            // A match at the end, e.g. "700_NumberFlag_", leaves "700" and marks the input as a
            // number.
            RegExpArray suffixMatch = value.match(new RegExp("_NumberFlag_$", ""));
            switch (true)
            {
                case bool _ when suffixMatch != null:
                    value = value.substring(0, suffixMatch.index);
                    isNumberWithSuffix = true;
                    break;
            }

            double valueDouble = Functions.parseFloat(value);

            switch (true)
            {
                // Non-numeric text is accepted only if it matches a FontWeight name, and it is
                // then returned as written.
                case bool _ when Functions.isNaN(valueDouble):
                    fontWeightNumber = _AnyTypeExtension._toEnumValueOrNull(value, typeof(FontWeight));
                    if (fontWeightNumber.HasValue)
                    {
                        return value;
                    }
                    break;
                default:
                    fontWeightNumber = _AnyTypeExtension._toEnumValueOrNull(valueDouble, typeof(FontWeight));
                    if (fontWeightNumber.HasValue)
                    {
                        return _NativeExtension._enumValueToString(fontWeightNumber.Value, typeof(FontWeight));
                    }
                    // A number with no enum entry still passes inside the range, e.g. 450, while 0
                    // or 1001 fall through to the error.
                    if (valueDouble >= MinFontWeight && valueDouble <= MaxFontWeight)
                    {
                        return value;
                    }
                    break;
            }

            // In non-strict mode both branches return the stripped string, not the parsed number.
            switch (isNumberWithSuffix)
            {
                case true:
                    _processError(valueDouble, ErrorCode.UnexpectedValue);
                    break;
                default:
                    _processError(value, ErrorCode.UnexpectedValue);
                    break;
            }

            return value;
        }


    }
}
