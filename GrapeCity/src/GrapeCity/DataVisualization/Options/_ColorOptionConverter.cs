/*
 * Converts JSON color values into IColorOption objects, which are a CSS color, a linear or radial
 * gradient, or a pattern. fromJson takes a string, an object or null. Strings go to
 * _toColorOptionFromString, which tries a CSS color, then a linear-gradient(...) form, then a
 * radial-gradient(...) form. Objects go to _fromJsonObject, which chooses by the type property or
 * by which of pattern and color is present. The gradient parsers split their arguments on
 * top-level commas, read an optional leading angle, direction, extent or position, and pass each
 * other piece to _ColorStopOptionConverter; a default JsonSerializerSettings is made when none is
 * given, so strictMode can be read.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using TS = GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Chart;
    /// <summary>
    /// Option converter for IColorOption values; the strict flag goes to the base class, which
    /// _processError belongs to.
    /// </summary>
    public class _ColorOptionConverter : _BaseOptionConverter<IColorOption>
    {
        public _ColorOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Returns null for JSON null, for an empty string and for a CSS color object whose color
        /// is null; strings and objects that cannot be turned into a color are reported through
        /// _processError with UnexpectedValue.
        /// </summary>
        public override IColorOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (_JsonElementUtility._isString(json))
            {
                string stringColor = _JsonElementUtility._getAsString(json);
                // An empty string is treated as no color rather than as an error.
                if (_NativeExtension._isNullOrEmptyString(stringColor))
                {
                    return null;
                }

                IColorOption patternOrGradientOrColorOption = _toColorOptionFromString(stringColor, settings);
                if (patternOrGradientOrColorOption != null)
                {
                    return patternOrGradientOrColorOption;
                }

                // Reached when the string is neither a CSS color nor a linear or radial gradient.
                _processError(json, ErrorCode.UnexpectedValue);
            }

            if (_JsonElementUtility._isObject(json))
            {
                // A null result here means the object had no usable type, pattern or color, or it
                // was a gradient with no color stops.
                IColorOption result = _fromJsonObject(json, settings);
                if (result == null)
                {
                    _processError(json, ErrorCode.UnexpectedValue);
                }
                else if (result.type != ColorOptionType.CssColor || ((ICssColorOption)result).color != null)
                {
                    return result;
                }
                else
                {
                    return null;
                }
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        /// <summary>
        /// Trims the value and returns the first form that parses, in this order: CSS color, linear
        /// gradient, radial gradient; otherwise null. For example "linear-gradient(45deg, red,
        /// blue)" fails the CSS color test and is then parsed as a linear gradient with angle 45
        /// and two stops.
        /// </summary>
        public static IColorOption _toColorOptionFromString(string value, JsonSerializerSettings settings = null)
        {
            // The gradient parsers read settings.strictMode, so a non-null settings object must
            // exist before they run.
            if (settings == null)
            {
                settings = new JsonSerializerSettings();
            }

            value = TS.StringExtension.trim(value);
            ICssColorOption cssColorOption = _toCssColorOptionFromString(value, settings);
            if (cssColorOption != null)
            {
                return cssColorOption;
            }

            ILinearGradientOption linear = _toLinearGradientOptionFromString(value, settings);
            if (linear != null)
            {
                return linear;
            }

            IRadialGradientOption radial = _toRadialGradientOptionFromString(value, settings);
            if (radial != null)
            {
                return radial;
            }

            return null;
        }

        /// <summary>
        /// Chooses the concrete option from the object's keys. An explicit type takes precedence;
        /// without it a pattern key gives a pattern and a color key gives a CSS color, and an
        /// object with neither gives null.
        /// </summary>
        private static IColorOption _fromJsonObject(JsonElement json, JsonSerializerSettings settings = null)
        {
            if (settings == null)
            {
                settings = new JsonSerializerSettings();
            }

            if (_JsonElementUtility._hasProperty(json, "type"))
            {
                // A type value that does not map to ColorOptionType throws OptionError instead of
                // going through _processError.
                int? typeValue = _AnyTypeExtension._toEnumValueOrNull(_JsonElementUtility._getProperty(json, "type"), typeof(ColorOptionType));
                if (!typeValue.HasValue)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, new object[] { _JsonElementUtility._getProperty(json, "type") });
                }

                ColorOptionType? type = _NativeExtension._enumValueToEnum<ColorOptionType>(typeValue.Value, typeof(ColorOptionType));
                if (type == ColorOptionType.Linear)
                {
                    _LinearGradientOption linear = OptionSerializer.deserialize<_LinearGradientOption>(new _LinearGradientOption(null, false), json, settings);
                    // A linear gradient with no color stops gives null, which fromJson reports as
                    // an unexpected value.
                    if (linear.colorStops.Count > 0)
                    {
                        return linear;
                    }
                    return null;
                }

                if (type == ColorOptionType.Radial)
                {
                    _RadialGradientOption radial = OptionSerializer.deserialize<_RadialGradientOption>(new _RadialGradientOption(null, false), json, settings);
                    if (radial.colorStops.Count > 0)
                    {
                        return radial;
                    }
                    return null;
                }

                if (type == ColorOptionType.Pattern)
                {
                    return OptionSerializer.deserialize<_PatternOption>(new _PatternOption(null, false), json, settings);
                }

                if (type == ColorOptionType.CssColor)
                {
                    return OptionSerializer.deserialize<_CssColorOption>(new _CssColorOption(null, false), json, settings);
                }

                // Reached when type is a valid ColorOptionType that none of the branches above
                // handles.
                throw new OptionError(ErrorCode.UnexpectedValue, new object[] { _JsonElementUtility._getProperty(json, "type") });
            }

            if (_JsonElementUtility._hasProperty(json, "pattern"))
            {
                return OptionSerializer.deserialize<_PatternOption>(new _PatternOption(null, false), json, settings);
            }

            if (_JsonElementUtility._hasProperty(json, "color"))
            {
                return OptionSerializer.deserialize<_CssColorOption>(new _CssColorOption(null, false), json, settings);
            }

            return null;
        }

        private static ICssColorOption _toCssColorOptionFromString(string value, JsonSerializerSettings settings)
        {
            if (value == null)
            {
                return null;
            }

            // A null here means the string is not recognized as a CSS color, so the caller goes on
            // to try the gradient forms.
            string str = _OptionUtility._toStringColorFromString(value);
            if (str == null)
            {
                return null;
            }

            return _CssColorOption._buildColorOption(str);
        }

        /// <summary>
        /// Group 1 of the pattern is the function name before the parenthesis and group 2 is
        /// everything up to the last closing parenthesis. For "linear-gradient(red, blue)" they are
        /// "linear-gradient" and "red, blue".
        /// </summary>
        private static ILinearGradientOption _toLinearGradientOptionFromString(string value, JsonSerializerSettings settings)
        {
            TS.RegExpArray m = TS.StringExtension.match(value, new TS.RegExp("^\\s*(\\w*-\\w*)\\((.*)\\)", ""));
            if (m == null)
            {
                return null;
            }

            // Any other function name, such as radial-gradient, is left for the next parser.
            if (TS.ArrayExtension.@get<string>((List<string>)m, 1) != "linear-gradient")
            {
                return null;
            }

            return _parseLinearGradient(TS.ArrayExtension.@get<string>((List<string>)m, 2), settings);
        }

        /// <summary>
        /// Uses the same function pattern as the linear parser and accepts only the name
        /// radial-gradient.
        /// </summary>
        private static IRadialGradientOption _toRadialGradientOptionFromString(string value, JsonSerializerSettings settings)
        {
            TS.RegExpArray m = TS.StringExtension.match(value, new TS.RegExp("^\\s*(\\w*-\\w*)\\((.*)\\)", ""));
            if (m == null)
            {
                return null;
            }

            if (TS.ArrayExtension.@get<string>((List<string>)m, 1) != "radial-gradient")
            {
                return null;
            }

            return _parseRadialGradient(TS.ArrayExtension.@get<string>((List<string>)m, 2), settings);
        }

        /// <summary>
        /// Parses the inside of radial-gradient(...). An optional extent keyword and an optional
        /// "at" position in the first argument set extentKeyword and position, and the remaining
        /// arguments become color stops.
        /// </summary>
        private static IRadialGradientOption _parseRadialGradient(string value, JsonSerializerSettings settings)
        {
            // strictMode is compared with true, so only an explicit true makes the result strict.
            _RadialGradientOption result = new _RadialGradientOption(null, settings.strictMode == true);
            // Splits on commas that are not followed by a closing parenthesis before an opening
            // one, so commas inside a function such as rgb(1,2,3) do not split. For example "red,
            // rgb(0,0,255) 50%" gives "red" and " rgb(0,0,255) 50%".
            List<string> args = TS.StringExtension.split(value, new TS.RegExp(",(?![^()]*\\))", ""));
            // Group 2 captures an extent keyword followed by whitespace.
            string c = "\\s*((closest-side|closest-corner|farthest-side|farthest-corner)\\s+)?";
            // Group 4 captures the text after "at": one or two of a percentage, center, left/right
            // or top/bottom, or two keyword-plus-percentage pairs. The lookahead requires a comma
            // after it, so a position is taken only from an argument that is followed by color
            // stops.
            string d = "(at(((\\s+([\\d.]+%|center|((left|right)(?!\\s+(left|right)))|((top|bottom)(?!\\s+(top|bottom))))){1,2})|((\\s+(((left|right)(?!\\s+[\\d.]+%\\s+(left|right))\\s+[\\d.]+%)|((top|bottom)(?!\\s+[\\d.]+%\\s+(top|bottom))\\s+[\\d.]+%))){2}))(?=\\s*\\,))?";
            TS.RegExpArray m = TS.StringExtension.match(value, new TS.RegExp(c + d, ""));
            // When an extent or position was captured, the first argument described the shape, not
            // a color, so it is dropped. For "farthest-corner at 20% 30%, red, blue", group 2 is
            // "farthest-corner" and group 4 is " 20% 30%", leaving "red" and " blue" as stops.
            if (m != null && (TS.ArrayExtension.@get<string>((List<string>)m, 2) != null || TS.ArrayExtension.@get<string>((List<string>)m, 4) != null))
            {
                TS.ArrayExtension.shift<string>(args);
            }

            List<IColorStopOption> colorStops = new List<IColorStopOption>();
            for (int index = 0; index < args.Count; index++)
            {
                IColorStopOption colorStopOption = _ColorStopOptionConverter._toColorStopOptionFromString(TS.ArrayExtension.@get<string>(args, index), settings);
                if (colorStopOption != null)
                {
                    TS.ArrayExtension.push<IColorStopOption>(colorStops, new IColorStopOption[] { colorStopOption });
                }
            }

            result.colorStops = colorStops;
            // With no match, only the color stops are set and the extent and position keep their
            // defaults.
            if (m == null)
            {
                return result;
            }

            string extent = TS.ArrayExtension.@get<string>((List<string>)m, 2);
            // Only the four listed keywords are mapped; any other captured text leaves
            // extentKeyword unchanged.
            if (extent != null)
            {
                if (extent == "closest-side")
                {
                    result.extentKeyword = GradientExtentKeyword.ClosestSide;
                }
                else if (extent == "closest-corner")
                {
                    result.extentKeyword = GradientExtentKeyword.ClosestCorner;
                }
                else if (extent == "farthest-side")
                {
                    result.extentKeyword = GradientExtentKeyword.FarthestSide;
                }
                else if (extent == "farthest-corner")
                {
                    result.extentKeyword = GradientExtentKeyword.FarthestCorner;
                }
            }

            string position = TS.ArrayExtension.@get<string>((List<string>)m, 4);
            if (position != null)
            {
                // The captured text begins with the whitespace that followed "at", so it is
                // trimmed before being split into words.
                result.position = _parseGradientPosition(TS.StringExtension.trim(position), settings);
            }

            return result;
        }

        /// <summary>
        /// Returns a horizontal and a vertical entry, each starting at an offset of 0.5 (the
        /// center). Keywords set the side with offset 0, and percentages set offsets as fractions
        /// of 1.
        /// </summary>
        private static List<IGradientPositionOption> _parseGradientPosition(string value, JsonSerializerSettings settings)
        {
            _GradientPositionOption firstPosition = new _GradientPositionOption(null, settings.strictMode == true);
            firstPosition.keyword = GradientPositionKeyword.Left;
            firstPosition.offset = 0.5;
            _GradientPositionOption secondPosition = new _GradientPositionOption(null, settings.strictMode == true);
            secondPosition.keyword = GradientPositionKeyword.Top;
            secondPosition.offset = 0.5;
            // Splits on runs of whitespace; count decides which entry each percentage goes to.
            List<string> args = TS.StringExtension.split(value, new TS.RegExp("\\s+", ""));
            int count = args.Count;
            for (int index = 0; index < count; index++)
            {
                string positionString = TS.ArrayExtension.@get<string>(args, index);
                // Only a token whose last character is % is read as a percentage; the % is removed
                // and the number divided by 100, so "30%" becomes 0.3.
                if (TS.StringExtension.search(positionString, "%") == positionString.Length - 1)
                {
                    positionString = TS.StringExtension.slice(positionString, 0d, (double)(positionString.Length - 1));
                    double positionNumber = TS.Functions.ToNumber(positionString) / 100d;
                    if (!TS.Functions.isNaN(positionNumber))
                    {
                        // A lone percentage, or one in first place, is the horizontal offset
                        // measured from the left.
                        if (count == 1 || index == 0)
                        {
                            firstPosition.keyword = GradientPositionKeyword.Left;
                            firstPosition.offset = positionNumber;
                        }
                        else if (count == 2 && index == 1)
                        {
                            // In a two-word position, a percentage after top or bottom still goes
                            // to the horizontal entry; otherwise it is the vertical offset. "20%
                            // 30%" gives Left 0.2 and Top 0.3.
                            string previous = TS.ArrayExtension.@get<string>(args, index - 1);
                            if (previous == "top" || previous == "bottom")
                            {
                                firstPosition.offset = positionNumber;
                            }
                            else
                            {
                                secondPosition.offset = positionNumber;
                            }
                        }
                        else if (count == 4)
                        {
                            // In a four-word position each percentage sets the offset of the side
                            // named just before it. "right 10% bottom 5%" gives Right 0.1 and
                            // Bottom 0.05.
                            string previous = TS.ArrayExtension.@get<string>(args, index - 1);
                            if (previous == "left" || previous == "right")
                            {
                                firstPosition.offset = positionNumber;
                            }
                            if (previous == "top" || previous == "bottom")
                            {
                                secondPosition.offset = positionNumber;
                            }
                        }
                    }
                }

                // A keyword resets its entry's offset to 0, so a percentage that follows it in the
                // four-word form must be read after it, which the left-to-right loop ensures.
                if (positionString == "top")
                {
                    secondPosition.keyword = GradientPositionKeyword.Top;
                    secondPosition.offset = 0d;
                }
                else if (positionString == "bottom")
                {
                    secondPosition.keyword = GradientPositionKeyword.Bottom;
                    secondPosition.offset = 0d;
                }
                else if (positionString == "left")
                {
                    firstPosition.keyword = GradientPositionKeyword.Left;
                    firstPosition.offset = 0d;
                }
                else if (positionString == "right")
                {
                    firstPosition.keyword = GradientPositionKeyword.Right;
                    firstPosition.offset = 0d;
                }
            }

            var list = new List<IGradientPositionOption>();
            list.Add(firstPosition);
            list.Add(secondPosition);
            return list;
        }

        /// <summary>
        /// Parses the inside of linear-gradient(...). An optional first argument gives the angle,
        /// either as a "to" side or corner or as degrees, and the rest become color stops.
        /// </summary>
        private static ILinearGradientOption _parseLinearGradient(string value, JsonSerializerSettings settings)
        {
            _LinearGradientOption linearGradientOption = new _LinearGradientOption(null, settings.strictMode == true);
            List<string> args = TS.StringExtension.split(value, new TS.RegExp(",(?![^()]*\\))", ""));
            List<string> colorStopArgs = args;
            // A first argument starting with "to" and whitespace is turned into a name: it is
            // lowercased, split on single spaces, and each word is capitalized before joining, so
            // "to top right" becomes "ToTopRight".
            if (TS.StringExtension.match(TS.ArrayExtension.@get<string>(args, 0), new TS.RegExp("^to\\s", "")) != null)
            {
                List<string> firstPositions = TS.StringExtension.split(TS.StringExtension.toLowerCase(TS.ArrayExtension.@get<string>(args, 0)), " ");
                string transformedStr = "";
                for (int i = 0; i < firstPositions.Count; i++)
                {
                    string word = TS.ArrayExtension.@get<string>(firstPositions, i);
                    transformedStr = transformedStr + TS.StringExtension.toUpperCase(TS.StringExtension.substring(word, 0d, 1d)) + TS.StringExtension.substring(word, 1d);
                }
                TS.ArrayExtension.@set<string>(args, 0, transformedStr);
            }

            // The "To" check also accepts a first argument already in that form. A name that
            // matches GradientSideOrCorner is mapped to an angle; any other name gives an angle of
            // 0. In both cases the argument is not used as a color stop.
            if (TS.StringExtension.slice(TS.ArrayExtension.@get<string>(args, 0), 0d, 2d) == "To")
            {
                int? gradientSideOrCorner = _AnyTypeExtension._toEnumValueOrNull(TS.ArrayExtension.@get<string>(args, 0), typeof(GradientSideOrCorner));
                if (gradientSideOrCorner.HasValue)
                {
                    linearGradientOption.angle = _LinearGradientAngleOptionConverter._toAngleFromGradientSideOrCorner(_NativeExtension._enumValueToEnum<GradientSideOrCorner>(gradientSideOrCorner.Value, typeof(GradientSideOrCorner)));
                }
                else
                {
                    linearGradientOption.angle = 0d;
                }
                colorStopArgs = TS.ArrayExtension.slice<string>(args, 1);
            }

            string firstArgument = TS.ArrayExtension.@get<string>(args, 0);
            // An argument ending in "deg" is read as an angle in degrees, so "45deg" sets angle
            // 45. A non-numeric value leaves the angle unchanged, but the argument is still
            // skipped.
            if (TS.StringExtension.search(firstArgument, "deg") == firstArgument.Length - 3)
            {
                double angle = TS.Functions.ToNumber(TS.StringExtension.slice(firstArgument, 0d, (double)(firstArgument.Length - 3)));
                if (!TS.Functions.isNaN(angle))
                {
                    linearGradientOption.angle = angle;
                }
                colorStopArgs = TS.ArrayExtension.slice<string>(args, 1);
            }

            List<IColorStopOption> colorStops = new List<IColorStopOption>();
            // colorStopArgs is the full argument list unless a leading direction or angle argument
            // was removed above.
            for (int i = 0; i < colorStopArgs.Count; i++)
            {
                // Like the radial parser, this adds only the stops the stop converter returns.
                IColorStopOption colorStopOption = _ColorStopOptionConverter._toColorStopOptionFromString(TS.ArrayExtension.@get<string>(colorStopArgs, i), settings);
                if (colorStopOption != null)
                {
                    TS.ArrayExtension.push<IColorStopOption>(colorStops, new IColorStopOption[] { colorStopOption });
                }
            }

            linearGradientOption.colorStops = colorStops;
            return linearGradientOption;
        }
    }
}
