/*
 * Lets a user pick and edit a data source on one of eight tabs: OLE DB, ODBC, SQLServer, XML, CSV,
 * JSON, unbound, or a configured custom provider. The DataSource setter copies the incoming object
 * into the private dataSource field, fills the matching tab's boxes and selects that tab.
 * btnOk_Click then reads the selected tab's boxes back into dataSource, which the caller reads
 * after the dialog closes. The OLE DB, SQLServer and custom tabs also get a query-designer button.
 * It builds VqdSettings from the active tab, validates the schema and writes the designed query
 * back into that tab's query box. Services and credentials come from the designer site of the
 * report or chart, or from the wizard's service provider.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

using Res = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using Label = System.Windows.Forms.Label;
	using TextBox = System.Windows.Forms.TextBox;
	using RichTextBox = System.Windows.Forms.RichTextBox;
	internal class DatasourceDialog : Form
	{
		/// <summary>
		/// The dialog's working copy, and the value DataSource returns. The setter always stores a
		/// new object here. btnOk_Click updates it when its type matches the tab and replaces it
		/// otherwise. Null means no source, which is also the result for an empty tab or the
		/// unbound tab.
		/// </summary>
		private object dataSource;
		/// <summary>
		/// A deferred Where query over the configured providers, so each ToArray or First call
		/// enumerates them again. The dropdown items are built from the same sequence, so dropdown
		/// positions and array positions line up.
		/// </summary>
		private IEnumerable<DataProviderInfo> _customProviders;
		private TableLayoutPanel mainLayoutPanel;
		private TableLayoutPanel buttonsPanel;
		private Button btnOk;
		private Button btnCancel;
		private TabPage oleDBPage;
		private TabPage odbcPage;
		private TabPage sqlPage;
		private TabPage xmlPage;
		private TabPage csvPage;
		private TabPage jsonPage;
		private TabPage unboundPage;
		private TabPage customPage;
		private TableLayoutPanel oleTable;
		private TableLayoutPanel odbcTable;
		private TableLayoutPanel sqlTable;
		private TableLayoutPanel xmlTable;
		private TableLayoutPanel customTable;
		private Label oleConnectionLabel;
		private Label oleTimeoutLabel;
		private Label oleQueryLabel;
		private Button btnOleBuildConnection;
		private NumericUpDown oleTimeout;
		private TextBox oleConnection;
		private TextBox oleQuery;
		private Label odbcTimeoutLabel;
		private Label odbcConnectionLabel;
		private Label odbcQueryLabel;
		private NumericUpDown odbcTimeout;
		private TextBox odbcConnection;
		private TextBox odbcQuery;
		private Label sqlTimeoutLabel;
		private Label sqlConnectionLabel;
		private Label sqlQueryLabel;
		private Button btnSqlBuildConnection;
		private NumericUpDown sqlTimeout;
		private TextBox sqlConnection;
		private TextBox sqlQuery;
		private OpenFileDialog openXmlFileDialog;
		private Button btnSelectXMLFile;
		private Label xmlFileLabel;
		private TextBox xmlFileURL;
		private Label xmlRecordsetLabel;
		private TextBox xmlRecordsetPattern;
		private TextBox unboundDescription;
		private RichTextBox rtbUnbound;
		private CsvDataSourceControl csvEditor;
		private JsonDataSourceControl jsonEditor;
		private Label customTimeoutLabel;
		private Label customConnectionLabel;
		private Label customQueryLabel;
		private NumericUpDown customTimeout;
		private TextBox customConnection;
		private TextBox customQuery;
		private Label customProvidersLabel;
		private ComboBox customProvidersDropdownList;
		/// <summary>
		/// Its SelectedIndex is read as a DataSourceType value by every switch in the dialog.
		/// </summary>
		private CustomTabControl tabControl;
		/// <summary>
		/// Used only to show error boxes from the query-designer paths. When it is null, the
		/// ArMessageBox is shown over the owner form instead.
		/// </summary>
		private IUIService _uiService;
		private System.ComponentModel.Container components;
		/// <summary>
		/// When true, schema validation runs on the UI thread. When false, it runs through
		/// Task.Run. The negated value is also passed to QueryDesignerDialog.ShowDialog.
		/// </summary>
		private readonly bool _codeBased;
		/// <summary>
		/// Each public constructor sets exactly one of these two hosts. OpenQueryDesigner returns
		/// at once when both are null.
		/// </summary>
		private SectionReport _sectionReport;
		private ChartControl _chartControl;

		/// <summary>
		/// Runs once, before any instance constructor, so the Res type has been passed to
		/// EmbeddedResourceManager.InjectTo before LocalizeComponent reads its strings.
		/// </summary>
		static DatasourceDialog()
		{
			EmbeddedResourceManager.InjectTo(typeof(Res));
		}

		/// <summary>
		/// The chart host does not set a ResourceLocator on the CSV and JSON editors; only the
		/// section report constructor does.
		/// </summary>
		public DatasourceDialog(ChartControl chartControl, IUIService uiService, bool codeBased)
			: this()
		{
			this._chartControl = chartControl ?? throw new ArgumentNullException(nameof(chartControl));
			_uiService = uiService;
			_codeBased = codeBased;
		}

		/// <summary>
		/// The report's ResourceLocator is handed to both file-based editors, presumably so they
		/// can resolve relative paths against the report.
		/// </summary>
		public DatasourceDialog(SectionReport sectionReport, IUIService uiService, bool codeBased)
			: this()
		{
			this._sectionReport = sectionReport ?? throw new ArgumentNullException(nameof(sectionReport));
			csvEditor.ResourceLocator = _sectionReport.ResourceLocator;
			jsonEditor.ResourceLocator = _sectionReport.ResourceLocator;
			_uiService = uiService;
			_codeBased = codeBased;
		}

		/// <summary>
		/// The report wizard's form: its report is not sited yet, so the wizard's service provider
		/// stands for the designer host's. Credentials are resolved through that provider.
		/// </summary>
		public DatasourceDialog(SectionReport sectionReport, IUIService uiService, bool codeBased, CredentialsService credentialsService, IServiceProvider serviceProvider)
			: this(sectionReport, uiService, codeBased)
		{
			// Only this constructor sets the fallback provider. For the other constructors it
			// stays null.
			_serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Returned by GetServiceProvider when neither host has a designer host behind its site.
		/// </summary>
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// The order matters here. InitializeComponent creates the controls that
		/// IntegrateQueryDesigner adds buttons to and hooks events on. LocalizeComponent overwrites
		/// texts set from resources. _customProviders is loaded only after the buttons are wired.
		/// </summary>
		private DatasourceDialog()
		{
			InitializeComponent();
			IntegrateQueryDesigner();

			LocalizeComponent();
			Icon = GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.DataSource;
			// The unbound tab shows read-only RTF help text taken from resources.
			rtbUnbound.Rtf = GrapeCity.ActiveReports.Design.Resources.CommonResources.UnboundDataSource;

			//Image List
			ImageList imageList = new ImageList();
			// Images are added in tab order, so image positions 0 to 6 match the ImageIndex values
			// set on the pages below.
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdOleDbTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdOdbcTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdSqlTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdXmlTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdCsvTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdJsonTab);
			imageList.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdUnboundTab);
			this.tabControl.ImageList = imageList;

			oleDBPage.ImageIndex = 0;
			// Pages are added here rather than in InitializeComponent so their order matches
			// DataSourceType. ImageIndex follows that order; the custom page has no image.
			this.tabControl.TabPages.Add(oleDBPage);
			odbcPage.ImageIndex = 1;
			this.tabControl.TabPages.Add(odbcPage);
			sqlPage.ImageIndex = 2;
			this.tabControl.TabPages.Add(sqlPage);
			xmlPage.ImageIndex = 3;
			this.tabControl.TabPages.Add(xmlPage);
			csvPage.ImageIndex = 4;
			this.tabControl.TabPages.Add(csvPage);
			jsonPage.ImageIndex = 5;
			this.tabControl.TabPages.Add(jsonPage);
			unboundPage.ImageIndex = 6;
			this.tabControl.TabPages.Add(unboundPage);
			// Custom stays last so its index is 7 even when no custom providers exist and the page
			// is disabled.
			this.tabControl.TabPages.Add(customPage);
			// The dialog opens on OLE DB. A later DataSource assignment may switch to another tab.
			this.tabControl.SelectedTab = oleDBPage;

			// Only providers flagged IsCustom go to the custom tab. Built-in providers are reached
			// through their own tabs.
			_customProviders = GlobalServices.Instance.EnsureConfigurationManager().DataProviders.Where(a => a.IsCustom);
			var customProvidersNames = _customProviders.Select(a => a.HumanReadableName).ToArray();
			// With no custom providers, the page stays in the tab list at index 7 but is disabled.
			// The dropdown stays empty, so its SelectedIndex remains -1.
			if (customProvidersNames.Length == 0)
			{
				customPage.Enabled = false;
			}
			else
			{
				customPage.Enabled = true;
				customProvidersDropdownList.Items.AddRange(customProvidersNames);
				// Setting index 0 raises SelectedIndexChanged, which reruns the custom
				// query-designer check now that _customProviders is set. During
				// IntegrateQueryDesigner it was still null, so that button started disabled.
				customProvidersDropdownList.SelectedIndex = 0;
			}

			//scale box sizes
			this.oleConnection.Size = this.oleConnection.Size.ScaleToCurrentDpi();
			// Only the connection boxes are rescaled. ScaleToCurrentDpi returns a resized Size
			// that is assigned back.
			this.odbcConnection.Size = this.odbcConnection.Size.ScaleToCurrentDpi();
			this.sqlConnection.Size = this.sqlConnection.Size.ScaleToCurrentDpi();
			this.customConnection.Size = this.customConnection.Size.ScaleToCurrentDpi();
		}

		/// <summary>
		/// Must run after InitializeComponent, since it writes into the controls created there and
		/// replaces texts already applied by the ComponentResourceManager. Among the pages, only
		/// the unbound and custom captions are set here.
		/// </summary>
		void LocalizeComponent()
		{
			Text = Res.DatasourceDialog_Text;
			btnCancel.Text = Res.DatasourceDialog_bnCancelText;
			btnOk.Text = Res.DatasourceDialog_bnOkText;
			odbcConnectionLabel.Text = Res.DatasourceDialog_odbcConnectionLabelText;
			odbcTimeoutLabel.Text = Res.DatasourceDialog_odbcTimeoutLabelText;
			odbcQueryLabel.Text = Res.DatasourceDialog_odbcQueryLabelText;
			oleConnectionLabel.Text = Res.DatasourceDialog_oleConnectionLabelText;
			oleTimeoutLabel.Text = Res.DatasourceDialog_oleTimeoutLabelText;
			oleQueryLabel.Text = Res.DatasourceDialog_oleQueryLabelText;
			btnOleBuildConnection.Text = Res.DatasourceDialog_btnOleBuildConnectionText;
			sqlTimeoutLabel.Text = Res.DatasourceDialog_sqlTimeoutLabelText;
			sqlConnectionLabel.Text = Res.DatasourceDialog_sqlConnectionLabelText;
			sqlQueryLabel.Text = Res.DatasourceDialog_sqlQueryLabelText;
			btnSqlBuildConnection.Text = Res.DatasourceDialog_btnSqlBuildConnectionText;
			customConnectionLabel.Text = Res.DatasourceDialog_customConnectionLabelText;
			customTimeoutLabel.Text = Res.DatasourceDialog_customTimeoutLabelText;
			customQueryLabel.Text = Res.DatasourceDialog_customQueryLabelText;
			customProvidersLabel.Text = Res.DatasourceDialog_customProvidersText;
			xmlRecordsetLabel.Text = Res.DatasourceDialog_xmlRecordsetLabelText;
			xmlFileLabel.Text = Res.DatasourceDialog_xmlFileLabelText;
			unboundPage.Text = Res.DatasourceDialog_unboundPageText;
			unboundDescription.Text = Res.DatasourceDialog_unboundDescriptionText;
			customPage.Text = Res.DatasourceDialog_customPageText;

		}

		/// <summary>
		/// Disposes the components container when it exists, then lets Form dispose the child
		/// controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates every control, sets properties from the dialog's resources, places controls in
		/// table cells and wires the click and focus handlers. The tab pages are built here but
		/// only added to tabControl later, in the constructor. Each timeout box starts at 30.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasourceDialog));
			this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.buttonsPanel = new System.Windows.Forms.TableLayoutPanel();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabControl = new GrapeCity.ActiveReports.Design.Controls.CustomTabControl();
			this.oleDBPage = new System.Windows.Forms.TabPage();
			this.oleTable = new System.Windows.Forms.TableLayoutPanel();
			this.oleConnection = new System.Windows.Forms.TextBox();
			this.btnOleBuildConnection = new System.Windows.Forms.Button();
			this.oleConnectionLabel = new System.Windows.Forms.Label();
			this.oleTimeoutLabel = new System.Windows.Forms.Label();
			this.oleQueryLabel = new System.Windows.Forms.Label();
			this.oleTimeout = new System.Windows.Forms.NumericUpDown();
			this.oleQuery = new System.Windows.Forms.TextBox();
			this.sqlPage = new System.Windows.Forms.TabPage();
			this.sqlTable = new System.Windows.Forms.TableLayoutPanel();
			this.sqlConnection = new System.Windows.Forms.TextBox();
			this.btnSqlBuildConnection = new System.Windows.Forms.Button();
			this.sqlConnectionLabel = new System.Windows.Forms.Label();
			this.sqlTimeoutLabel = new System.Windows.Forms.Label();
			this.sqlQueryLabel = new System.Windows.Forms.Label();
			this.sqlTimeout = new System.Windows.Forms.NumericUpDown();
			this.sqlQuery = new System.Windows.Forms.TextBox();
			this.xmlPage = new System.Windows.Forms.TabPage();
			this.xmlTable = new System.Windows.Forms.TableLayoutPanel();
			this.xmlFileLabel = new System.Windows.Forms.Label();
			this.xmlFileURL = new System.Windows.Forms.TextBox();
			this.btnSelectXMLFile = new System.Windows.Forms.Button();
			this.xmlRecordsetLabel = new System.Windows.Forms.Label();
			this.xmlRecordsetPattern = new System.Windows.Forms.TextBox();
			this.csvPage = new System.Windows.Forms.TabPage();
			this.csvEditor = new CsvDataSourceControl();
			this.jsonPage = new System.Windows.Forms.TabPage();
			this.jsonEditor = new JsonDataSourceControl();
			this.customPage = new System.Windows.Forms.TabPage();
			this.customTable = new System.Windows.Forms.TableLayoutPanel();
			this.customProvidersLabel = new System.Windows.Forms.Label();
			this.customProvidersDropdownList = new System.Windows.Forms.ComboBox();
			this.customConnectionLabel = new System.Windows.Forms.Label();
			this.customConnection = new System.Windows.Forms.TextBox();
			this.customTimeoutLabel = new System.Windows.Forms.Label();
			this.customTimeout = new System.Windows.Forms.NumericUpDown();
			this.customQueryLabel = new System.Windows.Forms.Label();
			this.customQuery = new System.Windows.Forms.TextBox();
			this.odbcPage = new System.Windows.Forms.TabPage();
			this.odbcTable = new System.Windows.Forms.TableLayoutPanel();
			this.odbcConnection = new System.Windows.Forms.TextBox();
			this.odbcConnectionLabel = new System.Windows.Forms.Label();
			this.odbcTimeoutLabel = new System.Windows.Forms.Label();
			this.odbcQueryLabel = new System.Windows.Forms.Label();
			this.odbcTimeout = new System.Windows.Forms.NumericUpDown();
			this.odbcQuery = new System.Windows.Forms.TextBox();
			this.unboundPage = new System.Windows.Forms.TabPage();
			this.rtbUnbound = new System.Windows.Forms.RichTextBox();
			this.unboundDescription = new System.Windows.Forms.TextBox();
			this.openXmlFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.mainLayoutPanel.SuspendLayout();
			this.buttonsPanel.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.oleDBPage.SuspendLayout();
			this.oleTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.oleTimeout)).BeginInit();
			this.sqlPage.SuspendLayout();
			this.sqlTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sqlTimeout)).BeginInit();
			this.xmlPage.SuspendLayout();
			this.xmlTable.SuspendLayout();
			this.csvPage.SuspendLayout();
			this.jsonPage.SuspendLayout();
			this.customPage.SuspendLayout();
			this.customTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.customTimeout)).BeginInit();
			this.odbcPage.SuspendLayout();
			this.odbcTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.odbcTimeout)).BeginInit();
			this.unboundPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainLayoutPanel
			// 
			resources.ApplyResources(this.mainLayoutPanel, "mainLayoutPanel");
			this.mainLayoutPanel.Controls.Add(this.buttonsPanel, 0, 1);
			this.mainLayoutPanel.Controls.Add(this.tabControl, 0, 0);
			this.mainLayoutPanel.Name = "mainLayoutPanel";
			// 
			// buttonsPanel
			// 
			resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
			this.buttonsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.buttonsPanel.Controls.Add(this.btnOk, 1, 0);
			this.buttonsPanel.Controls.Add(this.btnCancel, 2, 0);
			this.buttonsPanel.Name = "buttonsPanel";
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.BackColor = System.Drawing.SystemColors.Control;
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = false;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			// 
			// tabControl
			// 
			this.tabControl.AllowDragNDropStart = true;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.HotTrack = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.ReApplyColors = null;
			this.tabControl.SelectedIndex = 0;
			// 
			// oleDBPage
			// 
			this.oleDBPage.Controls.Add(this.oleTable);
			resources.ApplyResources(this.oleDBPage, "oleDBPage");
			this.oleDBPage.Name = "oleDBPage";
			// 
			// oleTable
			// 
			resources.ApplyResources(this.oleTable, "oleTable");
			this.oleTable.Controls.Add(this.oleConnection, 0, 1);
			this.oleTable.Controls.Add(this.btnOleBuildConnection, 4, 1);
			this.oleTable.Controls.Add(this.oleConnectionLabel, 0, 0);
			this.oleTable.Controls.Add(this.oleTimeoutLabel, 0, 2);
			this.oleTable.Controls.Add(this.oleQueryLabel, 0, 3);
			this.oleTable.Controls.Add(this.oleTimeout, 1, 2);
			this.oleTable.Controls.Add(this.oleQuery, 0, 4);
			this.oleTable.Name = "oleTable";
			// 
			// oleConnection
			// 
			this.oleTable.SetColumnSpan(this.oleConnection, 4);
			resources.ApplyResources(this.oleConnection, "oleConnection");
			this.oleConnection.Name = "oleConnection";
			this.oleConnection.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.oleConnection.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// btnOleBuildConnection
			// 
			resources.ApplyResources(this.btnOleBuildConnection, "btnOleBuildConnection");
			this.btnOleBuildConnection.Name = "btnOleBuildConnection";
			this.btnOleBuildConnection.Click += new System.EventHandler(this.btnOleBuildConnection_Click);
			// 
			// oleConnectionLabel
			// 
			resources.ApplyResources(this.oleConnectionLabel, "oleConnectionLabel");
			this.oleTable.SetColumnSpan(this.oleConnectionLabel, 5);
			this.oleConnectionLabel.Name = "oleConnectionLabel";
			// 
			// oleTimeoutLabel
			// 
			resources.ApplyResources(this.oleTimeoutLabel, "oleTimeoutLabel");
			this.oleTimeoutLabel.Name = "oleTimeoutLabel";
			// 
			// oleQueryLabel
			// 
			resources.ApplyResources(this.oleQueryLabel, "oleQueryLabel");
			this.oleTable.SetColumnSpan(this.oleQueryLabel, 5);
			this.oleQueryLabel.Name = "oleQueryLabel";
			// 
			// oleTimeout
			// 
			resources.ApplyResources(this.oleTimeout, "oleTimeout");
			this.oleTimeout.Name = "oleTimeout";
			this.oleTimeout.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// oleQuery
			// 
			this.oleTable.SetColumnSpan(this.oleQuery, 5);
			resources.ApplyResources(this.oleQuery, "oleQuery");
			this.oleQuery.Name = "oleQuery";
			this.oleQuery.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.oleQuery.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// sqlPage
			// 
			this.sqlPage.Controls.Add(this.sqlTable);
			resources.ApplyResources(this.sqlPage, "sqlPage");
			this.sqlPage.Name = "sqlPage";
			// 
			// sqlTable
			// 
			resources.ApplyResources(this.sqlTable, "sqlTable");
			this.sqlTable.Controls.Add(this.sqlConnection, 0, 1);
			this.sqlTable.Controls.Add(this.btnSqlBuildConnection, 4, 1);
			this.sqlTable.Controls.Add(this.sqlConnectionLabel, 0, 0);
			this.sqlTable.Controls.Add(this.sqlTimeoutLabel, 0, 2);
			this.sqlTable.Controls.Add(this.sqlQueryLabel, 0, 3);
			this.sqlTable.Controls.Add(this.sqlTimeout, 1, 2);
			this.sqlTable.Controls.Add(this.sqlQuery, 0, 4);
			this.sqlTable.Name = "sqlTable";
			// 
			// sqlConnection
			// 
			resources.ApplyResources(this.sqlConnection, "sqlConnection");
			this.sqlTable.SetColumnSpan(this.sqlConnection, 4);
			this.sqlConnection.Name = "sqlConnection";
			this.sqlConnection.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.sqlConnection.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// btnSqlBuildConnection
			// 
			resources.ApplyResources(this.btnSqlBuildConnection, "btnSqlBuildConnection");
			this.btnSqlBuildConnection.Name = "btnSqlBuildConnection";
			this.btnSqlBuildConnection.Click += new System.EventHandler(this.btnSqlBuildConnection_Click);
			// 
			// sqlConnectionLabel
			// 
			resources.ApplyResources(this.sqlConnectionLabel, "sqlConnectionLabel");
			this.sqlTable.SetColumnSpan(this.sqlConnectionLabel, 5);
			this.sqlConnectionLabel.Name = "sqlConnectionLabel";
			// 
			// sqlTimeoutLabel
			// 
			resources.ApplyResources(this.sqlTimeoutLabel, "sqlTimeoutLabel");
			this.sqlTimeoutLabel.Name = "sqlTimeoutLabel";
			// 
			// sqlQueryLabel
			// 
			resources.ApplyResources(this.sqlQueryLabel, "sqlQueryLabel");
			this.sqlTable.SetColumnSpan(this.sqlQueryLabel, 5);
			this.sqlQueryLabel.Name = "sqlQueryLabel";
			// 
			// sqlTimeout
			// 
			resources.ApplyResources(this.sqlTimeout, "sqlTimeout");
			this.sqlTimeout.Name = "sqlTimeout";
			this.sqlTimeout.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// sqlQuery
			// 
			resources.ApplyResources(this.sqlQuery, "sqlQuery");
			this.sqlTable.SetColumnSpan(this.sqlQuery, 5);
			this.sqlQuery.Name = "sqlQuery";
			this.sqlQuery.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.sqlQuery.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// xmlPage
			// 
			this.xmlPage.Controls.Add(this.xmlTable);
			resources.ApplyResources(this.xmlPage, "xmlPage");
			this.xmlPage.Name = "xmlPage";
			// 
			// xmlTable
			// 
			resources.ApplyResources(this.xmlTable, "xmlTable");
			this.xmlTable.Controls.Add(this.xmlFileLabel, 0, 0);
			this.xmlTable.Controls.Add(this.xmlFileURL, 0, 1);
			this.xmlTable.Controls.Add(this.btnSelectXMLFile, 1, 1);
			this.xmlTable.Controls.Add(this.xmlRecordsetLabel, 0, 2);
			this.xmlTable.Controls.Add(this.xmlRecordsetPattern, 0, 3);
			this.xmlTable.Name = "xmlTable";
			// 
			// xmlFileLabel
			// 
			resources.ApplyResources(this.xmlFileLabel, "xmlFileLabel");
			this.xmlTable.SetColumnSpan(this.xmlFileLabel, 2);
			this.xmlFileLabel.Name = "xmlFileLabel";
			// 
			// xmlFileURL
			// 
			resources.ApplyResources(this.xmlFileURL, "xmlFileURL");
			this.xmlFileURL.Name = "xmlFileURL";
			// 
			// btnSelectXMLFile
			// 
			resources.ApplyResources(this.btnSelectXMLFile, "btnSelectXMLFile");
			this.btnSelectXMLFile.Name = "btnSelectXMLFile";
			this.btnSelectXMLFile.Click += new System.EventHandler(this.btnSelectXMLFile_Click);
			// 
			// xmlRecordsetLabel
			// 
			resources.ApplyResources(this.xmlRecordsetLabel, "xmlRecordsetLabel");
			this.xmlTable.SetColumnSpan(this.xmlRecordsetLabel, 2);
			this.xmlRecordsetLabel.Name = "xmlRecordsetLabel";
			// 
			// xmlRecordsetPattern
			// 
			resources.ApplyResources(this.xmlRecordsetPattern, "xmlRecordsetPattern");
			this.xmlTable.SetColumnSpan(this.xmlRecordsetPattern, 2);
			this.xmlRecordsetPattern.Name = "xmlRecordsetPattern";
			// 
			// csvPage
			// 
			this.csvPage.Controls.Add(this.csvEditor);
			resources.ApplyResources(this.csvPage, "csvPage");
			this.csvPage.Name = "csvPage";
			// 
			// csvEditor
			// 
			this.csvEditor.ConnectionString = "";
			resources.ApplyResources(this.csvEditor, "csvEditor");
			this.csvEditor.Name = "csvEditor";
			// 
			// jsonPage
			// 
			this.jsonPage.Controls.Add(this.jsonEditor);
			resources.ApplyResources(this.jsonPage, "jsonPage");
			this.jsonPage.Name = "jsonPage";
			// 
			// jsonEditor
			// 
			this.jsonEditor.ConnectionString = null;
			resources.ApplyResources(this.jsonEditor, "jsonEditor");
			this.jsonEditor.JsonPath = null;
			this.jsonEditor.Name = "jsonEditor";
			// 
			// customPage
			// 
			this.customPage.Controls.Add(this.customTable);
			resources.ApplyResources(this.customPage, "customPage");
			this.customPage.Name = "customPage";
			// 
			// customTable
			// 
			resources.ApplyResources(this.customTable, "customTable");
			// The five columns its spans take (the dialog's designer table holds no layout settings).
			this.customTable.ColumnCount = 5;
			this.customTable.Controls.Add(this.customProvidersLabel, 0, 0);
			this.customTable.Controls.Add(this.customProvidersDropdownList, 1, 0);
			this.customTable.Controls.Add(this.customConnectionLabel, 0, 1);
			this.customTable.Controls.Add(this.customConnection, 0, 2);
			this.customTable.Controls.Add(this.customTimeoutLabel, 0, 3);
			this.customTable.Controls.Add(this.customTimeout, 1, 3);
			this.customTable.Controls.Add(this.customQueryLabel, 0, 4);
			this.customTable.Controls.Add(this.customQuery, 0, 5);
			this.customTable.Name = "customTable";
			// 
			// customProvidersLabel
			// 
			resources.ApplyResources(this.customProvidersLabel, "customProvidersLabel");
			this.customProvidersLabel.Name = "customProvidersLabel";
			// 
			// customProvidersDropdownList
			// 
			this.customTable.SetColumnSpan(this.customProvidersDropdownList, 2);
			resources.ApplyResources(this.customProvidersDropdownList, "customProvidersDropdownList");
			this.customProvidersDropdownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.customProvidersDropdownList.Name = "customProvidersDropdownList";
			// 
			// customConnectionLabel
			// 
			resources.ApplyResources(this.customConnectionLabel, "customConnectionLabel");
			this.customTable.SetColumnSpan(this.customConnectionLabel, 5);
			this.customConnectionLabel.Name = "customConnectionLabel";
			// 
			// customConnection
			// 
			resources.ApplyResources(this.customConnection, "customConnection");
			this.customTable.SetColumnSpan(this.customConnection, 4);
			this.customConnection.Name = "customConnection";
			this.customConnection.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.customConnection.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// customTimeoutLabel
			// 
			resources.ApplyResources(this.customTimeoutLabel, "customTimeoutLabel");
			this.customTimeoutLabel.Name = "customTimeoutLabel";
			// 
			// customTimeout
			// 
			resources.ApplyResources(this.customTimeout, "customTimeout");
			this.customTimeout.Name = "customTimeout";
			this.customTimeout.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// customQueryLabel
			// 
			resources.ApplyResources(this.customQueryLabel, "customQueryLabel");
			this.customTable.SetColumnSpan(this.customQueryLabel, 5);
			this.customQueryLabel.Name = "customQueryLabel";
			// 
			// customQuery
			// 
			resources.ApplyResources(this.customQuery, "customQuery");
			this.customTable.SetColumnSpan(this.customQuery, 5);
			this.customQuery.Name = "customQuery";
			this.customQuery.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.customQuery.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// odbcPage
			// 
			this.odbcPage.Controls.Add(this.odbcTable);
			resources.ApplyResources(this.odbcPage, "odbcPage");
			this.odbcPage.Name = "odbcPage";
			// 
			// odbcTable
			// 
			resources.ApplyResources(this.odbcTable, "odbcTable");
			this.odbcTable.Controls.Add(this.odbcConnection, 0, 1);
			this.odbcTable.Controls.Add(this.odbcConnectionLabel, 0, 0);
			this.odbcTable.Controls.Add(this.odbcTimeoutLabel, 0, 2);
			this.odbcTable.Controls.Add(this.odbcQueryLabel, 0, 3);
			this.odbcTable.Controls.Add(this.odbcTimeout, 1, 2);
			this.odbcTable.Controls.Add(this.odbcQuery, 0, 4);
			this.odbcTable.Name = "odbcTable";
			// 
			// odbcConnection
			// 
			this.odbcTable.SetColumnSpan(this.odbcConnection, 4);
			resources.ApplyResources(this.odbcConnection, "odbcConnection");
			this.odbcConnection.Name = "odbcConnection";
			this.odbcConnection.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.odbcConnection.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// odbcConnectionLabel
			// 
			resources.ApplyResources(this.odbcConnectionLabel, "odbcConnectionLabel");
			this.odbcTable.SetColumnSpan(this.odbcConnectionLabel, 5);
			this.odbcConnectionLabel.Name = "odbcConnectionLabel";
			// 
			// odbcTimeoutLabel
			// 
			resources.ApplyResources(this.odbcTimeoutLabel, "odbcTimeoutLabel");
			this.odbcTimeoutLabel.Name = "odbcTimeoutLabel";
			// 
			// odbcQueryLabel
			// 
			resources.ApplyResources(this.odbcQueryLabel, "odbcQueryLabel");
			this.odbcTable.SetColumnSpan(this.odbcQueryLabel, 5);
			this.odbcQueryLabel.Name = "odbcQueryLabel";
			// 
			// odbcTimeout
			// 
			resources.ApplyResources(this.odbcTimeout, "odbcTimeout");
			this.odbcTimeout.Name = "odbcTimeout";
			this.odbcTimeout.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// odbcQuery
			// 
			this.odbcTable.SetColumnSpan(this.odbcQuery, 5);
			resources.ApplyResources(this.odbcQuery, "odbcQuery");
			this.odbcQuery.Name = "odbcQuery";
			this.odbcQuery.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.odbcQuery.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// unboundPage
			// 
			this.unboundPage.Controls.Add(this.rtbUnbound);
			resources.ApplyResources(this.unboundPage, "unboundPage");
			this.unboundPage.Name = "unboundPage";
			// 
			// rtbUnbound
			// 
			resources.ApplyResources(this.rtbUnbound, "rtbUnbound");
			this.rtbUnbound.Name = "rtbUnbound";
			this.rtbUnbound.ReadOnly = true;
			// 
			// unboundDescription
			// 
			this.unboundDescription.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(this.unboundDescription, "unboundDescription");
			this.unboundDescription.Name = "unboundDescription";
			// 
			// openXmlFileDialog
			// 
			this.openXmlFileDialog.DefaultExt = "xml";
			resources.ApplyResources(this.openXmlFileDialog, "openXmlFileDialog");
			// 
			// DatasourceDialog
			// 
			this.AcceptButton = this.btnOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.mainLayoutPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatasourceDialog";
			this.ShowInTaskbar = false;
			this.mainLayoutPanel.ResumeLayout(false);
			this.mainLayoutPanel.PerformLayout();
			this.buttonsPanel.ResumeLayout(false);
			this.buttonsPanel.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.oleDBPage.ResumeLayout(false);
			this.oleTable.ResumeLayout(false);
			this.oleTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.oleTimeout)).EndInit();
			this.sqlPage.ResumeLayout(false);
			this.sqlTable.ResumeLayout(false);
			this.sqlTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sqlTimeout)).EndInit();
			this.xmlPage.ResumeLayout(false);
			this.xmlPage.PerformLayout();
			this.xmlTable.ResumeLayout(false);
			this.xmlTable.PerformLayout();
			this.csvPage.ResumeLayout(false);
			this.jsonPage.ResumeLayout(false);
			this.customPage.ResumeLayout(false);
			this.customTable.ResumeLayout(false);
			this.customTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.customTimeout)).EndInit();
			this.odbcPage.ResumeLayout(false);
			this.odbcTable.ResumeLayout(false);
			this.odbcTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.odbcTimeout)).EndInit();
			this.unboundPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// This resets the SQL and OLE DB fields to their starting query and clears the XML fields.
		/// ODBC, custom, CSV and JSON fields keep their values.
		/// </summary>
		internal void Clear()
		{
			sqlConnection.Text= string.Empty;
			sqlQuery.Text="Select * from ";
			oleConnection.Text=string.Empty;
			oleQuery.Text = "Select * from ";
			xmlFileURL.Text = string.Empty;
			xmlRecordsetPattern.Text = string.Empty;
			// Dropping the working copy means the next OK on a filled tab creates a fresh source
			// object instead of updating the previous one. The selected tab does not change.
			dataSource=null;
		}

		/// <summary>
		/// The builder dialog starts from an empty string, not from oleConnection's current text.
		/// When it returns false, the box keeps its old value.
		/// </summary>
		private void btnOleBuildConnection_Click(object sender , EventArgs e)
		{
			string connectionString = string.Empty;
			if(ConnectionStringBuilderDialog.BuildConnectionString(Handle,ref connectionString))
			{
				// The password rewrite applies only while the OLE DB tab is active. On other tabs
				// the string is used unchanged.
				if (tabControl.SelectedIndex == (int)DataSourceType.OleDB)
				{
					var builder = new OleDbConnectionStringBuilder(connectionString);
					// Jet and ACE providers store a database password under "Jet OLEDB:Database
					// Password". The plain Password key from the builder dialog is moved there. An
					// empty password is left as is.
					if (builder.Provider.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
						builder.Provider.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
					{
						if (builder["Password"] is string password &&
							!string.IsNullOrEmpty(password))
						{
							// For example, "Provider=...Jet.OLEDB.4.0;Data
							// Source=a.mdb;Password=pw" comes back with Password removed and "Jet
							// OLEDB:Database Password=pw" added instead.
							builder.Remove("Password");
							builder["Jet OLEDB:Database Password"] = password;
							connectionString = builder.ToString();
						}
					}
				}
				// The box receives the builder's string even when the provider matched neither
				// name or no password was present.
				this.oleConnection.Text = connectionString;
			}
		}
		/// <summary>
		/// Like the OLE DB button, this starts from an empty string. A cancelled builder leaves
		/// sqlConnection unchanged.
		/// </summary>
		private void btnSqlBuildConnection_Click(object sender , EventArgs e)
		{
			string connectionString = string.Empty;
			if(ConnectionStringBuilderDialog.BuildConnectionString(Handle,ref connectionString))
			{
				var builder = new ConnectionStringBuilder2(connectionString);
				// The builder output is reduced to SqlDbKeywords, so only keywords known to the
				// SQL Server provider reach the text box.
				this.sqlConnection.Text = builder.ToStringUsing(builder.SqlDbKeywords);
			}
		}
		/// <summary>
		/// Runs on OK's click. btnOk's DialogResult is OK, so the dialog closes with OK after this
		/// handler whichever branch is taken. Every text is trimmed before it is stored, and
		/// timeouts are cast from the NumericUpDown decimal to int.
		/// </summary>
		private void btnOk_Click(object sender , EventArgs e)
		{
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.OleDB  :
					// When both fields are blank, the result is "no data source" instead of an
					// empty OleDB source. The return skips nothing, since the dialog still closes
					// with OK.
					if ( oleConnection.Text.Trim().Length == 0 && oleQuery.Text.Trim().Length == 0 )
					{
						dataSource = null;
						return;
					}
					else
					{
						OleDBDataSource oleDs;
						// An object of the same type is reused and updated in place. Since the
						// setter stored a copy, the caller's original object is never changed.
						// Switching tabs replaces the object: a source loaded as OLE DB and
						// confirmed on the ODBC tab becomes a new OdbcDataSource.
						if (dataSource is OleDBDataSource)
							oleDs = dataSource as OleDBDataSource;
						else
						{
							oleDs= new OleDBDataSource();
							dataSource = oleDs;
						}
						oleDs.ConnectionString = oleConnection.Text.Trim();
						oleDs.SQL = oleQuery.Text.Trim();
						oleDs.CommandTimeout = (int) oleTimeout.Value;
					}
					break;
				case (int)DataSourceType.Odbc   :
					if ( odbcConnection.Text.Trim().Length == 0 && odbcQuery.Text.Trim().Length == 0 )
					{
						dataSource = null;
						return;
					}
					else
					{
						OdbcDataSource odbcDs;
						if (dataSource is OdbcDataSource)
							odbcDs = dataSource as OdbcDataSource;
						else
						{
							odbcDs= new OdbcDataSource();
							dataSource = odbcDs;
						}
						odbcDs.ConnectionString = odbcConnection.Text.Trim();
						odbcDs.SQL = odbcQuery.Text.Trim();
						odbcDs.CommandTimeout = (int) odbcTimeout.Value;
					}
					break;
				case (int)DataSourceType.Custom:
					// Unlike the other SQL-style tabs, this branch also depends on the dropdown
					// selection. It is read only when one of the two boxes has text.
					if (customConnection.Text.Trim().Length == 0 && customQuery.Text.Trim().Length == 0)
					{
						dataSource = null;
						return;
					}
					else
					{
						// Dropdown positions mirror _customProviders order, because the dropdown
						// items come from the same sequence in the constructor. SelectedIndex is
						// -1 if nothing is selected, and then ToArray()[-1] throws.
						var factory = _customProviders.ToArray()[customProvidersDropdownList.SelectedIndex];

						DbDataSource customDs;
						// The existing custom source is reused only when its provider matches the
						// selected one. Otherwise a new DbDataSource is built so the factory
						// follows the dropdown.
						if (dataSource is DbDataSource ds && factory.InvariantName == ds.ProviderName)
							customDs = ds;
						else
						{
							// A fresh DbDataSource is bound to the factory of the selected
							// provider, so changing the dropdown and pressing OK switches the
							// provider.
							customDs = new DbDataSource(factory);
							dataSource = customDs;
						}

						customDs.ConnectionString = customConnection.Text.Trim();
						customDs.SQL = customQuery.Text.Trim();
						customDs.CommandTimeout = (int)customTimeout.Value;
					}
					break;
				case (int)DataSourceType.SQLServer :
					if (sqlConnection.Text.Trim().Length == 0 && sqlQuery.Text.Trim().Length == 0 )
					{
						dataSource = null;
						return;
					}
					else
					{
						SqlDBDataSource sqlDs;
						if (dataSource is SqlDBDataSource)
							sqlDs = dataSource as SqlDBDataSource;
						else
						{
							sqlDs= new SqlDBDataSource();
							dataSource = sqlDs;
						}
						sqlDs.ConnectionString = sqlConnection.Text.Trim();
						sqlDs.SQL = sqlQuery.Text.Trim();
						sqlDs.CommandTimeout = (int) sqlTimeout.Value;
					}
					break;
				case (int)DataSourceType.XMLDatasource   :
					// A file URL alone, or a recordset pattern alone, is enough to produce an
					// XMLDataSource.
					if (xmlFileURL.Text.Trim().Length == 0 && xmlRecordsetPattern.Text.Trim().Length == 0)
					{
						dataSource = null;
						return;
					}
					else
					{
						XMLDataSource xmlDs;
						if (dataSource is XMLDataSource)
							xmlDs = dataSource as XMLDataSource;
						else
						{
							xmlDs= new XMLDataSource();
							dataSource = xmlDs;
						}
						xmlDs.FileURL=xmlFileURL.Text.Trim();
						xmlDs.RecordsetPattern = xmlRecordsetPattern.Text.Trim();
					}
					break;
				case (int)DataSourceType.Json:
					// JSON has no empty check, unlike the other tabs: choosing OK on this tab
					// always yields a JsonDataSource.
					JsonDataSource jsonDs = dataSource as JsonDataSource;
					if (jsonDs == null)
					{
						jsonDs = new JsonDataSource();
						dataSource = jsonDs;
					}
					// JsonPath comes from the editor, which is where the setter put the caller's
					// value. The stored copy only gets it at this point.
					jsonDs.ConnectionString = jsonEditor.ConnectionString;
					jsonDs.JsonPath = jsonEditor.JsonPath;
					break;
				case (int)DataSourceType.Csv:
					// CSV relies only on the connection string; whitespace alone counts as empty
					// and clears the source.
					if (string.IsNullOrWhiteSpace(csvEditor.ConnectionString))
					{
						dataSource = null;
						return;
					}

					CsvDataSource csvDs = dataSource as CsvDataSource;
					if (csvDs == null)
					{
						csvDs = new CsvDataSource();
						dataSource = csvDs;
					}
					// Only the connection string is carried over. CsvDataSource keeps no other
					// settings from this dialog.
					csvDs.ConnectionString = csvEditor.ConnectionString;
					break;
				case (int)DataSourceType.Unbound :
					// The unbound tab always clears the result, even if the setter had loaded a
					// source.
					dataSource = null;
					break;
			}
		}

		/// <summary>
		/// Read after ShowDialog. Before OK it still returns the setter's copy. After an empty or
		/// unbound OK it returns null.
		/// </summary>
		public object DataSource
		{
			get
			{
				return dataSource;
			}
			set
			{
				// A null value leaves the current tab, fields and dataSource unchanged. A non-null
				// value is copied, so edits never touch the caller's object until OK.
				if ( value != null )
				{
					// Type tests run in this order: OLE DB, ODBC, SqlDB, XML, JSON, CSV, then
					// DbDataSource. The first match wins. Any other non-null type only selects the
					// Unbound tab and leaves dataSource as it was.
					OleDBDataSource dsOle;
					if ( value is OleDBDataSource )
					{
						dsOle = value as OleDBDataSource;
						// The copy is built from the three values the dialog edits, through the
						// constructor.
						dataSource = new OleDBDataSource(dsOle.ConnectionString , dsOle.SQL , dsOle.CommandTimeout);
						oleConnection.Text = dsOle.ConnectionString;
						oleQuery.Text = dsOle.SQL;
						tabControl.SelectedIndex = (int)DataSourceType.OleDB;
						// NumericUpDown.Value throws if the timeout is outside the box's Minimum
						// and Maximum. By then the boxes and the tab have already changed.
						oleTimeout.Value = dsOle.CommandTimeout;
					}
					else
					{
						OdbcDataSource dsOdbc;
						if(value is OdbcDataSource)
						{
							dsOdbc = value as OdbcDataSource;
							dataSource = new OdbcDataSource(dsOdbc.ConnectionString , dsOdbc.SQL , dsOdbc.CommandTimeout);
							odbcConnection.Text = dsOdbc.ConnectionString;
							odbcQuery.Text = dsOdbc.SQL;
							tabControl.SelectedIndex = (int)DataSourceType.Odbc;
							odbcTimeout.Value = dsOdbc.CommandTimeout;
						}
						else
						{
							SqlDBDataSource dsSql;
							if(value is SqlDBDataSource)
							{
								dsSql = value as SqlDBDataSource;
								dataSource = new SqlDBDataSource(dsSql.ConnectionString , dsSql.SQL , dsSql.CommandTimeout);
								sqlConnection.Text = dsSql.ConnectionString;
								sqlQuery.Text = dsSql.SQL;
								sqlTimeout.Value = dsSql.CommandTimeout;
								tabControl.SelectedIndex = (int)DataSourceType.SQLServer;
							}
							else
							{
								XMLDataSource dsXml;
								if(value is XMLDataSource)
								{
									dsXml = value as XMLDataSource;
									// The XML copy carries only the file URL and the recordset
									// pattern.
									dataSource = new XMLDataSource(dsXml.FileURL , dsXml.RecordsetPattern);
									xmlFileURL.Text = dsXml.FileURL;
									xmlRecordsetPattern.Text = dsXml.RecordsetPattern;
									tabControl.SelectedIndex = (int)DataSourceType.XMLDatasource;
								}
								else if (value is JsonDataSource jsonDs)
								{
									// Only ConnectionString is copied into the stored source;
									// JsonPath goes to the editor alone. btnOk_Click later copies
									// JsonPath from the editor.
									dataSource = new JsonDataSource
									{
										ConnectionString = jsonDs.ConnectionString,
									};
									// The editor receives both values, so the JSON tab shows the
									// caller's JsonPath even though the stored copy lacks it.
									jsonEditor.ConnectionString = jsonDs.ConnectionString;
									jsonEditor.JsonPath = jsonDs.JsonPath;
									tabControl.SelectedIndex = (int)DataSourceType.Json;
								}
								else if (value is CsvDataSource csvDs)
								{
									dataSource = new CsvDataSource
									{
										ConnectionString = csvDs.ConnectionString,
									};
									csvEditor.ConnectionString = csvDs.ConnectionString;
									tabControl.SelectedIndex = (int)DataSourceType.Csv;
								}
								else if (value is DbDataSource customSource)
								{
									// First throws if the incoming source's provider is not among
									// the configured custom providers.
									var factory = _customProviders.First(a => a.InvariantName == customSource.ProviderName);
									// The copy is rebuilt from the configured factory, not the
									// caller's, so a later OK on the custom tab can reuse it when
									// the provider names match.
									dataSource = new DbDataSource(factory)
									{
										ConnectionString = customSource.ConnectionString,
										CommandText = customSource.SQL,
										CommandTimeout = customSource.CommandTimeout,
									};
									customConnection.Text = customSource.ConnectionString;
									customQuery.Text = customSource.SQL;
									customTimeout.Value = customSource.CommandTimeout;
									// The tab is selected before the dropdown row, so the loop
									// below then moves the dropdown to this source's provider.
									tabControl.SelectedIndex = (int)DataSourceType.Custom;

									var providers = _customProviders.ToArray();
									// This finds the dropdown row for the provider. If invariant
									// names repeat, the last match wins.
									for (int i = 0; i < providers.Length; i++)
									{
										if (providers[i].InvariantName == factory.InvariantName)
										{
											customProvidersDropdownList.SelectedIndex = i;
										}
									}
								}
								else
									tabControl.SelectedIndex = (int)DataSourceType.Unbound;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// On OK, the box gets the chosen file's full path. A cancel leaves the current text.
		/// </summary>
		private void btnSelectXMLFile_Click(object sender , EventArgs e)
		{
			if(openXmlFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				this.xmlFileURL.Text = openXmlFileDialog.FileName;
		}

		/// <summary>
		/// The connection and query boxes clear AcceptButton while focused, so Enter edits text
		/// instead of closing the dialog. OnLostFocus restores it.
		/// </summary>
		private void OnGotFocus(object sender, EventArgs e)
		{
			AcceptButton = null;
		}

		private void OnLostFocus(object sender, EventArgs e)
		{
			// Only the connection and query boxes use these two handlers. The XML boxes are not
			// wired, so Enter there still presses OK.
			AcceptButton = btnOk;
		}

		/// <summary>
		/// Adds one query-designer button to each of the OLE DB, SQLServer and custom tabs. It runs
		/// from the constructor before _customProviders is loaded. Layout is suspended so the extra
		/// controls are placed in a single pass.
		/// </summary>
		void IntegrateQueryDesigner()
		{
			sqlPage.SuspendLayout();
			oleDBPage.SuspendLayout();
			customPage.SuspendLayout();
			this.SuspendLayout();

			// Each query-designer button is enabled only while its connection box is non-empty.
			// Calling validate once sets the starting state.
			Func<TextBox, Observable<bool>> createState = (TextBox connectionString) =>
			{
				var enabled = new Observable<bool>(false);
				// IsNullOrEmpty means a box holding only spaces still enables the button. For
				// example, "" gives false, while " " and "Data Source=x" give true.
				EventHandler validate = (_, __) => enabled.Value = !string.IsNullOrEmpty(connectionString.Text);
				connectionString.TextChanged += validate;
				validate(this, EventArgs.Empty);
				return enabled;
			};
			Func<TextBox, ComboBox, Observable<bool>> createCustomQueryState = (connectionString, provider) =>
			{
				var enabled = new Observable<bool>(false);
				EventHandler check = (_, __) =>
				{
					// An unknown or empty provider name disables the button. Otherwise it needs
					// both QueryDesignerSupported and a connection string.
					DataProviderInfo? name = _customProviders?.Where(a => a.HumanReadableName == provider.Text).FirstOrDefault();
					// DataProviderInfo is a struct, so null here only means _customProviders is
					// not loaded yet. An unmatched name yields a default value whose
					// QueryDesignerSupported is false, which also disables the button.
					if (name == null)
					{
						enabled.Value = false;
						return;
					}
					enabled.Value = name.Value.QueryDesignerSupported && !string.IsNullOrEmpty(connectionString.Text);
				};
				connectionString.TextChanged += check;
				// Rechecking on dropdown changes keeps the button in step when the user picks
				// another provider with the same connection text.
				provider.SelectedIndexChanged += check;
				check(this, EventArgs.Empty);

				return enabled;
			};

			// Each observable is already hooked to its boxes' change events, so the buttons
			// created below follow every edit.
			Observable<bool> enabledSql = createState(sqlConnection);
			Observable<bool> enabledOleDB = createState(oleConnection);
			Observable<bool> enabledCustomQD = createCustomQueryState(customConnection, customProvidersDropdownList);

			// The OLE DB and SQLServer buttons take cell (2, 2), beside the timeout boxes.
			var btnVqdSql = CreateVqdButton("btnVqdSql", enabledSql);
			sqlTable.Controls.Add(btnVqdSql, 2, 2);

			var btnVqdOleDB = CreateVqdButton("btnVqdOle", enabledOleDB);
			oleTable.Controls.Add(btnVqdOleDB, 2, 2);

			// The custom-tab button goes in column 2 of row 3, next to customTimeout. The OLE DB
			// and SQL buttons sit at row 2 beside their timeouts.
			var btnCustOleDB = CreateVqdButton("btnCustOle", enabledCustomQD);
			customTable.Controls.Add(btnCustOleDB, 2, 3);

			sqlPage.ResumeLayout(false);
			oleDBPage.ResumeLayout(false);
			customPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Applies the shared "btnVQD" resources first, then overrides size, dock, colour and text.
		/// The button copies the observable's value at creation and again on every PropertyChanged.
		/// Each click calls the async OpenQueryDesigner without awaiting it.
		/// </summary>
		Button CreateVqdButton(string name, Observable<bool> enabled)
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasourceDialog));
			var btn = new Button();
			resources.ApplyResources(btn, "btnVQD");
			btn.AutoSize = true;
			btn.Dock = DockStyle.Left;
			btn.BackColor = SystemColors.Control;
			btn.Name = name;
			btn.Text = Res.DatasourceDialog_btnVQDText;
			btn.Enabled = enabled.Value;
			enabled.PropertyChanged += (sender, e) => { btn.Enabled = enabled.Value; };
			btn.Click += (s, a) => { OpenQueryDesigner(); };
			return btn;
		}

		/// <summary>
		/// The method is async void and is started from a click. Failures inside the try are shown
		/// as an error box instead of escaping. The EXCEL route hands off to OpenExcelQueryEditor,
		/// which has its own catch.
		/// </summary>
		private async void OpenQueryDesigner()
		{
			// The query designer needs a host component (report or chart) to get services. Without
			// one, the buttons do nothing.
			if (_sectionReport == null && _chartControl == null)
				return;

			// Only OleDB, SQL Server and custom providers reach the designer; other tabs return at
			// once. The EXCEL custom provider opens the spreadsheet editor instead.
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.OleDB:
				case (int)DataSourceType.SQLServer:
					break;
				case (int)DataSourceType.Custom:
					// The provider is found by the dropdown's display text, the same way the
					// enable check finds it.
					DataProviderInfo parsedProvider = _customProviders
						.Where(a => a.HumanReadableName == customProvidersDropdownList.Text)
						.FirstOrDefault();

					// FirstOrDefault on a struct yields a default value when nothing matches, so
					// InvariantName may be null here and simply falls through.
					if (parsedProvider.InvariantName == "EXCEL")
					{
						await OpenExcelQueryEditor(customConnection.Text, customQuery.Text);
						return;
					}
					break;
				default:
					return;
			}

			// The active form, for example a parent designer window, is preferred as owner for
			// every box and dialog shown from here.
			System.Windows.Forms.Form owner = System.Windows.Forms.Form.ActiveForm ?? this;
			try
			{
				// For a custom provider other than the five names CreateVqdSettings knows, this
				// throws NotSupportedException, which lands in the catch below.
				VqdSettings data = CreateVqdSettings();
				Credentials credentials = GetCredentials(data.DataSource);
				// The lambda changes CommandText only when the new expression differs from the
				// current one.
				Action<string> setQueryText = value =>
				{
					ExpressionInfo queryText = ExpressionInfo.FromString(value);
					if (data.DataSet.Query.CommandText == queryText)
						return;
					data.DataSet.Query.CommandText = queryText;
				};
				// Must run before the designer is seeded, since it may blank CommandText, which is
				// read below for Query and Parameters.
				PrepareQuery(data);

				// The early return above ensures one of the two branches runs, so both objects are
				// non-null when used later.
				IQueryParameterBinder parameterBinder = null;
				SqlParameterConverterBase parametersConverter = null;
				if (_sectionReport != null)
				{
					parameterBinder = new SectionReportParameterBinder(_sectionReport);
					parametersConverter = new QueryParameterPatterns(_sectionReport);
				}
				else if (_chartControl != null)
				{
					parameterBinder = new DataSetParameterSynchronizer();
					parametersConverter = new ChartParameterConverter(_chartControl);
				}

				// No schema provider is passed. The builder obtains its schema through
				// ObtainSchema, which the validator calls next.
				var queryDesignerHostBuilder = new QueryDesignerHostBuilder(data.DataSource, credentials, new ReportServiceProvider(null), parametersConverter, (SchemaProvider)null);

				Cursor = Cursors.WaitCursor;

				// Code-based reports validate the schema on the UI thread. Otherwise the check
				// runs on a worker thread, so the dialog may close while it waits. The Visible and
				// IsDisposed check after it covers that case.
				string error = _codeBased
					? GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out _)
					: await Task.Run(() => GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out _));

				// This line is not reached if Validate throws, so the wait cursor may stay until
				// the catch block finishes.
				Cursor = Cursors.Default;
				if (!Visible || IsDisposed)
					return;

				if (error != null)
				{
					// A validation message aborts the designer. The tab's query box keeps its
					// text.
					_ = System.Windows.Forms.MessageBox.Show(owner, error, GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InternalError, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}

				// Building the host happens only after the schema check passed. Its Dialect is
				// used to parse parameters both when seeding and when reading the result.
				var host = (IQueryDesignerHostInternal)queryDesignerHostBuilder.Build();
				var queryDesigner = new QueryDesignerDialog(host)
				{
					Query = (string)data.DataSet.Query.CommandText,
					Parameters = parametersConverter.InitParams((string)data.DataSet.Query.CommandText, host.Dialect)
				};
				if (queryDesigner.ShowDialog(owner, !_codeBased) == DialogResult.OK)
				{
					string query = queryDesigner.Query;
					// Parameters are synced into the data set before the new text is stored, using
					// the same converter that seeded the designer.
					parameterBinder.EnsureParameters(parametersConverter.InitParams(query, host.Dialect), data.DataSet, host.Dialect);
					setQueryText(query);
					// The designer returns an empty expression as ="" (an expression for an empty
					// string), so it is shown as a blank query.
					if (query == "=\"\"")
						query = string.Empty;

					// The tab is read again here, and the designed query goes to the query box of
					// the tab selected at this point.
					switch (tabControl.SelectedIndex)
					{
						case (int)DataSourceType.OleDB:
							oleQuery.Text = query;
							break;
						case (int)DataSourceType.SQLServer:
							sqlQuery.Text = query;
							break;
						case (int)DataSourceType.Custom:
							customQuery.Text = query;
							break;
					}
				}
			}
			catch (Exception exc)
			{
				// Any exception, including NotSupportedException from CreateVqdSettings, is shown
				// with its message. The dialog stays open.
				var messageBox = new ArMessageBox(exc.Message, CommonResources.ErrorValidateQuery, CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
				if (_uiService != null)
					_uiService.ShowDialog(messageBox);
				else
					messageBox.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Builds settings from the custom tab, obtains the EXCEL schema through DataSourceService2
		/// without credentials, and opens ExcelQueryDesignerForm. On OK it writes the query into
		/// customQuery and then validates it against the schema provider. The parameters are not
		/// used; the settings come from the boxes through CreateVqdSettings.
		/// </summary>
		private async Task OpenExcelQueryEditor(string connectionString, string commandText)

		{
			Form owner = Form.ActiveForm ?? this;
			try
			{
				var data = CreateVqdSettings();
				// The service provider comes from the host's designer site or from the wizard.
				// DataSourceService2 resolves the schema through it.
				IServiceProvider serviceProvider = this.GetServiceProvider(data.DataSource);
				var schemaProvider = new DataSourceService2(serviceProvider);
				DataSchema schema = null;

				Cursor = Cursors.WaitCursor;

				// The validator fills schema through its out parameter. On the worker path, the
				// captured local is assigned inside Task.Run before the await resumes.
				string error = _codeBased
					? GetSchemaValidator.Validate(() => schemaProvider.GetSchema(data.DataSource, default(Credentials)), out schema)
					: await Task.Run(() => GetSchemaValidator.Validate(() => schemaProvider.GetSchema(data.DataSource, default(Credentials)), out schema));

				Cursor = Cursors.Default;
				if (!Visible || IsDisposed)
					return;

				if (error != null)
				{
					_ = System.Windows.Forms.MessageBox.Show(owner, error, GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InternalError, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}

				var queryDesigner = new ExcelQueryDesignerForm(schema, serviceProvider, commandText)
				{
					Text = CommonResources.QueryDesignerTextExcel
				};
				// The form is shown with no explicit owner, unlike QueryDesignerDialog.
				if (queryDesigner.ShowDialog() == DialogResult.OK)
				{
					string query = queryDesigner.Query;
					// Invoke marshals the text update to the UI thread. Both fields change only
					// when the query actually differs.
					Invoke(new MethodInvoker(() =>
					{
						ExpressionInfo queryText = ExpressionInfo.FromString(query);
						if (data.DataSet.Query.CommandText != queryText)
						{
							customQuery.Text = (string)queryText;
							data.DataSet.Query.CommandText = queryText;
						}
					}));
					// Validation runs after the text has been written. If it throws, the catch
					// reports it, but customQuery already holds the new query.
					schemaProvider.ValidateQuery(data.DataSource, data.DataSet.Query, default(Credentials));
				}
				serviceProvider = null;
			}
			catch (Exception exc)
			{
				var messageBox = new ArMessageBox(exc.Message, CommonResources.ErrorValidateQuery, CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
				if (_uiService != null)
					_uiService.ShowDialog(messageBox);
				else
					messageBox.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Reads each tab's design-time default query text through a ResourceManager over the
		/// dialog's resources, then blanks a query that still equals it.
		/// </summary>
		private void PrepareQuery(VqdSettings data)
		{
			var res= new System.Resources.ResourceManager(typeof(DatasourceDialog));
			// Stays empty for tabs without a default. There, a query of only spaces trims to "",
			// which equals oldQuery, so it is reset to empty as well.
			string oldQuery= string.Empty;
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.Odbc:
					oldQuery = res.GetString("odbcQuery.Text");
					break;
				case (int)DataSourceType.OleDB:
					oldQuery = res.GetString("oleQuery.Text");
					break;
				case (int)DataSourceType.SQLServer:
					oldQuery = res.GetString("sqlQuery.Text");
					break;
				case (int)DataSourceType.Custom:
					// Only these providers have a default custom query to compare against. Others
					// keep oldQuery empty, so only an empty query is reset.
					if (data.DataSource.ConnectionProperties.DataProvider.Equals("ORACLE", StringComparison.InvariantCultureIgnoreCase)
						|| data.DataSource.ConnectionProperties.DataProvider.Equals("SQLITE", StringComparison.InvariantCultureIgnoreCase)
						|| data.DataSource.ConnectionProperties.DataProvider.Equals("MYSQL", StringComparison.InvariantCultureIgnoreCase)
						|| data.DataSource.ConnectionProperties.DataProvider.Equals("POSTGRESQL", StringComparison.InvariantCultureIgnoreCase))
					{
						oldQuery = res.GetString("customQuery.Text");
					}
					break;
			}

			// A query still equal to the resource default for that tab (for example the "Select *
			// from " seed) is treated as empty, so the designer starts blank. The comparison
			// ignores case and surrounding spaces.
			if(string.Equals(data.DataSet.Query.CommandText.ToString().Trim(), oldQuery.Trim(), StringComparison.CurrentCultureIgnoreCase))
				data.DataSet.Query.CommandText = (ExpressionInfo)string.Empty;
		}

		/// <summary>
		/// Prefers the IServiceContainer of the designer host behind the chart's or report's site.
		/// The report's site may be missing, for example in the wizard, which then yields
		/// _serviceProvider. The dataSource parameter does not affect the result.
		/// </summary>
		private IServiceProvider GetServiceProvider(DataSource dataSource)
		{
			IDesignerHost designerHost = null;
			if (_chartControl != null)
			{
				designerHost = ((System.ComponentModel.IComponent)_chartControl).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}
			else if (_sectionReport != null)
			{
				designerHost = ((System.ComponentModel.IComponent)_sectionReport).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}

			// A host without a site or designer service yields the wizard's provider, else null.
			// Callers pass that on to the credentials and schema services.
			if (designerHost == null)
			{
				return _serviceProvider;
			}

			// The as cast returns null when the host offers no IServiceContainer.
			return designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
		}

		private Credentials GetCredentials(DataSource ds)
		{
			// The dialog is passed as the fourth argument, alongside the provider from
			// GetServiceProvider and the data source.
			return DdrDesigner.Designers.DataSet.SmartPanel.CredentialsResolver.GetCredentials(GetServiceProvider(ds), ds, this, false);
		}

		/// <summary>
		/// Maps the selected tab to a designer provider name: OLE DB becomes "OLEDB", SQLServer
		/// becomes "SQL", and the custom tab uses the provider's invariant name. Any other tab
		/// throws NotSupportedException.
		/// </summary>
		private VqdSettings CreateVqdSettings()
		{
			VqdSettings data;
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.OleDB:
					data = CreateVqdSettings("OLEDB", oleConnection.Text, oleQuery.Text);
					break;
				case (int)DataSourceType.SQLServer:
					data = CreateVqdSettings("SQL", sqlConnection.Text, sqlQuery.Text);
					break;
				case (int)DataSourceType.Custom:
					// This is null when no provider's display name matches the dropdown text, and
					// then the inner switch throws.
					string custConName = _customProviders
						?.Where(a => a.HumanReadableName == customProvidersDropdownList.Text)
						.Select(a => a.InvariantName)
						.FirstOrDefault();
					// Only these invariant names map to a designer provider. Any other custom
					// provider throws NotSupportedException, which the callers report as a
					// validation error.
					switch (custConName)
					{
						case "EXCEL":
							data = CreateVqdSettings("EXCEL", customConnection.Text, customQuery.Text);
							break;
						case "SQLITE":
							data = CreateVqdSettings("SQLITE", customConnection.Text, customQuery.Text);
							break;
						case "ORACLE":
							data = CreateVqdSettings("ORACLE", customConnection.Text, customQuery.Text);
							break;
						case "MYSQL":
							data = CreateVqdSettings("MYSQL", customConnection.Text, customQuery.Text);
							break;
						case "POSTGRESQL":
							data = CreateVqdSettings("POSTGRESQL", customConnection.Text, customQuery.Text);
							break;
						default:
							throw new NotSupportedException();
					}
					break;
				default:
					throw new NotSupportedException();
			}

			return data;
		}

		/// <summary>
		/// Builds a one-source, one-query pair from raw box text. Nothing is trimmed here. For name
		/// "SQL", the source is named "SQL DataSource" and its DataProvider is "SQL".
		/// </summary>
		private VqdSettings CreateVqdSettings(string name, string connectionString, string query)
		{
			var cb = new ConnectionStringBuilder2(connectionString);
			// The prompt is set only when the connection string definitely has no login data. An
			// unknown result leaves it null, so no credential prompt is forced.
			string prompt = cb.HasLoginInformation(name) == HasLoginResult.False ? CommonSmartPanel.DefaultCredentialsPrompt : null;
			var dataSource = new DataSource()
			{
				Name = name + " DataSource",
				ConnectionProperties = new ConnectionProperties() { DataProvider = name, ConnectString = (ExpressionInfo)connectionString, Prompt = prompt }
			};
			// The query text is cast to an ExpressionInfo as typed. PrepareQuery decides
			// afterwards whether it counts as the default query.
			var cc = new Query() { CommandText = (ExpressionInfo)query };
			var dataSet = new DataSet() { Query = cc };
			var data = new VqdSettings() { DataSource = dataSource, DataSet = dataSet };
			return data;
		}

		/// <summary>
		/// Values are tab indexes: they must match the order pages are added to tabControl in the
		/// constructor (OleDB 0 through Custom 7). Reordering either breaks every SelectedIndex
		/// switch in this dialog.
		/// </summary>
		private enum DataSourceType
		{
			OleDB			= 0,
			Odbc			= 1,
			SQLServer		= 2,
			XMLDatasource	= 3,
			Csv				= 4,
			Json			= 5,
			Unbound			= 6,
			Custom			= 7,
		}

		/// <summary>
		/// A struct holding two references. Copies passed between CreateVqdSettings, PrepareQuery
		/// and the designer code therefore share the same DataSource and DataSet objects.
		/// </summary>
		private struct VqdSettings
		{
			public DataSource DataSource;
			public IDataSet DataSet;
		}
	}
}
