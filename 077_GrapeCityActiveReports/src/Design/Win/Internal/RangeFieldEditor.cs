/*
 * Edits one chart range value through start-field and end-field combo boxes and a caption text
 * box. A new model arrives through OnSetViewModel, which detaches the caption handlers, rebinds
 * the controls and attaches the handlers again. Unlike AggregateFieldEditor2, this editor
 * preselects no field and has no aggregate list. The model's IsValid flag drives the caption
 * colour, and editing or leaving the caption sets IsValid back to true.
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

    internal class RangeFieldEditor : ViewBase<ChartRangeValue>
    {
        private readonly IEnumerable<ISchemaField> _fields;
        /// <summary>
        /// Null until a model is set; BindToModel returns before binding when it is null.
        /// </summary>
        private ChartRangeValue _viewModel;
        private System.Windows.Forms.TextBox _captionSelector;
        private System.Windows.Forms.ComboBox _startFieldSelector;
        private System.Windows.Forms.ComboBox _endFieldSelector;

        public RangeFieldEditor(IEnumerable<ISchemaField> fields, ControlFactory parentView)
            : base(parentView)
        {
            _fields = fields;
            this.InitializeComponent();
        }

        /// <summary>
        /// Handlers are detached so that writing the model's caption into the text box does not set
        /// IsValid to true; finally restores exactly one subscription of each handler, even on
        /// failure.
        /// </summary>
        protected override void OnSetViewModel(ChartRangeValue value)
        {
            _captionSelector.Leave -= this.OnCaptionChanged;
            _captionSelector.TextChanged -= this.OnCaptionChanged;
            try
            {
                _viewModel = value;
                this.BindToModel();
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
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartStartFieldCaption), _startFieldSelector = ControlFactory.ComboBox(false, false) },
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartEndFieldCaption), _endFieldSelector = ControlFactory.ComboBox(false, false) },
                    new System.Windows.Forms.Control[] { ControlFactory.Label(DataBindingWizardResources.ChartCaptionCaption), _captionSelector = ControlFactory.TextBox(false) },
                    new System.Windows.Forms.Control[] { null, ControlFactory.RowGap(0) }
                });

            this.Controls.Add(layout);

            this.ResumeLayout(true);

            _captionSelector.Leave += this.OnCaptionChanged;
            _captionSelector.TextChanged += this.OnCaptionChanged;
        }

        /// <summary>
        /// For a null model the caption and both field lists are emptied and no bindings are added.
        /// </summary>
        private void BindToModel()
        {
            _captionSelector.BackColor = ControlFactory.ValidBackgroundColor;
            if (_viewModel == null)
            {
                _captionSelector.Text = null;
            }

            _startFieldSelector.DisplayMember = "Name";
            _startFieldSelector.Items.Clear();
            if (_viewModel != null)
            {
                // Both combo boxes receive their own array of the same fields, so the start and
                // end fields are chosen independently.
                _startFieldSelector.Items.AddRange(_fields.ToArray());
            }

            _endFieldSelector.DisplayMember = "Name";
            _endFieldSelector.Items.Clear();
            if (_viewModel != null)
            {
                _endFieldSelector.Items.AddRange(_fields.ToArray());
            }

            if (_viewModel == null)
                return;

            this.AddBindings(
                _viewModel.TwoWayBind(_startFieldSelector, m => m.StartField, (vm, v) => vm.StartField = v, new ComboBoxValueAdapter<ISchemaField>(_startFieldSelector)),
                _viewModel.TwoWayBind(_endFieldSelector, m => m.EndField, (vm, v) => vm.EndField = v, new ComboBoxValueAdapter<ISchemaField>(_endFieldSelector)),
                _viewModel.TwoWayBind(_captionSelector, m => m.Caption, (vm, v) => vm.Caption = v, new TextBoxAdapter(_captionSelector)),
                _viewModel.Listen(vm => vm.IsValid, vm => SetValidationError(vm.IsValid)));

            // Applies the model's current validity at once, rather than only on a later change.
            SetValidationError(_viewModel.IsValid);
        }

        /// <summary>
        /// Any caption edit or loss of focus clears a reported error, and the IsValid listener then
        /// restores the normal colour.
        /// </summary>
        private void OnCaptionChanged(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.IsValid = true;
            }
        }

        /// <summary>
        /// When invalid, the caption is highlighted and focused so that it can be corrected.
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
