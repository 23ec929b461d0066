/*
 * Translates chart option objects into the style and color values used for drawing. The _apply
 * methods copy only the option fields that are set onto an existing IStyle and leave its other
 * fields as they were. Most color fields go through _colorFromOption, which dispatches to builders
 * for CSS colors, linear and radial gradients, and patterns. The gradient helpers treat positions
 * as fractions from 0 to 1, with 0.5 as the middle. They derive a radial center and radius from
 * keywords and fill in missing color stop positions by even interpolation.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
	/// <summary>
	/// All members are static and keep no state between calls, so they can be called in any order.
	/// </summary>
	public class _OptionUtility {
		/// <summary>
		/// After trimming, "none" is returned as is instead of going to the color converter; any
		/// other string, e.g. "  red ", is converted as "red".
		/// </summary>
		public static string _toStringColorFromString(string value) {
			value = value.trim();
			if (value == "none") {
				return "none";
			}
			return _ColorUtility._toStringColor(value);
		}

		/// <summary>
		/// When the data value is a date and the configured value is a string, the string is parsed
		/// as a date first, so both sides are compared as dates. A null data value skips that
		/// conversion.
		/// </summary>
		public static bool _isDataEqualsConfigData(DataValueType dataValue, DataValueType configValue) {
			if (dataValue != null && _DataValueTypeExtension._isDate(dataValue) && _DataValueTypeExtension._isString(configValue)) {
				configValue = _DataValueTypeExtension._toDataValueType(_DateStringParser._dateStringParser._parseDate(_DataValueTypeExtension._toString(configValue)));
			}
			return _DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dataValue, configValue);
		}

		/// <summary>
		/// Copies only the text settings that are set, so a partial option overrides just those
		/// fields of the style. The text color is stored as given, not converted through
		/// _colorFromOption.
		/// </summary>
		public static void _applyTextStyleOption(IStyle style, ITextStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.fontStyle != null) {
				style.fontStyle = option.fontStyle._toNonNullEnum(FontStyle.Normal);
			}
			if (option.fontWeight != null) {
				style.fontWeight = option.fontWeight;
			}
			// Each decoration flag is applied on its own, so setting only underline keeps an
			// existing line-through.
			if (option.textDecoration != null) {
				if (option.textDecoration.lineThrough != null) {
					style.textLineThrough = option.textDecoration.lineThrough;
				}
				if (option.textDecoration.overline != null) {
					style.textOverline = option.textDecoration.overline;
				}
				if (option.textDecoration.underline != null) {
					style.textUnderline = option.textDecoration.underline;
				}
			}
			if (option.fontSize != null) {
				style.fontSize = option.fontSize;
			}
			if (option.writingMode != null) {
				style.textWritingMode = option.writingMode;
			}
			if (option.fontFamily != null) {
				style.fontFamily = option.fontFamily;
			}
			if (option.opacity != null) {
				style.textOpacity = option.opacity;
			}
			if (option.color != null) {
				style.textFill = option.color;
			}
		}

		public static void _applyLineStyleOption(IStyle style, ILineStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
		}

		/// <summary>
		/// Fill opacity comes from the option's opacity field.
		/// </summary>
		public static void _applyDataPointStyleOption(IStyle style, IDataPointStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.opacity != null) {
				style.fillOpacity = option.opacity;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				// Only the top side of the option's stroke width becomes the style's single stroke
				// width.
				style.strokeWidth = option.strokeWidth.top;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
		}

		/// <summary>
		/// Reads the symbol-prefixed fields of the same data point option, so a point and its
		/// symbol can be styled from one option object.
		/// </summary>
		public static void _applyDataPointSymbolStyleOption(IStyle style, IDataPointStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.symbolFill != null) {
				style.fill = _colorFromOption(option.symbolFill);
			}
			if (option.symbolOpacity != null) {
				style.fillOpacity = option.symbolOpacity;
			}
			if (option.symbolStroke != null) {
				style.stroke = _colorFromOption(option.symbolStroke);
			}
			if (option.symbolStrokeWidth != null) {
				style.strokeWidth = option.symbolStrokeWidth;
			}
			if (option.symbolStrokeDasharray != null) {
				style.strokeDasharray = option.symbolStrokeDasharray;
			}
			if (option.symbolStrokeOpacity != null) {
				style.strokeOpacity = option.symbolStrokeOpacity;
			}
		}

		public static void _applyOverlayStyleOption(IStyle style, IOverlayStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.opacity != null) {
				style.fillOpacity = option.opacity;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
		}

		/// <summary>
		/// Unlike the other apply methods, opacity and fill are assigned even when unset, so a
		/// missing value clears what the style held; a null fill gives a null color.
		/// </summary>
		public static void _applyTrackAreaStyleOption(IStyle style, ITrackAreaOption option) {
			if (option == null) {
				return;
			}
			style.fillOpacity = option.opacity;
			style.fill = _colorFromOption(option.fill);
		}

		/// <summary>
		/// Opacity, stroke and width are assigned unconditionally, as in the track area method;
		/// only the dash array keeps its old value when unset.
		/// </summary>
		public static void _applyTrackLineStyleOption(IStyle style, ITrackLineOption option) {
			if (option == null) {
				return;
			}
			style.strokeOpacity = option.opacity;
			style.stroke = _colorFromOption(option.stroke);
			style.strokeWidth = option.strokeWidth;
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
		}

		public static void _applyStyleOption(IStyle style, IStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
		}

		/// <summary>
		/// The background color becomes the style fill, so a label's box uses backgroundColor
		/// rather than fill.
		/// </summary>
		public static void _applyDataLabelStyleFromStyleOption(IStyle style, IStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.backgroundColor != null) {
				style.fill = _colorFromOption(option.backgroundColor);
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
		}

		public static void _applyLineStyleFromStyleOption(IStyle style, IStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
		}

		/// <summary>
		/// Reads the inner stroke fields, so the same plot area option can give inner lines their
		/// own stroke.
		/// </summary>
		public static void _applyInnerLineStyleFromPlotAreaStyleOption(IStyle style, IPlotAreaStyleOption option) {
			if (option == null) {
				return;
			}
			if (option.innerStroke != null) {
				style.stroke = _colorFromOption(option.innerStroke);
			}
			if (option.innerStrokeWidth != null) {
				style.strokeWidth = option.innerStrokeWidth;
			}
			if (option.innerStrokeDasharray != null) {
				style.strokeDasharray = option.innerStrokeDasharray;
			}
		}

		public static void _applyStrokeOption(IStyle style, IColorOption option) {
			if (option == null) {
				return;
			}
			style.stroke = _colorFromOption(option);
		}

		public static void _applyFillOption(IStyle style, IColorOption option) {
			if (option == null) {
				return;
			}
			style.fill = _colorFromOption(option);
		}

		/// <summary>
		/// Tests the interfaces in a fixed order and uses the first match, checking pattern first.
		/// A null option, or one matching none of them, yields null.
		/// </summary>
		public static IColor _colorFromOption(IColorOption option) {
			if (option is IPatternOption) {
				return _colorFromOption3(option as IPatternOption);
			}
			if (option is ICssColorOption) {
				return _colorFromOption0(option as ICssColorOption);
			}
			if (option is ILinearGradientOption) {
				return _colorFromOption1(option as ILinearGradientOption);
			}
			if (option is IRadialGradientOption) {
				return _colorFromOption2(option as IRadialGradientOption);
			}
			return null;
		}

		/// <summary>
		/// The null check comes after the empty style is built, so a null option returns null
		/// rather than the empty style. Only fill, stroke and stroke width are copied; the dash
		/// array is not.
		/// </summary>
		public static IStyle _createStyleFromOption(IStyleOption option) {
			var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			if (option == null) {
				return null;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			return style;
		}

		/// <summary>
		/// A CSS option without a color yields null instead of a color object.
		/// </summary>
		private static ICssColor _colorFromOption0(ICssColorOption option) {
			if (option.color == null) {
				return null;
			}
			return new _CssColor(option.color);
		}

		private static ILinearGradientColor _colorFromOption1(ILinearGradientOption option) {
			return _LinearGradientColor._fromDegree(option.angle, _OptionUtility._colorStopsFromOption(option.colorStops));
		}

		/// <summary>
		/// Needs the concrete _RadialGradientOption type. The same center and radius are passed for
		/// both circles of the gradient.
		/// </summary>
		private static IRadialGradientColor _colorFromOption2(IRadialGradientOption option) {
			var op = option as _RadialGradientOption;
			var point = _OptionUtility._pointFromPosOption(op.position);
			var r = _OptionUtility._radiusFromOptionAndCenter(op.extentKeyword, point);
			return new _RadialGradientColor(point, r, point, r, _OptionUtility._colorStopsFromOption(op.colorStops));
		}

		/// <summary>
		/// Starts from the middle (0.5, 0.5). The first entry sets x only for Left or Right, as an
		/// offset from that side: Right 0.2 gives x = 0.8. Any other keyword leaves x at 0.5.
		/// </summary>
		private static IPoint _pointFromPosOption(List<IGradientPositionOption> options) {
			var ret = new Point(0.5, 0.5);
			if (options == null) {
				return ret;
			}
			if (options.Count > 0) {
				var posOption = options.@get(0);
				switch (posOption.keyword) {
					case GradientPositionKeyword.Left: {
						ret.x = posOption.offset;
						break;
					}
					case GradientPositionKeyword.Right: {
						ret.x = 1 - posOption.offset;
						break;
					}
				}
				// A second entry, when present, sets y.
				posOption = options.Count > 1 ? options.@get(1) : null;
				// Top and Bottom mirror the x case, so [Right 0.2, Top 0.3] yields (0.8, 0.3).
				switch (posOption?.keyword) {
					case GradientPositionKeyword.Top: {
						ret.y = posOption.offset;
						break;
					}
					case GradientPositionKeyword.Bottom: {
						ret.y = 1 - posOption.offset;
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// dx and dy are the distances from the center to its nearest vertical and horizontal
		/// edges. For center (0.8, 0.3), dx = 0.2 and dy = 0.3. That gives closest side 0.2,
		/// farthest side max(0.8, 0.7) = 0.8, closest corner √0.13 ≈ 0.36 and farthest corner √1.13
		/// ≈ 1.06. Any other keyword gives 0.5.
		/// </summary>
		private static double _radiusFromOptionAndCenter(GradientExtentKeyword option, IPoint center) {
			var dx = Math.Min(center.x, 1 - center.x);
			var dy = Math.Min(center.y, 1 - center.y);
			switch (option) {
				case GradientExtentKeyword.ClosestSide: {
					return Math.Min(dx, dy);
				}
				case GradientExtentKeyword.FarthestSide: {
					return Math.Max(1 - dx, 1 - dy);
				}
				case GradientExtentKeyword.ClosestCorner: {
					return Math.sqrt(dx * dx + dy * dy);
				}
				case GradientExtentKeyword.FarthestCorner: {
					return Math.sqrt((1 - dx) * (1 - dx) + (1 - dy) * (1 - dy));
				}
				default: {
					return 0.5;
				}
			}
		}

		/// <summary>
		/// The base color goes back through _colorFromOption, so it may itself be a gradient or a
		/// pattern. Entries without a style get a default fill of #666666.
		/// </summary>
		private static IPatternColor _colorFromOption3(IPatternOption option) {
			var patterns = new List<IPathWithStyle>();
			var color = _OptionUtility._colorFromOption(option.color);
			foreach (var p in option.pattern) {
				IStyle style = null;
				if (p.style != null) {
					style = _OptionUtility._createStyleFromOption(p.style);
				} else {
					style = _StyleUtility._buildFillStyle(null, "#666666");
				}
				// Content such as "path:M0 0L4 4" splits into exactly two parts, and the text
				// after the prefix is used. Anything else, including content with more than one
				// colon, is used whole.
				var pArray = p.content.split(":");
				if (pArray != null && pArray.Count == 2 && pArray.@get(0) == "path") {
					patterns.push(new _PathWithStyle(style, pArray.@get(1)));
				} else {
					patterns.push(new _PathWithStyle(style, p.content));
				}
			}
			return new _PatternColor(color, patterns);
		}

		/// <summary>
		/// Stops with a value act as anchors, and stops without one are spaced evenly between the
		/// anchors around them. An unset first stop counts as 0 and an unset last stop as 1. For
		/// [red, green, blue 0.8, white]: reaching blue emits red 0 and green 0.4, reaching white
		/// emits blue 0.8, and the final push adds white at 1.
		/// </summary>
		private static List<IColorStop> _colorStopsFromOption(List<IColorStopOption> options) {
			double minValue = 0d, maxValue = 0d;
			int minIndex = 0, maxIndex = 0, count = options.Count;
			var ret = new List<IColorStop>();
			for (int i = 0; i < count; i++) {
				var colorStop = options.@get(i);
				var stop = colorStop.stop;
				if (stop.HasValue) {
					if (i == 0) {
						minIndex = i;
						minValue = stop.Value;
					}
					maxIndex = i;
					maxValue = stop.Value;
				} else {
					if (i == 0) {
						minIndex = i;
						minValue = 0d;
					}
					if (i != count - 1) {
						continue;
					}
					maxIndex = i;
					maxValue = 1d;
				}
				// This holds only at index 0, where the anchor has nothing before it to emit.
				if (maxIndex <= minIndex) {
					continue;
				}
				ret.push(_OptionUtility._colorStopsFromOption(options, minValue, minIndex, maxValue, maxIndex).toArray());
				// The new anchor starts the next segment; its own stop is emitted with that
				// segment or by the final push.
				minIndex = maxIndex;
				minValue = maxValue;
			}
			// Segments exclude their upper anchor, so the last one is added here. A lone stop
			// without a value lands at 1.
			ret.push(new _ColorStop(options.@get(maxIndex).color, maxValue));
			return ret;
		}

		/// <summary>
		/// Emits stops from minIndex up to but not including maxIndex, stepping the value evenly.
		/// For 0 to 0.8 over indices 0 to 2 the step is 0.4, giving 0 and 0.4. An empty or reversed
		/// index range throws InvalidArgument.
		/// </summary>
		private static List<IColorStop> _colorStopsFromOption(List<IColorStopOption> options, double minValue, double minIndex, double maxValue, double maxIndex) {
			if (minIndex >= maxIndex) {
				throw new RuntimeError(ErrorCode.InvalidArgument, new object[] {
					minValue,
					minIndex,
					maxValue,
					maxIndex
				});
			}
			double vv = (maxValue - minValue) / (maxIndex - minIndex);
			var ret = new List<IColorStop>();
			for (double i = minIndex; i < maxIndex; i++) {
				var tmp = options.@get(i);
				ret.push(new _ColorStop(tmp.color, minValue + (i - minIndex) * vv));
			}
			return ret;
		}
	}
}
