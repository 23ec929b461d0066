/*
 * Turns JSON values into chart plot option objects: offset lists, plot config options, plot text
 * option lists and polynomial trendline overlays. Each fromJson checks the JSON kind (null,
 * number, string, array or object) and then builds the option itself, hands the element to
 * OptionSerializer, or reports an error through _processError. In the offset converter the first
 * entry is a percentage and the second is in pixels. The trendline converter's canConvert accepts
 * only elements whose "type" property is the string "PolynomialTrendline".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Charts.Line;
using GrapeCity.DataVisualization.Chart.Overlays;
using GrapeCity.DataVisualization.Chart.Themes;
using GrapeCity.DataVisualization.Chart.Geometries.Basic;
using GrapeCity.DataVisualization.Core.Collections;
using GrapeCity.DataVisualization.Chart.Charts.Funnel;
using GrapeCity.DataVisualization.Chart.Plots.Gaugeplot;
using GrapeCity.DataVisualization.Chart.Charts;
using GrapeCity.DataVisualization.Chart.Charts.Pie;
using GrapeCity.DataVisualization.Chart.Charts.Scatter;
using GrapeCity.DataVisualization.Chart.Geometries;
using GrapeCity.DataVisualization.Chart.Charts.Bar;
using GrapeCity.DataVisualization.Chart.Charts.Radar;
using GrapeCity.DataVisualization.Chart.Charts.Map;
using GrapeCity.DataVisualization.Core.IO;
using GrapeCity.DataVisualization.Chart.Charts.LineSparkline;
using GrapeCity.DataVisualization.Chart.Chartset;
using GrapeCity.DataVisualization.Filter;
using GrapeCity.DataVisualization.Chart.Charts.Heatmap;
using GrapeCity.DataVisualization.Chart.Charts.BarSparkline;
using GrapeCity.DataVisualization.Chart.Globalization;
using GrapeCity.DataVisualization.Chart.Charts.RadarBar;
using GrapeCity.DataVisualization.Chart.Charts.Donut;
using GrapeCity.DataVisualization.Chart.Charts.Boxplot;
using GrapeCity.DataVisualization.Chart.Sankey;

namespace GrapeCity.DataVisualization.Options{
	////
	//  PlotConfigOffset
	//  _PlotConfigOffset
	//  IPlotConfigOption
	///
	public class _PlotConfigOffsetArrayConverter : _BaseOptionConverter<List<IValueOption>>
	{
		public _PlotConfigOffsetArrayConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Null gives an empty list. Any kind other than number, string, array or object is
		/// reported as UnexpectedValue and also gives an empty list.
		/// </summary>
		public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			List<IValueOption> offsets;
			if (_JsonElementUtility._isNull(json))
			{
				return new List<IValueOption>();
			}
			if (!_JsonElementUtility._isNumber(json) && !_JsonElementUtility._isString(json) && !_JsonElementUtility._isArray(json) && !_JsonElementUtility._isObject(json))
			{
				_processError(json, ErrorCode.UnexpectedValue);
				return new List<IValueOption>();
			}
			offsets = new List<IValueOption>();
			IValueOption offsetX = null;
			List<string> textsXY;
			string textX;
			string textY;
			// A bare number gives a one-entry list, and the number goes to _percentageValueOption
			// without the division by 100 that _parseText applies.
			if (_JsonElementUtility._isNumber(json))
			{
				offsetX = _ValueOptionExtension._percentageValueOption(_JsonElementUtility._getAsDouble(json));
				if (offsetX != null)
				{
					offsets.push<IValueOption>(offsetX);
				}
				return offsets;
			}
			if (_JsonElementUtility._isString(json))
			{
				// The text is split on commas, so "50%,10px" gives textX "50%" and textY "10px".
				// Any pieces after the second are ignored.
				textsXY = _JsonElementUtility._getAsString(json).split(",");
				textX = "";
				textY = "";

				// If the split yields no items, both texts stay empty strings.
				if (textsXY.Count < 1)
				{
				}
				else if (textsXY.Count < 2)
				{
					textX = textsXY.get(0);
				}
				else
				{
					textX = textsXY.get(0);
					textY = textsXY.get(1);
				}

				// Both entries are pushed even when parsing returns null, so string input always
				// yields exactly two entries, and either may be null.
				offsets.push<IValueOption>(_parseText(textX));
				offsets.push<IValueOption>(_parseTextPixel(textY));
				return offsets;
			}
			if (_JsonElementUtility._isArray(json))
			{
				List<JsonElement> items;
				items = _JsonElementUtility._getAsArray(json);
				int i = 0;
				// At most two items are read. The loop index is passed to _convert, which accepts
				// only a percentage at index 0 and a pixel value at index 1.
				while (i < items.Count)
				{
					if (i > 1)
					{
						return offsets;
					}
					IValueOption offset = _convert(items.get(i), settings, (double)i);
					offsets.push<IValueOption>(offset);
					i++;
				}
				return offsets;
			}
			else {
			// Every other kind was rejected earlier, so this branch is reached only for an object.
			// It is treated as the first offset and must be of percentage type.
			IValueOption offset = _convert(json, settings, 0);
			offsets.push<IValueOption>(offset);
			return offsets;
			}		}
		/// <summary>
		/// Tries the text with a "%" unit and divides by 100, so "50%" becomes 0.5. If that gives
		/// NaN, it parses again with an empty unit and does not scale the result. NaN after both
		/// attempts returns null.
		/// </summary>
		private IValueOption _parseText(string text) {
			double value;
			value = _ValueOptionExtension._parseValueWithUnit(text, "%") / 100;
			if (Functions.isNaN(value))
			{
				value = _ValueOptionExtension._parseValueWithUnit(text, "");
			}
			if (Functions.isNaN(value))
				return null;
			else
				return _ValueOptionExtension._percentageValueOption(value);
		}
		/// <summary>
		/// Same two-step parse as _parseText, but with a "px" unit and no scaling. The result is
		/// wrapped as a pixel value.
		/// </summary>
		private IValueOption _parseTextPixel(string text) {
			double value;
			value = _ValueOptionExtension._parseValueWithUnit(text, "px");
			if (Functions.isNaN(value))
			{
				value = _ValueOptionExtension._parseValueWithUnit(text, "");
			}
			if (Functions.isNaN(value))
				return null;
			else
				return _ValueOptionExtension._pixelValueOption(value);
		}
		/// <summary>
		/// Needs an object with both "type" and "value". Each is read by its own converter, and a
		/// null type or a null or NaN value gives null. The index decides which type is accepted,
		/// so a pixel object at index 0 also gives null.
		/// </summary>
		private IValueOption _convert(JsonElement json, JsonSerializerSettings settings, double index)
		{
			int? _type;
			double? value;
			ValueOptionType type;
			if (_JsonElementUtility._hasProperty(json, "type") && _JsonElementUtility._hasProperty(json, "value"))
			{
				_type = new _EnumConverter(_strictMode, typeof(ValueOptionType),null).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
				value = new _NumberConverter(_strictMode,null, false,ErrorCode.LegalNumberValueRequired).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
				if (_type != null && value != null && !Functions.isNaN(value))
				{
					type = _NativeExtension._enumValueToEnum<ValueOptionType>(_type.Value, typeof(ValueOptionType));
					if (index == 0 && type == ValueOptionType.Percentage)
					{
						// The strict flag is true only when settings.strictMode is set and equals
						// true.
						return new _ValueOption(null, settings.strictMode.HasValue && !(settings.strictMode == false)){ type = type, value = (double)value.Value };
					}
					if (index == 1 && type == ValueOptionType.Pixel)
					{
						return new _ValueOption(null, settings.strictMode.HasValue && !(settings.strictMode == false)){ type = type, value = (double)value.Value };
					}
				}
			}
			return null;
		}

	}
	////
	//  PlotConfigOption
	//  _PlotConfigOption
	//  IPlotConfigOption
	///

	public class _PlotConfigOptionConverter : _BaseOptionConverter<IPlotConfigOption>
	{
		public _PlotConfigOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Objects are wrapped in a new _PlotConfigOption. Null and every other kind return null
		/// without reporting an error.
		/// </summary>
		public override IPlotConfigOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isObject(json))
			{
				return new _PlotConfigOption(json, settings.strictMode.HasValue && !(settings.strictMode == false));
			}
			else if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			return null;
		}

	}

	////
	//  PlotConfigOption
	//  _PlotConfigOption
	//  IPlotConfigOption
	///

	public class _PlotConfigOptionDerivedTypeConverter : _BaseOptionConverter<IPlotConfigOption>
	{
		public _PlotConfigOptionDerivedTypeConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Objects go to OptionSerializer together with _PlotConfigOptionConverter and
		/// _PlotConfigOption, which it uses to pick the concrete derived type. Non-objects return
		/// null without an error.
		/// </summary>
		public override IPlotConfigOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isObject(json))
			{
				return OptionSerializer._deserializeToDerivedType<IPlotConfigOption>(json, settings, typeof(_PlotConfigOptionConverter), _strictMode, typeof(_PlotConfigOption));
			}
			else if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			return null;
		}

	}

	///
	//  PlotConfigText
	///
	public class _PlotConfigTextConverter : JsonConverter<List<IPlotConfigTextOption>>
	{
		public _PlotConfigTextConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// For an array, each non-null element is deserialized into a fresh _PlotConfigTextOption,
		/// and null elements are skipped. Any other element, null included, is deserialized as a
		/// single option and is not checked first.
		/// </summary>
		public override List<IPlotConfigTextOption> fromJson(JsonElement json , JsonSerializerSettings settings)
		{
			List<IPlotConfigTextOption> options;
			options = new List<IPlotConfigTextOption>();
			if (_JsonElementUtility._isArray(json))
			{
				JsonElement text;
				foreach (var textLoopVariable in _JsonElementUtility._getAsArray(json))
				{
					text = textLoopVariable;
					if (_JsonElementUtility._isNull(text) == false)
					{
						options.push<IPlotConfigTextOption>(OptionSerializer.deserialize<_PlotConfigTextOption>(new _PlotConfigTextOption(), text, settings));
					}
				}
			}
			else
			{
				options.push<IPlotConfigTextOption>(OptionSerializer.deserialize<_PlotConfigTextOption>(new _PlotConfigTextOption(), json, settings));
			}
			return options;
		}

	}

	////
	//  PolynomialTrendlineOverlay
	//  _PolynomialTrendlineOverlay
	//  IOverlay
	///

	public class _PolynomialTrendlineOverlayOptionConverter : _OverlayOptionConverter
	{
		public _PolynomialTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// The base check must pass first. After that, the element needs a string "type" equal to
		/// "PolynomialTrendline" exactly, since the comparison is case-sensitive; a missing or
		/// non-string type returns false.
		/// </summary>
		public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
		{
			JsonElement type;
			if (!base.canConvert(typeToConvert, json, settings))
			{
				return false;
			}
			if (_JsonElementUtility._hasProperty(json, "type"))
			{
				type = _JsonElementUtility._getProperty(json, "type");
				if (_JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "PolynomialTrendline")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Null maps to null, and an object is filled into a new _PolynomialTrendlineOverlayOption.
		/// Any other kind is reported as UnexpectedValue and returns null.
		/// </summary>
		public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(json))
			{
				return null;
			}
			else if (_JsonElementUtility._isObject(json))
			{
				return OptionSerializer.deserialize<_PolynomialTrendlineOverlayOption>(new _PolynomialTrendlineOverlayOption(), json, settings);
			}
			else
			{
				_processError(json, ErrorCode.UnexpectedValue);
				return null;
			}
		}

	}
}
