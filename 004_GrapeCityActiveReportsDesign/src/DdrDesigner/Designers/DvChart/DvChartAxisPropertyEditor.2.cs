/*
 * Shows a drop-down checklist for choosing which chart plots an axis applies to. EditValue lists
 * each plot name not already held by another axis of the same type, ticks those in the current
 * value, and returns the ticked names as a new collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class DvChartAxisPropertyEditor : UITypeEditor
    {
        /// <inheritdoc />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <inheritdoc />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var axisDesigner = context?.Instance as AxisDesigner;
            if (axisDesigner == null)
            {
                return value;
            }

            // Without the Windows Forms editor service no drop-down can be shown, so the value
            // comes back unchanged.
            if (!(provider?.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService editorService))
                return value;

            var chart = axisDesigner?.Parent as Chart;

            var allPlots = chart?.Plots?.Select(a => a.Name);

            // Example: plots A, B and C, with another same-type axis holding B, leave A and C. The
            // edited axis is excluded, so its own plots stay listed.
            var unusedPlots = allPlots?.Except(chart.PlotArea.Axes.Where(a => a != axisDesigner.Component 
                                && a.Type == axisDesigner.Component.Type).SelectMany(a => a.Plots)) ??
                              Enumerable.Empty<string>();

            var items = unusedPlots;
            var checkedItems = value as IEnumerable<string>;
            Init(items,checkedItems);

            editorService.DropDownControl(_checkedListBox);
            return new Collection<string>(_checkedListBox.CheckedItems.Cast<string>().ToList());
        }

        private void Init(IEnumerable<string> items,IEnumerable<string> checkedItems)
        {
            // The list box field is reused on every edit, so old entries are cleared first.
            _checkedListBox.Items.Clear();
            foreach (var item in items)
            {
                _checkedListBox.Items.Add(item, checkedItems.Contains(item));
            }
        }
    }
}
