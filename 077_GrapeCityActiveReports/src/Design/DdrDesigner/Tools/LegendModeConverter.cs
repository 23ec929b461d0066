using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Converts values for the <see cref="P:GrapeCity.ActiveReports.Core.ReportItems.Chart.LegendMode.Mode"/> property to combobox collection items.
	/// </summary>
	internal sealed class LegendModeConverter : EnumConverter
	{
		/// <summary>
		/// The list of available modes for data values.
		/// </summary>
		private string[] AllModes =
		{
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_None_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_DataValues_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_SeriesGroups_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_Custom_DisplayName
			};

		/// <summary>
		/// Used when the legend type is not Color, so DataValues is not offered there.
		/// </summary>
		private string[] WithoutDataValues =
		{
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_None_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_SeriesGroups_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_Custom_DisplayName
			};
		/// <summary>
		/// Used for gauges, and for pie, pyramid and funnel plots with no series groupings, where
		/// only these two modes apply.
		/// </summary>
		private string[] NoneAndDataValues =
		{
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_None_DisplayName,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_DataValues_DisplayName
			};

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LegendModeConverter"/> class.
		/// </summary>
		/// <param name="type">A <see cref="T:System.Type" /> that represents the type you want to convert from.</param>
		public LegendModeConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Returns a collection of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context" >An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context that can be used to extract additional information about the environment from which this converter is invoked. This parameter or properties of this parameter can be null.</param>
		/// <returns>
		/// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection" /> that holds a standard set of valid values, or null if the data type does not support a standard set of values.
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			//validate values`s empty
			var legend = context.Instance as LegendSeriesDesigner;
			// Pie, pyramid and funnel plots with no series groupings have nothing to group by, so
			// only None and DataValues are offered.
			if ((legend.ParentPlot.Type == PlotType.Pie ||
				legend.ParentPlot.Type == PlotType.Pyramid ||
				legend.ParentPlot.Type == PlotType.Funnel) &&
				legend.ParentPlot.SeriesGroupings.Count()==0)
			{
				return new StandardValuesCollection(NoneAndDataValues);
			}

			// Gauges always get None and DataValues, whatever the legend type is.
			if (legend.ParentPlot.Type == PlotType.Gauge)
			{
				return new StandardValuesCollection(NoneAndDataValues); 
			}

			//for series type is "Color" we should show all values of the LegendMode.
			if (legend.LegendType == LegendType.Color)
			{				
				// Only a Color legend is offered DataValues along with the other modes.
				return new StandardValuesCollection(AllModes);
			}
			else{
				return new StandardValuesCollection(WithoutDataValues);
			}
		}

	
		/// <summary>
		/// Returns whether this converter can convert an object of the specified source type to the native type of the converter.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// String input is the localized display name. ConvertFrom maps it back to the enum.
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			// This passes destinationType to base.CanConvertFrom, so types other than string are
			// answered by the from-conversion check.
			return base.CanConvertFrom(context, destinationType);
		}

	
		/// <summary>
		/// Converts the given value to the type of this converter.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Only exact matches of the localized display names are recognized. Other strings fall
			// through to the base EnumConverter.
			var s = value as string;
			if (s != null)
			{
				// Resource strings are compared with ordinal equality, so case and culture
				// differences do not match.
				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_None_DisplayName)
					return LegendMode.None;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_DataValues_DisplayName)
					return LegendMode.DataValues;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_SeriesGroups_DisplayName)
					return LegendMode.SeriesGroups;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_Custom_DisplayName)
					return LegendMode.Custom;
			}

			// A value that is already a LegendMode is returned as it is.
			if (value is LegendMode)
			{
				var origin = (LegendMode)value;
				return origin;
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is LegendMode)
				{
					// A LegendMode outside these four cases falls through to the string check and
					// then to base.ConvertTo.
					switch ((LegendMode)value)
					{
						case LegendMode.None:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_None_DisplayName;
						case LegendMode.DataValues:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_DataValues_DisplayName;
						case LegendMode.SeriesGroups:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_SeriesGroups_DisplayName;
						case LegendMode.Custom:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendSeriesDesigner_Mode_Custom_DisplayName;
					}
				}

				// A string is returned unchanged, so display text survives a round trip to string.
				var s = value as string;
				if (s != null)
					return s;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
