/*
 * Builds a one-row panel holding a stepped-row-groups checkbox and keeps that checkbox in step
 * with the row groupings view model. CreateComponent must run first, because it creates the
 * checkbox that BindToModel and UpdateCheckBoxes use. The checkbox is enabled only while the model
 * reports at least two groups; when it is disabled, it is also unchecked.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping
{
    internal class TablixRowGroupingGeneralSettings : IGeneralComponent
    {
        private readonly DataWizardUiFactory _ui;
        private readonly TablixRowGroupingsViewModel _tablixRowGroupingsViewModel;
        /// <summary>
        /// This stays null until CreateControlsLayout runs.
        /// </summary>
        private CheckBoxEx _arrangeRows;


        public TablixRowGroupingGeneralSettings(DataWizardUiFactory ui, TablixRowGroupingsViewModel tablixRowGroupingsViewModel)
        {
            _ui = ui;
            _tablixRowGroupingsViewModel = tablixRowGroupingsViewModel;
        }

        private TableLayoutPanel CreateControlsLayout()
        {
            _arrangeRows = _ui.CheckBox(DataBindingWizardResources.SteppedRowGroupsCaption);
            // The vertical padding and margin are set to zero, and the left and right values are
            // kept as they were.
            _arrangeRows.Padding = new Padding(_arrangeRows.Padding.Left, 0, _arrangeRows.Padding.Right, 0);
            _arrangeRows.Margin = new Padding(_arrangeRows.Margin.Left, 0, _arrangeRows.Margin.Right, 0);

            // One auto-height row and one column at 100% width, with the checkbox at column 0, row
            // 0.
            var layout = DataWizardUiFactory.DefaultTableLayout(1,
                _ => DataWizardUiFactory.RowAuto(),
                columnStyles =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(100));
                },
                (_arrangeRows, 0, 0));
            layout.AutoSize = true;
            return layout;
        }

        public TableLayoutPanel CreateComponent()
        {
            // The layout must be built before BindToModel, which reads and subscribes to
            // _arrangeRows.
            var view = CreateControlsLayout();
            view.Name = "DefaultFocus";
            BindToModel();
            return view;
        }

        private void UpdateCheckBoxes()
        {
            // One group gives false, which disables the checkbox; two or more groups give true,
            // which enables it.
            var enable = _tablixRowGroupingsViewModel.CountGroups >= 2;
            // Returning early when the enabled state is unchanged keeps the checked state as it is
            // on repeated model updates.
            if (_arrangeRows.Enabled == enable)
            {
                return;
            }

            if (!enable)
            {
                // The box is unchecked before it is disabled. Once the handler is attached, this
                // also calls SetExpandCollapse(false).
                _arrangeRows.Checked = false;
            }

            _arrangeRows.Enabled = enable;
        }

        private void CheckedChanged(object sender, EventArgs e)
        {
            _tablixRowGroupingsViewModel.SetExpandCollapse(_arrangeRows.Checked);
        }

        private void BindToModel()
        {
            // The initial checked value is assigned before the handler is attached, so loading it
            // from the model does not call SetExpandCollapse.
            UpdateCheckBoxes();
            _arrangeRows.Checked = _tablixRowGroupingsViewModel.SteppedRowGroups;
            _arrangeRows.CheckedChanged += CheckedChanged;

            // Each notification from the model re-evaluates the group count and updates the
            // enabled state.
            _tablixRowGroupingsViewModel.Listen(_ => UpdateCheckBoxes());
            _tablixRowGroupingsViewModel.TwoWayBind(_arrangeRows, m => m.SteppedRowGroups,
                (m, cb) => m.SteppedRowGroups = cb, new CheckBoxAdapter(_arrangeRows));
        }
    }
}
