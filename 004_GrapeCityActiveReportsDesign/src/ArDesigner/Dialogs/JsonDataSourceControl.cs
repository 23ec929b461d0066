/*
 * Edits a JSON data source as two strings, a connection string and a JSON path, both held in a
 * JsonDataSourceViewModel that the text boxes, radio buttons and path button are data-bound to.
 * The connection-string button does one of two things. For an external source it opens a
 * connection-string editor. For an embedded source it reads a chosen file and stores its text as
 * the connection string's Data. The JSON path button opens a query designer whose schema comes
 * from GetSchema, which opens a JSON provider connection with the current connection string. Both
 * buttons pass their work as a callback to JsonValidator.ValidateQuery through
 * ExecuteJsonValidatorAction, and messages or exceptions are shown by ShowException.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq.Expressions;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

internal partial class JsonDataSourceControl : UserControl
{
	/// <summary>
	/// Reads and writes the view model directly; the text box shows the value through the binding
	/// set up in BindValues.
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

	public JsonDataSourceControl()
	{
		InitializeComponent();
		connectionStringLabel.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_ConnectionStringLabel;
		buttonBuildConnectionString.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_ConnectionStringBuildText;
		jsonPathLabel.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_JsonPathLabel;
		buttonBuildJsonPath.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_JsonPathBuildText;
		labelSourceType.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_JsonSourceTypeText;
		radioButtonExternal.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_JsonSourceTypeExternalText;
		radioButtonEmbedded.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.JsonDataSourceControl_JsonSourceTypeEmbeddedText;
		// The view model must exist before BindValues, which binds every control to it.
		_viewModel = new JsonDataSourceViewModel();
		BindValues();
	}

	private void BindValues()
	{
		// OnPropertyChanged pushes each keystroke into the view model, so ConnectionString and
		// JsonPath are current even before the text box loses focus.
		textBoxConnectionString.DataBindings.Add("Text", _viewModel, "ConnectionString", formattingEnabled: true, DataSourceUpdateMode.OnPropertyChanged);
		jsonPathTextBox.DataBindings.Add("Text", _viewModel, "JsonPath", formattingEnabled: true, DataSourceUpdateMode.OnPropertyChanged);
		// The path button's Enabled follows JsonPathButtonEnabled; formatting is off because it is
		// a plain bool.
		buttonBuildJsonPath.DataBindings.Add("Enabled", _viewModel, "JsonPathButtonEnabled", formattingEnabled: false, DataSourceUpdateMode.OnPropertyChanged);
		// Each radio button is bound on its own, Embedded and External, through a
		// RadioButtonAdapter with a getter and a setter lambda for the two directions.
		radioButtonEmbedded.DataBindings.TwoWayBind(_viewModel, (JsonDataSourceViewModel m) => m.Embedded, delegate(JsonDataSourceViewModel m, bool v)
		{
			m.Embedded = v;
		}, new RadioButtonAdapter(radioButtonEmbedded));
		radioButtonExternal.DataBindings.TwoWayBind(_viewModel, (JsonDataSourceViewModel m) => m.External, delegate(JsonDataSourceViewModel m, bool v)
		{
			m.External = v;
		}, new RadioButtonAdapter(radioButtonExternal));
	}

	private void buttonBuildConnectionString_Click(object sender, EventArgs e)
	{
		// External source: the connection string is edited in a dialog and kept only on OK;
		// cancelling leaves it unchanged.
		if (_viewModel.External)
		{
			JsonConnectionStringEditorForm jsonConnectionStringEditorForm = new JsonConnectionStringEditorForm(ConnectionString, this.ResourceLocator);
			if (jsonConnectionStringEditorForm.ShowDialog() == DialogResult.OK)
			{
				ConnectionString = jsonConnectionStringEditorForm.ConnectionString;
			}
			return;
		}
		// Embedded source: the whole text of a picked JSON file becomes the Data of a new
		// connection string.
		OpenFileDialog openFileDialog = new OpenFileDialog();
		ResourceManager resourceManager = new ResourceManager(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources));
		openFileDialog.Title = resourceManager.GetString("JsonFileTypeEditor_OpenFileTitle");
		openFileDialog.Filter = resourceManager.GetString("JsonFileTypeEditor_Filter");
		if (openFileDialog.ShowDialog() != DialogResult.OK)
		{
			return;
		}
		FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
		// A file that no longer exists after selection is ignored without any message.
		if (!fileInfo.Exists)
		{
			return;
		}
		string data = File.ReadAllText(fileInfo.FullName);
		QueryParameters queryParameters = new QueryParameters(data);
		// Builds a connection string holding only Data, so any earlier Uri, method or headers are
		// dropped from it.
		Action applyConnectionString = delegate
		{
			JsonConnectionString jsonConnectionString = new JsonConnectionString
			{
				Data = data
			};
			_viewModel.ConnectionString = jsonConnectionString.ToString();
		};
		// No resource locator is passed here, unlike the JSON path button.
		ExecuteJsonValidatorAction(applyConnectionString, queryParameters, ShowException);
	}

	internal void ShowException(string message)
	{
		// Blank or whitespace messages are dropped, so callers can forward any validator message
		// without checking it first.
		if (!string.IsNullOrWhiteSpace(message))
		{
			ArMessageBox.Show(this, message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, MessageBoxIcon.Error);
		}
	}

	internal void ExecuteJsonValidatorAction(Action action, QueryParameters parameters, Action<string> onMessageAction, ResourceLocator resourceLocator = null)
	{
		// Wrapping the callback lets a null onMessageAction be passed without failing.
		Action<string> safeExecuteMessageAction = delegate(string msg)
		{
			onMessageAction?.Invoke(msg);
		};
		// Any exception escaping ValidateQuery is reported through the same callback as validator
		// messages instead of leaving the click handler.
		try
		{
			JsonValidator.ValidateQuery(parameters, delegate(string msg)
			{
				safeExecuteMessageAction(msg);
			}, delegate
			{
				action();
			}, resourceLocator, true, true);
		}
		catch (Exception ex)
		{
			safeExecuteMessageAction(ex.Message);
		}
	}

	private void buttonBuildJsonPath_Click(object sender, EventArgs e)
	{
		// Query parameters are rebuilt from the current connection string; the Uri is trimmed and
		// may be null.
		JsonConnectionString jsonConnectionString = JsonConnectionString.FromString(ConnectionString);
		QueryParameters queryParameters = new QueryParameters(jsonConnectionString.Uri?.Trim(), jsonConnectionString.Method, jsonConnectionString.Headers, jsonConnectionString.Body, jsonConnectionString.Data);
		Action showQueryDesigner = delegate
		{
			// GetSchema is passed as a delegate, so the schema is read with the connection string
			// at the moment the designer asks for it; only OK writes the query back to JsonPath.
			JsonQueryDesignerForm jsonQueryDesignerForm = new JsonQueryDesignerForm(GetSchema, false);
			jsonQueryDesignerForm.Query = JsonPath;
			jsonQueryDesignerForm.StartPosition = FormStartPosition.CenterParent;
			if (jsonQueryDesignerForm.ShowDialog() == DialogResult.OK)
			{
				JsonPath = jsonQueryDesignerForm.Query;
			}
		};
		ExecuteJsonValidatorAction(showQueryDesigner, queryParameters, ShowException, this.ResourceLocator);
	}

	private JsonSchema GetSchema()
	{
		using DbConnection dbConnection = ((DbProviderFactory)JsonDataProviderFactory.Instance).CreateConnection();
		JsonConnectionString jsonConnectionString = JsonConnectionString.FromString(ConnectionString);
		// Requests are routed through the resource locator only when all of these hold. The
		// locator is custom rather than the default one. The connection supports locating. The
		// request is plain: no headers, and either GET or no method, for both data and schema.
		// Delegate.Combine appends the handler to any already set.
		if (this.ResourceLocator != null && dbConnection is IDataSourceLocatorEnabled dataSourceLocatorEnabled && !(this.ResourceLocator is DefaultResourceLocator) && string.IsNullOrWhiteSpace(jsonConnectionString.Headers) && (string.IsNullOrWhiteSpace(jsonConnectionString.Method) || jsonConnectionString.Method == "GET") && string.IsNullOrWhiteSpace(jsonConnectionString.SchemaHeaders) && (string.IsNullOrWhiteSpace(jsonConnectionString.SchemaMethod) || jsonConnectionString.SchemaMethod == "GET"))
		{
			dataSourceLocatorEnabled.LocateDataSource = (Action<LocateDataSourceArgs>)Delegate.Combine(dataSourceLocatorEnabled.LocateDataSource, new Action<LocateDataSourceArgs>(delegate(LocateDataSourceArgs args)
			{
				// Empty names are skipped; otherwise the data is taken from the locator as a
				// DataSource resource of that name.
				if (!string.IsNullOrEmpty(args.Name))
				{
					args.SetData(this.ResourceLocator.GetResource(new ResourceInfo(args.Name, ResourceType.DataSource)).Value);
				}
			}));
		}
		dbConnection.ConnectionString = ConnectionString;
		using DbCommand dbCommand = dbConnection.CreateCommand();
		// "$" is the JSONPath root, so the schema covers the whole document.
		dbCommand.CommandText = "$";
		return ExpressionEvaluatorAdapter.GetSchema(dbCommand, false);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
