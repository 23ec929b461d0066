/*
 * Lets a user pick which chart plots an axis uses, through a drop-down checked list. EditValue
 * offers every plot of the owning chart except those already claimed by another axis of the same
 * type, with the current value checked. It returns the checked names once the drop-down closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    public partial class DvChartAxisPropertyEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The incoming value is what the grid gets back when the edited object is not an
            // AxisDesigner or no editor service exists.
            if (context?.Instance is not AxisDesigner axisDesigner)
            {
                return value;
            }

            if (provider?.GetService(typeof(IWindowsFormsEditorService)) is not IWindowsFormsEditorService edSvc)
            {
                return value;
            }

            var parent = axisDesigner?.Parent as Chart;

            // For example, with plots A, B and C, where another axis of the same type holds B,
            // only A and C are offered; a missing chart or plot list offers nothing.
            var plotNames = parent?.Plots?.Select(a => a.Name)
                .Except(parent.PlotArea.Axes
                    .Where(a => a != axisDesigner.Component && a.Type == axisDesigner.Component.Type)
                    .SelectMany(a => a.Plots))
                ?? Enumerable.Empty<string>();

            var checkedItems = value as IEnumerable<string>;

            Init(plotNames, checkedItems);

            // This call blocks until the drop-down closes, so the checked items read below are the
            // user's final choice.
            edSvc.DropDownControl(_checkedListBox);

            // A new collection of the checked names is returned, in list order.
            return new System.Collections.ObjectModel.Collection<string>(
                _checkedListBox.CheckedItems.Cast<string>().ToList());
        }

        private void Init(IEnumerable<string> items, IEnumerable<string> checkedItems)
        {
            // The list box is refilled on each edit, so clearing it first stops names from earlier
            // edits from building up.
            _checkedListBox.Items.Clear();
            foreach (var item in items)
            {
                _checkedListBox.Items.Add(item, checkedItems.Contains(item));
            }
        }
    }
}
