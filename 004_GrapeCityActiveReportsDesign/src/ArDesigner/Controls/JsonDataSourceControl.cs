/*
 * A WinForms control edits a JSON data source's connection string and JSON path by binding its
 * text boxes, radio buttons and path button to a JsonDataSourceViewModel, which holds the state.
 * The connection-string Build button either opens a connection editor for external sources or
 * reads a chosen file and stores its text as embedded data once it validates. The JSON-path Build
 * button validates the current connection first, then opens a query designer that pulls the schema
 * through GetSchema. ResourceLocator must be set by the host before these buttons are used, or
 * embedded resource lookup is skipped.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.IO;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;

	internal class JsonDataSourceControl : UserControl
	{
		/// <summary>
		/// Passed to the connection editor and to path validation; when null, GetSchema attaches no
		/// data-source lookup handler.
		/// </summary>
		public ResourceLocator ResourceLocator;
		
		private readonly JsonDataSourceViewModel _viewModel;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the <see cref="JsonDataSourceControl"/> class.
		/// </summary>
		public JsonDataSourceControl()
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			connectionStringLabel.Text = Resources.JsonDataSourceControl_ConnectionStringLabel;
			buttonBuildConnectionString.Text = Resources.JsonDataSourceControl_ConnectionStringBuildText;
			jsonPathLabel.Text = Resources.JsonDataSourceControl_JsonPathLabel;
			buttonBuildJsonPath.Text = Resources.JsonDataSourceControl_JsonPathBuildText;

			labelSourceType.Text = Resources.JsonDataSourceControl_JsonSourceTypeText;
			radioButtonExternal.Text = Resources.JsonDataSourceControl_JsonSourceTypeExternalText;
			radioButtonEmbedded.Text = Resources.JsonDataSourceControl_JsonSourceTypeEmbeddedText;

			// Created after InitializeComponent so the controls exist when BindValues attaches
			// bindings to them.
			_viewModel = new JsonDataSourceViewModel();
			BindValues();
		}

		private void BindValues()
		{
			// OnPropertyChanged pushes every keystroke into the view model, which reparses the
			// string and may toggle the radio buttons and the path button.
			textBoxConnectionString.DataBindings.Add("Text", _viewModel, nameof(_viewModel.ConnectionString),
				true, DataSourceUpdateMode.OnPropertyChanged);
			jsonPathTextBox.DataBindings.Add("Text", _viewModel, nameof(_viewModel.JsonPath),
				true, DataSourceUpdateMode.OnPropertyChanged);
			buttonBuildJsonPath.DataBindings.Add("Enabled", _viewModel, nameof(_viewModel.JsonPathButtonEnabled),
				false, DataSourceUpdateMode.OnPropertyChanged);
			// The radio buttons are bound both ways, so a user's switch of source type reaches the
			// view model, which then clears the connection string and path.
			radioButtonEmbedded.DataBindings.TwoWayBind(_viewModel, m => m.Embedded, (m, rb) => m.Embedded = rb,
				new RadioButtonAdapter(radioButtonEmbedded));
			radioButtonExternal.DataBindings.TwoWayBind(_viewModel, m => m.External, (m, rb) => m.External = rb,
				new RadioButtonAdapter(radioButtonExternal));
		}

		/// <summary>
		/// Visible serialization lets the designer persist the value, which lives only in the view
		/// model.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string ConnectionString
		{
			get => _viewModel.ConnectionString;
			set => _viewModel.ConnectionString = value;
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string JsonPath
		{
			get => _viewModel.JsonPath;
			set => _viewModel.JsonPath = value;
		}

		private void buttonBuildConnectionString_Click(object sender, EventArgs e)
		{
			// External sources use the editor dialog; the connection string changes only when the
			// dialog returns OK.
			if (_viewModel.External)
			{
				var form = new JsonConnectionStringEditorForm(ConnectionString, ResourceLocator);
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					ConnectionString = form.ConnectionString;
				}
			}
			else
			{
				// Embedded sources read the whole chosen file; a file that no longer exists ends
				// the click silently.
				var dlg = new OpenFileDialog();
				var resources = new ResourceManager(typeof(CommonResources));
				dlg.Title = resources.GetString("JsonFileTypeEditor_OpenFileTitle");
				dlg.Filter = resources.GetString("JsonFileTypeEditor_Filter");
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					var fileName = new FileInfo(dlg.FileName);
					if (fileName.Exists == false)
					{
						return;
					}
					string jsonFile = System.IO.File.ReadAllText(fileName.FullName);
					// Validation gets only the raw file text, so it checks the JSON itself rather
					// than a location.
					var queryParameters = new QueryParameters(jsonFile);
					// Runs only if the validator accepts the query; the file text becomes the Data
					// part of a new connection string.
					Action validAction = () =>
					{
						var connectionString = new JsonConnectionString()
						{
							Data = jsonFile,
						};
						_viewModel.ConnectionString = connectionString.ToString();
					};
					ExecuteJsonValidatorAction(validAction, queryParameters, ShowException);
				}
			}
		}

		/// <summary>
		/// Null or blank messages are dropped, so no empty error box appears.
		/// </summary>
		internal void ShowException(string message)
		{
			if (string.IsNullOrWhiteSpace(message))
			{
				return;
			}

			MessageBox.Show(this, message, Design.Resources.CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		/// <summary>
		/// Wraps the optional message callback so a null one is ignored, and turns any exception
		/// from the validator or from the action into a message instead of letting it propagate.
		/// </summary>
		internal void ExecuteJsonValidatorAction(Action action, QueryParameters queryParameters, Action<string> onMessageAction, ResourceLocator resourceLocator = null)
		{
			Action<string> safeExecuteMessageAction = @string =>
			{
				if (onMessageAction == null)
				{
					return;
				}
				onMessageAction(@string);
			};
			try
			{
				JsonValidator.ValidateQuery(
					queryParameters
					, m => safeExecuteMessageAction(m)
					, delegate
					{
						action();
					}
					, resourceLocator
					, true
					, true
				);
			}
			catch (Exception e)
			{
				safeExecuteMessageAction(e.Message);
			}
		}

		private void buttonBuildJsonPath_Click(object sender, EventArgs e)
		{
			// Rebuilds query parameters from the current connection string; a missing Uri stays
			// null instead of failing on Trim.
			var cs = JsonConnectionString.FromString(ConnectionString);
			var queryParameters = new QueryParameters(cs.Uri?.Trim(), cs.Method, cs.Headers, cs.Body, cs.Data);
			Action validAction = delegate
			{
				// The designer gets GetSchema as a delegate, starts from the current path and
				// writes its query back only on OK.
				var form = new JsonQueryDesignerForm(GetSchema, false){
					Query = JsonPath,
					StartPosition = FormStartPosition.CenterParent
				};
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					JsonPath = form.Query;
				}
			};
			ExecuteJsonValidatorAction(validAction, queryParameters, ShowException, ResourceLocator);
		}

		/// <summary>
		/// Opens a JSON connection for the current string and reads the schema of the root path.
		/// </summary>
		private DataSchema2 GetSchema()
		{
			IDataSourceLocatorEnabled dsle;
			using (var conn = JsonDataProviderFactory.Instance.CreateConnection())
			{
				var cs = JsonConnectionString.FromString(ConnectionString);
				// True only when request and schema headers are blank and both methods are blank
				// or GET; for example Method "POST" makes it false.
				var isHttp = string.IsNullOrWhiteSpace(cs.Headers) && (string.IsNullOrWhiteSpace(cs.Method) || cs.Method == "GET") 
					&& string.IsNullOrWhiteSpace(cs.SchemaHeaders) && (string.IsNullOrWhiteSpace(cs.SchemaMethod) || cs.SchemaMethod == "GET");
				// The lookup handler is attached only when a locator exists, the connection
				// supports lookup and the request is a plain GET.
				if (ResourceLocator != null && (dsle = conn as IDataSourceLocatorEnabled) != null && isHttp)
				{
					dsle.LocateDataSource += args =>
					{
						if (!string.IsNullOrEmpty(args.Name))
						{
							// Named data sources are resolved as embedded resources and their
							// value handed back to the provider.
							var res = ResourceLocator.GetResource(new ResourceInfo(args.Name, ResourceType.Embedded));
							args.SetData(res.Value);
						}
					};
				}
				conn.ConnectionString = ConnectionString;
				using (var cmd = conn.CreateCommand())
				{
					// "$" selects the whole document, so the schema covers every top-level field.
					cmd.CommandText = "$";
					return DataSourceHelper.GetSchema(cmd, false);
				}
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released, and only on explicit disposal.
			if (disposing)
			{
				components?.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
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
			textBoxConnectionString.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)); 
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
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F); 
			AutoScaleMode = AutoScaleMode.Dpi; 
			Controls.Add(tableLayoutPanel1); 
			Margin = new Padding(4, 5, 4, 5); 
			Name = "JsonDataSourceControl"; 
			Size = new System.Drawing.Size(734, 292); 
			tableLayoutPanel1.ResumeLayout(false); 
			tableLayoutPanel1.PerformLayout(); 
			ResumeLayout(false); 
		} 
        #endregion
			/// <summary>
			/// Created in InitializeComponent; BindValues and the constructor rely on them being
			/// set.
			/// </summary>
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
		} 
}
