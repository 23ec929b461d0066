/*
 * Builds the CSV connection page of the data binding wizard and keeps its editors in two-way sync
 * with a CsvSettingsModel. The constructor stores the model, stacks a header and three groups
 * (general, data, delimiters), then fills the combo boxes from the model's lists and registers one
 * binding per editor. The file button and parameter link write to the model instead of to
 * controls, leaving the Uri binding to show the result. The delimiters group is shown and enabled
 * only while the delimited option is checked, and the start-row box accepts only digits and
 * control keys as typed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CsvConnectionPanel : BindableControl
    {
        /// <summary>
        /// Shared width of the third column in the data and delimiters tables, so their checkboxes
        /// line up in one column.
        /// </summary>
        private const int _columnLastCheckboxWidth = 240;
        /// <summary>
        /// Kept as a field so RadioButton_CheckedChanged can toggle it; it is assigned only when
        /// InitializeComponent finishes building the stack.
        /// </summary>
        private GroupBox _delimitersGroupBox;
        private TextBox _uriTextBox;
        private TextBox _dataStartsTextBox;
        private RadioButton _delimitedRadioButton;
        private RadioButton _fixedRadioButton;
        private ComboBox _encodingComboBox;
        private ComboBox _localeComboBox;
        private CheckBox _readFieldsFromFirstRowCheckBox;
        private LinkLabel _uriParamLinkLabel;

        private ComboBox _columnDelimiterComboBox;
        private ComboBox _rowDelimiterComboBox;
        private ComboBox _textQualifierComboBox;
        private CheckBox _mergeConsecutiveColumnDelimitersCheckBox;
        private CheckBox _mergeConsecutiveRowDelimitersCheckBox;
        /// <summary>
        /// Every edit, dialog result and parameter choice goes to this model; the panel keeps no
        /// settings of its own.
        /// </summary>
        private readonly CsvSettingsModel _viewModel;

        public CsvConnectionPanel(CsvSettingsModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            // Must run before BindToModel, which fills and binds combo boxes that only exist once
            // InitializeComponent has created them.
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            Controls.Add(DesignControlFactory.VStack(
                DesignControlFactory.Header(DataBindingWizardResources.CsvConnectionTitle),
                CreateGeneralGroupBox(),
                CreateDataGroupBox(),
                _delimitersGroupBox = CreateDelimitersGroupBox()));
            ResumeLayout(true);
        }

        private GroupBox CreateGeneralGroupBox()
        {
            _uriTextBox = DesignControlFactory.FocusedTextBox(null, false);
            var selectFilePathButton = DesignControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFilePathButton.Click += selectFilePathButton_Click;
            _uriParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            _delimitedRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.CSVFileTypeDelimited);
            _fixedRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.CSVFileTypeFixed);
            _encodingComboBox = DesignControlFactory.ComboBox();
            _localeComboBox = DesignControlFactory.ComboBox();

            // Five columns: a 125-pixel label column, two 50% columns, and two auto columns for
            // the button and link; the null in the first row leaves the third cell free for the
            // file path box to span into.
            var tb = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.Column(125), DesignControlFactory.ColumnPercent(50), DesignControlFactory.ColumnPercent(50), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto(), },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FilePathLabel), _uriTextBox, null, selectFilePathButton, _uriParamLinkLabel },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FileTypeCaption), _delimitedRadioButton, _fixedRadioButton, },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FileEncodingCaption), _encodingComboBox, },
                    new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FileLocaleCaption), _localeComboBox, }
                );
            tb.SetColumnSpan(_uriTextBox, 2);
            // The fixed option spans columns two to four, so the two file type options sit side by
            // side in the 50% columns.
            tb.SetColumnSpan(_fixedRadioButton, 3);
            tb.SetColumnSpan(_encodingComboBox, 2);
            tb.SetColumnSpan(_localeComboBox, 2);
            // Both options share one handler, and it reads only the delimited option, so the
            // result is the same whichever button raised the event.
            _delimitedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            _fixedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            _uriParamLinkLabel.Click += selectFilePathParameter_Click;
            return DesignControlFactory.Group(DataBindingWizardResources.CSVGeneralGroupName, tb);
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Returns early if the event fires before the delimiters group or the delimited option
            // has been assigned.
            if (_delimitersGroupBox == null || _delimitedRadioButton == null)
                return;
            // Visible and Enabled follow the same flag; choosing Fixed hides and disables all
            // delimiter settings at once.
            _delimitersGroupBox.Visible = _delimitedRadioButton.Checked;
            _delimitersGroupBox.Enabled = _delimitedRadioButton.Checked;
        }

        private GroupBox CreateDataGroupBox()
        {
            var dataStartsAtRowLabel = DesignControlFactory.Label(DataBindingWizardResources.CSVDataStartsAtRowCaption);
            _dataStartsTextBox = DesignControlFactory.TextBox(t =>
            {
                t.Dock = DockStyle.Fill;
                t.TextAlign = HorizontalAlignment.Right;
            });
            _dataStartsTextBox.KeyPress += DataStartsTextBox_KeyPress;
            _readFieldsFromFirstRowCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVReadFieldNamesFromTheFirstRow);
            // Three columns: labels, a stretching text box, and the fixed-width checkbox column
            // shared with the delimiters group.
            var tb = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.Column(125), DesignControlFactory.ColumnPercent(100), DesignControlFactory.Column(_columnLastCheckboxWidth) },
                    new Control[] { dataStartsAtRowLabel, _dataStartsTextBox, _readFieldsFromFirstRowCheckBox });
            return DesignControlFactory.Group(DataBindingWizardResources.CSVDataGroupName, tb);
        }

        private void DataStartsTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Letters, signs and punctuation are swallowed; digits and control characters such as
            // Backspace pass through, so typing "1a2" leaves "12".
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        private GroupBox CreateDelimitersGroupBox()
        {
            var columnDelimiterLabel = DesignControlFactory.Label(DataBindingWizardResources.CSVColumnDelimiterCaption);
            _columnDelimiterComboBox = DesignControlFactory.ComboBox(false);
            _mergeConsecutiveColumnDelimitersCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeColumnsSeparatorsCaption);
            var rowDelimiterLabel = DesignControlFactory.Label(DataBindingWizardResources.CSVRowDelimiterCaption);
            _rowDelimiterComboBox = DesignControlFactory.ComboBox(false);
            _mergeConsecutiveRowDelimitersCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeRowSeparatorsCaption);
            var textQualifierLabel = DesignControlFactory.Label(DataBindingWizardResources.CSVTextQualifierCaption);
            _textQualifierComboBox = DesignControlFactory.ComboBox(false);
            // The text qualifier row has no merge checkbox, so its third cell stays empty.
            var tb = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.Column(125), DesignControlFactory.ColumnPercent(100), DesignControlFactory.Column(_columnLastCheckboxWidth) },
                new Control[] { columnDelimiterLabel, _columnDelimiterComboBox, _mergeConsecutiveColumnDelimitersCheckBox },
                new Control[] { rowDelimiterLabel, _rowDelimiterComboBox, _mergeConsecutiveRowDelimitersCheckBox },
                new Control[] { textQualifierLabel, _textQualifierComboBox });
            return DesignControlFactory.Group(DataBindingWizardResources.CSVDelimitersGroupName, tb);
        }

        private void selectFilePathParameter_Click(object sender, EventArgs e)
        {
            // The model decides how a parameter is chosen and applied to the path.
            _viewModel.SelectFilePathParameter();
        }

        private void selectFilePathButton_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once it closes, whatever the result.
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = DataBindingWizardResources.CSVOpenFileDialogTitle;
                dialog.Filter = DataBindingWizardResources.CSVOpenFileDialogFilter;
                // Only OK writes the chosen path to the model; cancelling leaves Uri unchanged.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    _viewModel.Uri = dialog.FileName;
            }
        }

        private string ConvertUIntToString(uint value)
        {
            // Formats the start row for display, e.g. 5 becomes "5".
            return Convert.ToString(value);
        }

        public void BindToModel()
        {
            // Drops any earlier bindings so a repeated call does not register each binding twice.
            ClearBindings();
            _localeComboBox.Items.AddRange(_viewModel.Locales);
            // Locales are shown by their English name and encodings by DisplayName, while the
            // items themselves stay CultureInfo and EncodingInfo objects for the value adapters.
            _localeComboBox.DisplayMember = "EnglishName";
            _encodingComboBox.Items.AddRange(_viewModel.Encodings);
            _encodingComboBox.DisplayMember = "DisplayName";
            // The delimiter and qualifier lists are filled before AddBindings, so each value
            // adapter has items to match when the bindings are registered.
            _textQualifierComboBox.Items.AddRange(_viewModel.GetTextQualifiers());
            _rowDelimiterComboBox.Items.AddRange(_viewModel.GetRowDelimiters());
            _columnDelimiterComboBox.Items.AddRange(_viewModel.GetColumnDelimiters());
            // Each binding pairs a model getter, a setter and a control adapter; the start-row
            // binding shows the uint as text and turns typed text back into a row number through
            // GetValidStartRowValue, while the radio, checkbox and combo adapters map Checked
            // state and selected items onto the matching model properties.
            AddBindings(
                _viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (t, v) => t.Uri = v, new TextBoxAdapter(_uriTextBox, true)),
                _viewModel.TwoWayBind(_dataStartsTextBox, m => m.DataStartsRow, (t, v) => t.DataStartsRow = v, new DataBindingWizard.Views.TextBoxConverterAdapter<uint>(_dataStartsTextBox,
                    arg => ConvertUIntToString(arg),
                    arg => _viewModel.GetValidStartRowValue(arg),
                    true)), 
                _viewModel.TwoWayBind(_mergeConsecutiveColumnDelimitersCheckBox, m => m.MergeConsecutiveColumnDelimiters, (m, c) => m.MergeConsecutiveColumnDelimiters = c,
                    new CheckBoxAdapter(_mergeConsecutiveColumnDelimitersCheckBox)),
                _viewModel.TwoWayBind(_mergeConsecutiveRowDelimitersCheckBox, m => m.MergeConsecutiveRowDelimiters, (m, c) => m.MergeConsecutiveRowDelimiters = c,
                    new CheckBoxAdapter(_mergeConsecutiveRowDelimitersCheckBox)),
                _viewModel.TwoWayBind(_readFieldsFromFirstRowCheckBox, m => m.ReadFieldsFromFirstRow, (m, c) => m.ReadFieldsFromFirstRow = c,
                    new CheckBoxAdapter(_readFieldsFromFirstRowCheckBox)),
                _viewModel.TwoWayBind(_delimitedRadioButton, m => m.Delimited, (m, rb) => m.Delimited = rb,
                    new RadioButtonAdapter(_delimitedRadioButton)),
                _viewModel.TwoWayBind(_fixedRadioButton, m => m.Fixed, (m, rb) => m.Fixed = rb,
                    new RadioButtonAdapter(_fixedRadioButton)),
                _viewModel.TwoWayBind(_encodingComboBox, m => m.Encoding, (m, cb) => m.Encoding = cb, new ComboBoxValueAdapter<System.Text.EncodingInfo>(_encodingComboBox)),
                _viewModel.TwoWayBind(_localeComboBox, m => m.Locale, (m, cb) => m.Locale = cb, new ComboBoxValueAdapter<System.Globalization.CultureInfo>(_localeComboBox)),
                _viewModel.TwoWayBind(_columnDelimiterComboBox, m => m.ColumnDelimiter, (m, cb) => m.ColumnDelimiter = cb, new ComboBoxValueAdapter<string>(_columnDelimiterComboBox)),
                _viewModel.TwoWayBind(_rowDelimiterComboBox, m => m.RowDelimiter, (m, cb) => m.RowDelimiter = cb, new ComboBoxValueAdapter<string>(_rowDelimiterComboBox)),
                _viewModel.TwoWayBind(_textQualifierComboBox, m => m.TextQualifier, (m, cb) => m.TextQualifier = cb, new ComboBoxValueAdapter<string>(_textQualifierComboBox))
            );
        }
    }
}
