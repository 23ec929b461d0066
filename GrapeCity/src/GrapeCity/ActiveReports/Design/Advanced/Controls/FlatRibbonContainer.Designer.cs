using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls {
  internal partial class FlatRibbonContainer {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatRibbonContainer));
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.homePanel = new System.Windows.Forms.Panel();
      this.scrollbar = new GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar();
      this.scrollablePanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
      this.bottomAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.middleAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.topAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.pictureBox4 = new System.Windows.Forms.PictureBox();
      this.justifyAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.rightAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.centerAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.leftAlignBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.pictureBox5 = new System.Windows.Forms.PictureBox();
      this.foreColorBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.backColorBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.pictureBox3 = new System.Windows.Forms.PictureBox();
      this.underlineBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.italicBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.boldBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.fontPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
      this.fontSizeComboBox = new GrapeCity.ActiveReports.Design.Controls.AdvancedCombobox();
      this.fontComboBox = new GrapeCity.ActiveReports.Design.Advanced.Controls.FontCombobox();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.deleteBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.pasteBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.copyBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.cutBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.mainPanel = new System.Windows.Forms.Panel();
      this.rtbPanel = new System.Windows.Forms.Panel();
      this.reportPanel = new System.Windows.Forms.Panel();
      this.reportInnerPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
      this.reportPanelScrollbar = new GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar();
      this.stylesheetEditorBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.reportPropertiesBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.embeddedImagesBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.reportParametersBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.reportSlicersBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.reportPartsBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.addFooterBtn = new GrapeCity.ActiveReports.Advanced.Win.Controls.ImageHoverButton();
      this.addHeaderBtn = new GrapeCity.ActiveReports.Advanced.Win.Controls.ImageHoverButton();
      this.convertToMultiSectionBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.masterDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.pictureBox6 = new System.Windows.Forms.PictureBox();
      this.bringToFrontBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.sendToBackBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.pictureBox7 = new System.Windows.Forms.PictureBox();
      this.alignToGridBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.sizeToGridBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bulletsBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.increaseIndentBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.decreaseIndentBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.alignmentPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
      this.horizontalAlignmentDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.verticalAlignmentDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.correlateSizeDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.horizontalSpacingDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.verticalSpacingDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.layoutPanelScrollbar = new GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar();
      this.layoutPanel = new System.Windows.Forms.Panel();
      this.styleNameComboBox = new GrapeCity.ActiveReports.Design.Controls.AdvancedCombobox();
      this.chartPanel = new System.Windows.Forms.Panel();
      this.plotTemplateDDBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(true, 0, 0);
      this.homePanel.SuspendLayout();
      this.scrollablePanel.SuspendLayout();
      this.chartPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      this.fontPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.mainPanel.SuspendLayout();
      this.rtbPanel.SuspendLayout();
      this.reportPanel.SuspendLayout();
      this.alignmentPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
      this.SuspendLayout();
      // 
      // homePanel
      // 
      this.homePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.homePanel, "homePanel");
      this.homePanel.Controls.Add(this.scrollbar);
      this.homePanel.Controls.Add(this.scrollablePanel);
      this.homePanel.Name = "homePanel";
      // 
      // scrollbar
      // 
      this.scrollbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.scrollbar, "scrollbar");
      this.scrollbar.ThumbColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
      this.scrollbar.ThumbHeight = 5;
      // 
      // scrollablePanel
      // 
      this.scrollablePanel.Controls.Add(this.bottomAlignBtn);
      this.scrollablePanel.Controls.Add(this.middleAlignBtn);
      this.scrollablePanel.Controls.Add(this.topAlignBtn);
      this.scrollablePanel.Controls.Add(this.pictureBox4);
      this.scrollablePanel.Controls.Add(this.justifyAlignBtn);
      this.scrollablePanel.Controls.Add(this.rightAlignBtn);
      this.scrollablePanel.Controls.Add(this.centerAlignBtn);
      this.scrollablePanel.Controls.Add(this.leftAlignBtn);
      this.scrollablePanel.Controls.Add(this.pictureBox5);
      this.scrollablePanel.Controls.Add(this.backColorBtn);
      this.scrollablePanel.Controls.Add(this.foreColorBtn);
      this.scrollablePanel.Controls.Add(this.pictureBox3);
      this.scrollablePanel.Controls.Add(this.underlineBtn);
      this.scrollablePanel.Controls.Add(this.italicBtn);
      this.scrollablePanel.Controls.Add(this.boldBtn);
      this.scrollablePanel.Controls.Add(this.pictureBox2);
      this.scrollablePanel.Controls.Add(this.fontPanel);
      this.scrollablePanel.Controls.Add(this.pictureBox1);
      this.scrollablePanel.Controls.Add(this.deleteBtn);
      this.scrollablePanel.Controls.Add(this.pasteBtn);
      this.scrollablePanel.Controls.Add(this.copyBtn);
      this.scrollablePanel.Controls.Add(this.cutBtn);
      resources.ApplyResources(this.scrollablePanel, "scrollablePanel");
      this.scrollablePanel.Name = "scrollablePanel";
      // 
      // sendToBackBtn
      // 
      this.sendToBackBtn.Active = false;
      this.sendToBackBtn.blockClick = true;
      this.sendToBackBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.sendToBackBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.sendToBackBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.sendToBackBtn, "sendToBackBtn");
      this.sendToBackBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.sendToBackBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.sendToBackBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.sendToBackBtn.IsTextShown = false;
      this.sendToBackBtn.AccessibleName = "Send to Back";
      this.sendToBackBtn.Name = "sendToBackBtn";
      this.sendToBackBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.sendToBackBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.sendToBackBtn, resources.GetString("sendToBackBtn.ToolTip"));
      this.sendToBackBtn.UseVisualStyleBackColor = false;
      this.sendToBackBtn.Click += new System.EventHandler(this.sendToBackBtn_Click);
      // 
      // bringToFrontBtn
      // 
      this.bringToFrontBtn.Active = false;
      this.bringToFrontBtn.blockClick = true;
      this.bringToFrontBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bringToFrontBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.bringToFrontBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.bringToFrontBtn, "bringToFrontBtn");
      this.bringToFrontBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.bringToFrontBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.bringToFrontBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.bringToFrontBtn.IsTextShown = false;
      this.bringToFrontBtn.AccessibleName = "Bring to Front";
      this.bringToFrontBtn.Name = "bringToFrontBtn";
      this.bringToFrontBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bringToFrontBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.bringToFrontBtn, resources.GetString("bringToFrontBtn.ToolTip"));
      this.bringToFrontBtn.UseVisualStyleBackColor = false;
      this.bringToFrontBtn.Click += new System.EventHandler(this.bringToFrontBtn_Click);
      // 
      // pictureBox6
      // 
      resources.ApplyResources(this.pictureBox6, "pictureBox6");
      this.pictureBox6.Name = "pictureBox6";
      this.pictureBox6.TabStop = false;
      // 
      // bottomAlignBtn
      // 
      this.bottomAlignBtn.Active = false;
      this.bottomAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.bottomAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.bottomAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.bottomAlignBtn, "bottomAlignBtn");
      this.bottomAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.bottomAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.bottomAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.bottomAlignBtn.IsTextShown = false;
      this.bottomAlignBtn.AccessibleName = "Align Bottoms";
      this.bottomAlignBtn.Name = "bottomAlignBtn";
      this.bottomAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bottomAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.bottomAlignBtn.UseVisualStyleBackColor = false;
      this.bottomAlignBtn.Click += new System.EventHandler(this.bottomAlignBtn_Click);
      // 
      // middleAlignBtn
      // 
      this.middleAlignBtn.Active = false;
      this.middleAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.middleAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.middleAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.middleAlignBtn, "middleAlignBtn");
      this.middleAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.middleAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.middleAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.middleAlignBtn.IsTextShown = false;
      this.middleAlignBtn.AccessibleName = "Align Middles";
      this.middleAlignBtn.Name = "middleAlignBtn";
      this.middleAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.middleAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.middleAlignBtn.UseVisualStyleBackColor = false;
      this.middleAlignBtn.Click += new System.EventHandler(this.middleAlignBtn_Click);
      // 
      // topAlignBtn
      // 
      this.topAlignBtn.Active = false;
      this.topAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.topAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.topAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.topAlignBtn, "topAlignBtn");
      this.topAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.topAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.topAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.topAlignBtn.IsTextShown = false;
      this.topAlignBtn.AccessibleName = "Align Tops";
      this.topAlignBtn.Name = "topAlignBtn";
      this.topAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.topAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.topAlignBtn.UseVisualStyleBackColor = false;
      this.topAlignBtn.Click += new System.EventHandler(this.topAlignBtn_Click);
      // 
      // pictureBox4
      // 
      resources.ApplyResources(this.pictureBox4, "pictureBox4");
      this.pictureBox4.Name = "pictureBox4";
      this.pictureBox4.TabStop = false;
      // 
      // justifyAlignBtn
      // 
      this.justifyAlignBtn.Active = false;
      this.justifyAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.justifyAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.justifyAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.justifyAlignBtn, "justifyAlignBtn");
      this.justifyAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.justifyAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.justifyAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.justifyAlignBtn.IsTextShown = false;
      this.justifyAlignBtn.AccessibleName = "Align Justify";
      this.justifyAlignBtn.Name = "justifyAlignBtn";
      this.justifyAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.justifyAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.justifyAlignBtn.UseVisualStyleBackColor = false;
      this.justifyAlignBtn.Click += new System.EventHandler(this.justifyAlignBtn_Click);
      // 
      // rightAlignBtn
      // 
      this.rightAlignBtn.Active = false;
      this.rightAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.rightAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.rightAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.rightAlignBtn, "rightAlignBtn");
      this.rightAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.rightAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.rightAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.rightAlignBtn.IsTextShown = false;
      this.rightAlignBtn.AccessibleName = "Align Right";
      this.rightAlignBtn.Name = "rightAlignBtn";
      this.rightAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.rightAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.rightAlignBtn.UseVisualStyleBackColor = false;
      this.rightAlignBtn.Click += new System.EventHandler(this.rightAlignBtn_Click);
      // 
      // centerAlignBtn
      // 
      this.centerAlignBtn.Active = false;
      this.centerAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.centerAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.centerAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.centerAlignBtn, "centerAlignBtn");
      this.centerAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.centerAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.centerAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.centerAlignBtn.IsTextShown = false;
      this.centerAlignBtn.AccessibleName = "Align Center";
      this.centerAlignBtn.Name = "centerAlignBtn";
      this.centerAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.centerAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.centerAlignBtn.UseVisualStyleBackColor = false;
      this.centerAlignBtn.Click += new System.EventHandler(this.centerAlignBtn_Click);
      // 
      // leftAlignBtn
      // 
      this.leftAlignBtn.Active = false;
      this.leftAlignBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.leftAlignBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.leftAlignBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.leftAlignBtn, "leftAlignBtn");
      this.leftAlignBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.leftAlignBtn.HoverColor = System.Drawing.Color.Empty;
      this.leftAlignBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.leftAlignBtn.IsTextShown = false;
      this.leftAlignBtn.AccessibleName = "Align Left";
      this.leftAlignBtn.Name = "leftAlignBtn";
      this.leftAlignBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.leftAlignBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.leftAlignBtn.UseVisualStyleBackColor = false;
      this.leftAlignBtn.Click += new System.EventHandler(this.leftAlignBtn_Click);
      // 
      // pictureBox5
      // 
      resources.ApplyResources(this.pictureBox5, "pictureBox5");
      this.pictureBox5.Name = "pictureBox5";
      this.pictureBox5.TabStop = false;
      // 
      // foreColorBtn
      // 
      this.foreColorBtn.Active = false;
      this.foreColorBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.foreColorBtn.ActiveColor = System.Drawing.Color.Empty;
      this.foreColorBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.foreColorBtn.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.foreColorBtn, "foreColorBtn");
      this.foreColorBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
      this.foreColorBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.foreColorBtn.IsTextShown = false;
      this.foreColorBtn.AccessibleName = "Fore Color";
      this.foreColorBtn.Name = "foreColorBtn";
      this.foreColorBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.foreColorBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.foreColorBtn.PopUpPanel = null;
      this.foreColorBtn.ShowArrow = false;
      // 
      // backColorBtn
      // 
      this.backColorBtn.Active = false;
      this.backColorBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.backColorBtn.ActiveColor = System.Drawing.Color.Empty;
      this.backColorBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.backColorBtn.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.backColorBtn, "backColorBtn");
      this.backColorBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
      this.backColorBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.backColorBtn.IsTextShown = false;
      this.backColorBtn.AccessibleName = "Back Color";
      this.backColorBtn.Name = "backColorBtn";
      this.backColorBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.backColorBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.backColorBtn.PopUpPanel = null;
      this.backColorBtn.ShowArrow = false;
      // 
      // pictureBox3
      // 
      resources.ApplyResources(this.pictureBox3, "pictureBox3");
      this.pictureBox3.Name = "pictureBox3";
      this.pictureBox3.TabStop = false;
      // 
      // underlineBtn
      // 
      this.underlineBtn.Active = false;
      this.underlineBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.underlineBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.underlineBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.underlineBtn, "underlineBtn");
      this.underlineBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.underlineBtn.HoverColor = System.Drawing.Color.Empty;
      this.underlineBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.underlineBtn.IsTextShown = false;
      this.underlineBtn.AccessibleName = "Underline";
      this.underlineBtn.Name = "underlineBtn";
      this.underlineBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.underlineBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.underlineBtn.UseVisualStyleBackColor = false;
      this.underlineBtn.Click += new System.EventHandler(this.underlineBtn_Click);
      // 
      // italicBtn
      // 
      this.italicBtn.Active = false;
      this.italicBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.italicBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.italicBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.italicBtn, "italicBtn");
      this.italicBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.italicBtn.HoverColor = System.Drawing.Color.Empty;
      this.italicBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.italicBtn.IsTextShown = false;
      this.italicBtn.AccessibleName = "Italic";
      this.italicBtn.Name = "italicBtn";
      this.italicBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.italicBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.italicBtn.UseVisualStyleBackColor = false;
      this.italicBtn.Click += new System.EventHandler(this.italicBtn_Click);
      // 
      // boldBtn
      // 
      this.boldBtn.Active = false;
      this.boldBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.boldBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.boldBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.boldBtn, "boldBtn");
      this.boldBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.boldBtn.HoverColor = System.Drawing.Color.Empty;
      this.boldBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.boldBtn.IsTextShown = false;
      this.boldBtn.AccessibleName = "Bold";
      this.boldBtn.Name = "boldBtn";
      this.boldBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.boldBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.boldBtn.UseVisualStyleBackColor = false;
      this.boldBtn.Click += new System.EventHandler(this.boldBtn_Click);
      // 
      // pictureBox2
      // 
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      // 
      // fontPanel
      // 
      this.fontPanel.Controls.Add(this.fontSizeComboBox);
      this.fontPanel.Controls.Add(this.fontComboBox);
      this.fontPanel.Controls.Add(this.styleNameComboBox);
      resources.ApplyResources(this.fontPanel, "fontPanel");
      this.fontPanel.Name = "fontPanel";
      // 
      // fontSizeComboBox
      // 
      this.fontSizeComboBox.HoverItemBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
      this.fontSizeComboBox.ListMaxHeight = 360;
      this.fontSizeComboBox.ListWidth = 80;
      resources.ApplyResources(this.fontSizeComboBox, "fontSizeComboBox");
      this.fontSizeComboBox.AccessibleName = "Font Sizes";
      this.fontSizeComboBox.Name = "fontSizeComboBox";
      this.fontSizeComboBox.SelectedIndex = -1;
      this.fontSizeComboBox.SelectedItem = null;
      this.fontSizeComboBox.SelectedItemBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
      this.fontSizeComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.fontSizeComboBox.SelectedItemChanged += new System.EventHandler(this.fontSizeComboBox_SelectionChangeCommitted);
      // 
      // fontComboBox
      // 
      resources.ApplyResources(this.fontComboBox, "fontComboBox");
      this.fontComboBox.ListMaxHeight = 360;
      this.fontComboBox.ListWidth = 250;
      this.fontComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.fontComboBox.AccessibleName = "Font Names";
      this.fontComboBox.Name = "fontComboBox";
      this.fontComboBox.SelectedIndex = -1;
      this.fontComboBox.SelectedItem = null;
      this.fontComboBox.SelectedItemChanged += new System.EventHandler(this.OnFontSelected);
      // 
      // styleNameComboBox
      // 
      this.styleNameComboBox.HoverItemBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
      this.styleNameComboBox.ListMaxHeight = 360;
      this.styleNameComboBox.ListWidth = 250;
      resources.ApplyResources(this.styleNameComboBox, "styleNameComboBox");
      this.styleNameComboBox.AccessibleName = "Font Sizes";
      this.styleNameComboBox.Name = "styleNameComboBox";
      this.styleNameComboBox.SelectedIndex = -1;
      this.styleNameComboBox.SelectedItem = null;
      this.styleNameComboBox.SelectedItemBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
      this.styleNameComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.styleNameComboBox.SelectedItemChanged += new System.EventHandler(this.styleNameComboBox_SelectionChangeCommitted);
      this.styleNameComboBox.Size = new System.Drawing.Size(161, 40);
      this.styleNameComboBox.Dock = DockStyle.Left;
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // deleteBtn
      // 
      this.deleteBtn.Active = false;
      this.deleteBtn.ActiveColor = System.Drawing.Color.Empty;
      this.deleteBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.deleteBtn, "deleteBtn");
      this.deleteBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.deleteBtn.HoverColor = System.Drawing.Color.Empty;
      this.deleteBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.deleteBtn.IsTextShown = false;
      this.deleteBtn.AccessibleName = "Delete";
      this.deleteBtn.Name = "deleteBtn";
      this.deleteBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.deleteBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.deleteBtn.UseVisualStyleBackColor = false;
      this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
      // 
      // pasteBtn
      // 
      this.pasteBtn.Active = false;
      this.pasteBtn.ActiveColor = System.Drawing.Color.Empty;
      this.pasteBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.pasteBtn, "pasteBtn");
      this.pasteBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.pasteBtn.HoverColor = System.Drawing.Color.Empty;
      this.pasteBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.pasteBtn.IsTextShown = false;
      this.pasteBtn.AccessibleName = "Paste";
      this.pasteBtn.Name = "pasteBtn";
      this.pasteBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.pasteBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.pasteBtn.UseVisualStyleBackColor = false;
      this.pasteBtn.Click += new System.EventHandler(this.pasteBtn_Click);
      // 
      // copyBtn
      // 
      this.copyBtn.Active = false;
      this.copyBtn.ActiveColor = System.Drawing.Color.Empty;
      this.copyBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.copyBtn, "copyBtn");
      this.copyBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.copyBtn.HoverColor = System.Drawing.Color.Empty;
      this.copyBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.copyBtn.IsTextShown = false;
      this.copyBtn.AccessibleName = "Copy";
      this.copyBtn.Name = "copyBtn";
      this.copyBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.copyBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.copyBtn.UseVisualStyleBackColor = false;
      this.copyBtn.Click += new System.EventHandler(this.copyBtn_Click);
      // 
      // cutBtn
      // 
      this.cutBtn.Active = false;
      this.cutBtn.ActiveColor = System.Drawing.Color.Empty;
      this.cutBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.cutBtn, "cutBtn");
      this.cutBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.cutBtn.HoverColor = System.Drawing.Color.Empty;
      this.cutBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.cutBtn.IsTextShown = false;
      this.cutBtn.AccessibleName = "Cut";
      this.cutBtn.Name = "cutBtn";
      this.cutBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.cutBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.cutBtn.UseVisualStyleBackColor = false;
      this.cutBtn.Click += new System.EventHandler(this.cutBtn_Click);
      // 
      // mainPanel
      // 
      this.mainPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.mainPanel.Controls.Add(this.homePanel);
      this.mainPanel.Controls.Add(this.reportPanel);
      this.mainPanel.Controls.Add(this.rtbPanel);
      this.mainPanel.Controls.Add(this.layoutPanel);
      this.mainPanel.Controls.Add(this.chartPanel);
      resources.ApplyResources(this.mainPanel, "mainPanel");
      this.mainPanel.Name = "mainPanel";
      // 
      // chartPanel
      // 
      this.chartPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.chartPanel, "chartPanel");
      this.chartPanel.Controls.Add(this.plotTemplateDDBtn);
      // 
      // rtbPanel
      // 
      this.rtbPanel.Controls.Add(this.decreaseIndentBtn);
      this.rtbPanel.Controls.Add(this.increaseIndentBtn);
      this.rtbPanel.Controls.Add(this.bulletsBtn);
      resources.ApplyResources(this.rtbPanel, "rtbPanel");
      this.rtbPanel.Name = "rtbPanel";
      // 
      // alignmentPanel
      // 
      this.alignmentPanel.Controls.Add(this.verticalSpacingDDBtn);
      this.alignmentPanel.Controls.Add(this.horizontalSpacingDDBtn);
      this.alignmentPanel.Controls.Add(this.correlateSizeDDBtn);
      this.alignmentPanel.Controls.Add(this.verticalAlignmentDDBtn);
      this.alignmentPanel.Controls.Add(this.horizontalAlignmentDDBtn);
      this.alignmentPanel.Controls.Add(this.pictureBox7);
      this.alignmentPanel.Controls.Add(this.sendToBackBtn);
      this.alignmentPanel.Controls.Add(this.bringToFrontBtn);
      this.alignmentPanel.Controls.Add(this.pictureBox6);
      this.alignmentPanel.Controls.Add(this.sizeToGridBtn);
      this.alignmentPanel.Controls.Add(this.alignToGridBtn);
      this.alignmentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      resources.ApplyResources(this.alignmentPanel, "alignmentPanel");
      this.alignmentPanel.Name = "alignmentPanel";
      this.alignmentPanel.AutoScroll = false;
      this.alignmentPanel.HorizontalScroll.Maximum = 0;
      this.alignmentPanel.HorizontalScroll.Visible = false;
      this.alignmentPanel.VerticalScroll.Maximum = 0;
      this.alignmentPanel.VerticalScroll.Visible = false;
      this.alignmentPanel.AutoScroll = true;
      // 
      // reportPanel
      // 
      this.reportPanel.Controls.Add(this.reportPanelScrollbar);
      this.reportPanel.Controls.Add(this.reportInnerPanel);
      resources.ApplyResources(this.reportPanel, "reportPanel");
      this.reportPanel.Name = "reportPanel";
      // 
      // reportInnerPanel
      // 
      this.reportInnerPanel.Controls.Add(this.convertToMultiSectionBtn);
      this.reportInnerPanel.Controls.Add(this.masterDDBtn);
      this.reportInnerPanel.Controls.Add(this.stylesheetEditorBtn);
      this.reportInnerPanel.Controls.Add(this.reportPropertiesBtn);
      this.reportInnerPanel.Controls.Add(this.embeddedImagesBtn);
      this.reportInnerPanel.Controls.Add(this.reportParametersBtn);
      this.reportInnerPanel.Controls.Add(this.reportSlicersBtn);
      this.reportInnerPanel.Controls.Add(this.reportPartsBtn);
      this.reportInnerPanel.Controls.Add(this.addFooterBtn);
      this.reportInnerPanel.Controls.Add(this.addHeaderBtn);
      this.reportInnerPanel.Name = "reportInnerPanel";
      this.reportInnerPanel.Location = new System.Drawing.Point(0, 0);
      this.reportInnerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.reportInnerPanel.Size = new System.Drawing.Size(1300, 40);
      this.reportInnerPanel.AutoScroll = false;
      this.reportInnerPanel.HorizontalScroll.Maximum = 0;
      this.reportInnerPanel.HorizontalScroll.Visible = false;
      this.reportInnerPanel.VerticalScroll.Maximum = 0;
      this.reportInnerPanel.VerticalScroll.Visible = false;
      this.reportInnerPanel.AutoScroll = true;
      // 
      // reportPanelScrollbar
      // 
      this.reportPanelScrollbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.reportPanelScrollbar, "reportPanelScrollbar");
      this.reportPanelScrollbar.ThumbColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
      this.reportPanelScrollbar.ThumbHeight = 5;
      this.reportPanelScrollbar.Name = "reportPanelScrollbar";
      this.reportPanelScrollbar.Dock = DockStyle.Bottom;
      this.reportPanelScrollbar.Location = new System.Drawing.Point(0, 40);
      this.reportPanelScrollbar.Size = new System.Drawing.Size(1300, 0);
      // 
      // stylesheetEditorBtn
      // 
      this.stylesheetEditorBtn.Active = false;
      this.stylesheetEditorBtn.ActiveColor = System.Drawing.Color.Empty;
      this.stylesheetEditorBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.stylesheetEditorBtn, "stylesheetEditorBtn");
      this.stylesheetEditorBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.stylesheetEditorBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.stylesheetEditorBtn.IsTextShown = true;
      this.stylesheetEditorBtn.Name = "stylesheetEditorBtn";
      this.stylesheetEditorBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.stylesheetEditorBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.stylesheetEditorBtn, resources.GetString("stylesheetEditorBtn.ToolTip"));
      this.stylesheetEditorBtn.Click += new System.EventHandler(this.OpenStylesheetEditor);
      // 
      // reportPropertiesBtn
      // 
      this.reportPropertiesBtn.Active = false;
      this.reportPropertiesBtn.ActiveColor = System.Drawing.Color.Empty;
      this.reportPropertiesBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.reportPropertiesBtn, "reportPropertiesBtn");
      this.reportPropertiesBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.reportPropertiesBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.reportPropertiesBtn.IsTextShown = true;
      this.reportPropertiesBtn.Name = "reportPropertiesBtn";
      this.reportPropertiesBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.reportPropertiesBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.reportPropertiesBtn, resources.GetString("reportPropertiesBtn.ToolTip"));
      this.reportPropertiesBtn.Click += new System.EventHandler(this.OpenReportPropertiesWindow);
      // 
      // embeddedImagesBtn
      // 
      this.embeddedImagesBtn.Active = false;
      this.embeddedImagesBtn.ActiveColor = System.Drawing.Color.Empty;
      this.embeddedImagesBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.embeddedImagesBtn, "embeddedImagesBtn");
      this.embeddedImagesBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.embeddedImagesBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.embeddedImagesBtn.IsTextShown = true;
      this.embeddedImagesBtn.Name = "embeddedImagesBtn";
      this.embeddedImagesBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.embeddedImagesBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.embeddedImagesBtn, resources.GetString("embeddedImagesBtn.ToolTip"));
      this.embeddedImagesBtn.Click += new System.EventHandler(this.OpenEmdeddedImagesCollection);
      // 
      // reportParametersBtn
      // 
      this.reportParametersBtn.Active = false;
      this.reportParametersBtn.ActiveColor = System.Drawing.Color.Empty;
      this.reportParametersBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.reportParametersBtn, "reportParametersBtn");
      this.reportParametersBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.reportParametersBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.reportParametersBtn.IsTextShown = true;
      this.reportParametersBtn.Name = "reportParametersBtn";
      this.reportParametersBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.reportParametersBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.reportParametersBtn, resources.GetString("reportParametersBtn.ToolTip"));
      this.reportParametersBtn.Click += new System.EventHandler(this.OpenReportParametersWindow);
      // 
      // reportSlicersBtn
      // 
      this.reportSlicersBtn.Active = false;
      this.reportSlicersBtn.ActiveColor = System.Drawing.Color.Empty;
      this.reportSlicersBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.reportSlicersBtn, "reportSlicersBtn");
      this.reportSlicersBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.reportSlicersBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.reportSlicersBtn.IsTextShown = true;
      this.reportSlicersBtn.Name = "reportSlicersBtn";
      this.reportSlicersBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.reportSlicersBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.reportSlicersBtn, resources.GetString("reportSlicersBtn.ToolTip"));
      this.reportSlicersBtn.Click += new System.EventHandler(this.OpenReportSlicersWindow);
      // 
      // reportPartsBtn
      // 
      this.reportPartsBtn.Active = false;
      this.reportPartsBtn.ActiveColor = System.Drawing.Color.Empty;
      this.reportPartsBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.reportPartsBtn, "reportPartsBtn");
      this.reportPartsBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.reportPartsBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.reportPartsBtn.IsTextShown = true;
      this.reportPartsBtn.Name = "reportPartsBtn";
      this.reportPartsBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.reportPartsBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.reportPartsBtn, resources.GetString("reportPartsBtn.ToolTip"));
      this.reportPartsBtn.Click += new System.EventHandler(this.OpenReportPartsWindow);
      // 
      // addFooterBtn
      // 
      this.addFooterBtn.Active = false;
      this.addFooterBtn.ActiveColor = System.Drawing.Color.Empty;
      this.addFooterBtn.ActiveFontColor = System.Drawing.Color.Black;
      this.addFooterBtn.ActiveImage = null;
      this.addFooterBtn.ActiveText = null;
      resources.ApplyResources(this.addFooterBtn, "addFooterBtn");
      this.addFooterBtn.ForeColor = System.Drawing.Color.Black;
      this.addFooterBtn.HoverColor = System.Drawing.Color.Empty;
      this.addFooterBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.addFooterBtn.InActiveImage = null;
      this.addFooterBtn.InActiveText = null;
      this.addFooterBtn.IsTextShown = true;
      this.addFooterBtn.Name = "addFooterBtn";
      this.addFooterBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.addFooterBtn.NonActiveFontColor = System.Drawing.Color.Black;
      this.addFooterBtn.UseVisualStyleBackColor = false;
      this.addFooterBtn.Click += new System.EventHandler(this.addFooterBtn_Click);
      // 
      // addHeaderBtn
      // 
      this.addHeaderBtn.Active = false;
      this.addHeaderBtn.ActiveColor = System.Drawing.Color.Empty;
      this.addHeaderBtn.ActiveFontColor = System.Drawing.Color.Black;
      this.addHeaderBtn.ActiveImage = null;
      this.addHeaderBtn.ActiveText = null;
      resources.ApplyResources(this.addHeaderBtn, "addHeaderBtn");
      this.addHeaderBtn.ForeColor = System.Drawing.Color.Black;
      this.addHeaderBtn.HoverColor = System.Drawing.Color.Empty;
      this.addHeaderBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.addHeaderBtn.InActiveImage = null;
      this.addHeaderBtn.InActiveText = null;
      this.addHeaderBtn.IsTextShown = true;
      this.addHeaderBtn.Name = "addHeaderBtn";
      this.addHeaderBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.addHeaderBtn.NonActiveFontColor = System.Drawing.Color.Black;
      this.addHeaderBtn.UseVisualStyleBackColor = false;
      this.addHeaderBtn.Click += new System.EventHandler(this.addHeaderBtn_Click);
      // 
      // convertToMultiSectionBtn
      // 
      this.convertToMultiSectionBtn.Active = false;
      this.convertToMultiSectionBtn.ActiveColor = System.Drawing.Color.Empty;
      this.convertToMultiSectionBtn.ActiveFontColor = System.Drawing.Color.Black;
      resources.ApplyResources(this.convertToMultiSectionBtn, "convertToMultiSectionBtn");
      this.convertToMultiSectionBtn.ForeColor = System.Drawing.Color.Black;
      this.convertToMultiSectionBtn.HoverColor = System.Drawing.Color.Empty;
      this.convertToMultiSectionBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.convertToMultiSectionBtn.IsTextShown = true;
      this.convertToMultiSectionBtn.Name = "convertToMultiSectionBtn";
      this.convertToMultiSectionBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.convertToMultiSectionBtn.NonActiveFontColor = System.Drawing.Color.Black;
      this.convertToMultiSectionBtn.UseVisualStyleBackColor = false;
      this.convertToMultiSectionBtn.Click += new System.EventHandler(this.convertToMultiSectionBtn_Click);
      // 
      // masterDDBtn
      // 
      this.masterDDBtn.Active = false;
      this.masterDDBtn.ActiveColor = System.Drawing.Color.Empty;
      this.masterDDBtn.ActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.masterDDBtn, "masterDDBtn");
      this.masterDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.masterDDBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.masterDDBtn.IsTextShown = true;
      this.masterDDBtn.Name = "masterDDBtn";
      this.masterDDBtn.NonActiveColor = System.Drawing.Color.Empty;
      this.masterDDBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.masterDDBtn.ShowArrow = true;
      this.masterDDBtn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.toolTip.SetToolTip(this.masterDDBtn, resources.GetString("masterDDBtn.ToolTip"));
      // 
      // pictureBox6
      // 
      resources.ApplyResources(this.pictureBox6, "pictureBox6");
      this.pictureBox6.Name = "pictureBox6";
      this.pictureBox6.TabStop = false;
      // 
      // pictureBox7
      // 
      resources.ApplyResources(this.pictureBox7, "pictureBox7");
      this.pictureBox7.Name = "pictureBox7";
      this.pictureBox7.TabStop = false;
      // 
      // alignToGridBtn
      // 
      this.alignToGridBtn.Active = false;
      this.alignToGridBtn.blockClick = true;
      this.alignToGridBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.alignToGridBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.alignToGridBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.alignToGridBtn, "alignToGridBtn");
      this.alignToGridBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.alignToGridBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.alignToGridBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.alignToGridBtn.IsTextShown = false;
      this.alignToGridBtn.AccessibleName = "Align to Grid";
      this.alignToGridBtn.Name = "alignToGridBtn";
      this.alignToGridBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.alignToGridBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.alignToGridBtn, resources.GetString("alignToGridBtn.ToolTip"));
      this.alignToGridBtn.UseVisualStyleBackColor = false;
      this.alignToGridBtn.Click += new System.EventHandler(this.AlignItemToGrid);
      // 
      // sizeToGridBtn
      // 
      this.sizeToGridBtn.Active = false;
      this.sizeToGridBtn.blockClick = true;
      this.sizeToGridBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.sizeToGridBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.sizeToGridBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.sizeToGridBtn, "sizeToGridBtn");
      this.sizeToGridBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.sizeToGridBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.sizeToGridBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.sizeToGridBtn.IsTextShown = false;
      this.sizeToGridBtn.AccessibleName = "Size to Grid";
      this.sizeToGridBtn.Name = "sizeToGridBtn";
      this.sizeToGridBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.sizeToGridBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      this.toolTip.SetToolTip(this.sizeToGridBtn, resources.GetString("sizeToGridBtn.ToolTip"));
      this.sizeToGridBtn.UseVisualStyleBackColor = false;
      this.sizeToGridBtn.Click += new System.EventHandler(this.SizeItemToGrid);
      // 
      // bulletsBtn
      // 
      this.bulletsBtn.Active = false;
      this.bulletsBtn.blockClick = true;
      this.bulletsBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bulletsBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.bulletsBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bulletsBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.bulletsBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.bulletsBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.bulletsBtn.IsTextShown = false;
      this.bulletsBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.bulletsBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.bulletsBtn, "bulletsBtn");
      this.bulletsBtn.AccessibleName = "Bullets";
      this.bulletsBtn.Name = "bulletsBtn";
      this.toolTip.SetToolTip(this.bulletsBtn, resources.GetString("bulletsBtn.ToolTip"));
      this.bulletsBtn.UseVisualStyleBackColor = false;
      this.bulletsBtn.Click += new System.EventHandler(this.InsertBulletsToRTB);
      // 
      // increaseIndentBtn
      // 
      this.increaseIndentBtn.Active = false;
      this.increaseIndentBtn.blockClick = true;
      this.increaseIndentBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.increaseIndentBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.increaseIndentBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.increaseIndentBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.increaseIndentBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.increaseIndentBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.increaseIndentBtn.IsTextShown = false;
      this.increaseIndentBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.increaseIndentBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.increaseIndentBtn, "increaseIndentBtn");
      this.increaseIndentBtn.AccessibleName = "Increase Indent";
      this.increaseIndentBtn.Name = "increaseIndentBtn";
      this.toolTip.SetToolTip(this.increaseIndentBtn, resources.GetString("increaseIndentBtn.ToolTip"));
      this.increaseIndentBtn.UseVisualStyleBackColor = false;
      this.increaseIndentBtn.Click += new System.EventHandler(this.IncreaseIndentRTB);
      // 
      // decreaseIndentBtn
      // 
      this.decreaseIndentBtn.Active = false;
      this.decreaseIndentBtn.blockClick = true;
      this.decreaseIndentBtn.ActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.decreaseIndentBtn.ActiveFontColor = System.Drawing.Color.Empty;
      this.decreaseIndentBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.decreaseIndentBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
      this.decreaseIndentBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.decreaseIndentBtn.HoverFontColor = System.Drawing.Color.Empty;
      this.decreaseIndentBtn.IsTextShown = false;
      this.decreaseIndentBtn.NonActiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.decreaseIndentBtn.NonActiveFontColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.decreaseIndentBtn, "decreaseIndentBtn");
      this.decreaseIndentBtn.AccessibleName = "Decrease Indent";
      this.decreaseIndentBtn.Name = "decreaseIndentBtn";
      this.toolTip.SetToolTip(this.decreaseIndentBtn, resources.GetString("decreaseIndentBtn.ToolTip"));
      this.decreaseIndentBtn.UseVisualStyleBackColor = false;
      this.decreaseIndentBtn.Click += new System.EventHandler(this.DecreaseIndentRTB);
      // 
      // horizontalAlignmentDDBtn
      // 
      resources.ApplyResources(this.horizontalAlignmentDDBtn, "horizontalAlignmentDDBtn");
      this.horizontalAlignmentDDBtn.Name = "horizontalAlignmentDDBtn";
      this.horizontalAlignmentDDBtn.Size = new System.Drawing.Size(170, 40);
      this.horizontalAlignmentDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.horizontalAlignmentDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.horizontalAlignmentDDBtn.ShowArrow = true;
      this.horizontalAlignmentDDBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.horizontalAlignmentDDBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.toolTip.SetToolTip(this.horizontalAlignmentDDBtn, resources.GetString("horizontalAlignmentDDBtn.ToolTip"));
      // 
      // verticalAlignmentDDBtn
      // 
      resources.ApplyResources(this.verticalAlignmentDDBtn, "verticalAlignmentDDBtn");
      this.verticalAlignmentDDBtn.Name = "verticalAlignmentDDBtn";
      this.verticalAlignmentDDBtn.Size = new System.Drawing.Size(150, 40);
      this.verticalAlignmentDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.verticalAlignmentDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.verticalAlignmentDDBtn.ShowArrow = true;
      this.verticalAlignmentDDBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.verticalAlignmentDDBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.toolTip.SetToolTip(this.verticalAlignmentDDBtn, resources.GetString("verticalAlignmentDDBtn.ToolTip"));
      // 
      // correlateSizeDDBtn
      // 
      resources.ApplyResources(this.correlateSizeDDBtn, "correlateSizeDDBtn");
      this.correlateSizeDDBtn.Name = "correlateSizeDDBtn";
      this.correlateSizeDDBtn.Size = new System.Drawing.Size(200, 40);
      this.correlateSizeDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.correlateSizeDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.correlateSizeDDBtn.ShowArrow = true;
      this.correlateSizeDDBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.correlateSizeDDBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.toolTip.SetToolTip(this.correlateSizeDDBtn, resources.GetString("correlateSizeDDBtn.ToolTip"));
      // 
      // horizontalSpacingDDBtn
      // 
      resources.ApplyResources(this.horizontalSpacingDDBtn, "horizontalSpacingDDBtn");
      this.horizontalSpacingDDBtn.Name = "horizontalSpacingDDBtn";
      this.horizontalSpacingDDBtn.Size = new System.Drawing.Size(180, 40);
      this.horizontalSpacingDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.horizontalSpacingDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.horizontalSpacingDDBtn.ShowArrow = true;
      this.horizontalSpacingDDBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.horizontalSpacingDDBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.toolTip.SetToolTip(this.horizontalSpacingDDBtn, resources.GetString("horizontalSpacingDDBtn.ToolTip"));
      // 
      // verticalSpacingDDBtn
      // 
      resources.ApplyResources(this.verticalSpacingDDBtn, "verticalSpacingDDBtn");
      this.verticalSpacingDDBtn.Name = "verticalSpacingDDBtn";
      this.verticalSpacingDDBtn.Size = new System.Drawing.Size(160, 40);
      this.verticalSpacingDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.verticalSpacingDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.verticalSpacingDDBtn.ShowArrow = true;
      this.verticalSpacingDDBtn.Dock = System.Windows.Forms.DockStyle.Left;
      this.verticalSpacingDDBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.toolTip.SetToolTip(this.verticalSpacingDDBtn, resources.GetString("verticalSpacingDDBtn.ToolTip"));
      // 
      // layoutPanelScrollbar
      // 
      this.layoutPanelScrollbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.layoutPanelScrollbar, "layoutPanelScrollbar");
      this.layoutPanelScrollbar.ThumbColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
      this.layoutPanelScrollbar.ThumbHeight = 5;
      // 
      // layoutPanel
      // 
      this.layoutPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.layoutPanel, "layoutPanel");
      this.layoutPanel.Controls.Add(this.layoutPanelScrollbar);
      this.layoutPanel.Controls.Add(this.alignmentPanel);
      this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
      // 
      // plotTemplateDDBtn
      // 
      resources.ApplyResources(this.plotTemplateDDBtn, "plotTemplateDDBtn");
      this.plotTemplateDDBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
      this.plotTemplateDDBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
      this.plotTemplateDDBtn.ShowArrow = true;
      this.plotTemplateDDBtn.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // FlatRibbonContainer
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.mainPanel);
      this.Name = "FlatRibbonContainer";
      this.homePanel.ResumeLayout(false);
      this.scrollablePanel.ResumeLayout(false);
      this.scrollablePanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      this.fontPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.mainPanel.ResumeLayout(false);
      this.rtbPanel.ResumeLayout(false);
      this.reportPanel.ResumeLayout(false);
      this.alignmentPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
      this.chartPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Panel homePanel;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bottomAlignBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton middleAlignBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton topAlignBtn;
    private System.Windows.Forms.PictureBox pictureBox4;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton justifyAlignBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton rightAlignBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton centerAlignBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton leftAlignBtn;
    private System.Windows.Forms.PictureBox pictureBox3;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton underlineBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton italicBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton boldBtn;
    private System.Windows.Forms.PictureBox pictureBox2;
    private GrapeCity.ActiveReports.Design.Advanced.Controls.FontCombobox fontComboBox;
    private System.Windows.Forms.PictureBox pictureBox1;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton deleteBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton pasteBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton copyBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton cutBtn;
    private System.Windows.Forms.Panel mainPanel;
    private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel scrollablePanel;
    private System.Windows.Forms.Panel reportPanel;
    private GrapeCity.ActiveReports.Advanced.Win.Controls.ImageHoverButton addFooterBtn;
    private GrapeCity.ActiveReports.Advanced.Win.Controls.ImageHoverButton addHeaderBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton convertToMultiSectionBtn;
    private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel fontPanel;
    private Design.Controls.AdvancedCombobox fontSizeComboBox;
    private System.Windows.Forms.PictureBox pictureBox5;
    private System.Windows.Forms.ToolTip toolTip;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton foreColorBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton backColorBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar scrollbar;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton reportParametersBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton reportSlicersBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton reportPartsBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton embeddedImagesBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton reportPropertiesBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton stylesheetEditorBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton masterDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton sendToBackBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bringToFrontBtn;
    private System.Windows.Forms.PictureBox pictureBox6;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton sizeToGridBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton alignToGridBtn;
    private System.Windows.Forms.PictureBox pictureBox7;
    private System.Windows.Forms.Panel rtbPanel;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton decreaseIndentBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton increaseIndentBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bulletsBtn;
    private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel alignmentPanel;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton horizontalAlignmentDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton verticalAlignmentDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton correlateSizeDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton horizontalSpacingDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton verticalSpacingDDBtn;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar layoutPanelScrollbar;
    private System.Windows.Forms.Panel layoutPanel;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.HorizontalScrollbar reportPanelScrollbar;
    private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel reportInnerPanel;
    private Design.Controls.AdvancedCombobox styleNameComboBox;
    private System.Windows.Forms.Panel chartPanel;
    private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton plotTemplateDDBtn;

    private class DropDownPanel : Viewer.Win.Controls.PopUpPanel {
      private Viewer.Win.Controls.DropDownButton _ddButton;
      private readonly Size _buttonSize;
      internal System.Windows.Forms.Panel InnerPanel { get; }

      public DropDownPanel(Viewer.Win.Controls.DropDownButton ddButton) : this(ddButton, new Size(100, 40)) {
      }

      public DropDownPanel(Viewer.Win.Controls.DropDownButton ddButton, Size buttonSize) {
        _buttonSize = buttonSize;
        _ddButton = ddButton;
        this.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
        this.Size = new Size(_buttonSize.Width + 2, 12);
        InnerPanel = new System.Windows.Forms.Panel();
        InnerPanel.Location = new Point(1, 1);
        InnerPanel.Size = new Size(_buttonSize.Width, 10);
        InnerPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
        InnerPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.Controls.Add(InnerPanel);
      }

      public System.Windows.Forms.Button AddButton(System.Drawing.Image image, string text, Action action) {
        var button = new Viewer.Win.Controls.HoverButton();
        button.Image = image;
        button.Text = text;
        button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        button.Location = new Point(0, InnerPanel.Controls.Count * _buttonSize.Height);
        button.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
        button.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
        button.ForeColor = System.Drawing.Color.Black;
        button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        if (InnerPanel.Controls.Count == 0) {
          this.Height = _buttonSize.Height + 2;
        } else {
          this.Height += _buttonSize.Height;
        }
        button.Size = _buttonSize;
        button.Dock = System.Windows.Forms.DockStyle.Top;
        button.Click += (_, __) => {
          action.Invoke();
          _ddButton.HidePopUp();
        };
        InnerPanel.Controls.Add(button);
        return button;
      }
    }
  }
}
