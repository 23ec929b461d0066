namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;

#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.BI.Data.DataProviders.Json;

internal class JsonConnectionStringEditorForm : Form
{
   private string? _connectionString;
   private readonly JsonConnectionString _jsonConnectionString;
   private readonly JsonSettingsViewModel _viewModel;
   private string _designerTitle;
   private System.ComponentModel.IContainer components;
   private System.Windows.Forms.ErrorProvider errorProvider;
   private System.Windows.Forms.DataGridViewTextBoxColumn HeaderName;
   private TableLayoutPanel tableLayoutPanelMain;
   private Button buttonCancel;
   private Button buttonOk;
   private Button buttonTestRequest;
   private TableLayoutPanel tableLayoutPanel1;
   private TextBox textBoxFilePath;
   private Label labelFilePath;
   private Button buttonAddHeader;
   private Button buttonDeleteHeader;
   private DataGridView dataGridViewHttpHeaders;
   private DataGridViewTextBoxColumn HeaderValue;
   private Button buttonOpenJsonFile;
   private TextBox textBoxRequestBody;
   private Label labelHttpHeaders;
   private Label labelHttpMethod;
   private Label labelRequestBody;
   private ComboBox comboBoxHttpMethod;

   public string? ConnectionString => _connectionString;

   public JsonConnectionStringEditorForm( string? connectionString, ResourceLocator? resourceLocator = null )
   {
      InitializeComponent();
      LocalizeComponent();
      _connectionString = connectionString;
      var version = typeof( JsonConnectionStringEditorForm ).Assembly.GetName().Version!;
      _designerTitle = string.Format( DesignerResources.DesignerFormTitle, version.Major, version.Minor );
      try
      {
         _jsonConnectionString = JsonConnectionString.FromString( connectionString );
         _jsonConnectionString.Data = null;
         _jsonConnectionString.SchemaData = null;
      }
      catch
      {
         _jsonConnectionString = new JsonConnectionString();
      }
      _viewModel = new JsonSettingsViewModel( _jsonConnectionString, resourceLocator, SetError, OnException );
      _viewModel.Validating += OnValidating;
      _viewModel.Validated += OnValidated;

      var httpMethodItems = new List<object>()
      {
         new ValueItem<string>( "GET" ),
         new ValueItem<string>( "POST" )
      };

      comboBoxHttpMethod.DataSource = httpMethodItems;
      comboBoxHttpMethod.ValueMember = "Value";

      BindValues();
      Font = DefaultFontFactory.ApplicationDefaultFont;
      _viewModel.Validate();
   }

   private void OnException( Exception exception )
   {
      MessageBox.Show( this, exception.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
   }

   private void OnValidating( object? sender, EventArgs e )
   {
      Cursor = Cursors.WaitCursor;
   }

   private void OnValidated( object? sender, EventArgs e )
   {
      Cursor = Cursors.Default;
   }

   private void LocalizeComponent()
   {
      Text = ArDesigner.Resources.JsonConnectionStringEditorForm_Text;
      buttonCancel.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_buttonCancelText;
      buttonOk.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_buttonOkText;
      labelFilePath.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_labelFilePathText;
      buttonAddHeader.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_buttonAddHeaderText;
      buttonDeleteHeader.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_buttonDeleteHeaderText;
      HeaderName.HeaderText = ArDesigner.Resources.JsonConnectionStringEditorForm_headerNameHeaderText;
      HeaderValue.HeaderText = ArDesigner.Resources.JsonConnectionStringEditorForm_headerValueHeaderText;
      buttonOpenJsonFile.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_buttonOpenJsonFileText;
      labelHttpMethod.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_labelHttpMethodText;
      labelRequestBody.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_labelRequestBodyText;
      labelHttpHeaders.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_labelHttpHeadersText;
      buttonTestRequest.Text = ArDesigner.Resources.JsonConnectionStringEditorForm_TestRequest;
   }

   private void SetError( string? text, string propertyName )
   {
      Control ctrl = (Control) GetFieldValue( this, propertyName )!;
      errorProvider.SetError( ctrl, text );
   }

   private static object? GetFieldValue( object? target, string propertyName )
   {
      var field = target?.GetType().GetField( propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
      return field?.GetValue( target );
   }

   private void BindValues()
   {
      textBoxFilePath.DataBindings.Add( nameof( textBoxFilePath.Text ), _viewModel, nameof( _viewModel.DataPath ), true, DataSourceUpdateMode.OnPropertyChanged );
      comboBoxHttpMethod.DataBindings.Add( nameof( comboBoxHttpMethod.SelectedValue ), _viewModel, nameof( _viewModel.HttpMethod ), false, DataSourceUpdateMode.OnPropertyChanged );
      textBoxRequestBody.DataBindings.Add( nameof( textBoxRequestBody.Text ), _viewModel, nameof( _viewModel.RequestBody ), true, DataSourceUpdateMode.OnPropertyChanged );
      dataGridViewHttpHeaders.DataSource = _viewModel.HttpHeaders;

      dataGridViewHttpHeaders.CellValidating += ( object? sender, DataGridViewCellValidatingEventArgs args ) => {
         DataGridView source = (DataGridView) sender!;
         if( ActiveControl != CancelButton )
         {
            if( args.ColumnIndex == 0 && !IsUniqueValue( args.RowIndex ) )
            {
               args.Cancel = true;
               string message = string.Format( CommonResources.JsonHeaderAlreadyExists, source.Rows[args.RowIndex].Cells[0].EditedFormattedValue );
               MessageBox.Show( this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning );
               return;
            }
            args.Cancel = false;
         }
         else
         {
            _viewModel.HttpHeaders.RaiseListChangedEvents = false;
         }
      };

      comboBoxHttpMethod.DataBindings.Add( nameof( comboBoxHttpMethod.Enabled ), _viewModel, nameof( _viewModel.IsEnabledRemoteSettings ), false, DataSourceUpdateMode.OnValidation );
      textBoxRequestBody.DataBindings.Add( nameof( textBoxRequestBody.Enabled ), _viewModel, nameof( _viewModel.IsEnabledRequestBody ), false, DataSourceUpdateMode.OnValidation );
      dataGridViewHttpHeaders.DataBindings.Add( nameof( dataGridViewHttpHeaders.Enabled ), _viewModel, nameof( _viewModel.IsEnabledRemoteSettings ), false, DataSourceUpdateMode.OnValidation );
      buttonAddHeader.DataBindings.Add( nameof( buttonAddHeader.Enabled ), _viewModel, nameof( _viewModel.IsEnabledRemoteSettings ), false, DataSourceUpdateMode.OnValidation );
      buttonDeleteHeader.DataBindings.Add( nameof( buttonDeleteHeader.Enabled ), _viewModel, nameof( _viewModel.IsEnabledRemoteSettings ), false, DataSourceUpdateMode.OnValidation );
      buttonOk.DataBindings.Add( nameof( buttonOk.Enabled ), _viewModel, nameof( _viewModel.IsValid ), false, DataSourceUpdateMode.OnPropertyChanged );
   }

   private bool IsUniqueValue( int rowIndex )
   {
      string? uniqueValue = (string?) dataGridViewHttpHeaders.Rows[rowIndex].Cells[0].EditedFormattedValue;
      if( !String.IsNullOrEmpty( uniqueValue ) )
      {
         for( int i = 0; i < dataGridViewHttpHeaders.Rows.Count; i++ )
         {
            if( i != rowIndex )
            {
               if( (string) dataGridViewHttpHeaders.Rows[i].Cells[0].Value == uniqueValue )
               {
                  return false;
               }
            }
         }
      }
      return true;
   }

   private void buttonAddHeader_Click( object? sender, EventArgs e )
   {
      var viewModel = new HttpHeaderViewModel();
      _viewModel.HttpHeaders.Add( viewModel );
      dataGridViewHttpHeaders.Refresh();
   }

   private void buttonDeleteHeader_Click( object? sender, EventArgs e )
   {
      HttpHeaderViewModel? viewModel = dataGridViewHttpHeaders.CurrentRow?.DataBoundItem as HttpHeaderViewModel;
      if( viewModel != null )
      {
         _viewModel.HttpHeaders.Remove( viewModel );
         dataGridViewHttpHeaders.Refresh();
      }
   }

   private void buttonOk_Click( object? sender, EventArgs e )
   {
      _connectionString = _jsonConnectionString.ToString();
   }

   private void buttonTestRequest_Click( object? sender, EventArgs e )
   {
      _viewModel.Validate();
   }

   private void buttonOpenJsonFile_Click( object? sender, EventArgs e )
   {
      var dialog = new OpenFileDialog();
      var resourceManager = new ResourceManager( typeof( CommonResources ) );
      dialog.Title = resourceManager.GetString( "JsonFileTypeEditor_OpenFileTitle" );
      dialog.Filter = resourceManager.GetString( "JsonFileTypeEditor_Filter" );
      if( dialog.ShowDialog( this ) == DialogResult.OK )
      {
         _viewModel.DataPath = dialog.FileName;
      }
   }

   protected override void Dispose( bool disposing )
   {
      if( disposing )
      {
         if( components != null )
         {
            components.Dispose();
         }
      }

      base.Dispose( disposing );
   }

   [MemberNotNull( nameof( tableLayoutPanelMain ), nameof( errorProvider ), nameof( buttonCancel ), nameof( buttonOk ), nameof( buttonTestRequest ),
      nameof( tableLayoutPanel1 ), nameof( textBoxFilePath ), nameof( labelFilePath ), nameof( buttonAddHeader ), nameof( buttonDeleteHeader ),
      nameof( dataGridViewHttpHeaders ), nameof( HeaderName ), nameof( HeaderValue ), nameof( buttonOpenJsonFile ), nameof( labelHttpMethod ),
      nameof( comboBoxHttpMethod ), nameof( labelRequestBody ), nameof( textBoxRequestBody ), nameof( labelHttpHeaders ), nameof( components ) )]
   private void InitializeComponent()
   {
      components = new Container();
      var resources = new ComponentResourceManager( typeof( JsonConnectionStringEditorForm ) );
      tableLayoutPanelMain = new TableLayoutPanel();
      buttonCancel = new Button();
      buttonOk = new Button();
      buttonTestRequest = new Button();
      tableLayoutPanel1 = new TableLayoutPanel();
      textBoxFilePath = new TextBox();
      labelFilePath = new Label();
      buttonAddHeader = new Button();
      buttonDeleteHeader = new Button();
      dataGridViewHttpHeaders = new DataGridView();
      HeaderName = new DataGridViewTextBoxColumn();
      HeaderValue = new DataGridViewTextBoxColumn();
      buttonOpenJsonFile = new Button();
      labelHttpMethod = new Label();
      comboBoxHttpMethod = new ComboBox();
      labelRequestBody = new Label();
      textBoxRequestBody = new TextBox();
      labelHttpHeaders = new Label();
      errorProvider = new ErrorProvider( components );
      tableLayoutPanelMain.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      ( (ISupportInitialize) dataGridViewHttpHeaders ).BeginInit();
      ( (ISupportInitialize) errorProvider ).BeginInit();
      SuspendLayout();

      // tableLayoutPanelMain
      resources.ApplyResources( tableLayoutPanelMain, "tableLayoutPanelMain" );
      tableLayoutPanelMain.Controls.Add( buttonCancel, 3, 1 );
      tableLayoutPanelMain.Controls.Add( buttonOk, 2, 1 );
      tableLayoutPanelMain.Controls.Add( buttonTestRequest, 0, 1 );
      tableLayoutPanelMain.Controls.Add( tableLayoutPanel1, 0, 0 );

      tableLayoutPanelMain.Name = "tableLayoutPanelMain";

      // buttonCancel
      buttonCancel.DialogResult = DialogResult.Cancel;

      resources.ApplyResources( buttonCancel, "buttonCancel" );
      buttonCancel.Name = "buttonCancel";
      buttonCancel.UseVisualStyleBackColor = true;

      // buttonOk
      buttonOk.DialogResult = DialogResult.OK;
      resources.ApplyResources( buttonOk, "buttonOk" );
      buttonOk.Name = "buttonOk";
      buttonOk.UseVisualStyleBackColor = true;
      buttonOk.Click += new EventHandler( buttonOk_Click );

      // buttonTestRequest
      resources.ApplyResources( buttonTestRequest, "buttonTestRequest" );

      buttonTestRequest.Name = "buttonTestRequest";
      buttonTestRequest.UseVisualStyleBackColor = true;
      buttonTestRequest.Click += new EventHandler( buttonTestRequest_Click );

      // tableLayoutPanel1
      resources.ApplyResources( tableLayoutPanel1, "tableLayoutPanel1" );

      tableLayoutPanelMain.SetColumnSpan( tableLayoutPanel1, 4 );
      tableLayoutPanel1.Controls.Add( textBoxFilePath, 1, 0 );
      tableLayoutPanel1.Controls.Add( labelFilePath, 0, 0 );
      tableLayoutPanel1.Controls.Add( buttonAddHeader, 2, 1 );
      tableLayoutPanel1.Controls.Add( buttonDeleteHeader, 3, 1 );
      tableLayoutPanel1.Controls.Add( dataGridViewHttpHeaders, 0, 2 );
      tableLayoutPanel1.Controls.Add( buttonOpenJsonFile, 3, 0 );
      tableLayoutPanel1.Controls.Add( labelHttpMethod, 0, 3 );
      tableLayoutPanel1.Controls.Add( comboBoxHttpMethod, 1, 3 );
      tableLayoutPanel1.Controls.Add( labelRequestBody, 0, 4 );
      tableLayoutPanel1.Controls.Add( textBoxRequestBody, 1, 4 );
      tableLayoutPanel1.Controls.Add( labelHttpHeaders, 0, 1 );
      tableLayoutPanel1.Name = "tableLayoutPanel1";

      // textBoxFilePath
      tableLayoutPanel1.SetColumnSpan( textBoxFilePath, 2 );

      resources.ApplyResources( textBoxFilePath, "textBoxFilePath" );
      textBoxFilePath.Name = "textBoxFilePath";

      // labelFilePath
      resources.ApplyResources( labelFilePath, "labelFilePath" );
      labelFilePath.Name = "labelFilePath";

      // buttonAddHeader
      resources.ApplyResources( buttonAddHeader, "buttonAddHeader" );
      buttonAddHeader.Name = "buttonAddHeader";
      buttonAddHeader.UseVisualStyleBackColor = true;
      buttonAddHeader.Click += new EventHandler( buttonAddHeader_Click );

      // buttonDeleteHeader
      resources.ApplyResources( buttonDeleteHeader, "buttonDeleteHeader" );
      buttonDeleteHeader.Name = "buttonDeleteHeader";
      buttonDeleteHeader.UseVisualStyleBackColor = true;
      buttonDeleteHeader.Click += new EventHandler( buttonDeleteHeader_Click );

      // dataGridViewHttpHeaders
      dataGridViewHttpHeaders.AllowUserToAddRows = false;
      dataGridViewHttpHeaders.AllowUserToDeleteRows = false;
      dataGridViewHttpHeaders.AllowUserToResizeColumns = false;
      dataGridViewHttpHeaders.AllowUserToResizeRows = false;
      dataGridViewHttpHeaders.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      dataGridViewHttpHeaders.BackgroundColor = SystemColors.ControlLightLight;
      dataGridViewHttpHeaders.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewHttpHeaders.Columns.AddRange( new DataGridViewColumn[] { HeaderName, HeaderValue } );
      tableLayoutPanel1.SetColumnSpan( dataGridViewHttpHeaders, 4 );
      resources.ApplyResources( dataGridViewHttpHeaders, "dataGridViewHttpHeaders" );
      dataGridViewHttpHeaders.EditMode = DataGridViewEditMode.EditOnEnter;
      dataGridViewHttpHeaders.MultiSelect = false;
      dataGridViewHttpHeaders.Name = "dataGridViewHttpHeaders";
      dataGridViewHttpHeaders.RowHeadersVisible = false;

      // HeaderName
      HeaderName.DataPropertyName = "Name";
      resources.ApplyResources( HeaderName, "HeaderName" );
      HeaderName.Name = "HeaderName";

      // HeaderValue
      HeaderValue.DataPropertyName = "Value";
      resources.ApplyResources( HeaderValue, "HeaderValue" );
      HeaderValue.Name = "HeaderValue";

      // buttonOpenJsonFile
      resources.ApplyResources( buttonOpenJsonFile, "buttonOpenJsonFile" );
      buttonOpenJsonFile.Name = "buttonOpenJsonFile";
      buttonOpenJsonFile.UseVisualStyleBackColor = true;
      buttonOpenJsonFile.Click += new EventHandler( buttonOpenJsonFile_Click );

      // labelHttpMethod
      resources.ApplyResources( labelHttpMethod, "labelHttpMethod" );
      labelHttpMethod.Name = "labelHttpMethod";

      // comboBoxHttpMethod
      resources.ApplyResources( comboBoxHttpMethod, "comboBoxHttpMethod" );
      comboBoxHttpMethod.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBoxHttpMethod.FormattingEnabled = true;
      comboBoxHttpMethod.Name = "comboBoxHttpMethod";

      // labelRequestBody
      resources.ApplyResources( labelRequestBody, "labelRequestBody" );
      labelRequestBody.Name = "labelRequestBody";

      // textBoxRequestBody
      tableLayoutPanel1.SetColumnSpan( textBoxRequestBody, 3 );
      resources.ApplyResources( textBoxRequestBody, "textBoxRequestBody" );
      textBoxRequestBody.Name = "textBoxRequestBody";

      // labelHttpHeaders
      resources.ApplyResources( labelHttpHeaders, "labelHttpHeaders" );
      labelHttpHeaders.Name = "labelHttpHeaders";

      // errorProvider
      errorProvider.ContainerControl = this;

      // this
      resources.ApplyResources( this, "$this" );

      AutoScaleMode = AutoScaleMode.Dpi;
      CancelButton = buttonCancel;
      BackColor = SystemColors.Control;
      Controls.Add( tableLayoutPanelMain );
      MinimizeBox = false;
      Name = "JsonConnectionStringEditorForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      tableLayoutPanelMain.ResumeLayout( false );
      tableLayoutPanel1.ResumeLayout( false );
      tableLayoutPanel1.PerformLayout();
      ( (ISupportInitialize) dataGridViewHttpHeaders ).EndInit();
      ( (ISupportInitialize) errorProvider ).EndInit();
      ResumeLayout( false );
   }
}
