/*
 * Builds the editor for one report parameter as label and editor rows, then ties those editors to
 * a ParameterItem view model. The constructor creates and lays out the controls once.
 * OnSetViewModel either binds them to the given model or, for null, resets them to a blank state.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// View of Parameter Properties editor.
    /// </summary>
    internal partial class ReportParameterPanel : ViewModelHostBase<ParameterItem>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ReportParameterPanel(ControlFactory parent)
            : base(parent)
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Fills the type list with the ReportParameterDataType enum names and the input source
        /// list with captioned values. It arranges both lists in a two-column table with an
        /// auto-sized label column and an editor column taking the remaining width. Empty rows act
        /// as gaps.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            this._dataTypeComboBox = ControlFactory.ComboBox(false, false);
            this._dataTypeComboBox.DisplayMember = nameof(ParameterItem.DataType);
            _dataTypeComboBox.Items.AddRange(System.Enum.GetNames(typeof(ReportParameterDataType)));

            this._inputSourceComboBox = ControlFactory.ComboBox(false, false);
            this._inputSourceComboBox.DisplayMember = "Caption";
            this._inputSourceComboBox.ValueMember = "InputSource";
            this._inputSourceComboBox.Items.AddRange(new[] {
                new CaptionedValue<string, InputSource>(DataBindingWizardResources.InputSourceProgrammatic, InputSource.Programmatic),
                new CaptionedValue<string, InputSource>(DataBindingWizardResources.InputSourceInteractive, InputSource.Interactive)
            });

            var formLayout = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
                new[] {
                new Control[] { ControlFactory.Label(DataBindingWizardResources.NameCaption), this._nameTextBox = ControlFactory.FocusedTextBox(null, false) },
                new Control[0/*gap*/],
                new Control[] { ControlFactory.Label(DataBindingWizardResources.TypeCaption), this._dataTypeComboBox },
                new Control[0/*gap*/],
                new Control[] { ControlFactory.Label(DataBindingWizardResources.TestingValueCaption), this._testValueTextBox = ControlFactory.TextBox(false) },
                new Control[0/*gap*/],
                new Control[] { ControlFactory.Label(DataBindingWizardResources.InputSourceCaption), this._inputSourceComboBox },
                new Control[] { null/*no label*/, ControlFactory.RowGap(0) }
                });
            formLayout.Dock = DockStyle.Fill;
            this.Controls.Add(formLayout);

            this.ResumeLayout(true);
        }

        /// <summary>
        /// Set up connection between VM and View.
        /// </summary>
        protected override void OnSetViewModel(ParameterItem viewModel)
        {
            if (viewModel != null)
            {
                // Name, type, testing value and input source are bound both ways. IsNameValid only
                // drives the name box background. The combo boxes go through ComboBoxAdapter,
                // typed by the value each list holds.
                this.AddBindings(
                    viewModel.TwoWayBind(
                        this._nameTextBox,
                        m => m.Name,
                        (m, v) => m.Name = v
                    ),
                    viewModel.Bind(
                        m => m.IsNameValid,
                        this._nameTextBox,
                        (n, v) => n.BackColor = v ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor
                    ),
                    viewModel.TwoWayBind(
                        this._dataTypeComboBox,
                        m => m.DataType,
                        (m, v) => m.DataType = v,
                        new ComboBoxAdapter<ReportParameterDataType>(this._dataTypeComboBox)
                    ),
                    viewModel.TwoWayBind(
                        this._testValueTextBox,
                        m => m.TestingValue,
                        (m, v) => m.TestingValue = v
                    ),
                    viewModel.TwoWayBind(
                        this._inputSourceComboBox,
                        m => m.InputSource,
                        (m, v) => m.InputSource = v,
                        new ComboBoxAdapter<InputSource>(this._inputSourceComboBox)
                    )
                );
            }
            else
            {
                // Without a model the editors are blanked. The name background is set back to the
                // valid color so an earlier invalid-name color does not stay.
                this._nameTextBox.Text = string.Empty;
                this._dataTypeComboBox.SelectedItem = null;
                this._nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
                this._testValueTextBox.Text = string.Empty;
                this._inputSourceComboBox.SelectedItem = null;
            }
        }
    }
}
