namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports.Chart.Win.Dpi;
	
    partial class WizardChartSeriesPage
	{
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardChartSeriesPage));
            this.tabControl1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx();
            this.tabPageCommon = new System.Windows.Forms.TabPage();
            this.pnlFill = new System.Windows.Forms.Panel();
            this.pnlSeriesCollection = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.seriesColEdit = new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor();
            this.lblVSep = new System.Windows.Forms.Label();
            this.pnlSeries = new System.Windows.Forms.Panel();
            this.panelDataBinding = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.panelDataBindContainer = new System.Windows.Forms.Panel();
            this.panelBind1 = new System.Windows.Forms.Panel();
            this.comboBoxBind1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelBindValue1 = new System.Windows.Forms.Label();
            this.panelBind4 = new System.Windows.Forms.Panel();
            this.comboBoxBind4 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelBindValue4 = new System.Windows.Forms.Label();
            this.panelBind3 = new System.Windows.Forms.Panel();
            this.comboBoxBind3 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelBindValue3 = new System.Windows.Forms.Label();
            this.panelBind2 = new System.Windows.Forms.Panel();
            this.comboBoxBind2 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelBindValue2 = new System.Windows.Forms.Label();
            this.panelBind5 = new System.Windows.Forms.Panel();
            this.comboBoxBind5 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelBindValue5 = new System.Windows.Forms.Label();
            this.lblSplit1 = new System.Windows.Forms.Label();
            this.pnlSeriesDetail = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.cboSeriesChartType = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.textBoxSeriesName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.labelSeriesName = new System.Windows.Forms.Label();
            this.lblSeriesChartType = new System.Windows.Forms.Label();
            this.labelVerticalGap2 = new System.Windows.Forms.Label();
            this.lblSplit2 = new System.Windows.Forms.Label();
            this.pnlDataSource = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.dsEdit = new GrapeCity.ActiveReports.Chart.Win.Wizard.WizardDataSourceEdit();
            this.tabPagePointData = new System.Windows.Forms.TabPage();
            this.dataGridPointData = new System.Windows.Forms.DataGridView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPageCommon.SuspendLayout();
            this.pnlFill.SuspendLayout();
            this.pnlSeriesCollection.SuspendLayout();
            this.pnlSeries.SuspendLayout();
            this.panelDataBinding.SuspendLayout();
            this.panelDataBindContainer.SuspendLayout();
            this.panelBind1.SuspendLayout();
            this.panelBind4.SuspendLayout();
            this.panelBind3.SuspendLayout();
            this.panelBind2.SuspendLayout();
            this.panelBind5.SuspendLayout();
            this.pnlSeriesDetail.SuspendLayout();
            this.pnlDataSource.SuspendLayout();
            this.tabPagePointData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPointData)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.ActiveFrameColor = System.Drawing.Color.AliceBlue;
            this.tabControl1.Controls.Add(this.tabPageCommon);
            this.tabControl1.Controls.Add(this.tabPagePointData);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.InactiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
            this.tabControl1.InactiveFrameColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.TabFont = new System.Drawing.Font("Verdana", 8F);
            this.tabControl1.TextColor = System.Drawing.Color.Black;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageCommon
            // 
            resources.ApplyResources(this.tabPageCommon, "tabPageCommon");
            this.tabPageCommon.BackColor = System.Drawing.Color.AliceBlue;
            this.tabPageCommon.Controls.Add(this.pnlFill);
            this.tabPageCommon.Controls.Add(this.labelVerticalGap2);
            this.tabPageCommon.Controls.Add(this.lblSplit2);
            this.tabPageCommon.Controls.Add(this.pnlDataSource);
            this.tabPageCommon.Name = "tabPageCommon";
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.pnlSeriesCollection);
            this.pnlFill.Controls.Add(this.lblVSep);
            this.pnlFill.Controls.Add(this.pnlSeries);
            resources.ApplyResources(this.pnlFill, "pnlFill");
            this.pnlFill.Name = "pnlFill";
            // 
            // pnlSeriesCollection
            // 
            this.pnlSeriesCollection.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlSeriesCollection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSeriesCollection.BorderWidth = 1;
            this.pnlSeriesCollection.Controls.Add(this.seriesColEdit);
            resources.ApplyResources(this.pnlSeriesCollection, "pnlSeriesCollection");
            this.pnlSeriesCollection.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.pnlSeriesCollection.Expandable = false;
            this.pnlSeriesCollection.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pnlSeriesCollection.Name = "pnlSeriesCollection";
            this.pnlSeriesCollection.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.pnlSeriesCollection.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlSeriesCollection.TabStop = false;
            this.pnlSeriesCollection.TitleColor = System.Drawing.Color.White;
            this.pnlSeriesCollection.TitleFont = new System.Drawing.Font("Verdana", 8F);
            // 
            // seriesColEdit
            // 
            this.seriesColEdit.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.seriesColEdit, "seriesColEdit");
            this.seriesColEdit.ItemList = null;
            this.seriesColEdit.Name = "seriesColEdit";
            this.seriesColEdit.SelectedItem = null;
            this.seriesColEdit.ItemAdd += new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor.ItemAddEvent(this.collectionEditor_OnItemAddEvent);
            this.seriesColEdit.SelectionChange += new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor.SelectionChangeEvent(this.collectionEditor_SelectionChange);
            // 
            // lblVSep
            // 
            resources.ApplyResources(this.lblVSep, "lblVSep");
            this.lblVSep.Name = "lblVSep";
            // 
            // pnlSeries
            // 
            this.pnlSeries.Controls.Add(this.panelDataBinding);
            this.pnlSeries.Controls.Add(this.lblSplit1);
            this.pnlSeries.Controls.Add(this.pnlSeriesDetail);
            resources.ApplyResources(this.pnlSeries, "pnlSeries");
            this.pnlSeries.Name = "pnlSeries";
            // 
            // panelDataBinding
            // 
            this.panelDataBinding.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panelDataBinding.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDataBinding.BorderWidth = 1;
            this.panelDataBinding.Controls.Add(this.panelDataBindContainer);
            resources.ApplyResources(this.panelDataBinding, "panelDataBinding");
            this.panelDataBinding.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.panelDataBinding.Expandable = false;
            this.panelDataBinding.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelDataBinding.Name = "panelDataBinding";
            this.panelDataBinding.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panelDataBinding.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panelDataBinding.TabStop = false;
            this.panelDataBinding.TitleColor = System.Drawing.Color.White;
            this.panelDataBinding.TitleFont = new System.Drawing.Font("Verdana", 8F);
            // 
            // panelDataBindContainer
            // 
            resources.ApplyResources(this.panelDataBindContainer, "panelDataBindContainer");
            this.panelDataBindContainer.Controls.Add(this.panelBind1);
            this.panelDataBindContainer.Controls.Add(this.panelBind4);
            this.panelDataBindContainer.Controls.Add(this.panelBind3);
            this.panelDataBindContainer.Controls.Add(this.panelBind2);
            this.panelDataBindContainer.Controls.Add(this.panelBind5);
            this.panelDataBindContainer.Name = "panelDataBindContainer";
            // 
            // panelBind1
            // 
            this.panelBind1.Controls.Add(this.comboBoxBind1);
            this.panelBind1.Controls.Add(this.labelBindValue1);
            resources.ApplyResources(this.panelBind1, "panelBind1");
            this.panelBind1.Name = "panelBind1";
            // 
            // comboBoxBind1
            // 
            this.comboBoxBind1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxBind1, "comboBoxBind1");
            this.comboBoxBind1.Name = "comboBoxBind1";
            this.comboBoxBind1.Validated += new System.EventHandler(this.comboBoxBind_Validated);
            // 
            // labelBindValue1
            // 
            resources.ApplyResources(this.labelBindValue1, "labelBindValue1");
            this.labelBindValue1.Name = "labelBindValue1";
            // 
            // panelBind4
            // 
            this.panelBind4.Controls.Add(this.comboBoxBind4);
            this.panelBind4.Controls.Add(this.labelBindValue4);
            resources.ApplyResources(this.panelBind4, "panelBind4");
            this.panelBind4.Name = "panelBind4";
            // 
            // comboBoxBind4
            // 
            this.comboBoxBind4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxBind4, "comboBoxBind4");
            this.comboBoxBind4.Name = "comboBoxBind4";
            this.comboBoxBind4.Validated += new System.EventHandler(this.comboBoxBind_Validated);
            // 
            // labelBindValue4
            // 
            resources.ApplyResources(this.labelBindValue4, "labelBindValue4");
            this.labelBindValue4.Name = "labelBindValue4";
            // 
            // panelBind3
            // 
            this.panelBind3.Controls.Add(this.comboBoxBind3);
            this.panelBind3.Controls.Add(this.labelBindValue3);
            resources.ApplyResources(this.panelBind3, "panelBind3");
            this.panelBind3.Name = "panelBind3";
            // 
            // comboBoxBind3
            // 
            this.comboBoxBind3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxBind3, "comboBoxBind3");
            this.comboBoxBind3.Name = "comboBoxBind3";
            this.comboBoxBind3.Validated += new System.EventHandler(this.comboBoxBind_Validated);
            // 
            // labelBindValue3
            // 
            resources.ApplyResources(this.labelBindValue3, "labelBindValue3");
            this.labelBindValue3.Name = "labelBindValue3";
            // 
            // panelBind2
            // 
            this.panelBind2.Controls.Add(this.comboBoxBind2);
            this.panelBind2.Controls.Add(this.labelBindValue2);
            resources.ApplyResources(this.panelBind2, "panelBind2");
            this.panelBind2.Name = "panelBind2";
            // 
            // comboBoxBind2
            // 
            this.comboBoxBind2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxBind2, "comboBoxBind2");
            this.comboBoxBind2.Name = "comboBoxBind2";
            this.comboBoxBind2.Validated += new System.EventHandler(this.comboBoxBind_Validated);
            // 
            // labelBindValue2
            // 
            resources.ApplyResources(this.labelBindValue2, "labelBindValue2");
            this.labelBindValue2.Name = "labelBindValue2";
            // 
            // panelBind5
            // 
            this.panelBind5.Controls.Add(this.comboBoxBind5);
            this.panelBind5.Controls.Add(this.labelBindValue5);
            resources.ApplyResources(this.panelBind5, "panelBind5");
            this.panelBind5.Name = "panelBind5";
            // 
            // comboBoxBind5
            // 
            this.comboBoxBind5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxBind5, "comboBoxBind5");
            this.comboBoxBind5.Name = "comboBoxBind5";
            this.comboBoxBind5.Validated += new System.EventHandler(this.comboBoxBind_Validated);
            // 
            // labelBindValue5
            // 
            resources.ApplyResources(this.labelBindValue5, "labelBindValue5");
            this.labelBindValue5.Name = "labelBindValue5";
            // 
            // lblSplit1
            // 
            resources.ApplyResources(this.lblSplit1, "lblSplit1");
            this.lblSplit1.Name = "lblSplit1";
            // 
            // pnlSeriesDetail
            // 
            this.pnlSeriesDetail.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlSeriesDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSeriesDetail.BorderWidth = 1;
            this.pnlSeriesDetail.Controls.Add(this.cboSeriesChartType);
            this.pnlSeriesDetail.Controls.Add(this.textBoxSeriesName);
            this.pnlSeriesDetail.Controls.Add(this.labelSeriesName);
            this.pnlSeriesDetail.Controls.Add(this.lblSeriesChartType);
            resources.ApplyResources(this.pnlSeriesDetail, "pnlSeriesDetail");
            this.pnlSeriesDetail.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.pnlSeriesDetail.Expandable = false;
            this.pnlSeriesDetail.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pnlSeriesDetail.Name = "pnlSeriesDetail";
            this.pnlSeriesDetail.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.pnlSeriesDetail.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlSeriesDetail.TabStop = false;
            this.pnlSeriesDetail.TitleColor = System.Drawing.Color.White;
            this.pnlSeriesDetail.TitleFont = new System.Drawing.Font("Verdana", 8F);
            // 
            // cboSeriesChartType
            // 
            this.cboSeriesChartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboSeriesChartType, "cboSeriesChartType");
            this.cboSeriesChartType.Name = "cboSeriesChartType";
            this.toolTip1.SetToolTip(this.cboSeriesChartType, resources.GetString("cboSeriesChartType.ToolTip"));
            this.cboSeriesChartType.SelectedIndexChanged += new System.EventHandler(this.cboSeriesChartType_SelectedIndexChanged);
            // 
            // textBoxSeriesName
            // 
            resources.ApplyResources(this.textBoxSeriesName, "textBoxSeriesName");
            this.textBoxSeriesName.Name = "textBoxSeriesName";
            this.toolTip1.SetToolTip(this.textBoxSeriesName, resources.GetString("textBoxSeriesName.ToolTip"));
            this.textBoxSeriesName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxSeriesName_Validating);
            // 
            // labelSeriesName
            // 
            resources.ApplyResources(this.labelSeriesName, "labelSeriesName");
            this.labelSeriesName.Name = "labelSeriesName";
            // 
            // lblSeriesChartType
            // 
            resources.ApplyResources(this.lblSeriesChartType, "lblSeriesChartType");
            this.lblSeriesChartType.Name = "lblSeriesChartType";
            // 
            // labelVerticalGap2
            // 
            resources.ApplyResources(this.labelVerticalGap2, "labelVerticalGap2");
            this.labelVerticalGap2.Name = "labelVerticalGap2";
            // 
            // lblSplit2
            // 
            resources.ApplyResources(this.lblSplit2, "lblSplit2");
            this.lblSplit2.Name = "lblSplit2";
            // 
            // pnlDataSource
            // 
            this.pnlDataSource.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlDataSource.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlDataSource.BorderWidth = 1;
            this.pnlDataSource.Controls.Add(this.dsEdit);
            resources.ApplyResources(this.pnlDataSource, "pnlDataSource");
            this.pnlDataSource.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.pnlDataSource.Expandable = false;
            this.pnlDataSource.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pnlDataSource.Name = "pnlDataSource";
            this.pnlDataSource.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.pnlDataSource.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.pnlDataSource.TabStop = false;
            this.pnlDataSource.TitleColor = System.Drawing.Color.White;
            this.pnlDataSource.TitleFont = new System.Drawing.Font("Verdana", 8F);
            // 
            // dsEdit
            // 
            resources.ApplyResources(this.dsEdit, "dsEdit");
            this.dsEdit.Name = "dsEdit";
            this.dsEdit.Load += new System.EventHandler(this.dsEdit_Load);
            // 
            // tabPagePointData
            // 
            this.tabPagePointData.BackColor = System.Drawing.Color.AliceBlue;
            this.tabPagePointData.Controls.Add(this.dataGridPointData);
            resources.ApplyResources(this.tabPagePointData, "tabPagePointData");
            this.tabPagePointData.Name = "tabPagePointData";
            // 
            // dataGridPointData
            // 
            this.dataGridPointData.BackgroundColor = System.Drawing.Color.AliceBlue;
            resources.ApplyResources(this.dataGridPointData, "dataGridPointData");
            this.dataGridPointData.Name = "dataGridPointData";
            this.dataGridPointData.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridPointData_DataError);
            // 
            // WizardChartSeriesPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl1);
            this.Name = "WizardChartSeriesPage";
            this.tabControl1.ResumeLayout(false);
            this.tabPageCommon.ResumeLayout(false);
            this.pnlFill.ResumeLayout(false);
            this.pnlSeriesCollection.ResumeLayout(false);
            this.pnlSeries.ResumeLayout(false);
            this.panelDataBinding.ResumeLayout(false);
            this.panelDataBindContainer.ResumeLayout(false);
            this.panelBind1.ResumeLayout(false);
            this.panelBind4.ResumeLayout(false);
            this.panelBind3.ResumeLayout(false);
            this.panelBind2.ResumeLayout(false);
            this.panelBind5.ResumeLayout(false);
            this.pnlSeriesDetail.ResumeLayout(false);
            this.pnlSeriesDetail.PerformLayout();
            this.pnlDataSource.ResumeLayout(false);
            this.tabPagePointData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPointData)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public WizardForm WizardForm
		{
			set
			{
				this.wizardForm = value;
				this.dsEdit.WizardForm = value;
				SharpGraph chart = this.wizardForm.PreviewControl;
                this.seriesColEdit.ItemList = chart.Series;
				this.populateChartTypeCombo(this.wizardForm.CurrentChartTypeDesc);
                if (this.seriesColEdit.ItemCount > 0) 
                {
                    this.seriesColEdit.SelectedItem = null;
                    this.seriesColEdit.SelectedItem = this.seriesColEdit.ItemList[0];
                }
			}
		}

        public void OnDatasourceChanged() 
        {
			if (this.currentSeries != null && this.seriesConfig != null) 
			{
				SeriesBindingHelper.PopulateFieldComboBoxes(this.wizardForm.PreviewControl, this.seriesConfig, this.bindPanels);
			}
		}

		private void displayPointsData()
		{
			this.pointDataTable.Clear();
			this.pointDataTable.Columns.Clear();
			this.dataGridPointData.Columns.Clear();
			this.dataGridPointData.AutoGenerateColumns = false;
			if ((this.tabPagePointData.Enabled == false) || (this.dataGridPointData.Enabled == false))
			{
				this.dataGridPointData.DataSource = this.pointDataTable;
				return;
			}
			int yCount = this.seriesConfig.RequiredSeriesCount - (this.seriesConfig.IsXY  ? 1 : 0);
			try
			{
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				if (this.seriesConfig.IsXY)
				{
					this.pointDataTable.Columns.Add("X", typeof(double));
						column.Width = DEFAULT_COLUMN_WIDTH;
						column.HeaderText = string.Format(Globalization.strings.Wizard_MembersControl_XValuesColumnHeader, new object[0]);
						column.DataPropertyName = "X";
				}
				else
				{
					this.pointDataTable.Columns.Add("X", typeof(string));
					column.Width = 80;
					column.HeaderText = string.Format(Globalization.strings.Wizard_MembersControl_LabelsColumnHeader, new object[0]);
					column.DataPropertyName = "X";
				}
				this.dataGridPointData.Columns.Add(column);
				for (int yIndex = 0; yIndex < yCount; yIndex++)
				{
					string columnName = string.Empty;
					columnName = "Y";
					if (yIndex > 0)
					{
						columnName = columnName + '_' + (yIndex + 1).ToString();
					}
					this.pointDataTable.Columns.Add(columnName, typeof(double));
					column = new DataGridViewTextBoxColumn();
					column.Width = DEFAULT_COLUMN_WIDTH;
					column.HeaderText = columnName;
					column.DataPropertyName = columnName;
					this.dataGridPointData.Columns.Add(column);
				}
				// Virtual column which used only for data correspondence tracking 
				this.pointDataTable.Columns.Add("Index", typeof(int)).ReadOnly = false; // false helps to set its value in PointData_OnColumnChanged...
				column = new DataGridViewTextBoxColumn();
				column.Visible = false;
				column.DataPropertyName = "Index";
				column.ReadOnly = true;
				this.dataGridPointData.Columns.Add(column);
				for (int i = 0; i < this.currentSeries.Points.Count; i++)
				{
					object[] itemArray = new object[yCount + 2];
					DataPoint point = this.currentSeries.Points[i];
					if (this.seriesConfig.IsXY)
					{
						try
						{
							itemArray[0] = Convert.ToDouble(point.XValue);
						}
						catch
						{
							itemArray[0] = null;
						}
					}
					else
					{
						itemArray[0] = Convert.ToString(point.XValue);
					}
					for (int j = 0; j < point.YValues.Length && j < yCount; j++)
					{
						itemArray[j + 1] = point.YValues[j];
					}
					itemArray[yCount + 1] = i;
					this.pointDataTable.Rows.Add(itemArray);
				}
				this.dataGridPointData.DataSource = this.pointDataTable;
				return;
			}
			catch
			{
				this.pointDataTable.Clear();
				this.pointDataTable.Columns.Clear();
				this.dataGridPointData.DataSource = this.pointDataTable;
				return;
			}
		}		

		private void populateChartTypeCombo(WizardChartDesc typeDesc)
		{
			if (this.lastChartType == typeDesc.ChartType)
			{
				return;
			}
			this.cboSeriesChartType.Items.Clear();
			foreach (WizardChartDesc chartType in WizardChartDesc.GetFiltered(typeDesc.IsStandard, typeDesc.IsNotDoughnutGroup, typeDesc.Is3D))
			{
				this.cboSeriesChartType.Items.Add(chartType);
			}
			this.lastChartType = typeDesc.ChartType;
		}

		protected override void OnEnter(System.EventArgs e)
		{
			base.OnEnter (e);
			this.populateChartTypeCombo(this.wizardForm.CurrentChartTypeDesc);
		}

		protected void PointData_OnColumnChanged(object sender, System.Data.DataColumnChangeEventArgs args)
		{
			int index = this.pointDataTable.Columns.IndexOf(args.Column);
			int lengthToCheck;
			int valIndex = index;
			int yCount = this.seriesConfig.RequiredSeriesCount - (this.seriesConfig.IsXY ? 1 : 0);
			lengthToCheck = yCount;
			if (args.Row["Index"] is DBNull)
			{
				args.Row["Index"] = this.currentSeries.Points.Add(new DataPoint(lengthToCheck));
			}
			if (valIndex > lengthToCheck)
			{
				return;
			}
			int pointNumber = (int)args.Row["Index"];
			DataPoint point = this.currentSeries.Points[pointNumber];
			double newVal = 0;
			if (args.ProposedValue != null)
			{
				try
				{
                    newVal = (double)args.ProposedValue;
				}
				catch
				{
				}
			}
			if (valIndex == 0)
			{
				if (this.seriesConfig.IsXY)
				{
					point.XValue = newVal;
				}
				else
				{
					point.XValue = Convert.ToString(args.ProposedValue);
				}
				return;
			}
			double[] yValues = new double[Math.Max(point.YValues.Length, valIndex)];
			for (int i = 0; i < point.YValues.Length; i ++)
				yValues[i] = point.YValues[i];
			yValues[valIndex - 1] = newVal;
            point.YValues = new DoubleArray(yValues);
		}


		private void PointData_OnRowDeleted(object sender, System.Data.DataRowChangeEventArgs args)
        {
            try
            {
				int pointIndex = (int)args.Row["Index"];
				{
					DataPoint pt = this.currentSeries.Points[pointIndex];
                    {
                        this.currentSeries.Points.Remove(pt);
					}
					System.Data.DataRow[] aftRows = this.pointDataTable.Select("Index > " + pointIndex.ToString(), "Index ASC", System.Data.DataViewRowState.CurrentRows);
					for (int i = 0; i < aftRows.Length; i ++)
						aftRows[i]["Index"] = (int)aftRows[i]["Index"] - 1; 
				}
			}
			catch
			{
				
			}
		}




        private void collectionEditor_SelectionChange(object newSelection) 
        {
            this.currentSeries = newSelection as Series;
            this.tabControl1.Enabled = true;
            this.dataGridPointData.Enabled = this.pnlSeries.Enabled = this.currentSeries != null;
            if (this.currentSeries != null) 
            {
                this.isSelectionChanging = true;
                this.tabPageCommon.SuspendLayout();
                this.seriesConfig = this.currentSeries.ChartConfig;
                this.textBoxSeriesName.Text = this.currentSeries.Name;
                var chartType = WizardChartDesc.FindDescriptor(this.currentSeries);
                if (this.cboSeriesChartType.Items.Contains(chartType)) 
                {
                    this.cboSeriesChartType.SelectedItem = chartType;
                }
                else 
                {
                    this.cboSeriesChartType.SelectedIndex = -1;
                }
				if (this.membersChartType != this.currentSeries.Type)
				{
					SeriesBindingHelper.PopulateFieldComboBoxes(this.wizardForm.PreviewControl, this.seriesConfig, this.bindPanels);
					this.membersChartType = this.currentSeries.Type;
				}
                SeriesBindingHelper.ApplySeriesLabels(this.seriesConfig, this.currentSeries, this.bindPanels);
                this.updateDataPointsPageState();
                if (this.tabControl1.SelectedTab == this.tabPagePointData)
                {
                    this.displayPointsData();
                }
                else
                {
                    this.isPointDataDisplayDelayed = true;
                }
            }
            else 
            {
                this.seriesConfig = null;
                this.isPointDataDisplayDelayed = true;
                return;
            }
			this.tabPageCommon.ResumeLayout(true);
			this.isSelectionChanging = false;
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( this.isPointDataDisplayDelayed )
			{
				this.displayPointsData();
			}
			this.isPointDataDisplayDelayed = false;
		}

		private void updateDataPointsPageState()
		{
			bool isDataBound = !string.IsNullOrEmpty(this.currentSeries.ValueMemberX) || !string.IsNullOrEmpty(this.currentSeries.ValueMembersY);
			if (isDataBound)
			{
				// All series data are in datasource.
				// Grid is unnecessary and may be damaged easily.
				if (this.tabPagePointData.Enabled)
				{
					if ((this.tabControl1.SelectedTab == this.tabPagePointData))
					{
						this.tabControl1.SelectedTab = this.tabPageCommon;
					}
					this.pointDataTable.Clear();
					this.pointDataTable.Columns.Clear();
					this.dataGridPointData.DataSource = this.pointDataTable;
					this.tabPagePointData.Enabled = false;
					this.tabControl1.Invalidate();
				}
				return;
			}
			if (this.tabPagePointData.Enabled == false)
			{
				this.isPointDataDisplayDelayed = true;
				this.tabPagePointData.Enabled = true;
				this.tabControl1.Invalidate();
			}
		}

		private void textBoxSeriesName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (this.currentSeries.Name == this.textBoxSeriesName.Text)
				{
					return;
				}
				this.currentSeries.Name = this.textBoxSeriesName.Text;
				this.seriesColEdit.UpdateItemName(this.currentSeries);
			}
			catch (Exception ex)
			{
				e.Cancel = true;
				Control control1 = this;
				while (!(control1 is Form | control1 == null))
				{
					control1 = control1.Parent;
				}
				MessageBox.Show(this, ex.Message, (control1 != null ?  control1.Text : null) ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void comboBoxBind_Validated(object sender, System.EventArgs e)
		{
			if (this.currentSeries != null)
			{
				SeriesBindingHelper.ComposeValueMembersY(this.currentSeries, this.seriesConfig, this.bindPanels);
			}
		}

		private Color[] colorMap = new Color[]{Color.Red, Color.Blue, Color.Green, Color.Yellow};
		private int currentColorIdx = -1;
		private Color getNextColor()
		{
			int newColorIdx = this.currentColorIdx + 1;
			if (newColorIdx >= this.colorMap.Length) this.currentColorIdx = 0;
			else this.currentColorIdx = newColorIdx;
			return this.colorMap[this.currentColorIdx];
		}

		private void collectionEditor_OnItemAddEvent(out object newItem)
		{
			SharpGraph chart = this.wizardForm.PreviewControl;
			Series newSeries = new Series();
			newSeries.Name = UiHelpers.MakeUniqueNameFromEditor(Globalization.strings.Wizard_MemberControl_NewItemName, this.seriesColEdit);
			newSeries.Visible = true;
			newSeries.ChartArea = chart.ChartAreas[0];
			newSeries.Legend = chart.Legends[0];
			newSeries.Backdrop = null;
			WizardChartDesc category = this.wizardForm.CurrentChartTypeDesc;
			category.ApplySeriesDefaults(newSeries);
			newSeries.ColorPalette = (newSeries.Type == ChartType.Doughnut || newSeries.Type == ChartType.Doughnut3D ? chart.ColorPalette : ColorPalette.BrightPastel);
			KeyValuePair[] propertiesTypes = newSeries.ChartConfig.PropertiesTypes;
			for (int i = 0; i < propertiesTypes.Length; i++)
			{
				KeyValuePair pair = propertiesTypes[i];
				if (pair.Key == CustomPropertyType.Line.ToString())
				{
					GrapeCity.ActiveReports.Chart.Graphics.Line Line = new GrapeCity.ActiveReports.Chart.Graphics.Line();
					Line.Color = this.getNextColor();
					Line.Style = GrapeCity.ActiveReports.Chart.Graphics.LineStyle.Solid;
					Line.Weight = 2;
					newSeries.Properties[pair.Key] = Line;
				}
				else if (pair.Value == typeof(GrapeCity.ActiveReports.Chart.Graphics.Line))
				{
					GrapeCity.ActiveReports.Chart.Graphics.Line Line = new GrapeCity.ActiveReports.Chart.Graphics.Line();
					Line.Color = Color.Black;
					Line.Weight = 1;
					newSeries.Properties[pair.Key] = Line;
				}
			}
			newItem = newSeries;
		}

		private void dataGridPointData_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs anError)
		{
			string message = "";
			if ((anError.Exception as System.FormatException) != null)
			{
				message = String.Format(Globalization.strings.PointsData_ErrorMessage_IllegalInput, new object[0]);
			}
			if (string.IsNullOrEmpty(message))
			{
				throw anError.Exception;
			}
			MessageBox.Show(message, @"ActiveReports 18", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void cboSeriesChartType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.isSelectionChanging)
				return;
			if (this.cboSeriesChartType.SelectedIndex < 0)
				return;
			WizardChartDesc typeDesc = (WizardChartDesc)this.cboSeriesChartType.SelectedItem;
			typeDesc.ApplySeriesDefaults(this.currentSeries);
			this.seriesConfig = this.currentSeries.ChartConfig;
			SeriesBindingHelper.ApplySeriesLabels(this.seriesConfig, this.currentSeries, this.bindPanels);
		}

		private void dsEdit_Load(object sender, System.EventArgs e)
		{
		}
	}
}
