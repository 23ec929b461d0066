/*
 * Turns chart option objects into rendering styles and colors. Most _apply methods copy only the
 * option properties that are set onto an existing IStyle, so unset properties keep the style's
 * earlier values. The track area and track line methods assign some fields even when they are
 * unset. Every _apply method returns at once on a null option. Color options are routed by
 * _colorFromOption to builders for CSS colors, patterns and linear or radial gradients. Both
 * gradient builders share _colorStopListFromOption, which fills in missing stop offsets by
 * interpolation.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Model.Rendering;
using GrapeCity.DataVisualization.Model;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OptionUtility
	{
		/// <summary>
		/// The value is trimmed first, and the keyword "none" is returned as is. Any other value
		/// goes to _ColorUtility._toStringColor with a null second argument.
		/// </summary>
		public static string _toStringColorFromString(string value) {
			value = value.trim();
			if (value == "none") {
				return "none";
			}
			return _ColorUtility._toStringColor(value, null);
		}
		/// <summary>
		/// When the data value is a date and the configured value is a string, the string is parsed
		/// as a date, so a date is compared with a date. In every other case, including a null data
		/// value, both values go to the shared equality comparer unchanged.
		/// </summary>
		public static bool _isDataEqualsConfigData(DataValueType dataValue, DataValueType configValue) {
			if (dataValue != null && _DataValueTypeExtension._isDate(dataValue)) {
				if (_DataValueTypeExtension._isString(configValue)) {
					configValue = _DataValueTypeExtension._toDataValueType(_DateStringParser._dateStringParser._parseDate(_DataValueTypeExtension._toString(configValue)));
				}
			}
			return _DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dataValue, configValue);
		}
		public static void _applyTextStyleOption(IStyle style, ITextStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.fontStyle != null) {
				// The option value is converted to the enum, with FontStyle.Normal passed as the
				// fallback.
				style.fontStyle = _NativeExtension._toNonNullEnum<FontStyle>(option.fontStyle, FontStyle.Normal);
			}
			if (option.fontWeight != null) {
				style.fontWeight = option.fontWeight;
			}
			if (option.textDecoration != null) {
				if (option.textDecoration.underline != null) {
					style.textUnderline = option.textDecoration.underline;
				}
				if (option.textDecoration.lineThrough != null) {
					style.textLineThrough = option.textDecoration.lineThrough;
				}
				if (option.textDecoration.overline != null) {
					style.textOverline = option.textDecoration.overline;
				}
			}
			if (option.color != null) {
				style.textFill = option.color;
			}
			if (option.opacity != null) {
				style.textOpacity = option.opacity;
			}
			if (option.fontSize != null) {
				style.fontSize = option.fontSize;
			}
			if (option.fontFamily != null) {
				style.fontFamily = option.fontFamily;
			}
			if (option.writingMode != null) {
				style.textWritingMode = option.writingMode;
			}
		}
		public static void _applyLineStyleOption(IStyle style, ILineStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
		}
		/// <summary>
		/// The option's opacity is written to fillOpacity, not to strokeOpacity, so it affects only
		/// the point's fill.
		/// </summary>
		public static void _applyDataPointStyleOption(IStyle style, IDataPointStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.opacity != null) {
				style.fillOpacity = option.opacity;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
			if (option.strokeWidth != null) {
				// Only the top component of strokeWidth is used.
				style.strokeWidth = option.strokeWidth.top;
			}
		}
		/// <summary>
		/// Reads the symbol-prefixed properties into the same stroke and fill slots, so a symbol
		/// can be styled apart from the body of its data point.
		/// </summary>
		public static void _applyDataPointSymbolStyleOption(IStyle style, IDataPointStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.symbolStrokeDasharray != null) {
				style.strokeDasharray = option.symbolStrokeDasharray;
			}
			if (option.symbolOpacity != null) {
				style.fillOpacity = option.symbolOpacity;
			}
			if (option.symbolStroke != null) {
				style.stroke = _colorFromOption(option.symbolStroke);
			}
			if (option.symbolFill != null) {
				style.fill = _colorFromOption(option.symbolFill);
			}
			if (option.symbolStrokeOpacity != null) {
				style.strokeOpacity = option.symbolStrokeOpacity;
			}
			if (option.symbolStrokeWidth != null) {
				style.strokeWidth = option.symbolStrokeWidth;
			}
		}
		public static void _applyOverlayStyleOption(IStyle style, IOverlayStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.opacity != null) {
				style.fillOpacity = option.opacity;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			if (option.strokeOpacity != null) {
				style.strokeOpacity = option.strokeOpacity;
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
		}
		public static void _applyTrackAreaStyleOption(IStyle style, ITrackAreaOption option) {
			switch (option) {
				case null:
					return;

			}
			// Opacity and fill are assigned without a null check, so an unset value replaces
			// whatever the style already held.
			style.fillOpacity = option.opacity;
			style.fill = _colorFromOption(option.fill);
		}
		public static void _applyTrackLineStyleOption(IStyle style, ITrackLineOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			// Opacity, stroke and width are assigned even when unset; only the dash array is
			// checked for null.
			style.strokeOpacity = option.opacity;
			style.stroke = _colorFromOption(option.stroke);
			style.strokeWidth = option.strokeWidth;
		}
		public static void _applyStyleOption(IStyle style, IStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
		}
		/// <summary>
		/// The option's backgroundColor, not its fill, becomes the style fill.
		/// </summary>
		public static void _applyDataLabelStyleFromStyleOption(IStyle style, IStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.backgroundColor != null) {
				style.fill = _colorFromOption(option.backgroundColor);
			}
		}
		/// <summary>
		/// Copies the stroke properties only, so a line never takes a fill from the option.
		/// </summary>
		public static void _applyLineStyleFromStyleOption(IStyle style, IStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.strokeDasharray != null) {
				style.strokeDasharray = option.strokeDasharray;
			}
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
		}
		/// <summary>
		/// Uses the plot area's inner-prefixed stroke properties, keeping the style of inner lines
		/// apart from the outer border.
		/// </summary>
		public static void _applyInnerLineStyleFromPlotAreaStyleOption(IStyle style, IPlotAreaStyleOption option) {
			switch (option) {
				case null:
					return;

			}
			if (option.innerStrokeDasharray != null) {
				style.strokeDasharray = option.innerStrokeDasharray;
			}
			if (option.innerStroke != null) {
				style.stroke = _colorFromOption(option.innerStroke);
			}
			if (option.innerStrokeWidth != null) {
				style.strokeWidth = option.innerStrokeWidth;
			}
		}
		public static void _applyStrokeOption(IStyle style, IColorOption option) {
			switch (option) {
				case null:
					return;

			}
			style.stroke = _colorFromOption(option);
		}
		public static void _applyFillOption(IStyle style, IColorOption option) {
			switch (option) {
				case null:
					return;

			}
			style.fill = _colorFromOption(option);
		}
		/// <summary>
		/// Chooses a builder by runtime type, checked in the order written, so an option matching
		/// several interfaces is treated as a pattern first. A null or unknown option yields the
		/// default, null.
		/// </summary>
		public static IColor _colorFromOption(IColorOption option) {
			switch (option) {
				case IPatternOption value:
					return _colorFromPatternOption(value);
				case ICssColorOption value:
					return _colorFromCssColorOption(value);
				case ILinearGradientOption value:
					return _colorFromLinearGradientOption(value);
				case IRadialGradientOption value:
					return _colorFromRadialGradientOption(value);
				default: 
					return default(IColor);
			}
		}
		/// <summary>
		/// Starts from a style built with all arguments null, then sets stroke, width and fill only
		/// when the option gives them. A null option yields null.
		/// </summary>
		public static IStyle _createStyleFromOption(IStyleOption option) {
			switch (option) {
				case null:
					return default(IStyle);
			}
			var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			if (option.stroke != null) {
				style.stroke = _colorFromOption(option.stroke);
			}
			if (option.strokeWidth != null) {
				style.strokeWidth = option.strokeWidth;
			}
			if (option.fill != null) {
				style.fill = _colorFromOption(option.fill);
			}
			return style;
		}
		private static ICssColor _colorFromCssColorOption(ICssColorOption option) {
			switch (option.color) {
				case null:
					return default(ICssColor);

			}
			// A CSS color option without a color string yields null instead of a color.
			return new _CssColor(option.color);
		}
		private static ILinearGradientColor _colorFromLinearGradientOption(ILinearGradientOption option) {
			// The angle is given to _fromDegree, and the stops first get their offsets filled in.
			return _LinearGradientColor._fromDegree(option.angle, _colorStopListFromOption(option.colorStops));
		}
		private static IRadialGradientColor _colorFromRadialGradientOption(IRadialGradientOption option) {
			var option2 = option as _RadialGradientOption;
			var position = _pointFromRadialGradientOption(option2.position);
			var extent = _extentValueFromRadialGradientOption(option2.extentKeyword, position);
			// The same position and extent serve as both the start and the end circle of the
			// gradient.
			return new _RadialGradientColor(
				position, extent,
				position, extent,
				_colorStopListFromOption(option2.colorStops)
			);
		}
		private static IPoint _pointFromRadialGradientOption(List<IGradientPositionOption> option) {
			// Positions are fractions of the box, and the default is the center. The first entry
			// sets x: Left uses its offset, and Right mirrors it, so Right 0.2 gives x = 0.8. Any
			// other keyword leaves 0.5.
			var result = new Point(0.5, 0.5);
			switch (option) {
				case null:
					return result;

			}
			if (option.Count > 0) {
				var keyword = option.get(0).keyword;
				if (keyword == GradientPositionKeyword.Left) {
					result.x = option.get(0).offset;
				}
				else if (keyword == GradientPositionKeyword.Right) {
					result.x = 1 - option.get(0).offset;
				}
				// A second entry, when present, is read as the vertical position.
				if (option.Count > 1) {
					keyword = option.get(1).keyword;
					if (keyword == GradientPositionKeyword.Top) {
						result.y = option.get(1).offset;
					}
					else if (keyword == GradientPositionKeyword.Bottom) {
						result.y = 1 - option.get(1).offset;
					}
				}
			}
			return result;
		}
		private static double _extentValueFromRadialGradientOption(GradientExtentKeyword option, IPoint position) {
			// dw and dh are the distances to the nearest vertical and horizontal edge. For (0.2,
			// 0.5): dw = 0.2 and dh = 0.5. ClosestSide gives 0.2 and FarthestSide gives max(0.8,
			// 0.5) = 0.8. ClosestCorner gives sqrt(0.29), about 0.54, and FarthestCorner gives
			// sqrt(0.89), about 0.94. An unmatched keyword gives 0.5.
			var dw = Math.min(position.x, 1 - position.x);
			var dh = Math.min(position.y, 1 - position.y);
			switch (option) {
				case GradientExtentKeyword.FarthestSide:
					return Math.max(1 - dw, 1 - dh);
				case GradientExtentKeyword.ClosestCorner:
					return Math.sqrt(dw * dw + dh * dh);
				case GradientExtentKeyword.FarthestCorner:
					return Math.sqrt((1 - dw) * (1 - dw) + (1 - dh) * (1 - dh));
				case GradientExtentKeyword.ClosestSide:
					return Math.min(dw, dh);
			}
			return 0.5;
		}
		private static IPatternColor _colorFromPatternOption(IPatternOption option) {
			IStyle style = default(IStyle);
			// The pattern's base color is built through _colorFromOption, so it may itself be any
			// color kind.
			var color = _colorFromOption(option.color);
			var pattern = new List<IPathWithStyle>();
			foreach(var i in option.pattern) {
				List<string> p = default(List<string>);
				// Each pattern entry gets its own style: the one from its option, or a plain
				// #666666 fill when none is given.
				if (i.style != null) {
					style = _createStyleFromOption(i.style);
				}
				else {
					style = _StyleUtility._buildFillStyle(null, "#666666");
				}
				// Content of the form "path:<data>" splits into exactly two parts, and only the
				// data after the prefix is kept. Content with no colon, or with more than one, is
				// used whole.
				p = i.content.split(":");
				if (p != null && p.Count == 2 && p.get(0) == "path") {
					pattern.push(new IPathWithStyle[] { new _PathWithStyle(style, p.get(1)) });
				}
				else {
					pattern.push(new IPathWithStyle[] { new _PathWithStyle(style, i.content) });
				}
			}
			return new _PatternColor(color, pattern);
		}
		/// <summary>
		/// Splits the stops into segments whose bounds are stops with an explicit offset. A missing
		/// first offset counts as 0, and a missing last offset counts as 1. Stops without an offset
		/// inside a segment are spaced evenly. For [none, none, none], the offsets become 0, 0.5
		/// and 1. For [0.2, none, 0.8], they become 0.2, 0.5 and 0.8.
		/// </summary>
		private static List<IColorStop> _colorStopListFromOption(List<IColorStopOption> option) {
			double start = 0;
			int startIndex = 0;
			double end = 0;
			int endIndex = 0;
			int n = option.Count;
			var result = new List<IColorStop>();
			for (var i = 0; i < n; i++) {
				var stop = option.get(i).stop;
				if (stop.HasValue) {
					if (i == 0) {
						startIndex = i;
						start = stop.Value;
					}
					endIndex = i;
					end = stop.Value;
				}
				else {
					if (i == 0) {
						startIndex = i;
						start = 0;
					}
					if (i != n - 1) {
						// A stop without an offset that is not last only widens the current
						// segment; its offset is set later by interpolation.
						continue;
					}
					endIndex = i;
					end = 1;
				}
				// A segment is emitted only when it spans more than one index. The end of the
				// segment then becomes the start of the next one, so each boundary stop is emitted
				// once.
				if (endIndex > startIndex) {
					result.push(_colorStopListFromOption(option, start, startIndex, end, endIndex).toArray());
					startIndex = endIndex;
					start = end;
				}
			}
			// The helper leaves out a segment's upper index, so the last boundary stop is added
			// here with its end offset. A single stop without an offset therefore lands at 1.
			result.push(new IColorStop[] { new _ColorStop(option.get(endIndex).color, end) });
			return result;
		}
		/// <summary>
		/// y0 and y1 are the offsets at stop indices x0 and x1. Stops from x0 up to x1, but not x1
		/// itself, are interpolated linearly. With y0 = 0.2 at index 0 and y1 = 0.8 at index 2,
		/// step is 0.3, giving 0.2 and 0.5.
		/// </summary>
		private static List<IColorStop> _colorStopListFromOption(List<IColorStopOption> option, double y0, double x0, double y1, double x1) {
			double step;
			var colorStop = new List<IColorStop>();
			// A range that is empty or reversed is rejected with InvalidArgument, since the step
			// would divide by zero or run backward.
			if (x0 >= x1) {
				throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { y0, x0, y1, x1 });
			}
			step = (y1 - y0) / (x1 - x0);
			for (var i = x0; i < x1; i++) {
				var o = option.get(i);
				colorStop.push(new IColorStop[] { new _ColorStop(o.color, y0 + (i - x0) * step) });
			}
			return colorStop;
		}
	}
}
