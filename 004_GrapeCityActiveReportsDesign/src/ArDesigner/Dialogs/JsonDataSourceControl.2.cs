/*
 * Lets the user edit a JSON data source's connection string and JSON path through controls bound
 * to a view model, so the public ConnectionString and JsonPath properties read and write the same
 * state the text boxes show. The connection string button either reads a chosen local file into an
 * embedded-data connection string or opens a connection string editor form, depending on the
 * External flag. The JSON path button parses the current connection string into query parameters
 * and hands them to the validator together with an action that opens a query designer. The
 * designer's schema comes from a fresh connection queried at "$". Validation messages and
 * exceptions from both paths go through one helper to an error message box.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.BI.Data.DataProviders.Json;
using System;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor.JsonValidator;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal partial class JsonDataSourceControl : UserControl
    {
        public JsonDataSourceControl()
        {
            
            InitializeComponent();
            connectionStringLabel.Text = Resources.JsonDataSourceControl_ConnectionStringLabel;
            buttonBuildConnectionString.Text = Resources.JsonDataSourceControl_ConnectionStringBuildText;
            jsonPathLabel.Text = Resources.JsonDataSourceControl_JsonPathLabel;
            buttonBuildJsonPath.Text = Resources.JsonDataSourceControl_JsonPathBuildText;
            labelSourceType.Text = Resources.JsonDataSourceControl_JsonSourceTypeText;
            radioButtonExternal.Text = Resources.JsonDataSourceControl_JsonSourceTypeExternalText;
            radioButtonEmbedded.Text = Resources.JsonDataSourceControl_JsonSourceTypeEmbeddedText;
            // The view model must exist before BindValues runs, because every binding targets this
            // instance.
            _viewModel = new JsonDataSourceViewModel();
            
            BindValues();
        }

        private void BindValues()
        {
            // OnPropertyChanged pushes each keystroke into the view model at once, rather than
            // waiting for the text box to be validated.
            textBoxConnectionString.DataBindings.Add(nameof(textBoxConnectionString.Text), _viewModel, nameof(_viewModel.ConnectionString), true, DataSourceUpdateMode.OnPropertyChanged);
            jsonPathTextBox.DataBindings.Add(nameof(jsonPathTextBox.Text), _viewModel, nameof(_viewModel.JsonPath), true, DataSourceUpdateMode.OnPropertyChanged);
            // The build button's Enabled state follows JsonPathButtonEnabled, with formatting
            // turned off because the value is a plain boolean.
            buttonBuildJsonPath.DataBindings.Add(nameof(buttonBuildJsonPath.Enabled), _viewModel, nameof(_viewModel.JsonPathButtonEnabled), false, DataSourceUpdateMode.OnPropertyChanged);
            // Each radio button gets its own two-way binding to a separate flag, wrapped in an
            // adapter for the binding helper.
            radioButtonEmbedded.DataBindings.TwoWayBind(_viewModel, m => m.Embedded,
                (v, b) => v.Embedded = b,
                new RadioButtonAdapter(radioButtonEmbedded));
            radioButtonExternal.DataBindings.TwoWayBind(_viewModel, m => m.External,
                (v, b) => v.External = b,
                new RadioButtonAdapter(radioButtonExternal));
        }
        public string ConnectionString
        {
            get => _viewModel.ConnectionString;
            set => _viewModel.ConnectionString = value;
        }

        public string JsonPath
        {
            get => _viewModel.JsonPath;
            set => _viewModel.JsonPath = value;
        }

        void buttonBuildConnectionString_Click(object sender, EventArgs e)
        {
            // In embedded mode the file's whole text goes into the connection string, not a
            // reference to the file.
            if (!_viewModel.External)
            {
                using var openFileDialog = new OpenFileDialog();
                var rm = new System.Resources.ResourceManager(typeof(CommonResources));
                openFileDialog.Title = rm.GetString("JsonFileTypeEditor_OpenFileTitle");
                openFileDialog.Filter = rm.GetString("JsonFileTypeEditor_Filter");
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var fileInfo = new FileInfo(openFileDialog.FileName);
                    // A path that no longer exists is ignored, and no message is shown.
                    if (fileInfo.Exists)
                    {
                        var data = File.ReadAllText(fileInfo.FullName);
                        // Only the raw data is validated here; no URI, method, headers or body are
                        // involved.
                        var queryParameters = new QueryParameters(data);
                        void acceptAction() => _viewModel.ConnectionString = new JsonConnectionString
                        {
                            Data = data
                        }.ToString();
                        // No resource locator is passed here, unlike the JSON path button.
                        ExecuteJsonValidatorAction(acceptAction, queryParameters, ShowException);
                    }
                }
            }
            else
            {
                var form = new JsonConnectionStringEditorForm(ConnectionString, ResourceLocator);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Assigning through the property updates the view model, and the bound text
                    // box follows.
                    ConnectionString = form.ConnectionString;
                }
            }
        }

        internal void ShowException(string message)
        {
            // A null or blank message shows no dialog.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            ArMessageBox.Show(this, message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
        }

        internal void ExecuteJsonValidatorAction(Action action, QueryParameters queryParameters, Action<string> onMessageAction, ResourceLocator rl = null)
        {
            // Wraps the callback so that a null onMessageAction is tolerated.
            void safeExecuteMessageAction(string msg)
            {
                onMessageAction?.Invoke(msg);
            }

            // Exceptions from validation or from the action itself are reported as a message
            // instead of leaving the click handler.
            try
            {
                ValidateQuery(queryParameters, safeExecuteMessageAction, () => action(), rl, validateProvider: true);
            }
            catch (Exception exception)
            {
                safeExecuteMessageAction(exception.Message);
            }
        }

        void buttonBuildJsonPath_Click(object sender, EventArgs e)
        {
            var jsonConnectionString = JsonConnectionString.FromString(ConnectionString);
            // The null-conditional keeps a missing URI as null, while a present one has
            // surrounding whitespace trimmed.
            var queryParameters = new QueryParameters(jsonConnectionString.Uri?.Trim(),
                jsonConnectionString.Method,
                jsonConnectionString.Headers,
                jsonConnectionString.Body,
                jsonConnectionString.Data);

            void acceptAction()
            {
                // GetSchema is passed as a delegate, so the connection is opened by the designer
                // rather than here.
                using var queryDesigner = new JsonQueryDesignerForm(GetSchema, false);
                queryDesigner.Query = JsonPath;
                queryDesigner.StartPosition = FormStartPosition.CenterParent;
                if (queryDesigner.ShowDialog() == DialogResult.OK)
                {
                    JsonPath = queryDesigner.Query;
                }
            }

            ExecuteJsonValidatorAction(acceptAction, queryParameters, ShowException, ResourceLocator);
        }

        private DataSetSchema GetSchema()
        {
            using var connection = JsonDataProviderFactory.Instance.CreateConnection();
            connection.ConnectionString = ConnectionString;
            // Only connections that implement IResourceLocatorEnabled get a resolver, and
            // DefaultResourceLocator stands in when no locator is set.
            if ((connection as IResourceLocatorEnabled) is { } resourceLocatorConnection)
            {
                var rl = ResourceLocator ?? new DefaultResourceLocator();
                resourceLocatorConnection.ResourceLocator = path => rl.GetResource(new ResourceInfo(path, (ResourceType)9)).Value;
            }

            using var command = connection.CreateCommand();
            // "$" is the JSONPath root, so the schema covers the whole document.
            command.CommandText = "$";
            return QueryExpressionEvaluator.GetSchema(command, false);
        }

        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit dispose, not from the finalizer
            // path.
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
