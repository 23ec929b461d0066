/*
 * Decides which axis properties the chart designer's property grid shows. AxisVisibilityConverter
 * takes the base property collection for an AxisDesigner and removes LogBase, LabelRowCount and
 * LabelLayout one at a time, each when the matching AxisUtils check returns false. The checks read
 * the axis scale, the axis type, and the plots of the parent Chart that the axis lists by name. As
 * those settings change, the set of visible properties changes with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class AxisVisibilityConverter : GrapeCity.ActiveReports.Design.Win.Internal.ExcludablePropertiesConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object component, Attribute[] attributes)
		{
			AxisDesigner designer = component as AxisDesigner;
			// Runs the base collection through ExcludeProperties with no names, so a component
			// that is not an AxisDesigner comes back with no further exclusion.
			PropertyDescriptorCollection pdc = ExcludeProperties(base.GetProperties(context, component, attributes), new string[0]);
			if (designer != null)
			{
				// Each check narrows pdc further, so hidden properties add up. For example, a
				// linear X axis whose plots are all Pie hides LogBase, LabelRowCount and
				// LabelLayout together.
				if (!AxisUtils.IsLogBaseVisibile(designer))
				{
					pdc = ExcludeProperties(pdc, new GrapeCity.ActiveReports.Design.Win.Internal.PropertyNameFilter<string>("LogBase"));
				}
				if (!AxisUtils.IsRowCountVisible(designer))
				{
					pdc = ExcludeProperties(pdc, new GrapeCity.ActiveReports.Design.Win.Internal.PropertyNameFilter<string>("LabelRowCount"));
				}
				if (!AxisUtils.IsLabelLayoutVisible(designer))
				{
					pdc = ExcludeProperties(pdc, new GrapeCity.ActiveReports.Design.Win.Internal.PropertyNameFilter<string>("LabelLayout"));
				}			
			}
			return pdc;
		}
	}


	internal static class AxisUtils
	{
		//Axis "LogBase" Visiblity actions are stored here.
		public static bool IsLogBaseVisibile(AxisDesigner axisDesigner)
		{
			// Only a logarithmic scale shows LogBase; every other ValueScaleType hides it.
			if (axisDesigner.Component.Scale == ValueScaleType.Logarithmic)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// An axis gets neither LabelLayout nor LabelRowCount when every plot on it is one of these
		/// types; both checks below use this list.
		/// </summary>
		private static readonly List<PlotType> UnsupportedLabelLayoutCharts = new List<PlotType>
		{
			PlotType.Pie,
			PlotType.PolarBar,
			PlotType.PolarColumn,
			PlotType.RadarArea,
			PlotType.RadarBubble,
			PlotType.RadarLine,
			PlotType.RadarScatter,
			PlotType.Funnel,
			PlotType.Pyramid,
            PlotType.Gauge
        };
		//Axis "LabelLayout" Visiblity actions are stored here.

		public static bool IsLabelLayoutVisible(AxisDesigner axisDesigner)
		{
			// A null designer counts as visible.
			if (axisDesigner == null)
			{
				return true;
			}
			// Only X axes can show LabelLayout; any other axis type hides it before the plots are
			// looked at.
			if (axisDesigner.Type != AxisType.X)
			{
				return false;
			}
			// Collects the chart's plots whose names the axis lists. All is true on an empty
			// array, so an X axis that names no existing plot also hides LabelLayout. A parent
			// that is not a Chart, or a null Plots list, skips the test and leaves it visible.
			if (axisDesigner?.Parent is Chart chart && chart.Plots?.Where(b => axisDesigner.Component.Plots.Contains(b.Name)).ToArray() is Plot[] plots)
			{
				if (plots.All(d => UnsupportedLabelLayoutCharts.Contains(d.Type)))
				{
					return false;
				}
			}

			return true;
		}

		//Axis "LabelRowCount" Visiblity actions are stored here.
		public static bool IsRowCountVisible(AxisDesigner axisDesigner)
		{
			if (axisDesigner?.Parent is Chart chart && chart.Plots?.Where(b => axisDesigner.Component.Plots.Contains(b.Name)).ToArray() is Plot[] plots)
			{
				// Hides LabelRowCount in four cases: every attached plot is an unsupported type;
				// this is the X axis and every plot swaps axes; this is another axis and no plot
				// swaps axes; or every plot has more than one category grouping. A Y axis over two
				// Column plots without SwapAxes is hidden, and so is an axis with an empty plot
				// set.
				if (plots.All(d => UnsupportedLabelLayoutCharts.Contains(d.Type)) || 
					(axisDesigner.Type == AxisType.X && plots.All(e => e.Config.SwapAxes)) || 
					(axisDesigner.Type != AxisType.X && plots.All(k => !k.Config.SwapAxes)) ||
					plots.All(l => l.CategoryGroupings.Count > 1))
				{
					return false;
				}
			}

			return true;
		}
	}
}
