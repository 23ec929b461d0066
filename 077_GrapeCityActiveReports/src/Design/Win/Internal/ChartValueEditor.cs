/*
 * Edits one gauge range value through three drop-down lists, for its field, aggregate and color,
 * laid out as label-and-list rows. Setting the view model refills each list from the model and the
 * field source, then binds each list two ways to the matching model property. Picking a field
 * rebuilds the aggregate list, because the aggregates on offer are read from the model after the
 * field changes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartValueEditor : ViewBase<GaugeRangeValue>
    {
        private readonly IEnumerable<ISchemaField> _fields;
        private GaugeRangeValue _viewModel;
        private ComboBox _aggregateSelector;
        private ComboBox _fieldSelector;
        private ComboBox _colorSelector;

        public ChartValueEditor(IEnumerable<ISchemaField> fieldsSource, ControlFactory control)
            : base(control)
        {
            this._fields = fieldsSource;
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs each time a view model is assigned. A null model leaves the lists empty and
        /// unbound.
        /// </summary>
        protected override void OnSetViewModel(GaugeRangeValue value)
        {
            _viewModel = value;
            BindToModel();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var tableLayoutPanel = ControlFactory.TableLayoutEditors(
                new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
                new Control[][]
                {
                    // first row
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.ChartFieldCaption),
                        _fieldSelector = ControlFactory.ComboBox(false, false),
                    },

                    // second row
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.ChartAggregateCaption),
                        _aggregateSelector = ControlFactory.ComboBox(false, false),
                    },

                    // third row
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.ChartColorCaption),
                        _colorSelector = ControlFactory.ComboBox(false, false),
                    },

                    new Control[]
                    {
                        null,
                        ControlFactory.RowGap(0),
                    }
                });

            Controls.Add(tableLayoutPanel);
            ResumeLayout(true);
        }

        /// <summary>
        /// Clearing first means the list never keeps entries from an earlier field. With no model
        /// it stays empty.
        /// </summary>
        void UpdateAggregations()
        {
            _aggregateSelector.Items.Clear();
            if (_viewModel != null)
            {
                _aggregateSelector.Items.AddRange(_viewModel.GetAggregations().Cast<Object>().ToArray());
            }
        }

        private void BindToModel()
        {
            // The list shows each field by its Name property, but the items stay ISchemaField
            // objects, which the adapter below reads back.
            _fieldSelector.DisplayMember = nameof(ISchemaField.Name);
            _fieldSelector.Items.Clear();
            if (_viewModel != null)
                _fieldSelector.Items.AddRange(_fields.ToArray());

            if (_fieldSelector.Items.Count > 0)
            {
                _fieldSelector.SelectedIndex = 0;
            }

            _colorSelector.Items.Clear();
            if (_viewModel != null)
                _colorSelector.Items.AddRange(_viewModel.GetColorList());

            UpdateAggregations();

            // The lists are cleared even for a null model, but no bindings are made without one.
            if (_viewModel == null)
                return;

            AddBindings(
                _viewModel.TwoWayBind(
                _fieldSelector,
                m => m.Field,
                (m, f) =>
                {
                    m.Field = f;
                    UpdateAggregations();
                    // Refilling the aggregate list drops its selection, so the model's current
                    // aggregate is selected again by value.
                    _aggregateSelector.SelectedItem = _viewModel.Aggregate;
                },
                new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)),

                _viewModel.TwoWayBind(
                _aggregateSelector,
                m => m.Aggregate,
                (m, v) => m.Aggregate = v,
                new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),

                _viewModel.TwoWayBind(
                _colorSelector,
                m => m.Color,
                (m, v) => m.Color = v,
                new ComboBoxValueAdapter<string>(_colorSelector))
                );
        }
    }
}
