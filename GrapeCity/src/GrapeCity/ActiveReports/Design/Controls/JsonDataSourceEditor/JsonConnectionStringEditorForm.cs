/*
 * Edits a JSON data source connection string in a dialog. The incoming string is parsed into a
 * JsonConnectionString and wrapped in a JsonSettingsViewModel, and the path box, method combo,
 * body box and header grid are data-bound to that view model. The view model writes every edit
 * straight into the shared JsonConnectionString and reports field errors back through SetError.
 * Validation runs once in the constructor and again from the test button, with a wait cursor shown
 * between the Validating and Validated events. OK is enabled only while the view model reports
 * IsValid, and clicking it serializes the edited object into ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Res = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
  internal partial class JsonConnectionStringEditorForm : Form
  {
    #region Fields

    private string _connectionString;

    private readonly JsonConnectionString _jsonConnectionString;

    private readonly JsonSettingsViewModel _viewModel;

    private string _designerTitle;

    #endregion

    #region Properties

    /// <summary>
    /// Holds the string given to the constructor until OK is clicked, then the serialized edited
    /// settings; cancelling leaves the original value.
    /// </summary>
    public string ConnectionString => _connectionString;

    #endregion

    #region Constructors and Destructors

    public JsonConnectionStringEditorForm(
      string? connectionString, ResourceLocator? resourceLocator = null)
    {
      // Must run before LocalizeComponent and BindValues, which both use the controls it creates.
      InitializeComponent();
      LocalizeComponent();
      _connectionString = connectionString;
      Version? version = typeof(JsonConnectionStringEditorForm).Assembly.GetName().Version;
      // This title is used for the duplicate-header warning and carries this assembly's major and
      // minor version.
      _designerTitle = string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor);
      try
      {
        // A string that fails to parse gives an empty JsonConnectionString rather than failing the
        // dialog; Data and SchemaData are cleared so the edited object holds neither.
        _jsonConnectionString = JsonConnectionString.FromString(connectionString);
        _jsonConnectionString.Data = null;
        _jsonConnectionString.SchemaData = null;
      }
      catch
      {
        _jsonConnectionString = new JsonConnectionString();
      }

      // The view model edits _jsonConnectionString in place, which is the same object
      // buttonOk_Click serializes.
      _viewModel = new JsonSettingsViewModel(_jsonConnectionString, resourceLocator, SetError, OnException);
      _viewModel.Validating += OnValidating;
      _viewModel.Validated += OnValidated;

      // Only GET and POST are offered; ValueMember makes SelectedValue the plain string, which
      // BindValues binds to HttpMethod.
      comboBoxHttpMethod.DataSource = new List<object>() { new ValueHolder<string>("GET"), new ValueHolder<string>("POST"), };
      comboBoxHttpMethod.ValueMember = "Value";

      BindValues();
      Font = DefaultFontFactory.ApplicationDefaultFont;
      // Sets IsValid and the enabled state of the remote-only controls before the dialog is shown.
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

    #endregion

    #region Methods

    private void LocalizeComponent()
    {
      Text = Res.JsonConnectionStringEditorForm_Text;
      buttonCancel.Text = Res.JsonConnectionStringEditorForm_buttonCancelText;
      buttonOk.Text = Res.JsonConnectionStringEditorForm_buttonOkText;
      labelFilePath.Text = Res.JsonConnectionStringEditorForm_labelFilePathText;
      buttonAddHeader.Text = Res.JsonConnectionStringEditorForm_buttonAddHeaderText;
      buttonDeleteHeader.Text = Res.JsonConnectionStringEditorForm_buttonDeleteHeaderText;
      HeaderName.HeaderText = Res.JsonConnectionStringEditorForm_headerNameHeaderText;
      HeaderValue.HeaderText = Res.JsonConnectionStringEditorForm_headerValueHeaderText;
      buttonOpenJsonFile.Text = Res.JsonConnectionStringEditorForm_buttonOpenJsonFileText;
      labelHttpMethod.Text = Res.JsonConnectionStringEditorForm_labelHttpMethodText;
      labelRequestBody.Text = Res.JsonConnectionStringEditorForm_labelRequestBodyText;
      labelHttpHeaders.Text = Res.JsonConnectionStringEditorForm_labelHttpHeadersText;
    }

    /// <summary>
    /// The view model names a control by its field name, such as "textBoxFilePath"; reflection
    /// reads that private field from this form, and an empty errorText clears the error icon.
    /// </summary>
    private void SetError(string errorText, string fieldName)
    {
      object control = GetFieldValue(this, fieldName);
      errorProvider.SetError((Control)control, errorText);
    }

    private static object? GetFieldValue(object? obj, string name)
    {
      // Only fields declared on the runtime type are searched; null is returned when obj is null
      // or no field has that name.
      return obj?.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(obj);
    }

    private void BindValues()
    {
      // OnPropertyChanged pushes every keystroke to the view model, and each setter resets
      // IsValid.
      textBoxFilePath.DataBindings.Add("Text", _viewModel, "DataPath", true, DataSourceUpdateMode.OnPropertyChanged);
      comboBoxHttpMethod.DataBindings.Add("SelectedValue", _viewModel, "HttpMethod", false, DataSourceUpdateMode.OnPropertyChanged);
      textBoxRequestBody.DataBindings.Add("Text", _viewModel, "RequestBody", true, DataSourceUpdateMode.OnPropertyChanged);
      dataGridViewHttpHeaders.DataSource = _viewModel.HttpHeaders;

      // When focus is moving to Cancel, list-change events are switched off, so the view model's
      // ListChanged handler does not rewrite Headers and the uniqueness check is skipped; any
      // other validation switches them back on.
      dataGridViewHttpHeaders.CellValidating += (sender, e) =>
      {
        var dataGrid = (DataGridView)sender;
        if (ActiveControl != CancelButton)
        {
          _viewModel.HttpHeaders.RaiseListChangedEvents = true;
          if (e.ColumnIndex == 0)
          {
            // Only the name column is checked. Cancelling keeps the cell in edit mode until the
            // name is unique.
            if (!IsUniqueValue(e.RowIndex))
            {
              e.Cancel = true;
              var message = string.Format(CommonResources.JsonHeaderAlreadyExists, dataGrid.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
              MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return;
            }
          }

          e.Cancel = false;
        }
        else
          _viewModel.HttpHeaders.RaiseListChangedEvents = false;
      };

      // These bindings drive the controls from the view model: the remote-only controls are
      // disabled after a local file validates, and the body box is enabled only for POST.
      comboBoxHttpMethod.DataBindings.Add("Enabled", _viewModel, "IsEnabledRemoteSettings", false, DataSourceUpdateMode.OnValidation);
      textBoxRequestBody.DataBindings.Add("Enabled", _viewModel, "IsEnabledRequestBody", false, DataSourceUpdateMode.OnValidation);
      dataGridViewHttpHeaders.DataBindings.Add("Enabled", _viewModel, "IsEnabledRemoteSettings", false, DataSourceUpdateMode.OnValidation);
      buttonAddHeader.DataBindings.Add("Enabled", _viewModel, "IsEnabledRemoteSettings", false, DataSourceUpdateMode.OnValidation);
      buttonDeleteHeader.DataBindings.Add("Enabled", _viewModel, "IsEnabledRemoteSettings", false, DataSourceUpdateMode.OnValidation);
      // Because every edit sets IsValid to false, OK stays disabled until a later validation
      // succeeds.
      buttonOk.DataBindings.Add("Enabled", _viewModel, "IsValid", false, DataSourceUpdateMode.OnPropertyChanged);
    }

    /// <summary>
    /// Compares the current row's uncommitted edited text with the committed names of the other
    /// rows using ordinal, case-sensitive equality, so "Accept" and "accept" are both allowed; an
    /// empty name always counts as unique.
    /// </summary>
    private bool IsUniqueValue(int currentRowIndex)
    {
      var currentHeaderName = (string)dataGridViewHttpHeaders.Rows[currentRowIndex].Cells[0].EditedFormattedValue;

      if (!string.IsNullOrEmpty(currentHeaderName))
      {
        for (int i = 0; i < dataGridViewHttpHeaders.Rows.Count; i++)
        {
          if (i != currentRowIndex)
          {
            string rowHeaderName = (string)dataGridViewHttpHeaders.Rows[i].Cells[0].Value;

            if (rowHeaderName == currentHeaderName)
            {
              return false;
            }
          }
        }
      }

      return true;
    }

    #endregion

    #region Event Handling

    private void buttonAddHeader_Click(object sender, EventArgs e)
    {
      var viewModel = new HttpHeaderViewModel();
      // The grid disallows user-added rows, so this is the only way to add a header; the
      // ListChanged event invalidates the settings and re-serializes Headers.
      _viewModel.HttpHeaders.Add(viewModel);
      dataGridViewHttpHeaders.Refresh();
    }

    private void buttonDeleteHeader_Click(object sender, EventArgs e)
    {
      // Does nothing when the grid has no current row.
      var item = dataGridViewHttpHeaders.CurrentRow?.DataBoundItem as HttpHeaderViewModel;

      if (item != null)
      {
        _viewModel.HttpHeaders.Remove(item);
        dataGridViewHttpHeaders.Refresh();
      }
    }

    private void buttonOk_Click(object sender, EventArgs e)
    {
      // The button's DialogResult closes the dialog after this runs.
      _connectionString = _jsonConnectionString.ToString();
    }

    private void buttonTestRequest_Click(object sender, EventArgs e)
    {
      // Validate returns at once if nothing changed since the last successful check.
      _viewModel.Validate();
    }

    private void buttonOpenJsonFile_Click(object sender, EventArgs e)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      var resourceManager = new ResourceManager(typeof(CommonResources));
      openFileDialog.Title = resourceManager.GetString("JsonFileTypeEditor_OpenFileTitle");
      openFileDialog.Filter = resourceManager.GetString("JsonFileTypeEditor_Filter");
      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        // Goes through the DataPath setter, which trims the path and invalidates the settings; the
        // binding then updates the text box.
        _viewModel.DataPath = openFileDialog.FileName;
      }
    }

    #endregion
  }
}
