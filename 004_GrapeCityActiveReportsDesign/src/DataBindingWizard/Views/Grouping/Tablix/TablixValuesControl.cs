/*
 * An editor panel for one tablix value item, with four labelled drop-downs for field, aggregate,
 * format and display type. When a view model arrives, each list is filled from it, its first entry
 * is selected, and each drop-down is bound two ways to one model property. Choosing a field writes
 * the group and source field names and rebuilds the aggregate list for the updated model. A null
 * view model only clears the selections and leaves the list contents in place.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common;
using static GrapeCity.ActiveReports.FunctionalExtensions;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Tablix
{
    /// <summary>
    /// The combo boxes are created in CreateLayout, which runs from the constructor, so they exist
    /// before any view model is set.
    /// </summary>
    internal class TablixValuesControl : CollectionItemEditor<TablixValueViewModel>
    {
        private ComboBox _fieldComboBox;
        private ComboBox _aggregateComboBox;
        private ComboBox _formatComboBox;
        private ComboBox _displayComboBox;

        public TablixValuesControl(DataWizardUiFactory ui) : base(ui)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            DoubleBuffered = true;

            var layout = CreateLayout();
            Controls.Add(layout);

            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            _fieldComboBox = DataWizardUiFactory.ComboBox();
            // TabIndex values 1 to 4 give the same tab order as the rows below: field, aggregate,
            // format, display.
            _fieldComboBox.Name = "DefaultFocus";
            _fieldComboBox.TabIndex = 1;
            _aggregateComboBox = DataWizardUiFactory.ComboBox();
            _aggregateComboBox.TabIndex = 2;
            _formatComboBox = DataWizardUiFactory.ComboBox();
            _formatComboBox.TabIndex = 3;
            _displayComboBox = DataWizardUiFactory.ComboBox();
            _displayComboBox.TabIndex = 4;
            // There are two columns: the labels are auto-sized and the combo boxes take the
            // remaining width. Each inner array is one row of label and combo box.
            var layout = DataWizardUiFactory.TableLayoutEditors(
                new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100) },
                new[]
                {
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.TablixValuesField),
                        _fieldComboBox
                    },
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.TablixValuesAggregate), _aggregateComboBox
                    },
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.TablixValuesFormat), _formatComboBox
                    },
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.TablixValuesDisplayAs), _displayComboBox
                    }
                });
            layout.Dock = DockStyle.Fill;
            return layout;
        }

        /// <summary>
        /// Refills the aggregate list from the model and selects the entry that matches the model's
        /// current AggregateType. It returns without doing anything if the combo box has not been
        /// created yet.
        /// </summary>
        private void UpdatedAggregates(TablixValueViewModel viewModel)
        {
            if (_aggregateComboBox is null)
            {
                return;
            }

            _aggregateComboBox.Items.Clear();
            _aggregateComboBox.Items.AddRange(viewModel.AggregateNames);
            // If AggregateType is not among the names, IndexOf gives -1, and setting SelectedIndex
            // to -1 leaves no item selected.
            _aggregateComboBox.SelectedIndex = viewModel.AggregateNames.IndexOf(viewModel.AggregateType);
        }

        protected override void OnSetViewModel(TablixValueViewModel viewModel)
        {
            if (!(viewModel is null))
            {
                // Each list is cleared before it is refilled, so setting a new view model replaces
                // the entries instead of adding to them.
                _fieldComboBox.Items.Clear();
                _fieldComboBox.Items.AddRange(ViewModel.SelectedFields.Select(x => x.Name).ToArray());
                if (_fieldComboBox.Items.Count > 0)
                {
                    _fieldComboBox.SelectedIndex = 0;
                }

                _formatComboBox.Items.Clear();
                _formatComboBox.Items.AddRange(viewModel.FormatNames);
                if (_formatComboBox.Items.Count > 0)
                {
                    _formatComboBox.SelectedIndex = 0;
                }
                
                UpdatedAggregates(viewModel);
                // When the list is not empty, this replaces the match made by UpdatedAggregates
                // with the first aggregate.
                if (_aggregateComboBox.Items.Count > 0)
                {
                    _aggregateComboBox.SelectedIndex = 0;
                }

                _displayComboBox.Items.Clear();
                _displayComboBox.Items.AddRange(viewModel.DisplayTypeNames);
                if (_displayComboBox.Items.Count > 0)
                {
                    _displayComboBox.SelectedIndex = 0;
                }

                // All four bindings are handed to AddBindings together. The field binding reads
                // the combo box text, while the other three use a string value adapter.
                AddBindings(
                    viewModel.TwoWayBind(_fieldComboBox, m => m.GroupName, (t, v) =>
                    {
                        // One choice sets both names to the same string, so picking "Sales" makes
                        // GroupName and SourceFieldName both "Sales".
                        t.GroupName = v;
                        t.SourceFieldName = v;

                        // The aggregate list is rebuilt after the names change, so it reflects the
                        // model's AggregateNames and AggregateType after the change.
                        UpdatedAggregates(t);
                    }, new ComboBoxTextAdapter(_fieldComboBox)),

                    viewModel.TwoWayBind(_formatComboBox, m => m.FormatType,
                        (m, cb) => m.FormatType = cb, new ComboBoxValueAdapter<string>(_formatComboBox)),

                    viewModel.TwoWayBind(_aggregateComboBox, m => m.AggregateType,
                        (m, cb) => m.AggregateType = cb,
                        new ComboBoxValueAdapter<string>(_aggregateComboBox)),

                    viewModel.TwoWayBind(_displayComboBox, m => m.DisplayType,
                        (m, cb) => m.DisplayType = cb,
                        new ComboBoxValueAdapter<string>(_displayComboBox))
                );
            }
            else
            {
                // Only the selections are cleared here; the entries from the previous view model
                // stay in the lists.
                _aggregateComboBox.SelectedItem = null;
                _formatComboBox.SelectedItem = null;
                _displayComboBox.SelectedItem = null;
                _fieldComboBox.SelectedItem = null;
            }
        }
    }
}
