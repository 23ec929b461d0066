/*
 * Supplies a modal editor for a data series' action that does not edit the value in place. It runs
 * the report's Edit command on the series' parent, then reads the action back from the edited
 * instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.EventDispatch;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	[TypeConverter(typeof(DataSeriesVisibilityConverter))]
	internal partial class DataSeriesDesigner : DvChartPartDesigner<DataSeries>, IPlotItem
	{
		class DataSeriesActionUITypeEditor : UITypeEditor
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
				var owner = pp.CurrentComponent as DataSeriesDesigner;
				if (owner == null)
					throw new Exception("Invalid current component.");
				// Edit targets the parent chart with the fixed argument 0, not the series itself.
				pp.ExecuteCommand(ReportCommands.Edit, owner.Parent, new[] { 0 }, out newSelection);
				// When the instance is a ReportItem, its Action after the edit becomes the new
				// value; otherwise the incoming value is returned unchanged.
				if (!(context.Instance is ReportItem ri))
					return value;
				return ri.Action;
			}
		}
	}
}
