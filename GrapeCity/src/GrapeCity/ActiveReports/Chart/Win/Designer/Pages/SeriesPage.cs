/*
 * Provides the designer page that edits one chart series: its general settings and data-binding
 * fields, its hand-entered data points and its annotations. The host gives it the chart through
 * Control, the series list editor through CollMgr, and then the chosen item through
 * OnSelectionChange. OnSelectionChange loads every control from that item while
 * _isSelectionChanging is set, so the change handlers do not write back during loading. After
 * that, each handler writes one edit into currentItem, shows failures through errorProvider and
 * often cancels validation so focus stays on the control. Binding rows, field lists and series
 * labels are handled by SeriesBindingHelper through the shared bindPanels array.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Annotations;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Label=System.Windows.Forms.Label;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	internal class SeriesPage : System.Windows.Forms.UserControl, GrapeCity.ActiveReports.Chart.Win.Internal2.IDesignerItemHost
	{
		/// <summary>
		/// Both property names are looked up once for the type and passed to TypeDescriptor in
		/// OnSelectionChange, where they find the axis property descriptors whose converters supply
		/// the axis lists.
		/// </summary>
		private static string AxisXPropertyName = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51141);
		private static string AxisYPropertyName = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(50211);

		#region Designer generated code
		
		/// <summary>
		/// Container for components that are disposed together in Dispose; errorProvider is created
		/// with it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each panelBind, labelBindValue and comboBoxBind triple forms one binding row; the
		/// constructor groups rows 1 to 5 in order into bindPanels.
		/// </summary>
		private System.Windows.Forms.Panel panelBind4;
		private FlatComboBox comboBoxBind4;
		private System.Windows.Forms.Label labelBindValue4;
		private System.Windows.Forms.Panel panelBind3;
		private FlatComboBox comboBoxBind3;
		private System.Windows.Forms.Label labelBindValue3;
		private System.Windows.Forms.Panel panelBind2;
		private FlatComboBox comboBoxBind2;
		private System.Windows.Forms.Label labelBindValue2;
		private System.Windows.Forms.Panel panelBind1;
		private FlatComboBox comboBoxBind1;
		private System.Windows.Forms.Label labelBindValue1;
		private FlatTextBox textBoxSeriesName;
		private System.Windows.Forms.Label labelSeriesName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Edits currentItem.Points; its list is set only by updateDataPointsPageState and is null
		/// while the points tab is disabled.
		/// </summary>
		private CollectionEditor collEditorPoints;
		private FlatComboBox comboBoxChartType;
		private FlatComboBox comboBoxArea;
		private FlatComboBox comboBoxLegend;
		private FlatComboBox comboBoxAxisX;
		private FlatComboBox comboBoxAxisY;
		private System.Windows.Forms.CheckBox checkBoxVisible;
		private System.Windows.Forms.PropertyGrid propertyGridPointProperties;
		private System.Windows.Forms.TabPage tabPageGeneral;
		private System.Windows.Forms.TabPage tabPagePoints;
		private FlatButton buttonCustomProps;
		private System.Windows.Forms.TabPage tabPageAnno;
		private System.Windows.Forms.PropertyGrid propertyGridAnnotation;
		private YaPanel yaPanelDataBinding;
		private YaPanel panelPointProperties;
		private YaPanel panelAnnoProperties;
		private YaPanel yaPanel1;
		/// <summary>
		/// Edits currentItem.Annotations; new items come from the type menu built in
		/// annotations_ItemAddEvent, not from ItemAdd directly.
		/// </summary>
		private CollectionEditor collectionEditorAnnotations;
		private YaPanel yaPanel2;
		private FlatComboBox comboBoxBind5;
		private System.Windows.Forms.Label labelBindValue5;
		private System.Windows.Forms.Panel panelBind5;
		private ObjectPropertiesPane objectPropertiesPane;
		/// <summary>
		/// Shows per-control error marks set by the handlers below; some handlers clear a mark on
		/// the next selection change.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;
		private TabControlEx tabControlProperties;
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// The annotation menu is created outside the components container, so it is
				// disposed separately.
				if (addAnnoMenu != null) 
				{
					addAnnoMenu.Dispose ();
				}
			}
			base.Dispose( disposing );
		}
 
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Chart.Win.Designer.Pages.SeriesPage));
			this.tabControlProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.objectPropertiesPane = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ObjectPropertiesPane();
			this.yaPanelDataBinding = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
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
			this.comboBoxChartType = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.textBoxSeriesName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.labelSeriesName = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxArea = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxLegend = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxAxisX = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxAxisY = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.checkBoxVisible = new System.Windows.Forms.CheckBox();
			this.buttonCustomProps = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			this.tabPagePoints = new System.Windows.Forms.TabPage();
			this.panelPointProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.propertyGridPointProperties = new System.Windows.Forms.PropertyGrid();
			this.yaPanel1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.collEditorPoints = new CollectionEditor();
			this.tabPageAnno = new System.Windows.Forms.TabPage();
			this.yaPanel2 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.collectionEditorAnnotations = new CollectionEditor();
			this.panelAnnoProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.propertyGridAnnotation = new System.Windows.Forms.PropertyGrid();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabControlProperties.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.yaPanelDataBinding.SuspendLayout();
			this.panelBind1.SuspendLayout();
			this.panelBind4.SuspendLayout();
			this.panelBind3.SuspendLayout();
			this.panelBind2.SuspendLayout();
			this.panelBind5.SuspendLayout();
			this.tabPagePoints.SuspendLayout();
			this.panelPointProperties.SuspendLayout();
			this.yaPanel1.SuspendLayout();
			this.tabPageAnno.SuspendLayout();
			this.yaPanel2.SuspendLayout();
			this.panelAnnoProperties.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControlProperties
			// 
			this.tabControlProperties.ActiveFrameColor = System.Drawing.Color.AliceBlue;
			resources.ApplyResources(this.tabControlProperties, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61602));
			this.tabControlProperties.Controls.Add(this.tabPageGeneral);
			this.tabControlProperties.Controls.Add(this.tabPagePoints);
			this.tabControlProperties.Controls.Add(this.tabPageAnno);
			this.tabControlProperties.InactiveColor = System.Drawing.Color.FromArgb(125, 165, 224);
			this.tabControlProperties.InactiveFrameColor = System.Drawing.Color.FromArgb(202, 225, 252);
			this.tabControlProperties.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61602);
			this.tabControlProperties.OutlineColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.tabControlProperties.SelectedIndex = 0;
			this.tabControlProperties.TabFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 8F);
			this.tabControlProperties.TextColor = System.Drawing.Color.Black;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.BackColor = System.Drawing.Color.AliceBlue;
			this.tabPageGeneral.Controls.Add(this.objectPropertiesPane);
			this.tabPageGeneral.Controls.Add(this.yaPanelDataBinding);
			this.tabPageGeneral.Controls.Add(this.comboBoxChartType);
			this.tabPageGeneral.Controls.Add(this.textBoxSeriesName);
			this.tabPageGeneral.Controls.Add(this.labelSeriesName);
			this.tabPageGeneral.Controls.Add(this.label1);
			this.tabPageGeneral.Controls.Add(this.label2);
			this.tabPageGeneral.Controls.Add(this.label4);
			this.tabPageGeneral.Controls.Add(this.label5);
			this.tabPageGeneral.Controls.Add(this.label6);
			this.tabPageGeneral.Controls.Add(this.comboBoxArea);
			this.tabPageGeneral.Controls.Add(this.comboBoxLegend);
			this.tabPageGeneral.Controls.Add(this.comboBoxAxisX);
			this.tabPageGeneral.Controls.Add(this.comboBoxAxisY);
			this.tabPageGeneral.Controls.Add(this.checkBoxVisible);
			this.tabPageGeneral.Controls.Add(this.buttonCustomProps);
			resources.ApplyResources(this.tabPageGeneral, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61655));
			this.tabPageGeneral.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61655);
			// 
			// objectPropertiesPane
			// 
			resources.ApplyResources(this.objectPropertiesPane, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61749));
			this.objectPropertiesPane.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61749);
			this.objectPropertiesPane.SelectedObject = null;
			// 
			// yaPanelDataBinding
			// 
			resources.ApplyResources(this.yaPanelDataBinding, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61701));
			this.yaPanelDataBinding.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanelDataBinding.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelDataBinding.BorderWidth = 1;
			this.yaPanelDataBinding.Controls.Add(this.panelBind1);
			this.yaPanelDataBinding.Controls.Add(this.panelBind4);
			this.yaPanelDataBinding.Controls.Add(this.panelBind3);
			this.yaPanelDataBinding.Controls.Add(this.panelBind2);
			this.yaPanelDataBinding.Controls.Add(this.panelBind5);
			this.yaPanelDataBinding.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanelDataBinding.Expandable = false;
			this.yaPanelDataBinding.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanelDataBinding.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61701);
			this.yaPanelDataBinding.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelDataBinding.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanelDataBinding.TabStop = false;
			this.yaPanelDataBinding.TitleColor = System.Drawing.Color.White;
			this.yaPanelDataBinding.TitleFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 9F);
			// 
			// panelBind1
			// 
			resources.ApplyResources(this.panelBind1, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61764));
			this.panelBind1.Controls.Add(this.comboBoxBind1);
			this.panelBind1.Controls.Add(this.labelBindValue1);
			this.panelBind1.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61764);
			// 
			// comboBoxBind1
			// 
			resources.ApplyResources(this.comboBoxBind1, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61883));
			this.comboBoxBind1.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61883);
			this.comboBoxBind1.SelectedIndexChanged += new System.EventHandler(this.comboBoxBind_Validated);
			this.comboBoxBind1.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxBind_Validating);
			this.comboBoxBind1.Validated += new System.EventHandler(this.comboBoxBind_Validated);
			// 
			// labelBindValue1
			// 
			resources.ApplyResources(this.labelBindValue1, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61836));
			this.labelBindValue1.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61836);
			// 
			// panelBind4
			// 
			resources.ApplyResources(this.panelBind4, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61931));
			this.panelBind4.Controls.Add(this.comboBoxBind4);
			this.panelBind4.Controls.Add(this.labelBindValue4);
			this.panelBind4.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61931);
			// 
			// comboBoxBind4
			// 
			resources.ApplyResources(this.comboBoxBind4, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52797));
			this.comboBoxBind4.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52797);
			this.comboBoxBind4.SelectedIndexChanged += new System.EventHandler(this.comboBoxBind_Validated);
			this.comboBoxBind4.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxBind_Validating);
			this.comboBoxBind4.Validated += new System.EventHandler(this.comboBoxBind_Validated);
			// 
			// labelBindValue4
			// 
			resources.ApplyResources(this.labelBindValue4, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52763));
			this.labelBindValue4.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52763);
			// 
			// panelBind3
			// 
			resources.ApplyResources(this.panelBind3, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52859));
			this.panelBind3.Controls.Add(this.comboBoxBind3);
			this.panelBind3.Controls.Add(this.labelBindValue3);
			this.panelBind3.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52859);
			// 
			// comboBoxBind3
			// 
			resources.ApplyResources(this.comboBoxBind3, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52924));
			this.comboBoxBind3.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52924);
			this.comboBoxBind3.SelectedIndexChanged += new System.EventHandler(this.comboBoxBind_Validated);
			this.comboBoxBind3.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxBind_Validating);
			this.comboBoxBind3.Validated += new System.EventHandler(this.comboBoxBind_Validated);
			// 
			// labelBindValue3
			// 
			resources.ApplyResources(this.labelBindValue3, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52898));
			this.labelBindValue3.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52898);
			// 
			// panelBind2
			// 
			resources.ApplyResources(this.panelBind2, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52981));
			this.panelBind2.Controls.Add(this.comboBoxBind2);
			this.panelBind2.Controls.Add(this.labelBindValue2);
			this.panelBind2.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52981);
			// 
			// comboBoxBind2
			// 
			resources.ApplyResources(this.comboBoxBind2, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52945));
			this.comboBoxBind2.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52945);
			this.comboBoxBind2.SelectedIndexChanged += new System.EventHandler(this.comboBoxBind_Validated);
			this.comboBoxBind2.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxBind_Validating);
			this.comboBoxBind2.Validated += new System.EventHandler(this.comboBoxBind_Validated);
			// 
			// labelBindValue2
			// 
			resources.ApplyResources(this.labelBindValue2, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53045));
			this.labelBindValue2.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53045);
			// 
			// panelBind5
			// 
			resources.ApplyResources(this.panelBind5, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53014));
			this.panelBind5.Controls.Add(this.comboBoxBind5);
			this.panelBind5.Controls.Add(this.labelBindValue5);
			this.panelBind5.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53014);
			// 
			// comboBoxBind5
			// 
			resources.ApplyResources(this.comboBoxBind5, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53112));
			this.comboBoxBind5.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53112);
			this.comboBoxBind5.SelectedIndexChanged += new System.EventHandler(this.comboBoxBind_Validated);
			this.comboBoxBind5.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxBind_Validating);
			this.comboBoxBind5.Validated += new System.EventHandler(this.comboBoxBind_Validated);
			// 
			// labelBindValue5
			// 
			resources.ApplyResources(this.labelBindValue5, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53080));
			this.labelBindValue5.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53080);
			// 
			// comboBoxChartType
			// 
			resources.ApplyResources(this.comboBoxChartType, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53166));
			this.comboBoxChartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxChartType.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53166);
			this.comboBoxChartType.SelectedIndexChanged += new System.EventHandler(this.comboBoxChartType_SelectedIndexChanged);
			this.comboBoxChartType.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxChartType_Validating);
			// 
			// textBoxSeriesName
			// 
			resources.ApplyResources(this.textBoxSeriesName, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53240));
			this.textBoxSeriesName.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53240);
			this.textBoxSeriesName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxSeriesName_Validating);
			// 
			// labelSeriesName
			// 
			resources.ApplyResources(this.labelSeriesName, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53193));
			this.labelSeriesName.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(53193);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52227));
			this.label1.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52227);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52296));
			this.label2.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52296);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52371));
			this.label4.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52371);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52435));
			this.label5.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52435);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52503));
			this.label6.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52503);
			// 
			// comboBoxArea
			// 
			resources.ApplyResources(this.comboBoxArea, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52547));
			this.comboBoxArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxArea.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52547);
			this.comboBoxArea.SelectedIndexChanged += new System.EventHandler(this.comboBoxArea_SelectedIndexChanged);
			this.comboBoxArea.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxArea_Validating);
			// 
			// comboBoxLegend
			// 
			resources.ApplyResources(this.comboBoxLegend, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52628));
			this.comboBoxLegend.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLegend.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52628);
			this.comboBoxLegend.SelectedIndexChanged += new System.EventHandler(this.comboBoxLegend_SelectedIndexChanged);
			// 
			// comboBoxAxisX
			// 
			resources.ApplyResources(this.comboBoxAxisX, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52677));
			this.comboBoxAxisX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAxisX.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52677);
			this.comboBoxAxisX.SelectedIndexChanged += new System.EventHandler(this.comboBoxAxisX_SelectedIndexChanged);
			this.comboBoxAxisX.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxAxis_Validating);
			// 
			// comboBoxAxisY
			// 
			resources.ApplyResources(this.comboBoxAxisY, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51752));
			this.comboBoxAxisY.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAxisY.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51752);
			this.comboBoxAxisY.SelectedIndexChanged += new System.EventHandler(this.comboBoxAxisY_SelectedIndexChanged);
			this.comboBoxAxisY.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxAxis_Validating);
			// 
			// checkBoxVisible
			// 
			resources.ApplyResources(this.checkBoxVisible, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51818));
			this.checkBoxVisible.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51818);
			this.checkBoxVisible.CheckedChanged += new System.EventHandler(this.checkBoxVisible_CheckedChanged);
			// 
			// buttonCustomProps
			// 
			resources.ApplyResources(this.buttonCustomProps, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51874));
			this.buttonCustomProps.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51874);
			this.buttonCustomProps.Click += new System.EventHandler(this.buttonCustomProps_Click);
			// 
			// tabPagePoints
			// 
			this.tabPagePoints.BackColor = System.Drawing.Color.AliceBlue;
			this.tabPagePoints.Controls.Add(this.panelPointProperties);
			this.tabPagePoints.Controls.Add(this.yaPanel1);
			resources.ApplyResources(this.tabPagePoints, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51946));
			this.tabPagePoints.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51946);
			// 
			// panelPointProperties
			// 
			resources.ApplyResources(this.panelPointProperties, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51972));
			this.panelPointProperties.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.panelPointProperties.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPointProperties.BorderWidth = 1;
			this.panelPointProperties.Controls.Add(this.propertyGridPointProperties);
			this.panelPointProperties.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.panelPointProperties.Expandable = false;
			this.panelPointProperties.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPointProperties.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51972);
			this.panelPointProperties.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelPointProperties.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.panelPointProperties.TabStop = false;
			this.panelPointProperties.TitleColor = System.Drawing.Color.White;
			this.panelPointProperties.TitleFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 9F);
			// 
			// propertyGridPointProperties
			// 
			resources.ApplyResources(this.propertyGridPointProperties, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52043));
			this.propertyGridPointProperties.CommandsBackColor = System.Drawing.Color.AliceBlue;
			this.propertyGridPointProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGridPointProperties.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52043);
			this.propertyGridPointProperties.ToolbarVisible = false;
			this.propertyGridPointProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGridPointProperties_PropertyValueChanged);
			// 
			// yaPanel1
			// 
			resources.ApplyResources(this.yaPanel1, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52207));
			this.yaPanel1.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel1.BorderWidth = 1;
			this.yaPanel1.Controls.Add(this.collEditorPoints);
			this.yaPanel1.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel1.Expandable = false;
			this.yaPanel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel1.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(52207);
			this.yaPanel1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel1.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel1.TabStop = false;
			this.yaPanel1.TitleColor = System.Drawing.Color.White;
			this.yaPanel1.TitleFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 9F);
			// 
			// collEditorPoints
			// 
			resources.ApplyResources(this.collEditorPoints, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51230));
			this.collEditorPoints.BackColor = System.Drawing.SystemColors.ControlDark;
			this.collEditorPoints.ItemList = null;
			this.collEditorPoints.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51230);
			this.collEditorPoints.SelectedItem = null;
			// 
			// tabPageAnno
			// 
			this.tabPageAnno.BackColor = System.Drawing.Color.AliceBlue;
			this.tabPageAnno.Controls.Add(this.yaPanel2);
			this.tabPageAnno.Controls.Add(this.panelAnnoProperties);
			resources.ApplyResources(this.tabPageAnno, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51288));
			this.tabPageAnno.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51288);
			// 
			// yaPanel2
			// 
			resources.ApplyResources(this.yaPanel2, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51355));
			this.yaPanel2.BackColor = System.Drawing.Color.AliceBlue;
			this.yaPanel2.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel2.BorderWidth = 1;
			this.yaPanel2.Controls.Add(this.collectionEditorAnnotations);
			this.yaPanel2.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel2.Expandable = false;
			this.yaPanel2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel2.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51355);
			this.yaPanel2.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel2.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel2.TabStop = false;
			this.yaPanel2.TitleColor = System.Drawing.Color.White;
			this.yaPanel2.TitleFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 9F);
			// 
			// collectionEditorAnnotations
			// 
			resources.ApplyResources(this.collectionEditorAnnotations, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51409));
			this.collectionEditorAnnotations.BackColor = System.Drawing.SystemColors.ControlDark;
			this.collectionEditorAnnotations.ItemList = null;
			this.collectionEditorAnnotations.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51409);
			this.collectionEditorAnnotations.SelectedItem = null;
			// 
			// panelAnnoProperties
			// 
			resources.ApplyResources(this.panelAnnoProperties, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51458));
			this.panelAnnoProperties.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.panelAnnoProperties.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelAnnoProperties.BorderWidth = 1;
			this.panelAnnoProperties.Controls.Add(this.propertyGridAnnotation);
			this.panelAnnoProperties.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.panelAnnoProperties.Expandable = false;
			this.panelAnnoProperties.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelAnnoProperties.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51458);
			this.panelAnnoProperties.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelAnnoProperties.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.panelAnnoProperties.TabStop = false;
			this.panelAnnoProperties.TitleColor = System.Drawing.Color.White;
			this.panelAnnoProperties.TitleFont = new System.Drawing.Font(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(61686), 9F);
			// 
			// propertyGridAnnotation
			// 
			resources.ApplyResources(this.propertyGridAnnotation, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51528));
			this.propertyGridAnnotation.CommandsBackColor = System.Drawing.Color.AliceBlue;
			this.propertyGridAnnotation.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGridAnnotation.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51528);
			this.propertyGridAnnotation.ToolbarVisible = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51711));
			// 
			// SeriesPage
			// 
			resources.ApplyResources(this, GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(50736));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.tabControlProperties);
			this.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(50714);
			this.tabControlProperties.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			this.yaPanelDataBinding.ResumeLayout(false);
			this.panelBind1.ResumeLayout(false);
			this.panelBind1.PerformLayout();
			this.panelBind4.ResumeLayout(false);
			this.panelBind4.PerformLayout();
			this.panelBind3.ResumeLayout(false);
			this.panelBind3.PerformLayout();
			this.panelBind2.ResumeLayout(false);
			this.panelBind2.PerformLayout();
			this.panelBind5.ResumeLayout(false);
			this.tabPagePoints.ResumeLayout(false);
			this.panelPointProperties.ResumeLayout(false);
			this.yaPanel1.ResumeLayout(false);
			this.tabPageAnno.ResumeLayout(false);
			this.yaPanel2.ResumeLayout(false);
			this.panelAnnoProperties.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		
		/// <summary>
		/// The steps run in this order: build the controls, set the font and texts, hook the two
		/// collection editors, fill the chart type list and build the binding rows. The page stays
		/// disabled until OnSelectionChange receives a Series.
		/// </summary>
		public SeriesPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This is assigned after InitializeComponent, so it takes effect after the resource
			// values applied there, and child controls without their own font inherit it.
			Font = DefaultFontFactory.DefaultWinFormsFont;

			// These texts replace the ones that ApplyResources set in InitializeComponent, because
			// they are assigned later.
			LocalizeComponent();

			// On each editor, ItemAdd supplies the object for a new entry and SelectionChange
			// feeds the matching property grid.
			collEditorPoints.ItemAdd += new CollectionEditor.ItemAddEvent(collectionPoints_ItemAddEvent);
			collEditorPoints.SelectionChange +=new CollectionEditor.SelectionChangeEvent(collectionPoints_SelectionChangeEvent);
			collectionEditorAnnotations.ItemAdd += new CollectionEditor.ItemAddEvent(annotations_ItemAddEvent);
			collectionEditorAnnotations.SelectionChange += new CollectionEditor.SelectionChangeEvent(annotations_SelectionChangeEvent);

			// The list ends up holding exactly one TypedItem per ChartType value.
			// OnSelectionChange selects an entry with a newly built TypedItem, so selection works
			// only if TypedItems with the same value compare equal.
			comboBoxChartType.Items.Clear ();
			foreach(ChartType chartType in Enum.GetValues(typeof(ChartType)))
			{
				comboBoxChartType.Items.Add (new GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem (chartType, typeof(ChartType)));
			}

			// Five binding rows, hidden at first.
			this.bindPanels = new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow[]
				{
					new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow (panelBind1, labelBindValue1, comboBoxBind1), 
					new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow (panelBind2, labelBindValue2, comboBoxBind2), 
					new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow (panelBind3, labelBindValue3, comboBoxBind3),
					new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow (panelBind4, labelBindValue4, comboBoxBind4),
					new GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow (panelBind5, labelBindValue5, comboBoxBind5)
				};
			foreach (GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow bp in bindPanels)
			{
				bp.Panel.Visible = false;
			} // foreach

            // Both grids get the same line color, which replaces the ScrollBar color set in
            // InitializeComponent.
            this.propertyGridAnnotation.LineColor = this.propertyGridPointProperties.LineColor = ChartColors.NormalEndColor;

			// The page stays disabled until a series is selected.
			this.Enabled = false;
		}

		/// <summary>
		/// Fills every caption, label and tab text from the strings resources. It is called once,
		/// from the constructor.
		/// </summary>
		private void LocalizeComponent()
		{
			labelBindValue1.Text = strings.BindValue1Text;
			labelBindValue2.Text = strings.BindValue2Text;
			labelBindValue3.Text = strings.BindValue3Text;
			labelBindValue4.Text = strings.BindValue4Text;
			labelBindValue5.Text = strings.BindValue5Text;

			yaPanelDataBinding.Text = strings.DataBindingPanelTitle;

			labelSeriesName.Text = strings.SeriesNameLabel;

			label1.Text = strings.Label1Text;
			label2.Text = strings.Label2Text;
			label4.Text = strings.Label4Text;
			label5.Text = strings.Label5Text;
			label6.Text = strings.Label6Text;
			
			checkBoxVisible.Text = strings.VisibleCheckBoxText;
			buttonCustomProps.Text = strings.CustomPropertiesButtonText;

			tabPageGeneral.Text = strings.GeneralTabText;
			
			panelPointProperties.Text = strings.PointPropertiesPanelTitle;
			yaPanel1.Text = strings.PointsPanelTitle;
			tabPagePoints.Text = strings.PointsTabText;

			yaPanel2.Text = strings.AnnotationsPanelTitle;
			panelAnnoProperties.Text = strings.AnnotationPropertiesPanelTitle;
			tabPageAnno.Text = strings.AnnotationsTabText;
		}

		/// <summary>
		/// The editor holding the series list is write-only here. It supplies unique names in
		/// OnItemAddEvent, is selected in ActivateItem and is refreshed after a rename; the last
		/// two steps skip it when it is null.
		/// </summary>
		public CollectionEditor CollMgr
		{
			set {collMgr = value;}
		}

		public ChartDesignerForm Form
		{
			set {}
		}

		/// <summary>
		/// The value must not be null, because its ChartAreas and Legends are read at once.
		/// OnSelectionChange and OnItemAddEvent also use the stored chart, so this setter has to
		/// run before them.
		/// </summary>
		public SharpGraph Control
		{
			set
			{
				graphControl = value;
				GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (graphControl.ChartAreas, comboBoxArea, true);
				GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (graphControl.Legends, comboBoxLegend, true);
			}
		}

		/// <summary>
		/// Only area and legend changes refill a list, and any other collection type is ignored.
		/// Before Control is set, nothing is refilled.
		/// </summary>
		public void OnCollectionChange(CollectionType type)
		{
            if (graphControl == null)
            {
                return;
            }

			switch (type)
			{
				case CollectionType.ChartAreas:
					GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (graphControl.ChartAreas, comboBoxArea, true);
					break;
				case CollectionType.Legends:
					GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (graphControl.Legends, comboBoxLegend, true);
					break;
			}
		}

		/// <summary>
		/// An item that is not a Series is treated like null: the page is disabled and both
		/// collection editors are emptied.
		/// </summary>
		public void OnSelectionChange (object selectedItem)
		{
			// Reselecting the same series leaves the controls untouched, which also keeps any
			// unsaved text or error marks in place.
			if (currentItem == selectedItem)
				return;

			currentItem = selectedItem as Series;

			this.Enabled = currentItem != null;

			// While the page is loading a newly selected series, setting the controls raises their
			// change and validating events; every handler checks this flag so that loading never
			// writes back into the series.
			_isSelectionChanging = true;

			if (currentItem != null)
			{
				// The config is cached here; comboBoxChartType_SelectedIndexChanged refreshes it,
				// and the binding helpers and collectionPoints_ItemAddEvent read it.
				currentChartConfig = currentItem.ChartConfig;

				checkBoxVisible.Checked = currentItem.Visible;

				comboBoxChartType.SelectedItem = new GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem (currentItem.Type, typeof(ChartType));

				// Axis lists depend on the series' chart area, so they are rebuilt only when the
				// series has one; otherwise the axis combo boxes keep their previous contents.
				if (currentItem.ChartArea != null)
				{
					comboBoxArea.SelectedItem = currentItem.ChartArea;
										
					// The axis choices come from the series' own property converters, which
					// receive a context whose Instance is this series.
					PropertyDescriptorCollection props = TypeDescriptor.GetProperties(currentItem);
					PropertyDescriptor pdescrAxisX = props.Find (AxisXPropertyName, false);
					PropertyDescriptor pdescrAxisY = props.Find (AxisYPropertyName, false);
                    AxisEditor.MyTypeDescriptorContext context = new AxisEditor.MyTypeDescriptorContext();
                    context.Instance = currentItem;
					// The standard values are copied into an ArrayList so that null entries can be
					// removed before the list is shown.
					ArrayList xAxisList = new ArrayList (pdescrAxisX.Converter.GetStandardValues (context));

                    // The converter may return null entries; they are removed from the end
                    // backwards so removals do not shift entries still to be checked.
                    for (int i = xAxisList.Count - 1; i >= 0; i--)
                    {
                        if (xAxisList[i] == null)
                        {
                            xAxisList.Remove(xAxisList[i]);
                        }
                    }
					GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (xAxisList, comboBoxAxisX, false);
					if (currentItem.AxisX != null)
					{
						comboBoxAxisX.SelectedItem = currentItem.AxisX;
					}
					else
					{
						// With no axis assigned the first entry is selected; this assumes the
						// filtered list is not empty.
						comboBoxAxisX.SelectedIndex = 0;
					}

					// The Y list gets the same null filtering and fallback to index 0 as the X
					// list.
					ArrayList yAxisList = new ArrayList (pdescrAxisY.Converter.GetStandardValues (context));
					for (int i = yAxisList.Count - 1; i >= 0; i--)
					{
						if (yAxisList[i] == null)
						{
							yAxisList.Remove(yAxisList[i]);
						}
					}
					GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.FillComboBox (yAxisList, comboBoxAxisY, false);
					if (currentItem.AxisY != null)
					{
						comboBoxAxisY.SelectedItem = currentItem.AxisY;
					}
					else
					{
						comboBoxAxisY.SelectedIndex = 0;
					}
				}
				else
				{
					// Index 0 is taken as the entry for "no area"; FillComboBox is called with
					// true for areas and legends, while the axis lists are filled with false.
					comboBoxArea.SelectedIndex = 0;
				}

				if (currentItem.Legend != null)
				{
					comboBoxLegend.SelectedItem = currentItem.Legend;
				}
				else
				{
					comboBoxLegend.SelectedIndex = 0;
				}

				textBoxSeriesName.Text = currentItem.Name;

				// This has to run after the name and type are loaded; it decides whether the
				// points editor gets currentItem.Points.
				updateDataPointsPageState ();

				// Field combo boxes are refilled only when the chart type differs from the one
				// they were last filled for; the initial value of -1 matches no chart type, so the
				// first selection always fills them.
				if (membersChartType != currentItem.Type)
				{
					GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.PopulateFieldComboBoxes(graphControl, currentChartConfig, bindPanels);

					membersChartType = currentItem.Type;
				}
				// Labels are reapplied on every selection, even when the field lists were not
				// refilled.
				GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.ApplySeriesLabels(currentChartConfig, currentItem, bindPanels);

				objectPropertiesPane.SelectedObject = currentItem;
				
				collectionEditorAnnotations.ItemList = currentItem.Annotations;
			}
			else
			{
				// The axis, area and legend combo boxes keep their last contents; only the cached
				// config, the point and the editor lists are cleared.
				currentChartConfig = null;
				currentPoint = null;

				collEditorPoints.ItemList = null;
				collectionEditorAnnotations.ItemList = null;
			}

			_isSelectionChanging = false;
		}

		/// <summary>
		/// Requires a non-null currentItem. For example, ValueMemberX "" with ValueMembersY null
		/// enables the tab and shows the points; any non-empty member disables the tab and gives
		/// the editor a null list. Invalidate repaints the tab strip so the change shows.
		/// </summary>
		void updateDataPointsPageState ()
		{
			// A series bound to data fields gets its points from the data source, so hand-entered
			// points are only editable when both X and Y members are empty or null.
			if ((currentItem.ValueMemberX != string.Empty && currentItem.ValueMemberX != null) ||
				(currentItem.ValueMembersY != string.Empty && currentItem.ValueMembersY != null)) 
			{
				if (tabPagePoints.Enabled)
				{
					// The points tab is left before it is disabled so the control is not left
					// showing a disabled page.
					if (tabControlProperties.SelectedTab == tabPagePoints)
					{
						tabControlProperties.SelectedTab = tabPageGeneral;
					}
					tabPagePoints.Enabled = false;
					tabControlProperties.Invalidate ();
				}
			}
			else 
			{
				if (!tabPagePoints.Enabled)
				{
					tabPagePoints.Enabled = true;
					tabControlProperties.Invalidate ();
				}
			}
			bool disable = !tabPagePoints.Enabled;
			// With the tab disabled the points editor is given no list, so it cannot add points to
			// a bound series.
			collEditorPoints.ItemList = disable ? null : currentItem.Points;
		}

		/// <summary>
		/// Supplies the new series for the series list editor. Its name is made unique against
		/// collMgr's items. For example, a non-categorical chart type meeting a Categorical first
		/// axis gives ChartArea null, and a categorical type meeting a Categorical axis keeps the
		/// default area.
		/// </summary>
		public void OnItemAddEvent (out object newItem)
		{	
			Series item = new Series ();
			item.Name = GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.MakeUniqueNameFromEditor(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51053), collMgr);
			item.Visible = true;

			if (graphControl.ChartAreas.Count > 0 && graphControl.ChartAreas[0].Axes.Count > 0)
			{
				AxisType axistype = graphControl.ChartAreas[0].Axes[0].AxisType;

				// A new series keeps its default chart area only when its chart type's categorical
				// setting matches the type of the first axis of the first area; otherwise it
				// starts without an area.
				if (!((item.ChartConfig.IsCategorical && axistype == AxisType.Categorical) || 
					(!item.ChartConfig.IsCategorical && axistype != AxisType.Categorical)))
				{
					item.ChartArea = null;
				}
			}
			
			newItem = item;
		}

		/// <summary>
		/// parentCollection is a path whose last entry is the series to select; entries are removed
		/// from the end as they are consumed. Returns false only when the last entry is not a
		/// Series, so another page can handle the path.
		/// </summary>
		public bool ActivateItem (ArrayList parentCollection)
		{
			// index counts the path entries not yet consumed.
			int index = parentCollection.Count;
			if (index > 0)
			{
				// This compares exact types, so an entry whose type derives from Series also
				// returns false.
				if (parentCollection[index-1].GetType() != typeof(Series))
				{
					return false;
				}
				if (collMgr != null)
				{
					collMgr.SelectedItem = parentCollection[index-1];
				}
				// The series entry is consumed after it is selected.
				parentCollection.RemoveAt (--index);
				
				CollectionEditor coll = null;
				// When the next entry is the series' points or annotations collection, the
				// matching tab is opened and the entry after it is selected in that tab's editor.
				if (index > 0)
				{
					Type type = parentCollection[index-1].GetType();
					if (type == typeof(DataPointsCollection))
					{
						this.tabControlProperties.SelectedTab = this.tabPagePoints;
						coll = collEditorPoints;
					}
					else if (type == typeof(AnnotationsCollection))
					{
						this.tabControlProperties.SelectedTab = this.tabPageAnno;
						coll = collectionEditorAnnotations;
					}                    

					// The entry after the series is consumed even when it is neither collection
					// type; coll then stays null and nothing more is selected. For example, with
					// [point, points, series], the series is selected, the points tab opens, the
					// point is selected and [point] remains.
					parentCollection.RemoveAt (--index);
				}

				if ((index > 0) && (coll != null))
				{
					coll.SelectedItem = parentCollection[index-1];
				}
			}

			return true;
		}

		
		/// <summary>
		/// The chart type is written to the series here, on validation; the SelectedIndexChanged
		/// handler only refreshes what depends on it.
		/// </summary>
		private void comboBoxChartType_Validating (object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}
			bool again = true;
			while (again)
			{
				try
				{
					// Retries the type change: if setting the type throws while the series is tied
					// to a chart area, the area is cleared and the assignment tried once more; a
					// second failure shows the error and keeps focus on the combo box.
					again = false;
					// The cast holds because the constructor fills the list only with TypedItems.
					GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem item = (GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem)comboBoxChartType.SelectedItem;					
					currentItem.Type = (ChartType)item.Value;
				}
				catch(Exception ex)
				{					
					// Clearing the area is attempted at most once, because after it ChartArea is
					// null and the next failure falls to the error branch, so the loop always
					// ends.
					if (currentItem.ChartArea != null && comboBoxArea.SelectedItem != null)
					{
						comboBoxArea.SelectedItem = null;
						currentItem.ChartArea = null;
						again = true;
					}
					else
					{
						// The mark stays until comboBoxChartType_SelectedIndexChanged clears it on
						// the next selection.
						errorProvider.SetError(sender as Control, ex.Message);
						e.Cancel = true;
					}
				}
			}
		}

		/// <summary>
		/// Clears the type error, then reloads the cached config, the binding labels and the
		/// properties pane from the series. Failures here show the full exception text, not just
		/// the message.
		/// </summary>
		private void comboBoxChartType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			errorProvider.SetError(sender as Control, string.Empty);

			try
			{
				currentChartConfig = currentItem.ChartConfig;
				GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.ApplySeriesLabels(currentChartConfig, currentItem, bindPanels);
				objectPropertiesPane.SelectedObject = currentItem;
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.ToString());
			}
		}

		/// <summary>
		/// A successful rename is pushed to collMgr so the series list shows the new name. On
		/// failure, validation is cancelled and a modal error box is shown.
		/// </summary>
		private void textBoxSeriesName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			try
			{
				currentItem.Name = (sender as System.Windows.Forms.TextBox).Text;
				if (collMgr != null)
				{
					collMgr.UpdateItemName (currentItem);
				}
			}
			catch (Exception ex)
			{
				e.Cancel = true;
				// The search starts at this control and stops at the first Form or when there is
				// no parent.
				Control c = this;
				// Walks up the parents to find the hosting form for the message box caption; with
				// no form the caption is empty.
				while (! (c is Form))
				{
					c = c.Parent;
					if (c == null)
					{
						break;
					}
				}
				MessageBox.Show (this, ex.Message, c == null ? string.Empty : c.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Axis changes are written as soon as the selection changes. An entry that is not an
		/// AxisBase assigns null.
		/// </summary>
		private void comboBoxAxisX_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			try
			{
				if (currentItem != null)
				{
					currentItem.AxisX = (sender as System.Windows.Forms.ComboBox).SelectedItem as AxisBase;
				}
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void comboBoxAxisY_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			try
			{
				if (currentItem != null)
				{
					currentItem.AxisY = (sender as System.Windows.Forms.ComboBox).SelectedItem as AxisBase;
				}
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void comboBoxAxis_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// Like the other handlers, this assumes currentItem is set whenever the page is enabled
		/// and not loading.
		/// </summary>
		private void checkBoxVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			currentItem.Visible = checkBoxVisible.Checked;
		}

		/// <summary>
		/// Static guard against re-entry while the chart area is assigned; being static, it is
		/// shared by every SeriesPage instance.
		/// </summary>
		static bool insideAreaChange =  false;
		/// <summary>
		/// The area is written on validation, not on selection. The static flag makes any nested
		/// area validation, on any SeriesPage, return without writing until this assignment
		/// finishes.
		/// </summary>
		private void comboBoxArea_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (_isSelectionChanging)
            {
                return;
            }

            if (insideAreaChange == false) 
            {
                insideAreaChange = true;
                try 
                {
                    if (currentItem != null) 
                    {
                        // An entry that is not a ChartArea assigns null.
                        currentItem.ChartArea =
                            (sender as System.Windows.Forms.ComboBox).SelectedItem as ChartArea;
                    }
                } 
                catch(Exception ex) 
                {
                    errorProvider.SetError(sender as Control, ex.Message);
                    e.Cancel = true;
                }
                finally 
                {
                    insideAreaChange = false;
                }
            }
		}

		/// <summary>
		/// Only clears the error mark; this runs even while a selection is loading.
		/// </summary>
		private void comboBoxArea_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			errorProvider.SetError(sender as Control, string.Empty);
		}

		/// <summary>
		/// Static guard against re-entry while the legend is assigned; like insideAreaChange it is
		/// shared across instances.
		/// </summary>
		static bool insideLegendChange = false;
		/// <summary>
		/// The legend is written as soon as the selection changes, guarded against re-entry by the
		/// static flag.
		/// </summary>
		private void comboBoxLegend_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

            if (insideLegendChange == false) 
            {
                insideLegendChange = true;
                try 
                {
                    Legend value = (sender as System.Windows.Forms.ComboBox).SelectedItem as Legend;
                    // The legend is written only when it actually changes.
                    if (currentItem != null && currentItem.Legend != value) 
                    {
                        currentItem.Legend = value;
                    }
                } 
                finally 
                {
                    insideLegendChange = false;
                }
            }
		}

		/// <summary>
		/// Rebuilds the series' value members from all binding rows at once; on failure the error
		/// mark stays and focus is held on the combo box.
		/// </summary>
		private void comboBoxBind_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			try
			{
                // The helper throws on an invalid combination. When validation is cancelled, the
                // Validated event does not follow for that focus change.
                GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.ComposeValueMembersY(currentItem, currentChartConfig, bindPanels);
			}
			catch(Exception ex)
			{
                // Errors raised through reflection arrive wrapped, so the inner message is shown
                // when there is one.
                if (ex.InnerException != null) 
                {
                    ex = ex.InnerException;
                }

                errorProvider.SetError(sender as Control, ex.Message);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Also wired to SelectedIndexChanged, so picking a field refreshes the points tab state at
		/// once, not only when focus leaves.
		/// </summary>
		private void comboBoxBind_Validated(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

            // A null currentItem skips both the mark clearing and the points tab update.
            if (currentItem != null) 
            {
                errorProvider.SetError(sender as Control, string.Empty);
                updateDataPointsPageState ();
            }
		}

		/// <summary>
		/// The modal dialog edits currentItem.Properties in place; nothing is copied back.
		/// </summary>
		private void buttonCustomProps_Click(object sender, System.EventArgs e)
		{
			if (currentItem == null)
			{
				return;
			}

            PropertyEditorForm frm = new PropertyEditorForm();
            frm.SelectedObject = currentItem.Properties;
			frm.ShowDialog ();
			// Reassigned after the dialog so the properties pane shows any custom property edits.
			this.objectPropertiesPane.SelectedObject = currentItem;
		}

		/// <summary>
		/// The point shown in the point grid; it is cleared when no series is selected.
		/// </summary>
		DataPoint currentPoint = null;		
		/// <summary>
		/// A null or non-DataPoint selection disables the grid and empties it.
		/// </summary>
		private void collectionPoints_SelectionChangeEvent(object selectedItem)
		{
			currentPoint = selectedItem as DataPoint;
			propertyGridPointProperties.Enabled = currentPoint != null;
			propertyGridPointProperties.SelectedObject = currentPoint;
		}

		/// <summary>
		/// Without a cached config, the DataPoint default constructor is used.
		/// </summary>
		private void collectionPoints_ItemAddEvent(out object newItem)
		{
			if (currentChartConfig != null)
			{
				// Hand-entered points hold one value per required series value; for XY charts one
				// of those is the X value, so it is excluded (e.g. RequiredSeriesCount 3 and IsXY
				// gives 2 Y values).
				newItem = new DataPoint (currentChartConfig.RequiredSeriesCount - (currentChartConfig.IsXY ? 1 : 0));
			}
			else
			{
				newItem = new DataPoint ();
			}
		}

		private void propertyGridPointProperties_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// Only a change to a property whose label contains this text updates the point's name
			// in the points list.
			int index = e.ChangedItem.Label.IndexOf (GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(51194));
			// A matching label needs a selected point before the list entry is renamed.
			if (index >= 0 && currentPoint != null)
			{
				collEditorPoints.UpdateItemName (currentPoint);
			}
		}

		/// <summary>
		/// The annotation shown in propertyGridAnnotation; AnnotationTextBar_Change renames its
		/// list entry.
		/// </summary>
		GrapeCity.ActiveReports.Chart.Annotations.Annotation currentAnno = null;
		private void annotations_SelectionChangeEvent(object selectedItem)
		{
			currentAnno = selectedItem as GrapeCity.ActiveReports.Chart.Annotations.Annotation;
			propertyGridAnnotation.SelectedObject = currentAnno;
		}

		private void annotations_ItemAddEvent(out object newItem)
		{
			// The menu of annotation types is built once, on the first add, from public types in
			// the annotation assembly that derive directly from Annotation; types that fail during
			// this step are skipped.
			if (this.addAnnoMenu == null && this.annotationTypes == null)
			{
				this.annotationTypes = new Hashtable ();
				this.addAnnoMenu = new System.Windows.Forms.ContextMenuStrip ();
				Type baseType = typeof (GrapeCity.ActiveReports.Chart.Annotations.Annotation);
				Type[] types = baseType.Assembly.GetExportedTypes ();
				foreach (Type t in types)
				{
					if (t.BaseType != null && t.BaseType == baseType)
					{
						try
						{
							ConstructorInfo ci = t.GetConstructor (new Type[] {});
							System.Windows.Forms.ToolStripMenuItem mi = new System.Windows.Forms.ToolStripMenuItem (t.Name);
							mi.Click +=new EventHandler (MenuItem_Click);
							// Each menu item is the key to its constructor, which MenuItem_Click
							// looks up by sender.
							this.annotationTypes.Add (mi, ci);
							this.addAnnoMenu.Items.Add (mi);
						}
						catch {}
					}
				}
			}
			// The menu drops down just under the editor's Add button: x is 0 and y is the button's
			// height.
			System.Windows.Forms.Control c = this.collectionEditorAnnotations.ButtonAdd;
			this.addAnnoMenu.Show (c, new Point (0, c.Height));
			// Nothing is added here; the item is added later when a type is chosen from the menu.
			newItem = null;
		}

		/// <summary>
		/// Builds the chosen annotation with its parameterless constructor and appends it to the
		/// annotations editor. Only text bars get a Change hook, so their list names follow edits.
		/// </summary>
		private void MenuItem_Click (object sender, EventArgs e)
		{
			// The menu item is the key to the constructor stored for it when the menu was built.
			ConstructorInfo ci = (ConstructorInfo)this.annotationTypes[sender];
			GrapeCity.ActiveReports.Chart.Annotations.Annotation anno =
				(GrapeCity.ActiveReports.Chart.Annotations.Annotation)ci.Invoke (null);
			if (anno is GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar)
			{
				((GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar)anno).Change +=new EventHandler (AnnotationTextBar_Change);
			}
			collectionEditorAnnotations.AddItemToList (anno);
		}

		private void AnnotationTextBar_Change (object sender, EventArgs e)
		{
			// Updates the currently selected annotation, which is the one being edited in the
			// grid.
			collectionEditorAnnotations.UpdateItemName (currentAnno);
		}

		/// <summary>
		/// The chart given through Control; it is the source for area and legend lists, field
		/// binding and new series checks.
		/// </summary>
		private SharpGraph graphControl;
		private CollectionEditor collMgr;
		/// <summary>
		/// The series being edited, or null when the selection is not a Series.
		/// </summary>
		private Series currentItem;
		private ChartTypeConfig currentChartConfig;
		private GrapeCity.ActiveReports.Chart.Win.Dpi.SeriesBindingHelper.SeriesRow[] bindPanels;
		/// <summary>
		/// True only while OnSelectionChange loads controls; the handlers return early while it is
		/// set.
		/// </summary>
		private bool _isSelectionChanging;
		/// <summary>
		/// The annotation type menu, built lazily on the first annotation add and disposed in
		/// Dispose.
		/// </summary>
		System.Windows.Forms.ContextMenuStrip addAnnoMenu = null;
		System.Collections.Hashtable annotationTypes = null;
        /// <summary>
        /// The chart type the field combo boxes were last filled for; -1 matches no type until the
        /// first fill.
        /// </summary>
        private ChartType membersChartType = (ChartType)(-1);
	}
}
