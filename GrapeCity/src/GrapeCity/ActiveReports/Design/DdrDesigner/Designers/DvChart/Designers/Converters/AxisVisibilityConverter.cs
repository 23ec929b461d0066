/*
 * Decides whether a chart axis shows its LabelRowCount property in the property grid. The
 * converter takes the axis properties from the base expandable converter. It drops LabelRowCount
 * when AxisUtils.IsRowCountVisible returns false for the AxisDesigner being edited. For any other
 * value it keeps every property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.PageReportModel.DV;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	public class AxisVisibilityConverter : ExpandableObjectConverter
	{
		private static readonly List<string> UnsupportedProperties = new List<string>
		{
			nameof( GrapeCity.ActiveReports.PageReportModel.DV.Axis.LabelRowCount )
		};

		private PropertyDescriptorCollection ExcludeProperties( PropertyDescriptorCollection properties, IEnumerable<string> propertiesToExclude )
		{
			// Copies the collection without the names in the exclusion list; passing an empty list
			// just makes a copy.
			return new PropertyDescriptorCollection( properties.Cast<PropertyDescriptor>()
				.Where( by => !propertiesToExclude.Contains( by.Name ) )
				.ToArray() );
		}

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context,
			object value, Attribute[] attributes )
		{
			AxisDesigner axisDesigner = value as AxisDesigner;
			PropertyDescriptorCollection descriptorCollection =
				ExcludeProperties( base.GetProperties( context, value, attributes ), new string[0] );
			if( axisDesigner != null )
			{
				if( !AxisUtils.IsRowCountVisible( axisDesigner ) )
				{
					return ExcludeProperties( descriptorCollection, UnsupportedProperties );
				}
			}

			return descriptorCollection;
		}
	}

	internal static class AxisUtils
	{
		private static readonly List<PlotChartType> LabelRowCountCharts = new List<PlotChartType>
		{
			PlotChartType.Bar, PlotChartType.Gantt, PlotChartType.Gauge, PlotChartType.Pie, PlotChartType.PolarBar,
			PlotChartType.PolarColumn, PlotChartType.RadarArea, PlotChartType.RadarBubble, PlotChartType.RadarLine,
			PlotChartType.RadarScatter, PlotChartType.RangeBar, PlotChartType.Funnel, PlotChartType.Pyramid
		};

		/// <summary>
		/// Returns true when the axis or its parent chart is missing. Otherwise it checks the plots
		/// bound to this axis and returns false as soon as all of them meet one of the conditions
		/// below.
		/// </summary>
		public static bool IsRowCountVisible( AxisDesigner a )
		{
			AxisDesigner axis = a;
			if( axis is null )
				return true;
			if( !( ( axis?.Parent as Chart )is Chart chart ) )
				return true;

			// Keeps the chart plots whose names appear in the axis's plot list. If none match,
			// each All check below is true for the empty array, so the method returns false at the
			// first check.
			Plot[] currentPlot = chart?.Plots
				?.Where( by => axis.Component.Plots.Contains( by.Name ) )
				?.ToArray();

			if( currentPlot != null )
			{
				if( currentPlot.All( cc => LabelRowCountCharts.Contains( cc.PlotChartType ) ) )
					return false;

				// An X axis hides the property when every plot swaps axes; any other axis hides it
				// when no plot swaps axes.
				if( axis.Type == AxisType.X )
				{
					if( currentPlot.All( cd => cd.Config.SwapAxes ) )
						return false;
				}
				else
				{
					if( currentPlot.All( cr => !cr.Config.SwapAxes ) )
						return false;
				}

				// A null anywhere in the chain makes the lifted comparison false, so a plot counts
				// only if its category field has at least two items. For example, a Count of 2
				// passes, while a Count of 1 or null does not.
				if( currentPlot.All( cs => cs.Encodings?.Category?.Field?.Items?.Count > 1 ) )
				{
					return false;
				}
			}

			return true;
		}
	}
}
