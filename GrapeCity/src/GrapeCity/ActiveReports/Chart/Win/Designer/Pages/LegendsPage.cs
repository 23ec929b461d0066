/*
 * Edits the legends of a chart inside a designer. The host gives the page a collection editor and
 * a chart, then reports selection and collection changes to it. When a Legend is selected,
 * OnSelectionChange copies its properties into the controls. Each control's change handler then
 * writes its value straight back to that legend, so the page keeps no separate copy of the
 * settings. The dock list is built from the chart's areas when the chart is assigned, and rebuilt
 * whenever chart areas change. OnItemAddEvent creates new legends, and ActivateItem brings a
 * legend forward from an object path the host supplies.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	/// <summary>
	/// The host uses IDesignerHost2 to push its collection editor, chart and current selection into
	/// this page.
	/// </summary>
	internal class LegendsPage : UserControl, IDesignerHost2
	{
		private FlatTextBox textBoxName;
		private Label labelName;
		private YaPanel panelCaption;
		private ToolBarFont tbarFont;
		private YaPanel panelPosition;
		private FlatComboBox comboBoxDockTo;
		private Label label2;
		private Label label1;
		private CheckBox cbInsideArea;
		private CheckBox cbVisible;
		private FlatComboBox comboBoxAlign;
		private Label label4;
		private FlatNumericUpDown nudMarginX;
		private FlatNumericUpDown nudMarginY;
		private RadioButton rbStyleColumn;
		private RadioButton rbStyleRow;
		private RadioButton rbStyleTable;
		private Label label5;
		private FlatNumericUpDown nudRows;
		private FlatNumericUpDown nudColumns;
		private Label label6;
		private YaPanel panelGridLayout;
		private TabControlEx tabControlProperties;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPageTitles;
		private YaPanel panelHeader;
		private YaPanel panel1;
		private FlatTextBox textBoxFooter;
		private ToolBarFont toolBarFontFooter;
		private FlatTextBox textBoxHeader;
		private ToolBarFont toolBarFontHeader;
		private CheckBox checkBoxFooterVisible;
		private CheckBox checkBoxHeaderVisible;
		private System.ComponentModel.Container components;
		private SharpGraph graphControl;
		/// <summary>
		/// The collection editor that lists the legends. It can be null, and the name and
		/// activation code test for that before using it.
		/// </summary>
		private CollectionEditor collMgr;
		/// <summary>
		/// The legend whose properties the controls show. It is null when the selection is anything
		/// other than a Legend.
		/// </summary>
		private Legend currentItem;

		public LegendsPage()
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();

			// The tabs stay disabled until a legend is selected.
			tabControlProperties.Enabled = false;
			// Each entry wraps an Alignment value in a TypedItem, and
			// comboBoxAlign_SelectedIndexChanged unwraps it when the user picks an entry.
			comboBoxAlign.Items.Clear();
			// These items are listed row by row, from top-left to bottom-right.
			Alignment[] values = {
									 Alignment.TopLeft,
									 Alignment.Top,
									 Alignment.TopRight,
									 Alignment.Left,
									 Alignment.Center,
									 Alignment.Right,
									 Alignment.BottomLeft,
									 Alignment.Bottom,
									 Alignment.BottomRight
								 };
			foreach( Alignment al in values )
			{
				comboBoxAlign.Items.Add(new UiHelpers.TypedItem(al, typeof(Alignment)));
			}
		}

		/// <summary>
		/// The header and footer checkboxes use the same Visible string as cbVisible.
		/// </summary>
		private void LocalizeComponent()
		{
			rbStyleColumn.Text = strings.ControlsInColumns;
			rbStyleRow.Text = strings.ControlsInRows;
			rbStyleTable.Text = strings.ControlsInTable;
			label1.Text = strings.DockInsideArea;
			label2.Text = strings.DockTo;
			label4.Text = strings.Margin;
			label5.Text = strings.Rows;
			label6.Text = strings.Columns;
			panelGridLayout.Text = strings.Layout;
			labelName.Text = strings.Name;
			panelCaption.Text = strings.Caption;
			panelPosition.Text = strings.Position;
			cbInsideArea.Text = strings.InsideArea;
			cbVisible.Text = strings.Visible;
			tabPage1.Text = strings.Main1;
			checkBoxFooterVisible.Text = strings.Visible;
			panel1.Text = strings.Footer;
			checkBoxHeaderVisible.Text = strings.Visible;
			panelHeader.Text = strings.Header;
			tabPageTitles.Text = strings.Titles;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the components container is released here. The base class disposes the child
			// controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegendsPage));
			this.panelGridLayout = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.rbStyleColumn = new System.Windows.Forms.RadioButton();
			this.rbStyleRow = new System.Windows.Forms.RadioButton();
			this.rbStyleTable = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.nudRows = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.nudColumns = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.panelCaption = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.tbarFont = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.panelPosition = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.nudMarginY = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.nudMarginX = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBoxDockTo = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxAlign = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cbInsideArea = new System.Windows.Forms.CheckBox();
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.tabControlProperties = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPageTitles = new System.Windows.Forms.TabPage();
			this.panel1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.textBoxFooter = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.toolBarFontFooter = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.checkBoxFooterVisible = new System.Windows.Forms.CheckBox();
			this.panelHeader = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.textBoxHeader = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.toolBarFontHeader = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.checkBoxHeaderVisible = new System.Windows.Forms.CheckBox();
			this.panelGridLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).BeginInit();
			this.panelCaption.SuspendLayout();
			this.panelPosition.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMarginY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMarginX)).BeginInit();
			this.tabControlProperties.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPageTitles.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelGridLayout
			// 
			resources.ApplyResources(this.panelGridLayout, "panelGridLayout");
			this.panelGridLayout.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelGridLayout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelGridLayout.BorderWidth = 1;
			this.panelGridLayout.Controls.Add(this.rbStyleColumn);
			this.panelGridLayout.Controls.Add(this.rbStyleRow);
			this.panelGridLayout.Controls.Add(this.rbStyleTable);
			this.panelGridLayout.Controls.Add(this.label5);
			this.panelGridLayout.Controls.Add(this.nudRows);
			this.panelGridLayout.Controls.Add(this.nudColumns);
			this.panelGridLayout.Controls.Add(this.label6);
			this.panelGridLayout.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelGridLayout.Expandable = false;
			this.panelGridLayout.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelGridLayout.Name = "panelGridLayout";
			this.panelGridLayout.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelGridLayout.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelGridLayout.TabStop = false;
			this.panelGridLayout.TitleColor = System.Drawing.Color.White;
			this.panelGridLayout.TitleFont = new System.Drawing.Font("Arial", 9F);
			// 
			// rbStyleColumn
			// 
			resources.ApplyResources(this.rbStyleColumn, "rbStyleColumn");
			this.rbStyleColumn.Name = "rbStyleColumn";
			this.rbStyleColumn.CheckedChanged += new System.EventHandler(this.rbStyleColumn_CheckedChanged);
			// 
			// rbStyleRow
			// 
			resources.ApplyResources(this.rbStyleRow, "rbStyleRow");
			this.rbStyleRow.Name = "rbStyleRow";
			this.rbStyleRow.CheckedChanged += new System.EventHandler(this.rbStyleRow_CheckedChanged);
			// 
			// rbStyleTable
			// 
			resources.ApplyResources(this.rbStyleTable, "rbStyleTable");
			this.rbStyleTable.Name = "rbStyleTable";
			this.rbStyleTable.CheckedChanged += new System.EventHandler(this.rbStyleTable_CheckedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// nudRows
			// 
			resources.ApplyResources(this.nudRows, "nudRows");
			this.nudRows.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudRows.Name = "nudRows";
			this.nudRows.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
			this.nudRows.Validated += new System.EventHandler(this.nudRows_ValueChanged);
			// 
			// nudColumns
			// 
			resources.ApplyResources(this.nudColumns, "nudColumns");
			this.nudColumns.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudColumns.Name = "nudColumns";
			this.nudColumns.ValueChanged += new System.EventHandler(this.nudColumns_ValueChanged);
			this.nudColumns.Validated += new System.EventHandler(this.nudColumns_ValueChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Validated += new System.EventHandler(this.textBoxName_Validated);
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// panelCaption
			// 
			resources.ApplyResources(this.panelCaption, "panelCaption");
			this.panelCaption.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCaption.BorderWidth = 1;
			this.panelCaption.Controls.Add(this.tbarFont);
			this.panelCaption.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelCaption.Expandable = false;
			this.panelCaption.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelCaption.Name = "panelCaption";
			this.panelCaption.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelCaption.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelCaption.TabStop = false;
			this.panelCaption.TitleColor = System.Drawing.Color.White;
			this.panelCaption.TitleFont = new System.Drawing.Font("Arial", 9F);
			// 
			// tbarFont
			// 
			resources.ApplyResources(this.tbarFont, "tbarFont");
			this.tbarFont.IsStyleAvailable = false;
			this.tbarFont.Name = "tbarFont";
			// 
			// panelPosition
			// 
			this.panelPosition.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPosition.BorderWidth = 1;
			this.panelPosition.Controls.Add(this.nudMarginY);
			this.panelPosition.Controls.Add(this.nudMarginX);
			this.panelPosition.Controls.Add(this.label4);
			this.panelPosition.Controls.Add(this.comboBoxDockTo);
			this.panelPosition.Controls.Add(this.comboBoxAlign);
			this.panelPosition.Controls.Add(this.label2);
			this.panelPosition.Controls.Add(this.label1);
			this.panelPosition.Controls.Add(this.cbInsideArea);
			this.panelPosition.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelPosition.Expandable = false;
			resources.ApplyResources(this.panelPosition, "panelPosition");
			this.panelPosition.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPosition.Name = "panelPosition";
			this.panelPosition.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelPosition.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelPosition.TabStop = false;
			this.panelPosition.TitleColor = System.Drawing.Color.White;
			this.panelPosition.TitleFont = new System.Drawing.Font("Arial", 9F);
			// 
			// nudMarginY
			// 
			this.nudMarginY.Increment = new decimal(new int[] {
            4,
            0,
            0,
            0});
			resources.ApplyResources(this.nudMarginY, "nudMarginY");
			this.nudMarginY.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.nudMarginY.Name = "nudMarginY";
			this.nudMarginY.ValueChanged += new System.EventHandler(this.nudMarginY_ValueChanged);
			this.nudMarginY.Validated += new System.EventHandler(nudMarginY_ValueChanged);
			// 
			// nudMarginX
			// 
			this.nudMarginX.Increment = new decimal(new int[] {
            4,
            0,
            0,
            0});
			resources.ApplyResources(this.nudMarginX, "nudMarginX");
			this.nudMarginX.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.nudMarginX.Name = "nudMarginX";
			this.nudMarginX.ValueChanged += new System.EventHandler(this.nudMarginX_ValueChanged);
			this.nudMarginX.Validated += new System.EventHandler(nudMarginX_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// comboBoxDockTo
			// 
			this.comboBoxDockTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDockTo, "comboBoxDockTo");
			this.comboBoxDockTo.Name = "comboBoxDockTo";
			this.comboBoxDockTo.SelectedIndexChanged += new System.EventHandler(this.comboBoxDockTo_SelectedIndexChanged);
			// 
			// comboBoxAlign
			// 
			this.comboBoxAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxAlign, "comboBoxAlign");
			this.comboBoxAlign.Name = "comboBoxAlign";
			this.comboBoxAlign.SelectedIndexChanged += new System.EventHandler(this.comboBoxAlign_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbInsideArea
			// 
			resources.ApplyResources(this.cbInsideArea, "cbInsideArea");
			this.cbInsideArea.Name = "cbInsideArea";
			this.cbInsideArea.CheckedChanged += new System.EventHandler(this.cbInsideArea_CheckedChanged);
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// tabControlProperties
			// 
			this.tabControlProperties.ActiveFrameColor = System.Drawing.Color.AliceBlue;
			resources.ApplyResources(this.tabControlProperties, "tabControlProperties");
			this.tabControlProperties.Controls.Add(this.tabPage1);
			this.tabControlProperties.Controls.Add(this.tabPageTitles);
			this.tabControlProperties.InactiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
			this.tabControlProperties.InactiveFrameColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
			this.tabControlProperties.Name = "tabControlProperties";
			this.tabControlProperties.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.tabControlProperties.SelectedIndex = 0;
			this.tabControlProperties.TabFont = new System.Drawing.Font("Arial", 8F);
			this.tabControlProperties.TextColor = System.Drawing.Color.Black;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.AliceBlue;
			this.tabPage1.Controls.Add(this.panelCaption);
			this.tabPage1.Controls.Add(this.panelPosition);
			this.tabPage1.Controls.Add(this.panelGridLayout);
			this.tabPage1.Controls.Add(this.cbVisible);
			this.tabPage1.Controls.Add(this.textBoxName);
			this.tabPage1.Controls.Add(this.labelName);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			// 
			// tabPageTitles
			// 
			this.tabPageTitles.BackColor = System.Drawing.Color.AliceBlue;
			this.tabPageTitles.Controls.Add(this.panel1);
			this.tabPageTitles.Controls.Add(this.panelHeader);
			resources.ApplyResources(this.tabPageTitles, "tabPageTitles");
			this.tabPageTitles.Name = "tabPageTitles";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.BorderWidth = 1;
			this.panel1.Controls.Add(this.textBoxFooter);
			this.panel1.Controls.Add(this.toolBarFontFooter);
			this.panel1.Controls.Add(this.checkBoxFooterVisible);
			this.panel1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panel1.Expandable = false;
			this.panel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panel1.Name = "panel1";
			this.panel1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panel1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panel1.TabStop = false;
			this.panel1.TitleColor = System.Drawing.Color.White;
			this.panel1.TitleFont = new System.Drawing.Font("Arial", 9F);
			// 
			// textBoxFooter
			// 
			resources.ApplyResources(this.textBoxFooter, "textBoxFooter");
			this.textBoxFooter.Name = "textBoxFooter";
			this.textBoxFooter.TextChanged += new System.EventHandler(this.textBoxFooter_TextChanged);
			// 
			// toolBarFontFooter
			// 
			resources.ApplyResources(this.toolBarFontFooter, "toolBarFontFooter");
			this.toolBarFontFooter.IsStyleAvailable = false;
			this.toolBarFontFooter.Name = "toolBarFontFooter";
			// 
			// checkBoxFooterVisible
			// 
			resources.ApplyResources(this.checkBoxFooterVisible, "checkBoxFooterVisible");
			this.checkBoxFooterVisible.Name = "checkBoxFooterVisible";
			this.checkBoxFooterVisible.CheckedChanged += new System.EventHandler(this.checkBoxFooterVisible_CheckedChanged);
			// 
			// panelHeader
			// 
			resources.ApplyResources(this.panelHeader, "panelHeader");
			this.panelHeader.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelHeader.BorderWidth = 1;
			this.panelHeader.Controls.Add(this.textBoxHeader);
			this.panelHeader.Controls.Add(this.toolBarFontHeader);
			this.panelHeader.Controls.Add(this.checkBoxHeaderVisible);
			this.panelHeader.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelHeader.Expandable = false;
			this.panelHeader.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelHeader.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelHeader.TabStop = false;
			this.panelHeader.TitleColor = System.Drawing.Color.White;
			this.panelHeader.TitleFont = new System.Drawing.Font("Arial", 9F);
			// 
			// textBoxHeader
			// 
			resources.ApplyResources(this.textBoxHeader, "textBoxHeader");
			this.textBoxHeader.Name = "textBoxHeader";
			this.textBoxHeader.TextChanged += new System.EventHandler(this.textBoxHeader_TextChanged);
			// 
			// toolBarFontHeader
			// 
			resources.ApplyResources(this.toolBarFontHeader, "toolBarFontHeader");
			this.toolBarFontHeader.IsStyleAvailable = false;
			this.toolBarFontHeader.Name = "toolBarFontHeader";
			// 
			// checkBoxHeaderVisible
			// 
			resources.ApplyResources(this.checkBoxHeaderVisible, "checkBoxHeaderVisible");
			this.checkBoxHeaderVisible.Name = "checkBoxHeaderVisible";
			this.checkBoxHeaderVisible.CheckedChanged += new System.EventHandler(this.checkBoxHeaderVisible_CheckedChanged);
			// 
			// LegendsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.tabControlProperties);
			this.Name = "LegendsPage";
			this.panelGridLayout.ResumeLayout(false);
			this.panelGridLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).EndInit();
			this.panelCaption.ResumeLayout(false);
			this.panelPosition.ResumeLayout(false);
			this.panelPosition.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMarginY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMarginX)).EndInit();
			this.tabControlProperties.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPageTitles.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panelHeader.ResumeLayout(false);
			this.panelHeader.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#region IDesignerHost2 Members
		public CollectionEditor CollMgr
		{
			set
			{
				collMgr = value;
			}
		}
		public ChartDesignerForm Form
		{
			set
			{
			}
		}
		public SharpGraph Control
		{
			set
			{
				graphControl = value;
				// The dock list needs the chart, so it is filled when the control is assigned.
				UiHelpers.FillComboBox(graphControl.ChartAreas, comboBoxDockTo, true);
			}
		}
		public void OnCollectionChange(CollectionType type)
		{
			// Only chart-area changes matter here, because the dock list is built from ChartAreas.
			if (type == CollectionType.ChartArea)
			{
				// If the chart is not assigned yet, the refill is skipped. Assigning Control fills
				// the list anyway.
				if (graphControl != null)
					UiHelpers.FillComboBox(graphControl.ChartAreas, comboBoxDockTo, true);
			}
		}
		public void OnSelectionChange(object selectedItem)
		{
			// Reselecting the same object is a no-op, so controls keep any pending edits and are
			// not reloaded.
			if (currentItem == selectedItem)
				return;

			// Anything that is not a Legend becomes null, which disables the whole tab control.
			currentItem = selectedItem as Legend;
			tabControlProperties.Enabled = (currentItem != null);

			// currentItem is assigned before the controls are set, because setting a control
			// raises its change handler, which writes the value back to this legend.
			if (currentItem != null)
			{
				cbVisible.Checked = currentItem.Visible;
				cbInsideArea.Checked = currentItem.DockInsideArea;
				textBoxName.Text = currentItem.Name;
				tbarFont.InitFrom(currentItem.LabelsFont);
				comboBoxAlign.SelectedItem = new UiHelpers.TypedItem(currentItem.Alignment, typeof(Alignment));
				// If the legend has no dock area, or its area is not in the list, the first entry
				// is selected instead.
				if (currentItem.DockArea != null && comboBoxDockTo.Items.Contains(currentItem.DockArea))
					comboBoxDockTo.SelectedItem = currentItem.DockArea;
				else
					comboBoxDockTo.SelectedIndex = 0;
				// Margins apply only when the legend docks inside the area, so the margin boxes
				// follow that flag.
				nudMarginX.Enabled = nudMarginY.Enabled = currentItem.DockInsideArea;
				// NumericUpDown rejects values outside Minimum..Maximum, so MarginX and MarginY
				// must lie within 0..999 here.
				nudMarginX.Value = (decimal)currentItem.MarginX;
				nudMarginY.Value = (decimal)currentItem.MarginY;

				// Both minima drop to 0 before the counts load, because the previous legend's
				// style may have left one at 1. For example, after a row-style legend
				// nudRows.Minimum is 1, and loading a legend whose Rows is 0 would throw.
				nudRows.Minimum = nudColumns.Minimum = 0;
				// Rows and Columns must lie within 0..10, the Maximum set in InitializeComponent,
				// or setting Value throws.
				nudRows.Value = currentItem.GridLayout.Rows;
				nudColumns.Value = currentItem.GridLayout.Columns;
				// Rows == 0 means entries in columns and Columns == 0 means entries in rows. Rows
				// is tested first, so 0/0 shows as the column style.
				if (currentItem.GridLayout.Rows == 0)
					rbStyleColumn.Checked = true;
				else if (currentItem.GridLayout.Columns == 0)
					rbStyleRow.Checked = true;
				else
					rbStyleTable.Checked = true;
				// A style handler runs only when the style changes, so its minima are set here too.
				nudColumns.Minimum = rbStyleColumn.Checked ? 1 : 0;
				nudRows.Minimum = rbStyleRow.Checked ? 1 : 0;

				// Setting these controls raises their handlers, which write the same header and
				// footer values back to the legend.
				checkBoxHeaderVisible.Checked = currentItem.Header.Visible;
				textBoxHeader.Text = currentItem.Header.Text;
				toolBarFontHeader.InitFrom(currentItem.Header);
				checkBoxFooterVisible.Checked = currentItem.Footer.Visible;
				textBoxFooter.Text = currentItem.Footer.Text;
				toolBarFontFooter.InitFrom(currentItem.Footer);

			}
		}
		/// <summary>
		/// A new legend gets a name that is unique within the editor. Its header text starts as
		/// that name, aligned TopRight and visible.
		/// </summary>
		public void OnItemAddEvent(out object newItem)
		{
			// The legend is only built here and handed back through newItem. Adding it to a
			// collection is left to the caller.
			newItem = new Legend();
			(newItem as Legend).Name = UiHelpers.MakeUniqueNameFromEditor("Legend", collMgr);
			(newItem as Legend).Header.Text = (newItem as Legend).Name;
			(newItem as Legend).Alignment = Alignment.TopRight;
			(newItem as Legend).Visible = true;
		}

		/// <summary>
		/// The last element of parentCollection is the item to activate. It is removed, so the
		/// caller walks the path from its end.
		/// </summary>
		public bool ActivateItem( ArrayList parentCollection )
		{
			// The path is changed in place: the activated legend is removed from it.
			int len = parentCollection.Count;
			// An empty path has nothing to activate, but it still counts as handled.
			if( len == 0 )
				return true;
			// A non-Legend item belongs to another page, so false lets the caller try elsewhere.
			if( parentCollection[len-1].GetType() != typeof(Legend) )
				return false;
			// The selection is routed through the collection editor. Its selection change then
			// reaches OnSelectionChange, which loads the legend.
			if( collMgr != null )
				collMgr.SelectedItem = parentCollection[len-1];
			parentCollection.RemoveAt(len-1);
			// After the removal the new last element is at index len-2. For a path of [Title,
			// Legend], len is 2. The Legend is selected and removed, and index 0 holds the Title,
			// so the Titles tab opens.
			if(len-1 > 0)
			{
				// If a Title comes before the legend in the path, the Titles tab is shown so that
				// object is on screen.
				if(parentCollection[len-2].GetType() == typeof(Title))
				{
					tabControlProperties.SelectedTab = tabPageTitles;
				}
			}
			return true;
		}

		#endregion

		/// <summary>
		/// The name is committed on Validated, not on every keystroke. collMgr is then told so it
		/// can refresh the displayed name.
		/// </summary>
		private void textBoxName_Validated(object sender, System.EventArgs e)
		{
			currentItem.Name = (sender as System.Windows.Forms.TextBox).Text;
			if( collMgr != null )
				collMgr.UpdateItemName(currentItem);
		}

		private void comboBoxAlign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Only TypedItem entries are added to this combo, so the cast holds for any selected
			// entry.
			UiHelpers.TypedItem item = (UiHelpers.TypedItem) comboBoxAlign.SelectedItem;
			if( currentItem != null )
			{
				currentItem.Alignment = (Alignment) item.Value;
			}
		}

		private void comboBoxDockTo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// An entry that is not a ChartArea gives null, and the legend's DockArea is then set
			// to null.
			ChartArea item = comboBoxDockTo.SelectedItem as ChartArea;
			if(currentItem != null)
			{
				// The legend is assigned only on a real change. When OnSelectionChange selects the
				// legend's own area, the same value is not written back.
				if(currentItem.DockArea != item)
					currentItem.DockArea = item;
			}
		}

		private void cbInsideArea_CheckedChanged(object sender, System.EventArgs e)
		{
			if( currentItem != null )
			{
				currentItem.DockInsideArea = cbInsideArea.Checked;
				// The margin boxes are kept in step with the flag, just as when a legend is
				// loaded.
				nudMarginX.Enabled = nudMarginY.Enabled = currentItem.DockInsideArea;
			}
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if( currentItem != null )
			{
				currentItem.Visible = cbVisible.Checked;
			}
		}

		/// <summary>
		/// ValueChanged and Validated both call this handler. A second write of the same margin
		/// leaves the legend as it was.
		/// </summary>
		private void nudMarginX_ValueChanged(object sender, System.EventArgs e)
		{
			if( currentItem != null )
				currentItem.MarginX = (int)nudMarginX.Value;
		}

		private void nudMarginY_ValueChanged(object sender, System.EventArgs e)
		{
			currentItem.MarginY = (int)nudMarginY.Value;
		}

		private void rbStyleColumn_CheckedChanged(object sender, System.EventArgs e)
		{
			// The button being cleared also raises CheckedChanged. This return lets only the newly
			// checked style act.
			if (!rbStyleColumn.Checked)
				return;
			// Minimum is lowered before Value is set to 0, because setting Value below Minimum
			// would throw. Columns is raised to at least 1; for example, 0 becomes 1.
			nudColumns.Minimum = 1;
			nudRows.Minimum = 0;
			nudRows.Value = 0;
			nudColumns.Value = Math.Max(nudColumns.Value, 1);
			nudColumns.Enabled = true;
			nudRows.Enabled = false;
			// Setting the boxes above raises their ValueChanged handlers only if a value changed.
			// These two lines write both counts again, so the legend always matches the boxes.
			currentItem.GridLayout.Rows = (int)nudRows.Value;
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void rbStyleRow_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!rbStyleRow.Checked)
				return;
			// This mirrors the column style: Columns is fixed at 0 and Rows is at least 1.
			nudColumns.Minimum = 0;
			nudRows.Minimum = 1;
			nudColumns.Value = 0;
			nudRows.Value = Math.Max(nudRows.Value, 1);
			nudRows.Enabled = true;
			nudColumns.Enabled = false;
			currentItem.GridLayout.Rows = (int)nudRows.Value;
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		/// <summary>
		/// The handler has no Checked test, so it also runs when the table button is being cleared.
		/// Both minima become 0 and both boxes are enabled either way.
		/// </summary>
		private void rbStyleTable_CheckedChanged(object sender, System.EventArgs e)
		{
			// The table style keeps the current counts and only unlocks both boxes, so a 0 left
			// over from another style stays until it is edited.
			nudRows.Minimum = nudColumns.Minimum = 0;
			nudRows.Enabled = nudColumns.Enabled = true;
		}

		private void nudRows_ValueChanged(object sender, System.EventArgs e)
		{
			// ValueChanged and Validated of nudRows both call this handler. The box's range of
			// 0..10, or 1..10 in row style, bounds the count it writes.
			currentItem.GridLayout.Rows = (int)nudRows.Value;
		}

		private void nudColumns_ValueChanged(object sender, System.EventArgs e)
		{
			// In column style the minimum of 1 keeps Columns from reaching 0 here. In table style
			// it may be 0.
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void checkBoxHeaderVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox that raised the event supplies the value, so this handler works for the
			// header box only as it is wired.
			currentItem.Header.Visible = ( sender as System.Windows.Forms.CheckBox).Checked;
		}

		/// <summary>
		/// Mirrors the header handler for the footer's visibility.
		/// </summary>
		private void checkBoxFooterVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			currentItem.Footer.Visible = (sender as System.Windows.Forms.CheckBox).Checked;
		}

		private void textBoxHeader_TextChanged(object sender, System.EventArgs e)
		{
			// Header text follows every keystroke, whereas the legend name is written only on
			// Validated.
			currentItem.Header.Text = (sender as System.Windows.Forms.TextBox).Text;
		}

		private void textBoxFooter_TextChanged(object sender, System.EventArgs e)
		{
			// Footer text also follows every keystroke, including the text loaded by
			// OnSelectionChange.
			currentItem.Footer.Text = (sender as System.Windows.Forms.TextBox).Text;
		}
	}
}
