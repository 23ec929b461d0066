/*
 * Provides a designer pane that shows the selected chart Legend in its controls and writes each
 * control edit straight back to that Legend. The host sets CollMgr and Control, then calls
 * OnSelectionChange when the selection changes. The currentItem field is the state that every
 * handler writes through. Control fills the dock-to list from the chart areas, and
 * OnCollectionChange reloads it when that collection changes. OnItemAddEvent builds new legends,
 * and ActivateItem consumes the tail of a selection path to pick a legend and a tab.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	/// <summary>
	/// The host drives this pane only through the IDesignerPane members below; the rest are event
	/// handlers wired in InitializeComponent.
	/// </summary>
	internal class LegendsPage : System.Windows.Forms.UserControl, GrapeCity.ActiveReports.Chart.Win.GridSelection.IDesignerPane
	{
		#region UI Controls Variable declarations
		private FlatTextBox textBoxName;
		private System.Windows.Forms.Label labelName;		
		private YaPanel panelCaption;
		private ToolBarFont tbarFont;
		private YaPanel panelPosition;
		private FlatComboBox comboBoxDockTo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbInsideArea;
		private System.Windows.Forms.CheckBox cbVisible;
		private FlatComboBox comboBoxAlign;
		private System.Windows.Forms.Label label4;
		private FlatNumericUpDown nudMarginX;
		private FlatNumericUpDown nudMarginY;
		private System.Windows.Forms.RadioButton rbStyleColumn;
		private System.Windows.Forms.RadioButton rbStyleRow;
		private RadioButton rbStyleTable;
		private System.Windows.Forms.Label label5;
		private FlatNumericUpDown nudRows;
		private FlatNumericUpDown nudColumns;
		private System.Windows.Forms.Label label6;
		private YaPanel panelGridLayout;
		private TabControlEx tabControlProperties;
		private System.Windows.Forms.TabPage tabPage1;
		private TabPage tabPageTitles;
		private YaPanel panelHeader;
		private YaPanel panel1;
		private FlatTextBox textBoxFooter;
		private ToolBarFont toolBarFontFooter;
		private FlatTextBox textBoxHeader;
		private ToolBarFont toolBarFontHeader;
		private CheckBox checkBoxFooterVisible;
		private CheckBox checkBoxHeaderVisible;		
		#endregion
		/// <summary>
		/// Nothing shown assigns this, so it stays null and Dispose must check it before disposing.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Chart whose ChartAreas populate comboBoxDockTo; it is set through the Control property.
		/// </summary>
		private SharpGraph graphControl;
		/// <summary>
		/// Collection editor used for unique names, renaming and selection; it may be null, so
		/// callers check it before use.
		/// </summary>
		private CollectionEditor collMgr;		
		
		public LegendsPage()
		{			
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
			// Properties stay disabled until OnSelectionChange receives a Legend.
			tabControlProperties.Enabled = false;
			// Designer items are replaced by nine alignments, each wrapped with its enum type;
			// comboBoxAlign_SelectedIndexChanged casts the wrapped Item back to Alignment.
			comboBoxAlign.Items.Clear();
			foreach (Alignment item in new Alignment[] { Alignment.BottomCenter, 
													   Alignment.BottomLeft, 
													   Alignment.BottomRight, 
													   Alignment.Center, 
													   Alignment.MiddleLeft,
													   Alignment.MiddleRight,
													   Alignment.TopCenter,
													   Alignment.TopLeft, 
													   Alignment.TopRight })
			{
				comboBoxAlign.Items.Add(new CollectionHelper.LocalizableListItem(item, typeof(Alignment)));
			}
		}

        /// <summary>
        /// Runs after InitializeComponent, so these resource strings override the texts applied by
        /// ApplyResources there.
        /// </summary>
        private void LocalizeComponent()
        {
			rbStyleColumn.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Layout_Style_Column;
			rbStyleRow.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Layout_Style_Row;
			rbStyleTable.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Layout_Style_Table;
			label1.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Alignment;
			label2.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_DockTo;
            label4.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Margin;
			label5.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Layout_Style_Table_Rows;
			label6.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Layout_Style_Table_Columns;
			this.panelGridLayout.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Title_Layout;
			this.labelName.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Name;
			this.panelCaption.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Title_Caption;
			this.panelPosition.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Title_Position;
			this.cbInsideArea.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_InsideArea;
			this.cbVisible.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Visible;
			this.tabPage1.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_LabelPage;
			this.checkBoxFooterVisible.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_FooterVisible;
			this.panel1.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Footer;
			this.checkBoxHeaderVisible.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_HeaderVisible;
			this.panelHeader.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_Header;
			this.tabPageTitles.Text = Win.Globalization.ResourceStrings.Designer_LegendPage_TitlesTab;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            this.nudMarginY.Validated += new System.EventHandler(this.nudMarginY_ValueChanged);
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
            this.nudMarginX.Validated += new System.EventHandler(this.nudMarginX_ValueChanged);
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
				
		public GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor CollMgr
		{
			set
			{
				this.collMgr = value;				
			}
		}

		public GrapeCity.ActiveReports.Chart.Win.Designer.ChartDesignerForm Form
		{
			set
			{				
			}	
		}

		public GrapeCity.ActiveReports.Chart.Win.SharpGraph Control
		{
			set
			{
				this.graphControl = value;
				// The dock-to list must be filled before a legend is shown, because
				// OnSelectionChange selects from it.
				CollectionHelper.LoadCollection(graphControl.ChartAreas, comboBoxDockTo, true);
			}
		}
		
		/// <summary>
		/// Only chart-area changes affect this page, and they reload the dock-to list; other
		/// collection types are ignored.
		/// </summary>
		public void OnCollectionChange(CollectionType type)
		{	
			switch (type)
			{
				case CollectionType.ChartAreaCollection:
				{
					// Control may not have been set yet, so the reload is skipped.
					if (graphControl != null)
					{
						CollectionHelper.LoadCollection(graphControl.ChartAreas, comboBoxDockTo, true);						
					}
					break;
				}
				default:
				{
					
					break;
				}
			}
		}

		/// <summary>
		/// Null whenever the selection is not a Legend; handlers with a null guard then do nothing.
		/// </summary>
		Legend currentItem = null;
		public void OnSelectionChange(object selectedItem)
		{
			// Reference comparison, so reselecting the same legend does not reload the controls or
			// refire their handlers.
			if (currentItem == selectedItem)
			{
				return;
			}
			// This is assigned before the controls are loaded, so the change handlers fired by the
			// loads write back into the new legend.
			this.currentItem = selectedItem as Legend;
			tabControlProperties.Enabled = currentItem != null;
			if (currentItem!=null)
			{
				cbVisible.Checked = this.currentItem.Visible;
				cbInsideArea.Checked = this.currentItem.DockInsideArea;
				textBoxName.Text = this.currentItem.Name;
				tbarFont.InitFrom(this.currentItem.LabelsFont);
				this.comboBoxAlign.SelectedItem = new CollectionHelper.LocalizableListItem(currentItem.Alignment, typeof(Alignment));
				// The area is selected only if it is listed. Otherwise index 0 is chosen, which
				// needs at least one entry and makes the dock handler assign that area to the
				// legend.
				if (this.currentItem.DockArea != null && comboBoxDockTo.Items.Contains(this.currentItem.DockArea))
				{
					this.comboBoxDockTo.SelectedItem = this.currentItem.DockArea;
				}
				else
				{
					this.comboBoxDockTo.SelectedIndex = 0;
				}
				// Margins are editable only while the legend is docked inside the area.
				nudMarginX.Enabled = nudMarginY.Enabled = this.currentItem.DockInsideArea;
				// NumericUpDown throws if the value lies outside its range, here 0 to 999.
				nudMarginX.Value = this.currentItem.MarginX;
				nudMarginY.Value = this.currentItem.MarginY;
				// Rows and columns are capped at 10 and are loaded before the style buttons adjust
				// them.
				nudRows.Value = this.currentItem.GridLayout.Rows;
				nudColumns.Value = this.currentItem.GridLayout.Columns;
				// The style is inferred from the grid. For example, Rows=0 and Columns=3 gives
				// column style, Rows=2 and Columns=0 gives row style, and 2 by 3 gives table
				// style. With both at 0, column style wins and its handler raises Columns to 1.
				if (this.currentItem.GridLayout.Rows == 0)
				{
					rbStyleColumn.Checked = true;
				}
				else if (this.currentItem.GridLayout.Columns == 0)
				{
					rbStyleRow.Checked = true;
				}
				else
				{
					rbStyleTable.Checked = true;
				}
				checkBoxHeaderVisible.Checked = this.currentItem.Header.Visible;
				textBoxHeader.Text = this.currentItem.Header.Text;
				toolBarFontHeader.InitFrom(this.currentItem.Header);
				checkBoxFooterVisible.Checked = this.currentItem.Footer.Visible;
				textBoxFooter.Text = this.currentItem.Footer.Text;
				toolBarFontFooter.InitFrom(this.currentItem.Footer);				
			}						
		}
		
		/// <summary>
		/// A new legend gets a unique name built from "Legend" via collMgr, a header showing that
		/// name, bottom-right alignment and visibility.
		/// </summary>
		public void OnItemAddEvent(out object newItem)
		{		
			Legend l = new Legend();
			l.Name = CollectionHelper.GenerateUniqCollectionItemName("Legend", collMgr);
			l.Header.Text = l.Name;
			l.Alignment = Alignment.BottomRight; l.Visible = true;
			newItem = l;			
		}

		/// <summary>
		/// Treats parentCollection as a path whose last element is the item to activate. Empty
		/// returns true and does nothing. A last element that is not exactly a Legend returns
		/// false. Otherwise the legend is selected and popped, and if a Title sits before it, the
		/// titles tab opens. For example, [Title, Legend] leaves [Title] and shows tabPageTitles.
		/// </summary>
		public bool ActivateItem(ArrayList parentCollection)
		{
			int index = parentCollection.Count;
			if (index == 0)
				return true;
			if (parentCollection[index - 1].GetType() != typeof(Legend))
				return false;

			if (this.collMgr != null) 
				this.collMgr.SelectedItem = parentCollection[index - 1];
			parentCollection.RemoveAt(index = index - 1);
			if (index > 0 && parentCollection[index - 1].GetType() == typeof(Title))
				this.tabControlProperties.SelectedTab = this.tabPageTitles;
			return true;
		}

		private void textBoxName_Validated(object sender, System.EventArgs e)
		{
			// The name is committed only on Validated, not per keystroke, and the editor is then
			// told to refresh the displayed name.
			this.currentItem.Name = (sender as System.Windows.Forms.TextBox).Text;
			if (this.collMgr != null)
			{
				this.collMgr.UpdateItemName(this.currentItem);
			}
		}

		private void comboBoxAlign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CollectionHelper.LocalizableListItem i = comboBoxAlign.SelectedItem as CollectionHelper.LocalizableListItem;
			if (this.currentItem != null)
			{
				this.currentItem.Alignment = (Alignment)i.Item;
			}
		}

		private void comboBoxDockTo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ChartArea ca = this.comboBoxDockTo.SelectedItem as ChartArea;
			if (currentItem != null)
			{
				// The area is assigned only when it actually differs from the current one.
				if (currentItem.DockArea != ca)
				{
					currentItem.DockArea = ca;
				}
			}
		}

		private void cbInsideArea_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.currentItem != null)
			{
				this.currentItem.DockInsideArea = cbInsideArea.Checked;
				// Keeps the margin boxes' enabled state in step with the checkbox.
				nudMarginX.Enabled = nudMarginY.Enabled = this.currentItem.DockInsideArea;
			}
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.currentItem != null)
			{
				this.currentItem.Visible = cbVisible.Checked;
			}
		}

		private void nudMarginX_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.currentItem != null)
			{
				// The decimal value is truncated to int; the boxes step by 4.
				this.currentItem.MarginX = (int)nudMarginX.Value;				
			}
		}

		private void nudMarginY_ValueChanged(object sender, System.EventArgs e)
		{			
			this.currentItem.MarginY = (int)nudMarginY.Value;
		}

		private void rbStyleColumn_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged also fires on the button being unchecked, so only the newly checked
			// one acts.
			if (!rbStyleColumn.Checked)
				return;
			// Rows' minimum is lowered before Rows is set to 0, because a value below Minimum
			// throws. For example, Columns 0 becomes 1, and Columns 4 stays 4.
			nudColumns.Minimum = 1; nudRows.Minimum = 0;
			nudRows.Value = 0; nudColumns.Value = Math.Max(nudColumns.Value, 1);
			nudColumns.Enabled = true; nudRows.Enabled = false;
			currentItem.GridLayout.Rows = (int)nudRows.Value;
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void rbStyleRow_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!rbStyleRow.Checked)
				return;
			// Mirror of column style: Columns is forced to 0 and Rows to at least 1.
			nudColumns.Minimum = 0; nudRows.Minimum = 1;
			nudColumns.Value = 0; nudRows.Value = Math.Max(nudRows.Value, 1);
			nudRows.Enabled = true; nudColumns.Enabled = false;
			currentItem.GridLayout.Rows = (int)nudRows.Value;
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void rbStyleTable_CheckedChanged(object sender, System.EventArgs e)
		{
			// Table style only relaxes both minimums to 0 and enables both boxes; the grid values
			// are left as they were.
			nudColumns.Minimum = nudRows.Minimum = 0;
			nudRows.Enabled = nudColumns.Enabled = true;
		}

		/// <summary>
		/// Wired to both ValueChanged and Validated, so a typed value reaches the legend even if
		/// ValueChanged has not fired yet.
		/// </summary>
		private void nudRows_ValueChanged(object sender, System.EventArgs e)
		{
			currentItem.GridLayout.Rows = (int)nudRows.Value;
		}

		private void nudColumns_ValueChanged(object sender, System.EventArgs e)
		{
			currentItem.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void checkBoxHeaderVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			currentItem.Header.Visible = (sender as CheckBox).Checked;
		}

		private void checkBoxFooterVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			currentItem.Footer.Visible = (sender as CheckBox).Checked;
		}

		/// <summary>
		/// Header and footer text update the legend on every keystroke, unlike the name.
		/// </summary>
		private void textBoxHeader_TextChanged(object sender, EventArgs e)
		{
			currentItem.Header.Text = (sender as TextBox).Text;
		}

		private void textBoxFooter_TextChanged(object sender, EventArgs e)
		{
			currentItem.Footer.Text = (sender as TextBox).Text;
		}		
	}
}
