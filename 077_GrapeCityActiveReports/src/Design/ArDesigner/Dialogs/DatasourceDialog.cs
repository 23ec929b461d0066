/*
 * A modal WinForms dialog for choosing and editing a data source across eight tabs (OLE DB, ODBC,
 * SQL Server, XML, CSV, JSON, unbound and custom provider), keeping a working copy in a private
 * field. Callers assign DataSource, which copies the given object and fills the matching tab; on
 * OK, btnOk_Click turns the selected tab's controls back into a data source object or null, and
 * callers read it back through DataSource. Each tab's index equals its DataSourceType value, so
 * the switches across the class depend on tabs staying in enum order. On the SQL Server, OLE DB
 * and custom tabs, a button opens a query designer: settings are built from the current fields,
 * credentials are resolved through the host's services, the schema is checked, and the chosen
 * query is written back into the tab's query box. One public constructor binds the dialog to a
 * section report and the other to a chart control, and the query-designer path uses whichever one
 * is set.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Threading.Tasks;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    using TextBox = System.Windows.Forms.TextBox;
    using RichTextBox = System.Windows.Forms.RichTextBox;
    using Label = System.Windows.Forms.Label;
    using CheckBox = System.Windows.Forms.CheckBox;
	internal class DatasourceDialog : Form
	{
		/// <summary>
		/// When true, schema checks for the query designer run on the calling thread instead of
		/// being awaited on a background task.
		/// </summary>
		private readonly bool _codeBased;
		/// <summary>
		/// Set only by the section-report constructor; together with _chartControl it chooses the
		/// parameter binder and the designer host used by the query designer.
		/// </summary>
		private SectionReport _sectionReport;
		private ChartControl _chartControl;

		/// <summary>
		/// Values double as tab indexes and tab image indexes, because the private constructor adds
		/// pages in this order. Custom has no image of its own, since only seven images are added.
		/// </summary>
		private enum DataSourceType
		{
			OleDB,
			Odbc,
			SQLServer,
			XMLDatasource,
			Csv,
			Json,
			Unbound,
			Custom
		}


		/// <summary>
		/// Runs once before the type is first used, calling EmbeddedResourceManager.InjectTo for
		/// Resources and CommonSmartPanel before any instance builds its UI.
		/// </summary>
		static DatasourceDialog()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources), typeof(CommonSmartPanel));
		}

		/// <summary>
		/// Chart-bound variant: the CSV and JSON editors resolve files through the supplied
		/// locator, and a null chart throws ArgumentNullException.
		/// </summary>
		public DatasourceDialog(ChartControl chartControl, ResourceLocator locator, IUIService uiService, bool codeBased, CredentialsService credentialsService)
			: this()
		{
			_credentialsService = credentialsService;
			_chartControl = chartControl ?? throw new ArgumentNullException(nameof(chartControl));
			csvEditor.ResourceLocator = locator;
			jsonEditor.ResourceLocator = locator;
			_uiService = uiService;
			_codeBased = codeBased;
		}
		/// <summary>
		/// Section-report variant: the CSV and JSON editors use the report's own ResourceLocator,
		/// and a null report throws ArgumentNullException.
		/// </summary>
		public DatasourceDialog(SectionReport sectionReport, IUIService uiService, bool codeBased, CredentialsService credentialsService)
			: this()
		{
			_credentialsService = credentialsService;
			_sectionReport = sectionReport ?? throw new ArgumentNullException(nameof(sectionReport));
			csvEditor.ResourceLocator = _sectionReport.ResourceLocator;
			jsonEditor.ResourceLocator = _sectionReport.ResourceLocator;
			_uiService = uiService;
			_codeBased = codeBased;
		}

		/// <summary>
		/// Builds the UI shared by both public constructors. IntegrateQueryDesigner runs before
		/// LocalizeComponent, and before _customProviders is assigned further down, so its handlers
		/// must tolerate a null provider list.
		/// </summary>
		DatasourceDialog()
		{
			InitializeComponent();
			IntegrateQueryDesigner();
			LocalizeComponent();
			Icon = CommonResources.DataSource;
			rtbUnbound.Rtf = CommonResources.UnboundDataSource;

			var tabControlImageList = new ImageList();
			tabControlImageList.Images.Add(Images.CmdOleDbTab);
			tabControlImageList.Images.Add(Images.CmdOdbcTab);
			tabControlImageList.Images.Add(Images.CmdSqlTab);
			tabControlImageList.Images.Add(Images.CmdXmlTab);
			tabControlImageList.Images.Add(Images.CmdCsvTab);
			tabControlImageList.Images.Add(Images.CmdJsonTab);
			tabControlImageList.Images.Add(Images.CmdUnboundTab);
			tabControl.ImageList = tabControlImageList;

			// Pages are added in DataSourceType order so that tabControl.SelectedIndex can be cast
			// straight to the enum everywhere else; the custom page goes last and gets no
			// ImageIndex.
			oleDBPage.ImageIndex = (int)DataSourceType.OleDB;
			tabControl.TabPages.Add(oleDBPage);
			odbcPage.ImageIndex = (int)DataSourceType.Odbc;
			tabControl.TabPages.Add(odbcPage);
			sqlPage.ImageIndex = (int)DataSourceType.SQLServer;
			tabControl.TabPages.Add(sqlPage);
			xmlPage.ImageIndex = (int)DataSourceType.XMLDatasource;
			tabControl.TabPages.Add(xmlPage);
			csvPage.ImageIndex = (int)DataSourceType.Csv;
			tabControl.TabPages.Add(csvPage);
			jsonPage.ImageIndex = (int)DataSourceType.Json;
			tabControl.TabPages.Add(jsonPage);
			unboundPage.ImageIndex = (int)DataSourceType.Unbound;
			tabControl.TabPages.Add(unboundPage);
			tabControl.TabPages.Add(customPage);
			tabControl.SelectedTab = oleDBPage;

			// The Where query stays lazy and is enumerated again at each use; dropdown items are
			// added in the same enumeration order, so a dropdown index also indexes
			// _customProviders.ToArray().
			_customProviders = GlobalServices.Instance.EnsureConfigurationManager().DataProviders.Where(a => a.IsCustom);
			var providers = _customProviders.Select(a => a.HumanReadableName).ToArray();
			if (providers.Length == 0)
			{
				// With no custom providers the page stays in the tab strip but its controls are
				// disabled, and the dropdown remains empty.
				customPage.Enabled = false;
			}
			else
			{
				customPage.Enabled = true;
				customProvidersDropdownList.Items.AddRange(providers);
				// Selecting the first item raises SelectedIndexChanged, which runs
				// CustomProvidersDropdownList_SelectedIndexChanged and the query-designer
				// enablement handler hooked up in IntegrateQueryDesigner.
				customProvidersDropdownList.SelectedIndex = 0;
			}

			// The short-circuit on Length keeps FirstOrDefault from being read when no provider
			// exists; otherwise the first provider decides, matching the item just selected.
			customPromptRequired.Enabled = providers.Length != 0 &&
										   IsCredentialsSaveAllowedForProvider(_customProviders.FirstOrDefault().InvariantName);

			// Connection boxes are resized to the current DPI after layout; the other controls
			// rely on AutoScaleMode.Dpi set during InitializeComponent.
			oleConnection.Size = oleConnection.Size.ScaleToCurrentDpi();
			odbcConnection.Size = odbcConnection.Size.ScaleToCurrentDpi();
			sqlConnection.Size = sqlConnection.Size.ScaleToCurrentDpi();
			customConnection.Size = customConnection.Size.ScaleToCurrentDpi();
		}

		/// <summary>
		/// Replaces resource-applied captions with strings from the Resources class, so label text
		/// follows the current UI culture.
		/// </summary>
		void LocalizeComponent()
		{
			Text = Resources.DatasourceDialog_Text;
			btnCancel.Text = Resources.DatasourceDialog_bnCancelText;
			btnOk.Text = Resources.DatasourceDialog_bnOkText;
			odbcConnectionLabel.Text = Resources.DatasourceDialog_odbcConnectionLabelText;
			odbcTimeoutLabel.Text = Resources.DatasourceDialog_odbcTimeoutLabelText;
			odbcQueryLabel.Text = Resources.DatasourceDialog_odbcQueryLabelText;
			oleConnectionLabel.Text = Resources.DatasourceDialog_oleConnectionLabelText;
			oleTimeoutLabel.Text = Resources.DatasourceDialog_oleTimeoutLabelText;
			oleQueryLabel.Text = Resources.DatasourceDialog_oleQueryLabelText;
			btnOleBuildConnection.Text = Resources.DatasourceDialog_btnOleBuildConnectionText;
			sqlTimeoutLabel.Text = Resources.DatasourceDialog_sqlTimeoutLabelText;
			sqlConnectionLabel.Text = Resources.DatasourceDialog_sqlConnectionLabelText;
			sqlQueryLabel.Text = Resources.DatasourceDialog_sqlQueryLabelText;
			btnSqlBuildConnection.Text = Resources.DatasourceDialog_btnSqlBuildConnectionText;
			customConnectionLabel.Text = Resources.DatasourceDialog_customConnectionLabelText;
			customTimeoutLabel.Text = Resources.DatasourceDialog_customTimeoutLabelText;
			customQueryLabel.Text = Resources.DatasourceDialog_customQueryLabelText;
			customProvidersLabel.Text = Resources.DatasourceDialog_customProvidersText;
			xmlRecordsetLabel.Text = Resources.DatasourceDialog_xmlRecordsetLabelText;
			xmlFileLabel.Text = Resources.DatasourceDialog_xmlFileLabelText;
			unboundPage.Text = Resources.DatasourceDialog_unboundPageText;
			unboundDescription.Text = Resources.DatasourceDialog_unboundDescriptionText;
			customPage.Text = Resources.DatasourceDialog_customPageText;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Working copy handed back to callers; null means no data source, which the OK handler
		/// also produces for empty tabs and for the unbound tab.
		/// </summary>
		private object dataSource;
		/// <summary>
		/// Enumerates configured data providers flagged IsCustom; entries are looked up by
		/// HumanReadableName from the dropdown or by InvariantName from a data source.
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
		private CheckBox olePromptRequired;
		private TextBox oleQuery;
		private Label odbcTimeoutLabel;
		private Label odbcConnectionLabel;
		private Label odbcQueryLabel;
		private NumericUpDown odbcTimeout;
		private TextBox odbcConnection;
		private CheckBox odbcPromptRequired;
		private TextBox odbcQuery;
		private Label sqlTimeoutLabel;
		private Label sqlConnectionLabel;
		private CheckBox sqlPromptRequired;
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
		private CheckBox customPromptRequired;
		private NumericUpDown customTimeout;
		private TextBox customConnection;
		private TextBox customQuery;
		private Label customProvidersLabel;
		private ComboBox customProvidersDropdownList;
		private CustomTabControl tabControl;
		private IUIService _uiService;
		private CredentialsService _credentialsService;
		private System.ComponentModel.Container components;

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-generated layout: sizes and positions come from the form's .resx resources,
		/// each timeout starts at 30, and connection and query text boxes hook OnGotFocus and
		/// OnLostFocus.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasourceDialog));
			mainLayoutPanel = new TableLayoutPanel();
			buttonsPanel = new TableLayoutPanel();
			btnOk = new Button();
			btnCancel = new Button();
			tabControl = new CustomTabControl();
			oleDBPage = new TabPage();
			oleTable = new TableLayoutPanel();
			oleConnection = new TextBox();
			btnOleBuildConnection = new Button();
			oleConnectionLabel = new Label();
			oleTimeoutLabel = new Label();
			olePromptRequired = new CheckBox();
			oleQueryLabel = new Label();
			oleTimeout = new NumericUpDown();
			oleQuery = new System.Windows.Forms.TextBox();
			sqlPage = new TabPage();
			sqlTable = new TableLayoutPanel();
			sqlConnection = new TextBox();
			btnSqlBuildConnection = new Button();
			sqlConnectionLabel = new Label();
			sqlTimeoutLabel = new Label();
			sqlPromptRequired = new CheckBox();
			sqlQueryLabel = new Label();
			sqlTimeout = new NumericUpDown();
			sqlQuery = new System.Windows.Forms.TextBox();
			xmlPage = new TabPage();
			xmlTable = new TableLayoutPanel();
			xmlFileLabel = new Label();
			xmlFileURL = new TextBox();
			btnSelectXMLFile = new Button();
			xmlRecordsetLabel = new Label();
			xmlRecordsetPattern = new TextBox();
			csvPage = new TabPage();
			csvEditor = new CsvDataSourceControl();
			jsonPage = new TabPage();
			jsonEditor = new JsonDataSourceControl();
			customPage = new TabPage();
			customTable = new TableLayoutPanel();
			customProvidersLabel = new Label();
			customPromptRequired = new CheckBox();
			customProvidersDropdownList = new ComboBox();
			customConnectionLabel = new Label();
			customConnection = new TextBox();
			customTimeoutLabel = new Label();
			customTimeout = new NumericUpDown();
			customQueryLabel = new Label();
			customQuery = new System.Windows.Forms.TextBox();
			odbcPage = new TabPage();
			odbcTable = new TableLayoutPanel();
			odbcConnection = new TextBox();
			odbcConnectionLabel = new Label();
			odbcTimeoutLabel = new Label();
			odbcQueryLabel = new Label();
			odbcTimeout = new NumericUpDown();
			odbcPromptRequired = new CheckBox();
			odbcQuery = new System.Windows.Forms.TextBox();
			unboundPage = new TabPage();
			rtbUnbound = new RichTextBox();
			unboundDescription = new TextBox();
			openXmlFileDialog = new System.Windows.Forms.OpenFileDialog();
			mainLayoutPanel.SuspendLayout();
			buttonsPanel.SuspendLayout();
			tabControl.SuspendLayout();
			oleDBPage.SuspendLayout();
			oleTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)oleTimeout).BeginInit();
			sqlPage.SuspendLayout();
			sqlTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)sqlTimeout).BeginInit();
			xmlPage.SuspendLayout();
			xmlTable.SuspendLayout();
			csvPage.SuspendLayout();
			jsonPage.SuspendLayout();
			customPage.SuspendLayout();
			customTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)customTimeout).BeginInit();
			odbcPage.SuspendLayout();
			odbcTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)odbcTimeout).BeginInit();
			unboundPage.SuspendLayout();
			SuspendLayout();
			//
			// mainLayoutPanel
			//
			resources.ApplyResources(mainLayoutPanel, "mainLayoutPanel");
			mainLayoutPanel.Controls.Add(buttonsPanel, 0, 1);
			mainLayoutPanel.Controls.Add(tabControl, 0, 0);
			mainLayoutPanel.Name = "mainLayoutPanel";
			//
			// buttonsPanel
			//
			resources.ApplyResources(buttonsPanel, "buttonsPanel");
			buttonsPanel.BackColor = System.Drawing.SystemColors.Control;
			buttonsPanel.Controls.Add(btnOk, 1, 0);
			buttonsPanel.Controls.Add(btnCancel, 2, 0);
			buttonsPanel.Name = "buttonsPanel";
			//
			// btnOk
			//
			resources.ApplyResources(btnOk, "btnOk");
			btnOk.BackColor = System.Drawing.SystemColors.Control;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Name = "btnOk";
			btnOk.UseVisualStyleBackColor = false;
			btnOk.Click += btnOk_Click;
			//
			// btnCancel
			//
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.BackColor = System.Drawing.SystemColors.Control;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = false;
			//
			// tabControl
			//
			tabControl.AllowDragNDropStart = true;
			resources.ApplyResources(tabControl, "tabControl");
			tabControl.HotTrack = true;
			tabControl.Name = "tabControl";
			tabControl.ReApplyColors = null;
			tabControl.SelectedIndex = 0;
			//
			// oleDBPage
			//
			oleDBPage.Controls.Add(oleTable);
			resources.ApplyResources(oleDBPage, "oleDBPage");
			oleDBPage.Name = "oleDBPage";
			//
			// oleTable
			//
			resources.ApplyResources(oleTable, "oleTable");
			oleTable.SetColumnSpan(olePromptRequired, 5);
			oleTable.Controls.Add(oleConnection, 0, 1);
			oleTable.Controls.Add(btnOleBuildConnection, 4, 1);
			oleTable.Controls.Add(oleConnectionLabel, 0, 0);
			oleTable.Controls.Add(oleTimeoutLabel, 0, 2);
			oleTable.Controls.Add(olePromptRequired, 0, 3);
			oleTable.Controls.Add(oleQueryLabel, 0, 4);
			oleTable.Controls.Add(oleTimeout, 1, 2);
			oleTable.Controls.Add(oleQuery, 0, 5);
			oleTable.Name = "oleTable";
			//
			// oleConnection
			//
			oleTable.SetColumnSpan(oleConnection, 4);
			resources.ApplyResources(oleConnection, "oleConnection");
			oleConnection.Name = "oleConnection";
			oleConnection.GotFocus += OnGotFocus;
			oleConnection.LostFocus += OnLostFocus;
			//
			// btnOleBuildConnection
			//
			resources.ApplyResources(btnOleBuildConnection, "btnOleBuildConnection");
			btnOleBuildConnection.Name = "btnOleBuildConnection";
			btnOleBuildConnection.Click += btnOleBuildConnection_Click;
			//
			// oleConnectionLabel
			//
			resources.ApplyResources(oleConnectionLabel, "oleConnectionLabel");
			oleTable.SetColumnSpan(oleConnectionLabel, 5);
			oleConnectionLabel.Name = "oleConnectionLabel";
			//
			// olePromptRequired
			//
			resources.ApplyResources(olePromptRequired, "olePromptRequired");
			//
			// oleTimeoutLabel
			//
			resources.ApplyResources(oleTimeoutLabel, "oleTimeoutLabel");
			oleTimeoutLabel.Name = "oleTimeoutLabel";
			//
			// oleQueryLabel
			//
			resources.ApplyResources(oleQueryLabel, "oleQueryLabel");
			oleTable.SetColumnSpan(oleQueryLabel, 5);
			oleQueryLabel.Name = "oleQueryLabel";
			//
			// oleTimeout
			//
			resources.ApplyResources(oleTimeout, "oleTimeout");
			oleTimeout.Name = "oleTimeout";
			oleTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
			//
			// oleQuery
			//
			oleTable.SetColumnSpan(oleQuery, 5);
			resources.ApplyResources(oleQuery, "oleQuery");
			oleQuery.Name = "oleQuery";
			oleQuery.GotFocus += OnGotFocus;
			oleQuery.LostFocus += OnLostFocus;
			//
			// sqlPage
			//
			sqlPage.Controls.Add(sqlTable);
			resources.ApplyResources(sqlPage, "sqlPage");
			sqlPage.Name = "sqlPage";
			//
			// sqlTable
			//
			resources.ApplyResources(sqlTable, "sqlTable");
			sqlTable.SetColumnSpan(sqlPromptRequired, 5);
			sqlTable.Controls.Add(sqlConnection, 0, 1);
			sqlTable.Controls.Add(btnSqlBuildConnection, 4, 1);
			sqlTable.Controls.Add(sqlConnectionLabel, 0, 0);
			sqlTable.Controls.Add(sqlTimeoutLabel, 0, 2);
			sqlTable.Controls.Add(sqlPromptRequired, 0, 3);
			sqlTable.Controls.Add(sqlQueryLabel, 0, 4);
			sqlTable.Controls.Add(sqlTimeout, 1, 2);
			sqlTable.Controls.Add(sqlQuery, 0, 5);
			sqlTable.Name = "sqlTable";
			//
			// sqlPromptRequired
			//
			resources.ApplyResources(sqlPromptRequired, "sqlPromptRequired");
			//
			// sqlConnection
			//
			resources.ApplyResources(sqlConnection, "sqlConnection");
			sqlTable.SetColumnSpan(sqlConnection, 4);
			sqlConnection.Name = "sqlConnection";
			sqlConnection.GotFocus += OnGotFocus;
			sqlConnection.LostFocus += OnLostFocus;
			//
			// btnSqlBuildConnection
			//
			resources.ApplyResources(btnSqlBuildConnection, "btnSqlBuildConnection");
			btnSqlBuildConnection.Name = "btnSqlBuildConnection";
			btnSqlBuildConnection.Click += btnSqlBuildConnection_Click;
			//
			// sqlConnectionLabel
			//
			resources.ApplyResources(sqlConnectionLabel, "sqlConnectionLabel");
			sqlTable.SetColumnSpan(sqlConnectionLabel, 5);
			sqlConnectionLabel.Name = "sqlConnectionLabel";
			//
			// sqlTimeoutLabel
			//
			resources.ApplyResources(sqlTimeoutLabel, "sqlTimeoutLabel");
			sqlTimeoutLabel.Name = "sqlTimeoutLabel";
			//
			// sqlQueryLabel
			//
			resources.ApplyResources(sqlQueryLabel, "sqlQueryLabel");
			sqlTable.SetColumnSpan(sqlQueryLabel, 5);
			sqlQueryLabel.Name = "sqlQueryLabel";
			//
			// sqlTimeout
			//
			resources.ApplyResources(sqlTimeout, "sqlTimeout");
			sqlTimeout.Name = "sqlTimeout";
			sqlTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
			//
			// sqlQuery
			//
			resources.ApplyResources(sqlQuery, "sqlQuery");
			sqlTable.SetColumnSpan(sqlQuery, 5);
			sqlQuery.Name = "sqlQuery";
			sqlQuery.GotFocus += OnGotFocus;
			sqlQuery.LostFocus += OnLostFocus;
			//
			// xmlPage
			//
			xmlPage.Controls.Add(xmlTable);
			resources.ApplyResources(xmlPage, "xmlPage");
			xmlPage.Name = "xmlPage";
			//
			// xmlTable
			//
			resources.ApplyResources(xmlTable, "xmlTable");
			xmlTable.Controls.Add(xmlFileLabel, 0, 0);
			xmlTable.Controls.Add(xmlFileURL, 0, 1);
			xmlTable.Controls.Add(btnSelectXMLFile, 1, 1);
			xmlTable.Controls.Add(xmlRecordsetLabel, 0, 2);
			xmlTable.Controls.Add(xmlRecordsetPattern, 0, 3);
			xmlTable.Name = "xmlTable";
			//
			// xmlFileLabel
			//
			resources.ApplyResources(xmlFileLabel, "xmlFileLabel");
			xmlTable.SetColumnSpan(xmlFileLabel, 2);
			xmlFileLabel.Name = "xmlFileLabel";
			//
			// xmlFileURL
			//
			resources.ApplyResources(xmlFileURL, "xmlFileURL");
			xmlFileURL.Name = "xmlFileURL";
			//
			// btnSelectXMLFile
			//
			resources.ApplyResources(btnSelectXMLFile, "btnSelectXMLFile");
			btnSelectXMLFile.Name = "btnSelectXMLFile";
			btnSelectXMLFile.AutoSize = true;
			btnSelectXMLFile.Click += btnSelectXMLFile_Click;
			//
			// xmlRecordsetLabel
			//
			resources.ApplyResources(xmlRecordsetLabel, "xmlRecordsetLabel");
			xmlTable.SetColumnSpan(xmlRecordsetLabel, 2);
			xmlRecordsetLabel.Name = "xmlRecordsetLabel";
			//
			// xmlRecordsetPattern
			//
			resources.ApplyResources(xmlRecordsetPattern, "xmlRecordsetPattern");
			xmlTable.SetColumnSpan(xmlRecordsetPattern, 2);
			xmlRecordsetPattern.Name = "xmlRecordsetPattern";
			//
			// csvPage
			//
			csvPage.Controls.Add(csvEditor);
			resources.ApplyResources(csvPage, "csvPage");
			csvPage.Name = "csvPage";
			//
			// csvEditor
			//
			csvEditor.ConnectionString = "";
			resources.ApplyResources(csvEditor, "csvEditor");
			csvEditor.Name = "csvEditor";
			//
			// jsonPage
			//
			jsonPage.Controls.Add(jsonEditor);
			resources.ApplyResources(jsonPage, "jsonPage");
			jsonPage.Name = "jsonPage";
			//
			// jsonEditor
			//
			jsonEditor.ConnectionString = null;
			resources.ApplyResources(jsonEditor, "jsonEditor");
			jsonEditor.JsonPath = null;
			jsonEditor.Name = "jsonEditor";
			//
			// customPage
			//
			customPage.Controls.Add(customTable);
			resources.ApplyResources(customPage, "customPage");
			customPage.Name = "customPage";
			//
			// customTable
			//
			resources.ApplyResources(customTable, "customTable");
			customTable.Controls.Add(customProvidersLabel, 0, 0);
			customTable.Controls.Add(customProvidersDropdownList, 1, 0);
			customTable.Controls.Add(customConnectionLabel, 0, 1);
			customTable.Controls.Add(customConnection, 0, 2);
			customTable.Controls.Add(customTimeoutLabel, 0, 3);
			customTable.Controls.Add(customTimeout, 1, 3);
			customTable.Controls.Add(customPromptRequired, 0, 4);
			customTable.Controls.Add(customQueryLabel, 0, 5);
			customTable.Controls.Add(customQuery, 0, 6);
			customTable.Name = "customTable";
			//
			// customPromptRequired
			//
			customTable.SetColumnSpan(customPromptRequired, 5);
			resources.ApplyResources(customPromptRequired, "customPromptRequired");
			//
			// customProvidersLabel
			//
			resources.ApplyResources(customProvidersLabel, "customProvidersLabel");
			customProvidersLabel.Name = "customProvidersLabel";
			//
			// customProvidersDropdownList
			//
			customTable.SetColumnSpan(customProvidersDropdownList, 2);
			resources.ApplyResources(customProvidersDropdownList, "customProvidersDropdownList");
			customProvidersDropdownList.DropDownStyle = ComboBoxStyle.DropDownList;
			customProvidersDropdownList.Name = "customProvidersDropdownList";
			customProvidersDropdownList.SelectedIndexChanged += CustomProvidersDropdownList_SelectedIndexChanged;
			//
			// customConnectionLabel
			//
			resources.ApplyResources(customConnectionLabel, "customConnectionLabel");
			customTable.SetColumnSpan(customConnectionLabel, 5);
			customConnectionLabel.Name = "customConnectionLabel";
			//
			// customConnection
			//
			resources.ApplyResources(customConnection, "customConnection");
			customTable.SetColumnSpan(customConnection, 4);
			customConnection.Name = "customConnection";
			customConnection.GotFocus += OnGotFocus;
			customConnection.LostFocus += OnLostFocus;
			//
			// customTimeoutLabel
			//
			resources.ApplyResources(customTimeoutLabel, "customTimeoutLabel");
			customTimeoutLabel.Name = "customTimeoutLabel";
			//
			// customTimeout
			//
			resources.ApplyResources(customTimeout, "customTimeout");
			customTimeout.Name = "customTimeout";
			customTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
			//
			// customQueryLabel
			//
			resources.ApplyResources(customQueryLabel, "customQueryLabel");
			customTable.SetColumnSpan(customQueryLabel, 5);
			customQueryLabel.Name = "customQueryLabel";
			//
			// customQuery
			//
			resources.ApplyResources(customQuery, "customQuery");
			customTable.SetColumnSpan(customQuery, 5);
			customQuery.Name = "customQuery";
			customQuery.GotFocus += OnGotFocus;
			customQuery.LostFocus += OnLostFocus;
			//
			// odbcPage
			//
			odbcPage.Controls.Add(odbcTable);
			resources.ApplyResources(odbcPage, "odbcPage");
			odbcPage.Name = "odbcPage";
			//
			// odbcPromptRequired
			//
			resources.ApplyResources(odbcPromptRequired, "odbcPromptRequired");
			//
			// odbcTable
			//
			resources.ApplyResources(odbcTable, "odbcTable");
			odbcTable.SetColumnSpan(odbcPromptRequired, 5);
			odbcTable.Controls.Add(odbcConnection, 0, 1);
			odbcTable.Controls.Add(odbcConnectionLabel, 0, 0);
			odbcTable.Controls.Add(odbcTimeoutLabel, 0, 2);
			odbcTable.Controls.Add(odbcTimeout, 1, 2);
			odbcTable.Controls.Add(odbcPromptRequired, 0, 3);
			odbcTable.Controls.Add(odbcQuery, 0, 5);
			odbcTable.Controls.Add(odbcQueryLabel, 0, 4);
			odbcTable.Name = "odbcTable";
			odbcTable.SetColumnSpan(odbcConnection, 4);
			//
			// odbcConnection
			//
			resources.ApplyResources(odbcConnection, "odbcConnection");
			odbcConnection.Name = "odbcConnection";
			odbcConnection.GotFocus += OnGotFocus;
			odbcConnection.LostFocus += OnLostFocus;
			//
			// odbcConnectionLabel
			//
			resources.ApplyResources(odbcConnectionLabel, "odbcConnectionLabel");
			odbcTable.SetColumnSpan(odbcConnectionLabel, 5);
			odbcConnectionLabel.Name = "odbcConnectionLabel";
			//
			// odbcTimeoutLabel
			//
			resources.ApplyResources(odbcTimeoutLabel, "odbcTimeoutLabel");
			odbcTimeoutLabel.Name = "odbcTimeoutLabel";
			//
			// odbcQueryLabel
			//
			resources.ApplyResources(odbcQueryLabel, "odbcQueryLabel");
			odbcTable.SetColumnSpan(odbcQueryLabel, 5);
			odbcQueryLabel.Name = "odbcQueryLabel";
			//
			// odbcTimeout
			//
			resources.ApplyResources(odbcTimeout, "odbcTimeout");
			odbcTimeout.Name = "odbcTimeout";
			odbcTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
			//
			// odbcQuery
			//
			resources.ApplyResources(odbcQuery, "odbcQuery");
			odbcTable.SetColumnSpan(odbcQuery, 5);
			odbcQuery.Name = "odbcQuery";
			odbcQuery.GotFocus += OnGotFocus;
			odbcQuery.LostFocus += OnLostFocus;
			//
			// unboundPage
			//
			unboundPage.Controls.Add(rtbUnbound);
			resources.ApplyResources(unboundPage, "unboundPage");
			unboundPage.Name = "unboundPage";
			//
			// rtbUnbound
			//
			resources.ApplyResources(rtbUnbound, "rtbUnbound");
			rtbUnbound.Name = "rtbUnbound";
			rtbUnbound.ReadOnly = true;
			//
			// unboundDescription
			//
			unboundDescription.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(unboundDescription, "unboundDescription");
			unboundDescription.Name = "unboundDescription";
			//
			// openXmlFileDialog
			//
			openXmlFileDialog.DefaultExt = "xml";
			resources.ApplyResources(openXmlFileDialog, "openXmlFileDialog");
			//
			// DatasourceDialog
			//
			AcceptButton = btnOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = btnCancel;
			Controls.Add(mainLayoutPanel);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DatasourceDialog";
			ShowInTaskbar = false;
			mainLayoutPanel.ResumeLayout(false);
			mainLayoutPanel.PerformLayout();
			buttonsPanel.ResumeLayout(false);
			buttonsPanel.PerformLayout();
			tabControl.ResumeLayout(false);
			oleDBPage.ResumeLayout(false);
			oleTable.ResumeLayout(false);
			oleTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)oleTimeout).EndInit();
			sqlPage.ResumeLayout(false);
			sqlTable.ResumeLayout(false);
			sqlTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)sqlTimeout).EndInit();
			xmlPage.ResumeLayout(false);
			xmlPage.PerformLayout();
			xmlTable.ResumeLayout(false);
			xmlTable.PerformLayout();
			csvPage.ResumeLayout(false);
			jsonPage.ResumeLayout(false);
			customPage.ResumeLayout(false);
			customTable.ResumeLayout(false);
			customTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)customTimeout).EndInit();
			odbcPage.ResumeLayout(false);
			odbcTable.ResumeLayout(false);
			odbcTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)odbcTimeout).EndInit();
			unboundPage.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Enables the custom credentials prompt check box only for providers that
		/// IsCredentialsSaveAllowedForProvider accepts, and unchecks it otherwise so a disabled box
		/// never stays checked.
		/// </summary>
		private void CustomProvidersDropdownList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The null guard covers calls made before InitializeComponent has created these
			// controls.
			if (customProvidersDropdownList == null ||
				customPromptRequired == null)
			{
				return;
			}

			// Looks the provider up by its display name; the invariant name is checked for blank
			// before use.
			var invariantName = _customProviders.FirstOrDefault(f => f.HumanReadableName == customProvidersDropdownList.SelectedItem)
				.InvariantName;

			if (string.IsNullOrWhiteSpace(invariantName))
			{
				return;
			}

			var isAllowed = IsCredentialsSaveAllowedForProvider(invariantName);

			customPromptRequired.Enabled = isAllowed;

			if (!isAllowed)
			{
				customPromptRequired.Checked = false;
			}
		}

		/// <summary>
		/// Resets the SQL Server, OLE DB and XML fields and drops the working copy; ODBC, custom,
		/// CSV, JSON fields and the timeouts keep their values.
		/// </summary>
		internal void Clear()
		{
			sqlConnection.Text = string.Empty;
			sqlQuery.Text = @"Select * from ";
			oleConnection.Text = string.Empty;
			oleQuery.Text = @"Select * from ";
			xmlFileURL.Text = string.Empty;
			xmlRecordsetPattern.Text = string.Empty;
			dataSource = null;
		}

		/// <summary>
		/// Opens the connection-string builder owned by this window, starting from an empty string,
		/// and copies the result into the OLE DB box only when the builder reports success.
		/// </summary>
		private void btnOleBuildConnection_Click(object sender, EventArgs e)
		{
			var originalString = string.Empty;
			if (ConnectionStringEditors.BuildConnectionString(Handle, ref originalString))
			{
				// On the OLE DB tab, when the provider matches one of the two provider names
				// checked below, a Password key is renamed. Example: "Provider=…;Password=abc"
				// becomes "Provider=…;Jet OLEDB:Database Password=abc"; with no password the
				// string is left as built.
				if (tabControl.SelectedIndex == 0)
				{
					var connectionStringBuilder = new System.Data.OleDb.OleDbConnectionStringBuilder(originalString);
					if (connectionStringBuilder.Provider.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0
						|| connectionStringBuilder.Provider.IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
					{
						var currentPassword = connectionStringBuilder["Password"] as string;
						if (!string.IsNullOrEmpty(currentPassword))
						{
							connectionStringBuilder.Remove("Password");
							connectionStringBuilder["Jet OLEDB:Database Password"] = currentPassword;
							originalString = connectionStringBuilder.ToString();
						}
					}
				}
				oleConnection.Text = originalString;
			}
		}

		/// <summary>
		/// Runs the same builder, then rewrites the result through ConnectionStringParser using its
		/// SqlDbKeywords set before filling the SQL Server box.
		/// </summary>
		private void btnSqlBuildConnection_Click(object sender, EventArgs e)
		{
			var originalString = string.Empty;
			if (ConnectionStringEditors.BuildConnectionString(Handle, ref originalString))
			{
				var connectionStringBuilder = new ConnectionStringParser(originalString);
				sqlConnection.Text = connectionStringBuilder.ToStringUsing(connectionStringBuilder.SqlDbKeywords);
			}
		}

		/// <summary>
		/// Runs before the dialog closes with DialogResult.OK (set on btnOk). Each case reads only
		/// the selected tab: blank input yields null, a working copy of the same type is updated in
		/// place, and any other type is replaced by a new object.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.OleDB:
					// Both connection and query must be blank after trimming for the result to be
					// null; one non-blank field is enough to build a source.
					if (oleConnection.Text.Trim().Length == 0 && oleQuery.Text.Trim().Length == 0)
					{
						dataSource = null;
					}
					else
					{
						if (dataSource is OleDBDataSource)
						{
							var oleSource = dataSource as OleDBDataSource;
							oleSource.ConnectionString = oleConnection.Text.Trim();
							oleSource.SQL = oleQuery.Text.Trim();
							oleSource.CommandTimeout = (int)oleTimeout.Value;
							oleSource.CredentialsMode = olePromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials;
						}
						else
						{
							dataSource = new OleDBDataSource()
							{
								ConnectionString = oleConnection.Text.Trim(),
								SQL = oleQuery.Text.Trim(),
								CommandTimeout = (int)oleTimeout.Value,
								CredentialsMode = olePromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials
							};
						}
					}
					break;
				case (int)DataSourceType.Odbc:
					if (odbcConnection.Text.Trim().Length == 0 && odbcQuery.Text.Trim().Length == 0)
					{
						dataSource = null;
					}
					else
					{
						if (dataSource is OdbcDataSource)
						{
							var odbcDataSource = dataSource as OdbcDataSource;
							odbcDataSource.ConnectionString = odbcConnection.Text.Trim();
							odbcDataSource.SQL = odbcQuery.Text.Trim();
							odbcDataSource.CommandTimeout = (int)odbcTimeout.Value;
							odbcDataSource.CredentialsMode = odbcPromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials;
						}
						else
						{
							dataSource = new OdbcDataSource()
							{
								ConnectionString = odbcConnection.Text.Trim(),
								SQL = odbcQuery.Text.Trim(),
								CommandTimeout = (int)odbcTimeout.Value,
								CredentialsMode = odbcPromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials
							};
						}
					}
					break;
				// The provider comes from the dropdown index into the array of _customProviders,
				// relying on both having the same order.
				case (int)DataSourceType.Custom:
					if (customConnection.Text.Trim().Length == 0 && customQuery.Text.Trim().Length == 0)
					{
						dataSource = null;
					}
					else
					{
						var dps = _customProviders.ToArray();
						var selectedDataProvider = dps[customProvidersDropdownList.SelectedIndex];

						var customSource = dataSource as DbDataSource;
						DbDataSource dbSource;
						// The existing object is reused only when it belongs to the selected
						// provider; switching providers creates a new DbDataSource bound to the
						// new one.
						if (customSource != null && customSource.ProviderName == selectedDataProvider.InvariantName)
						{
							dbSource = customSource;
						}
						else
						{
							dbSource = new DbDataSource(selectedDataProvider);
							dataSource = dbSource;
						}

						dbSource.ConnectionString = customConnection.Text.Trim();
						dbSource.SQL = customQuery.Text.Trim();
						dbSource.CommandTimeout = (int) customTimeout.Value;
						// The prompt mode is saved only when the box is checked and the provider
						// allows it, so a checked box for the "EXCEL" or "SQLITE" names still
						// saves NoCredentials.
						dbSource.CredentialsMode = customPromptRequired.Checked &&
					                               IsCredentialsSaveAllowedForProvider(selectedDataProvider.InvariantName)
							? CredentialsMode.PromptForCredentials
							: CredentialsMode.NoCredentials;
					}
					break;
				case (int)DataSourceType.SQLServer:
					if (sqlConnection.Text.Trim().Length == 0 && sqlQuery.Text.Trim().Length == 0)
					{
						dataSource = null;
					}
					else
					{
						if (dataSource is SqlDBDataSource)
						{
							var sqlDataSource = dataSource as SqlDBDataSource;
							sqlDataSource.ConnectionString = sqlConnection.Text.Trim();
							sqlDataSource.SQL = sqlQuery.Text.Trim();
							sqlDataSource.CommandTimeout = (int)sqlTimeout.Value;
							sqlDataSource.CredentialsMode = sqlPromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials;
						}
						else
						{
							dataSource = new SqlDBDataSource()
							{
								ConnectionString = sqlConnection.Text.Trim(),
								SQL = sqlQuery.Text.Trim(),
								CommandTimeout = (int)sqlTimeout.Value,
								CredentialsMode = sqlPromptRequired.Checked
								? CredentialsMode.PromptForCredentials
								: CredentialsMode.NoCredentials
							};
						}
					}
					break;
				case (int)DataSourceType.XMLDatasource:
					if (xmlFileURL.Text.Trim().Length == 0 && xmlRecordsetPattern.Text.Trim().Length == 0)
					{
						dataSource = null;
					}
					else
					{
						if (dataSource is XMLDataSource)
						{
							var xmlSource = dataSource as XMLDataSource;
							xmlSource.FileURL = xmlFileURL.Text.Trim();
							xmlSource.RecordsetPattern = xmlRecordsetPattern.Text.Trim();
						}
						else
						{
							dataSource = new XMLDataSource()
							{
								FileURL = xmlFileURL.Text.Trim(),
								RecordsetPattern = xmlRecordsetPattern.Text.Trim()
							};
						}
					}
					break;

				// Unlike the other cases this one has no blank test: the JSON tab always yields a
				// JsonDataSource, reused if already of that type.
				case (int)DataSourceType.Json:
					{
						// The assignment inside the cast stores the new object in dataSource and
						// also returns it, so json and dataSource refer to the same instance.
						var json = dataSource as JsonDataSource ?? (JsonDataSource)(dataSource = new JsonDataSource());
						json.ConnectionString = jsonEditor.ConnectionString;
						json.JsonPath = jsonEditor.JsonPath;
					}
					break;

				case (int)DataSourceType.Csv:
					// A blank or whitespace CSV connection string means no data source; anything
					// else is passed through untrimmed.
					if (string.IsNullOrWhiteSpace(csvEditor.ConnectionString))
					{
						dataSource = null;
					}
					else
					{
						var csv = dataSource as CsvDataSource ?? (CsvDataSource)(dataSource = new CsvDataSource());
						csv.ConnectionString = csvEditor.ConnectionString;
					}
					break;

				case (int)DataSourceType.Unbound:
					dataSource = null;
					break;
			}
		}

		/// <summary>
		/// True for any non-blank invariant name except "EXCEL" and "SQLITE", compared
		/// case-insensitively. For example "sqlite" gives false, "ORACLE" gives true, and null or
		/// "" give false.
		/// </summary>
		private bool IsCredentialsSaveAllowedForProvider(string providerInvariantName)
		{
			//Excel & SQLite are excuse from prompting for credentails
			return !string.IsNullOrWhiteSpace(providerInvariantName) &&
			       !providerInvariantName.Equals("EXCEL", StringComparison.InvariantCultureIgnoreCase) &&
			       !providerInvariantName.Equals("SQLITE", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Getter returns the working copy. The setter copies the given object into a new instance,
		/// fills the matching tab and selects it, so edits made in the dialog never reach the
		/// caller's object unless it reads DataSource back. A null value leaves the dialog
		/// unchanged.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				// The branches run in order, so a value that matches more than one type takes the
				// first branch it matches.
				if (value != null)
				{
					if (value is OleDBDataSource)
					{
						var oleSource = value as OleDBDataSource;
						dataSource = new OleDBDataSource(oleSource.ConnectionString, oleSource.SQL, oleSource.CommandTimeout)
						{
							CredentialsMode = oleSource.CredentialsMode
						};
						oleConnection.Text = oleSource.ConnectionString;
						oleQuery.Text = oleSource.SQL;
						tabControl.SelectedIndex = (int)DataSourceType.OleDB;
						oleTimeout.Value = oleSource.CommandTimeout;
						olePromptRequired.Checked = oleSource.CredentialsMode ==
											  CredentialsMode.PromptForCredentials;
					}
					else if (value is OdbcDataSource)
					{
						var odbcSource = value as OdbcDataSource;
						dataSource = new OdbcDataSource(odbcSource.ConnectionString, odbcSource.SQL, odbcSource.CommandTimeout)
						{
							CredentialsMode = odbcSource.CredentialsMode
						};
						odbcConnection.Text = odbcSource.ConnectionString;
						odbcQuery.Text = odbcSource.SQL;
						tabControl.SelectedIndex = (int)DataSourceType.Odbc;
						odbcTimeout.Value = odbcSource.CommandTimeout;
						odbcPromptRequired.Checked = odbcSource.CredentialsMode ==
												 CredentialsMode.PromptForCredentials;
					}
					else if (value is SqlDBDataSource)
					{
						var sqlSource = value as SqlDBDataSource;
						dataSource = new SqlDBDataSource(sqlSource.ConnectionString, sqlSource.SQL, sqlSource.CommandTimeout)
						{
							CredentialsMode = sqlSource.CredentialsMode
						};
						sqlConnection.Text = sqlSource.ConnectionString;
						sqlQuery.Text = sqlSource.SQL;
						sqlTimeout.Value = sqlSource.CommandTimeout;
						sqlPromptRequired.Checked = sqlSource.CredentialsMode ==
												CredentialsMode.PromptForCredentials;
						tabControl.SelectedIndex = (int)DataSourceType.SQLServer;
					}
					else if (value is XMLDataSource)
					{
						var xmlSource = value as XMLDataSource;
						dataSource = new XMLDataSource(xmlSource.FileURL, xmlSource.RecordsetPattern);
						xmlFileURL.Text = xmlSource.FileURL;
						xmlRecordsetPattern.Text = xmlSource.RecordsetPattern;
						tabControl.SelectedIndex = (int)DataSourceType.XMLDatasource;
					}
					else if (value is JsonDataSource jsonSource)
					{
						dataSource = new JsonDataSource
						{
							ConnectionString = jsonSource.ConnectionString,
						};
						jsonEditor.ConnectionString = jsonSource.ConnectionString;
						jsonEditor.JsonPath = jsonSource.JsonPath;
						tabControl.SelectedIndex = (int)DataSourceType.Json;
					}
					else if (value is CsvDataSource csvSource)
					{
						dataSource = new CsvDataSource
						{
							ConnectionString = csvSource.ConnectionString,
						};
						csvEditor.ConnectionString = csvSource.ConnectionString;
						tabControl.SelectedIndex = (int)DataSourceType.Csv;
					}
					else if (value is DbDataSource customSource)
					{
						// First throws InvalidOperationException when the source's provider is not
						// among the configured custom providers.
						var provider = _customProviders.First(a => a.InvariantName == customSource.ProviderName);
						dataSource = new DbDataSource(provider)
						{
							ConnectionString = customSource.ConnectionString,
							CommandText = customSource.SQL,
							CommandTimeout = customSource.CommandTimeout
						};
						customConnection.Text = customSource.ConnectionString;
						customQuery.Text = customSource.SQL;
						customTimeout.Value = customSource.CommandTimeout;
						tabControl.SelectedIndex = (int)DataSourceType.Custom;
						// The prompt box is checked only for PromptForCredentials on a provider
						// that allows it.
						customPromptRequired.Checked = customSource.CredentialsMode == CredentialsMode.PromptForCredentials &&
							IsCredentialsSaveAllowedForProvider(customSource.ProviderName);
						// Selects the dropdown entry for the provider, which raises
						// SelectedIndexChanged and re-applies the enabled state of the prompt box.
						var dps = _customProviders.ToArray();
						for (int i = 0; i < dps.Length; i++)
						{
							if (dps[i].InvariantName == provider.InvariantName)
							{
								customProvidersDropdownList.SelectedIndex = i;
							}
						}
					}
					else
					{
						// Any other object type opens on the unbound tab, while the working copy
						// keeps its previous value.
						tabControl.SelectedIndex = (int)DataSourceType.Unbound;
					}
				}
			}
		}

		/// <summary>
		/// Copies the chosen path into the XML file box only when the file dialog is confirmed.
		/// </summary>
		private void btnSelectXMLFile_Click(object sender, EventArgs e)
		{
			if (openXmlFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				xmlFileURL.Text = openXmlFileDialog.FileName;
			}
		}

		/// <summary>
		/// While a hooked connection or query box has focus, pressing Enter no longer triggers OK;
		/// OnLostFocus restores btnOk as the accept button.
		/// </summary>
		void OnGotFocus(object s, EventArgs e)
		{
			AcceptButton = null;
		}

		void OnLostFocus(object s, EventArgs e)
		{
			AcceptButton = btnOk;
		}

		/// <summary>
		/// Adds a query-designer button to the SQL Server, OLE DB and custom tables, each enabled
		/// through an Observable&lt;bool&gt; that follows the connection box and, for the custom
		/// tab, the selected provider.
		/// </summary>
		private void IntegrateQueryDesigner()
		{
			sqlPage.SuspendLayout();
			oleDBPage.SuspendLayout();
			customPage.SuspendLayout();
			SuspendLayout();

			// Enabled whenever the connection box holds any text; the handler runs once
			// immediately so the initial state matches the current text.
			Observable<bool> OleControlsEnabled(TextBox connectionString)
			{
				var enabled = new Observable<bool>(false);
				void ConnectionStringChanged(object s, EventArgs e)
				{
					enabled.Value = !string.IsNullOrEmpty(connectionString.Text);
				}
				connectionString.TextChanged += ConnectionStringChanged;
				ConnectionStringChanged(this, EventArgs.Empty);
				return enabled;
			}

			Observable<bool> NotOleControlsEnabled(TextBox connectionString, ComboBox provider)
			{
				var enabled = new Observable<bool>(false);
				void ConnectionStringChanged(object s, EventArgs e)
				{
					// The null-conditional matters because this handler first runs before
					// _customProviders is assigned in the constructor, when the result is false.
					var info = _customProviders?.FirstOrDefault(f => f.HumanReadableName == provider.Text);
					if (info == null)
					{
						enabled.Value = false;
						return;
					}

					// A custom provider needs QueryDesignerSupported and a non-empty connection
					// string.
					enabled.Value = info.Value.QueryDesignerSupported && !string.IsNullOrEmpty(connectionString.Text);
				}
				connectionString.TextChanged += ConnectionStringChanged;
				provider.SelectedIndexChanged += ConnectionStringChanged;
				ConnectionStringChanged(this, EventArgs.Empty);
				return enabled;
			}

			var sqlEnabled = OleControlsEnabled(sqlConnection);
			var oleEnabled = OleControlsEnabled(oleConnection);
			var customEnabled = NotOleControlsEnabled(customConnection, customProvidersDropdownList);

			sqlTable.Controls.Add(CreateVqdButton("btnVqdSql", sqlEnabled), 2, 2);
			oleTable.Controls.Add(CreateVqdButton("btnVqdOle", oleEnabled), 2, 2);
			customTable.Controls.Add(CreateVqdButton("btnCustOle", customEnabled), 2, 3);


			sqlPage.ResumeLayout(false);
			oleDBPage.ResumeLayout(false);
			customPage.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Each call builds a fresh button from the shared "btnVQD" resources; only Name differs.
		/// Enabled tracks the observable through PropertyChanged, and each click opens the query
		/// designer.
		/// </summary>
		private Button CreateVqdButton(string buttonName, Observable<bool> enabled)
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasourceDialog));
			var btn = new Button();
			resources.ApplyResources(btn, "btnVQD");
			btn.AutoSize = true;
			btn.Dock = DockStyle.Left;
			btn.BackColor = System.Drawing.SystemColors.Control;
			btn.Name = buttonName;
			btn.Text = Resources.DatasourceDialog_btnVQDText;
			btn.Enabled = enabled.Value;
			enabled.PropertyChanged += (sender, e) => btn.Enabled = enabled.Value;
			btn.Click += (sender, e) => OpenQueryDesigner();

			return btn;
		}

		/// <summary>
		/// Open VQD form.
		/// </summary>
		private async void OpenQueryDesigner()
		{
			// Without a report or chart there is no parameter binder or designer host to work
			// with, so nothing happens.
			if (_sectionReport == null && _chartControl == null)
				return;

			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.OleDB:
				case (int)DataSourceType.SQLServer:
					break;
				case (int)DataSourceType.Custom:
					var providerInfo = _customProviders.Where(a => a.HumanReadableName == customProvidersDropdownList.Text).FirstOrDefault();
					// This comparison is exact and case-sensitive; only the "EXCEL" invariant name
					// goes to the separate editor and skips the generic designer.
					if (providerInfo.InvariantName == "EXCEL")
					{
						await OpenExcelQueryEditor(customConnection.Text, customQuery.Text);
						return;
					}
					break;
				// ODBC, XML, CSV, JSON and unbound tabs have no query designer.
				default:
					return;
			}

			// Message boxes and the designer are owned by the active form, falling back to this
			// dialog when none is active.
			var form = Form.ActiveForm ?? this;
			try
			{
				var data = CreateVqdSettings();
				var credentials = GetCredentials(data.ConnectionString, data.Provider, data.DataSet.Name, data.Mode, _credentialsService);
				// Stores the designer's text in the data set as an expression, skipping the
				// assignment when the text is unchanged.
				Action<string> setQuery = query =>
				{
					var expression = ExpressionInfo.FromString(query);
					if (data.DataSet.Query.CommandText == expression)
						return;
					data.DataSet.Query.CommandText = expression;
				};
				// Must run before CreateDataSource and the designer so that a default query text
				// is cleared first and the designer opens empty.
				PrepareQuery(data);

				IQueryParameterBinder parameterBinder = null;
				IReportParametersConverter parametersConverter = null;
				if (_sectionReport != null)
				{
					parameterBinder = new SectionReportParameterBinder(_sectionReport);
					parametersConverter = new SectionReportParametersConverter(_sectionReport);
				}
				else if (_chartControl != null)
				{
					parameterBinder = new QueryParameterSynchronizer();
					parametersConverter = new ChartParametersConverter(_chartControl);
				}

				var ds = CreateDataSource(data);
				var hostBuilder = new QueryDesignerHostBuilder(ds, credentials, new ReportServiceProvider(null), (IParametersConverter)parametersConverter, (IDataSourceService)null);

				Cursor = Cursors.WaitCursor;

				// In code-based mode the schema is fetched on this thread; otherwise it runs on
				// the thread pool and is awaited, keeping the UI responsive.
				var errors = _codeBased
					? GetSchemaValidator.Validate(hostBuilder.ObtainSchema, out _)
					: await Task.Run(() => GetSchemaValidator.Validate(hostBuilder.ObtainSchema, out _));

				Cursor = Cursors.Default;

				// The dialog can be closed during the await, so nothing more is shown once it is
				// hidden or disposed.
				if (!Visible || IsDisposed)
					return;
				if (errors != null)
				{
					MessageBox.Show(form, errors, GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InternalError,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				var host = (IQueryDesignerHostInternal)hostBuilder.Build();
				var queryDialog = new QueryDesignerDialog(host)
				{
					Query = (string)data.DataSet.Query.CommandText,
					Parameters = parametersConverter.InitParams((string)data.DataSet.Query.CommandText, host.Dialect)
				};

				// On OK, parameters found in the new query are synced into the data set before the
				// query itself is stored.
				if (queryDialog.ShowDialog(form, true) == DialogResult.OK)
				{
					var query = queryDialog.Query;
					parameterBinder.EnsureParameters(parametersConverter.InitParams(query, host.Dialect), data.DataSet, host.Dialect);
					setQuery(query);
					// A query that is the expression for an empty string ("=\"\"") is shown as an
					// empty text box.
					if (query == "=\"\"")
						query = string.Empty;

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
			catch (Exception e)
			{
				var message = new ArMessageBox(e.Message, CommonResources.ErrorValidateQuery, CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
				// When the host supplies an IUIService the error box is shown through it;
				// otherwise it is owned by the active form.
				if (_uiService != null)
				{
					_uiService.ShowDialog(message);
				}
				else
				{
					message.ShowDialog(form);
				}
			}
		}

		/// <summary>
		/// Query path for the "EXCEL" provider: the schema is read with default credentials through
		/// ReportDataSourceService, then ExcelQueryDesignerForm edits the command text, and the
		/// result is validated.
		/// </summary>
		private async Task OpenExcelQueryEditor(string connectionString, string commandText)
		{
			var form = Form.ActiveForm ?? this;
			try
			{
				var data = CreateVqdSettings();
				var provider = GetServiceProvider();
				var ds = CreateDataSource(data);
				var schemaProvider = new ReportDataSourceService(provider);
				var schema = (DataSchema) null;

				Cursor = Cursors.WaitCursor;

				// The lambda writes schema through the out parameter, so it is filled after either
				// branch completes and is then passed to the form.
				var errors = _codeBased
					? GetSchemaValidator.Validate(() => schemaProvider.GetSchema(ds, default(Credentials2)), out schema)
					: await Task.Run(() => GetSchemaValidator.Validate(() => schemaProvider.GetSchema(ds, default(Credentials2)), out schema));

				Cursor = Cursors.Default;

				if (!Visible || IsDisposed)
					return;
				if (errors != null)
				{
					MessageBox.Show(form, errors, GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InternalError,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				var vqdForm = new ExcelQueryDesignerForm(schema, provider, commandText) { Text = CommonResources.QueryDesignerTextExcel };

				if (vqdForm.ShowDialog() == DialogResult.OK)
				{
					var value = vqdForm.Query;
					// Invoke runs the update on this control's UI thread; the query box and the
					// data set change only when the expression differs.
					Invoke(new MethodInvoker(() =>
					{
						var expression = ExpressionInfo.FromString(value);
						if (data.DataSet.Query.CommandText != expression)
						{
							customQuery.Text = (string)expression;
							data.DataSet.Query.CommandText = expression;
						}
					}));
					// Validation runs after the text is stored; a failure lands in the catch block
					// and is reported, but the new query text stays in the box.
					schemaProvider.ValidateQuery(ds, data.DataSet.Query, default);
				}
			}
			catch (Exception err)
			{
				var message = new ArMessageBox(err.Message, CommonResources.ErrorValidateQuery, CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
				if (_uiService != null)
				{
					_uiService.ShowDialog(message);
				}
				else
				{
					message.ShowDialog(form);
				}
			}
		}

		/// <summary>
		/// Blanks the data set query when it still equals the resource default for the selected tab
		/// (compared trimmed and case-insensitively), so the designer does not start from
		/// placeholder text.
		/// </summary>
		private void PrepareQuery(VqdSettings vqdSettings)
		{
			var rm = new ResourceManager(typeof(DatasourceDialog));
			var deflt = string.Empty;

			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.Odbc:
					deflt = rm.GetString($"{nameof(odbcQuery)}.Text");
					break;

				case (int)DataSourceType.OleDB:
					deflt = rm.GetString($"{nameof(oleQuery)}.Text");
					break;

				case (int)DataSourceType.SQLServer:
					deflt = rm.GetString($"{nameof(sqlQuery)}.Text");
					break;

				// Only these four custom providers have a default to compare with; for other
				// custom providers deflt stays empty, so only a blank query is cleared.
				case (int)DataSourceType.Custom:
					if (vqdSettings.Provider.Equals("ORACLE", StringComparison.InvariantCultureIgnoreCase)
						|| vqdSettings.Provider.Equals("SQLITE", StringComparison.InvariantCultureIgnoreCase)
						|| vqdSettings.Provider.Equals("MYSQL", StringComparison.InvariantCultureIgnoreCase)
						|| vqdSettings.Provider.Equals("POSTGRESQL", StringComparison.InvariantCultureIgnoreCase))
					{
						deflt = rm.GetString($"{nameof(customQuery)}.Text");
					}
					break;
			}

			if (string.Equals(vqdSettings.DataSet.Query.CommandText.ToString().Trim(),
				deflt.Trim(),
				StringComparison.CurrentCultureIgnoreCase))
			{
				vqdSettings.DataSet.Query.CommandText = string.Empty;
			}
		}

		/// <summary>
		/// Finds the designer host through the site of the chart, or else of the section report,
		/// and returns its IServiceContainer; it returns null when no host is found.
		/// </summary>
		private IServiceProvider GetServiceProvider()
		{
			System.ComponentModel.Design.IDesignerHost designerHost = null;

			if (_chartControl != null)
			{
				designerHost = ((System.ComponentModel.IComponent)_chartControl).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			}
			else if (_sectionReport != null)
			{
				designerHost = ((System.ComponentModel.IComponent)_sectionReport).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			}
			if (designerHost == null)
			{
				return null;
			}

			return designerHost.GetService(typeof(System.ComponentModel.Design.IServiceContainer)) as System.ComponentModel.Design.IServiceContainer;
		}

		/// <summary>
		/// Asks the credentials service on the UI thread, through the invoker, to resolve
		/// credentials for the connection. With no service, or a null result, empty user name and
		/// password are returned.
		/// </summary>
		private Credentials2 GetCredentials(string connectionString, string providerName, string accessName,
		                                      CredentialsMode credentialsMode,
			CredentialsService credentialsService)
		{
			Credentials2? credentials = null;

			var schemaProvider = GetServiceProvider().GetService(typeof(IDataSourceService)) as IDataSourceService;
			new DIContainer(null).GetRequiredService<IUIThreadInvokerFactory>().Create(this).Invoke(() =>
			{
				if (credentialsService != null)
					credentials = credentialsService.ResolveCredentials(
						connectionString,
						providerName,
						credentialsMode,
						this,
						schemaProvider);
			});
			if (credentials == null) return new Credentials2(string.Empty, string.Empty);

			return (Credentials2)credentials;
		}

		/// <summary>
		/// With no DbDataSource working copy the mode defaults to PromptForCredentials; a saved
		/// PromptForCredentials or the enum's default value also map to it, and any other saved
		/// mode maps to NoCredentials.
		/// </summary>
		private CredentialsMode GetCredentialsMode()
		{
			var legacyMode = GetLegacyCredentialsMode();
			if (!legacyMode.HasValue) return CredentialsMode.PromptForCredentials;

			return legacyMode.Value == CredentialsMode.PromptForCredentials || legacyMode.Value == default
				? CredentialsMode.PromptForCredentials
				: CredentialsMode.NoCredentials;
		}

		//Handling controls SQL OLEDB CUSTOM
		private VqdSettings CreateVqdSettings()
		{
			var credentialsMode = GetCredentialsMode();
			switch (tabControl.SelectedIndex)
			{
				case (int)DataSourceType.SQLServer:
					return CreateVqdSettings("SQL", sqlConnection.Text, sqlQuery.Text, credentialsMode);
				case (int)DataSourceType.OleDB:
					return CreateVqdSettings("OLEDB", oleConnection.Text, oleQuery.Text, credentialsMode);

				case (int)DataSourceType.Custom:
					var customProvider = _customProviders?.Where(a => a.HumanReadableName == customProvidersDropdownList.Text)
                        .Select(a => a.InvariantName).FirstOrDefault();
					switch (customProvider)
					{
						case "EXCEL":
							return CreateVqdSettings("EXCEL", customConnection.Text, customQuery.Text, CredentialsMode.NoCredentials);
						case "SQLITE":
							return CreateVqdSettings("SQLITE", customConnection.Text, customQuery.Text, CredentialsMode.NoCredentials);
						case "ORACLE":
							return CreateVqdSettings("ORACLE", customConnection.Text, customQuery.Text, credentialsMode);
						case "MYSQL":
							return CreateVqdSettings("MYSQL", customConnection.Text, customQuery.Text, credentialsMode);
						case "POSTGRESQL":
							return CreateVqdSettings("POSTGRESQL", customConnection.Text, customQuery.Text, credentialsMode);
						default:
							throw new NotSupportedException();
					};
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The mode passed in is kept only when the connection string fails validation for the
		/// provider. Otherwise HasLoginInformation decides: True or Undefined gives NoCredentials,
		/// and False gives PromptForCredentials.
		/// </summary>
		private VqdSettings CreateVqdSettings(string provider, string connectionString, string commandText, CredentialsMode mode = CredentialsMode.NoCredentials)
		{
			var query = new Query
			{
				CommandText = commandText
			};

			if (ConnectionStringValidator.Validate(connectionString, provider))
			{
				var builder = new ConnectionStringParser(connectionString);
				HasLoginResult result = builder.HasLoginInformation(provider);
				mode = result == HasLoginResult.True || result == HasLoginResult.Undefined ? CredentialsMode.NoCredentials : CredentialsMode.PromptForCredentials;
			}

			return new VqdSettings
			{
				ConnectionString = connectionString,
				Provider = provider,
				DataSet = new DataSet { Query = query },
				Mode = mode,
			};
		}

		/// <summary>
		/// Wraps the settings in a report DataSource named after the provider, e.g. "SQL
		/// DataSource". The default credentials prompt is attached only when the connection string
		/// has no login information.
		/// </summary>
		private DataSource CreateDataSource(VqdSettings data)
		{
			var stringBuilder = new ConnectionStringParser(data.ConnectionString);
			var prompt = stringBuilder.HasLoginInformation(data.Provider) != HasLoginResult.False
				? null
				: CommonSmartPanel.DefaultCredentialsPrompt;
			return new DataSource
			{
				Name = $"{data.Provider} DataSource",
				ConnectionProperties = new ConnectionProperties
				{
					DataProvider = data.Provider,
					ConnectString = data.ConnectionString,
					Prompt = prompt,
				},
			};
		}

		/// <summary>
		/// Null when the working copy is not a DbDataSource, including when it is null.
		/// </summary>
		private CredentialsMode? GetLegacyCredentialsMode()
		{
			return (DataSource as DbDataSource)?.CredentialsMode;
		}

		/// <summary>
		/// Settings passed between the query-designer helpers: connection string, provider name, a
		/// data set holding the query, and the credentials mode.
		/// </summary>
		private struct VqdSettings
		{
			public string ConnectionString;
			public string Provider;
			public IDataSet DataSet;
			public CredentialsMode Mode;
		}
	}
}
