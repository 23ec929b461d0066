/*
 * A wizard page lets the user pick a series from the preview chart, rename it, change its chart
 * type, bind its values to data members, and type its data points into a grid. Setting WizardForm
 * links the data source editor and the series collection editor to the preview chart, then selects
 * the first series. That selection runs collectionEditor_SelectionChange, which loads
 * currentSeries and seriesConfig, fills the name, type and binding controls, and either builds the
 * point grid or marks it stale until the next tab switch. Grid edits reach currentSeries.Points
 * through pointDataTable events, using the hidden NN column as each row's point index.
 * isSelectionChanging stops the chart-type combo from reapplying a type while a selection loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	/// <summary>
	/// OnDatasourceChanged is this page's IWizardDatasourceListener member; it refreshes the
	/// binding combos.
	/// </summary>
	internal class WizardChartSeriesPage : UserControl, IWizardDatasourceListener
	{
        /// <summary>
        /// Pixel width of numeric X and Y grid columns; a string X column gets 80 instead.
        /// </summary>
        private const int DEFAULT_COLUMN_WIDTH = 40;
		private Designer.Controls.TabControlEx tabControl1;
		private System.ComponentModel.IContainer components;
		private Designer.Controls.FlatTextBox textBoxSeriesName;
		private Label labelSeriesName;
		private TabPage tabPageCommon;
		private TabPage tabPagePointData;
		private DataGridView dataGridPointData;
		private Label lblSeriesChartType;
		private ToolTip toolTip1;
		private Panel panelDataBindContainer;
		private Panel panelBind1;
		private Designer.Controls.FlatComboBox comboBoxBind1;
		private Label labelBindValue1;
		private Panel pnlSeries;
		private Panel pnlFill;
		private Panel panelBind4;
		private Designer.Controls.FlatComboBox comboBoxBind4;
		private Label labelBindValue4;
		private Panel panelBind3;
		private Designer.Controls.FlatComboBox comboBoxBind3;
		private Label labelBindValue3;
		private Panel panelBind2;
		private Designer.Controls.FlatComboBox comboBoxBind2;
		private Label labelBindValue2;
		private Panel panelBind5;
		private Designer.Controls.FlatComboBox comboBoxBind5;
		private Label labelBindValue5;
		private Label lblVSep;
		private Label labelVerticalGap2;
        private Label lblSplit1;
        private Label lblSplit2;
		private Designer.Controls.FlatComboBox cboSeriesChartType;
        private WizardDataSourceEdit dsEdit;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelDataBinding;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlSeriesCollection;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlDataSource;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlSeriesDetail;
        private GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor seriesColEdit;
		private WizardForm wizardForm;
		/// <summary>
		/// Null until a series is selected; seriesConfig is its ChartConfig and is reset to null
		/// along with it.
		/// </summary>
		private Series currentSeries;
		private ChartTypeConfig seriesConfig;
		/// <summary>
		/// Backs the point grid with columns X, Y, "Y 2"…, then the hidden NN holding the row's
		/// index into currentSeries.Points.
		/// </summary>
		private DataTable pointDataTable;
		/// <summary>
		/// Set when the grid content is stale; the next tab switch rebuilds it and clears the flag.
		/// </summary>
		private bool isPointDataDisplayDelayed;
		/// <summary>
		/// Five panel/label/combo triples, all hidden at construction; DataBindingHelpers decides
		/// which ones show.
		/// </summary>
		private DataBindingHelpers.PanelControls[] bindPanels;
		private bool isSelectionChanging;
		/// <summary>
		/// The -1 sentinel matches no real type, so the first selection always fills the data
		/// member lists.
		/// </summary>
		private ChartType membersChartType = (ChartType)(-1);
		/// <summary>
		/// The -1 sentinel makes the first populateChartTypeCombo call always fill the combo.
		/// </summary>
		private WizardChartType lastChartType = (WizardChartType)(-1);

        public WizardChartSeriesPage()
		{
			InitializeComponent();
            this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();

			bindPanels = new DataBindingHelpers.PanelControls[] {
                                         new DataBindingHelpers.PanelControls(panelBind1, labelBindValue1, comboBoxBind1),
                                         new DataBindingHelpers.PanelControls(panelBind2, labelBindValue2, comboBoxBind2),
                                         new DataBindingHelpers.PanelControls(panelBind3, labelBindValue3, comboBoxBind3),
                                         new DataBindingHelpers.PanelControls(panelBind4, labelBindValue4, comboBoxBind4),
                                         new DataBindingHelpers.PanelControls(panelBind5, labelBindValue5, comboBoxBind5) };
			foreach(DataBindingHelpers.PanelControls tpan in bindPanels)
                tpan.PanelCtl.Visible = false;

			pointDataTable = new DataTable("PointData");
			// These handlers copy grid edits and deletions back into the selected series' points.
			pointDataTable.ColumnChanged += new DataColumnChangeEventHandler(PointData_OnColumnChanged);
			pointDataTable.RowDeleting += new DataRowChangeEventHandler(PointData_OnRowDeleted);

			// Stays disabled until the first selection change enables it.
			tabControl1.Enabled = false;
		}

		private void LocalizeComponent()
		{
            pnlSeriesCollection.Text = Globalization.strings.WizardChartSeriesPagePnlSeriesCollectionText;

			labelBindValue1.Text = Globalization.strings.WizardChartSeriesPageLabelBindValue1Text;
			labelBindValue2.Text = Globalization.strings.WizardChartSeriesPageLabelBindValue2Text;
			labelBindValue3.Text = Globalization.strings.WizardChartSeriesPageLabelBindValue3Text;
			labelBindValue4.Text = Globalization.strings.WizardChartSeriesPageLabelBindValue4Text;
			labelBindValue5.Text = Globalization.strings.WizardChartSeriesPageLabelBindValue5Text;
            panelDataBinding.Text = Globalization.strings.WizardChartSeriesPagePanelDataBindingText;

            labelSeriesName.Text = Globalization.strings.WizardChartSeriesPageLabelSeriesNameText;
			lblSeriesChartType.Text = Globalization.strings.WizardChartSeriesPageLblSeriesChartTypeText;
            pnlSeriesDetail.Text = Globalization.strings.WizardChartSeriesPagePnlSeriesDetailText;
            pnlDataSource.Text = Globalization.strings.WizardChartSeriesPagePnlDataSourceText;

			tabPageCommon.Text = Globalization.strings.WizardChartSeriesPageTabPageCommonText;
			tabPagePointData.Text = Globalization.strings.WizardChartSeriesPageTabPagePointDataText;
			//localize tool tip
			toolTip1.SetToolTip(cboSeriesChartType,Globalization.strings.WizardChartSeriesPageCboSeriesChartTypeToolTip);
			toolTip1.SetToolTip(textBoxSeriesName,Globalization.strings.WizardChartSeriesPageTextBoxSeriesNameToolTip);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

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
            this.tabControl1.TabFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.pnlSeriesCollection.TitleFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.panelDataBinding.TitleFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.pnlSeriesDetail.TitleFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.pnlDataSource.TitleFont = new System.Drawing.Font("Segoe UI", 8F);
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

        public WizardForm WizardForm
		{
			// Set-only; the preview control must already have series, ChartAreas and Legends,
			// because later handlers read index 0 of each.
			set 
			{
				wizardForm = value;
				SharpGraph sgraph = wizardForm.PreviewControl;

                dsEdit.WizardForm = value;
				// init member collection editor
				seriesColEdit.ItemList = sgraph.Series;

				// init chart type combobox
				populateChartTypeCombo(wizardForm.CurrentChartTypeDesc);

				// cause member collection ui to select the first series

				if (seriesColEdit.ItemCount > 0) {
					// Clearing first makes selecting item 0 a real change of value, even if item 0
					// was already the selected item.
					seriesColEdit.SelectedItem = null;
					seriesColEdit.SelectedItem = seriesColEdit.ItemList[0];
				}
			}
		}

        /// <summary>
        /// Does nothing until a series and its config are loaded.
        /// </summary>
        public void OnDatasourceChanged()
		{
			if (currentSeries != null)
                if (seriesConfig != null)
                    DataBindingHelpers.PopulateDataMembers(wizardForm.PreviewControl, seriesConfig, bindPanels);
		}

		/// <summary>
		/// Rebuilds the table schema, grid columns and rows from scratch on each call. Example: an
		/// XY config with RequiredSeriesCount 3 gives ySeriesCount 2 and columns X(double), Y, "Y
		/// 2", NN; a non-XY config with count 2 gives X(string), Y, "Y 2", NN.
		/// </summary>
		private void displayPointsData()
		{
			this.pointDataTable.Clear();
            this.pointDataTable.Columns.Clear();
			this.dataGridPointData.Columns.Clear();
            // Only the explicitly added columns show, which keeps NN hidden.
            this.dataGridPointData.AutoGenerateColumns = false;

			// A disabled page or grid gets an empty table, so no stale rows stay visible.
			if (!tabPagePointData.Enabled || !dataGridPointData.Enabled)
			{
				dataGridPointData.DataSource = this.pointDataTable;
				return;
			}

            int ySeriesCount = this.seriesConfig.RequiredSeriesCount - (this.seriesConfig.IsXY ? 1 : 0);

			try
			{
				DataGridViewTextBoxColumn gridCol = new DataGridViewTextBoxColumn();
				if (this.seriesConfig.IsXY)
				{
					pointDataTable.Columns.Add("X", typeof(double));
					gridCol.Width = DEFAULT_COLUMN_WIDTH;
					gridCol.HeaderText = String.Format(Globalization.strings.StringValueX);
					gridCol.DataPropertyName = "X";
				}
				else
				{
					pointDataTable.Columns.Add("X", typeof(string));
					gridCol.Width = 80;

					gridCol.HeaderText = String.Format(Globalization.strings.StringValueXName);
					gridCol.DataPropertyName = "X";
				}
				dataGridPointData.Columns.Add(gridCol);

				for (int i = 0, seriesMemberPostfix = 1; i < ySeriesCount; i++)
				{
					string colName = string.Empty;

                    colName = "Y";

					if (i > 0)
						colName += " " + seriesMemberPostfix.ToString();

					pointDataTable.Columns.Add(colName, typeof(double));
					gridCol = new DataGridViewTextBoxColumn();
					gridCol.Width = DEFAULT_COLUMN_WIDTH;
					seriesMemberPostfix++;

					gridCol.HeaderText = colName;
					gridCol.DataPropertyName = colName;
					dataGridPointData.Columns.Add(gridCol);
				}

				// Kept writable in the table because the delete handler renumbers it; the grid
				// column is hidden and read-only.
				DataColumn idxCol = pointDataTable.Columns.Add("NN", typeof(int));
				idxCol.ReadOnly = false;
				gridCol = new DataGridViewTextBoxColumn();
				gridCol.Visible = false;
				gridCol.DataPropertyName = "NN";
				gridCol.ReadOnly = true;
				dataGridPointData.Columns.Add(gridCol);

				for (int i = 0; i < currentSeries.Points.Count; i++)
				{
					// One slot for X, ySeriesCount slots for Y values and a final one for NN.
					// Extra Y values are dropped and missing ones stay null.
					object[] pVals = new object[ySeriesCount + 2];
					DataPoint dpt = currentSeries.Points[i];
					if (seriesConfig.IsXY)
					{
						// An X value that cannot be converted to double is left as a null cell.
						try { pVals[0] = Convert.ToDouble(dpt.XValue); }
						catch { pVals[0] = null; }
					}
					else
						pVals[0] = Convert.ToString(dpt.XValue);

					for (int j = 0; j < dpt.YValues.Length && j < ySeriesCount; j++)
						pVals[j + 1] = dpt.YValues[j];

					pVals[ySeriesCount + 1] = i;

					pointDataTable.Rows.Add(pVals);
				}

				dataGridPointData.DataSource = this.pointDataTable;
			}
			catch
			{
				pointDataTable.Clear();
				pointDataTable.Columns.Clear();

				dataGridPointData.DataSource = pointDataTable;
			}
		}

		private void populateChartTypeCombo(ChartTypeDescriptor typeDesc)
		{
			// Skips the rebuild when the descriptor's Type equals the one last listed.
			if (lastChartType == typeDesc.Type)
				return;

			this.cboSeriesChartType.Items.Clear();
			// Lists only types that share the current category axis, the axis-required flag and
			// the 3D flag.
			foreach (ChartTypeDescriptor theType in ChartTypeDescriptor.GetTypes(typeDesc.CatgAxis, typeDesc.IsAxisRequired, typeDesc.Is3D))
				this.cboSeriesChartType.Items.Add(theType);

			lastChartType = typeDesc.Type;
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);

			// Re-checks the wizard's current chart type each time the page gains focus; an
			// unchanged type costs nothing.
			populateChartTypeCombo(wizardForm.CurrentChartTypeDesc);
		}

		protected void PointData_OnColumnChanged(object sender, DataColumnChangeEventArgs args)
		{
			int colIdx = pointDataTable.Columns.IndexOf(args.Column);
            int memberCount = this.seriesConfig.RequiredSeriesCount - (this.seriesConfig.IsXY ? 1 : 0);

			// A row without NN is a new grid row. A DataPoint with memberCount values is appended,
			// and the value Points.Add returns becomes its NN. Writing NN raises this event again
			// for the NN column, whose index memberCount+1 exits at the next check.
			if (args.Row["NN"] is DBNull)
			{
				DataPoint newDp = new DataPoint(memberCount);
				args.Row["NN"] = currentSeries.Points.Add(newDp);
			}

			if (colIdx > memberCount)
				return;

			int dpIdx = (int)args.Row["NN"];
			DataPoint dp = currentSeries.Points[dpIdx];
			double proposVal = 0;

			// A proposed value that is not a boxed double (for example DBNull from a cleared cell)
			// is written as 0.
			if (args.ProposedValue != null)
			{
				try { proposVal = (double)args.ProposedValue; }
				catch { }
			}

			if (colIdx == 0)
			{
				if (this.seriesConfig.IsXY)
					dp.XValue = proposVal;
				else
					dp.XValue = Convert.ToString(args.ProposedValue);
			}
			else
			{
				// The Y array grows to at least colIdx. Example: a point with one Y value edited
				// in "Y 2" (colIdx 2) gets a length-2 array: the old value at 0 and the new one at
				// 1.
				double[] yVals = new double[Math.Max(dp.YValues.Length, colIdx)];
				for (int i = 0; i < dp.YValues.Length; i++)
					yVals[i] = dp.YValues[i];

				yVals[colIdx - 1] = proposVal;
				dp.YValues = new DoubleArray(yVals);
			}
		}

		/// <summary>
		/// Removes the row's point, then decrements NN on every later row so NN keeps matching
		/// point positions. Example: deleting NN 1 from 0,1,2,3 turns 2,3 into 1,2. Those NN writes
		/// return early in PointData_OnColumnChanged. Any exception is swallowed.
		/// </summary>
		private void PointData_OnRowDeleted(object sender, DataRowChangeEventArgs args)
		{
			try
			{
				int ptIdx = (int)args.Row["NN"];
				DataPoint dp = currentSeries.Points[ptIdx];

				currentSeries.Points.Remove(dp);

				DataRow[] otherRows = pointDataTable.Select("NN > " + ptIdx.ToString(), "NN asc");

				for (int i = 0; i < otherRows.Length; i++)
				{
					DataRow drow = otherRows[i];
					drow["NN"] = (int)drow["NN"] - 1;
				}
			}
			catch { }
		}

		/// <summary>
		/// A null selection disables the grid and series panel, drops seriesConfig and marks the
		/// grid stale.
		/// </summary>
		private void collectionEditor_SelectionChange(object newSelection)
		{
			currentSeries = newSelection as Series;

			tabControl1.Enabled = true;
			dataGridPointData.Enabled = pnlSeries.Enabled = (currentSeries != null);

			if (currentSeries == null)
			{
				seriesConfig = null;
				isPointDataDisplayDelayed= true;
				return;
			}

            // The flag stops the SelectedItem assignment below from reapplying a chart type to the
            // series.
            isSelectionChanging = true;
            tabPageCommon.SuspendLayout();

            seriesConfig = currentSeries.ChartConfig;
			textBoxSeriesName.Text = currentSeries.Name;

			ChartTypeDescriptor typeDesc = ChartTypeDescriptor.IdentifySeriesChartTypeDesc(currentSeries);

			// A type that is not in the filtered list leaves the combo with no selection.
			if (cboSeriesChartType.Items.Contains(typeDesc))
				cboSeriesChartType.SelectedItem = typeDesc;
			else
				cboSeriesChartType.SelectedIndex = -1;

			// Data member lists are refilled only when the series type differs from the type they
			// were last built for.
			if (membersChartType != currentSeries.Type)
			{
                DataBindingHelpers.PopulateDataMembers(wizardForm.PreviewControl, seriesConfig, bindPanels);
				membersChartType = currentSeries.Type;
			}

            DataBindingHelpers.DisplayBindingData(seriesConfig, currentSeries, bindPanels);
			updateDataPointsPageState();

			// The grid is built now only if its tab is showing; otherwise the build waits for the
			// next tab switch.
			if (tabControl1.SelectedTab == tabPagePointData)
				displayPointsData();
			else
				isPointDataDisplayDelayed = true;

            tabPageCommon.ResumeLayout(true);
            isSelectionChanging = false;
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Rebuilds a stale grid once, whichever tab becomes selected.
			if (isPointDataDisplayDelayed)
			{
				this.displayPointsData();
				isPointDataDisplayDelayed = false;
			}
		}

		private void updateDataPointsPageState()
		{
			// True when either ValueMemberX or ValueMembersY is non-empty. In that case the point
			// page is emptied and disabled, moving to the common tab if needed. When both are
			// empty and the page is disabled, it is re-enabled and marked stale. All other states
			// are left unchanged.
			bool knownIsXY = 
				(currentSeries.ValueMemberX != String.Empty && currentSeries.ValueMemberX != null) ||
				(currentSeries.ValueMembersY != String.Empty && currentSeries.ValueMembersY != null);

			if (knownIsXY && tabPagePointData.Enabled)
			{
				if (tabControl1.SelectedTab == tabPagePointData)
					tabControl1.SelectedTab = tabPageCommon;

				pointDataTable.Clear();
				pointDataTable.Columns.Clear();
				dataGridPointData.DataSource = pointDataTable;
				tabPagePointData.Enabled = false;
				tabControl1.Invalidate();
			}
			else if (!knownIsXY && !tabPagePointData.Enabled)
			{
				isPointDataDisplayDelayed = true;
				tabPagePointData.Enabled = true;
				tabControl1.Invalidate();
			}
		}

		private void textBoxSeriesName_Validating(object sender, CancelEventArgs e)
		{
			try
			{
				if (currentSeries.Name != textBoxSeriesName.Text)
				{
					currentSeries.Name = textBoxSeriesName.Text;
					seriesColEdit.UpdateItemName(currentSeries);
				}
			}
			catch (Exception ex)
			{
				// Cancelling keeps focus in the text box. The message box title is the text of the
				// nearest parent Form, or empty if there is none.
				e.Cancel = true;
				Control parentForm = this;
				while (!(parentForm is Form) && parentForm != null)
					parentForm = parentForm.Parent;

				MessageBox.Show(this, ex.Message, parentForm == null ? string.Empty : parentForm.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void comboBoxBind_Validated(object sender, EventArgs e)
		{
			// Any combo losing focus applies all binding panels' choices to the series together.
			if (currentSeries != null)
				DataBindingHelpers.ApplyBindingData(currentSeries, seriesConfig, bindPanels);
		}

		private Color[] colorMap = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Yellow };
		private int currentColorIdx = -1;

		/// <summary>
		/// Cycles Red, Blue, Green, Yellow, Red…; the -1 start makes Red first. The index is shared
		/// by every series added while this page exists.
		/// </summary>
		private Color getNextColor()
		{
			currentColorIdx++;
			if(currentColorIdx >= colorMap.Length)
				currentColorIdx = 0;
			return colorMap[currentColorIdx];
		}

		/// <summary>
		/// The new series gets a unique name built from "Series", the first chart area and legend,
		/// and the wizard's current chart type. Doughnut types take the chart's palette through an
		/// int cast; every other type uses Default.
		/// </summary>
		private void collectionEditor_OnItemAddEvent(out object newItem)
		{
			SharpGraph igraph = wizardForm.PreviewControl;
			Series sl = new Series();
			sl.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("Series",this.seriesColEdit);

            sl.Visible = true;

			sl.ChartArea = igraph.ChartAreas[0];
			sl.Legend = igraph.Legends[0];
			sl.Backdrop = null;
            wizardForm.CurrentChartTypeDesc.ApplyToSeries(sl);
			sl.ColorPalette = (sl.Type == ChartType.Doughnut || sl.Type == ChartType.Doughnut3D) ? 
                (ColorPalette)(int)igraph.ColorPalette : ColorPalette.Default;

			foreach (KeyValuePair kv in sl.ChartConfig.PropertiesTypes)
			{
				// The property keyed by the Line custom type gets the next cycled color, solid at
				// weight 2. Any other Line-typed property gets black at weight 1.
				if (kv.Key == CustomPropertyType.Line.ToString())
				{
					Graphics.Line lin = new GrapeCity.ActiveReports.Chart.Graphics.Line();
					lin.Color = this.getNextColor();
					lin.Style = global::GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.Solid;
					lin.Weight = 2;
					sl.Properties[kv.Key] = lin;
				}
                else
                if (kv.Value as System.Type == typeof(Graphics.Line))
                {
                    Graphics.Line lin = new GrapeCity.ActiveReports.Chart.Graphics.Line();
                    lin.Color = System.Drawing.Color.Black;
                    lin.Weight = 1;
                    sl.Properties[kv.Key] = lin;
                }
			}
			newItem = sl;
		}

		private void dataGridPointData_DataError(object sender, DataGridViewDataErrorEventArgs anError)
		{
			string s = "";
			// Only a FormatException is reported, as a warning, and swallowed; any other grid
			// exception is rethrown.
			if (anError.Exception is FormatException)
				s = string.Format(Globalization.strings.ErrorInvalidValueFormat);
			if (String.IsNullOrEmpty(s))
				throw anError.Exception;
			MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void cboSeriesChartType_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Ignored while a selection is loading or when nothing is selected. Otherwise the type
            // is applied to the series and the config and binding display are refreshed.
            if(isSelectionChanging)
                return;

            if (cboSeriesChartType.SelectedIndex < 0)
                return;

            ((ChartTypeDescriptor)cboSeriesChartType.SelectedItem).ApplyToSeries(currentSeries);
            seriesConfig = currentSeries.ChartConfig;
            DataBindingHelpers.DisplayBindingData(seriesConfig, currentSeries, bindPanels);
		}

        private void dsEdit_Load(object sender, EventArgs e)
        {

        }
    }
}
