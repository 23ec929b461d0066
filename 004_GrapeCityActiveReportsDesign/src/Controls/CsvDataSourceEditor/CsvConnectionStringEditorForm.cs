/*
 * Implements a Windows Forms dialog for editing a CSV data-source connection string: file or URL,
 * encoding, locale, delimited or fixed layout, separators, text qualifier and column list, with a
 * preview grid. FillComboBoxes supplies the list items and BindValues ties the controls two-way to
 * the shared _viewModel, with Format/Parse handlers translating Encoding and CultureInfo objects
 * to and from their display names. View-model property changes reach the form through
 * ViewModelOnPropertyChanged, which switches controls between delimited and fixed modes. Paths are
 * checked by IsValidPath, which reports problems through errorProvider, and OK serializes
 * _csvConnectionString into ConnectionString. The nested CachedResourceLocator keeps each
 * resource's bytes in memory so repeated lookups do not reload the same data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor
{
    using Resources = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources;

    /// <summary>
    ///  This class provides a form allowing you to browse and select .csv files.
    /// </summary>
    internal partial class CsvConnectionStringEditorForm : Form
    {
        /// <summary>
        /// Caches every installed encoding and every specific culture once per process; the Parse
        /// handlers search these arrays to turn the text shown in a combo box back into an object.
        /// </summary>
        static CsvConnectionStringEditorForm()
        {
            Encodings = Encoding.GetEncodings().Select(a => a.GetEncoding()).ToArray();
            Locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures).ToArray();
            EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(Resources));
        }

        /// <summary>
        /// Only buttonOk_Click assigns the backing field, so this reflects the connection string as
        /// it stood when OK was last clicked.
        /// </summary>
        public string ConnectionString => _connectionString;

        /// <summary>
        /// Grid data errors whose exception is an ArgumentOutOfRangeException for the parameter
        /// "Width" get the same range message as cell validation, with bounds 1 to int.MaxValue;
        /// any other error shows its raw exception message.
        /// </summary>
        private void DataGridViewColumnsOnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception is ArgumentOutOfRangeException argumentOutOfRange)
            {
                if (argumentOutOfRange.ParamName == "Width")
                {
                    MessageBox.Show(this, string.Format(CommonResources.CsvColumnWidthError, 1, int.MaxValue), CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            MessageBox.Show(e.Exception.Message, CommonResources.ErrorCaption);
        }

        private void LocalizeComponent()
        {
            Text = Resources.CsvConnectionStringEditorForm_Text;
            buttonAddColumn.Text = Resources.CsvConnectionStringEditorForm_buttonAddColumnText;
            buttonCancel.Text = Resources.CsvConnectionStringEditorForm_buttonCancelText;
            buttonDeleteColumn.Text = Resources.CsvConnectionStringEditorForm_buttonDeleteColumnText;
            buttonGetFromPreview.Text = Resources.CsvConnectionStringEditorForm_buttonGetFromPreviewText;
            buttonOk.Text = Resources.CsvConnectionStringEditorForm_buttonOkText;
            buttonOpenCsvFile.Text = Resources.CsvConnectionStringEditorForm_buttonOpenCsvFileText;
            checkBoxColumnsHaveHeaders.Text = Resources.CsvConnectionStringEditorForm_checkBoxColumnsHaveHeadersText;
            checkBoxJoinColumnSeparators.Text = Resources.CsvConnectionStringEditorForm_checkBoxJoinColumnSeparatorsText;
            checkBoxJoinRowSeparators.Text = Resources.CsvConnectionStringEditorForm_checkBoxJoinRowSeparatorsText;
            columnDataType.HeaderText = Resources.CsvConnectionStringEditorForm_columnDataTypeHeaderText;
            columnName.HeaderText = Resources.CsvConnectionStringEditorForm_columnNameHeaderText;
            columnWidth.HeaderText = Resources.CsvConnectionStringEditorForm_columnWidthHeaderText;
            labelColumnSeparator.Text = Resources.CsvConnectionStringEditorForm_labelColumnSeparatorText;
            labelColumns.Text = Resources.CsvConnectionStringEditorForm_labelColumnsText;
            labelDataType.Text = Resources.CsvConnectionStringEditorForm_labelDataTypeText;
            labelEncoding.Text = Resources.CsvConnectionStringEditorForm_labelEncodingText;
            labelFilePath.Text = Resources.CsvConnectionStringEditorForm_labelFilePathText;
            labelLocale.Text = Resources.CsvConnectionStringEditorForm_labelLocaleText;
            labelPreview.Text = Resources.CsvConnectionStringEditorForm_labelPreviewText;
            labelRowSeparator.Text = Resources.CsvConnectionStringEditorForm_labelRowSeparatorText;
            labelSource.Text = Resources.CsvConnectionStringEditorForm_labelSourceText;
            labelStartingRow.Text = Resources.CsvConnectionStringEditorForm_labelStartingRowText;
            labelTextQualifiers.Text = Resources.CsvConnectionStringEditorForm_labelTextQualifiersText;
        }

        /// <summary>
        /// Each list except the separator lists wraps its items in LabeledItem pairs, so
        /// DisplayMember "Value" shows the label and ValueMember "Key" yields the Encoding,
        /// CultureInfo or CsvDataType itself.
        /// </summary>
        private void FillComboBoxes()
        {
            // Sorting by EncodingName gives a stable, readable order; these names are the same
            // strings EncodingBindingOnParse matches against.
            comboBoxEncoding.DataSource =
                Encoding.GetEncodings()
                    .Select(a => a.GetEncoding())
                    .OrderBy(a => a.EncodingName)
                    .Select(a => new LabeledItem<Encoding, string>(a, a.EncodingName))
                    .ToList();

            comboBoxEncoding.DisplayMember = "Value";
            comboBoxEncoding.ValueMember = "Key";

            comboBoxLocale.DataSource =
                CultureInfo
                    .GetCultures(CultureTypes.SpecificCultures)
                    .Select(a => new LabeledItem<CultureInfo, string>(a, a.DisplayName))
                    .OrderBy(a => a.Value)
                    .ToList();

            comboBoxLocale.DisplayMember = "Value";
            comboBoxLocale.ValueMember = "Key";

            // Data types keep enum declaration order and show localized names from GetDisplayName.
            comboBoxDataType.DataSource =
                Enum.GetValues(typeof(CsvDataType))
                    .Cast<CsvDataType>()
                    .Select(a => new LabeledItem<CsvDataType, string>(a, GetDisplayName(a)))
                    .ToList();
            comboBoxDataType.DisplayMember = "Value";
            comboBoxDataType.ValueMember = "Key";

            // The separator and qualifier combo boxes list only the keys of the predefined
            // collections, so the text bound in BindValues is one of these keys or whatever the
            // user types.
            comboBoxColumnSeparator.DataSource =
                CsvSettingsViewModel.PredefinedValues.ColumnSeparators.Select(a => a.Key).ToList();

            comboBoxRowSeparator.DataSource =
                CsvSettingsViewModel.PredefinedValues.RowSeparators.Select(a => a.Key).ToList();
            comboBoxTextQualifiers.DataSource = CsvSettingsViewModel.PredefinedValues.TextQualifiers.Select(a => a.Key).ToList();

            // The grid's data-type column offers every ColumnType value as its cell choices.
            columnDataType.DataSource = Enum.GetValues(typeof(ColumnType));
        }

        /// <summary>
        /// Maps the two known layouts to localized text; any other CsvDataType value falls back to
        /// its enum name.
        /// </summary>
        private static string GetDisplayName(CsvDataType a)
        {
            switch (a)
            {
                case CsvDataType.Delimited:
                    return CommonResources.CsvDataType_Delimited;

                case CsvDataType.Fixed:
                    return CommonResources.CsvDataType_Fixed;
            }

            return a.ToString();
        }

        /// <summary>
        /// Most bindings use OnPropertyChanged, so the view model is updated on every change rather
        /// than when a control loses focus; the Visible bindings use OnValidation because those
        /// buttons only display view-model state.
        /// </summary>
        private void BindValues()
        {
            // Encoding and locale are bound through the combo box Text with formatting enabled, so
            // the Format and Parse handlers below convert between objects and display names in
            // both directions.
            Binding encodingBinding = comboBoxEncoding.DataBindings.Add("Text", _viewModel, "Encoding", true, DataSourceUpdateMode.OnPropertyChanged);
            encodingBinding.Format += EncodingBindingOnFormat;
            encodingBinding.Parse += EncodingBindingOnParse;

            Binding localeBinding = comboBoxLocale.DataBindings.Add("Text", _viewModel, "Locale", true, DataSourceUpdateMode.OnPropertyChanged);
            localeBinding.Format += LocaleBindingOnFormat;
            localeBinding.Parse += LocaleBindingOnParse;

            numericUpDownStartRow.DataBindings.Add("Value", _viewModel, "DataStartLine", false, DataSourceUpdateMode.OnPropertyChanged);
            checkBoxColumnsHaveHeaders.DataBindings.Add("Checked", _viewModel, "HasHeaders", false, DataSourceUpdateMode.OnPropertyChanged);

            comboBoxDataType.DataBindings.Add("SelectedValue", _viewModel, "DataType", false, DataSourceUpdateMode.OnPropertyChanged);

            comboBoxTextQualifiers.DataBindings.Add("Text", _viewModel, "TextQualifier", false, DataSourceUpdateMode.OnPropertyChanged);
            comboBoxColumnSeparator.DataBindings.Add("Text", _viewModel, "ColumnsSeparator", false, DataSourceUpdateMode.OnPropertyChanged);
            comboBoxRowSeparator.DataBindings.Add("Text", _viewModel, "RowSeparator", false, DataSourceUpdateMode.OnPropertyChanged);
            checkBoxJoinColumnSeparators.DataBindings.Add("Checked", _viewModel, "JoinColumnsSeparators", false, DataSourceUpdateMode.OnPropertyChanged);
            checkBoxJoinRowSeparators.DataBindings.Add("Checked", _viewModel, "JoinRowsSeparators", false, DataSourceUpdateMode.OnPropertyChanged);

            buttonAddColumn.DataBindings.Add("Visible", _viewModel, "AllowAddRemoveColumns", false, DataSourceUpdateMode.OnValidation);
            buttonDeleteColumn.DataBindings.Add("Visible", _viewModel, "AllowAddRemoveColumns", false, DataSourceUpdateMode.OnValidation);

            // The column grid edits the view model's Columns collection directly, which is why the
            // add and delete handlers change that collection and then refresh the grid.
            dataGridViewColumns.DataSource = _viewModel.Columns;
            dataGridViewColumns.CellValidating += DataGridViewColumns_CellValidating;

            dataGridViewPreview.DataBindings.Add("DataSource", _viewModel, "PreviewTable", false, DataSourceUpdateMode.OnPropertyChanged);
            buttonGetFromPreview.DataBindings.Add("Enabled", _viewModel, "GetFromPreviewEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            buttonGetFromPreview.DataBindings.Add("Visible", _viewModel, "AllowGetFromPreview", false, DataSourceUpdateMode.OnValidation);
            buttonOk.DataBindings.Add("Enabled", _viewModel, "OkEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Grid column index 1 holds the width; it is checked only in Fixed mode, where a value
        /// that is not an integer or is below 1 cancels the edit and keeps the cell focused. For
        /// example, "0" and "abc" are rejected, while "12" is accepted.
        /// </summary>
        private void DataGridViewColumns_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            int columnWidthColumn = 1;
            if (e.ColumnIndex == columnWidthColumn)
            {
                if (_viewModel.DataType == CsvDataType.Fixed)
                {
                    int value;
                    if (!int.TryParse(e.FormattedValue?.ToString(), out value) || value < 1)
                    {
                        e.Cancel = true;
                        MessageBox.Show(this, string.Format(CommonResources.CsvColumnWidthError, 1, int.MaxValue), CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Relies on the preview source being a DataTable whose column names match the grid column
        /// names; headers show each DataColumn's Caption, and every column is made user-resizable.
        /// </summary>
        private void dataGridViewPreview_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            var dataTable = dataGridViewPreview.DataSource as DataTable;

            foreach (DataGridViewColumn column in dataGridViewPreview.Columns)
            {
                column.HeaderText = dataTable.Columns[column.Name].Caption;
                column.Resizable = DataGridViewTriState.True;
            }
        }

        /// <summary>
        /// A null or non-Encoding value is shown as an empty string.
        /// </summary>
        private void EncodingBindingOnFormat(object sender, ConvertEventArgs e)
        {
            var encoding = e.Value as Encoding;
            e.Value = encoding == null ? string.Empty : encoding.EncodingName;
        }

        /// <summary>
        /// Text that matches no known EncodingName, such as a half-typed name, resolves to the view
        /// model's current encoding, so an unfinished edit leaves the setting unchanged. When
        /// several encodings share a name, the first one in Encodings wins.
        /// </summary>
        private void EncodingBindingOnParse(object sender, ConvertEventArgs e)
        {
            string encodingName = (string)e.Value;
            Encoding value = Encodings.FirstOrDefault(c => c.EncodingName == encodingName);
            e.Value = value ?? _viewModel.Encoding;
        }

        /// <summary>
        /// A null or non-CultureInfo value is shown as an empty string.
        /// </summary>
        private void LocaleBindingOnFormat(object sender, ConvertEventArgs e)
        {
            var locale = e.Value as CultureInfo;
            e.Value = locale == null ? string.Empty : locale.DisplayName;
        }

        /// <summary>
        /// Same fallback as for encodings: a display name not found in Locales keeps the view
        /// model's current locale.
        /// </summary>
        private void LocaleBindingOnParse(object sender, ConvertEventArgs e)
        {
            string localeName = (string)e.Value;
            CultureInfo value = Locales.FirstOrDefault(c => c.DisplayName == localeName);
            e.Value = value ?? _viewModel.Locale;
        }

        /// <summary>
        /// Controls in the top layout panel tagged "Delimited" are shown only in Delimited mode,
        /// while the width column is shown only in the other mode, since fixed-width layouts need a
        /// width for each column.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            bool delimitedVisible = _viewModel.DataType == CsvDataType.Delimited;
            tableLayoutPanelTop.Controls.Cast<Control>().Where(a => a.Tag == "Delimited").ForEach(a => a.Visible = delimitedVisible);
            columnWidth.Visible = !delimitedVisible;
        }

        private void buttonOpenCsvFile_Click(object sender, EventArgs e)
        {
            var path = textBoxFilePath.Text;
            _viewModel.Path = path;

            if (IsValidPath(path) && (_csvConnectionString.Path.Trim().StartsWith("https://") || _csvConnectionString.Path.Trim().StartsWith("http://")))
            {
                _viewModel.UpdatePreview();
                return;
            }

            // Title and filter text are read from CommonResources by key.
            var dlg = new OpenFileDialog();
            var m_rm = new ResourceManager(typeof(CommonResources));
            dlg.Title = m_rm.GetString("CsvFileTypeEditor_OpenFileTitle");
            dlg.Filter = m_rm.GetString("CsvFileTypeEditor_Filter");

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Setting the text box also fires textBoxFilePath_TextChanged, which assigns the
                // same path and validates it again.
                _viewModel.Path = dlg.FileName;
                textBoxFilePath.Text = dlg.FileName;
                if (IsValidPath(_viewModel.Path))
                {
                    _incorrectConnectionString = false;
                }
            }
            else if (_incorrectConnectionString)
            {
                errorProvider.SetError(this.textBoxFilePath, CommonResources.ErrorFileNotFound);
            }
        }

        /// <summary>
        /// Each call also sets or clears the error shown next to the file-path box, so calling it
        /// only for that side effect is meaningful.
        /// </summary>
        private bool IsValidPath(string path)
        {
            bool isValid = true;
            // With a resource locator, a non-empty path counts as valid when the locator returns a
            // non-null stream; any exception thrown during the lookup counts as invalid.
            if (!string.IsNullOrEmpty(path) && _resourceLocator != null)
            {
                try
                {
                    if (_resourceLocator.GetResource(new ResourceInfo(path, ResourceType.Data)).Value == null)
                    {
                        errorProvider.SetError(this.textBoxFilePath, CommonResources.ErrorFileNotFound);
                        isValid = false;
                    }
                    else
                    {
                        errorProvider.SetError(this.textBoxFilePath, string.Empty);
                    }
                }
                catch(Exception)
                {
                    errorProvider.SetError(this.textBoxFilePath, CommonResources.ErrorFileNotFound);
                    isValid = false;
                }
                // Returning here means the file-system check below applies only when the path is
                // empty or there is no resource locator.
                return isValid;
            }
            // An empty path clears the error rather than reporting a missing file.
            if (!string.IsNullOrEmpty(path) && !File.Exists(path))
            {
                errorProvider.SetError(this.textBoxFilePath, CommonResources.ErrorFileNotFound);
                isValid = false;
            }
            else
            {
                errorProvider.SetError(this.textBoxFilePath, "");
                isValid = false;
            }
            return isValid;
        }

        private void buttonAddColumn_Click(object sender, EventArgs e)
        {
            // The new row wraps a freshly created Column, so its fields start at that type's
            // defaults.
            var column = new CsvColumnViewModel(new GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.Column());
            _viewModel.Columns.Add(column);
            dataGridViewColumns.Refresh();
        }

        private void buttonDeleteColumn_Click(object sender, EventArgs e)
        {
            // Deletes only when the current row is bound to a CsvColumnViewModel; a row without a
            // bound item, such as the grid's new-row placeholder, is ignored.
            if (dataGridViewColumns.CurrentRow != null && dataGridViewColumns.CurrentRow.DataBoundItem != null)
            {
                var item = dataGridViewColumns.CurrentRow.DataBoundItem as CsvColumnViewModel;
                if (item != null)
                {
                    _viewModel.Columns.Remove(item);
                    dataGridViewColumns.Refresh();
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Serializes the connection-string object to text, which ConnectionString then
            // returns.
            _connectionString = _csvConnectionString.ToString();
        }

        private void buttonGetFromPreview_Click(object sender, EventArgs e)
        {
            _viewModel.GetFromPreview();
        }

        /// <summary>
        /// Makes each preview column display in the order it was added, matching its column index.
        /// </summary>
        private void dataGridViewPreview_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.DisplayIndex = e.Column.Index;
        }

        /// <summary>
        /// Runs while the width cell's editing text box changes. When the text cannot be converted
        /// to an Int32, an all-digit string (an overflow) loses its last character, and anything
        /// else becomes "1". For example, "2147483648" becomes "214748364" and "1a" becomes "1".
        /// </summary>
        private void TextBoxOnWidthChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                if (dataGridViewColumns.CurrentCell.ColumnIndex == 1) //Set value to textBox only if column width column selected
                {
                    if (tb.Text != string.Empty)
                    {
                        var entirelyDigit = tb.Text.All(char.IsDigit);
                        try
                        {
                            Convert.ToInt32(tb.Text);
                        }
                        catch
                        {
                            tb.Text = entirelyDigit ? tb.Text.Substring(0, tb.Text.Length - 1) : "1";
                            // Puts the caret at the end after the text has been replaced
                            // programmatically.
                            tb.Select(tb.Text.Length, tb.Text.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used together with TextBoxOnWidthChanged: this handler stops most non-digit key presses
        /// from reaching the width editor, and the text-change handler repairs pasted or
        /// overflowing input.
        /// </summary>
        private void tb_WidthKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsNumber(e.KeyChar))
            { //The code processed only if selected column width
                if (dataGridViewColumns.CurrentCell.ColumnIndex == 1)
                {
                    if (e.KeyChar != 8)//Also handle backspace
                    {
                        e.Handled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Owned components are released only on an explicit dispose, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void textBoxFilePath_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so the view model path and the error indicator follow the
            // text as it is typed; the validity result is not used here.
            _viewModel.Path = ((TextBox)sender).Text;
            IsValidPath(_viewModel.Path);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DataType changes affect layout; other property changes are left to the data
            // bindings.
            if (e.PropertyName == "DataType")
            {
                UpdateControlsVisibility();
            }
        }

        private sealed partial class CachedResourceLocator : ResourceLocator
        {
            /// <summary>
            /// Wraps another locator, reuses its BaseUri, and caches each resource's bytes together
            /// with its parent URI, keyed by resource name.
            /// </summary>
            public CachedResourceLocator(ResourceLocator inner)
            {
                _cache = new System.Collections.Concurrent.ConcurrentDictionary<string, KeyValuePair<byte[], Uri>>();
                _resourceLocator = inner;
                BaseUri = _resourceLocator.BaseUri;
            }

            /// <summary>
            /// A cache hit returns a new MemoryStream over the stored bytes, so each caller gets an
            /// independent read position. Because the key is only resInfo.Name, two requests with
            /// the same name but different resource types share one entry.
            /// </summary>
            public override Resource GetResource(ResourceInfo resInfo)
            {
                if (_cache.TryGetValue(resInfo.Name, out var content))
                {
                    return new Resource(new MemoryStream(content.Key), content.Value);
                }
                // On a miss, the inner stream is read into a buffer sized from its Length and then
                // rewound to position 0, so the caller receives the original stream unread. This
                // requires a stream that reports Length and supports seeking.
                var resource = _resourceLocator.GetResource(resInfo);
                var bytes = new byte[resource.Value.Length];
                resource.Value.Read(bytes, 0, bytes.Length);
                resource.Value.Position = 0;
                _cache[resInfo.Name] = new KeyValuePair<byte[], Uri>(bytes, resource.ParentUri);
                return resource;
            }
        }
    }
}
