/*
 * Drop-down editor for choosing which plots an axis is bound to, using a checked list box.
 * EditValue collects the chart's plot names and drops those already claimed by other axes of the
 * same type. Init then refills the single reused list box and checks the names found in the
 * current value. After the drop-down closes, the checked names come back as a new collection.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DvChartAxisPropertyEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // Without an axis designer or an editor service there is nothing to edit, and the value
            // is returned unchanged.
            if ((context?.Instance is not AxisDesigner axisDesigner) ||
                provider?.GetService(typeof(IWindowsFormsEditorService)) is not IWindowsFormsEditorService editorService)
                return value;

            // If the axis parent is not a Chart, or the chart has no plots, the list is empty. For
            // example, with plots A, B and C and another axis of the same type holding B, the list
            // shows A and C.
            var chart = axisDesigner?.Parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
            var allPlots = chart?.Plots?.Select(p => p.Name)
                .Except(chart.PlotArea.Axes.Where(a => a != axisDesigner.Component && a.Type == axisDesigner.Component.Type)
                    .SelectMany(a => a.Plots))
                ?? Enumerable.Empty<string>();

            Init(allPlots, value as IEnumerable<string>);
            editorService.DropDownControl(_checkedListBox);
            // A new collection is returned, so the caller's original value is left unchanged, and
            // the order follows the list box.
            return new Collection<string>(_checkedListBox.CheckedItems.Cast<string>().ToList());
        }

        /// <summary>
        /// The list is cleared first because the same list box is reused on every edit.
        /// </summary>
        private void Init(IEnumerable<string> allPlots, IEnumerable<string> selectedPlots)
        {
            _checkedListBox.Items.Clear();
            foreach (var plot in allPlots)
                _checkedListBox.Items.Add(plot, selectedPlots.Contains(plot));
        }

        /// <summary>
        /// A single instance per editor, with CheckOnClick so one click toggles an item.
        /// </summary>
        private readonly CheckedListBox _checkedListBox = new CheckedListBox
        {
            CheckOnClick = true,
            BorderStyle = BorderStyle.None
        };
    }
}
