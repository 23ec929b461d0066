/*
 * Holds the fixed settings of one chart type: categorical or XY, the number of series it needs,
 * its property type pairs, the core style and renderer types, a palette handler, and whether the
 * palette applies per data point. Every field is readonly and is set only by the internal
 * constructors, so an instance never changes after it is built.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart;

public sealed class ChartTypeConfig
{
	private readonly bool isCategorical;

	private readonly int requiredSeriesCount;

	private readonly KeyValuePair[] propertiesTypes;

	private readonly Type coreStyleType;

	private readonly Type coreRendererType;

	private readonly bool applyColorPaletteOnDataPoint;

	private readonly ColorPaletteHandler colorPaletteHandler;

	/// <summary>
	/// A chart type is always exactly one of XY or categorical, because this is the negation of
	/// IsCategorical.
	/// </summary>
	public bool IsXY => !IsCategorical;

	public bool IsCategorical => isCategorical;

	public int RequiredSeriesCount => requiredSeriesCount;

	public KeyValuePair[] PropertiesTypes => propertiesTypes;

	public Type CoreStyleType => coreStyleType;

	public Type CoreRendererType => coreRendererType;

	public bool ApplyColorPaletteOnDataPoint => applyColorPaletteOnDataPoint;

	internal ColorPaletteHandler PaletteHandler => colorPaletteHandler;

	private ChartTypeConfig()
	{
	}

	internal ChartTypeConfig(Type rendererType, bool categorical, int seriesCount, Type styleType, KeyValuePair[] properties, ColorPaletteHandler paletteHandler)
	{
		isCategorical = categorical;
		requiredSeriesCount = seriesCount;
		propertiesTypes = properties;
		coreRendererType = rendererType;
		coreStyleType = styleType;
		colorPaletteHandler = paletteHandler;
	}

	/// <summary>
	/// Chains to the six-argument constructor, then sets the per-data-point palette flag, which
	/// that constructor leaves false.
	/// </summary>
	internal ChartTypeConfig(Type rendererType, bool categorical, int seriesCount, Type styleType, KeyValuePair[] properties, ColorPaletteHandler paletteHandler, bool applyOnDataPoint)
		: this(rendererType, categorical, seriesCount, styleType, properties, paletteHandler)
	{
		applyColorPaletteOnDataPoint = applyOnDataPoint;
	}
}
