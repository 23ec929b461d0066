/*
 * Edits a JSON data source's connection string and JSON path through a JsonDataSourceViewModel
 * that is bound to the text boxes, the two radio buttons and the Enabled state of the path Build
 * button. The connection-string Build button opens a connection-string editor for external data.
 * For embedded data it reads a picked file, validates it and stores its text as the connection
 * string's Data. The path Build button parses the current connection string into query parameters
 * and validates them. It then opens a query designer that loads its schema lazily through
 * GetSchema. The public ResourceLocator field is used by the editor, by path validation and by
 * schema loading.
 */
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Resources;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	partial class JsonDataSourceControl : UserControl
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

			this._viewModel = new JsonDataSourceViewModel();
			// The bindings read from the view model, so it must exist before BindValues runs.
			BindValues();
		}

		private void BindValues()
		{
			// OnPropertyChanged pushes every keystroke into the view model, whose ConnectionString
			// setter re-parses the text and can toggle the radio buttons and the path Build button
			// while typing.
			textBoxConnectionString.DataBindings.Add("Text", _viewModel, nameof(JsonDataSourceViewModel.ConnectionString), true, DataSourceUpdateMode.OnPropertyChanged);
			jsonPathTextBox.DataBindings.Add("Text", _viewModel, nameof(JsonDataSourceViewModel.JsonPath), true, DataSourceUpdateMode.OnPropertyChanged);
			// Enabled follows JsonPathButtonEnabled, which the view model recomputes each time
			// ConnectionString is set.
			buttonBuildJsonPath.DataBindings.Add("Enabled", _viewModel, nameof(JsonDataSourceViewModel.JsonPathButtonEnabled), false, DataSourceUpdateMode.OnPropertyChanged);
			// Checking a radio button sets Embedded or External, and a real change there clears
			// the connection string and JSON path in the view model.
			radioButtonEmbedded.DataBindings.TwoWayBind(_viewModel, m => m.Embedded, (a, b) => a.Embedded = b, new RadioButtonAdapter(radioButtonEmbedded));
			radioButtonExternal.DataBindings.TwoWayBind(_viewModel, m => m.External, (a, b) => a.External = b, new RadioButtonAdapter(radioButtonExternal));
		}

		#region Properties

		/// <summary>
		/// Setting this from outside goes through the view model setter, so validation, the radio
		/// flags and the bound text box all update too.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ConnectionString
		{
			get
			{
				return _viewModel.ConnectionString;
			}
			set
			{
				_viewModel.ConnectionString = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string JsonPath
		{
			get
			{
				return _viewModel.JsonPath;
			}
			set
			{
				_viewModel.JsonPath = value;
			}
		}

		#endregion

		private void buttonBuildConnectionString_Click(object sender, EventArgs e)
		{
			string newConnectionString;
			// External data is edited in a form seeded with the current string, and only an OK
			// result replaces it.
			if (_viewModel.External)
			{
				var editor = new JsonConnectionStringEditorForm(ConnectionString, ResourceLocator);
				if (editor.ShowDialog() == DialogResult.OK)
					ConnectionString = editor.ConnectionString;
			}
			else
			{
				var openFileDialog = new OpenFileDialog();
				var resources = new ResourceManager(typeof(CommonResources));
				openFileDialog.Title = resources.GetString("JsonFileTypeEditor_OpenFileTitle");
				openFileDialog.Filter = resources.GetString("JsonFileTypeEditor_Filter");
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					var info = new FileInfo(openFileDialog.FileName);
					// If the picked file no longer exists, the click does nothing.
					if (!info.Exists)
						return;
					var fileContent = File.ReadAllText(info.FullName);
					// The raw file text is what gets validated, before anything is stored.
					var queryParameters = new QueryParameters(fileContent);

					// The file text becomes the Data of a fresh connection string. Assigning it to
					// the view model marks Embedded and enables the path button.
					Action action = () =>
					{
						var connectionString = new JsonConnectionString();
						connectionString.Data = fileContent;
						newConnectionString = connectionString.ToString();
						_viewModel.ConnectionString = newConnectionString;
					};

					ExecuteJsonValidatorAction(action, queryParameters, ShowException);
				}
			}
		}

		internal void ShowException(string errorMessage)
		{
			// Empty or whitespace messages are dropped rather than shown as a blank error box.
			if (string.IsNullOrWhiteSpace(errorMessage))
				return;
			ArMessageBox.Show(this, errorMessage, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Hands action and a message callback to JsonValidator.ValidateQuery. Any exception thrown
		/// out of that call is routed to onMessageAction instead of propagating, and a null
		/// onMessageAction is tolerated. The connection-string path omits resourceLocator, while
		/// the JSON path Build button passes it.
		/// </summary>
		internal void ExecuteJsonValidatorAction(Action action, QueryParameters queryParameters, Action<string> onMessageAction, ResourceLocator resourceLocator = null)
		{
			var onMessageSafeAction = new Action<string>((message) =>
			{
				onMessageAction?.Invoke(message);
			});

			try
			{
				JsonValidator.ValidateQuery(queryParameters,
					(message) => { onMessageSafeAction(message); },
					() => { action(); },
			  resourceLocator, true, true);
			}
			catch (Exception ex)
			{
				onMessageSafeAction(ex.Message);
			}

		}

		private void buttonBuildJsonPath_Click(object sender, EventArgs e)
		{
			var connectionString = JsonConnectionString.FromString(ConnectionString);
			// The URI is trimmed, and a null URI stays null through the conditional access.
			var queryParameters = new QueryParameters(connectionString.Uri?.Trim(), connectionString.Method, connectionString.Headers, connectionString.Body, connectionString.Data);
			var action = new Action(() =>
			{
				// GetSchema is passed as a delegate, so the schema is fetched only when the
				// designer asks for it. On OK the edited query replaces JsonPath.
				var form = new JsonQueryDesignerForm(GetSchema, false) { Query = JsonPath };
				form.StartPosition = FormStartPosition.CenterParent;
				if (form.ShowDialog() == DialogResult.OK)
					JsonPath = form.Query;
			});
			ExecuteJsonValidatorAction(action, queryParameters, ShowException, ResourceLocator);
		}
		/// <summary>
		/// Hooks data-file lookup through ResourceLocator only when a non-default locator is set,
		/// the request has no headers or schema headers, and both methods are empty or GET. It then
		/// reads the schema from the root path "$". The connection and command are disposed by
		/// their using blocks.
		/// </summary>
		private ISchemaModel GetSchema()
		{
			using (var connection = JsonDataProviderFactory.Instance.CreateConnection())
			{
				var connectionStringObj = JsonConnectionString.FromString(ConnectionString);
				if (ResourceLocator != null)
				{
					if (connection is IDataSourceLocatorEnabled enableLocator && !(ResourceLocator is DefaultResourceLocator) && string.IsNullOrWhiteSpace(connectionStringObj.Headers))
					{
						if ((string.IsNullOrWhiteSpace(connectionStringObj.Method) || connectionStringObj.Method == "GET")
							&& string.IsNullOrWhiteSpace(connectionStringObj.SchemaHeaders)
							&& (string.IsNullOrWhiteSpace(connectionStringObj.SchemaMethod) || connectionStringObj.SchemaMethod == "GET"))
						{
							enableLocator.LocateDataSource += (a) =>
							{
								// Requests with an empty name are left to the connection's default
								// handling.
								if (!string.IsNullOrEmpty(a.Name))
									a.SetData(ResourceLocator.GetResource(new ResourceInfo(a.Name, ResourceType.DataFile)).Value);
							};
						}
					}
				}
				connection.ConnectionString = ConnectionString;
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "$";
					return Win.Internal.DataSourceManager.GetSchema(command, false);
				}
			}
		}
	}
}
