namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
  internal partial class JsonConnectionStringEditorForm
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.DataGridViewTextBoxColumn HeaderName;
    private System.Windows.Forms.DataGridViewTextBoxColumn HeaderValue;
    private System.Windows.Forms.TextBox textBoxRequestBody;
    private System.Windows.Forms.Label labelHttpHeaders;
    private System.Windows.Forms.Label labelHttpMethod;
    private System.Windows.Forms.Label labelRequestBody;
    private System.Windows.Forms.ComboBox comboBoxHttpMethod;
    private System.Windows.Forms.DataGridView dataGridViewHttpHeaders;
    private System.Windows.Forms.Button buttonAddHeader;
    private System.Windows.Forms.Button buttonDeleteHeader;
    private System.Windows.Forms.Button buttonOpenJsonFile;
    private System.Windows.Forms.TextBox textBoxFilePath;
    private System.Windows.Forms.Label labelFilePath;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonTestRequest;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        components?.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JsonConnectionStringEditorForm));
      tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      buttonCancel = new System.Windows.Forms.Button();
      buttonOk = new System.Windows.Forms.Button();
      buttonTestRequest = new System.Windows.Forms.Button();
      tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      textBoxFilePath = new System.Windows.Forms.TextBox();
      labelFilePath = new System.Windows.Forms.Label();
      buttonAddHeader = new System.Windows.Forms.Button();
      buttonDeleteHeader = new System.Windows.Forms.Button();
      dataGridViewHttpHeaders = new System.Windows.Forms.DataGridView();
      HeaderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      HeaderValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
      buttonOpenJsonFile = new System.Windows.Forms.Button();
      labelHttpMethod = new System.Windows.Forms.Label();
      comboBoxHttpMethod = new System.Windows.Forms.ComboBox();
      labelRequestBody = new System.Windows.Forms.Label();
      textBoxRequestBody = new System.Windows.Forms.TextBox();
      labelHttpHeaders = new System.Windows.Forms.Label();
      errorProvider = new System.Windows.Forms.ErrorProvider(components);
      tableLayoutPanelMain.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)dataGridViewHttpHeaders).BeginInit();
      ((System.ComponentModel.ISupportInitialize)errorProvider).BeginInit();
      SuspendLayout();
      // 
      // tableLayoutPanelMain
      // 
      resources.ApplyResources(tableLayoutPanelMain, "tableLayoutPanelMain");
      tableLayoutPanelMain.Controls.Add(buttonCancel, 3, 1);
      tableLayoutPanelMain.Controls.Add(buttonOk, 2, 1);
      tableLayoutPanelMain.Controls.Add(buttonTestRequest, 0, 1);
      tableLayoutPanelMain.Controls.Add(tableLayoutPanel1, 0, 0);
      tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      // 
      // buttonCancel
      // 
      buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(buttonCancel, "buttonCancel");
      buttonCancel.Name = "buttonCancel";
      buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOk
      // 
      resources.ApplyResources(buttonOk, "buttonOk");
      buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      buttonOk.Name = "buttonOk";
      buttonOk.UseVisualStyleBackColor = true;
      buttonOk.Click += new System.EventHandler(buttonOk_Click);
      // 
      // buttonTestRequest
      // 
      resources.ApplyResources(buttonTestRequest, "buttonTestRequest");
      buttonTestRequest.Name = "buttonTestRequest";
      buttonTestRequest.UseVisualStyleBackColor = true;
      buttonTestRequest.Click += new System.EventHandler(buttonTestRequest_Click);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
      tableLayoutPanelMain.SetColumnSpan(tableLayoutPanel1, 4);
      tableLayoutPanel1.Controls.Add(textBoxFilePath, 1, 0);
      tableLayoutPanel1.Controls.Add(labelFilePath, 0, 0);
      tableLayoutPanel1.Controls.Add(buttonAddHeader, 2, 1);
      tableLayoutPanel1.Controls.Add(buttonDeleteHeader, 3, 1);
      tableLayoutPanel1.Controls.Add(dataGridViewHttpHeaders, 0, 2);
      tableLayoutPanel1.Controls.Add(buttonOpenJsonFile, 3, 0);
      tableLayoutPanel1.Controls.Add(labelHttpMethod, 0, 3);
      tableLayoutPanel1.Controls.Add(comboBoxHttpMethod, 1, 3);
      tableLayoutPanel1.Controls.Add(labelRequestBody, 0, 4);
      tableLayoutPanel1.Controls.Add(textBoxRequestBody, 1, 4);
      tableLayoutPanel1.Controls.Add(labelHttpHeaders, 0, 1);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // textBoxFilePath
      // 
      tableLayoutPanel1.SetColumnSpan(textBoxFilePath, 2);
      resources.ApplyResources(textBoxFilePath, "textBoxFilePath");
      textBoxFilePath.Name = "textBoxFilePath";
      // 
      // labelFilePath
      // 
      resources.ApplyResources(labelFilePath, "labelFilePath");
      labelFilePath.Name = "labelFilePath";
      // 
      // buttonAddHeader
      // 
      resources.ApplyResources(buttonAddHeader, "buttonAddHeader");
      buttonAddHeader.Name = "buttonAddHeader";
      buttonAddHeader.UseVisualStyleBackColor = true;
      buttonAddHeader.Click += new System.EventHandler(buttonAddHeader_Click);
      // 
      // buttonDeleteHeader
      // 
      resources.ApplyResources(buttonDeleteHeader, "buttonDeleteHeader");
      buttonDeleteHeader.Name = "buttonDeleteHeader";
      buttonDeleteHeader.UseVisualStyleBackColor = true;
      buttonDeleteHeader.Click += new System.EventHandler(buttonDeleteHeader_Click);
      // 
      // dataGridViewHttpHeaders
      // 
      dataGridViewHttpHeaders.AllowUserToAddRows = false;
      dataGridViewHttpHeaders.AllowUserToDeleteRows = false;
      dataGridViewHttpHeaders.AllowUserToResizeColumns = false;
      dataGridViewHttpHeaders.AllowUserToResizeRows = false;
      dataGridViewHttpHeaders.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      dataGridViewHttpHeaders.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
      dataGridViewHttpHeaders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewHttpHeaders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { HeaderName, HeaderValue });
      tableLayoutPanel1.SetColumnSpan(dataGridViewHttpHeaders, 4);
      resources.ApplyResources(dataGridViewHttpHeaders, "dataGridViewHttpHeaders");
      dataGridViewHttpHeaders.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
      dataGridViewHttpHeaders.MultiSelect = false;
      dataGridViewHttpHeaders.Name = "dataGridViewHttpHeaders";
      dataGridViewHttpHeaders.RowHeadersVisible = false;
      // 
      // HeaderName
      // 
      HeaderName.DataPropertyName = "Name";
      resources.ApplyResources(HeaderName, "HeaderName");
      HeaderName.Name = "HeaderName";
      // 
      // HeaderValue
      // 
      HeaderValue.DataPropertyName = "Value";
      resources.ApplyResources(HeaderValue, "HeaderValue");
      HeaderValue.Name = "HeaderValue";
      // 
      // buttonOpenJsonFile
      // 
      resources.ApplyResources(buttonOpenJsonFile, "buttonOpenJsonFile");
      buttonOpenJsonFile.Name = "buttonOpenJsonFile";
      buttonOpenJsonFile.UseVisualStyleBackColor = true;
      buttonOpenJsonFile.Click += new System.EventHandler(buttonOpenJsonFile_Click);
      // 
      // labelHttpMethod
      // 
      resources.ApplyResources(labelHttpMethod, "labelHttpMethod");
      labelHttpMethod.Name = "labelHttpMethod";
      // 
      // comboBoxHttpMethod
      // 
      resources.ApplyResources(comboBoxHttpMethod, "comboBoxHttpMethod");
      comboBoxHttpMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      comboBoxHttpMethod.FormattingEnabled = true;
      comboBoxHttpMethod.Name = "comboBoxHttpMethod";
      // 
      // labelRequestBody
      // 
      resources.ApplyResources(labelRequestBody, "labelRequestBody");
      labelRequestBody.Name = "labelRequestBody";
      // 
      // textBoxRequestBody
      // 
      tableLayoutPanel1.SetColumnSpan(textBoxRequestBody, 3);
      resources.ApplyResources(textBoxRequestBody, "textBoxRequestBody");
      textBoxRequestBody.Name = "textBoxRequestBody";
      // 
      // labelHttpHeaders
      // 
      resources.ApplyResources(labelHttpHeaders, "labelHttpHeaders");
      labelHttpHeaders.Name = "labelHttpHeaders";
      // 
      // errorProvider
      // 
      errorProvider.ContainerControl = this;
      // 
      // JsonConnectionStringEditorForm
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = this.buttonCancel;
      BackColor = System.Drawing.SystemColors.Control;
      Controls.Add(tableLayoutPanelMain);
      MinimizeBox = false;
      Name = nameof(JsonConnectionStringEditorForm);
      ShowIcon = false;
      ShowInTaskbar = false;
      tableLayoutPanelMain.ResumeLayout(false);
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)dataGridViewHttpHeaders).EndInit();
      ((System.ComponentModel.ISupportInitialize)errorProvider).EndInit();
      ResumeLayout(false);
    }
  }
}
