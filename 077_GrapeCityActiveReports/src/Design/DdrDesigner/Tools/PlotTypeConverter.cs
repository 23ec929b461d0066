/*
 * Maps chart plot types to and from the localized names in CommonResources for property-grid
 * editing. The drop-down offers the localized names, ConvertFrom turns a chosen name back into a
 * PlotType, and ConvertTo renders a PlotType as its name, so the list, the if-chain and the switch
 * must all carry the same pairs. Two pairs differ by name: the Spiral name stands for
 * PlotType.PolarColumn and the Polar name for PlotType.PolarBar. Anything left unmatched falls
 * back to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class PlotTypeConverter : EnumConverter
	{
		/// <summary>
		/// Holds 23 localized names in the order the grid lists them. The array is filled when the
		/// converter is constructed, so it holds the resource strings of that moment; its entries
		/// are strings, not PlotType members.
		/// </summary>
		private string[] AllTypes = new string[]
		{
				CommonResources.Column,
				CommonResources.Bar,
				CommonResources.Line,
				CommonResources.Pie,
				CommonResources.Area,
				CommonResources.Pyramid,
				CommonResources.Funnel,
				CommonResources.Scatter,
				CommonResources.Bubble,
				CommonResources.Gantt,
				CommonResources.Candlestick,
				CommonResources.HighLowClose,
				CommonResources.HighLowOpenClose,
				CommonResources.Spiral,
				CommonResources.Polar,
				CommonResources.RadarArea,
				CommonResources.RadarBubble,
				CommonResources.RadarScatter,
				CommonResources.RadarLine,
				CommonResources.RangeArea,
				CommonResources.RangeBar,
				CommonResources.RangeColumn,
				CommonResources.Gauge
		};

		public PlotTypeConverter(Type type)
			 : base(type)
		{
		}

		/// <summary>
		/// Wraps the name array in a new collection on each call.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(AllTypes);
		}

		/// <summary>
		/// Strings are always accepted; other source types defer to EnumConverter.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// String targets are always accepted.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			return base.CanConvertFrom(context, destinationType);
		}

		/// <summary>
		/// Matches the string against each localized name in turn, using ordinal, case-sensitive
		/// equality, and returns the first hit. An unmatched string, like any value that is not
		/// already a PlotType, goes on to EnumConverter.ConvertFrom.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string plotTypeName = value as string;

			if (plotTypeName != null)
			{
				if (plotTypeName == CommonResources.Column)
					return PlotType.Column;
				if (plotTypeName == CommonResources.Bar)
					return PlotType.Bar;
				if (plotTypeName == CommonResources.Line)
					return PlotType.Line;
				if (plotTypeName == CommonResources.Pie)
					return PlotType.Pie;
				if (plotTypeName == CommonResources.Area)
					return PlotType.Area;
				if (plotTypeName == CommonResources.Pyramid)
					return PlotType.Pyramid;
				if (plotTypeName == CommonResources.Funnel)
					return PlotType.Funnel;
				if (plotTypeName == CommonResources.Scatter)
					return PlotType.Scatter;
				if (plotTypeName == CommonResources.Bubble)
					return PlotType.Bubble;
				if (plotTypeName == CommonResources.Gantt)
					return PlotType.Gantt;
				if (plotTypeName == CommonResources.Candlestick)
					return PlotType.Candlestick;
				if (plotTypeName == CommonResources.HighLowClose)
					return PlotType.HighLowClose;
				if (plotTypeName == CommonResources.HighLowOpenClose)
					return PlotType.HighLowOpenClose;
				// The Spiral name maps to PolarColumn, not to a member named Spiral; the reverse
				// case in ConvertTo must stay paired with this one.
				if (plotTypeName == CommonResources.Spiral)
					return PlotType.PolarColumn;
				if (plotTypeName == CommonResources.Polar)
					return PlotType.PolarBar;
				if (plotTypeName == CommonResources.RadarArea)
					return PlotType.RadarArea;
				if (plotTypeName == CommonResources.RadarBubble)
					return PlotType.RadarBubble;
				if (plotTypeName == CommonResources.RadarScatter)
					return PlotType.RadarScatter;
				if (plotTypeName == CommonResources.RadarLine)
					return PlotType.RadarLine;
				if (plotTypeName == CommonResources.RangeArea)
					return PlotType.RangeArea;
				if (plotTypeName == CommonResources.RangeBar)
					return PlotType.RangeBar;
				if (plotTypeName == CommonResources.RangeColumn)
					return PlotType.RangeColumn;
				if (plotTypeName == CommonResources.Gauge)
					return PlotType.Gauge;
			}

			// A value that is already a PlotType passes through unchanged.
			if (value is PlotType)
			{
				PlotType plotType = (PlotType)value;
				return plotType;
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// For string targets, a PlotType gives its localized name and a string is returned as is,
		/// which covers standard values that are already names. A PlotType missing from the switch,
		/// or any other target type, goes to EnumConverter.ConvertTo.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is PlotType)
				{
					switch ((PlotType)value)
					{
						case PlotType.Column:
							return CommonResources.Column;
						case PlotType.Bar:
							return CommonResources.Bar;
						case PlotType.Line:
							return CommonResources.Line;
						case PlotType.Pie:
							return CommonResources.Pie;
						case PlotType.Area:
							return CommonResources.Area;
						case PlotType.Pyramid:
							return CommonResources.Pyramid;
						case PlotType.Funnel:
							return CommonResources.Funnel;
						case PlotType.Scatter:
							return CommonResources.Scatter;
						case PlotType.Bubble:
							return CommonResources.Bubble;
						case PlotType.Gantt:
							return CommonResources.Gantt;
						case PlotType.Candlestick:
							return CommonResources.Candlestick;
						case PlotType.HighLowClose:
							return CommonResources.HighLowClose;
						case PlotType.HighLowOpenClose:
							return CommonResources.HighLowOpenClose;
						// PolarColumn shows as Spiral and PolarBar as Polar, mirroring
						// ConvertFrom.
						case PlotType.PolarColumn:
							return CommonResources.Spiral;
						case PlotType.PolarBar:
							return CommonResources.Polar;
						case PlotType.RadarArea:
							return CommonResources.RadarArea;
						case PlotType.RadarBubble:
							return CommonResources.RadarBubble;
						case PlotType.RadarScatter:
							return CommonResources.RadarScatter;
						case PlotType.RadarLine:
							return CommonResources.RadarLine;
						case PlotType.RangeArea:
							return CommonResources.RangeArea;
						case PlotType.RangeBar:
							return CommonResources.RangeBar;
						case PlotType.RangeColumn:
							return CommonResources.RangeColumn;
						case PlotType.Gauge:
							return CommonResources.Gauge;
					}
				}

				var plotTypeName = value as string;
				if (plotTypeName != null)
					return plotTypeName;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
