/*
 * Edits one chart value item with three controls, each two-way bound to a ChartValueViewModel: a
 * field combo box, an aggregate combo box and a caption text box. When a view model is assigned,
 * OnSetViewModel detaches the caption handlers, rebuilds the lists and bindings through
 * BindToModel, and then reattaches the handlers, so filling the text box during binding does not
 * reset IsValid. Choosing a field refills the aggregate list and the caption's read-only state
 * from the model. Typing in or leaving the caption sets IsValid back to true, while an invalid
 * model turns the caption to the invalid color and focuses it.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Design.DataBindingWizard;
    using Design.DataBindingWizard.ViewModels.DataRegion.Chart;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Design.DdrDesigner.Services.Infrastructure.ReportData;
    using Viewer.Common.Internal;
    using GrapeCity.Viewer.Common.Model;

    internal class ChartFieldEditor : ViewModelEditorBase<ChartValueViewModel>
    {
        private readonly IEnumerable<ISchemaField> _fields;
        private ChartValueViewModel _viewModel;
        private ComboBox _aggregateSelector;
        private TextBox _captionSelector;
        private ComboBox _fieldSelector;

        public ChartFieldEditor(IEnumerable<ISchemaField> fields, DesignControlFactory ui) : base(ui)
        {
            _fields = fields;
            InitializeComponent();
        }

        #region Overrides of ViewModelEditorBase<ChartValueViewModel>

        /// <summary>
        /// The finally block reattaches both caption handlers even if binding throws, so the text
        /// box is never left without them.
        /// </summary>
        protected override void OnSetViewModel(ChartValueViewModel viewModel)
        {
            _captionSelector.Leave -= OnCaptionChanged;
            _captionSelector.TextChanged -= OnCaptionChanged;
            try
            {
                _viewModel = viewModel;
                BindToModel();
            }
            finally
            {
                _captionSelector.Leave += OnCaptionChanged;
                _captionSelector.TextChanged += OnCaptionChanged;
            }
        }

        #endregion

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var tableLayoutPanelEditors = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
                new[]
                {
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartFieldCaption), _fieldSelector = DesignControlFactory.ComboBox(false, false) },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartAggregateCaption), _aggregateSelector = DesignControlFactory.ComboBox(false, false)},
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartCaptionCaption), _captionSelector = DesignControlFactory.TextBox(false) },
                    new Control[] { null, DesignControlFactory.RowGap(0) }
                });

            Controls.Add(tableLayoutPanelEditors);
            ResumeLayout(true);

            _captionSelector.Leave += OnCaptionChanged;
            _captionSelector.TextChanged += OnCaptionChanged;
        }

        private void UpdateLayout()
        {
            // The null check covers only the combo box; _viewModel is dereferenced unchecked,
            // which holds because BindToModel reaches this call only after returning early on a
            // null model.
            if (_aggregateSelector != null)
            {
                _aggregateSelector.Enabled = _viewModel.AllowedAggregation;
            }
        }

        private void UpdateAggregations()
        {
            // Clearing first means a null model leaves the list empty instead of keeping the
            // previous model's aggregates.
            _aggregateSelector.Items.Clear();
            if (_viewModel != null)
            {
                _aggregateSelector.Items.AddRange(_viewModel.GetAggregations().Cast<object>().ToArray());
            }
        }

        private void UpdateCaptionReadOnlyState()
        {
            _captionSelector.ReadOnly = _viewModel.IsReadOnlyCaption;
        }

        private void BindToModel()
        {
            //Reset textbox background color to Valid
            _captionSelector.BackColor = DesignControlFactory.ValidBackgroundColor;

            // A null model blanks the caption, leaves both combo lists empty below, and returns
            // before any binding is added.
            if (_viewModel == null)
            {
                _captionSelector.Text = null;
            }

            _fieldSelector.DisplayMember = "Name";
            _fieldSelector.Items.Clear();
            if (_viewModel != null)
            {
                _fieldSelector.Items.AddRange(_fields.ToArray());
            }
            // The first field becomes the default selection before binding; with no fields,
            // nothing is selected.
            if (_fieldSelector.Items.Count > 0)
            {
                _fieldSelector.SelectedIndex = 0;
            }

            UpdateAggregations();

            if (_viewModel == null)
            {
                return;
            }

            UpdateLayout();
            UpdateCaptionReadOnlyState();

            // Each TwoWayBind pairs a model getter, a setter and an adapter for the control, and
            // AddBindings keeps them with the editor.
            AddBindings(
                _viewModel.TwoWayBind(_fieldSelector,
                    m => m.Field,
                    (t, field) =>
                    {
                        t.Field = field;
                        // Aggregations depend on the chosen field, so the list is rebuilt first
                        // and the model's Aggregate is reselected afterwards, because clearing the
                        // items drops the previous selection.
                        UpdateAggregations();
                        UpdateCaptionReadOnlyState();
                        _aggregateSelector.SelectedItem = _viewModel.Aggregate;
                    },
                    new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)),

                _viewModel.TwoWayBind(_aggregateSelector,
                    m => m.Aggregate,
                    (t, v) => t.Aggregate = v,
                    new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),

                _viewModel.TwoWayBind(_captionSelector,
                    m => m.Caption,
                    (t, text) => t.Caption = text,
                    new TextBoxAdapter(_captionSelector)),

                _viewModel.Listen(
                    vm => vm.IsValid,
                    vm => SetValidationError(vm.IsValid)));

            // Applies the model's current validity as soon as binding is in place.
            SetValidationError(_viewModel.IsValid);
        }

        /// <summary>
        /// Handles both TextChanged and Leave: any caption edit clears an invalid state, and the
        /// IsValid listener then restores the valid background.
        /// </summary>
        private void OnCaptionChanged(object sender, EventArgs eventArgs)
        {
            if (_viewModel != null)
            {
                _viewModel.IsValid = true;
            }
        }

        private void SetValidationError(bool isValid)
        {
            if (isValid)
            {
                _captionSelector.BackColor = DesignControlFactory.ValidBackgroundColor;
            }
            else
            {
                _captionSelector.BackColor = DesignControlFactory.InvalidBackgroundColor;
                // Moves the user to the caption that needs correcting.
                _captionSelector.Focus();
            }
        }
    }
}
