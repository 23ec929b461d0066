/*
 * Edits a plot collection and raises static events that report plots added, removed or selected in
 * the dialog. CreateCollectionForm hooks the form's OK button so that _okClicked is set when it is
 * pressed. DestroyInstance raises RemovedPlot only while that flag is unset. SetItems reports
 * every plot that is in the edited collection but missing from the new item array, then commits
 * the items. The add and remove events pass the plot's name and its parent plot area's name.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PlotCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.CollectionEditorBase
    {
        public PlotCollectionEditor(Type type)
            : base(type)
        { }

        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            // The OK button is found by its control name, searching nested controls. MouseDown
            // fires before the button's click is handled.
            var okButton = form.Controls.Find("okButton", true).FirstOrDefault();
            okButton.MouseDown += OkButton_MouseDown;
            return form;
        }

        private void OkButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Once this is set, DestroyInstance stops raising RemovedPlot, and removals are
            // reported from SetItems instead.
            _okClicked = true;
        }

        public static event Action<string,string> AddedPlot;
        public static event Action<string,string> RemovedPlot;
        public static event Action<PlotDesigner> SelectedPlotChanged;

        protected override object CreateInstance(Type itemType)
        {
            var plotInstance = base.CreateInstance(itemType);
            var plot = plotInstance as PlotDesigner;
            // The event is copied to a local before the null check. With no subscribers the
            // instance is returned without reading any names.
            var invocationList = AddedPlot;
            if (invocationList == null)
                return plotInstance;
            // Both names are null when the created instance is not a PlotDesigner.
            var plotName = plot?.Component.Name;
            var plotAreaName = plot?.Parent.Name;
            invocationList(plotName, plotAreaName);
            return plotInstance;
        }

        protected override void OnListSelectionIndexChanged(object sender, EventArgs e)
        {
            base.OnListSelectionIndexChanged(sender, e);
            // Subscribers receive null when the selected item is not a PlotDesigner.
            SelectedPlotChanged?.Invoke(SelectedItem as PlotDesigner);
        }

        /// <inheritdoc />
        protected override void DestroyInstance(object instance)
        {
            if (!_okClicked)
            {
                var plot = instance as PlotDesigner;
                var invocationList = RemovedPlot;
                var plotName = plot?.Component.Name;
                var plotAreaName = plot?.Parent.Name;
                invocationList?.Invoke(plotName, plotAreaName);
            }
            base.DestroyInstance(instance);
        }

        /// <inheritdoc/>
        protected override object SetItems(object editValue, object[] value)
        {
            // Where is lazy, so the loop compares against the collection before base.SetItems
            // replaces it. For example, editValue {A,B,C} with value {A,C} raises RemovedPlot
            // once, for B.
            var removedItems = ((PlotCollection) editValue).Where(s => !value.Contains(s));
            foreach (var removedItem in removedItems)
            {
                var removedPlot = removedItem as PlotDesigner;
                var invocationList = RemovedPlot;
                var removedPlotName = removedPlot?.Component.Name;
                var removedPlotAreaName = removedPlot?.Parent.Name;
                invocationList?.Invoke(removedPlotName, removedPlotAreaName);
            }
            return base.SetItems(editValue, value);
        }
    }
}
