/*
 * Builds a WinForms panel for setting up a CSV data connection and keeps its controls in two-way
 * sync with a CsvConnectionViewModel. The constructor stores the view model, builds the control
 * tree, then binds the controls. The layout stacks a header above general, data and delimiters
 * groups. The delimiters group is shown and enabled only while the delimited radio button is
 * checked. The file path can come from an open-file dialog, whose result is written to the view
 * model's Uri.
 */
using System;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class CsvConnectionPanel : BindingPanel
	{
		public CsvConnectionPanel(CsvConnectionViewModel viewModel, ControlFactory dockFiller) : base(dockFiller)
		{
			_viewModel = viewModel;
			InitializeComponent();
			// Binding has to come after InitializeComponent, because BindToModel fills and binds
			// the controls that the create methods assign to fields.
			BindToModel();
		}

		/// <summary>
		/// The layout is suspended while the control tree is built and resumed once at the end.
		/// Auto-scaling is set to DPI with a 96-DPI baseline, so at 144 DPI sizes scale by 1.5.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;

			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			Controls.Add(VStack(new Control[]
			{
				Header(DataBindingWizardResources.CsvConnectionTitle), 
				CreateGeneralGroupBox(),
				CreateDataGroupBox(),
				_delimitersGroupBox = CreateDelimitersGroupBox()
			}));

			ResumeLayout(true);
		}

		private void RadioButton_CheckedChanged(object? sender, EventArgs e)
		{
			// Returns without effect until both fields are assigned, so a CheckedChanged raised
			// while the controls are still being built does nothing.
			if (_delimitersGroupBox == null || _delimitedRadioButton == null)
				return;

			// With the fixed-width option selected, the delimiter settings are both hidden and
			// disabled.
			_delimitersGroupBox.Visible = _delimitedRadioButton.Checked;
			_delimitersGroupBox.Enabled = _delimitedRadioButton.Checked;
		}

		private GroupBox CreateDataGroupBox()
		{
			Label startsAtLabel = Label(DataBindingWizardResources.CSVDataStartsAtRowCaption);

			_dataStartsTextBox = TextBox(a =>
			{
				a.Dock = DockStyle.Fill;
				a.TextAlign = HorizontalAlignment.Right;
			});
			_dataStartsTextBox.KeyPress += DataStartsTextBox_KeyPress;

			_readFieldsFromFirstRowCheckBox = DefaultCheckBox(DataBindingWizardResources.CSVReadFieldNamesFromTheFirstRow, DockStyle.Fill);

			// The columns are a 125-pixel label column, an editor column that takes the remaining
			// width, and a fixed column sized for the checkbox.
			TableLayoutPanel panel = TableLayoutEditors(new[] { Column(125), ColumnPercent(100), Column(_columnLastCheckboxWidth) }, new[]
			{
				new Control[] { startsAtLabel, _dataStartsTextBox, _readFieldsFromFirstRowCheckBox }
			});

			return Group(DataBindingWizardResources.CSVDataGroupName, panel);
		}

		private void DataStartsTextBox_KeyPress(object? sender, KeyPressEventArgs e)
		{
			// Control characters pass through so Backspace and clipboard shortcuts still work.
			// Pasted text is not filtered here, which leaves the binding converter to turn any
			// string into a valid row number.
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		private GroupBox CreateDelimitersGroupBox()
		{
			Label columnDelimiterLabel = Label(DataBindingWizardResources.CSVColumnDelimiterCaption);
			_columnDelimiterComboBox = ComboBox(false, false);
			_mergeConsecutiveColumnDelimitersCheckBox = DefaultCheckBox(DataBindingWizardResources.CSVMergeColumnsSeparatorsCaption, DockStyle.Fill);

			Label rowDelimiterLabel = Label(DataBindingWizardResources.CSVRowDelimiterCaption);
			_rowDelimiterComboBox = ComboBox(false, false);
			_mergeConsecutiveRowDelimitersCheckBox = DefaultCheckBox(DataBindingWizardResources.CSVMergeRowSeparatorsCaption, DockStyle.Fill);

			Label textQualifierLabel = Label(DataBindingWizardResources.CSVTextQualifierCaption);
			_textQualifierComboBox = ComboBox(false, false);

			// The text qualifier row has only two controls, so its checkbox cell stays empty.
			TableLayoutPanel panel = TableLayoutEditors(
				new [] { Column(125), ColumnPercent(100), Column(_columnLastCheckboxWidth) },
				new []
				{
					new Control[] { columnDelimiterLabel, _columnDelimiterComboBox, _mergeConsecutiveColumnDelimitersCheckBox },
					new Control[] { rowDelimiterLabel, _rowDelimiterComboBox, _mergeConsecutiveRowDelimitersCheckBox },
					new Control[] { textQualifierLabel, _textQualifierComboBox }
				});

			return Group(DataBindingWizardResources.CSVDelimitersGroupName, panel);
		}

		private void selectFilePathParameter_Click(object? sender, EventArgs e)
		{
			_viewModel.SelectFilePathParameter();
		}

		private void selectFilePathButton_Click(object? sender, EventArgs e)
		{
			// The using declaration disposes the dialog when the handler returns.
			using var openFileDlg = new OpenFileDialog();
			openFileDlg.Title = DataBindingWizardResources.CSVOpenFileDialogTitle;
			openFileDlg.Filter = DataBindingWizardResources.CSVOpenFileDialogFilter;

			// Cancelling the dialog leaves Uri unchanged.
			if (openFileDlg.ShowDialog() == DialogResult.OK)
			{
				_viewModel.Uri = openFileDlg.FileName;
			}
		}

		private static string ConvertUIntToString(uint u) => Convert.ToString(u);

		public void BindToModel()
		{
			// Removes bindings from any earlier call before new ones are added.
			ClearBindings();

			_localeComboBox.Items.AddRange(_viewModel.Locales);
			// DisplayMember names the property shown for each item, here the culture's English
			// name.
			_localeComboBox.DisplayMember = "EnglishName";

			_encodingComboBox.Items.AddRange(_viewModel.Encodings);
			_encodingComboBox.DisplayMember = "DisplayName";

			// The lists are filled before the bindings are created, so the combo boxes already
			// hold their choices when binding starts.
			_textQualifierComboBox.Items.AddRange(_viewModel.GetTextQualifiers());
			_rowDelimiterComboBox.Items.AddRange(_viewModel.GetRowDelimiters());
			_columnDelimiterComboBox.Items.AddRange(_viewModel.GetColumnDelimiters());

			// Each TwoWayBind pairs a getter, a setter and an adapter. The Uri adapter asks for an
			// asynchronous data-source refresh. The start-row adapter turns the uint into text,
			// and on the way back passes the text through GetValidStartRowValue. Delimited and
			// Fixed are bound as separate flags, one per radio button.
			AddBindings(
				// General
				_viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (m, uri) => m.Uri = uri,
					new TextBoxAdapter(_uriTextBox, refreshDataSourceAsync: true)),
				_viewModel.TwoWayBind(_dataStartsTextBox, m => m.DataStartsRow, (m, dataStartsRow) => m.DataStartsRow = dataStartsRow,
					new TextBoxConverterAdapter<uint>(_dataStartsTextBox, n => ConvertUIntToString(n),
						str => _viewModel.GetValidStartRowValue(str))),
				_viewModel.TwoWayBind(_mergeConsecutiveColumnDelimitersCheckBox, m => m.MergeConsecutiveColumnDelimiters,
					(m, v) => m.MergeConsecutiveColumnDelimiters = v, new CheckBoxAdapter(_mergeConsecutiveColumnDelimitersCheckBox)),
				_viewModel.TwoWayBind(_mergeConsecutiveRowDelimitersCheckBox, m => m.MergeConsecutiveRowDelimiters,
					(m, v) => m.MergeConsecutiveRowDelimiters = v, new CheckBoxAdapter(_mergeConsecutiveRowDelimitersCheckBox)),
				_viewModel.TwoWayBind(_readFieldsFromFirstRowCheckBox, m => m.ReadFieldsFromFirstRow, (m, v) => m.ReadFieldsFromFirstRow = v,
					new CheckBoxAdapter(_readFieldsFromFirstRowCheckBox)),
				_viewModel.TwoWayBind(_delimitedRadioButton, m => m.Delimited, (m, v) => m.Delimited = v, new RadioButtonAdapter(_delimitedRadioButton)),
				_viewModel.TwoWayBind(_fixedRadioButton, m => m.Fixed, (m, v) => m.Fixed = v, new RadioButtonAdapter(_fixedRadioButton)),
				_viewModel.TwoWayBind(_encodingComboBox, m => m.Encoding, (m, v) => m.Encoding = v, new ComboBoxValueAdapter<EncodingInfo>(_encodingComboBox)),
				_viewModel.TwoWayBind(_localeComboBox, m => m.Locale, (m, v) => m.Locale = v, new ComboBoxValueAdapter<System.Globalization.CultureInfo>(_localeComboBox)),
				_viewModel.TwoWayBind(_columnDelimiterComboBox, m => m.ColumnDelimiter, (m, v) => m.ColumnDelimiter = v, new ComboBoxValueAdapter<string>(_columnDelimiterComboBox)),
				_viewModel.TwoWayBind(_rowDelimiterComboBox, m => m.RowDelimiter, (m, v) => m.RowDelimiter = v, new ComboBoxValueAdapter<string>(_rowDelimiterComboBox)),
				_viewModel.TwoWayBind(_textQualifierComboBox, m => m.TextQualifier, (m, v) => m.TextQualifier = v, new ComboBoxValueAdapter<string>(_textQualifierComboBox))
				);
		}
	}
}
