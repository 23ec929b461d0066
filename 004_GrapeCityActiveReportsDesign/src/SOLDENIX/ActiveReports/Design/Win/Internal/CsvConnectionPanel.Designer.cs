using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class CsvConnectionPanel : BindingPanelBase
    {
        public CsvConnectionPanel(CsvConnectionViewModel vm, BindingContext host)
            : base(host)
        {
            _viewModel = vm;
            InitializeComponent();
            BindToModel();
        }

        #region controls initialization code

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            
            Controls.Add(
                Ui.VStack(
                    Ui.Header(DataBindingWizardResources.CsvConnectionTitle),
                    CreateGeneralGroupBox(),
                    CreateDataGroupBox(),
                    _delimitersGroupBox = CreateDelimitersGroupBox()
                )
            );
            ResumeLayout(true);
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (_delimitersGroupBox == null || _delimitedRadioButton == null)
            {
                return;
            }

            _delimitersGroupBox.Visible = _delimitedRadioButton.Checked;
            _delimitersGroupBox.Enabled = _delimitedRadioButton.Checked;
        }

        private GroupBox CreateDataGroupBox()
        {
            Label startsAtRow = Ui.Label(DataBindingWizardResources.CSVDataStartsAtRowCaption);
            _dataStartsTextBox = Ui.TextBox(textBox =>
            {
                textBox.Dock = DockStyle.Fill;
                textBox.TextAlign = HorizontalAlignment.Right;
            });
            _dataStartsTextBox.KeyPress += DataStartsTextBox_KeyPress;
            _readFieldsFromFirstRowCheckBox = Ui.DefaultCheckBox(DataBindingWizardResources.CSVReadFieldNamesFromTheFirstRow);
            var tableLayout =
                Ui.TableLayoutEditors(
                    columnStyles: new ColumnStyle[] {
                        Ui.Column(125),
                        Ui.ColumnPercent(100),
                        Ui.Column(_columnLastCheckboxWidth),
                    },
                    rowDefs: new Control[][] {
                        new Control[] { startsAtRow, _dataStartsTextBox, _readFieldsFromFirstRowCheckBox }
                    }
                );
            return Ui.Group(DataBindingWizardResources.CSVDataGroupName, tableLayout);
        }

        private void DataStartsTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private GroupBox CreateDelimitersGroupBox()
        {
            Label columnDelimiter = Ui.Label(DataBindingWizardResources.CSVColumnDelimiterCaption);
            _columnDelimiterComboBox = Ui.ComboBox();
            _mergeConsecutiveColumnDelimitersCheckBox = Ui.DefaultCheckBox(DataBindingWizardResources.CSVMergeColumnsSeparatorsCaption);
            Label rowDelimiter = Ui.Label(DataBindingWizardResources.CSVRowDelimiterCaption);
            _rowDelimiterComboBox = Ui.ComboBox();
            _mergeConsecutiveRowDelimitersCheckBox = Ui.DefaultCheckBox(DataBindingWizardResources.CSVMergeRowSeparatorsCaption);
            Label textQualifier = Ui.Label(DataBindingWizardResources.CSVTextQualifierCaption);
            _textQualifierComboBox = Ui.ComboBox();
            var tableLayout =
                Ui.TableLayoutEditors(
                    columnStyles: new ColumnStyle[] {
                        Ui.Column(125),
                        Ui.ColumnPercent(100),
                        Ui.Column(_columnLastCheckboxWidth),
                    },
                    rowDefs: new Control[][] {
                        new Control[] { columnDelimiter, _columnDelimiterComboBox,   _mergeConsecutiveColumnDelimitersCheckBox },
                        new Control[] { rowDelimiter,    _rowDelimiterComboBox,      _mergeConsecutiveRowDelimitersCheckBox },
                        new Control[] { textQualifier,   _textQualifierComboBox },
                    }
                );
            return Ui.Group(DataBindingWizardResources.CSVDelimitersGroupName, tableLayout);
        }

        private void selectFilePathParameter_Click(object sender, EventArgs e)
        {
            _viewModel.SelectFilePathParameter();
        }
        
        private void selectFilePathButton_Click(object sender, EventArgs e)
        {
            using var newDialog = new OpenFileDialog();
            newDialog.Title = DataBindingWizardResources.CSVOpenFileDialogTitle;
            newDialog.Filter = DataBindingWizardResources.CSVOpenFileDialogFilter;

            if (newDialog.ShowDialog() == DialogResult.OK)
            {
                _viewModel.Uri = newDialog.FileName;
            }
        }
        #endregion

        #region UI to View Model Data Binding methods

        private string ConvertUIntToString(uint value) => Convert.ToString(value);

        public void BindToModel()
        {
            ClearBindings();

            _localeComboBox.Items.AddRange(_viewModel.Locales);
            _localeComboBox.DisplayMember = nameof(CultureInfo.EnglishName);
            _encodingComboBox.Items.AddRange(_viewModel.Encodings);
            _encodingComboBox.DisplayMember = nameof(System.Text.EncodingInfo.DisplayName);
            _textQualifierComboBox.Items.AddRange(_viewModel.GetTextQualifiers());
            _rowDelimiterComboBox.Items.AddRange(_viewModel.GetRowDelimiters());
            _columnDelimiterComboBox.Items.AddRange(_viewModel.GetColumnDelimiters());

            AddBindings(
                _viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (m, v) => m.Uri = v, new TextBoxAdapter(_uriTextBox, enabled: true)),
                _viewModel.TwoWayBind(_dataStartsTextBox, m => m.DataStartsRow, (m, v) => m.DataStartsRow = v, new TextBoxConverterAdapter<uint>(_dataStartsTextBox, ConvertUIntToString, _viewModel.GetValidStartRowValue, enabled: true)),
                _viewModel.TwoWayBind(_mergeConsecutiveColumnDelimitersCheckBox, m => m.MergeConsecutiveColumnDelimiters, (m, v) => m.MergeConsecutiveColumnDelimiters = v, new CheckBoxAdapter(_mergeConsecutiveColumnDelimitersCheckBox)),
                _viewModel.TwoWayBind(_mergeConsecutiveRowDelimitersCheckBox, m => m.MergeConsecutiveRowDelimiters, (m, v) => m.MergeConsecutiveRowDelimiters = v, new CheckBoxAdapter(_mergeConsecutiveRowDelimitersCheckBox)),
                _viewModel.TwoWayBind(_readFieldsFromFirstRowCheckBox, m => m.ReadFieldsFromFirstRow, (m, v) => m.ReadFieldsFromFirstRow = v, new CheckBoxAdapter(_readFieldsFromFirstRowCheckBox)),
                _viewModel.TwoWayBind(_delimitedRadioButton, m => m.Delimited, (m, v) => m.Delimited = v, new RadioButtonAdapter(_delimitedRadioButton)),
                _viewModel.TwoWayBind(_fixedRadioButton, m => m.Fixed, (m, v) => m.Fixed = v, new RadioButtonAdapter(_fixedRadioButton)),
                _viewModel.TwoWayBind(_encodingComboBox, m => m.Encoding, (m, v) => m.Encoding = v, new ComboBoxValueAdapter<System.Text.EncodingInfo>(_encodingComboBox)),
                _viewModel.TwoWayBind(_localeComboBox, m => m.Locale, (m, v) => m.Locale = v, new ComboBoxValueAdapter<CultureInfo>(_localeComboBox)),
                _viewModel.TwoWayBind(_columnDelimiterComboBox, m => m.ColumnDelimiter, (m, v) => m.ColumnDelimiter = v, new ComboBoxValueAdapter<string>(_columnDelimiterComboBox)),
                _viewModel.TwoWayBind(_rowDelimiterComboBox, m => m.RowDelimiter, (m, v) => m.RowDelimiter = v, new ComboBoxValueAdapter<string>(_rowDelimiterComboBox)),
                _viewModel.TwoWayBind(_textQualifierComboBox, m => m.TextQualifier, (m, v) => m.TextQualifier = v, new ComboBoxValueAdapter<string>(_textQualifierComboBox))
            );
        }
        #endregion
    }
}
