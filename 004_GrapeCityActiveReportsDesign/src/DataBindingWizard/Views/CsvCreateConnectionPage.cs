/*
 * Builds a Windows Forms wizard page for the settings of a CSV data connection and ties each
 * control to a CsvConnectionViewModel. The settings are the file path, file type, encoding,
 * locale, the row where data starts, the header-row option, the delimiters and the text qualifier.
 * The constructor builds all controls first and only then calls BindToModel, which fills the combo
 * boxes and registers one two-way binding per control. The page stacks three groups vertically,
 * and the delimiters group is shown and enabled only while the delimited file type is checked.
 * Choosing a file or a parameter goes through the view model, not straight into the text box.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class CsvCreateConnectionPage : DataWizardPanel
    {
        /// <summary>
        /// Width of the last column in both the data and delimiters tables, so their checkbox
        /// columns line up at the same 240 pixels.
        /// </summary>
        private const int _columnLastCheckboxWidth = 240;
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
        /// Every control reads from and writes to this view model through the bindings made in
        /// BindToModel.
        /// </summary>
        private readonly CsvConnectionViewModel _viewModel;

        public CsvCreateConnectionPage(CsvConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            // Must run before BindToModel, because binding reads every control field and those are
            // null until the group boxes are created.
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            Controls.Add(DataWizardUiFactory.VStack(
                DataWizardUiFactory.Header(DataBindingWizardResources.CsvConnectionTitle),
                CreateGeneralGroupBox(),
                CreateDataGroupBox(),
                _delimitersGroupBox = CreateDelimitersGroupBox()
            ));

            ResumeLayout(true);
        }

        private GroupBox CreateGeneralGroupBox()
        {
            _uriTextBox = DataWizardUiFactory.FocusedTextBox();
            var openFileButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
            openFileButton.Click += selectFilePathButton_Click;
            _uriParamLinkLabel = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            _delimitedRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.CSVFileTypeDelimited);
            _fixedRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.CSVFileTypeFixed);
            _encodingComboBox = DataWizardUiFactory.ComboBox();
            _localeComboBox = DataWizardUiFactory.ComboBox();

            // Columns are a fixed 125-pixel label column, two 50% columns for editors, and two
            // auto-sized columns for the browse button and the parameter link.
            var table = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.Column(125), DataWizardUiFactory.ColumnPercent(50), DataWizardUiFactory.ColumnPercent(50),
                DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnAuto(),
            }, new Control[][]
            {
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.FilePathLabel), _uriTextBox, null, openFileButton, _uriParamLinkLabel },
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.FileTypeCaption), _delimitedRadioButton, _fixedRadioButton },
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.FileEncodingCaption), _encodingComboBox },
                new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.FileLocaleCaption), _localeComboBox },
            });
            // The path box spans both percent columns, and the fixed radio button spans the
            // remaining three so it sits beside the delimited one. Each combo box also spans both
            // percent columns.
            table.SetColumnSpan(_uriTextBox, 2);
            table.SetColumnSpan(_fixedRadioButton, 3);
            table.SetColumnSpan(_encodingComboBox, 2);
            table.SetColumnSpan(_localeComboBox, 2);

            _delimitedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            _fixedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            _uriParamLinkLabel.Click += selectFilePathParameter_Click;

            return DataWizardUiFactory.Group(DataBindingWizardResources.CSVGeneralGroupName, table);
        }

        /// <summary>
        /// Shows and enables the delimiter settings only for delimited files; with fixed width
        /// selected the whole group is hidden and disabled.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Guards against a CheckedChanged raised before InitializeComponent has assigned the
            // delimiters group, since the radio buttons get their handlers earlier.
            if (_delimitersGroupBox == null || _delimitedRadioButton == null)
                return;

            _delimitersGroupBox.Visible = _delimitedRadioButton.Checked;
            _delimitersGroupBox.Enabled = _delimitedRadioButton.Checked;
        }

        private GroupBox CreateDataGroupBox()
        {
            var dataStartsLabel = DataWizardUiFactory.Label(DataBindingWizardResources.CSVDataStartsAtRowCaption);
            // Filled and right-aligned, as it holds a row number.
            _dataStartsTextBox = DataWizardUiFactory.TextBox(t =>
            {
                t.Dock = DockStyle.Fill;
                t.TextAlign = HorizontalAlignment.Right;
            });
            _dataStartsTextBox.KeyPress += DataStartsTextBox_KeyPress;
            _readFieldsFromFirstRowCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.CSVReadFieldNamesFromTheFirstRow, DockStyle.Fill);

            // Same three-column layout as the delimiters table, so labels, editors and checkboxes
            // align across both groups.
            var table = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.Column(125), DataWizardUiFactory.ColumnPercent(100), DataWizardUiFactory.Column(_columnLastCheckboxWidth),
            }, new Control[][]
            {
                new Control[] { dataStartsLabel, _dataStartsTextBox, _readFieldsFromFirstRowCheckBox },
            });

            return DataWizardUiFactory.Group(DataBindingWizardResources.CSVDataGroupName, table);
        }

        /// <summary>
        /// Lets through only digits and control keys such as backspace. For example, '7' is
        /// accepted, while '-' or 'a' is marked handled and never reaches the box.
        /// </summary>
        private void DataStartsTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        private GroupBox CreateDelimitersGroupBox()
        {
            var columnDelimiterLabel = DataWizardUiFactory.Label(DataBindingWizardResources.CSVColumnDelimiterCaption);
            _columnDelimiterComboBox = DataWizardUiFactory.ComboBox();
            _mergeConsecutiveColumnDelimitersCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeColumnsSeparatorsCaption, DockStyle.Fill);

            var rowDelimiterLabel = DataWizardUiFactory.Label(DataBindingWizardResources.CSVRowDelimiterCaption);
            _rowDelimiterComboBox = DataWizardUiFactory.ComboBox();
            _mergeConsecutiveRowDelimitersCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeRowSeparatorsCaption, DockStyle.Fill);

            var textQualifierLabel = DataWizardUiFactory.Label(DataBindingWizardResources.CSVTextQualifierCaption);
            _textQualifierComboBox = DataWizardUiFactory.ComboBox();
            var table = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.Column(125), DataWizardUiFactory.ColumnPercent(100), DataWizardUiFactory.Column(_columnLastCheckboxWidth)
            },  new Control[][]
            {
                new Control[] { columnDelimiterLabel, _columnDelimiterComboBox, _mergeConsecutiveColumnDelimitersCheckBox },
                new Control[] { rowDelimiterLabel, _rowDelimiterComboBox, _mergeConsecutiveRowDelimitersCheckBox },
                new Control[] { textQualifierLabel, _textQualifierComboBox }
            });

            return DataWizardUiFactory.Group(DataBindingWizardResources.CSVDelimitersGroupName, table);
        }

        private void selectFilePathParameter_Click(object sender, EventArgs e)
        {
            // The view model handles picking a parameter for the file path.
            _viewModel.SelectFilePathParameter();
        }

        private void selectFilePathButton_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog. On cancel the view model's Uri stays as it was.
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = DataBindingWizardResources.CSVOpenFileDialogTitle;
                openFileDialog.Filter = DataBindingWizardResources.CSVOpenFileDialogFilter;
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Sets the view model, not the text box, so the path reaches the control
                    // through its Uri binding.
                    _viewModel.Uri = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Formats the start row for the text box through the data-starts adapter, e.g. 3 becomes
        /// "3".
        /// </summary>
        string ConvertUIntToString(uint value) => Convert.ToString(value);

        public void BindToModel()
        {
            // Drops any bindings held from before the new set is added.
            ClearBindings();

            _localeComboBox.Items.AddRange(_viewModel.Locales);
            // DisplayMember is given by property name, so each locale item shows its
            // CultureInfo.EnglishName.
            _localeComboBox.DisplayMember = nameof(System.Globalization.CultureInfo.EnglishName);

            _encodingComboBox.Items.AddRange(_viewModel.Encodings);
            // Encodings likewise show their EncodingInfo.DisplayName.
            _encodingComboBox.DisplayMember = nameof(System.Text.EncodingInfo.DisplayName);

            // The qualifier and delimiter choices come from the view model.
            _textQualifierComboBox.Items.AddRange(_viewModel.GetTextQualifiers());
            _rowDelimiterComboBox.Items.AddRange(_viewModel.GetRowDelimiters());
            _columnDelimiterComboBox.Items.AddRange(_viewModel.GetColumnDelimiters());

            // Each binding pairs a getter and setter on the view model with an adapter for the
            // control. The start row is a uint shown through ConvertUIntToString, and its typed
            // text is passed back through GetValidStartRowValue. The two radio buttons are bound
            // separately, to Delimited and to Fixed.
            AddBindings(
                _viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (t, v) => t.Uri = v, new TextBoxAdapter(_uriTextBox, true)),
                _viewModel.TwoWayBind(_dataStartsTextBox, m => m.DataStartsRow, (t, v) => t.DataStartsRow = v, new TextBoxConverterAdapter<uint>(_dataStartsTextBox, arg => ConvertUIntToString(arg), arg => _viewModel.GetValidStartRowValue(arg), true)),

                _viewModel.TwoWayBind(_mergeConsecutiveColumnDelimitersCheckBox, m => m.MergeConsecutiveColumnDelimiters, (m, c) => m.MergeConsecutiveColumnDelimiters = c, new CheckBoxAdapter(_mergeConsecutiveColumnDelimitersCheckBox)),
                _viewModel.TwoWayBind(_mergeConsecutiveRowDelimitersCheckBox, m => m.MergeConsecutiveRowDelimiters, (m, c) => m.MergeConsecutiveRowDelimiters = c, new CheckBoxAdapter(_mergeConsecutiveRowDelimitersCheckBox)),
                _viewModel.TwoWayBind(_readFieldsFromFirstRowCheckBox, m => m.ReadFieldsFromFirstRow, (m, c) => m.ReadFieldsFromFirstRow = c, new CheckBoxAdapter(_readFieldsFromFirstRowCheckBox)),

                _viewModel.TwoWayBind(_delimitedRadioButton, m => m.Delimited, (m, rb) => m.Delimited = rb, new RadioButtonAdapter(_delimitedRadioButton)),
                _viewModel.TwoWayBind(_fixedRadioButton, m => m.Fixed, (m, rb) => m.Fixed = rb, new RadioButtonAdapter(_fixedRadioButton)),

                _viewModel.TwoWayBind(_encodingComboBox, m => m.Encoding, (m, cb) => m.Encoding = cb, new ComboBoxValueAdapter<System.Text.EncodingInfo>(_encodingComboBox)),
                _viewModel.TwoWayBind(_localeComboBox, m => m.Locale, (m, cb) => m.Locale = cb, new ComboBoxValueAdapter<System.Globalization.CultureInfo>(_localeComboBox)),
                _viewModel.TwoWayBind(_columnDelimiterComboBox, m => m.ColumnDelimiter, (m, cb) => m.ColumnDelimiter = cb, new ComboBoxValueAdapter<string>(_columnDelimiterComboBox)),
                _viewModel.TwoWayBind(_rowDelimiterComboBox, m => m.RowDelimiter, (m, cb) => m.RowDelimiter = cb, new ComboBoxValueAdapter<string>(_rowDelimiterComboBox)),
                _viewModel.TwoWayBind(_textQualifierComboBox, m => m.TextQualifier, (m, cb) => m.TextQualifier = cb, new ComboBoxValueAdapter<string>(_textQualifierComboBox))
            );
        }
    }
}
