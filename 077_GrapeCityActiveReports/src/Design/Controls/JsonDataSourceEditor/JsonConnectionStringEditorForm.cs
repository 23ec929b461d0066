/*
 * A Windows Forms dialog edits the connection string of a JSON data source: a file path or URL,
 * the HTTP method, the request body and the headers. The form parses the incoming string into a
 * JsonConnectionString and passes it to JsonSettingsViewModel. It then binds its controls to that
 * view model, which writes each edit straight into the shared object and marks the settings
 * invalid. Validation runs at startup and on the test button: it checks the method and body, then
 * runs JsonValidator on the assembled query. Success enables OK, and if the path is a file it also
 * clears and disables the remote settings. OK turns the shared object back into ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
    internal class JsonConnectionStringEditorForm : Form
    {
        /// <summary>
        /// Shared with the view model, which changes it in place. buttonOk_Click reads those
        /// changes by calling ToString on this same object.
        /// </summary>
        private readonly JsonConnectionString _jsonConnectionString;
        private readonly JsonSettingsViewModel _viewModel;
        private readonly string _designerTitle;
        /// <summary>
        /// Holds the string passed to the constructor until OK is clicked, so a cancelled dialog
        /// still reports the original value.
        /// </summary>
        private string _connectionString;

        private IContainer components;
        private ErrorProvider errorProvider;
        private DataGridViewTextBoxColumn HeaderName;
        private DataGridViewTextBoxColumn HeaderValue;
        private TextBox textBoxRequestBody;
        private Label labelHttpHeaders;
        private Label labelHttpMethod;
        private Label labelRequestBody;
        private ComboBox comboBoxHttpMethod;
        private DataGridView dataGridViewHttpHeaders;
        private Button buttonAddHeader;
        private Button buttonDeleteHeader;
        private Button buttonOpenJsonFile;
        private TextBox textBoxFilePath;
        private Label labelFilePath;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonCancel;
        private Button buttonOk;
        private Button buttonTestRequest;
        private TableLayoutPanel tableLayoutPanelMain;

        /// <summary>
        /// The caller reads this after the dialog closes. It changes only when buttonOk_Click runs.
        /// </summary>
        public string ConnectionString => _connectionString;

        public JsonConnectionStringEditorForm(string connectionString, ResourceLocator resourceLocator = null)
        {
            // Controls must exist before LocalizeComponent sets their texts, and before the combo
            // box and bindings are set up further down.
            InitializeComponent();
            LocalizeComponent();

            _connectionString = connectionString;

            // The title used by the duplicate-header warning is built from the Major and Minor
            // parts of this assembly's version.
            var version = typeof(JsonConnectionStringEditorForm).Assembly.GetName().Version;
            _designerTitle = string.Format(
                AdvancedResources.DesignerFormTitle,
                version.Major,
                version.Minor);

            try
            {
                // Data and SchemaData are cleared so the edited string keeps only the settings
                // shown here. If parsing throws, the form starts from an empty connection string
                // instead.
                _jsonConnectionString = JsonConnectionString.FromString(connectionString);
                _jsonConnectionString.Data = null;
                _jsonConnectionString.SchemaData = null;
            }
            catch
            {
                _jsonConnectionString = new JsonConnectionString();
            }

            _viewModel = new JsonSettingsViewModel(
                _jsonConnectionString,
                resourceLocator,
                SetError,
                OnException);

            _viewModel.Validating += OnValidating;
            _viewModel.Validated += OnValidated;

            // The list is assigned before BindValues, so that binding SelectedValue to HttpMethod
            // can find "GET" or "POST" through ValueMember.
            comboBoxHttpMethod.DataSource = new List<object>
            {
                new ValueItem<string>("GET"),
                new ValueItem<string>("POST")
            };
            comboBoxHttpMethod.ValueMember = "Value";

            BindValues();
            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            // The initial validation sets IsValid, and the OK button's Enabled state is bound to
            // that value.
            _viewModel.Validate();
        }

        /// <summary>
        /// Used by the view model to report exceptions thrown while validating the query.
        /// </summary>
        private void OnException(Exception ex)
        {
            ArMessageBox.Show(null, null, ex.Message, CommonResources.ErrorCaption, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The view model raises Validating before it calls JsonValidator, and Validated from both
        /// the success and failure callbacks.
        /// </summary>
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
            Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_Text;
            buttonCancel.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_buttonCancelText;
            buttonOk.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_buttonOkText;
            labelFilePath.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_labelFilePathText;
            buttonAddHeader.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_buttonAddHeaderText;
            buttonDeleteHeader.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_buttonDeleteHeaderText;
            HeaderName.HeaderText = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_headerNameHeaderText;
            HeaderValue.HeaderText = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_headerValueHeaderText;
            buttonOpenJsonFile.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_buttonOpenJsonFileText;
            labelHttpMethod.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_labelHttpMethodText;
            labelRequestBody.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_labelRequestBodyText;
            labelHttpHeaders.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_labelHttpHeadersText;
            buttonTestRequest.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonConnectionStringEditorForm_TestRequest;
        }

        /// <summary>
        /// The view model names its target control as a string, such as "textBoxFilePath". That
        /// string must match a private field of this form, because the control is found by
        /// reflection. An empty error string clears the mark.
        /// </summary>
        private void SetError(string error, string controlFieldName)
        {
            var controlFromField = (Control)GetFieldValue(this, controlFieldName) as Control;
            errorProvider.SetError(controlFromField, error);
        }

        /// <summary>
        /// Looks up only non-public instance fields declared on the runtime type, and returns null
        /// when src or the field is missing.
        /// </summary>
        private static object GetFieldValue(object src, string fieldName)
        {
            var field = src?.GetType()
                .GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
            return field?.GetValue(src);
        }

        private void BindValues()
        {
            // Text bindings push every keystroke to the view model. Each setter then sets IsValid
            // to false, which disables OK until validation succeeds again.
            textBoxFilePath.DataBindings.Add("Text", _viewModel, nameof(JsonSettingsViewModel.DataPath), true, DataSourceUpdateMode.OnPropertyChanged);

            comboBoxHttpMethod.DataBindings.Add("SelectedValue", _viewModel, nameof(JsonSettingsViewModel.HttpMethod), false, DataSourceUpdateMode.OnPropertyChanged);
            textBoxRequestBody.DataBindings.Add("Text", _viewModel, nameof(JsonSettingsViewModel.RequestBody), true, DataSourceUpdateMode.OnPropertyChanged);
            dataGridViewHttpHeaders.DataSource = _viewModel.HttpHeaders;
            // When focus has moved to the Cancel button, list-change events are switched off.
            // Leaving the grid to cancel then does not reserialize the headers or invalidate the
            // settings. Any other validation switches them back on.
            dataGridViewHttpHeaders.CellValidating += (sender, e) =>
            {
                var dgv = (DataGridView)sender;

                if (!ReferenceEquals(ActiveControl, CancelButton))
                {
                    _viewModel.HttpHeaders.RaiseListChangedEvents = true;
                    // Column 0 holds the header name. A duplicate name cancels the edit and keeps
                    // the user in the cell. This matters because the view model builds the headers
                    // with ToDictionary, which throws on a repeated key.
                    if (e.ColumnIndex == 0)
                    {
                        if (!IsUniqueValue(e.RowIndex))
                        {
                            e.Cancel = true;
                            var message = string.Format(CommonResources.JsonHeaderAlreadyExists, dgv.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
                            MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

            // These Enabled bindings only flow from the view model to the controls. The update
            // mode matters only for changes going the other way.
            comboBoxHttpMethod.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
            textBoxRequestBody.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsEnabledRequestBody), false, DataSourceUpdateMode.OnValidation);
            dataGridViewHttpHeaders.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
            buttonAddHeader.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
            buttonDeleteHeader.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsEnabledRemoteSettings), false, DataSourceUpdateMode.OnValidation);
            buttonOk.DataBindings.Add("Enabled", _viewModel, nameof(JsonSettingsViewModel.IsValid), false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Compares the uncommitted text in the edited cell against the committed names in the
        /// other rows, using case-sensitive equality. An empty or null name always counts as
        /// unique. For example, with rows "Accept" and "X", editing row 1 to "Accept" returns
        /// false.
        /// </summary>
        private bool IsUniqueValue(int rowIndex)
        {
            var editingValue = (string)dataGridViewHttpHeaders.Rows[rowIndex].Cells[0].EditedFormattedValue;
            if (!string.IsNullOrEmpty(editingValue))
            {
                for (var i = 0; i < dataGridViewHttpHeaders.Rows.Count; i++)
                {
                    if (i != rowIndex)
                    {
                        var currentValue = (string)dataGridViewHttpHeaders.Rows[i].Cells[0].Value;
                        if (currentValue == editingValue)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adding to the BindingList raises ListChanged. That rewrites the Headers JSON and marks
        /// the settings invalid. A new row has null fields, so it is left out of the JSON until
        /// both its name and value are filled.
        /// </summary>
        private void buttonAddHeader_Click(object sender, EventArgs e)
        {
            var viewModel = new HttpHeaderViewModel();
            _viewModel.HttpHeaders.Add(viewModel);
            dataGridViewHttpHeaders.Refresh();
        }

        private void buttonDeleteHeader_Click(object sender, EventArgs e)
        {
            // Does nothing when no row is current or the row has no bound header.
            if (dataGridViewHttpHeaders.CurrentRow?.DataBoundItem is HttpHeaderViewModel viewModel)
            {
                _viewModel.HttpHeaders.Remove(viewModel);
                dataGridViewHttpHeaders.Refresh();
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler stores the edited
        /// string.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            _connectionString = _jsonConnectionString.ToString();
        }

        private void buttonTestRequest_Click(object sender, EventArgs e)
        {
            // Validate returns at once if nothing has changed since the last successful
            // validation.
            _viewModel.Validate();
        }

        private void buttonOpenJsonFile_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            var resourceManager = new System.Resources.ResourceManager(typeof(CommonResources));
            // The title and filter are read by key from CommonResources. The chosen path goes
            // through the DataPath setter, which trims it and marks the settings invalid.
            dialog.Title = resourceManager.GetString("JsonFileTypeEditor_OpenFileTitle");
            dialog.Filter = resourceManager.GetString("JsonFileTypeEditor_Filter");

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _viewModel.DataPath = dialog.FileName;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree while layout is suspended, then applies the layout resources. It
        /// also sets CancelButton, which the grid's CellValidating handler compares against
        /// ActiveControl.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(JsonConnectionStringEditorForm));
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonTestRequest = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxFilePath = new System.Windows.Forms.TextBox();
            this.labelFilePath = new System.Windows.Forms.Label();
            this.buttonAddHeader = new System.Windows.Forms.Button();
            this.buttonDeleteHeader = new System.Windows.Forms.Button();
            this.dataGridViewHttpHeaders = new System.Windows.Forms.DataGridView();
            this.HeaderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeaderValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOpenJsonFile = new System.Windows.Forms.Button();
            this.labelHttpMethod = new System.Windows.Forms.Label();
            this.comboBoxHttpMethod = new System.Windows.Forms.ComboBox();
            this.labelRequestBody = new System.Windows.Forms.Label();
            this.textBoxRequestBody = new System.Windows.Forms.TextBox();
            this.labelHttpHeaders = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewHttpHeaders).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.buttonCancel, 3, 1);
            this.tableLayoutPanelMain.Controls.Add(this.buttonOk, 2, 1);
            this.tableLayoutPanelMain.Controls.Add(this.buttonTestRequest, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonTestRequest
            // 
            resources.ApplyResources(this.buttonTestRequest, "buttonTestRequest");
            this.buttonTestRequest.Name = "buttonTestRequest";
            this.buttonTestRequest.UseVisualStyleBackColor = true;
            this.buttonTestRequest.Click += new System.EventHandler(this.buttonTestRequest_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanel1, 4);
            this.tableLayoutPanel1.Controls.Add(this.textBoxFilePath, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelFilePath, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAddHeader, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonDeleteHeader, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewHttpHeaders, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonOpenJsonFile, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelHttpMethod, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxHttpMethod, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelRequestBody, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.textBoxRequestBody, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelHttpHeaders, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // textBoxFilePath
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxFilePath, 2);
            resources.ApplyResources(this.textBoxFilePath, "textBoxFilePath");
            this.textBoxFilePath.Name = "textBoxFilePath";
            // 
            // labelFilePath
            // 
            resources.ApplyResources(this.labelFilePath, "labelFilePath");
            this.labelFilePath.Name = "labelFilePath";
            // 
            // buttonAddHeader
            // 
            resources.ApplyResources(this.buttonAddHeader, "buttonAddHeader");
            this.buttonAddHeader.Name = "buttonAddHeader";
            this.buttonAddHeader.UseVisualStyleBackColor = true;
            this.buttonAddHeader.Click += new System.EventHandler(this.buttonAddHeader_Click);
            // 
            // buttonDeleteHeader
            // 
            resources.ApplyResources(this.buttonDeleteHeader, "buttonDeleteHeader");
            this.buttonDeleteHeader.Name = "buttonDeleteHeader";
            this.buttonDeleteHeader.UseVisualStyleBackColor = true;
            this.buttonDeleteHeader.Click += new System.EventHandler(this.buttonDeleteHeader_Click);
            // 
            // dataGridViewHttpHeaders
            // 
            this.dataGridViewHttpHeaders.AllowUserToAddRows = false;
            this.dataGridViewHttpHeaders.AllowUserToDeleteRows = false;
            this.dataGridViewHttpHeaders.AllowUserToResizeColumns = false;
            this.dataGridViewHttpHeaders.AllowUserToResizeRows = false;
            this.dataGridViewHttpHeaders.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewHttpHeaders.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataGridViewHttpHeaders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewHttpHeaders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.HeaderName,
                this.HeaderValue});
            this.tableLayoutPanel1.SetColumnSpan(this.dataGridViewHttpHeaders, 4);
            resources.ApplyResources(this.dataGridViewHttpHeaders, "dataGridViewHttpHeaders");
            this.dataGridViewHttpHeaders.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridViewHttpHeaders.MultiSelect = false;
            this.dataGridViewHttpHeaders.Name = "dataGridViewHttpHeaders";
            this.dataGridViewHttpHeaders.RowHeadersVisible = false;
            // 
            // HeaderName
            // 
            this.HeaderName.DataPropertyName = "Name";
            resources.ApplyResources(this.HeaderName, "HeaderName");
            this.HeaderName.Name = "HeaderName";
            // 
            // HeaderValue
            // 
            this.HeaderValue.DataPropertyName = "Value";
            resources.ApplyResources(this.HeaderValue, "HeaderValue");
            this.HeaderValue.Name = "HeaderValue";
            // 
            // buttonOpenJsonFile
            // 
            resources.ApplyResources(this.buttonOpenJsonFile, "buttonOpenJsonFile");
            this.buttonOpenJsonFile.Name = "buttonOpenJsonFile";
            this.buttonOpenJsonFile.UseVisualStyleBackColor = true;
            this.buttonOpenJsonFile.Click += new System.EventHandler(this.buttonOpenJsonFile_Click);
            // 
            // labelHttpMethod
            // 
            resources.ApplyResources(this.labelHttpMethod, "labelHttpMethod");
            this.labelHttpMethod.Name = "labelHttpMethod";
            // 
            // comboBoxHttpMethod
            // 
            resources.ApplyResources(this.comboBoxHttpMethod, "comboBoxHttpMethod");
            this.comboBoxHttpMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHttpMethod.FormattingEnabled = true;
            this.comboBoxHttpMethod.Name = "comboBoxHttpMethod";
            // 
            // labelRequestBody
            // 
            resources.ApplyResources(this.labelRequestBody, "labelRequestBody");
            this.labelRequestBody.Name = "labelRequestBody";
            // 
            // textBoxRequestBody
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxRequestBody, 3);
            resources.ApplyResources(this.textBoxRequestBody, "textBoxRequestBody");
            this.textBoxRequestBody.Name = "textBoxRequestBody";
            // 
            // labelHttpHeaders
            // 
            resources.ApplyResources(this.labelHttpHeaders, "labelHttpHeaders");
            this.labelHttpHeaders.Name = "labelHttpHeaders";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // JsonConnectionStringEditorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimizeBox = false;
            this.Name = "JsonConnectionStringEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewHttpHeaders).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Sits between the form's bindings and a JsonConnectionString. Every setter writes through to
    /// that object, and validation results go back to the form through the two callbacks.
    /// </summary>
    internal class JsonSettingsViewModel : NotifyPropertyChangedBase
    {
        private readonly JsonConnectionString _connectionString;
        private readonly ResourceLocator _resourceLocator;
        private readonly Action<string, string> _setError;
        private readonly Action<Exception> _onException;
        /// <summary>
        /// While true, ValidateHttpMethod does not clear the body and ValidateQuery returns early.
        /// This stops a reset from starting cascading changes or another validation.
        /// </summary>
        private bool _internalChange;

        public event EventHandler Validating;

        public event EventHandler Validated;

        /// <summary>
        /// Loaded from the Headers JSON in the constructor. After that, every change is serialized
        /// back into Headers.
        /// </summary>
        public BindingList<HttpHeaderViewModel> HttpHeaders { get; } = new BindingList<HttpHeaderViewModel>();

        public JsonSettingsViewModel(
            JsonConnectionString connectionString,
            ResourceLocator resourceLocator,
            Action<string, string> setError,
            Action<Exception> onException)
        {
            _connectionString = connectionString;
            _resourceLocator = resourceLocator;
            _setError = setError;
            _onException = onException;

            if (_connectionString.Headers != null)
            {
                // Headers is stored as a JSON object of name to value pairs. A JSON null gives no
                // rows.
                var headers = JsonSerializer.Deserialize<Dictionary<string, string>>(_connectionString.Headers);
                if (headers != null)
                {
                    foreach (var item in headers)
                    {
                        HttpHeaders.Add(new HttpHeaderViewModel { Name = item.Key, Value = item.Value });
                    }
                }
            }

            // The handler is attached only after the initial rows are added, so loading does not
            // rewrite Headers or clear IsValid. Rows with a null name or value are skipped. For
            // example, Accept=application/json plus X=null gives {"Accept":"application/json"}.
            // When no row is complete, an empty string is stored instead.
            HttpHeaders.ListChanged += (sender, ev) =>
            {
                IsValid = false;
                var headers = HttpHeaders
                    .Where(m => m.Name != null && m.Value != null)
                    .ToDictionary(m => m.Name, m => m.Value);

                if (headers.Count > 0)
                {
                    var headersAsJson = JsonSerializer.Serialize(headers);
                    _connectionString.Headers = headersAsJson;
                }
                else
                {
                    _connectionString.Headers = string.Empty;
                }
            };
        }

        private bool _isEnabledRemoteSettings = true;

        public string HttpMethod
        {
            // A stored null reads as "GET", and any other value is upper-cased. The setter stores
            // null for GET in any case, so setting "get" later reads back as "GET".
            get => _connectionString?.Method?.ToUpper() ?? "GET";
            set
            {
                // Reassessing the method right after storing it turns the request body on or off,
                // and clears the body for any method other than POST.
                _connectionString.Method = string.Equals(value, "GET", StringComparison.OrdinalIgnoreCase) ? null : value;
                ValidateHttpMethod(value);
                IsValid = false;
                OnPropertyChanged(nameof(HttpMethod));
            }
        }

        public string DataPath
        {
            get => _connectionString.Uri;
            set
            {
                // The path is trimmed before it is stored, and the change makes the last
                // validation result stale.
                _connectionString.Uri = value.Trim();
                IsValid = false;
                OnPropertyChanged(nameof(DataPath));
            }
        }

        public string RequestBody
        {
            get => _connectionString.Body;
            set
            {
                _connectionString.Body = value;
                // The body is checked as JSON on every edit, so the error mark follows the typing
                // without waiting for Validate.
                ValidateRequestBody(_connectionString.Body);
                IsValid = false;
                OnPropertyChanged(nameof(RequestBody));
            }
        }

        private bool _isEnabledRequestBody;

        public bool IsEnabledRequestBody
        {
            get => _isEnabledRequestBody;
            set
            {
                _isEnabledRequestBody = value;
                OnPropertyChanged(nameof(IsEnabledRequestBody));
            }
        }

        public bool IsEnabledRemoteSettings
        {
            get => _isEnabledRemoteSettings;
            set
            {
                _isEnabledRemoteSettings = value;
                // Recomputes whether the body box is enabled, based on the current method.
                ValidateHttpMethod(HttpMethod);
                OnPropertyChanged(nameof(IsEnabledRemoteSettings));
            }
        }

        private bool _isValid;

        public bool IsValid
        {
            get => _isValid;
            // The OK button is bound to this value. Every setter in this class resets it to false,
            // and only OnValidationSuccess sets it to true.
            private set
            {
                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// The method and body checks run first and can clear the body. The query sent to
        /// JsonValidator therefore uses the final values. Incomplete header rows are dropped, just
        /// as in the ListChanged handler.
        /// </summary>
        public void Validate()
        {
            if (IsValid)
                return;

            ValidateHttpMethod(HttpMethod);
            ValidateRequestBody(RequestBody);

            var headers = HttpHeaders
                .Where(m => m.Name != null && m.Value != null)
                .ToDictionary(m => m.Name, m => m.Value);

            var queryParameters = new QueryParameters(
                _connectionString.Uri,
                _connectionString.Method,
                headers,
                _connectionString.Body,
                null);

            ValidateQuery(queryParameters);
        }

        /// <summary>
        /// Clears body, method and headers while the flag is set. The resulting ListChanged and
        /// setter calls then do not start another clear or validation.
        /// </summary>
        private void ResetRemoteSettings()
        {
            _internalChange = true;
            try
            {
                RequestBody = null;
                HttpMethod = null;
                HttpHeaders.Clear();
            }
            finally
            {
                _internalChange = false;
            }
        }

        private void ValidateHttpMethod(string httpMethod)
        {
            // Only POST, in any letter case, enables the body. Any other value, including null,
            // disables it and clears the body unless a reset is already running.
            IsEnabledRequestBody = string.Equals(httpMethod, "POST", StringComparison.OrdinalIgnoreCase);
            if (!IsEnabledRequestBody)
            {
                if (!_internalChange)
                {
                    _internalChange = true;
                    RequestBody = null;
                    _internalChange = false;
                }
            }
        }

        private void ValidateQuery(QueryParameters queryParameters)
        {
            if (_internalChange)
            {
                return;
            }

            Validating?.Invoke(this, EventArgs.Empty);
            // Whether the path is a file is decided before the call, and the success callback
            // captures that result.
            var isFile = CheckIsFile(queryParameters.Uri);
            try
            {
                // Failures arrive through OnValidationFailed and success through
                // OnValidationSuccess. An exception thrown by the call itself goes to the form's
                // message box instead.
                JsonValidator.ValidateQuery(queryParameters, OnValidationFailed, () => OnValidationSuccess(isFile), _resourceLocator, true, true);
            }
            catch (Exception e)
            {
                _onException?.Invoke(e);
            }
        }

        private void OnValidationSuccess(bool isFile)
        {
            Validated?.Invoke(this, EventArgs.Empty);
            // A file source takes no method, body or headers, so these controls are disabled and
            // the stored values cleared.
            if (isFile)
            {
                IsEnabledRemoteSettings = false;
                ResetRemoteSettings();
            }
            else
            {
                IsEnabledRemoteSettings = true;
            }

            _setError(string.Empty, "textBoxFilePath");
            IsValid = true;
            // Raising DataPath again makes the bound text box re-read the value, which may have
            // been trimmed.
            OnPropertyChanged(nameof(DataPath));
        }

        private void OnValidationFailed(string error)
        {
            Validated?.Invoke(this, EventArgs.Empty);
            _setError(error, "textBoxFilePath");
            OnPropertyChanged(nameof(DataPath));
        }

        private static bool CheckIsFile(string src)
        {
            if (string.IsNullOrEmpty(src))
            {
                return false;
            }

            if (Uri.TryCreate(src, UriKind.Absolute, out var uri))
            {
                if (uri.IsFile)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null or empty body counts as valid. Any text that JsonDocument.Parse rejects sets the
        /// localized error on the body box.
        /// </summary>
        private void ValidateRequestBody(string requestBody)
        {
            try
            {
                if (!string.IsNullOrEmpty(requestBody))
                {
                    JsonDocument.Parse(requestBody);
                }

                _setError(string.Empty, "textBoxRequestBody");
            }
            catch
            {
                _setError(CommonResources.JsonBodyInvalid, "textBoxRequestBody");
            }
        }
    }
}
