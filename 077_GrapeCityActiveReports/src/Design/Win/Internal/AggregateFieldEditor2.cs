/*
 * Edits one chart value through a field combo box, an aggregate combo box and a caption text box,
 * laid out as labelled rows in a two-column table. When the base class supplies a view model,
 * OnSetViewModel detaches the caption handlers, BindToModel refills the lists and binds every
 * control to the model, and then the handlers are attached again. Picking a field refreshes the
 * aggregate list, the aggregate selection and the caption read-only state from the model. The
 * model's IsValid flag drives the caption colour, and editing or leaving the caption sets IsValid
 * back to true.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
    using GrapeCity.ActiveReports.Viewer.Common.Internal;
    using GrapeCity.Viewer.Common.Model;

    /// <summary>
    /// Provides a view for editing a chart field value.
    /// </summary>
    internal class AggregateFieldEditor2 : ViewBase<ChartFieldValue>
    {
        /// <summary>
        /// Field list shared by every model this editor shows; it is enumerated again on each
        /// rebind to fill the field combo box.
        /// </summary>
        private readonly IEnumerable<ISchemaField> _fields;
        /// <summary>
        /// Null until a model is set, or after a null one is set; helpers that read it without a
        /// check are reached only after BindToModel has returned early for null.
        /// </summary>
        private ChartFieldValue _viewModel;
        private System.Windows.Forms.ComboBox _aggregateSelector;
        private System.Windows.Forms.TextBox _captionSelector;
        private System.Windows.Forms.ComboBox _fieldSelector;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFieldEditor2"/> class.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="parentView">The parent view.</param>
        public AggregateFieldEditor2(IEnumerable<ISchemaField> fields, ControlFactory parentView)
            : base(parentView)
        {
            _fields = fields;
            this.InitializeComponent();
        }

        /// <summary>
        /// Caption handlers are removed while rebinding because writing the model's caption into
        /// the text box would otherwise run OnCaptionChanged and set IsValid to true. The finally
        /// block re-adds them even if binding throws, so each handler stays subscribed exactly
        /// once.
        /// </summary>
        protected override void OnSetViewModel(ChartFieldValue value)
        {
            _captionSelector.Leave -= this.OnCaptionChanged;
            _captionSelector.TextChanged -= this.OnCaptionChanged;
            try
            {
                _viewModel = value;
                BindToModel();
            }
            finally
            {
                _captionSelector.Leave += this.OnCaptionChanged;
                _captionSelector.TextChanged += this.OnCaptionChanged;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.Margin = System.Windows.Forms.Padding.Empty;
            this.Padding = System.Windows.Forms.Padding.Empty;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            System.Windows.Forms.TableLayoutPanel layout = ControlFactory.TableLayoutEditors(
                new System.Windows.Forms.ColumnStyle[]
                {
                    ControlFactory.ColumnAuto(),
                    ControlFactory.ColumnPercent(100)
                },
                new System.Windows.Forms.Control[][]
                {
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartFieldCaption), _fieldSelector = ControlFactory.ComboBox(false, false) },
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartAggregateCaption), _aggregateSelector = ControlFactory.ComboBox(false, false) },
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartCaptionCaption), _captionSelector = ControlFactory.TextBox(false) },
                    new System.Windows.Forms.Control[] { null, ControlFactory.RowGap(0) }
                });

            this.Controls.Add(layout);

            this.ResumeLayout(true);

            _captionSelector.Leave += this.OnCaptionChanged;
            _captionSelector.TextChanged += this.OnCaptionChanged;
        }

        /// <summary>
        /// Disables the aggregate list when the model does not allow aggregation; it assumes a
        /// non-null model.
        /// </summary>
        private void UpdateLayout()
        {
            if (_aggregateSelector != null)
            {
                _aggregateSelector.Enabled = _viewModel.AllowedAggregation;
            }
        }

        /// <summary>
        /// The list is cleared first, so without a model it stays empty; it is rebuilt after every
        /// field change because the allowed aggregations come from the model.
        /// </summary>
        private void UpdateAggregations()
        {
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

        /// <summary>
        /// For a null model this empties the caption and the field list, leaves the aggregate list
        /// empty and returns before any binding is added.
        /// </summary>
        private void BindToModel()
        {
            _captionSelector.BackColor = ControlFactory.ValidBackgroundColor;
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
            // The first field is selected before this call adds its bindings.
            if (_fieldSelector.Items.Count > 0)
            {
                _fieldSelector.SelectedIndex = 0;
            }

            UpdateAggregations();
            if (_viewModel == null)
                return;

            UpdateLayout();
            UpdateCaptionReadOnlyState();

            // Field setter order: store the field, rebuild the aggregations, refresh the caption
            // state, then reselect the model's aggregate, because clearing the items also cleared
            // the old selection.
            this.AddBindings(
                _viewModel.TwoWayBind(_fieldSelector, m => m.Field, (vm, v) =>
                {
                    vm.Field = v;
                    this.UpdateAggregations();
                    UpdateCaptionReadOnlyState();
                    _aggregateSelector.SelectedItem = _viewModel.Aggregate;
                },
                new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)),
                _viewModel.TwoWayBind(_aggregateSelector, m => m.Aggregate, (vm, v) => vm.Aggregate = v, new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),
                _viewModel.TwoWayBind(_captionSelector, m => m.Caption, (vm, v) => vm.Caption = v, new TextBoxAdapter(_captionSelector)),
                _viewModel.Listen(vm => vm.IsValid, vm => SetValidationError(vm.IsValid)));

            // Applies the current validity now, without waiting for the listener to report a
            // change.
            SetValidationError(_viewModel.IsValid);
        }

        private void OnCaptionChanged(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.IsValid = true;
            }
        }

        /// <summary>
        /// An invalid state also moves focus to the caption so that it can be corrected.
        /// </summary>
        private void SetValidationError(bool isValid)
        {
            if (isValid)
            {
                _captionSelector.BackColor = ControlFactory.ValidBackgroundColor;
            }
            else
            {
                _captionSelector.BackColor = ControlFactory.InvalidBackgroundColor;
                _captionSelector.Focus();
            }
        }
    }
}
