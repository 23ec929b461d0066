/*
 * A drop-down editor lets the user pick which chart plots an axis is bound to. It lists the parent
 * chart's plot names, minus those already claimed by other axes of the same type. The plots
 * currently in the value are pre-checked. When the drop-down closes, the checked names come back
 * as a new collection in the order the list shows them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DvChartAxisPropertyEditor : UITypeEditor
	{
		/// <summary>
		/// One list control is reused for every edit, and Init clears it each time.
		/// </summary>
		private readonly CheckedListBox _checkedListBox = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// If the context is not an AxisDesigner or no editor service is available, the value
			// comes back unchanged.
			var axisDesigner = context?.Instance as AxisDesigner;
			if (axisDesigner == null)
				return value;

			var editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService == null)
				return value;

			// For example, with plots A, B and C, and another X axis already holding B, an X axis
			// is offered A and C. If the parent is not a Chart or it has no plots, the list is
			// empty.
			IEnumerable<string> allPlots = (axisDesigner?.Parent as Chart)?.Plots?.Select(a => a.Name)
				.Except((axisDesigner?.Parent as Chart)?.PlotArea.Axes.Where(a => a != axisDesigner.Component && a.Type == axisDesigner.Component.Type).SelectMany(a => a.Plots))
				?? Enumerable.Empty<string>();

			var selectedPlots = value as IEnumerable<string>;

			Init(allPlots, selectedPlots);

			// This call blocks until the user closes the drop-down.
			editorService.DropDownControl(_checkedListBox);

			// maintain order of items according to plots
			return new System.Collections.ObjectModel.Collection<string>(_checkedListBox.CheckedItems.Cast<string>().ToList());
		}

		private void Init(IEnumerable<string> allPlots, IEnumerable<string> selectedPlots)
		{
			_checkedListBox.Items.Clear();
			foreach (var i in allPlots)
			{
				// A name is pre-checked only when it already appears in the current selection.
				_checkedListBox.Items.Add(i, selectedPlots.Contains(i));
			}
		}
	}
}
