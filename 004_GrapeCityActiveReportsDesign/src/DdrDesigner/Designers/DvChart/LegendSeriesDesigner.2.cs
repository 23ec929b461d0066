/*
 * Supplies a modal editor for a legend series' action that does not edit the value in place. It
 * runs the report's Edit command on the parent chart, then returns the action read from the edited
 * instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	[TypeConverter(typeof(PlotVisibilityConverter))]
	internal partial class LegendSeriesDesigner : DvChartPartDesigner<LegendSeries>, IPlotItem
	{
		class LegendActionUITypeEditor : UITypeEditor
		{
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				// Without a context or a component instance there is nothing to edit, so the base
				// editor's behavior applies.
				if (context == null)
					return base.EditValue(context, provider, value);
				if (context.Instance == null || !(context.Instance is IComponent))
					return base.EditValue(context, provider, value);
				var pp = PropertyItemProvider.Create(context.Instance as IComponent);
				ICollection newSelection = null;
				var owner = pp.CurrentComponent as LegendSeriesDesigner;
				// The provider's current component must be a legend series designer; anything else
				// throws before any command runs.
				if (owner == null)
					throw new Exception("Invalid current component.");
				// The command argument is this series' LegendType rather than a fixed index.
				pp.ExecuteCommand(ReportCommands.Edit, owner.Parent, new[] { owner.LegendType }, out newSelection);
				// A non-ReportItem instance keeps the incoming value.
				if (!(context.Instance is ReportItem ri))
					return value;
				return ri.Action;
			}
		}
	}
}
