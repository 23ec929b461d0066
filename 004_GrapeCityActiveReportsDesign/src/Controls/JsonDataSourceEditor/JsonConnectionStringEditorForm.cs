/*
 * Hosts a dialog for editing a JSON data source connection string, either a file path or a remote
 * request with HTTP method, body and headers. The constructor parses the incoming string into a
 * JsonConnectionString and hands it to a JsonSettingsViewModel. Text boxes, the method combo box,
 * the header grid and the Enabled states of the controls are data-bound to that view model. The
 * view model reports errors back through SetError, which finds the target control by field name.
 * Pressing OK serializes the same JsonConnectionString instance into ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
	using Resources = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources;

	internal partial class JsonConnectionStringEditorForm : Form
	{
		/// <summary>
		/// Holds the string passed to the constructor until OK is pressed, and after that the
		/// serialized edited settings.
		/// </summary>
		public string ConnectionString
		{
			get { return _connectionString; }
		}

		public JsonConnectionStringEditorForm(string connectionString, ResourceLocator resourceLocator = null)
		{
			InitializeComponent();
			LocalizeComponent();
			_connectionString = connectionString;
			var v = typeof(JsonConnectionStringEditorForm).Assembly.GetName().Version;
			_designerTitle = string.Format(AdvancedResources.DesignerFormTitle, v.Major, v.Minor);

			try
			{
				// Data and SchemaData are set to null, so the edited settings start without them.
				// Any parse failure falls back to a default JsonConnectionString.
				_jsonConnectionString = JsonConnectionString.FromString(connectionString);
				_jsonConnectionString.Data = null;
				_jsonConnectionString.SchemaData = null;
			}
			catch
			{
				_jsonConnectionString = new JsonConnectionString();
			}

			// The view model gets this instance, and buttonOk_Click later serializes the same
			// instance.
			_viewModel = new JsonSettingsViewModel(_jsonConnectionString, resourceLocator, SetError, OnException);
			_viewModel.Validating += OnValidating;
			_viewModel.Validated += OnValidated;
			// Each item exposes Value, so the SelectedValue binding below reads and writes the
			// plain "GET" or "POST" string.
			comboBoxHttpMethod.DataSource = new List<object>() { new ValueItem<string>("GET"), new ValueItem<string>("POST") };
			comboBoxHttpMethod.ValueMember = "Value";
			BindValues();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			// This first validation sets IsValid, which enables or disables OK through its
			// binding, before the user changes anything.
			_viewModel.Validate();
		}

		private void OnException(Exception ex)
		{
			ArMessageBox.Show(null, null, ex.Message, CommonResources.ErrorCaption, MessageBoxIcon.Error);
		}

		private void OnValidating(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
		}
		private void OnValidated(object sender, EventArgs e)
		{
			Cursor = Cursors.Default;
		}

		private void LocalizeComponent()
		{
			Text = Resources.JsonConnectionStringEditorForm_Text;
			buttonCancel.Text = Resources.JsonConnectionStringEditorForm_buttonCancelText;
			buttonOk.Text = Resources.JsonConnectionStringEditorForm_buttonOkText;
			labelFilePath.Text = Resources.JsonConnectionStringEditorForm_labelFilePathText;
			buttonAddHeader.Text = Resources.JsonConnectionStringEditorForm_buttonAddHeaderText;
			buttonDeleteHeader.Text = Resources.JsonConnectionStringEditorForm_buttonDeleteHeaderText;
			HeaderName.HeaderText = Resources.JsonConnectionStringEditorForm_headerNameHeaderText;
			HeaderValue.HeaderText = Resources.JsonConnectionStringEditorForm_headerValueHeaderText;
			buttonOpenJsonFile.Text = Resources.JsonConnectionStringEditorForm_buttonOpenJsonFileText;
			labelHttpMethod.Text = Resources.JsonConnectionStringEditorForm_labelHttpMethodText;
			labelRequestBody.Text = Resources.JsonConnectionStringEditorForm_labelRequestBodyText;
			labelHttpHeaders.Text = Resources.JsonConnectionStringEditorForm_labelHttpHeadersText;
			buttonTestRequest.Text = Resources.JsonConnectionStringEditorForm_TestRequest;
		}

		/// <summary>
		/// controlName must equal the name of a private instance field of this form.
		/// </summary>
		private void SetError(string errorMessage, string controlName)
		{
			object control = GetFieldValue(this, controlName);
			errorProvider.SetError((Control) control, errorMessage);
		}

		/// <summary>
		/// Returns null when obj is null or has no such non-public instance field.
		/// </summary>
		private static object GetFieldValue(object obj, string fldName)
		{
			return obj?.GetType()
				.GetField(fldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				?.GetValue(obj);
		}

		private void BindValues()
		{
			// OnPropertyChanged pushes every keystroke to the view model instead of waiting for
			// the control to lose focus.
			textBoxFilePath.DataBindings.Add("Text", _viewModel, nameof(_viewModel.DataPath), true, DataSourceUpdateMode.OnPropertyChanged);
			comboBoxHttpMethod.DataBindings.Add("SelectedValue", _viewModel, nameof(_viewModel.HttpMethod), false, DataSourceUpdateMode.OnPropertyChanged);
			textBoxRequestBody.DataBindings.Add("Text", _viewModel, nameof(_viewModel.RequestBody), true, DataSourceUpdateMode.OnPropertyChanged);

			dataGridViewHttpHeaders.DataSource = _viewModel.HttpHeaders;
			dataGridViewHttpHeaders.CellValidating += (sender, e) =>
			{
				DataGridView dataGridView = (DataGridView)sender;
				// Once focus is on the form's cancel button, header edits are not checked and list
				// change events are switched off. Otherwise the events are switched back on before
				// the check.
				if (this.ActiveControl != CancelButton)
				{
					_viewModel.HttpHeaders.RaiseListChangedEvents = true;
					// Only the name column, index 0, has to be unique. A duplicate cancels the
					// edit and keeps the cell in edit mode.
					if (e.ColumnIndex == 0)
					{
						if (!IsUniqueValue(e.RowIndex))
						{
							e.Cancel = true;
							string errorText = string.Format(CommonResources.JsonHeaderAlreadyExists, dataGridView.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
							MessageBox.Show(this, errorText, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
					}
					e.Cancel = false;
				}
				else
				{
					_viewModel.HttpHeaders.RaiseListChangedEvents = false;
				}
			};

			// These Enabled bindings use OnValidation; the view model flags drive the controls.
			comboBoxHttpMethod.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
			textBoxRequestBody.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsEnabledRequestBody), false, DataSourceUpdateMode.OnValidation);
			dataGridViewHttpHeaders.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
			buttonAddHeader.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
			buttonDeleteHeader.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);

			buttonOk.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.IsValid), false, DataSourceUpdateMode.OnPropertyChanged);
		}

		/// <summary>
		/// Compares the cell's pending edited text with the committed Value of every other row,
		/// using a case-sensitive match. Null or empty names always count as unique. With rows
		/// "Accept" and "", editing row 1 to "Accept" returns false.
		/// </summary>
		private bool IsUniqueValue(int rowIndex)
		{
			string currentValue = (string)dataGridViewHttpHeaders.Rows[rowIndex].Cells[0].EditedFormattedValue;

			if (!string.IsNullOrEmpty(currentValue))
			{
				for (int i = 0; i < dataGridViewHttpHeaders.Rows.Count; i++)
				{
					if (i != rowIndex)
					{
						if ((string)dataGridViewHttpHeaders.Rows[i].Cells[0].Value == currentValue)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		private void buttonAddHeader_Click(object sender, EventArgs e)
		{
			HttpHeaderViewModel header = new HttpHeaderViewModel();
			_viewModel.HttpHeaders.Add(header);
			// Refresh redraws the grid so the new empty header row shows.
			dataGridViewHttpHeaders.Refresh();
		}

		private void buttonDeleteHeader_Click(object sender, EventArgs e)
		{
			// With no current row, or a row not bound to a header, nothing is removed.
			HttpHeaderViewModel header = dataGridViewHttpHeaders.CurrentRow?.DataBoundItem as HttpHeaderViewModel;
			if (header != null)
			{
				_viewModel.HttpHeaders.Remove(header);
				dataGridViewHttpHeaders.Refresh();
			}
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			_connectionString = _jsonConnectionString.ToString();
		}

		private void buttonTestRequest_Click(object sender, EventArgs e)
		{
			// Runs validation again on demand. OnValidating and OnValidated show the wait cursor
			// while it runs.
			_viewModel.Validate();
		}

		private void buttonOpenJsonFile_Click(object sender, EventArgs e)
		{
			var dialog = new OpenFileDialog();
			var resourceManager = new ResourceManager(typeof(CommonResources));
			dialog.Title = resourceManager.GetString("JsonFileTypeEditor_OpenFileTitle");
			dialog.Filter = resourceManager.GetString("JsonFileTypeEditor_Filter");
			// Cancelling the dialog leaves DataPath unchanged.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				_viewModel.DataPath = dialog.FileName;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
