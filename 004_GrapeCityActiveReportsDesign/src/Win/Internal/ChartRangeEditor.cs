/*
 * Edits a chart value that spans two fields, with start-field and end-field combo boxes and a
 * caption text box, each two-way bound to a FieldRangeViewModel. It follows the same cycle as
 * ChartFieldEditor: assigning a model detaches the caption handlers, refills both field lists from
 * the same schema fields, binds, and then reattaches the handlers. Any caption edit or loss of
 * focus resets IsValid to true, and an invalid model colors the caption and focuses it. There is
 * no aggregate selector, and neither field list gets a default selection before binding.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Design.DataBindingWizard;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Design.DdrDesigner.Services.Infrastructure.ReportData;
    using Viewer.Common.Internal;
    using GrapeCity.Viewer.Common.Model;

    internal class ChartRangeEditor : ViewModelEditorBase<FieldRangeViewModel>
    {
        private readonly IEnumerable<ISchemaField> _fields;
        private FieldRangeViewModel _viewModel;
        private TextBox _captionSelector;
        private ComboBox _startFieldSelector;
        private ComboBox _endFieldSelector;

        public ChartRangeEditor(IEnumerable<ISchemaField> fields, DesignControlFactory ui) : base(ui)
        {
            _fields = fields;
            InitializeComponent();
        }

        #region Overrides of ViewModelEditorBase<FieldRangeViewModel>

        /// <summary>
        /// Handlers are detached while the model changes so that binding text into the caption does
        /// not set IsValid; the finally block restores them even if binding throws.
        /// </summary>
        protected override void OnSetViewModel(FieldRangeViewModel viewModel)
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
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartStartFieldCaption), _startFieldSelector = DesignControlFactory.ComboBox(false, false) },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartEndFieldCaption), _endFieldSelector = DesignControlFactory.ComboBox(false, false) }, 
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartCaptionCaption), _captionSelector = DesignControlFactory.TextBox(false) },
                    new Control[] { null, DesignControlFactory.RowGap(0) }
                });

            Controls.Add(tableLayoutPanelEditors);
            ResumeLayout(true);

            _captionSelector.Leave += OnCaptionChanged;
            _captionSelector.TextChanged += OnCaptionChanged;
        }


        private void BindToModel()
        {
            //Reset textbox background color to Valid
            _captionSelector.BackColor = DesignControlFactory.ValidBackgroundColor;

            // A null model blanks the caption, empties both field lists and returns below before
            // any binding is made.
            if (_viewModel == null)
            {
                _captionSelector.Text = null;
            }

            // Both combo boxes get separate copies of the same field sequence, so start and end
            // can be chosen independently, and each item is shown by its Name.
            _startFieldSelector.DisplayMember = "Name";
            _startFieldSelector.Items.Clear();
            if (_viewModel != null)
            {
                _startFieldSelector.Items.AddRange(_fields.ToArray());
            }

            _endFieldSelector.DisplayMember = "Name";
            _endFieldSelector.Items.Clear();
            if (_viewModel != null)
            {
                _endFieldSelector.Items.AddRange(_fields.ToArray());
            }

            if (_viewModel == null)
            {
                return;
            }

            // Start and end fields are set on the model independently; nothing in this editor
            // checks their relation to each other.
            AddBindings(
                _viewModel.TwoWayBind(_startFieldSelector,
                    m => m.StartField,
                    (t, field) =>
                    {
                        t.StartField = field;
                    },
                    new ComboBoxValueAdapter<ISchemaField>(_startFieldSelector)),

                _viewModel.TwoWayBind(_endFieldSelector,
                    m => m.EndField,
                    (t, v) =>
                    {
                        t.EndField = v;
                    },
                    new ComboBoxValueAdapter<ISchemaField>(_endFieldSelector)),

                _viewModel.TwoWayBind(_captionSelector,
                    m => m.Caption,
                    (t, text) => t.Caption = text,
                    new TextBoxAdapter(_captionSelector)),

                _viewModel.Listen(
                    vm => vm.IsValid,
                    vm => SetValidationError(vm.IsValid)));

            // Paints the caption for the current validity right after the bindings are added.
            SetValidationError(_viewModel.IsValid);
        }

        /// <summary>
        /// Shared by TextChanged and Leave, so any caption edit or focus loss marks the model valid
        /// again.
        /// </summary>
        private void OnCaptionChanged(object sender, EventArgs eventArgs)
        {
            if (_viewModel != null)
            {
                _viewModel.IsValid = true;
            }
        }

        /// <summary>
        /// An invalid state also takes focus, which puts the user straight into the caption box.
        /// </summary>
        private void SetValidationError(bool isValid)
        {
            if (isValid)
            {
                _captionSelector.BackColor = DesignControlFactory.ValidBackgroundColor;
            }
            else
            {
                _captionSelector.BackColor = DesignControlFactory.InvalidBackgroundColor;
                _captionSelector.Focus();
            }
        }
    }
}
