/*
 * Lists the value encodings of the chart's selected plot in the _dataFields list and edits the
 * selected entry's field expression and aggregate in two editors under that list. Any change of
 * selection goes through OnSelectedDataFieldChanged, which raises SelectedDataFieldChanged and
 * ItemChanged, builds new editors, re-adds the controls and lays them out again. MoveUp, MoveDown,
 * AddItem and Delete change Values through its notifying methods inside BeginUpdate/EndUpdate on
 * the list, then run that same selection-changed path. ApplyProperties copies a lone value's
 * display name into the Y axis title.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardDataFieldGeneralEditor : ChartWizardFieldEditorBase, ISortableCollectionWithAddEditor
    {
        /// <summary>
        /// Null when there is no chart designer, no selected plot or no encodings, so callers that
        /// index it must handle null.
        /// </summary>
        private ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;
   
        /// <summary>
        /// UpdateDataFieldEditors creates new editor instances, so the old controls are cleared and
        /// the current ones added before layout runs; otherwise the previous editors would stay on
        /// the panel.
        /// </summary>
        private void ReInitControls()
        {
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
                Controls.Add(_fieldName);
                Controls.Add(_fieldAggregate);
                ArrangeItems();
            }
        }

        /// <summary>
        /// With a selection, the name editor edits the Expression of the first element of the
        /// field's Value collection, so that collection must not be empty. With no selection, both
        /// editors are bound to "StubProperty" on this panel and disabled, so the layout keeps its
        /// shape.
        /// </summary>
        private void UpdateDataFieldEditors()
        {
            if (SelectedDataField != null)
            {
                var fieldNameProperty = ComponentProperty.Create(SelectedDataField.Value[0], ExpressionPropertyName);
                _fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, fieldNameProperty);

                var fieldAggregateProperty = ComponentProperty.Create(SelectedDataField, AggregatePropertyName);
                _fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, fieldAggregateProperty);
            }
            else
            {
                var fieldNameProperty = ComponentProperty.Create(this, "StubProperty");
                _fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, fieldNameProperty);
                _fieldName.Enabled = false;

                var fieldAggregateProperty = ComponentProperty.Create(this, "StubProperty");
                _fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, fieldAggregateProperty);
                _fieldAggregate.Enabled = false;
            }
            _fieldName.AccessibleName = "NamePanel";
            _fieldAggregate.AccessibleName = "AggregatePanel";
        }
   
        public event EventHandler SelectedDataFieldChanged;

        /// <summary>
        /// Forwards a change of list index to the shared selection-changed path.
        /// </summary>
        private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedDataFieldChanged();
        }

        /// <summary>
        /// The events are raised before the editors are rebuilt, so handlers see the new
        /// SelectedDataField while the old editors are still on the panel.
        /// </summary>
        private void OnSelectedDataFieldChanged()
        {
            SelectedDataFieldChanged?.Invoke(this, EventArgs.Empty);
            OnItemChanged();

            UpdateDataFieldEditors();
            ReInitControls();
        }

        /// <summary>
        /// Rebinds the list to the current Values, picking up a changed selected plot.
        /// </summary>
        public void RefreshDataSource()
        {
            _dataFields.BeginUpdate();
            _dataFields.DataSource = Values;
            _dataFields.EndUpdate();
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the group across the full width at the top and the name and aggregate editors side
        /// by side below it. Example: Width 400 and gutter 10 give each editor 400/2 - 10/2 = 195
        /// pixels, with the aggregate editor at Left 205. The panel's height is taken from the name
        /// editor's bottom edge. Nothing is arranged while the group is null.
        /// </summary>
        private void ArrangeItems()
        {
            if (_fieldsControlGroup != null)
            {   
                var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldName, _fieldAggregate);
                var controlFullWidth = Width / 2 - gutter / 2;

                _fieldsControlGroup.Top = 0;
                _fieldsControlGroup.Width = Width;
                _fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;

                _fieldName.Top = _fieldsControlGroup.Bottom;
                _fieldName.Width = controlFullWidth;
                _fieldName.Height = _fieldName.GetDesiredSize(Size).Height;

                _fieldAggregate.Top = _fieldName.Top;
                _fieldAggregate.Left = controlFullWidth + gutter;
                _fieldAggregate.Width = controlFullWidth;
                _fieldAggregate.Height = _fieldAggregate.GetDesiredSize(Size).Height;
                
                Height = _fieldName.Bottom;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }

        /// <summary>
        /// A list index of -1 falls back to the first value when there is one. The result is null
        /// when there are no values or the index is greater than the count.
        /// </summary>
        public ValueAggregateEncodingDesigner SelectedDataField
        {
            get
            {
                int i = _dataFields.SelectedIndex;
                if (Values == null || Values.Count == 0 || i > Values.Count)
                {
                    return null;
                }

                if (i == -1 && Values.Count > 0)
                {
                    return Values[0];
                }
                
                return Values[i];
            }
        }

        public void MoveUp()
        {
            if(!CanMoveUp)
            {
                return;
            }

            // The index is read before BeginUpdate and passed with the designer, so the collection
            // knows which position it is moving.
            var currentSelectedIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();

            try
            {
                var designer = Values[_dataFields.SelectedIndex];
                Values.MoveUpWithNotify(designer, currentSelectedIndex);
                OnSelectedDataFieldChanged();
            }
            finally
            {
                // EndUpdate sits in finally so that list redrawing resumes even when the move
                // throws.
                _dataFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
            {
                return;
            }

            var currentSelectedIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                var designer = Values[_dataFields.SelectedIndex];
                Values.MoveDownWithNotify(designer, currentSelectedIndex);
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public bool CanMoveUp => _dataFields.SelectedIndex > 0;

        public bool CanMoveDown => _dataFields.SelectedIndex < _dataFields.Items.Count - 1;

        /// <summary>
        /// Adds a value with an empty expression and no aggregate, then selects the last list entry
        /// so the editors show the new value.
        /// </summary>
        public void AddItem()
        {
            _dataFields.BeginUpdate();

            try
            {
                ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, PageReportModel.DV.AggregateType.None);
                _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            // After removal the selection stays at the same index, which now holds the next item,
            // or steps back when the last item was removed. Example: with three items, deleting
            // index 2 selects index 1, deleting index 0 selects index 0, and deleting the only
            // item sets -1.
            int deletedItemIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();

            try
            {
                var designer = Values[deletedItemIndex];
                Values.RemoveWithNotify(designer);

                if (_dataFields.Items.Count > 0 && deletedItemIndex >= _dataFields.Items.Count)
                {
                    _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                }
                else
                {
                    _dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : deletedItemIndex;
                }
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public bool CanDelete => Values.Count > 0;

        public ICollection GetEntries()
        {
            return Values;
        }

        public event EventHandler ItemChanged;

        /// <summary>
        /// Runs only when the plot has exactly one value with at least one expression. It then
        /// renames the Y axis that lists the selected plot, and only while that axis's title is
        /// still "Value", so a title the user has changed is kept.
        /// </summary>
        public override void ApplyProperties()
        {
            if (Values.Count == 1)
            {
                var designer = Values[0];
                if (designer.Value.Count > 0)
                {
                    var valueName = designer.Value[0].Component.Value.GetDisplayName();
                    var axis = Chart.PlotArea.Axes.FirstOrDefault(a =>
                        a.Type == PageReportModel.DV.AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    if (axis.Title == (ExpressionInfo)"Value")
                    {
                        axis.Title = ExpressionInfo.FromString(valueName);
                    }
                }
            }
        }
    }
}
