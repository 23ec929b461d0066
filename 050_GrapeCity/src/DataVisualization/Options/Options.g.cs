namespace GrapeCity.DataVisualization.Options
{
    using System.Collections.Generic;
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    /// <summary>
    /// The color option converter.
    /// </summary>
    public class _ColorOptionConverter : _BaseOptionConverter<IColorOption>
    {
        public _ColorOptionConverter(bool strictMode) : base(strictMode) { }

        public override IColorOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (_JsonElementUtility._isString(json))
            {
                string value = _JsonElementUtility._getAsString(json);
                if (_NativeExtension._isNullOrEmptyString(value))
                {
                    return null;
                }

                IColorOption resultString = _toColorOptionFromString(value, settings);
                if (resultString != null)
                {
                    return resultString;
                }

                _processError(json, ErrorCode.UnexpectedValue);
            }

            if (_JsonElementUtility._isObject(json))
            {
                IColorOption result = _deserializeColorOption(json, settings);
                if (result != null)
                {
                    if (result.type == ColorOptionType.CssColor && ((ICssColorOption)result).color == null)
                    {
                        return null;
                    }

                    return result;
                }

                _processError(json, ErrorCode.UnexpectedValue);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        public static IColorOption _toColorOptionFromString(string value, JsonSerializerSettings settings = null)
        {
            if (settings == null)
            {
                settings = new Chart.JsonSerializerSettings();
            }

            value = TypeScript.StringExtension.trim(value);

            ICssColorOption cssColorOption = _toColorOptionFromCssColorStringWithJsonSerializerSettings(value, settings);
            if (cssColorOption != null)
            {
                return cssColorOption;
            }

            ILinearGradientOption linearGradientOption = _toColorOptionFromLinearGradientString(value, settings);
            if (linearGradientOption != null)
            {
                return linearGradientOption;
            }

            IRadialGradientOption radialGradientOption = _toColorOptionFromRadialGradientStringWithJsonSerializerSettings(value, settings);
            if (radialGradientOption != null)
            {
                return radialGradientOption;
            }

            return null;
        }

        private static IColorOption _deserializeColorOption(JsonElement json, JsonSerializerSettings settings = null)
        {
            if (settings == null)
            {
                settings = new Chart.JsonSerializerSettings();
            }

            if (_JsonElementUtility._hasProperty(json, "type"))
            {
                System.Nullable<int> enumValue = _AnyTypeExtension._toEnumValueOrNull(_JsonElementUtility._getProperty(json, "type"), typeof(ColorOptionType));
                if (!enumValue.HasValue)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, new object[] { _JsonElementUtility._getProperty(json, "type") });
                }

                ColorOptionType enumNonNullable = _NativeExtension._enumValueToEnum<ColorOptionType>(enumValue.Value, typeof(ColorOptionType));

                if (enumNonNullable == ColorOptionType.Linear)
                {
                    _LinearGradientOption _linearGradientOption = OptionSerializer.deserialize<_LinearGradientOption>(new _LinearGradientOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
                    if (_linearGradientOption.colorStops.Count <= 0)
                    {
                        return null;
                    }

                    return _linearGradientOption;
                }

                if (enumNonNullable == ColorOptionType.Radial)
                {
                    _RadialGradientOption _radialGradientOption = OptionSerializer.deserialize<_RadialGradientOption>(new _RadialGradientOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
                    if (_radialGradientOption.colorStops.Count <= 0)
                    {
                        return null;
                    }

                    return _radialGradientOption;
                }

                if (enumNonNullable == ColorOptionType.Pattern)
                {
                    return OptionSerializer.deserialize<_PatternOption>(new _PatternOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
                }

                if (enumNonNullable == ColorOptionType.CssColor)
                {
                    return OptionSerializer.deserialize<_CssColorOption>(new _CssColorOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
                }

                throw new OptionError(ErrorCode.UnexpectedValue, new object[] { _JsonElementUtility._getProperty(json, "type") });
            }

            if (_JsonElementUtility._hasProperty(json, "pattern"))
            {
                return OptionSerializer.deserialize<_PatternOption>(new _PatternOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            if (_JsonElementUtility._hasProperty(json, "color"))
            {
                return OptionSerializer.deserialize<_CssColorOption>(new _CssColorOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            return null;
        }

        private static ICssColorOption _toColorOptionFromCssColorStringWithJsonSerializerSettings(string value, JsonSerializerSettings settings)
        {
            if (value == null)
            {
                return null;
            }

            string resultString = _OptionUtility._toStringColorFromString(value);
            if (resultString == null)
            {
                return null;
            }

            return _CssColorOption._buildColorOption(resultString);
        }

        private static ILinearGradientOption _toColorOptionFromLinearGradientString(string value, JsonSerializerSettings settings)
        {
            TypeScript.RegExpArray linearStringArray = TypeScript.StringExtension.match(value, new TypeScript.RegExp(@"^\s*(\w*-\w*)\((.*)\)", ""));
            if (linearStringArray == null)
            {
                return null;
            }

            if (TypeScript.ArrayExtension.get<string>((List<string>)linearStringArray, 1) != "linear-gradient")
            {
                return null;
            }

            return _toLinearGradientOptionFromLinearString(TypeScript.ArrayExtension.get<string>((List<string>)linearStringArray, 2), settings);
        }

        private static IRadialGradientOption _toColorOptionFromRadialGradientStringWithJsonSerializerSettings(string value, JsonSerializerSettings settings)
        {
            TypeScript.RegExpArray radialStringArray = TypeScript.StringExtension.match(value, new TypeScript.RegExp(@"^\s*(\w*-\w*)\((.*)\)", ""));
            if (radialStringArray == null)
            {
                return null;
            }

            if (TypeScript.ArrayExtension.get<string>((List<string>)radialStringArray, 1) != "radial-gradient")
            {
                return null;
            }

            return _toRadialGradientOptionFromRadialString(TypeScript.ArrayExtension.get<string>((List<string>)radialStringArray, 2), settings);
        }

        private static IRadialGradientOption _toRadialGradientOptionFromRadialString(string value, JsonSerializerSettings settings)
        {
            bool strictMode = settings.strictMode.GetValueOrDefault();
            _RadialGradientOption radialOption = new _RadialGradientOption(default(System.Nullable<System.Text.Json.JsonElement>), strictMode);
            List<string> linearArray = TypeScript.StringExtension.split(value, new TypeScript.RegExp(@",(?![^()]*\))", ""));
            string extentPattern = @"\s*((closest-side|closest-corner|farthest-side|farthest-corner)\s+)?";
            string positionPattern = @"(at(((\s+([\d.]+%|center|((left|right)(?!\s+(left|right)))|((top|bottom)(?!\s+(top|bottom))))){1,2})|((\s+(((left|right)(?!\s+[\d.]+%\s+(left|right))\s+[\d.]+%)|((top|bottom)(?!\s+[\d.]+%\s+(top|bottom))\s+[\d.]+%))){2}))(?=\s*\,))?";
            TypeScript.RegExpArray matchArray = TypeScript.StringExtension.match(value, new TypeScript.RegExp(extentPattern + positionPattern, ""));

            if (matchArray != null
                && (TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 2) != null
                    || TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 4) != null))
            {
                TypeScript.ArrayExtension.shift<string>(linearArray);
            }

            List<IColorStopOption> arrayColorOption = new List<IColorStopOption>();
            for (int i = 0; i < linearArray.Count; i++)
            {
                IColorStopOption colorOption = _ColorStopOptionConverter._toColorStopOptionFromString(TypeScript.ArrayExtension.get<string>(linearArray, i), settings);
                if (colorOption != null)
                {
                    TypeScript.ArrayExtension.push<IColorStopOption>(arrayColorOption, new IColorStopOption[] { colorOption });
                }
            }

            radialOption.colorStops = arrayColorOption;

            if (matchArray != null && TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 2) != null)
            {
                string extent = TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 2);
                if (extent == "closest-side")
                {
                    radialOption.extentKeyword = GradientExtentKeyword.ClosestSide;
                }
                else if (extent == "closest-corner")
                {
                    radialOption.extentKeyword = GradientExtentKeyword.ClosestCorner;
                }
                else if (extent == "farthest-side")
                {
                    radialOption.extentKeyword = GradientExtentKeyword.FarthestSide;
                }
                else if (extent == "farthest-corner")
                {
                    radialOption.extentKeyword = GradientExtentKeyword.FarthestCorner;
                }
            }

            if (matchArray != null && TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 4) != null)
            {
                radialOption.position = _toColorOptionPositionArray(TypeScript.StringExtension.trim(TypeScript.ArrayExtension.get<string>((List<string>)matchArray, 4)), settings);
            }

            return radialOption;
        }

        private static List<IGradientPositionOption> _toColorOptionPositionArray(string value, JsonSerializerSettings settings)
        {
            _GradientPositionOption firstPositionOption = new _GradientPositionOption(default(System.Nullable<System.Text.Json.JsonElement>), settings.strictMode.GetValueOrDefault());
            firstPositionOption.keyword = GradientPositionKeyword.Left;
            firstPositionOption.offset = 0.5;
            _GradientPositionOption secondPositionOption = new _GradientPositionOption(default(System.Nullable<System.Text.Json.JsonElement>), settings.strictMode.GetValueOrDefault());
            secondPositionOption.keyword = GradientPositionKeyword.Top;
            secondPositionOption.offset = 0.5;
            List<string> stringArray = TypeScript.StringExtension.split(value, new TypeScript.RegExp(@"\s+", ""));
            int length = stringArray.Count;

            for (int index = 0; index < length; index++)
            {
                string stringValue = TypeScript.ArrayExtension.get<string>(stringArray, index);
                if (TypeScript.StringExtension.search(stringValue, "%") == stringValue.Length - 1)
                {
                    stringValue = TypeScript.StringExtension.slice(stringValue, 0d, (double)(stringValue.Length - 1));
                    double offset = TypeScript.Functions.ToNumber(stringValue) / 100d;
                    if (!TypeScript.Functions.isNaN(offset))
                    {
                        if (length == 1 || index == 0)
                        {
                            firstPositionOption.keyword = GradientPositionKeyword.Left;
                            firstPositionOption.offset = offset;
                        }
                        else if (length == 2 && index == 1)
                        {
                            string previous = TypeScript.ArrayExtension.get<string>(stringArray, index - 1);
                            if (previous == "top" || previous == "bottom")
                            {
                                firstPositionOption.offset = offset;
                            }
                            else
                            {
                                secondPositionOption.offset = offset;
                            }
                        }
                        else if (length == 4)
                        {
                            string previous = TypeScript.ArrayExtension.get<string>(stringArray, index - 1);
                            if (previous == "left" || previous == "right")
                            {
                                firstPositionOption.offset = offset;
                            }

                            if (previous == "top" || previous == "bottom")
                            {
                                secondPositionOption.offset = offset;
                            }
                        }
                    }
                }

                if (stringValue == "top")
                {
                    secondPositionOption.keyword = GradientPositionKeyword.Top;
                    secondPositionOption.offset = 0d;
                }
                else if (stringValue == "bottom")
                {
                    secondPositionOption.keyword = GradientPositionKeyword.Bottom;
                    secondPositionOption.offset = 0d;
                }
                else if (stringValue == "left")
                {
                    firstPositionOption.keyword = GradientPositionKeyword.Left;
                    firstPositionOption.offset = 0d;
                }
                else if (stringValue == "right")
                {
                    firstPositionOption.keyword = GradientPositionKeyword.Right;
                    firstPositionOption.offset = 0d;
                }
            }

            return new List<IGradientPositionOption>() { firstPositionOption, secondPositionOption };
        }

        private static ILinearGradientOption _toLinearGradientOptionFromLinearString(string value, JsonSerializerSettings settings)
        {
            _LinearGradientOption linearOption = new _LinearGradientOption(default(System.Nullable<System.Text.Json.JsonElement>), settings.strictMode.GetValueOrDefault());
            List<string> linearArray = TypeScript.StringExtension.split(value, new TypeScript.RegExp(@",(?![^()]*\))", ""));
            List<string> colorStopArray = linearArray;

            if (TypeScript.StringExtension.slice(TypeScript.ArrayExtension.get<string>(linearArray, 0), 0d, 2d) == "to")
            {
                List<string> words = TypeScript.StringExtension.split(TypeScript.StringExtension.toLowerCase(TypeScript.ArrayExtension.get<string>(linearArray, 0)), " ");
                string sideOrCorner = "";
                for (int i = 0; i < words.Count; i++)
                {
                    sideOrCorner = sideOrCorner
                        + TypeScript.StringExtension.toUpperCase(TypeScript.StringExtension.substring(TypeScript.ArrayExtension.get<string>(words, i), 0d, 1d))
                        + TypeScript.StringExtension.substring(TypeScript.ArrayExtension.get<string>(words, i), 1d);
                }

                TypeScript.ArrayExtension.set<string>(linearArray, 0, sideOrCorner);
            }

            if (TypeScript.StringExtension.slice(TypeScript.ArrayExtension.get<string>(linearArray, 0), 0d, 2d) == "To")
            {
                System.Nullable<int> enumValue = _AnyTypeExtension._toEnumValueOrNull(TypeScript.ArrayExtension.get<string>(linearArray, 0), typeof(GradientSideOrCorner));
                if (enumValue.HasValue)
                {
                    linearOption.angle = _LinearGradientAngleOptionConverter._toAngleFromGradientSideOrCorner(_NativeExtension._enumValueToEnum<GradientSideOrCorner>(enumValue.Value, typeof(GradientSideOrCorner)));
                }
                else
                {
                    linearOption.angle = 0d;
                }

                colorStopArray = TypeScript.ArrayExtension.slice<string>(linearArray, 1);
            }

            string first = TypeScript.ArrayExtension.get<string>(linearArray, 0);
            if (TypeScript.StringExtension.search(first, "deg") == first.Length - 3)
            {
                double angle = TypeScript.Functions.ToNumber(TypeScript.StringExtension.slice(first, 0d, (double)(first.Length - 3)));
                if (!TypeScript.Functions.isNaN(angle))
                {
                    linearOption.angle = angle;
                }

                colorStopArray = TypeScript.ArrayExtension.slice<string>(linearArray, 1);
            }

            List<IColorStopOption> arrayColorOption = new List<IColorStopOption>();
            for (int i = 0; i < colorStopArray.Count; i++)
            {
                TypeScript.ArrayExtension.push<IColorStopOption>(arrayColorOption, new IColorStopOption[] { _ColorStopOptionConverter._toColorStopOptionFromString(TypeScript.ArrayExtension.get<string>(colorStopArray, i), settings) });
            }

            linearOption.colorStops = arrayColorOption;
            return linearOption;
        }
    }
}
