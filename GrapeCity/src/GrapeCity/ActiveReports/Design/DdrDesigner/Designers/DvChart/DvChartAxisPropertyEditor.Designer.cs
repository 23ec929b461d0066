using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    public class DvChartAxisPropertyEditor : UITypeEditor
    {
        private readonly CheckedListBox _checkedListBox = new CheckedListBox
        {
            CheckOnClick = true,
            BorderStyle = BorderStyle.None
        };

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var axisDesigner = context?.Instance as AxisDesigner;
            if (axisDesigner == null)
            {
                return value;
            }
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
            {
                return value;
            }

            var chart = axisDesigner?.Parent as Chart;
            var allPlots = chart?.Plots?.Select(plot => plot.Name)?.Except(chart.PlotArea.Axes.Where(a => a != axisDesigner.Component && a.Type == axisDesigner.Component.Type).SelectMany(a => a.Plots)) ?? Enumerable.Empty<string>();
            var selected = value as IEnumerable<string>;
            Init(allPlots, selected);
            service.DropDownControl(_checkedListBox);
            return new Collection<string>(_checkedListBox.CheckedItems.Cast<string>().ToList());
        }

        private void Init(IEnumerable<string> allPlots, IEnumerable<string> selected)
        {
            _checkedListBox.Items.Clear();
            foreach (var plot in allPlots)
            {
                _checkedListBox.Items.Add(plot, selected.Contains(plot));
            }
        }
    }
}
