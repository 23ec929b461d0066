/*
 * Translates a report plot's model configuration into the option objects of the data visualization
 * library, with no state kept between calls beyond a fixed token table. GetPlotConfigOptions is
 * the entry point: it maps scalar settings, enums (by name), bar geometry, text labels, tooltip
 * and rules into one _PlotConfigOption. Overlays are then built by GetOverlayOptions, which
 * dispatches each model overlay to a reference line, reference band or trendline builder and, for
 * IPlotConfig3 configs, adds custom labels and gauge pointers. Last, when bar lines are on, a
 * BarLine overlay is appended to that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;
internal static class PlotConfigBuilder
{
	/// <summary>
	/// Overlay field names that refer to built-in series values rather than expressions;
	/// GetDisplayNameForDataSeriesOption matches them case-sensitively, so "Close" becomes "close"
	/// while "close" is parsed as an expression.
	/// </summary>
	static string[] overlayPredefinedTokens = new string[6] { "High", "Low", "Open", "Close", "Upper", "Lower" };

	/// <summary>
	/// Builds the whole plot option in one object initializer, then fills overlays afterwards so
	/// the bar line overlay can be added to the finished list; the enum conversions go through
	/// OptionValueConverter.ParseEnum on the source value's name.
	/// </summary>
	public static _PlotConfigOption GetPlotConfigOptions(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPlot plot)
	{
		// Polar, radar and pie plots always get ClippingMode.None whatever the config says; every
		// other chart type takes the configured mode.
		_PlotConfigOption plotConfigOption = new _PlotConfigOption(null, strictMode: false)
		{
			clippingMode = ((plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.PolarBar && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.PolarColumn && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RadarArea && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RadarLine && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RadarScatter && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RadarBubble && plot.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Pie) ? OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.ClippingMode>(plot.Config.ClippingMode.ToString()) : GrapeCity.DataVisualization.Options.ClippingMode.None),
			offset = new List<IValueOption>
			{
				new _ValueOption(null, strictMode: false)
				{
					// Gauge, funnel and pyramid plots are forced to a 0 percent offset; other
					// types pass plot.Config.Offset through unchanged.
					type = ValueOptionType.Percentage,
					value = ((plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Gauge || plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Funnel || plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Pyramid) ? 0.0 : plot.Config.Offset)
				}
			},
			axisMode = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.AxisMode>(plot.Config.AxisMode.ToString()),
			innerRadius = plot.Config.InnerRadius,
			lineAspect = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.LineAspect>(plot.Config.LineAspect.ToString()),
			showNulls = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.ShowNulls>(plot.Config.ShowNulls.ToString()),
			startAngle = (plot.Config.StartAngle - 90.0),
			style = StyleOptionFactory.GetDataPointStyle(plot.Config, plot.Config.SymbolStyle, plot.Config.SymbolShape, plot.Config.Opacity, plot.Config.SymbolOpacity),
			swapAxes = plot.Config.SwapAxes,
			sweep = plot.Config.Sweep,
			symbols = (plot.Type != GrapeCity.ActiveReports.PageReportModel.ChartType.Area && (plot.Type == GrapeCity.ActiveReports.PageReportModel.ChartType.Scatter || plot.Config.Symbols)),
			bar = new _PlotBarOption(null, strictMode: false)
			{
				bottomWidth = ((plot.Config.Bar.BottomWidth.HasValue && double.IsNaN(plot.Config.Bar.BottomWidth.Value)) ? ((double?)null) : plot.Config.Bar?.BottomWidth),
				neckHeight = ((plot.Config.Bar.NeckHeight.HasValue && double.IsNaN(plot.Config.Bar.NeckHeight.Value)) ? ((double?)null) : plot.Config.Bar?.NeckHeight),
				topWidth = ((plot.Config.Bar.TopWidth.HasValue && double.IsNaN(plot.Config.Bar.TopWidth.Value)) ? ((double?)null) : plot.Config.Bar?.TopWidth),
				width = ((plot.Config.Bar.Width.HasValue && double.IsNaN(plot.Config.Bar.Width.Value)) ? ((double?)null) : plot.Config.Bar?.Width),
				overlap = ((plot.Config.Bar.Overlap.HasValue && double.IsNaN(plot.Config.Bar.Overlap.Value)) ? ((double?)null) : plot.Config.Bar?.Overlap)
			},
			text = GetTextOptions(plot.Config.Text),
			tooltip = new List<IPlotConfigTooltipOption>
			{
				new _PlotConfigTooltipOption(null, strictMode: false)
				{
					// The tooltip is always a one-element list carrying only the template string.
					template = plot.Config.Tooltip.Template
				}
			},
			rules = RuleOptionBuilder.GetRuleOptions(plot.Config.Rules.ToList())
		};
		// Overlays are assigned here, after the initializer, because the bar line step below
		// appends to this list; reference lines, trendlines, custom labels and pointers therefore
		// come before any BarLine entry.
		plotConfigOption.overlays = GetOverlayOptions(plot.Config);
		// Without bar lines the option is complete and no BarLine overlay is added.
		if (!plot.Config.BarLines)
		{
			return plotConfigOption;
		}
		_LineStyleOption lineStyleOption = new _LineStyleOption(null, strictMode: false);
		// Only configs that also implement IPlotConfig2 supply a bar line style; all others fall
		// back to the fixed style in the else branch.
		if (plot.Config is GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPlotConfig2 iPlotConfig)
		{
			lineStyleOption.strokeWidth = StyleOptionFactory.GetStrokeWidth(iPlotConfig.BarLineStyle);
			// An empty border color yields a null stroke rather than an empty color object.
			lineStyleOption.stroke = (!string.IsNullOrEmpty(iPlotConfig.BarLineStyle.DefaultBorderColor)) ? new _CssColorOption(null, strictMode: false)
			{
				color = iPlotConfig.BarLineStyle.DefaultBorderColor
			} : null;
			lineStyleOption.strokeDasharray = StyleOptionFactory.GetDashArray(iPlotConfig.BarLineStyle);
			// The bar line takes the plot's general opacity, not a separate line opacity.
			lineStyleOption.strokeOpacity = plot.Config.Opacity;
		}
		else
		{
			// The width is in pixels like GetStrokeWidth's, so 1pt gives 20 / 15.
			lineStyleOption.strokeWidth = new GrapeCity.ActiveReports.PageReportModel.Length("1pt").ToTwips() / OptionValueConverter.TwipsPerPx;
			// The fallback bar line is always black at full opacity with a fixed dash array,
			// independent of the plot config.
			lineStyleOption.stroke = new _CssColorOption(null, strictMode: false)
			{
				color = "Black"
			};
			lineStyleOption.strokeDasharray = "1";
			lineStyleOption.strokeOpacity = 1.0;
		}
		plotConfigOption.overlays.Add(new _BarLineOverlayOption(null, strictMode: false)
		{
			style = lineStyleOption,
			type = "BarLine"
		});
		return plotConfigOption;
	}

	/// <summary>
	/// Produces exactly one text option per plot, combining position mapping, connecting line style
	/// and text style from the same ITextConfig.
	/// </summary>
	private static List<IPlotConfigTextOption> GetTextOptions(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.ITextConfig text)
	{
		_PlotConfigTextOption textOption = new _PlotConfigTextOption(null, strictMode: false)
		{
			position = GetTextPosition(text.TextPosition),
			offset = text.Offset,
			linePosition = GetLinePosition(text.LinePosition)
		};
		_LineStyleOption lineStyleOption = new _LineStyleOption(null, strictMode: false);
		// The border color is parsed to a color and re-serialized as an RGB string before use; an
		// empty color leaves the connecting line stroke null.
		lineStyleOption.stroke = (!string.IsNullOrEmpty(text.ConnectingLine.DefaultBorderColor)) ? new _CssColorOption(null, strictMode: false)
		{
			color = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToRgbString(GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(text.ConnectingLine.DefaultBorderColor))
		} : null;
		// Any double-quote characters wrapping the dash array string are trimmed off before it is
		// stored.
		lineStyleOption.strokeDasharray = StyleOptionFactory.GetDashArray(text.ConnectingLine).Trim('"');
		lineStyleOption.strokeWidth = StyleOptionFactory.GetStrokeWidth(text.ConnectingLine);
		textOption.connectingLine = lineStyleOption;
		// Label angle is always 0; ITextConfig supplies no angle here.
		textOption.angle = 0.0;
		textOption.overlappingLabels = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.OverlappingLabels>(text.OverlappingLabels.ToString());
		textOption.style = StyleOptionFactory.GetElementStyle(text.Style);
		textOption.textStyle = StyleOptionFactory.GetTextStyle(text.Style);
		textOption.template = text.Template;
		return new List<IPlotConfigTextOption>
		{
			textOption
		};
	}

	/// <summary>
	/// Only Center is preserved; every other line position becomes Auto.
	/// </summary>
	private static LinePosition GetLinePosition(GrapeCity.DataVisualization.Options.LinePosition linePosition)
	{
		return (linePosition != GrapeCity.DataVisualization.Options.LinePosition.Center) ? LinePosition.Auto : LinePosition.Center;
	}

	/// <summary>
	/// Auto, Center, Inside and Outside map by name; any other source value becomes Smart.
	/// </summary>
	private static TextPosition? GetTextPosition(GrapeCity.DataVisualization.Options.TextPosition linePosition)
	{
		return linePosition switch
		{
			GrapeCity.DataVisualization.Options.TextPosition.Auto => TextPosition.Auto, 
			GrapeCity.DataVisualization.Options.TextPosition.Center => TextPosition.Center, 
			GrapeCity.DataVisualization.Options.TextPosition.Inside => TextPosition.Inside, 
			GrapeCity.DataVisualization.Options.TextPosition.Outside => TextPosition.Outside, 
			_ => TextPosition.Smart, 
		};
	}

	/// <summary>
	/// A reference band spans start to end on one axis; an axis value of 0 selects X and any other
	/// value selects Y.
	/// </summary>
	private static IOverlayOption GetRangeOverlayOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption)
	{
		return new _ReferenceBandOverlayOption(null, strictMode: false)
		{
			style = GetOverlayStyleOptions(overlayOption),
			display = (OverlayDisplay?)Enum.Parse(typeof(OverlayDisplay), overlayOption.Display.ToString()),
			axis = ((int)overlayOption.Axis == 0) ? AxisType.X : AxisType.Y,
			start = overlayOption.Start,
			end = overlayOption.End
		};
	}

	/// <summary>
	/// Custom labels become text overlays drawn in front and centered on their point; the offset is
	/// an "x,y" string in points, so offsets of 2pt and -3pt give "2,-3".
	/// </summary>
	private static IOverlayOption GetCustomLabelOverlayOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.ICustomLabel overlayOption)
	{
		return new _TextGroupOverlayOption(null, strictMode: false)
		{
			type = "Text",
			display = OverlayDisplay.Front,
			angle = 0.0,
			pointPath = "center",
			position = AnnotationPosition.Center,
			offset = $"{overlayOption.OffsetX.ToPoints()},{overlayOption.OffsetY.ToPoints()}",
			text = overlayOption.Text,
			textStyle = StyleOptionFactory.GetTextStyle(overlayOption.Style)
		};
	}

	/// <summary>
	/// Each pointer yields two overlays in order: a round pin, then the needle, both filled and
	/// stroked with the pointer's background color.
	/// </summary>
	private static List<IOverlayOption> GetPointerOverlayOptions(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPointer overlayOption)
	{
		List<IOverlayOption> list = new List<IOverlayOption>();
		// Width and height both use NeedlePinWidth, so the ellipse is a circle whose diameter is
		// the pin width in points.
		list.Add(new _EllipseOverlayOption(null, strictMode: false)
		{
			type = "Ellipse",
			style = new _OverlayStyleOption(null, strictMode: false)
			{
				fill = new _CssColorOption(null, strictMode: false)
				{
					color = overlayOption.Style.BackgroundColor
				},
				stroke = new _CssColorOption(null, strictMode: false)
				{
					color = overlayOption.Style.BackgroundColor
				}
			},
			pointPath = "center",
			position = AnnotationPosition.Center,
			width = overlayOption.NeedlePinWidth.ToPoints(),
			height = overlayOption.NeedlePinWidth.ToPoints(),
			display = OverlayDisplay.Front
		});
		// The needle runs from the center to "0," followed by the pointer's End value, for example
		// End 75 gives "0,75".
		list.Add(new _NeedleOverlayOption(null, strictMode: false)
		{
			type = "Needle",
			style = new _OverlayStyleOption(null, strictMode: false)
			{
				fill = new _CssColorOption(null, strictMode: false)
				{
					color = overlayOption.Style.BackgroundColor
				},
				stroke = new _CssColorOption(null, strictMode: false)
				{
					color = overlayOption.Style.BackgroundColor
				}
			},
			display = OverlayDisplay.Front,
			width = overlayOption.NeedleWidth.ToPoints(),
			start = "center",
			end = "0," + overlayOption.End
		});
		return list;
	}

	/// <summary>
	/// Builds a reference line whose axis, aggregate and detail level are mapped by enum name or
	/// index as in the band builder.
	/// </summary>
	private static IOverlayOption GetLineOverlayOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption)
	{
		_ReferenceLineOverlayOption referenceLineOption = new _ReferenceLineOverlayOption(null, strictMode: false)
		{
			style = GetOverlayStyleOptions(overlayOption),
			display = (OverlayDisplay?)Enum.Parse(typeof(OverlayDisplay), overlayOption.Display.ToString()),
			axis = ((int)overlayOption.Axis == 0) ? AxisType.X : AxisType.Y,
			aggregate = (ReferenceLineAggregate)Enum.Parse(typeof(ReferenceLineAggregate), overlayOption.AggregateType.ToString()),
			detailLevel = (DetailLevel)Enum.Parse(typeof(DetailLevel), overlayOption.DetailLevel.ToString()),
			legendText = overlayOption.LegendLabel
		};
		// The field list is set only for a non-empty Field; otherwise it stays unset.
		if (!string.IsNullOrEmpty(overlayOption.Field))
		{
			referenceLineOption.field = new List<string> { GetDisplayNameForDataSeriesOption(overlayOption) };
		}
		// Value is copied even when a field is also given.
		referenceLineOption.value = overlayOption.Value;
		return referenceLineOption;
	}

	/// <summary>
	/// Picks the concrete trendline class from the overlay type, then applies the shared style,
	/// display, detail level, label and field settings to whichever object was chosen.
	/// </summary>
	private static IOverlayOption GetTrendlineOverlayOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption)
	{
		// One forecast object is built up front and shared by the Fourier, polynomial, linear,
		// exponential, power and logarithmic variants; the moving average and annual total
		// variants ignore it.
		_TrendlineForecastOption forecastOption = new _TrendlineForecastOption(null, strictMode: false)
		{
			backwardPeriod = overlayOption.BackwardForecastPeriod,
			forwardPeriod = overlayOption.ForwardForecastPeriod
		};
		// If the type matches no case below, this plain trendline object is what gets styled and
		// returned.
		_TrendlineOverlayOption trendlineOverlayOption = new _TrendlineOverlayOption(null, strictMode: false);
		switch (overlayOption.Type)
		{
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.MovingAverageTrendline:
			trendlineOverlayOption = new _SimpleMovingAverageTrendlineOverlayOption(null, strictMode: false)
			{
				period = overlayOption.Period
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.CumulativeMovingAverageTrendline:
			trendlineOverlayOption = new _CumulativeMovingAverageTrendlineOverlayOption(null, strictMode: false)
			{
				period = overlayOption.Period
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.ExponentialMovingAverageTrendline:
			trendlineOverlayOption = new _ExponentialMovingAverageTrendlineOverlayOption(null, strictMode: false)
			{
				period = overlayOption.Period
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.WeightedMovingAverageTrendline:
			trendlineOverlayOption = new _WeightedMovingAverageTrendlineOverlayOption(null, strictMode: false)
			{
				period = overlayOption.Period
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.MovingAnnualTotalTrendline:
			trendlineOverlayOption = new _MovingAnnualTotalTrendlineOverlayOption(null, strictMode: false)
			{
				period = overlayOption.Period
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.FourierTrendline:
			trendlineOverlayOption = new _FourierTrendlineOverlayOption(null, strictMode: false)
			{
				order = overlayOption.Order,
				forecast = forecastOption
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.PolynomialTrendline:
			trendlineOverlayOption = new _PolynomialTrendlineOverlayOption(null, strictMode: false)
			{
				order = overlayOption.Order,
				intercept = overlayOption.Intercept,
				forecast = forecastOption
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.LinearTrendline:
			trendlineOverlayOption = new _LinearTrendlineOverlayOption(null, strictMode: false)
			{
				intercept = overlayOption.Intercept,
				forecast = forecastOption
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.ExponentialTrendline:
			trendlineOverlayOption = new _ExponentialTrendlineOverlayOption(null, strictMode: false)
			{
				intercept = overlayOption.Intercept,
				forecast = forecastOption
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.PowerTrendline:
			trendlineOverlayOption = new _PowerTrendlineOverlayOption(null, strictMode: false)
			{
				forecast = forecastOption
			};
			break;
		case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.LogarithmicTrendline:
			trendlineOverlayOption = new _LogarithmicTrendlineOverlayOption(null, strictMode: false)
			{
				forecast = forecastOption
			};
			break;
		}
		// These settings are applied after the switch so every variant receives them.
		trendlineOverlayOption.style = GetOverlayStyleOptions(overlayOption);
		trendlineOverlayOption.display = (OverlayDisplay?)Enum.Parse(typeof(OverlayDisplay), overlayOption.Display.ToString());
		trendlineOverlayOption.detailLevel = (DetailLevel)Enum.Parse(typeof(DetailLevel), overlayOption.DetailLevel.ToString());
		trendlineOverlayOption.label = overlayOption.LegendLabel;
		if (!string.IsNullOrEmpty(overlayOption.Field))
		{
			trendlineOverlayOption.field = new List<string>();
			trendlineOverlayOption.field.Add(GetDisplayNameForDataSeriesOption(overlayOption));
		}
		return trendlineOverlayOption;
	}

	/// <summary>
	/// Predefined tokens are returned lower-cased; anything else is parsed as an expression and
	/// replaced by its display name, so "High" gives "high" and a field expression gives that
	/// expression's display name.
	/// </summary>
	private static string GetDisplayNameForDataSeriesOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption)
	{
		if (overlayPredefinedTokens.Contains(overlayOption.Field))
		{
			return overlayOption.Field.ToLower();
		}
		return GrapeCity.ActiveReports.Rendering.Components.DV.ExpressionInfoExtensions.GetDisplayName(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(overlayOption.Field));
	}

	/// <summary>
	/// Walks the configured overlays in order and dispatches by type: ReferenceLine and
	/// ReferenceBand have their own builders and every other type is treated as a trendline.
	/// </summary>
	private static List<IOverlayOption> GetOverlayOptions(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPlotConfig plotConfig)
	{
		List<IOverlayOption> list = new List<IOverlayOption>();
		foreach (GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption in plotConfig.Overlays)
		{
			switch (overlayOption.Type)
			{
			case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.ReferenceLine:
				list.Add(GetLineOverlayOption(overlayOption));
				break;
			case GrapeCity.ActiveReports.PageReportModel.DV.OverlayType.ReferenceBand:
				list.Add(GetRangeOverlayOption(overlayOption));
				break;
			default:
				list.Add(GetTrendlineOverlayOption(overlayOption));
				break;
			}
		}
		// Custom labels and pointers exist only on IPlotConfig3 configs; they are appended after
		// the regular overlays, labels first, then each pointer's pair of overlays.
		if (plotConfig is GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPlotConfig3 plotConfig2)
		{
			foreach (GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.ICustomLabel customLabel in plotConfig2.CustomLabels)
			{
				list.Add(GetCustomLabelOverlayOption(customLabel));
			}
			foreach (GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPointer pointer in plotConfig2.Pointers)
			{
				list.AddRange(GetPointerOverlayOptions(pointer));
			}
		}
		return list;
	}

	/// <summary>
	/// Shared style for reference lines, bands and trendlines.
	/// </summary>
	private static _DataPointStyleOption GetOverlayStyleOptions(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IOverlay overlayOption)
	{
		// Fill is always present but carries a null color when the background color is empty,
		// whereas an empty border color drops the stroke object entirely.
		return new _DataPointStyleOption(null, strictMode: false)
		{
			fill = new _CssColorOption(null, strictMode: false)
			{
				color = (string.IsNullOrEmpty(overlayOption.Style.BackgroundColor) ? null : overlayOption.Style.BackgroundColor)
			},
			stroke = ((!string.IsNullOrEmpty(overlayOption.Style.DefaultBorderColor)) ? new _CssColorOption(null, strictMode: false)
			{
				color = overlayOption.Style.DefaultBorderColor
			} : null),
			strokeWidth = StyleOptionFactory.GetStrokeWidthOption(overlayOption.Style),
			strokeDasharray = StyleOptionFactory.GetDashArray(overlayOption.Style)
		};
	}
}
