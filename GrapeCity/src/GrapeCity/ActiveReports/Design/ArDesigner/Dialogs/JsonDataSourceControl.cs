/*
 * Edits the settings of a JSON data source. The connection string, JSON path and source type all
 * live in one view model, and two-way bindings keep the controls in step with it. The
 * connection-string Build button branches on the source type: an external source opens the editor
 * dialog, while an embedded one reads a local file and stores its text as Data once the validator
 * accepts it. The path Build button sends the parsed connection string to the same validator and
 * then opens the query designer. The designer pulls the schema through GetSchema, which opens a
 * fresh connection from the current string each time, and ResourceLocator is shared by the editor,
 * the validator and GetSchema.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

/// <summary>
/// Panel for a JSON data source: the connection string and JSON path live in the view model, and
/// the two Build buttons fill them through dialogs.
/// </summary>
internal class JsonDataSourceControl : UserControl
{
    /// <summary>
    /// May be null; GetSchema then falls back to a DefaultResourceLocator.
    /// </summary>
    public ResourceLocator ResourceLocator;
    /// <summary>
    /// Sole store of the panel's state; the public properties and all bound controls read and write
    /// through it, so its setters' re-parsing and flag syncing apply to every change.
    /// </summary>
    private readonly JsonDataSourceViewModel _viewModel;

    public JsonDataSourceControl()
    {
        // Must run first: it creates the controls that the lines below relabel and BindValues
        // binds.
        InitializeComponent();
          
        // Replaces the designer's placeholder texts with localized resource strings.
        connectionStringLabel.Text = Resources.JsonDataSourceControl_ConnectionStringLabel;
        buttonBuildConnectionString.Text = Resources.JsonDataSourceControl_ConnectionStringBuildText;

        jsonPathLabel.Text = Resources.JsonDataSourceControl_JsonPathLabel;
        buttonBuildJsonPath.Text = Resources.JsonDataSourceControl_JsonPathBuildText;

        labelSourceType.Text = Resources.JsonDataSourceControl_JsonSourceTypeText;
        radioButtonExternal.Text = Resources.JsonDataSourceControl_JsonSourceTypeExternalText;
        radioButtonEmbedded.Text = Resources.JsonDataSourceControl_JsonSourceTypeEmbeddedText;

        // The view model must exist before BindValues, which binds every control to it.
        _viewModel = new JsonDataSourceViewModel();
        BindValues();
    }

    private void BindValues()
    {
        // OnPropertyChanged pushes every keystroke into the view model, so the connection string
        // is re-parsed, and the path button re-evaluated, while the user types.
        textBoxConnectionString.DataBindings.Add("Text", _viewModel, "ConnectionString", true, DataSourceUpdateMode.OnPropertyChanged);
        jsonPathTextBox.DataBindings.Add("Text", _viewModel, "JsonPath", true, DataSourceUpdateMode.OnPropertyChanged);
        // One-way binding: the view model decides when the path can be built, from whether the
        // connection string parses with a Uri or Data.
        buttonBuildJsonPath.DataBindings.Add("Enabled", _viewModel, "JsonPathButtonEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
        // Each radio button binds to its own flag; the view model sets both flags together so
        // exactly one stays checked.
        radioButtonEmbedded.DataBindings.TwoWayBind(_viewModel, m => m.Embedded, (a, b) => a.Embedded = b, new RadioButtonAdapter(radioButtonEmbedded));
        radioButtonExternal.DataBindings.TwoWayBind(_viewModel, m => m.External, (a, b) => a.External = b, new RadioButtonAdapter(radioButtonExternal));
    }

    /// <summary>
    /// Assigning here goes through the view model setter, so loading a saved string that carries
    /// Data also selects the Embedded radio button.
    /// </summary>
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

    private void buttonBuildConnectionString_Click(object sender, EventArgs e)
    {
        // External sources get the full connection string editor; embedded sources instead read a
        // local file and store its text as Data.
        if (_viewModel.External)
        {
            // The editor starts from the current string; the result replaces it only on OK, so
            // Cancel keeps the old value.
            var editor = new JsonConnectionStringEditorForm(ConnectionString, ResourceLocator);
            if (editor.ShowDialog() == DialogResult.OK)
                ConnectionString = editor.ConnectionString;
            return;
        }
 
        var openFileDialog = new OpenFileDialog();
        // Title and filter come from CommonResources by key.
        var resourceManager = new System.Resources.ResourceManager(typeof(CommonResources));
        openFileDialog.Title = resourceManager.GetString("JsonFileTypeEditor_OpenFileTitle");
        openFileDialog.Filter = resourceManager.GetString("JsonFileTypeEditor_Filter");
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            var info = new System.IO.FileInfo(openFileDialog.FileName);
            // The file can vanish between the dialog closing and this check; then nothing changes.
            if (!info.Exists)
                return;

            // The whole file is read into memory as text; the query is built from that text alone,
            // with no URI.
            var data = System.IO.File.ReadAllText(info.FullName);
            var query = new QueryParameters(data);
            // The connection string is only replaced after the validator accepts the file
            // contents, so invalid JSON leaves the old value intact.
            Action action = () =>
            {
                // A JsonConnectionString with only Data set is serialized; the view model
                // re-parses it, finds Data non-null, and so sets Embedded true, External false and
                // enables the path button.
                var value = new JsonConnectionString { Data = data };
                _viewModel.ConnectionString = value.ToString();
            };
            ExecuteJsonValidatorAction(action, query, ShowException);
        }
    }

    /// <summary>
    /// Passed as the message callback to ExecuteJsonValidatorAction by both Build handlers.
    /// </summary>
    internal void ShowException(string message)
    {
        // Empty or whitespace messages are dropped so the validator can report nothing without
        // showing an empty error box.
        if (string.IsNullOrWhiteSpace(message))
            return;
        ArMessageBox.Show(this, message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Runs action only through JsonValidator.ValidateQuery; messages and any thrown exception both
    /// go to onMessageAction, so a failure here never escapes to the click handler.
    /// </summary>
    internal void ExecuteJsonValidatorAction(Action action, QueryParameters query, Action<string> onMessageAction, ResourceLocator resourceLocator = null)
    {
        // With a null onMessageAction, validator messages and caught exceptions are silently
        // dropped.
        void SafeExecuteMessageAction(string message)
        {
            onMessageAction?.Invoke(message);
        }

        try
        {
            JsonValidator.ValidateQuery(query,
                (message) =>
                {
                    SafeExecuteMessageAction(message);
                },
                () =>
            {
                action();
            }, resourceLocator, true);
        }
        catch (Exception e)
        {
            // Also catches exceptions thrown by the action itself, such as dialog code, and
            // reports only their message text.
            SafeExecuteMessageAction(e.Message);
        }
    }

    private void buttonBuildJsonPath_Click(object sender, EventArgs e)
    {
        // The URI is trimmed before validation so surrounding whitespace typed by the user does
        // not fail the check.
        var jsonConnectionString = JsonConnectionString.FromString(ConnectionString);

        // Every part of the parsed connection string is forwarded, so URL sources (Uri, Method,
        // Headers, Body) and embedded ones (Data) are validated alike.
        var query = new QueryParameters(
            jsonConnectionString.Uri?.Trim(),
            jsonConnectionString.Method,
            jsonConnectionString.Headers,
            jsonConnectionString.Body,
            jsonConnectionString.Data);

        Action action = () =>
        {
            // The designer receives GetSchema as a delegate and starts from the current path; the
            // chosen path is written back only on OK.
            var queryDesignerForm = new JsonQueryDesignerForm(GetSchema, false) { Query = JsonPath };
            queryDesignerForm.StartPosition = FormStartPosition.CenterParent;
            if (queryDesignerForm.ShowDialog() == DialogResult.OK)
                JsonPath = queryDesignerForm.Query;
        };

        // The validator gets the panel's ResourceLocator here, so relative file references resolve
        // the same way GetSchema resolves them.
        ExecuteJsonValidatorAction(action, query, ShowException, ResourceLocator);
    }

    private DataSchemaResult GetSchema()
    {
        // Called by the query designer whenever it needs the schema; a new connection is built
        // each time from the current ConnectionString.
        using var conn = JsonDataProviderFactory.Instance.CreateConnection();
        // Read at call time, so the schema reflects the connection string as it is when the
        // designer asks.
        conn.ConnectionString = ConnectionString;
        if (conn is IResourceLocatorEnabled irle)
        {
            var resourceLocator = ResourceLocator ?? new DefaultResourceLocator();
            // Relative names in the connection string are resolved as data files through the
            // report's locator.
            irle.ResourceLocator = s => resourceLocator.GetResource(new ResourceInfo(s, ResourceType.DataFile)).Value;
        }

        // Declared after conn, so the command is disposed before the connection.
        using var cmd = conn.CreateCommand();
        // "$" is the JSON root, so the schema covers the whole document and the designer can offer
        // any path.
        cmd.CommandText = "$";
        return DataSourceService.GetSchema(cmd, false);
    }

    /// <summary>
    /// Disposes the designer's component container, if any, before the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private IContainer components;
    private Label connectionStringLabel;
    private Button buttonBuildJsonPath;
    private Button buttonBuildConnectionString;
    private TextBox textBoxConnectionString;
    private Label jsonPathLabel;
    private TextBox jsonPathTextBox;
    private TableLayoutPanel tableLayoutPanel1;
    private Label labelSourceType;
    private RadioButton radioButtonExternal;
    private RadioButton radioButtonEmbedded;
        
    /// <summary>
    /// Lays out a four-column grid in which the third column takes the spare width: row 0 holds the
    /// type label, row 1 the two radio buttons, row 2 the connection label with its Build button in
    /// column 3, row 3 the multiline connection box across all columns (the percent row, so it
    /// stretches), and rows 4 and 5 the path label, then the path box with its Build button.
    /// </summary>
    private void InitializeComponent()
    {
        jsonPathLabel = new Label();
        jsonPathTextBox = new TextBox();
        buttonBuildJsonPath = new Button();
        connectionStringLabel = new Label();
        textBoxConnectionString = new TextBox();
        buttonBuildConnectionString = new Button();
        tableLayoutPanel1 = new TableLayoutPanel();
        labelSourceType = new Label();
        radioButtonExternal = new RadioButton();
        radioButtonEmbedded = new RadioButton();
        tableLayoutPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // jsonPathLabel
        // 
        jsonPathLabel.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(jsonPathLabel, 3);
        jsonPathLabel.Dock = DockStyle.Bottom;
        jsonPathLabel.Location = new System.Drawing.Point(8, 206);
        jsonPathLabel.Margin = new Padding(4, 5, 4, 5);
        jsonPathLabel.Name = "jsonPathLabel";
        jsonPathLabel.Size = new System.Drawing.Size(600, 20);
        jsonPathLabel.TabIndex = 2;
        jsonPathLabel.Text = "Json Path:";
        jsonPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // jsonPathTextBox
        // 
        tableLayoutPanel1.SetColumnSpan(jsonPathTextBox, 3);
        jsonPathTextBox.Dock = DockStyle.Top;
        jsonPathTextBox.Location = new System.Drawing.Point(8, 236);
        jsonPathTextBox.Margin = new Padding(4, 5, 4, 5);
        jsonPathTextBox.Name = "jsonPathTextBox";
        jsonPathTextBox.Size = new System.Drawing.Size(600, 26);
        jsonPathTextBox.TabIndex = 3;
        // 
        // buttonBuildJsonPath
        // 
        buttonBuildJsonPath.AutoSize = true;
        buttonBuildJsonPath.Dock = DockStyle.Right;
        buttonBuildJsonPath.Location = new System.Drawing.Point(616, 236);
        buttonBuildJsonPath.Margin = new Padding(4, 5, 4, 5);
        buttonBuildJsonPath.Name = "buttonBuildJsonPath";
        buttonBuildJsonPath.Size = new System.Drawing.Size(110, 46);
        buttonBuildJsonPath.TabIndex = 5;
        buttonBuildJsonPath.Text = "Build";
        buttonBuildJsonPath.UseVisualStyleBackColor = true;
        buttonBuildJsonPath.Click += buttonBuildJsonPath_Click;
        // 
        // connectionStringLabel
        // 
        connectionStringLabel.AutoSize = true;
        connectionStringLabel.Dock = DockStyle.Bottom;
        connectionStringLabel.Location = new System.Drawing.Point(8, 100);
        connectionStringLabel.Margin = new Padding(4, 5, 4, 5);
        connectionStringLabel.Name = "connectionStringLabel";
        connectionStringLabel.Size = new System.Drawing.Size(207, 20);
        connectionStringLabel.TabIndex = 6;
        connectionStringLabel.Text = "Connection String :";
        connectionStringLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxConnectionString
        // 
        textBoxConnectionString.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanel1.SetColumnSpan(textBoxConnectionString, 4);
        textBoxConnectionString.Location = new System.Drawing.Point(8, 130);
        textBoxConnectionString.Margin = new Padding(4, 5, 4, 5);
        textBoxConnectionString.Multiline = true;
        textBoxConnectionString.Name = "textBoxConnectionString";
        textBoxConnectionString.ScrollBars = ScrollBars.Vertical;
        textBoxConnectionString.Size = new System.Drawing.Size(718, 66);
        textBoxConnectionString.TabIndex = 7;
        // 
        // buttonBuildConnectionString
        // 
        buttonBuildConnectionString.AutoSize = true;
        buttonBuildConnectionString.Dock = DockStyle.Right;
        buttonBuildConnectionString.Location = new System.Drawing.Point(616, 74);
        buttonBuildConnectionString.Margin = new Padding(4, 5, 4, 5);
        buttonBuildConnectionString.Name = "buttonBuildConnectionString";
        buttonBuildConnectionString.Size = new System.Drawing.Size(110, 46);
        buttonBuildConnectionString.TabIndex = 8;
        buttonBuildConnectionString.Text = "Build";
        buttonBuildConnectionString.UseVisualStyleBackColor = true;
        buttonBuildConnectionString.Click += buttonBuildConnectionString_Click;
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.ColumnCount = 4;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.Controls.Add(connectionStringLabel, 0, 2);
        tableLayoutPanel1.Controls.Add(buttonBuildConnectionString, 3, 2);
        tableLayoutPanel1.Controls.Add(textBoxConnectionString, 0, 3);
        tableLayoutPanel1.Controls.Add(jsonPathLabel, 0, 4);
        tableLayoutPanel1.Controls.Add(buttonBuildJsonPath, 3, 5);
        tableLayoutPanel1.Controls.Add(jsonPathTextBox, 0, 5);
        tableLayoutPanel1.Controls.Add(labelSourceType, 0, 0);
        tableLayoutPanel1.Controls.Add(radioButtonExternal, 0, 1);
        tableLayoutPanel1.Controls.Add(radioButtonEmbedded, 1, 1);
        tableLayoutPanel1.Dock = DockStyle.Fill;
        tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanel1.Margin = new Padding(4, 5, 4, 5);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.Padding = new Padding(4, 5, 4, 5);
        tableLayoutPanel1.RowCount = 6;
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        tableLayoutPanel1.Size = new System.Drawing.Size(734, 292);
        tableLayoutPanel1.TabIndex = 0;
        // 
        // labelSourceType
        // 
        labelSourceType.AutoSize = true;
        labelSourceType.Dock = DockStyle.Bottom;
        labelSourceType.Location = new System.Drawing.Point(8, 10);
        labelSourceType.Margin = new Padding(4, 5, 4, 5);
        labelSourceType.Name = "labelSourceType";
        labelSourceType.Size = new System.Drawing.Size(207, 20);
        labelSourceType.TabIndex = 9;
        labelSourceType.Text = "Choose a type of Json data:";
        // 
        // radioButtonExternal
        // 
        radioButtonExternal.AutoSize = true;
        radioButtonExternal.Dock = DockStyle.Bottom;
        radioButtonExternal.Location = new System.Drawing.Point(12, 40);
        radioButtonExternal.Margin = new Padding(8, 5, 4, 5);
        radioButtonExternal.Name = "radioButtonExternal";
        radioButtonExternal.Size = new System.Drawing.Size(203, 24);
        radioButtonExternal.TabIndex = 10;
        radioButtonExternal.TabStop = true;
        radioButtonExternal.Text = "External file or URL";
        radioButtonExternal.UseVisualStyleBackColor = true;
        // 
        // radioButtonEmbedded
        // 
        radioButtonEmbedded.AutoSize = true;
        radioButtonEmbedded.Dock = DockStyle.Bottom;
        radioButtonEmbedded.Location = new System.Drawing.Point(223, 40);
        radioButtonEmbedded.Margin = new Padding(4, 5, 4, 5);
        radioButtonEmbedded.Name = "radioButtonEmbedded";
        radioButtonEmbedded.Size = new System.Drawing.Size(112, 24);
        radioButtonEmbedded.TabIndex = 11;
        radioButtonEmbedded.TabStop = true;
        radioButtonEmbedded.Text = "Embedded";
        radioButtonEmbedded.UseVisualStyleBackColor = true;
        // 
        // JsonDataSourceControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(tableLayoutPanel1);
        Margin = new Padding(4, 5, 4, 5);
        Name = "JsonDataSourceControl";
        Size = new System.Drawing.Size(734, 292);
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        ResumeLayout(false);
    }

    #endregion
}
