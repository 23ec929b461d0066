/*
 * A modal dialog for editing a CSV connection string. The constructor parses the incoming string
 * into a CsvConnectionString, wraps it in a CsvSettingsViewModel, and binds the controls to that
 * view model, which supplies the preview table, the column list and the enabled state of the
 * buttons. Path checks go through IsValidPath, which asks the optional cached resource locator or
 * else the local file system, and sets the ErrorProvider icon on the path box. Clicking OK
 * serializes the same settings object back into ConnectionString. Cancel leaves the incoming
 * string untouched.
 */
#pragma warning disable CS0659,CS1591,CS0693,CS0649

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Collections.Concurrent;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor
{
	using Dialogs = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
	using Resources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

	/// <summary>
	/// Callers read ConnectionString once the dialog closes; it still equals the constructor
	/// argument unless OK was clicked.
	/// </summary>
	internal class CsvConnectionStringEditorForm : Form
	{
		/// <summary>
		/// Holds the incoming string until buttonOk_Click replaces it with the edited settings.
		/// </summary>
		private string _connectionString;
		/// <summary>
		/// The parsed settings, handed to the view model; buttonOk_Click serializes this same
		/// instance, and the open-file button reads its Path directly.
		/// </summary>
		private readonly CsvConnectionString _csvConnectionString;
		private readonly CsvSettingsViewModel _viewModel;
		/// <summary>
		/// Set when the starting path does not resolve, and cleared only when a file picked in the
		/// dialog resolves. While it is set, cancelling the file dialog shows the not-found error.
		/// </summary>
		private bool _incorrectConnectionString;
		/// <summary>
		/// Null when the caller passes no locator; IsValidPath then falls back to File.Exists.
		/// </summary>
		private readonly ResourceLocator _resourceLocator;

		/// <summary>
		/// Lookup tables for the Parse handlers, which turn the text shown in the encoding and
		/// locale combos back into objects. They are built once per process.
		/// </summary>
		private static readonly Encoding[] Encodings;
		private static readonly CultureInfo[] Locales;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanelMain;
		private Button buttonOk;
		private Button buttonCancel;
		private Panel panelTop;
		private TableLayoutPanel tableLayoutPanelTop;
		private Label labelStartingRow;
		private ComboBox comboBoxDataType;
		private Label labelDataType;
		private ComboBox comboBoxLocale;
		private Label labelLocale;
		private Label labelEncoding;
		private Panel panelSource;
		private Label labelSource;
		private Label labelFilePath;
		private Panel panelFilePath;
		private TableLayoutPanel tableLayoutPanelFilePath;
		private Button buttonOpenCsvFile;
		private TextBox textBoxFilePath;
		private ComboBox comboBoxEncoding;
		private Label labelTextQualifiers;
		private ComboBox comboBoxTextQualifiers;
		private CheckBox checkBoxColumnsHaveHeaders;
		private Label labelColumnSeparator;
		private Label labelRowSeparator;
		private ComboBox comboBoxColumnSeparator;
		private ComboBox comboBoxRowSeparator;
		private CheckBox checkBoxJoinColumnSeparators;
		private CheckBox checkBoxJoinRowSeparators;
		private Panel panelColumns;
		private Label labelColumns;
		private DataGridView dataGridViewColumns;
		private DataGridViewTextBoxColumn columnName;
		private DataGridViewTextBoxColumn columnWidth;
		private DataGridViewComboBoxColumn columnDataType;
		private DataGridView dataGridViewPreview;
		private Panel panelPreview;
		private Label labelPreview;
		private Panel panelColumnsButtons;
		private TableLayoutPanel tableLayoutPanelColumns;
		private Button buttonAddColumn;
		private Button buttonDeleteColumn;
		private Button buttonGetFromPreview;
		private ErrorProvider errorProvider;
		private NumericUpDown numericUpDownStartRow;
		private SplitContainer splitContainer1;

		public string ConnectionString => _connectionString;

		/// <summary>
		/// Runs once, before the first instance is created, so the resource injection is in place
		/// before LocalizeComponent reads Dialogs.Resources.
		/// </summary>
		static CsvConnectionStringEditorForm()
		{
			Encodings = Encoding.GetEncodings()
				.Select(a => a.GetEncoding()).ToArray();

			Locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures).ToArray();

			EmbeddedResourceManager.InjectTo(typeof(Resources), typeof(Dialogs.Resources));
		}

		/// <summary>
		/// resourceLocator may be null; see _resourceLocator.
		/// </summary>
		public CsvConnectionStringEditorForm(string connectionString, ResourceLocator resourceLocator = null)
		{
			// Must come first, because LocalizeComponent and the font assignments below touch the
			// controls it creates.
			InitializeComponent();
			LocalizeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			labelSource.Font = DefaultFontFactory.GetApplicationDefaultFont(12F, FontStyle.Regular);
			labelColumns.Font = DefaultFontFactory.GetApplicationDefaultFont(12F, FontStyle.Regular);
			labelPreview.Font = DefaultFontFactory.GetApplicationDefaultFont(12F, FontStyle.Regular);
			splitContainer1.Panel2.AccessibleName = "PreviewDataGridPanel";
			splitContainer1.Panel1.AccessibleName = "ColumnsDataGridPanel";

			// Wrapping in the cache means repeated path checks for the same name reach the
			// caller's locator only once.
			_resourceLocator = resourceLocator != null ? new CachedResourceLocator(resourceLocator) : null;

			// Each foreach iteration gets its own cb variable, so every handler clears the
			// selection of its own combo box.
			foreach (var cb in tableLayoutPanelTop.Controls.OfType<ComboBox>())
			{
				// One Resize handler per combo box: resizing the layout can leave the combo text
				// selected, so the selection is cleared once the pending layout messages have run.
				tableLayoutPanelTop.Resize += (cc, cd) =>
				{
					// BeginInvoke needs a window handle and must not run on a disposed form, so
					// both are checked before posting and again when the posted call runs.
					if (IsHandleCreated)
					{
						if (!IsDisposed)
						{
							BeginInvoke(new MethodInvoker(() =>
							{
								if (IsDisposed)
									return;
								if (!cb.Focused)
									cb.SelectionLength = 0;
							}));
						}
					}
				};
			}

			// The parsed settings object is created before the view model, which is built over it.
			_connectionString = connectionString;
			_csvConnectionString = new CsvConnectionString(_connectionString);
			_viewModel = new CsvSettingsViewModel(_csvConnectionString, _resourceLocator);
			// With auto-generation off, the grid shows only the three designer columns, bound by
			// DataPropertyName to Name, Width and Type.
			dataGridViewColumns.AutoGenerateColumns = false;
			// Catches errors the grid raises while pushing a cell value into a column view model.
			dataGridViewColumns.DataError += DataGridViewColumnsOnDataError;
			// Start row is 1-based; the designer sets only the upper limit.
			numericUpDownStartRow.Minimum = 1;
			// A path that does not resolve is left out of the text box and marks the connection
			// string as incorrect, which later controls whether the open-file button shows the
			// error.
			if (IsValidPath(_viewModel.Path))
			{
				textBoxFilePath.Text = _viewModel.Path;
			}
			else
			{
				_incorrectConnectionString = true;
			}
			// Attached after the text box is filled, so the initial assignment neither pushes the
			// path back nor re-runs the check.
			textBoxFilePath.TextChanged += (ce, cg) =>
			{
				_viewModel.Path = ((TextBox)ce).Text;
				// Called only to refresh the error icon; the result is not used.
				IsValidPath(_viewModel.Path);
			};

			// Filling comes before binding so the bound combos already hold their items when the
			// first values arrive. UpdateControlsVisibility then applies the starting data type.
			FillComboBoxes();
			BindValues();
			UpdateControlsVisibility();
			// Switching between fixed and delimited layout shows or hides the separator controls
			// and the width column.
			_viewModel.PropertyChanged += (ch, ci) =>
			{
				if (ci.PropertyName == nameof(CsvSettingsViewModel.DataType))
					UpdateControlsVisibility();
			};
		}

		/// <summary>
		/// Without this handler the grid would show its own default error dialog for the failed
		/// value.
		/// </summary>
		private void DataGridViewColumnsOnDataError(object a, DataGridViewDataErrorEventArgs b)
		{
			// Width values outside the allowed range arrive from the column view model as
			// ArgumentOutOfRangeException with ParamName "Width"; these get the same message as
			// the cell validation.
			if (b.Exception is ArgumentOutOfRangeException c && c.ParamName == "Width")
			{
				MessageBox.Show(this, string.Format(Resources.CsvColumnWidthError, 1, int.MaxValue),
					Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show(Resources.ErrorCaption, b.Exception.Message);
			}
		}

		/// <summary>
		/// Must run after InitializeComponent, which creates these controls and applies the form's
		/// designer resources that these strings replace.
		/// </summary>
		private void LocalizeComponent()
		{
			Text = Dialogs.Resources.CsvConnectionStringEditorForm_Text;
			buttonAddColumn.Text = Dialogs.Resources.CsvConnectionStringEditorForm_buttonAddColumnText;
			buttonCancel.Text = Dialogs.Resources.CsvConnectionStringEditorForm_buttonCancelText;
			buttonDeleteColumn.Text = Dialogs.Resources.CsvConnectionStringEditorForm_buttonDeleteColumnText;
			buttonGetFromPreview.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_buttonGetFromPreviewText;
			buttonOk.Text = Dialogs.Resources.CsvConnectionStringEditorForm_buttonOkText;
			buttonOpenCsvFile.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_buttonOpenCsvFileText;
			checkBoxColumnsHaveHeaders.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_checkBoxColumnsHaveHeadersText;
			checkBoxJoinColumnSeparators.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_checkBoxJoinColumnSeparatorsText;
			checkBoxJoinRowSeparators.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_checkBoxJoinRowSeparatorsText;
			columnDataType.HeaderText = Dialogs
				.Resources.CsvConnectionStringEditorForm_columnDataTypeHeaderText;
			columnName.HeaderText = Dialogs.Resources.CsvConnectionStringEditorForm_columnNameHeaderText;
			columnWidth.HeaderText = Dialogs
				.Resources.CsvConnectionStringEditorForm_columnWidthHeaderText;
			labelColumnSeparator.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_labelColumnSeparatorText;
			labelColumns.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelColumnsText;
			labelDataType.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelDataTypeText;
			labelEncoding.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelEncodingText;
			labelFilePath.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelFilePathText;
			labelLocale.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelLocaleText;
			labelPreview.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelPreviewText;
			labelRowSeparator.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelRowSeparatorText;
			labelSource.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelSourceText;
			labelStartingRow.Text = Dialogs.Resources.CsvConnectionStringEditorForm_labelStartingRowText;
			labelTextQualifiers.Text = Dialogs
				.Resources.CsvConnectionStringEditorForm_labelTextQualifiersText;
		}

		/// <summary>
		/// Encodings are sorted by name and locales by display name; each combo shows Value and
		/// binds Key.
		/// </summary>
		private void FillComboBoxes()
		{
			// This list is built separately from the static Encodings array, but both come from
			// Encoding.GetEncodings. Because the names match, EncodingBindingOnParse finds the
			// shown item; if two encodings share a name, the first one in the array wins.
			comboBoxEncoding.DataSource = Encoding.GetEncodings()
				.Select(a => a.GetEncoding())
				.OrderBy(a => a.EncodingName)
				.Select(a => new KeyValuePair<Encoding, string>(a, a.EncodingName))
				.ToList();
			comboBoxEncoding.DisplayMember = "Value";
			comboBoxEncoding.ValueMember = "Key";

			comboBoxLocale.DataSource = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
				.Select(a => new KeyValuePair<CultureInfo, string>(a, a.DisplayName))
				.OrderBy(a => a.Value)
				.ToList();
			comboBoxLocale.DisplayMember = "Value";
			comboBoxLocale.ValueMember = "Key";

			// Each item pairs the enum value with its localized name, and the SelectedValue
			// binding carries the enum value.
			comboBoxDataType.DataSource = Enum.GetValues(typeof(CsvDataType)).Cast<CsvDataType>()
				.Select(a => new KeyValuePair<CsvDataType, string>(a, GetDisplayName(a))).ToList();
			comboBoxDataType.DisplayMember = "Value";
			comboBoxDataType.ValueMember = "Key";

			// Only the keys (the display strings) of the predefined values are listed. These
			// combos bind on Text, so the view model receives the shown string.
			comboBoxColumnSeparator.DataSource = CsvSettingsViewModel.PredefinedValues.ColumnSeparators
				.Select(a => a.Key).ToList();
			comboBoxRowSeparator.DataSource = CsvSettingsViewModel.PredefinedValues.RowSeparators
				.Select(a => a.Key).ToList();
			comboBoxTextQualifiers.DataSource = CsvSettingsViewModel.PredefinedValues.TextQualifiers
				.Select(a => a.Key).ToList();
			// The type cells offer every CsvConnectionString.ColumnType value for the Type
			// property.
			columnDataType.DataSource = Enum.GetValues(typeof(CsvConnectionString.ColumnType));
		}

		/// <summary>
		/// Values other than Fixed and Delimited fall back to the enum's own name.
		/// </summary>
		private static string GetDisplayName(CsvDataType a)
		{
			switch (a)
			{
				case CsvDataType.Fixed:
					return Resources.CsvDataType_Fixed;
				case CsvDataType.Delimited:
					return Resources.CsvDataType_Delimited;
				default:
					return a.ToString();
			}
		}

		/// <summary>
		/// Most bindings push values to the view model on each property change, so the preview and
		/// the OK state follow each edit.
		/// </summary>
		private void BindValues()
		{
			// Formatting is enabled only for the encoding and locale bindings, so their Format and
			// Parse handlers run; the other bindings pass values through unchanged.
			var encodingBinding = comboBoxEncoding.DataBindings.Add(
				nameof(ComboBox.Text), _viewModel, nameof(CsvSettingsViewModel.Encoding), true,
				DataSourceUpdateMode.OnPropertyChanged);
			encodingBinding.Format += EncodingBindingOnFormat;
			encodingBinding.Parse += EncodingBindingOnParse;

			var localeBinding = comboBoxLocale.DataBindings.Add(nameof(ComboBox.Text), _viewModel,
				nameof(CsvSettingsViewModel.Locale), true, DataSourceUpdateMode.OnPropertyChanged);
			localeBinding.Format += LocaleBindingOnFormat;
			localeBinding.Parse += LocaleBindingOnParse;

			// The start row binding writes the value on each change. The spinner's range, 1 up to
			// the designer maximum, bounds what reaches DataStartLine.
			numericUpDownStartRow.DataBindings.Add(nameof(NumericUpDown.Value), _viewModel,
				nameof(CsvSettingsViewModel.DataStartLine), false, DataSourceUpdateMode.OnPropertyChanged);

			checkBoxColumnsHaveHeaders.DataBindings.Add(nameof(CheckBox.Checked), _viewModel,
				nameof(CsvSettingsViewModel.HasHeaders), false, DataSourceUpdateMode.OnPropertyChanged);

			comboBoxDataType.DataBindings.Add(nameof(ComboBox.SelectedValue), _viewModel,
				nameof(CsvSettingsViewModel.DataType), false, DataSourceUpdateMode.OnPropertyChanged);

			comboBoxTextQualifiers.DataBindings.Add(nameof(ComboBox.Text), _viewModel,
				nameof(CsvSettingsViewModel.TextQualifier), false, DataSourceUpdateMode.OnPropertyChanged);

			comboBoxColumnSeparator.DataBindings.Add(nameof(ComboBox.Text), _viewModel,
				nameof(CsvSettingsViewModel.ColumnsSeparator), false, DataSourceUpdateMode.OnPropertyChanged);

			comboBoxRowSeparator.DataBindings.Add(nameof(ComboBox.Text), _viewModel,
				nameof(CsvSettingsViewModel.RowSeparator), false, DataSourceUpdateMode.OnPropertyChanged);

			checkBoxJoinColumnSeparators.DataBindings.Add(nameof(CheckBox.Checked), _viewModel,
				nameof(CsvSettingsViewModel.JoinColumnsSeparators), false,
				DataSourceUpdateMode.OnPropertyChanged);

			checkBoxJoinRowSeparators.DataBindings.Add(nameof(CheckBox.Checked), _viewModel,
				nameof(CsvSettingsViewModel.JoinRowsSeparators), false,
				DataSourceUpdateMode.OnPropertyChanged);

			// The add and delete buttons are shown only while the view model allows column edits.
			buttonAddColumn.DataBindings.Add(nameof(CheckBox.Visible), _viewModel,
				nameof(CsvSettingsViewModel.AllowAddRemoveColumns), false, DataSourceUpdateMode.OnValidation);

			buttonDeleteColumn.DataBindings.Add(nameof(CheckBox.Visible), _viewModel,
				nameof(CsvSettingsViewModel.AllowAddRemoveColumns), false, DataSourceUpdateMode.OnValidation);

			// The grid is bound to the Columns collection itself, so the add and delete handlers
			// change that collection and then call Refresh.
			dataGridViewColumns.DataSource = _viewModel.Columns;
			dataGridViewColumns.CellValidating += DataGridViewColumns_CellValidating;

			// No preview yet (no file found) shows an empty table: Mono's binding passes a null value to an object
			// property as DBNull, which DataGridView.DataSource refuses.
			dataGridViewPreview.DataBindings.Add(nameof(DataGridView.DataSource), _viewModel,
				nameof(CsvSettingsViewModel.PreviewTable), true, DataSourceUpdateMode.OnPropertyChanged, new DataTable());

			// Both button states follow view model flags, so the form itself never enables or
			// disables these buttons.
			buttonGetFromPreview.DataBindings.Add(nameof(Button.Enabled), _viewModel,
				nameof(CsvSettingsViewModel.GetFromPreviewEnabled), false,
				DataSourceUpdateMode.OnPropertyChanged);

			buttonOk.DataBindings.Add(nameof(Button.Enabled), _viewModel,
				nameof(CsvSettingsViewModel.OkEnabled), false, DataSourceUpdateMode.OnPropertyChanged);
		}
		/// <summary>
		/// Column index 1 is the width column. Widths are checked only for the fixed layout and
		/// must parse as an int of at least 1; a bad value keeps the cell in edit mode.
		/// </summary>
		private void DataGridViewColumns_CellValidating(object a, DataGridViewCellValidatingEventArgs b)
		{
			// safeSupplyVariable is the width column's index, following the order columnName,
			// columnWidth, columnDataType set in InitializeComponent.
			const int safeSupplyVariable = 1;

			if (b.ColumnIndex == safeSupplyVariable)
			{
				// In the delimited layout the width column is hidden, so its values are not
				// checked.
				if (_viewModel.DataType == CsvDataType.Fixed)
				{
					// For example, "0", "-3" or "abc" are rejected; "12" is accepted.
					if (!int.TryParse(b.FormattedValue?.ToString(), out int width) || width < 1)
					{
						b.Cancel = true;
						MessageBox.Show(this, string.Format(Resources.CsvColumnWidthError, 1, int.MaxValue),
							Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// With the empty fallback table the grid has no columns and the loop does nothing.
		/// </summary>
		private void dataGridViewPreview_DataBindingComplete(object a, DataGridViewBindingCompleteEventArgs b)
		{
			// Column headers come from the preview table's captions, looked up by each grid
			// column's name.
			var preview = dataGridViewPreview.DataSource as DataTable;

			foreach (DataGridViewColumn column in dataGridViewPreview.Columns)
			{
				column.HeaderText = preview.Columns[column.Name].Caption;
				// An explicit True lets the user widen preview columns even though the grid's
				// AllowUserToResizeColumns is false.
				column.Resizable = DataGridViewTriState.True;
			}
		}

		/// <summary>
		/// The encoding combo binds to its Text, so the view model's Encoding is shown by its
		/// EncodingName.
		/// </summary>
		private void EncodingBindingOnFormat(object a, ConvertEventArgs b)
		{
			// A null encoding shows as empty text.
			var encoding = b.Value as Encoding;
			b.Value =  encoding == null ? string.Empty : encoding.EncodingName;
		}

		/// <summary>
		/// Text that matches no known encoding name keeps the current encoding instead of setting
		/// null.
		/// </summary>
		private void EncodingBindingOnParse(object a, ConvertEventArgs b)
		{
			// The combo's text arrives here as the binding value.
			var encodingName = (string)b.Value;
			var encoding = Encodings.FirstOrDefault(by => by.EncodingName == encodingName) ??
						   _viewModel.Encoding;
			b.Value = encoding;
		}

		/// <summary>
		/// Shows the locale by DisplayName, the same text the combo items use, so the bound locale
		/// matches an item.
		/// </summary>
		private void LocaleBindingOnFormat(object a, ConvertEventArgs b)
		{
			var culture = b.Value as CultureInfo;
			b.Value = culture == null ? string.Empty : culture.DisplayName;
		}

		/// <summary>
		/// Unknown locale text keeps the current locale instead of setting null.
		/// </summary>
		private void LocaleBindingOnParse(object a, ConvertEventArgs b)
		{
			var localeName = (string)b.Value;
			// The lookup matches on DisplayName, the text the combo shows.
			var culture = Locales.FirstOrDefault(by => by.DisplayName == localeName) ?? _viewModel.Locale;
			b.Value = culture;
		}
		private void UpdateControlsVisibility()
		{
			// Controls tagged "Delimited" are shown only for the delimited layout; the width
			// column only for the fixed one.
			var delimitedVisible = _viewModel.DataType == CsvDataType.Delimited;
			// The Tag values are set in InitializeComponent on the text qualifier, separator and
			// join controls and their labels.
			tableLayoutPanelTop.Controls.Cast<Control>().Where(a => a.Tag == "Delimited").ForEach(a =>
			{
				a.Visible = delimitedVisible;
			});
			columnWidth.Visible = !delimitedVisible;
		}

		private void buttonOpenCsvFile_Click(object a, EventArgs b)
		{
			// The typed path is pushed to the view model first, so even a cancelled file dialog
			// leaves the view model holding this text.
			var cp = textBoxFilePath.Text;

			_viewModel.Path = cp;

			if (IsValidPath(cp))
			{
				// A web address that resolves skips the file dialog and only refreshes the
				// preview.
				if (_csvConnectionString.Path.Trim().StartsWith("https://") || _csvConnectionString.Path.Trim().StartsWith("http://"))
				{
					_viewModel.UpdatePreview();
					return;
				}
			}

			// Every other case opens the file dialog, including a valid local path and a web
			// address that does not resolve.
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// The title and filter are read by resource name from the Resources type.
			var rm = new ResourceManager(typeof(Resources));
			openFileDialog.Title = rm.GetString("CsvFileTypeEditor_OpenFileTitle");
			openFileDialog.Filter = rm.GetString("CsvFileTypeEditor_Filter");
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Setting the text box also raises its TextChanged handler, which assigns the same
				// path again and refreshes the error icon.
				_viewModel.Path = openFileDialog.FileName;
				textBoxFilePath.Text = openFileDialog.FileName;
				if (IsValidPath(_viewModel.Path))
				{
					_incorrectConnectionString = false;
				}
			}
			else if (_incorrectConnectionString)
			{
				errorProvider.SetError(textBoxFilePath, Resources.ErrorFileNotFound);
			}
		}

		/// <summary>
		/// Returns true only when a non-empty path resolves, through the resource locator when one
		/// is given, or otherwise to an existing local file. An empty path clears the error icon
		/// but still returns false.
		/// </summary>
		private bool IsValidPath(string cp)
		{
			// Every branch below assigns cq, so its starting value never reaches the return.
			bool cq = true;
			// When a locator is present, File.Exists is never consulted, even for a local path.
			if (!string.IsNullOrEmpty(cp) && _resourceLocator != null)
			{
				try
				{
					// A null stream and any exception from the locator are both treated as "file
					// not found".
					if (_resourceLocator.GetResource(new ResourceInfo(cp, ResourceType.DataFile)).Value == null)
					{
						errorProvider.SetError(textBoxFilePath, Resources.ErrorFileNotFound);
						cq = false;
					}
					else
					{
						errorProvider.SetError(textBoxFilePath, string.Empty);
					}
				}
				catch (Exception)
				{
					errorProvider.SetError(textBoxFilePath, Resources.ErrorFileNotFound);
					cq = false;
				}
			}
			else if (!string.IsNullOrEmpty(cp) && !File.Exists(cp))
			{
				errorProvider.SetError(textBoxFilePath, Resources.ErrorFileNotFound);
				cq = false;
			}
			else
			{
				errorProvider.SetError(textBoxFilePath, "");
				cq = !string.IsNullOrEmpty(cp);
			}
			return cq;
		}

		/// <summary>
		/// The new column starts with CsvConnectionString.Column's default values and appears after
		/// the grid refresh.
		/// </summary>
		private void buttonAddColumn_Click(object a, EventArgs b)
		{
			var column = new CsvColumnViewModel(new CsvConnectionString.Column());
			_viewModel.Columns.Add(column);
			dataGridViewColumns.Refresh();
		}

		/// <summary>
		/// Removes only the row holding the current cell; it does nothing when no row is current or
		/// the row is not bound to a column view model.
		/// </summary>
		private void buttonDeleteColumn_Click(object a, EventArgs b)
		{
			if (dataGridViewColumns.CurrentRow != null)
			{
				if (dataGridViewColumns.CurrentRow.DataBoundItem != null)
				{
					CsvColumnViewModel column = dataGridViewColumns.CurrentRow.DataBoundItem as
						CsvColumnViewModel;
					if (column != null)
					{
						_viewModel.Columns.Remove(column);
						dataGridViewColumns.Refresh();
					}
				}
			}
		}

		/// <summary>
		/// The Click handler runs before ShowDialog returns, so ConnectionString is up to date when
		/// the caller reads it after OK.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			// Builds the result string from the settings object the view model edits; the dialog
			// result itself comes from the button's DialogResult.
			_connectionString = _csvConnectionString.ToString();
		}

		/// <summary>
		/// The button can only be clicked while the view model's GetFromPreviewEnabled flag is
		/// true.
		/// </summary>
		private void buttonGetFromPreview_Click(object sender, EventArgs e)
		{
			_viewModel.GetFromPreview();
		}

		private void dataGridViewPreview_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			// Keeps the display order the same as the order the preview columns are added.
			e.Column.DisplayIndex = e.Column.Index;
		}

		/// <summary>
		/// The editing TextBox is reused across cells, so the width handlers are attached only
		/// while a width cell is edited and removed for other columns.
		/// </summary>
		private void dataGridViewColumns_EditingControlShowing(object sender,
			DataGridViewEditingControlShowingEventArgs e)
		{
			// The type column edits through a combo box, not a TextBox, so its editing control is
			// left alone.
			if (e.Control is TextBox tb)
			{
				// Index 1 is the width column, as in DataGridViewColumns_CellValidating.
				if (dataGridViewColumns.CurrentCell.ColumnIndex == 1)
				{
					tb.KeyPress += tb_WidthKeyPress;
					tb.TextChanged += TextBoxOnWidthChanged;
				}
				else
				{
					tb.KeyPress -= tb_WidthKeyPress;
					tb.TextChanged -= TextBoxOnWidthChanged;
				}
			}
		}

		/// <summary>
		/// Keeps the width text within int range: a digits-only value that overflows loses its last
		/// digit, and any other text that fails to convert becomes "1". For example, "99999999999"
		/// becomes "9999999999", still too large, and is shortened again by the next change.
		/// </summary>
		private void TextBoxOnWidthChanged(object s, EventArgs a)
		{
			if (s is TextBox tb)
			{
				if (dataGridViewColumns.CurrentCell.ColumnIndex == 1)
				{
					// Empty text is allowed while typing so the user can clear the cell. In the
					// fixed layout, CellValidating then rejects the empty value because
					// int.TryParse fails.
					if (tb.Text != string.Empty)
					{
						bool isNumber = tb.Text.All(Char.IsDigit);
						try
						{
							// Used only as a test: a FormatException or OverflowException sends
							// control to the catch, and the parsed value is discarded.
							Convert.ToInt32(tb.Text);
						}
						catch
						{
							// Assigning Text raises TextChanged again, so this handler re-runs on
							// the new text at once.
							tb.Text = isNumber ? tb.Text.Substring(0, tb.Text.Length - 1) : "1";
							// Moves the caret to the end of the corrected text.
							tb.Select(tb.Text.Length, tb.Text.Length);
						}
					}
				}
			}
		}

		/// <summary>
		/// Blocks every key except digits and Backspace (char 8) while editing a width cell.
		/// </summary>
		private void tb_WidthKeyPress(object sender, KeyPressEventArgs e)
		{
			// Char.IsNumber also lets through numerals such as superscripts.
			// TextBoxOnWidthChanged's IsDigit test then fails, and the text becomes 1.
			if (!Char.IsNumber(e.KeyChar))
			{
				if (dataGridViewColumns.CurrentCell.ColumnIndex == 1)
					if (e.KeyChar != (char)8)
					{
						e.Handled = true;
					}
			}
		}

		/// <summary>
		/// components owns the ErrorProvider, so disposing it releases the provider along with the
		/// form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: the settings grid on top, then the column list on the left of
		/// splitContainer1 and the preview on its right, with OK and Cancel below. Controls tagged
		/// Delimited are the ones UpdateControlsVisibility hides for the fixed layout. Layout is
		/// suspended until every control is configured.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(CsvConnectionStringEditorForm));
			tableLayoutPanelMain = new TableLayoutPanel();
			buttonOk = new Button();
			buttonCancel = new Button();
			panelTop = new Panel();
			tableLayoutPanelTop = new TableLayoutPanel();
			comboBoxDataType = new ComboBox();
			comboBoxLocale = new ComboBox();
			comboBoxEncoding = new ComboBox();
			comboBoxTextQualifiers = new ComboBox();
			checkBoxColumnsHaveHeaders = new CheckBox();
			comboBoxColumnSeparator = new ComboBox();
			comboBoxRowSeparator = new ComboBox();
			checkBoxJoinColumnSeparators = new CheckBox();
			checkBoxJoinRowSeparators = new CheckBox();
			dataGridViewColumns = new DataGridView();
			columnName = new DataGridViewTextBoxColumn();
			columnWidth = new DataGridViewTextBoxColumn();
			columnDataType = new DataGridViewComboBoxColumn();
			labelStartingRow = new Label();
			labelDataType = new Label();
			labelLocale = new Label();
			labelEncoding = new Label();
			panelSource = new Panel();
			labelSource = new Label();
			labelFilePath = new Label();
			panelFilePath = new Panel();
			tableLayoutPanelFilePath = new TableLayoutPanel();
			buttonOpenCsvFile = new Button();
			textBoxFilePath = new TextBox();
			labelTextQualifiers = new Label();
			labelColumnSeparator = new Label();
			labelRowSeparator = new Label();
			panelColumns = new Panel();
			labelColumns = new Label();
			dataGridViewPreview = new DataGridView();
			panelPreview = new Panel();
			labelPreview = new Label();
			panelColumnsButtons = new Panel();
			tableLayoutPanelColumns = new TableLayoutPanel();
			buttonGetFromPreview = new Button();
			buttonAddColumn = new Button();
			buttonDeleteColumn = new Button();
			numericUpDownStartRow = new NumericUpDown();
			errorProvider = new ErrorProvider(components);
			splitContainer1 = new SplitContainer();
			splitContainer1.BorderStyle = BorderStyle.FixedSingle;
			tableLayoutPanelMain.SuspendLayout();
			panelTop.SuspendLayout();
			tableLayoutPanelTop.SuspendLayout();
			((ISupportInitialize)dataGridViewColumns).BeginInit();
			panelSource.SuspendLayout();
			panelFilePath.SuspendLayout();
			tableLayoutPanelFilePath.SuspendLayout();
			panelColumns.SuspendLayout();
			((ISupportInitialize)dataGridViewPreview).BeginInit();
			panelPreview.SuspendLayout();
			panelColumnsButtons.SuspendLayout();
			tableLayoutPanelColumns.SuspendLayout();
			((ISupportInitialize)numericUpDownStartRow).BeginInit();
			((ISupportInitialize)errorProvider).BeginInit();
			((ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			SuspendLayout();
			//
			// tableLayoutPanelMain
			//
			resources.ApplyResources(tableLayoutPanelMain, "tableLayoutPanelMain");
			tableLayoutPanelMain.Controls.Add(buttonOk, 1, 1);
			tableLayoutPanelMain.Controls.Add(buttonCancel, 2, 1);
			tableLayoutPanelMain.Controls.Add(panelTop, 0, 0);
			tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			//
			// buttonOk
			//
			buttonOk.DialogResult = DialogResult.OK;
			resources.ApplyResources(buttonOk, "buttonOk");
			buttonOk.Name = "buttonOk";
			buttonOk.UseVisualStyleBackColor = true;
			buttonOk.Click += buttonOk_Click;
			//
			// buttonCancel
			//
			buttonCancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			//
			// panelTop
			//
			tableLayoutPanelMain.SetColumnSpan(panelTop, 3);
			panelTop.Controls.Add(tableLayoutPanelTop);
			resources.ApplyResources(panelTop, "panelTop");
			panelTop.Name = "panelTop";
			//
			// tableLayoutPanelTop
			//
			resources.ApplyResources(tableLayoutPanelTop, "tableLayoutPanelTop");
			tableLayoutPanelTop.Controls.Add(comboBoxDataType, 1, 3);
			tableLayoutPanelTop.Controls.Add(comboBoxLocale, 4, 2);
			tableLayoutPanelTop.Controls.Add(comboBoxEncoding, 1, 2);
			tableLayoutPanelTop.Controls.Add(comboBoxTextQualifiers, 1, 4);
			tableLayoutPanelTop.Controls.Add(checkBoxColumnsHaveHeaders, 4, 4);
			tableLayoutPanelTop.Controls.Add(comboBoxColumnSeparator, 1, 5);
			tableLayoutPanelTop.Controls.Add(comboBoxRowSeparator, 4, 5);
			tableLayoutPanelTop.Controls.Add(checkBoxJoinColumnSeparators, 1, 6);
			tableLayoutPanelTop.Controls.Add(checkBoxJoinRowSeparators, 4, 6);
			tableLayoutPanelTop.Controls.Add(labelStartingRow, 3, 3);
			tableLayoutPanelTop.Controls.Add(labelDataType, 0, 3);
			tableLayoutPanelTop.Controls.Add(labelLocale, 3, 2);
			tableLayoutPanelTop.Controls.Add(labelEncoding, 0, 2);
			tableLayoutPanelTop.Controls.Add(panelSource, 0, 0);
			tableLayoutPanelTop.Controls.Add(labelFilePath, 0, 1);
			tableLayoutPanelTop.Controls.Add(panelFilePath, 1, 1);
			tableLayoutPanelTop.Controls.Add(labelTextQualifiers, 0, 4);
			tableLayoutPanelTop.Controls.Add(labelColumnSeparator, 0, 5);
			tableLayoutPanelTop.Controls.Add(labelRowSeparator, 3, 5);
			tableLayoutPanelTop.Controls.Add(panelColumns, 0, 7);
			tableLayoutPanelTop.Controls.Add(panelColumnsButtons, 1, 7);
			tableLayoutPanelTop.Controls.Add(numericUpDownStartRow, 4, 3);
			tableLayoutPanelTop.Controls.Add(splitContainer1, 0, 8);
			tableLayoutPanelTop.Name = "tableLayoutPanelTop";
			//
			// comboBoxDataType
			//
			resources.ApplyResources(comboBoxDataType, "comboBoxDataType");
			comboBoxDataType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxDataType.FormattingEnabled = true;
			comboBoxDataType.Name = "comboBoxDataType";
			//
			// comboBoxLocale
			//
			resources.ApplyResources(comboBoxLocale, "comboBoxLocale");
			comboBoxLocale.FormattingEnabled = true;
			comboBoxLocale.Name = "comboBoxLocale";
			//
			// comboBoxEncoding
			//
			resources.ApplyResources(comboBoxEncoding, "comboBoxEncoding");
			comboBoxEncoding.FormattingEnabled = true;
			comboBoxEncoding.Name = "comboBoxEncoding";
			//
			// comboBoxTextQualifiers
			//
			resources.ApplyResources(comboBoxTextQualifiers, "comboBoxTextQualifiers");
			comboBoxTextQualifiers.FormattingEnabled = true;
			comboBoxTextQualifiers.Name = "comboBoxTextQualifiers";
			comboBoxTextQualifiers.Tag = "Delimited";
			//
			// checkBoxColumnsHaveHeaders
			//
			resources.ApplyResources(checkBoxColumnsHaveHeaders, "checkBoxColumnsHaveHeaders");
			checkBoxColumnsHaveHeaders.Name = "checkBoxColumnsHaveHeaders";
			checkBoxColumnsHaveHeaders.UseVisualStyleBackColor = true;
			//
			// comboBoxColumnSeparator
			//
			resources.ApplyResources(comboBoxColumnSeparator, "comboBoxColumnSeparator");
			comboBoxColumnSeparator.FormattingEnabled = true;
			comboBoxColumnSeparator.Name = "comboBoxColumnSeparator";
			comboBoxColumnSeparator.Tag = "Delimited";
			//
			// comboBoxRowSeparator
			//
			resources.ApplyResources(comboBoxRowSeparator, "comboBoxRowSeparator");
			comboBoxRowSeparator.FormattingEnabled = true;
			comboBoxRowSeparator.Name = "comboBoxRowSeparator";
			comboBoxRowSeparator.Tag = "Delimited";
			//
			// checkBoxJoinColumnSeparators
			//
			resources.ApplyResources(checkBoxJoinColumnSeparators, "checkBoxJoinColumnSeparators");
			checkBoxJoinColumnSeparators.Name = "checkBoxJoinColumnSeparators";
			checkBoxJoinColumnSeparators.Tag = "Delimited";
			checkBoxJoinColumnSeparators.UseVisualStyleBackColor = true;
			//
			// checkBoxJoinRowSeparators
			//
			resources.ApplyResources(checkBoxJoinRowSeparators, "checkBoxJoinRowSeparators");
			checkBoxJoinRowSeparators.Name = "checkBoxJoinRowSeparators";
			checkBoxJoinRowSeparators.Tag = "Delimited";
			checkBoxJoinRowSeparators.UseVisualStyleBackColor = true;
			//
			// dataGridViewColumns
			//
			dataGridViewColumns.AllowUserToAddRows = false;
			dataGridViewColumns.AllowUserToDeleteRows = false;
			dataGridViewColumns.AllowUserToResizeColumns = false;
			dataGridViewColumns.AllowUserToResizeRows = false;
			dataGridViewColumns.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dataGridViewColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			dataGridViewColumns.BackgroundColor = SystemColors.ControlLightLight;
			dataGridViewColumns.BorderStyle = BorderStyle.Fixed3D;
			dataGridViewColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewColumns.Columns.AddRange(new DataGridViewColumn[] { columnName, columnWidth, columnDataType });
			resources.ApplyResources(dataGridViewColumns, "dataGridViewColumns");
			dataGridViewColumns.EditMode = DataGridViewEditMode.EditOnEnter;
			dataGridViewColumns.MultiSelect = false;
			dataGridViewColumns.Name = "dataGridViewColumns";
			dataGridViewColumns.RowHeadersVisible = false;
			dataGridViewColumns.StandardTab = true;
			dataGridViewColumns.EditingControlShowing += dataGridViewColumns_EditingControlShowing;
			//
			// columnName
			//
			columnName.DataPropertyName = "Name";
			resources.ApplyResources(columnName, "columnName");
			columnName.Name = "columnName";
			columnName.Resizable = DataGridViewTriState.True;
			columnName.SortMode = DataGridViewColumnSortMode.NotSortable;
			//
			// columnWidth
			//
			columnWidth.DataPropertyName = "Width";
			resources.ApplyResources(columnWidth, "columnWidth");
			columnWidth.Name = "columnWidth";
			//
			// columnDataType
			//
			columnDataType.DataPropertyName = "Type";
			resources.ApplyResources(columnDataType, "columnDataType");
			columnDataType.Name = "columnDataType";
			columnDataType.Resizable = DataGridViewTriState.True;
			columnDataType.SortMode = DataGridViewColumnSortMode.Automatic;
			//
			// labelStartingRow
			//
			resources.ApplyResources(labelStartingRow, "labelStartingRow");
			labelStartingRow.Name = "labelStartingRow";
			//
			// labelDataType
			//
			resources.ApplyResources(labelDataType, "labelDataType");
			labelDataType.Name = "labelDataType";
			//
			// labelLocale
			//
			resources.ApplyResources(labelLocale, "labelLocale");
			labelLocale.Name = "labelLocale";
			//
			// labelEncoding
			//
			resources.ApplyResources(labelEncoding, "labelEncoding");
			labelEncoding.Name = "labelEncoding";
			//
			// panelSource
			//
			panelSource.Controls.Add(labelSource);
			resources.ApplyResources(panelSource, "panelSource");
			panelSource.Name = "panelSource";
			//
			// labelSource
			//
			resources.ApplyResources(labelSource, "labelSource");
			labelSource.Name = "labelSource";
			//
			// labelFilePath
			//
			resources.ApplyResources(labelFilePath, "labelFilePath");
			labelFilePath.Name = "labelFilePath";
			//
			// panelFilePath
			//
			tableLayoutPanelTop.SetColumnSpan(panelFilePath, 4);
			panelFilePath.Controls.Add(tableLayoutPanelFilePath);
			resources.ApplyResources(panelFilePath, "panelFilePath");
			panelFilePath.Name = "panelFilePath";
			//
			// tableLayoutPanelFilePath
			//
			resources.ApplyResources(tableLayoutPanelFilePath, "tableLayoutPanelFilePath");
			tableLayoutPanelFilePath.Controls.Add(buttonOpenCsvFile, 1, 0);
			tableLayoutPanelFilePath.Controls.Add(textBoxFilePath, 0, 0);
			tableLayoutPanelFilePath.Name = "tableLayoutPanelFilePath";
			//
			// buttonOpenCsvFile
			//
			resources.ApplyResources(buttonOpenCsvFile, "buttonOpenCsvFile");
			buttonOpenCsvFile.Name = "buttonOpenCsvFile";
			buttonOpenCsvFile.UseVisualStyleBackColor = true;
			buttonOpenCsvFile.Click += buttonOpenCsvFile_Click;
			//
			// textBoxFilePath
			//
			resources.ApplyResources(textBoxFilePath, "textBoxFilePath");
			textBoxFilePath.Name = "textBoxFilePath";
			//
			// labelTextQualifiers
			//
			resources.ApplyResources(labelTextQualifiers, "labelTextQualifiers");
			labelTextQualifiers.Name = "labelTextQualifiers";
			labelTextQualifiers.Tag = "Delimited";
			//
			// labelColumnSeparator
			//
			resources.ApplyResources(labelColumnSeparator, "labelColumnSeparator");
			labelColumnSeparator.Name = "labelColumnSeparator";
			labelColumnSeparator.Tag = "Delimited";
			//
			// labelRowSeparator
			//
			resources.ApplyResources(labelRowSeparator, "labelRowSeparator");
			labelRowSeparator.Name = "labelRowSeparator";
			labelRowSeparator.Tag = "Delimited";
			//
			// panelColumns
			//
			panelColumns.Controls.Add(labelColumns);
			resources.ApplyResources(panelColumns, "panelColumns");
			panelColumns.Name = "panelColumns";
			//
			// labelColumns
			//
			resources.ApplyResources(labelColumns, "labelColumns");
			labelColumns.Name = "labelColumns";
			//
			// dataGridViewPreview
			//
			dataGridViewPreview.AllowUserToAddRows = false;
			dataGridViewPreview.AllowUserToDeleteRows = false;
			dataGridViewPreview.AllowUserToResizeColumns = false;
			dataGridViewPreview.AllowUserToResizeRows = false;
			dataGridViewPreview.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			dataGridViewPreview.BackgroundColor = SystemColors.ControlLightLight;
			dataGridViewPreview.BorderStyle = BorderStyle.Fixed3D;
			dataGridViewPreview.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(dataGridViewPreview, "dataGridViewPreview");
			dataGridViewPreview.MultiSelect = false;
			dataGridViewPreview.Name = "dataGridViewPreview";
			dataGridViewPreview.ReadOnly = true;
			dataGridViewPreview.RowHeadersVisible = false;
			dataGridViewPreview.StandardTab = true;
			dataGridViewPreview.ColumnAdded += dataGridViewPreview_ColumnAdded;
			dataGridViewPreview.DataBindingComplete += dataGridViewPreview_DataBindingComplete;
			//
			// panelPreview
			//
			panelPreview.Controls.Add(labelPreview);
			resources.ApplyResources(panelPreview, "panelPreview");
			panelPreview.Name = "panelPreview";
			//
			// labelPreview
			//
			resources.ApplyResources(labelPreview, "labelPreview");
			labelPreview.Name = "labelPreview";
			//
			// panelColumnsButtons
			//
			tableLayoutPanelTop.SetColumnSpan(panelColumnsButtons, 4);
			panelColumnsButtons.Controls.Add(tableLayoutPanelColumns);
			resources.ApplyResources(panelColumnsButtons, "panelColumnsButtons");
			panelColumnsButtons.Name = "panelColumnsButtons";
			//
			// tableLayoutPanelColumns
			//
			resources.ApplyResources(tableLayoutPanelColumns, "tableLayoutPanelColumns");
			tableLayoutPanelColumns.Controls.Add(buttonGetFromPreview, 1, 0);
			tableLayoutPanelColumns.Controls.Add(buttonAddColumn, 2, 0);
			tableLayoutPanelColumns.Controls.Add(buttonDeleteColumn, 3, 0);
			tableLayoutPanelColumns.Name = "tableLayoutPanelColumns";
			//
			// buttonGetFromPreview
			//
			resources.ApplyResources(buttonGetFromPreview, "buttonGetFromPreview");
			buttonGetFromPreview.FlatAppearance.MouseDownBackColor = SystemColors.ControlLight;
			buttonGetFromPreview.Name = "buttonGetFromPreview";
			buttonGetFromPreview.UseVisualStyleBackColor = true;
			buttonGetFromPreview.Click += buttonGetFromPreview_Click;
			//
			// buttonAddColumn
			//
			buttonAddColumn.FlatAppearance.MouseDownBackColor = SystemColors.ControlLight;
			resources.ApplyResources(buttonAddColumn, "buttonAddColumn");
			buttonAddColumn.Name = "buttonAddColumn";
			buttonAddColumn.UseVisualStyleBackColor = true;
			buttonAddColumn.Click += buttonAddColumn_Click;
			//
			// buttonDeleteColumn
			//
			buttonDeleteColumn.FlatAppearance.MouseDownBackColor = SystemColors.ControlLight;
			resources.ApplyResources(buttonDeleteColumn, "buttonDeleteColumn");
			buttonDeleteColumn.Name = "buttonDeleteColumn";
			buttonDeleteColumn.UseVisualStyleBackColor = true;
			buttonDeleteColumn.Click += buttonDeleteColumn_Click;
			//
			// numericUpDownStartRow
			//
			resources.ApplyResources(numericUpDownStartRow, "numericUpDownStartRow");
			numericUpDownStartRow.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
			numericUpDownStartRow.Name = "numericUpDownStartRow";
			//
			// errorProvider
			//
			errorProvider.ContainerControl = this;
			//
			// splitContainer1
			//
			tableLayoutPanelTop.SetColumnSpan(splitContainer1, 5);
			resources.ApplyResources(splitContainer1, "splitContainer1");
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.Controls.Add(dataGridViewColumns);
			splitContainer1.Panel2.Controls.Add(dataGridViewPreview);
			splitContainer1.Panel2.Controls.Add(panelPreview);
			//
			// CsvConnectionStringEditorForm
			//
			AcceptButton = buttonOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonCancel;
			Controls.Add(tableLayoutPanelMain);
			MinimizeBox = false;
			Name = "CsvConnectionStringEditorForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			tableLayoutPanelMain.ResumeLayout(false);
			panelTop.ResumeLayout(false);
			tableLayoutPanelTop.ResumeLayout(false);
			tableLayoutPanelTop.PerformLayout();
			((ISupportInitialize)dataGridViewColumns).EndInit();
			panelSource.ResumeLayout(false);
			panelSource.PerformLayout();
			panelFilePath.ResumeLayout(false);
			tableLayoutPanelFilePath.ResumeLayout(false);
			tableLayoutPanelFilePath.PerformLayout();
			panelColumns.ResumeLayout(false);
			panelColumns.PerformLayout();
			((ISupportInitialize)dataGridViewPreview).EndInit();
			panelPreview.ResumeLayout(false);
			panelPreview.PerformLayout();
			panelColumnsButtons.ResumeLayout(false);
			tableLayoutPanelColumns.ResumeLayout(false);
			tableLayoutPanelColumns.PerformLayout();
			((ISupportInitialize)numericUpDownStartRow).EndInit();
			((ISupportInitialize)errorProvider).EndInit();
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Wraps the supplied locator and keeps an in-memory copy of every resource it returns,
		/// keyed by resource name.
		/// </summary>
		sealed private class CachedResourceLocator : ResourceLocator
		{
			/// <summary>
			/// The caller's locator; only cache misses reach it.
			/// </summary>
			private readonly ResourceLocator _resourceLocator;
			/// <summary>
			/// Keyed by resource name with no eviction, so every fetched file stays in memory for
			/// as long as this locator lives.
			/// </summary>
			private readonly IDictionary<string, KeyValuePair<byte[], Uri>>
				_cache = new ConcurrentDictionary<string, KeyValuePair<byte[], Uri>>();

			/// <summary>
			/// Used only by the form's constructor, and only when a locator was supplied.
			/// </summary>
			public CachedResourceLocator(ResourceLocator resourceLocator)
			{
				_resourceLocator = resourceLocator;
				// Copies the base URI so relative paths resolve the same way as with the wrapped
				// locator.
				BaseUri = _resourceLocator.BaseUri;
			}

			/// <summary>
			/// Caches each resource's bytes and parent URI by name, so repeated path checks while
			/// the user types do not fetch the same file again; a cache hit returns a fresh
			/// MemoryStream over the stored bytes.
			/// </summary>
			public override Resource GetResource(ResourceInfo resource)
			{
				KeyValuePair<byte[], Uri> cached;
				// A hit never reaches the wrapped locator, so later changes to the file are not
				// seen while the dialog is open.
				if (_cache.TryGetValue(resource.Name, out cached))
				{
					return new Resource(new MemoryStream(cached.Key), cached.Value);
				}
				// A miss fetches the resource from the wrapped locator and copies it into the
				// cache before returning it.
				var result = _resourceLocator.GetResource(resource);
				// The buffer is sized from the stream length, so the wrapped stream must support
				// Length; only one Read call fills it.
				var buffer = new byte[result.Value.Length];
				result.Value.Read(buffer, 0, buffer.Length);
				// Rewinds the stream after copying it into the cache so the caller reads it from
				// the start.
				result.Value.Position = 0;
				// Assigning through the indexer replaces any entry already stored under the same
				// name.
				_cache[resource.Name] = new KeyValuePair<byte[], Uri>(buffer, result.ParentUri);
				// The original Resource is returned, rewound, so the first caller gets the same
				// object the wrapped locator produced.
				return result;
			}
		}
	}
}
