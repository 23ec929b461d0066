/*
 * Registers the bar-shape settings of a chart's BarOption as property-grid entries. Each entry
 * gets a type converter, a default value, and a localized description and display name. Because of
 * this, the grid can format each value and tell when it differs from its default.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class BarDesigner : ItemDesignerBase<BarOption>
	{
		public BarDesigner(BarOption model)
			: base(model)
		{

			// The widths default to 0.55 and the neck height defaults to 1. They are shown through
			// PercentageConverter, so a stored fraction such as 0.55 is edited as a percentage.
			ComponentProperty(a => a.BottomWidth, new TypeConverterAttribute(typeof(PercentageConverter)), new DefaultValueAttribute(0.55), new DescriptionAttribute(Resources.BarDesigner_BottomWidth_Description), new DisplayNameAttribute(Resources.BarDesigner_BottomWidth_DisplayName));
			ComponentProperty(a => a.NeckHeight, new TypeConverterAttribute(typeof(PercentageConverter)), new DefaultValueAttribute(1d), new DescriptionAttribute(Resources.BarDesigner_NeckHeight_Description), new DisplayNameAttribute(Resources.BarDesigner_NeckHeight_DisplayName));
			// Overlap is the only entry that uses OverlapConverter instead of PercentageConverter,
			// and its default is 0.
			ComponentProperty(a => a.Overlap, new TypeConverterAttribute(typeof(OverlapConverter)), new DefaultValueAttribute(0d), new DescriptionAttribute(Resources.BarDesigner_Overlap_Description), new DisplayNameAttribute(Resources.BarDesigner_Overlap_DisplayName));
			ComponentProperty(a => a.TopWidth, new TypeConverterAttribute(typeof(PercentageConverter)), new DefaultValueAttribute(0.55), new DescriptionAttribute(Resources.BarDesigner_TopWidth_Description), new DisplayNameAttribute(Resources.BarDesigner_TopWidth_DisplayName));
			ComponentProperty(a => a.Width, new DefaultValueAttribute(0.55), new DescriptionAttribute(Resources.BarDesigner_Width_Description), new DisplayNameAttribute(Resources.BarDesigner_Width_DisplayName), new TypeConverterAttribute(typeof(PercentageConverter)));
		}
	}
}
