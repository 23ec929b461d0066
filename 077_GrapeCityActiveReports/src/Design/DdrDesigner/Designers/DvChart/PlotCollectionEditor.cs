/*
 * Collection editor for chart plots that keeps the chart's axes in step with plot edits. Creating
 * a plot applies the Column template to obtain an X and a Y axis and adds both to the chart.
 * Removing a plot detaches it from every axis that lists it, either when an instance is discarded
 * or when the final item list is set. The chart designer is captured when the first plot is
 * created, and the other handlers do nothing without it. Selecting a plot in the list selects it
 * in the chart, and closing the form selects the chart itself again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PlotCollectionEditor : DesignCollectionEditor
    {
        public PlotCollectionEditor(Type type) : base(type)
        {
        }

        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            // Pressing OK sets _okClicked on mouse down, so later DestroyInstance calls skip axis
            // cleanup. Removals on OK are handled in SetItems, and the flag is cleared when the
            // form closes.
            form.Controls.Find("okButton", true)
                .FirstOrDefault()
                .MouseDown += OkButton_MouseDown;
            return form;
        }

        private bool _okClicked;

        private void OkButton_MouseDown(object sender, MouseEventArgs e)
        {
            _okClicked = true;
        }

        protected override void OnCollectionFormClosing(object sender, EventArgs e)
        {
            base.OnCollectionFormClosing(sender, e);
            _okClicked = false;
            if (_chartDesigner != null)
                _chartDesigner.SelectedItem = _chartDesigner.Component;
        }

        void OnRemovedPlot(string plotName)
        {
            if (_chartDesigner == null)
                return;

            using (new ComponentUpdate(_chartDesigner.Component))
            {
                // An axis bound only to this plot is removed; otherwise only the plot name is
                // dropped from its list. ToList snapshots the matches because RemoveAxis may
                // change the axes collection.
                foreach (var axis in _chartDesigner.ReportItem.PlotArea?.Axes?.Where(b => b.Plots.Contains(plotName)).ToList())
                {
                    if (axis.Plots.Count == 1)
                    {
                        _chartDesigner.RemoveAxis(axis);
                    }
                    else
                    {
                        axis.Plots.Remove(plotName);
                    }
                }
            }
        }

        private DvChartDesigner _chartDesigner;

        protected override object CreateInstance(Type itemType)
        {
            var item = base.CreateInstance(itemType);
            var itemDesigner = (PlotDesigner)item;

            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            _chartDesigner = (DvChartDesigner)host.GetDesigner(itemDesigner.Parent);

            using (new ComponentUpdate(_chartDesigner.ReportItem))
            {
                // A temporary Plot with the new plot's name is passed to the Column template only
                // to get its axes. Both axes are added inside one ComponentUpdate.
                var tempalate = TemplateManager.ApplyTemplate(_chartDesigner.ReportItem, new Plot
                                  {
                        Name = itemDesigner.Component.Name
                    }, null, null, Win.Designers.DvChart.DvChartTemplateType.Column, null);
                    _chartDesigner.AddAxis(tempalate.AxisX);
                    _chartDesigner.AddAxis(tempalate.AxisY);
            }
            return item;
        }

        protected override void OnListSelectionIndexChanged(object sender, EventArgs e)
        {
            base.OnListSelectionIndexChanged(sender, e);

            if (_chartDesigner == null)
                return;

            if (SelectedItem is PlotDesigner plotDesigner)
            {
                _chartDesigner.SelectedItem = plotDesigner;
            }
        }

        protected override void DestroyInstance(object instance)
        {
            if (!_okClicked)
            {
                var _plotDesigner = instance as PlotDesigner;

                if (_plotDesigner != null)
                    OnRemovedPlot(_plotDesigner.Component.Name);
            }
            base.DestroyInstance(instance);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            // Plots present before editing but absent from the new item array lose their axis
            // references before the list is committed.
            foreach (var item in ((PlotCollection)editValue).Where(c => !value.Contains(c)))
            {
                OnRemovedPlot(item.Component.Name);
            }
            return base.SetItems(editValue, value);
        }
    }
}
