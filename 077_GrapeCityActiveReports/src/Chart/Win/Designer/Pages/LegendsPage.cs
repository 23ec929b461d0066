/*
 * Edits one chart Legend at a time inside the chart designer. The host supplies the chart through
 * Control and the collection editor through CollMgr, then passes each selection to
 * OnSelectionChange. OnSelectionChange copies the legend's values into the controls, and the
 * controls' event handlers write every edit straight back into currentItem, so there is no
 * separate apply step. OnItemAddEvent builds new legends, and ActivateItem takes the trailing
 * Legend off a selection path. The dock-to list is filled from the chart's areas and refilled
 * whenever that collection changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using gss = GrapeCity.ActiveReports.Chart.Win.Globalization.strings;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
    /// <summary>
    /// Page for legend properties. Its first tab holds the name, visibility, caption font, position
    /// and grid layout; its second tab holds the header and footer titles.
    /// </summary>
    internal class LegendsPage : UserControl, IDesignerItemHost
    {
        FlatTextBox textBoxName;
        Label labelName;
        YaPanel panelCaption;
        ToolBarFont tbarFont;
        YaPanel panelPosition;
        FlatComboBox comboBoxDockTo;
        Label label2;
        Label label1;
        CheckBox cbInsideArea;
        CheckBox cbVisible;
        FlatComboBox comboBoxAlign;
        Label label4;
        FlatNumericUpDown nudMarginX;
        FlatNumericUpDown nudMarginY;
        RadioButton rbStyleColumn;
        RadioButton rbStyleRow;
        RadioButton rbStyleTable;
        Label label5;
        FlatNumericUpDown nudRows;
        FlatNumericUpDown nudColumns;
        Label label6;
        YaPanel panelGridLayout;
        TabControlEx tabControlProperties;
        TabPage tabPage1;
        TabPage tabPageTitles;
        YaPanel panelHeader;
        YaPanel panel1;
        FlatTextBox textBoxFooter;
        ToolBarFont toolBarFontFooter;
        FlatTextBox textBoxHeader;
        ToolBarFont toolBarFontHeader;
        CheckBox checkBoxFooterVisible;
        CheckBox checkBoxHeaderVisible;

        // Required designer variable.
        private Container components = null;
        /// <summary>
        /// Chart whose ChartAreas fill the dock-to combo box; it stays null until the Control
        /// setter runs.
        /// </summary>
        SharpGraph graphControl;
        /// <summary>
        /// Collection editor used to generate unique names, select items and refresh a renamed
        /// item; every use is guarded against null.
        /// </summary>
        CollectionEditor collMgr;

        /// <summary>
        /// Legend being edited, or null when the selection is not a Legend; the change handlers
        /// write into this object.
        /// </summary>
        Legend currentItem;

        public LegendsPage()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set after InitializeComponent so it replaces whatever font the resources applied.
            this.Font = DefaultFontFactory.DefaultWinFormsFont;

            LocalizeComponent();

            // Stays disabled until OnSelectionChange receives a Legend.
            tabControlProperties.Enabled = false;

            // Initialize combo boxes
            comboBoxAlign.Items.Clear();
            // The nine alignments in 3x3 reading order, each wrapped so the list shows a localized
            // name while keeping the enum value.
            foreach (Alignment item in new Alignment[] { Alignment.TopLeft, Alignment.Top, Alignment.TopRight,
				Alignment.Left, Alignment.Center, Alignment.Right, Alignment.BottomLeft, Alignment.Bottom, Alignment.BottomRight })
            {
                comboBoxAlign.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(item, typeof(Alignment)));
            }
        }

        private void LocalizeComponent()
        {
            rbStyleColumn.Text = gss.LegendsPageRbStyleColumnText;
            rbStyleRow.Text = gss.LegendsPageRbStyleRowText;
            rbStyleTable.Text = gss.LegendsPageRbStyleTableText;
            label1.Text = gss.LegendsPageLabel1Text;
            label2.Text = gss.LegendsPageLabel2Text;
            label4.Text = gss.LegendsPageLabel4Text;
            label5.Text = gss.LegendsPageLabel5Text;
            label6.Text = gss.LegendsPageLabel6Text;
            panelGridLayout.Text = gss.LegendsPagePanelGridLayoutText;
            labelName.Text = gss.LegendsPageLabelNameText;
            panelCaption.Text = gss.LegendsPagePanelCaptionText;
            panelPosition.Text = gss.LegendsPagePanelPositionText;
            cbInsideArea.Text = gss.LegendsPageCbInsideAreaText;
            cbVisible.Text = gss.LegendsPageCbVisibleText;
            tabPage1.Text = gss.LegendsPageTabPage1Text;
            checkBoxFooterVisible.Text = gss.LegendsPageCheckBoxFooterVisibleText;
            panel1.Text = gss.LegendsPagePanel1Text;
            checkBoxHeaderVisible.Text = gss.LegendsPageCheckBoxHeaderVisibleText;
            panelHeader.Text = gss.LegendsPagePanelHeaderText;
            tabPageTitles.Text = gss.LegendsPageTabPageTitlesText;
        }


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
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        ///  Designer support - do not modify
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
            this.panelGridLayout.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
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
            this.panelCaption.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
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
            this.panelPosition.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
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
            this.tabControlProperties.TabFont = new System.Drawing.Font("Segoe UI", 8F);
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
            this.panel1.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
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
            this.panelHeader.TitleFont = new System.Drawing.Font("Segoe UI", 9F);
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

        /// <summary>
        /// Write-only.
        /// </summary>
        public CollectionEditor CollMgr
        {
            set { collMgr = value; }
        }

        public ChartDesignerForm Form
        {
            // The assigned value is ignored.
            set { }
        }

        /// <summary>
        /// Setting the chart also loads its areas into the dock-to list. This must happen before a
        /// legend is selected, because OnSelectionChange may set SelectedIndex to 0, which needs at
        /// least one entry.
        /// </summary>
        public SharpGraph Control
        {
            set
            {
                graphControl = value;
                // Initialize combo boxes
                GridSelection.ChartCollectionHelper.LoadCollection(graphControl.ChartAreas, comboBoxDockTo, true);
            }
        }

        /// <summary>
        /// Only changes to the ChartAreas collection matter here. Before the Control setter has run
        /// there is no chart to reload from.
        /// </summary>
        public void OnCollectionChange(CollectionType type)
        {
            if(type == CollectionType.ChartAreas)
            {
                if (graphControl != null)
                {
                    // Initialize combo boxes
                    GridSelection.ChartCollectionHelper.LoadCollection(graphControl.ChartAreas, comboBoxDockTo, true);
                }
            }
        }

        public void OnSelectionChange(object selectedItem)
        {
            // Reselecting the same object skips the reload, so controls being edited are not
            // reset.
            if (currentItem == selectedItem)
                return;

            // Assigned before the controls are filled. Their change handlers fire while the values
            // are copied in, and they write those same values back into the new legend.
            currentItem = selectedItem as Legend;
            tabControlProperties.Enabled = (currentItem != null);
            if (currentItem != null)
            {
                cbVisible.Checked = currentItem.Visible;
                cbInsideArea.Checked = currentItem.DockInsideArea;
                textBoxName.Text = currentItem.Name;

                tbarFont.InitFrom(currentItem.LabelsFont);

                // A fresh wrapper is assigned. The combo box locates it with Equals, so the match
                // depends on how the wrapper compares.
                comboBoxAlign.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem(currentItem.Alignment, typeof(Alignment));
                // Falls back to the first entry when the legend has no dock area or its area is
                // not in the list.
                if (currentItem.DockArea==null || !comboBoxDockTo.Items.Contains(currentItem.DockArea))
                    comboBoxDockTo.SelectedIndex = 0;
                else 
                    comboBoxDockTo.SelectedItem = currentItem.DockArea;

                // Margins can only be edited while the legend docks inside its area.
                nudMarginX.Enabled = nudMarginY.Enabled = currentItem.DockInsideArea;
                nudMarginX.Value = currentItem.MarginX;
                nudMarginY.Value = currentItem.MarginY;
                // Minimums drop to 0 first, because an earlier row or column style may have left a
                // minimum of 1, and assigning 0 below a minimum throws.
                nudColumns.Minimum = nudRows.Minimum = 0;
                nudRows.Value = currentItem.GridLayout.Rows;
                nudColumns.Value = currentItem.GridLayout.Columns;
                // The layout style is inferred from the counts. Rows 0 and Columns 3 gives column
                // style; Rows 2 and Columns 0 gives row style; 2 and 3 gives table style. With
                // both counts 0, column style is chosen, and if that radio was not already checked
                // its handler raises Columns to 1 on the legend.
                if (currentItem.GridLayout.Rows == 0)
                    rbStyleColumn.Checked = true;
                else if (currentItem.GridLayout.Columns == 0)
                    rbStyleRow.Checked = true;
                else
                    rbStyleTable.Checked = true;

                checkBoxHeaderVisible.Checked = currentItem.Header.Visible;
                textBoxHeader.Text = currentItem.Header.Text;
                toolBarFontHeader.InitFrom(currentItem.Header);
                checkBoxFooterVisible.Checked = currentItem.Footer.Visible;
                textBoxFooter.Text = currentItem.Footer.Text;
                toolBarFontFooter.InitFrom(currentItem.Footer);
            }
        }

        public void OnItemAddEvent(out object newItem)
        {
            Legend legend = new Legend();
            // Name is made unique against the editor's items; the header initially shows that same
            // name.
            legend.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("Legend", collMgr);
            legend.Header.Text = legend.Name;
            legend.Alignment = Alignment.TopRight;
            legend.Visible = true;
            newItem = legend;
        }

        /// <summary>
        /// Treats the list as a selection path whose last entry is the target. An empty path
        /// returns true, and a non-Legend last entry returns false. Otherwise the legend is
        /// selected and removed from the path. For example, [..., Title, Legend] becomes [...,
        /// Title], and the titles tab is shown.
        /// </summary>
        public bool ActivateItem(ArrayList parentCollection)
        {
            int count = parentCollection.Count;
            if (count == 0)
                return true;
            if (parentCollection[count - 1].GetType() != typeof(Legend))
                return false;

            if (collMgr != null)
            {
                collMgr.SelectedItem = parentCollection[count - 1];
            }

            parentCollection.RemoveAt(--count);

            if (count > 0 && parentCollection[count - 1].GetType() == typeof(Title))
            {
                this.tabControlProperties.SelectedTab = this.tabPageTitles;
            }

            return true;
        }

        private void textBoxName_Validated(object sender, System.EventArgs e)
        {
            // Committed on Validated, not on each keystroke, then pushed to the editor so its list
            // shows the new name.
            currentItem.Name = (sender as System.Windows.Forms.TextBox).Text;
            if (collMgr != null)
                collMgr.UpdateItemName(currentItem);
        }

        private void comboBoxAlign_SelectedIndexChanged(object sender,
            System.EventArgs e)
        {
            GridSelection.ChartCollectionHelper.LocalizableListItem item = (GridSelection.ChartCollectionHelper.LocalizableListItem)comboBoxAlign.SelectedItem;
            if (currentItem != null)
            {
                currentItem.Alignment = (Alignment)item.Item;
            }
        }

        private void comboBoxDockTo_SelectedIndexChanged(object sender,
            System.EventArgs e)
        {
            // A selected entry that is not a ChartArea yields null, which clears the dock area.
            ChartArea newArea = comboBoxDockTo.SelectedItem as ChartArea;
            if (currentItem != null)
            {
                // Assigns only when the area actually changed.
                if (currentItem.DockArea != newArea)
                    currentItem.DockArea = newArea;
            }
        }

        private void cbInsideArea_CheckedChanged(object sender, System.EventArgs e)
        {
            if (currentItem != null)
            {
                currentItem.DockInsideArea = cbInsideArea.Checked;
                // Keeps the same rule used when loading: margins are enabled only for inside
                // docking.
                nudMarginX.Enabled = nudMarginY.Enabled = currentItem.DockInsideArea;
            }
        }

        private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
        {
            if (currentItem != null)
            {
                currentItem.Visible = cbVisible.Checked;
            }
        }
        private void nudMarginX_ValueChanged(object sender, System.EventArgs e)
        {
            if (currentItem != null)
            {
                // The decimal is truncated to int; the control steps by 4 up to 999.
                currentItem.MarginX = (int)nudMarginX.Value;
            }
        }

        private void nudMarginY_ValueChanged(object sender, System.EventArgs e)
        {
            currentItem.MarginY = (int)nudMarginY.Value;
        }

        private void rbStyleColumn_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged also fires on the radio that loses its check, so only the newly
            // checked one acts.
            if (!rbStyleColumn.Checked)
                return;
            // Column layout
            nudColumns.Minimum = 1;
            // Column style: rows fixed at 0 and columns at least 1. For example, columns at 0
            // become 1 and the legend gets Rows 0, Columns 1.
            nudRows.Minimum = 0;
            nudRows.Value = 0;
            nudColumns.Value = Math.Max(nudColumns.Value, 1);

            nudColumns.Enabled = true;
            nudRows.Enabled = false;

            currentItem.GridLayout.Rows = (int)nudRows.Value;
            currentItem.GridLayout.Columns = (int)nudColumns.Value;
        }

        private void rbStyleRow_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same as the column style with the roles swapped: columns fixed at 0, rows at least
            // 1.
            if (!rbStyleRow.Checked)
                return;
            // Row layout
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
        /// Runs on both check and uncheck. It only frees both counts and leaves the legend's values
        /// as they are; later edits reach the legend through the ValueChanged handlers.
        /// </summary>
        private void rbStyleTable_CheckedChanged(object sender, System.EventArgs e)
        {
            // Table layout
            nudColumns.Minimum = nudRows.Minimum = 0;

            nudRows.Enabled = nudColumns.Enabled = true;
        }

        /// <summary>
        /// Also wired to Validated, so a typed value is pushed once the control loses focus.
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
        /// Header and footer text are written on every keystroke, unlike the legend name, which
        /// waits for validation.
        /// </summary>
        private void textBoxHeader_TextChanged(object sender, System.EventArgs e)
        {
            currentItem.Header.Text = (sender as TextBox).Text;
        }

        private void textBoxFooter_TextChanged(object sender, System.EventArgs e)
        {
            currentItem.Footer.Text = (sender as TextBox).Text;
        }
    }
}
