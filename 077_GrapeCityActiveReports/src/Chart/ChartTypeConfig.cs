using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Chart type configuration
    /// </summary>
    public sealed class ChartTypeConfig
	{
		private readonly bool isCategorical;
		private readonly int requiredSeriesCount;
		private readonly KeyValuePair[] propertiesTypes;
		private readonly Type coreStyleType;
		private readonly Type coreRendererType;
		private readonly bool applyColorPaletteOnDataPoint;
		private readonly ColorPaletteHandler colorPaletteHandler;

		private ChartTypeConfig()
		{
		}

		/// <summary>
		/// This overload leaves ApplyColorPaletteOnDataPoint false.
		/// </summary>
		internal ChartTypeConfig(Type coreRendererType, bool isCategorical, int requiredSeriesCount, Type coreStyleType, KeyValuePair[] propertiesTypes, ColorPaletteHandler colorPaletteHandler)
		{
			this.isCategorical = isCategorical;
			this.requiredSeriesCount = requiredSeriesCount;
			this.propertiesTypes = propertiesTypes;
			this.coreRendererType = coreRendererType;
			this.coreStyleType = coreStyleType;
			this.colorPaletteHandler = colorPaletteHandler;
		}

		/// <summary>
		/// Runs the base constructor first and then sets only the data-point palette flag.
		/// </summary>
		internal ChartTypeConfig(Type coreRendererType, bool isCategorical, int requiredSeriesCount, Type coreStyleType, KeyValuePair[] propertiesTypes, ColorPaletteHandler colorPaletteHandler, bool applyColorPaletteOnDataPoint) : this(coreRendererType, isCategorical, requiredSeriesCount, coreStyleType, propertiesTypes, colorPaletteHandler)
		{
			this.applyColorPaletteOnDataPoint = applyColorPaletteOnDataPoint;
		}

		/// <summary>
		/// Indicates if chart type is xy
		/// </summary>
		public bool IsXY
		{
			// XY is defined as not categorical, so every type is exactly one of the two.
			get { return !IsCategorical; }
		}

		/// <summary>
		/// Indicates if chart type is categorical
		/// </summary>
		public bool IsCategorical
		{
			get { return isCategorical; }
		}

		/// <summary>
		/// Minimal required number of the Y/Values members
		/// </summary>
		public int RequiredSeriesCount
		{
			// Binding pickers show this many Y panels. Categorical types add one more panel for
			// the category member.
			get { return requiredSeriesCount; }
		}

		/// <summary>
		/// Chart style properties types
		/// </summary>
		public KeyValuePair[] PropertiesTypes
		{
			get { return propertiesTypes; }
		}

		/// <summary>
		/// Chart Core (Style) type
		/// </summary>
		public Type CoreStyleType
		{
			get { return coreStyleType; }
		}

		/// <summary>
		/// Chart Core (Renderer) type
		/// </summary>
		public Type CoreRendererType
		{
			get { return coreRendererType; }
		}

		/// <summary>
		/// Indicates if the color palette is applied on data points
		/// </summary>
		public bool ApplyColorPaletteOnDataPoint
		{
			get { return applyColorPaletteOnDataPoint; }
		}

		internal ColorPaletteHandler ColorPaletteHandler
		{
			get { return colorPaletteHandler; }
		}
	}
}
