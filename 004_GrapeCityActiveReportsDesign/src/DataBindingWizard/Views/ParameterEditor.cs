/*
 * Edits one report parameter: its name, data type, testing value and input source.
 * InitializeComponent places label and editor pairs in a two-column table, with the labels in an
 * auto-sized column and the editors in the rest. OnSetViewModel either registers bindings through
 * the base class's AddBindings or, when given null, blanks the controls. Four of the bindings are
 * two-way. The fifth is one-way and tints the name box from IsNameValid.
 */
using System.Windows.Forms;
using BindingFactory = GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions;
using ControlBindingFactory = GrapeCity.ActiveReports.Viewer.Common.Internal.ControlsBindExtensions;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using TextBox = System.Windows.Forms.TextBox;
    internal class ParameterEditor : CollectionItemEditor<ParameterViewModel>
    {
        private TextBox _nameTextBox;
        private ComboBox _dataTypeComboBox;
        private TextBox _testValueTextBox;
        private ComboBox _inputSourceComboBox;

        public ParameterEditor(DataWizardUiFactory ui)
            : base(ui)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            _dataTypeComboBox = DataWizardUiFactory.ComboBox(false, false);
            _dataTypeComboBox.DisplayMember = "DataType";
            _dataTypeComboBox.Items.AddRange(System.Enum.GetNames(typeof(ReportParameterDataType)));
            _inputSourceComboBox = DataWizardUiFactory.ComboBox(false, false);
            _inputSourceComboBox.DisplayMember = "Caption";
            _inputSourceComboBox.ValueMember = "InputSource";
            _inputSourceComboBox.Items.AddRange(new[] {
                new { Caption = DataBindingWizardResources.InputSourceProgrammatic, InputSource = InputSource.Programmatic },
                new { Caption = DataBindingWizardResources.InputSourceInteractive, InputSource = InputSource.Interactive },
            });

            var layout = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnPercent(100),
            }, new[] {
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.NameCaption), _nameTextBox = DataWizardUiFactory.FocusedTextBox(null, false) },
                new Control[] {},
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TypeCaption), _dataTypeComboBox },
                new Control[] {},
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TestingValueCaption), _testValueTextBox = DataWizardUiFactory.TextBox(false) },
                new Control[] {},
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.InputSourceCaption), _inputSourceComboBox },
                new Control[] { null, DataWizardUiFactory.RowGap(0) },
            });

            layout.Dock = DockStyle.Fill;
            
            Controls.Add(layout);
            this.ResumeLayout(true);
        }

        protected override void OnSetViewModel(ParameterViewModel viewModel)
        {
            if (viewModel != null)
            {
                AddBindings
                (
                    ControlBindingFactory.TwoWayBind(viewModel, _nameTextBox, mv => mv.Name, (t, v) => { t.Name = v; }),
                    BindingFactory.Bind(viewModel, mv => mv.IsNameValid, _nameTextBox, (c, v) => { c.BackColor = v ? DataWizardUiFactory.ValidBackgroundColor : DataWizardUiFactory.InvalidBackgroundColor; }),
                    BindingFactory.TwoWayBind(viewModel, _dataTypeComboBox, mv => mv.DataType, (t, v) => { t.DataType = v; }, new ComboBoxAdapter<ReportParameterDataType>(_dataTypeComboBox)),
                    ControlBindingFactory.TwoWayBind(viewModel, _testValueTextBox, mv => mv.TestingValue, (t, v) => { t.TestingValue = v; }),
                    BindingFactory.TwoWayBind(viewModel, _inputSourceComboBox, mv => mv.InputSource, (t, v) => { t.InputSource = v; }, new ComboBoxAdapter<InputSource>(_inputSourceComboBox))
                );
            }
            else
            {
                // With no view model the editors are cleared, and the name box gets the valid
                // colour back so an earlier invalid tint does not stay.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DataWizardUiFactory.ValidBackgroundColor;
                _dataTypeComboBox.SelectedItem = null;
                _testValueTextBox.Text = string.Empty;
                _inputSourceComboBox.SelectedItem = null;
            }
        }
    }
}
