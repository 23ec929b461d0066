/*
 * Builds the CSV connection page of the data binding wizard and binds each of its editors two ways
 * to a CsvSettingsModel. The constructor stacks a header and three groups (general, data and
 * delimiters). BindToModel then fills the combo boxes from the model and adds the bindings, so the
 * controls must be created first. The delimiters group is shown and enabled only while the
 * delimited file type is checked. Picking a file through the dialog or the parameter link writes
 * to the model rather than to the text box.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CsvConnectionPage : BindingPanelBase
	{
		/// <summary>
		/// Fixed width of the third column in both the data table and the delimiters table, so the
		/// checkboxes in that column line up.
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
		private readonly CsvSettingsModel _viewModel;

		public CsvConnectionPage(CsvSettingsModel viewModel, ControlFactory position) : base(position)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// The delimiters group is stored in a field because the file type handler shows and hides
		/// it.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			Controls.Add(ControlFactory.VStack(
				ControlFactory.Header(DataBindingWizardResources.CsvConnectionTitle),
				CreateGeneralGroupBox(),
				CreateDataGroupBox(),
				_delimitersGroupBox = CreateDelimitersGroupBox()
			));
			ResumeLayout(true);
		}

		private GroupBox CreateGeneralGroupBox()
		{
			_uriTextBox = ControlFactory.FocusedTextBox();
			var selectFileButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
			selectFileButton.Click += selectFilePathButton_Click;
			_uriParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);

			_delimitedRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.CSVFileTypeDelimited);
			_fixedRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.CSVFileTypeFixed);
			_encodingComboBox = ControlFactory.ComboBox(false);
			_localeComboBox = ControlFactory.ComboBox(false);
			// There are five columns: a 125-pixel label column, two half-width columns, and two
			// auto-sized ones for the open button and the parameter link. The null in the first
			// row leaves the third cell empty. The spans below make the path box cover columns two
			// and three, the fixed button columns three to five, and each combo box columns two
			// and three.
			var tl = ControlFactory.TableLayoutEditors(new[] {
				ControlFactory.Column(125), ControlFactory.ColumnPercent(50), ControlFactory.ColumnPercent(50), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto()
			}, new[]
			{
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.FilePathLabel), _uriTextBox, null, selectFileButton, _uriParamLinkLabel
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.FileTypeCaption), _delimitedRadioButton, _fixedRadioButton
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.FileEncodingCaption), _encodingComboBox
				}, new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.FileLocaleCaption), _localeComboBox
				}
			});
			tl.SetColumnSpan(_uriTextBox, 2);
			tl.SetColumnSpan(_fixedRadioButton, 3);
			tl.SetColumnSpan(_encodingComboBox, 2);
			tl.SetColumnSpan(_localeComboBox, 2);
			// Both radio buttons share one handler, so a change on either updates the delimiters
			// group.
			_delimitedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			_fixedRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			_uriParamLinkLabel.Click += selectFilePathParameter_Click;
			return ControlFactory.Group(DataBindingWizardResources.CSVGeneralGroupName, tl);
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// CreateGeneralGroupBox wires this handler before the delimiters group is created and
			// stored, so a change that comes that early is skipped.
			if (_delimitersGroupBox == null || _delimitedRadioButton == null)
				return;

			_delimitersGroupBox.Visible = _delimitedRadioButton.Checked;
			_delimitersGroupBox.Enabled = _delimitedRadioButton.Checked;
		}

		private GroupBox CreateDataGroupBox()
		{
			var label = ControlFactory.Label(DataBindingWizardResources.CSVDataStartsAtRowCaption);
			_dataStartsTextBox = ControlFactory.TextBox(a =>
			{
				a.Dock = DockStyle.Fill;
				a.TextAlign = HorizontalAlignment.Right;
			}, false);
			_dataStartsTextBox.KeyPress += DataStartsTextBox_KeyPress;
			_readFieldsFromFirstRowCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVReadFieldNamesFromTheFirstRow);
			// Same column layout as the delimiters table: a 125-pixel label column, a filling
			// editor column and the fixed checkbox column.
			var tl = ControlFactory.TableLayoutEditors(new[] {
				ControlFactory.Column(125), ControlFactory.ColumnPercent(100), ControlFactory.Column(_columnLastCheckboxWidth)
			}, new[]
			{
				new Control[] { label, _dataStartsTextBox, _readFieldsFromFirstRowCheckBox }
			});
			return ControlFactory.Group(DataBindingWizardResources.CSVDataGroupName, tl);
		}

		/// <summary>
		/// Lets through only digits and control keys such as Backspace; typing 'a' sets Handled and
		/// the character is dropped. The binding turns the text into a row number through the
		/// model's GetValidStartRowValue.
		/// </summary>
		private void DataStartsTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
				e.Handled = true;
		}

		private GroupBox CreateDelimitersGroupBox()
		{
			var labelColumns = ControlFactory.Label(DataBindingWizardResources.CSVColumnDelimiterCaption);
			_columnDelimiterComboBox = ControlFactory.ComboBox(false);
			_mergeConsecutiveColumnDelimitersCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeColumnsSeparatorsCaption);

			var labelRows = ControlFactory.Label(DataBindingWizardResources.CSVRowDelimiterCaption);
			_rowDelimiterComboBox = ControlFactory.ComboBox(false);
			_mergeConsecutiveRowDelimitersCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.CSVMergeRowSeparatorsCaption);

			var labelQualifier = ControlFactory.Label(DataBindingWizardResources.CSVTextQualifierCaption);
			_textQualifierComboBox = ControlFactory.ComboBox(false);
			// Three rows, each with a label, a combo box and a merge checkbox. The text qualifier
			// row has no checkbox, so its last cell stays empty.
			var tl = ControlFactory.TableLayoutEditors(new[] {
				ControlFactory.Column(125), ControlFactory.ColumnPercent(100), ControlFactory.Column(_columnLastCheckboxWidth)
			}, new[]
			{
				new Control[]
				{
					labelColumns, _columnDelimiterComboBox, _mergeConsecutiveColumnDelimitersCheckBox
				},
				new Control[]
				{
					labelRows, _rowDelimiterComboBox, _mergeConsecutiveRowDelimitersCheckBox
				},
				new Control[]
				{
					labelQualifier, _textQualifierComboBox
				},
			});
			return ControlFactory.Group(DataBindingWizardResources.CSVDelimitersGroupName, tl);
		}

		/// <summary>
		/// The model handles parameter selection; the page only forwards the link click.
		/// </summary>
		private void selectFilePathParameter_Click(object sender, EventArgs e)
		{
			_viewModel.SelectFilePathParameter();
		}

		private void selectFilePathButton_Click(object sender, EventArgs e)
		{
			// The dialog is disposed when the block ends. A cancelled dialog leaves Uri unchanged,
			// and a chosen path reaches the text box through the Uri binding below.
			using (var dlg = new OpenFileDialog())
			{
				dlg.Title = DataBindingWizardResources.CSVOpenFileDialogTitle;
				dlg.Filter = DataBindingWizardResources.CSVOpenFileDialogFilter;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					_viewModel.Uri = dlg.FileName;
				}
			}
		}

		/// <summary>
		/// Formats the start row for the text box, so 5 shows as "5".
		/// </summary>
		private string ConvertUIntToString(uint value)
		{
			return Convert.ToString(value);
		}

		public void BindToModel()
		{
			// Removes bindings from an earlier call before new ones are added.
			ClearBindings();
			// The combo box items come from the model. DisplayMember shows CultureInfo.EnglishName
			// for locales and EncodingInfo.DisplayName for encodings instead of their ToString
			// text.
			_localeComboBox.Items.AddRange(_viewModel.Locales);
			_localeComboBox.DisplayMember = "EnglishName";
			_encodingComboBox.Items.AddRange(_viewModel.Encodings);
			_encodingComboBox.DisplayMember = "DisplayName";
			_textQualifierComboBox.Items.AddRange(_viewModel.GetTextQualifiers());
			_rowDelimiterComboBox.Items.AddRange(_viewModel.GetRowDelimiters());
			_columnDelimiterComboBox.Items.AddRange(_viewModel.GetColumnDelimiters());

			AddBindings(
				_viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (a, b) =>
				{
					a.Uri = b;
				}, new TextBoxAdapter(_uriTextBox, true)),
				_viewModel.TwoWayBind(_dataStartsTextBox, m => m.DataStartsRow, (a, b) =>
				{
					a.DataStartsRow = b;
				}, new DataBindingWizard.Views.TextBoxConverterAdapter<uint>(_dataStartsTextBox,
					a => ConvertUIntToString(a), a => _viewModel.GetValidStartRowValue(a), true)),
				_viewModel.TwoWayBind(_mergeConsecutiveColumnDelimitersCheckBox, m => m.MergeConsecutiveColumnDelimiters, (a, b) =>
				{
					a.MergeConsecutiveColumnDelimiters = b;
				}, new CheckBoxAdapter(_mergeConsecutiveColumnDelimitersCheckBox)),
				_viewModel.TwoWayBind(_mergeConsecutiveRowDelimitersCheckBox, m => m.MergeConsecutiveRowDelimiters, (a, b) =>
				{
					a.MergeConsecutiveRowDelimiters = b;
				}, new CheckBoxAdapter(_mergeConsecutiveRowDelimitersCheckBox)),
				_viewModel.TwoWayBind(_readFieldsFromFirstRowCheckBox, m => m.ReadFieldsFromFirstRow, (a, b) =>
				{
					a.ReadFieldsFromFirstRow = b;
				}, new CheckBoxAdapter(_readFieldsFromFirstRowCheckBox)),
				_viewModel.TwoWayBind(_delimitedRadioButton, m => m.Delimited, (a, b) =>
				{
					a.Delimited = b;
				}, new RadioButtonAdapter(_delimitedRadioButton)),
				_viewModel.TwoWayBind(_fixedRadioButton, m => m.Fixed, (a, b) =>
				{
					a.Fixed = b;
				}, new RadioButtonAdapter(_fixedRadioButton)),
				_viewModel.TwoWayBind(_encodingComboBox, m => m.Encoding, (a, b) =>
				{
					a.Encoding = b;
				}, new ComboBoxValueAdapter<System.Text.EncodingInfo>(_encodingComboBox)),
				_viewModel.TwoWayBind(_localeComboBox, m => m.Locale, (a, b) =>
				{
					a.Locale = b;
				}, new ComboBoxValueAdapter<System.Globalization.CultureInfo>(_localeComboBox)),
				_viewModel.TwoWayBind(_columnDelimiterComboBox, m => m.ColumnDelimiter, (a, b) =>
				{
					a.ColumnDelimiter = b;
				}, new ComboBoxValueAdapter<string>(_columnDelimiterComboBox)),
				_viewModel.TwoWayBind(_rowDelimiterComboBox, m => m.RowDelimiter, (a, b) =>
				{
					a.RowDelimiter = b;
				}, new ComboBoxValueAdapter<string>(_rowDelimiterComboBox)),
				_viewModel.TwoWayBind(_textQualifierComboBox, m => m.TextQualifier, (a, b) =>
				{
					a.TextQualifier = b;
				}, new ComboBoxValueAdapter<string>(_textQualifierComboBox))
			);
		}
	}
}
