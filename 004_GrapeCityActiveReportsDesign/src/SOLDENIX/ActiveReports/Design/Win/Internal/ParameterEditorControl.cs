/*
 * Edits a single ParameterItem in a two-column table with four rows: name, data type, testing
 * value and input source. Setting a model two-way binds each control to its property, and the name
 * box background shows IsNameValid. A null model resets the controls instead.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using TextBox = global::System.Windows.Forms.TextBox;
    internal class ParameterEditorControl : ViewModelEditorBase<ParameterItem>
    {
        TextBox _nameTextBox;
        ComboBox _dataTypeComboBox;
        TextBox _testValueTextBox;
        ComboBox _inputSourceComboBox;

        public ParameterEditorControl(BindingContext ui) : base(ui)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The data type combo lists the enum names as strings, and the input source combo holds
        /// caption/value pairs. ComboBoxAdapter converts between these items and the typed
        /// properties during binding.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96);

            _dataTypeComboBox = Ui.ComboBox(false);

            _dataTypeComboBox.DisplayMember = "DataType";
            _dataTypeComboBox.Items.AddRange(Enum.GetNames(typeof(ReportParameterDataType)));

            _inputSourceComboBox = Ui.ComboBox(false);
            _inputSourceComboBox.DisplayMember = "Caption";
            _inputSourceComboBox.ValueMember = "InputSource";
            _inputSourceComboBox.Items.AddRange(new[]
            {
                new CaptionValuePair<string, InputSource>(DataBindingWizardResources.InputSourceProgrammatic, InputSource.Programmatic),
                new CaptionValuePair<string, InputSource>(DataBindingWizardResources.InputSourceInteractive, InputSource.Interactive),
            });

            var layout = Ui.TableLayoutEditors(
                new[]
                {
                    Ui.ColumnAuto(),
                    Ui.ColumnPercent(100),
                },
                new Control[][]
                {
                    new Control[] { Ui.Label(DataBindingWizardResources.NameCaption), _nameTextBox = Ui.FocusedTextBox(null, false) },
                    new Control[] { },
                    new Control[] { Ui.Label(DataBindingWizardResources.TypeCaption), _dataTypeComboBox },
                    new Control[] { },
                    new Control[] { Ui.Label(DataBindingWizardResources.TestingValueCaption), _testValueTextBox = Ui.TextBox(false) },
                    new Control[] { },
                    new Control[] { Ui.Label(DataBindingWizardResources.InputSourceCaption), _inputSourceComboBox },
                    new Control[] { null, Ui.RowGap() },
                }
            );
            layout.Dock = DockStyle.Fill;

            Controls.Add(layout);

            ResumeLayout(true);
        }

        protected override void OnSetViewModel(ParameterItem model)
        {
            if (model != null)
            {
                // AddBindings keeps the returned handles, so they can be released later.
                AddBindings(
                    model.TwoWayBind(_nameTextBox, m => m.Name, (m, v) => m.Name = v),
                    model.Bind(m => m.IsNameValid, _nameTextBox, (r, v) => r.BackColor = v ? Ui.ValidBackgroundColor : Ui.InvalidBackgroundColor),
                    model.TwoWayBind(_dataTypeComboBox, m => m.DataType, (m, v) => m.DataType = v, new ComboBoxAdapter<ReportParameterDataType>(_dataTypeComboBox)),
                    model.TwoWayBind(_testValueTextBox, m => m.TestingValue, (m, v) => m.TestingValue = v),
                    model.TwoWayBind(_inputSourceComboBox, m => m.InputSource, (m, v) => m.InputSource = v, new ComboBoxAdapter<InputSource>(_inputSourceComboBox))
                );
            }
            else
            {
                _nameTextBox.Text = string.Empty;
                // Resetting the colour stops an earlier invalid-name highlight from staying on the
                // empty box.
                _nameTextBox.BackColor = Ui.ValidBackgroundColor;
                _dataTypeComboBox.SelectedItem = null;
                _testValueTextBox.Text = string.Empty;
                _inputSourceComboBox.SelectedItem = null;
            }
        }
    }
}
