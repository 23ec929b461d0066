/*
 * Edits a single ParameterItem: its name, data type, testing value and input source, each laid out
 * as a label and control pair in a two-column table. OnSetViewModel either binds these controls to
 * an item or, when given null, blanks them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using TextBox = System.Windows.Forms.TextBox;
    internal class ParameterEditor : ViewModelEditorBase<ParameterItem>
    {
        private TextBox _nameTextBox;
        private ComboBox _dataTypeComboBox;
        private TextBox _testValueTextBox;
        private ComboBox _inputSourceComboBox;

        public ParameterEditor(DesignControlFactory ui)
            : base(ui)
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96F, 96F);

            _dataTypeComboBox = DesignControlFactory.ComboBox(false);
            _dataTypeComboBox.DisplayMember = nameof(ParameterItem.DataType);
            _dataTypeComboBox.Items.AddRange(Enum.GetNames(typeof(ReportParameterDataType)));

            _inputSourceComboBox = DesignControlFactory.ComboBox(false);
            _inputSourceComboBox.DisplayMember = "Caption";
            _inputSourceComboBox.ValueMember = nameof(ParameterItem.InputSource);
            _inputSourceComboBox.Items.AddRange(new[] {
                    new LabeledValue<string, InputSource>(DataBindingWizardResources.InputSourceProgrammatic, InputSource.Programmatic),
                    new LabeledValue<string, InputSource>(DataBindingWizardResources.InputSourceInteractive, InputSource.Interactive)
                });

            var container = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
                new Control[][] {
                    new Control[]
                    {
                        DesignControlFactory.Label(DataBindingWizardResources.NameCaption),
                        this._nameTextBox = DesignControlFactory.FocusedTextBox((Action<TextBox>)null, autoSelect:false),
                    },
                    new Control[]
                    {
                    },
                    new Control[]
                    {
                        DesignControlFactory.Label(DataBindingWizardResources.TypeCaption),
                        _dataTypeComboBox
                    },
                    new Control[]
                    {
                    },
                    new Control[]
                    {
                        DesignControlFactory.Label(DataBindingWizardResources.TestingValueCaption),
                         this._testValueTextBox = DesignControlFactory.TextBox(false),
                    },
                    new Control[]
                    {
                    },
                    new Control[]
                    {
                        DesignControlFactory.Label(DataBindingWizardResources.InputSourceCaption),
                        _inputSourceComboBox
                    },
                    new Control[]
                    {
                        null,
                        DesignControlFactory.RowGap(),
                    }
                }
            );

            container.Dock = DockStyle.Fill;

            Controls.Add(container);
            ResumeLayout(true);
        }

        protected override void OnSetViewModel(ParameterItem viewModel)
        {
            if (viewModel != null)
            {
                // The name box's background follows IsNameValid and switches to
                // InvalidBackgroundColor while the name is invalid. The four editable values are
                // bound two-way.
                AddBindings(new IDisposable[]
                {
                    viewModel.TwoWayBind(_nameTextBox, m => m.Name, (t, v) => t.Name = (string)v),
                    viewModel.Bind(m => m.IsNameValid, _nameTextBox, (c, v) => { c.BackColor = (bool)v? DesignControlFactory.ValidBackgroundColor : DesignControlFactory.InvalidBackgroundColor;}),
                    viewModel.TwoWayBind(_dataTypeComboBox, m => m.DataType, (t, v) => t.DataType = (ReportParameterDataType)v, new ComboBoxAdapter<ReportParameterDataType>(_dataTypeComboBox)),
                    viewModel.TwoWayBind(_testValueTextBox, m => m.TestingValue, (t, v) => t.TestingValue = (string)v),
                    viewModel.TwoWayBind(_inputSourceComboBox, m => m.InputSource, (t, v) => t.InputSource = (InputSource)v, new ComboBoxAdapter<InputSource>(_inputSourceComboBox)),
                });
                return;
            }
            // With no item, every control is reset to blank, and the name box to the valid color.
            this._nameTextBox.Text = string.Empty;
            this._nameTextBox.BackColor = DesignControlFactory.ValidBackgroundColor;
            this._dataTypeComboBox.SelectedItem = null;
            this._testValueTextBox.Text = string.Empty;
            this._inputSourceComboBox.SelectedItem = null;
        }
    }
}
