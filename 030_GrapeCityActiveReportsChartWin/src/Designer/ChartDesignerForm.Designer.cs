using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Designer.Pages;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

using System.Windows.Forms;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    internal sealed class ChartDesignerForm : Form, ISGDesigner
	{
		#region Private Members

		private Panel panelButtons;
		private Controls.FlatButton buttonFinish;
		private Controls.FlatButton buttonCancel;
		private System.Windows.Forms.Panel panelStepAndPreview;
		private Controls.FlatButton buttonApply;
		private System.Windows.Forms.Panel panelNavOuter;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelSubCol1;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelSubCol2;
		private System.Windows.Forms.Panel panelCollEditor;
		private System.Windows.Forms.Splitter splitterSubCol2;
		private System.Windows.Forms.Splitter splitterSubCol1;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelStepPage;

		private CollectionEditor collectionEditor;
		private CollectionEditor subCollectionEditor1;
		private CollectionEditor subCollectionEditor2;	
		
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel yaPanelNavigator;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleAppearance;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleLegends;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleSeries;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleTitles;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleAreas;
		private System.Windows.Forms.ToolStrip toolBarCmds;
        private System.Windows.Forms.ToolStripButton toolBarButtonOpen;
		private System.Windows.Forms.ToolStripButton toolBarButtonSave;
		private System.Windows.Forms.ImageList imageListCmds;
		private System.Windows.Forms.ToolStripSeparator toolBarButton1;
		private System.Windows.Forms.ToolStripSeparator toolBarButton2;
		private System.Windows.Forms.Button buttonValidate;

		private bool isOpenXMLDisabled = false;
        
		private System.ComponentModel.IContainer components;
		#endregion

		#region Construction / Destruction

		static ChartDesignerForm()
		{
			CultureFallbackResourceManager.InjectTo(typeof(ResourceStrings));
		}

    private int currentStep = -1;
		private const int NUM_STEPS = 5;

		private System.Collections.Hashtable objectTypeToPageTypeMap;
		private System.Collections.Hashtable pageTypeToSectionNameMap;

		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.GridLayoutToolBtn areasGridToolbtn;

		internal class WizardStepData : WizardStep
		{
			GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitle;
			object currentObject;

			public GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton StepTitle
			{
				get
				{
					return stepTitle;
				}
			}

			public object CurrentObject
			{
				get
				{
					return currentObject;
				}
				set
				{
					currentObject = value;
				}
			}

			public WizardStepData( GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepTitleCtl, 
				Type formType, bool isPreviewAvailable, string title )
				: base(null, formType, isPreviewAvailable, title)
			{
				stepTitle = stepTitleCtl;
				currentObject = null;
			}
		};
		
		WizardStepData[] stepData;

		private SharpGraph graphControl;
		private SharpGraph originalControl;
		private Item activeItem;

		private Control axisEditor;
		private Control wallRangeEditor;
		private Control legendItemEditor;

		#region Construction and Destruction

		public ChartDesignerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.Font = DefaultFontFactory.DefaultWinFormsFont;

			LocalizeComponent();

			stepTitleAreas.Title.Text = ResourceStrings.azs; 
			stepTitleTitles.Title.Text = ResourceStrings.azv;
			stepTitleSeries.Title.Text = ResourceStrings.azu; 
			stepTitleLegends.Title.Text = ResourceStrings.azt;
			stepTitleAppearance.Title.Text = ResourceStrings.azr; 

			// Create a map from "Item" type to the type of form used for editing 
			// Item properties.  This is used in the setter for the ActiveItem
			// property.

			objectTypeToPageTypeMap = new Hashtable();
			objectTypeToPageTypeMap[typeof(ChartArea)]  = typeof(ChartAreasPage);
			objectTypeToPageTypeMap[typeof(Title)]      = typeof(TitlesPage);
			objectTypeToPageTypeMap[typeof(Series)]     = typeof(SeriesPage);
			objectTypeToPageTypeMap[typeof(Legend)]     = typeof(LegendsPage);

			// Create a map from form type to section name for the
			// title display at the bottom of the UI.  Also map
			// the IDesignerPane derived types used to edit subcollections.

			pageTypeToSectionNameMap = new Hashtable();
			pageTypeToSectionNameMap[typeof(ChartAreasPage)]= ResourceStrings.aze; 
			pageTypeToSectionNameMap[typeof(TitlesPage)]= ResourceStrings.azj; 
			pageTypeToSectionNameMap[typeof(SeriesPage)]= ResourceStrings.azi; 
			pageTypeToSectionNameMap[typeof(LegendsPage)]= ResourceStrings.azg; 
			pageTypeToSectionNameMap[typeof(AxisEditor)]= ResourceStrings.azf; 
			pageTypeToSectionNameMap[typeof(WallRangeEditor)]= ResourceStrings.azk; 
			pageTypeToSectionNameMap[typeof(AppearancePage)]= ResourceStrings.azd; 
			pageTypeToSectionNameMap[typeof(LegendItemEditor)]= ResourceStrings.azh; 

			int h = stepTitleAreas.Height;

			// This array makes it easier to handle navigation between 
			// pages as well as data swapping as we move from page to page.
			stepData = new WizardStepData[] {
					new WizardStepData(stepTitleAreas, 
						typeof(ChartAreasPage), 
						false, string.Empty), 
					new WizardStepData(stepTitleTitles, 
						typeof(TitlesPage), 
						false, string.Empty),
					new WizardStepData(stepTitleSeries, 
						typeof(SeriesPage), 
						false, string.Empty),
					new WizardStepData(stepTitleLegends, 
						typeof(LegendsPage), 
						false, string.Empty),
					new WizardStepData(stepTitleAppearance, 
						typeof(AppearancePage), 
						false, string.Empty)
				};

			// Hack to make all the step titles look good
			foreach (WizardStepData wsd in stepData)
				wsd.StepTitle.Height = h;

			// Hook up the event which handles selection changes in the outermost CollectionEditor
			collectionEditor.SelectionChange += new CollectionEditor.SelectionChangeEvent(collectionEditor_SelectionChange);
			subCollectionEditor1.SelectionChange += new CollectionEditor.SelectionChangeEvent(subCollectionEditor1_SelectionChange);
			subCollectionEditor2.SelectionChange += new CollectionEditor.SelectionChangeEvent(subCollectionEditor2_SelectionChange);

			subCollectionEditor1.ItemAdd += new CollectionEditor.ItemAddEvent(subCollectionEditor1_OnItemAddEvent);
			subCollectionEditor2.ItemAdd += new CollectionEditor.ItemAddEvent(subCollectionEditor2_OnItemAddEvent);

			subCollectionEditor1.BeforeReorder += new CollectionEditor.BeforeActionEvent(subCollectionEditor1_BeforeReorder);
			subCollectionEditor1.BeforeDelete += new CollectionEditor.BeforeActionEvent(subCollectionEditor1_BeforeDelete);

			panelSubCol1.PanelState = panelSubCol2.PanelState = PanelState.Collapsed;
            panelCollEditor.Visible = false;

			panelStepPage.EndColor = yaPanelNavigator.EndColor = ChartColorTheme.CurrentEndColor;
			panelStepPage.StartColor = yaPanelNavigator.StartColor = ChartColorTheme.CurrentStartColor;
			panelCollEditor.BackColor = ChartColorTheme.NormalEndColor;

			yaPanelNavigator.BorderColor = panelStepPage.BorderColor = Color.FromArgb(0, 45, 150);

			areasGridToolbtn = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.GridLayoutToolBtn();
			areasGridToolbtn.GridLayout = new Size(1, 1);
			areasGridToolbtn.Text = " ";
			collectionEditor.Toolbar.Items.Add(areasGridToolbtn);
			areasGridToolbtn.Visible = false;
			areasGridToolbtn.MouseDown += new MouseEventHandler(areasGridToolbtn_MouseDown);
			areasGridToolbtn.GridSizeSelectedOK += new AddEventHandler(areasGridToolbtn_GridSizeSelectedOK);
		}

		private void LocalizeComponent()
		{
      buttonValidate.Text = ResourceStrings.arf;
			buttonFinish.Text = ResourceStrings.are;
			buttonCancel.Text = ResourceStrings.ard;
			buttonApply.Text = ResourceStrings.arc;
			panelStepPage.Text = ResourceStrings.arg;
			panelSubCol1.Text = ResourceStrings.arh;
			panelSubCol2.Text = ResourceStrings.ari;
			yaPanelNavigator.Text = ResourceStrings.arr;
			stepTitleAreas.Text = ResourceStrings.ark;
			stepTitleTitles.Text = ResourceStrings.arn;
			stepTitleSeries.Text = ResourceStrings.arm;
			stepTitleLegends.Text = ResourceStrings.arl;
			stepTitleAppearance.Text = ResourceStrings.arj;
			this.Text =  ResourceStrings.aro;
			toolBarButtonOpen.ToolTipText =  ResourceStrings.arp;
			toolBarButtonSave.ToolTipText =  ResourceStrings.arq;
        }
			
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}

				foreach (WizardStepData wsd in stepData)
				{
					if (wsd.Form != null)
						wsd.Form.Dispose();
				}

				if( axisEditor != null ) { axisEditor.Dispose(); }
				if( wallRangeEditor != null ) { wallRangeEditor.Dispose(); }
				if( legendItemEditor != null ) { legendItemEditor.Dispose(); }

				collectionEditor.Dispose();
				subCollectionEditor1.Dispose();
				subCollectionEditor2.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#endregion

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartDesignerForm));
      this.panelButtons = new System.Windows.Forms.Panel();
      this.buttonValidate = new System.Windows.Forms.Button();
      this.toolBarCmds = new System.Windows.Forms.ToolStrip();
      this.imageListCmds = new System.Windows.Forms.ImageList(this.components);
      this.toolBarButton1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolBarButtonOpen = new System.Windows.Forms.ToolStripButton();
      this.toolBarButtonSave = new System.Windows.Forms.ToolStripButton();
      this.toolBarButton2 = new System.Windows.Forms.ToolStripSeparator();
      this.buttonFinish = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
      this.buttonCancel = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
      this.buttonApply = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
      this.panelStepPage = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
      this.panelCollEditor = new System.Windows.Forms.Panel();
      this.collectionEditor = new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor();
      this.splitterSubCol1 = new System.Windows.Forms.Splitter();
      this.panelSubCol1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
      this.subCollectionEditor1 = new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor();
      this.splitterSubCol2 = new System.Windows.Forms.Splitter();
      this.panelSubCol2 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
      this.subCollectionEditor2 = new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor();
      this.panelStepAndPreview = new System.Windows.Forms.Panel();
      this.panelNavOuter = new System.Windows.Forms.Panel();
      this.yaPanelNavigator = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
      this.stepTitleAreas = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
      this.stepTitleTitles = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
      this.stepTitleSeries = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
      this.stepTitleLegends = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
      this.stepTitleAppearance = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
      this.panelButtons.SuspendLayout();
      this.toolBarCmds.SuspendLayout();
      this.panelCollEditor.SuspendLayout();
      this.panelSubCol1.SuspendLayout();
      this.panelSubCol2.SuspendLayout();
      this.panelStepAndPreview.SuspendLayout();
      this.panelNavOuter.SuspendLayout();
      this.yaPanelNavigator.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelButtons
      // 
      this.panelButtons.Controls.Add(this.buttonValidate);
      this.panelButtons.Controls.Add(this.toolBarCmds);
      this.panelButtons.Controls.Add(this.buttonFinish);
      this.panelButtons.Controls.Add(this.buttonCancel);
      this.panelButtons.Controls.Add(this.buttonApply);
      resources.ApplyResources(this.panelButtons, "panelButtons");
      this.panelButtons.Name = "panelButtons";
      // 
      // buttonValidate
      // 
      resources.ApplyResources(this.buttonValidate, "buttonValidate");
      this.buttonValidate.Name = "buttonValidate";
      this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
      // 
      // toolBarCmds
      // 
      resources.ApplyResources(this.toolBarCmds, "toolBarCmds");
      this.toolBarCmds.ImageList = this.imageListCmds;
      this.toolBarCmds.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarButton1,
            this.toolBarButtonOpen,
            this.toolBarButtonSave,
            this.toolBarButton2});
      this.toolBarCmds.Name = "toolBarCmds";
      this.toolBarCmds.TabStop = true;
      // 
      // imageListCmds
      // 
      this.imageListCmds.Images.Add("Open", Resources.open);
      this.imageListCmds.Images.Add("Save", Resources.save);
      this.imageListCmds.TransparentColor = System.Drawing.Color.Transparent;
      this.imageListCmds.Images.SetKeyName(0, "");
      this.imageListCmds.Images.SetKeyName(1, "");
      // 
      // toolBarButton1
      // 
      this.toolBarButton1.Name = "toolBarButton1";
      resources.ApplyResources(this.toolBarButton1, "toolBarButton1");
      // 
      // toolBarButtonOpen
      // 
      resources.ApplyResources(this.toolBarButtonOpen, "toolBarButtonOpen");
      this.toolBarButtonOpen.Name = "toolBarButtonOpen";
      this.toolBarButtonOpen.Click += new System.EventHandler(this.ToolBarButtonOpen_Click);
      // 
      // toolBarButtonSave
      // 
      resources.ApplyResources(this.toolBarButtonSave, "toolBarButtonSave");
      this.toolBarButtonSave.Name = "toolBarButtonSave";
      this.toolBarButtonSave.Click += new System.EventHandler(this.ToolBarButtonSave_Click);
      // 
      // toolBarButton2
      // 
      this.toolBarButton2.Name = "toolBarButton2";
      resources.ApplyResources(this.toolBarButton2, "toolBarButton2");
      // 
      // buttonFinish
      // 
      resources.ApplyResources(this.buttonFinish, "buttonFinish");
      this.buttonFinish.Name = "buttonFinish";
      this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.CausesValidation = false;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      // 
      // buttonApply
      // 
      resources.ApplyResources(this.buttonApply, "buttonApply");
      this.buttonApply.Name = "buttonApply";
      this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
      // 
      // panelStepPage
      // 
      this.panelStepPage.BackColor = System.Drawing.Color.AliceBlue;
      this.panelStepPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
      this.panelStepPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelStepPage.BorderWidth = 1;
      resources.ApplyResources(this.panelStepPage, "panelStepPage");
      this.panelStepPage.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
      this.panelStepPage.Expandable = false;
      this.panelStepPage.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
      this.panelStepPage.Name = "panelStepPage";
      this.panelStepPage.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
      this.panelStepPage.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
      this.panelStepPage.TabStop = false;
      this.panelStepPage.TitleColor = System.Drawing.Color.White;
      this.panelStepPage.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(11f, System.Drawing.FontStyle.Bold);
      this.panelStepPage.TitleHeight = 23;
      // 
      // panelCollEditor
      // 
      this.panelCollEditor.BackColor = System.Drawing.Color.Red;
      this.panelCollEditor.Controls.Add(this.collectionEditor);
      this.panelCollEditor.Controls.Add(this.splitterSubCol1);
      this.panelCollEditor.Controls.Add(this.panelSubCol1);
      this.panelCollEditor.Controls.Add(this.splitterSubCol2);
      this.panelCollEditor.Controls.Add(this.panelSubCol2);
      resources.ApplyResources(this.panelCollEditor, "panelCollEditor");
      this.panelCollEditor.Name = "panelCollEditor";
      // 
      // collectionEditor
      // 
      this.collectionEditor.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.collectionEditor, "collectionEditor");
      this.collectionEditor.ItemList = null;
      this.collectionEditor.Name = "collectionEditor";
      this.collectionEditor.SelectedItem = null;
      // 
      // splitterSubCol1
      // 
      resources.ApplyResources(this.splitterSubCol1, "splitterSubCol1");
      this.splitterSubCol1.Name = "splitterSubCol1";
      this.splitterSubCol1.TabStop = false;
      // 
      // panelSubCol1
      // 
      this.panelSubCol1.BackColor = System.Drawing.Color.AliceBlue;
      this.panelSubCol1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
      this.panelSubCol1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.panelSubCol1.BorderWidth = 1;
      this.panelSubCol1.Controls.Add(this.subCollectionEditor1);
      resources.ApplyResources(this.panelSubCol1, "panelSubCol1");
      this.panelSubCol1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
      this.panelSubCol1.Expandable = true;
      this.panelSubCol1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
      this.panelSubCol1.Name = "panelSubCol1";
      this.panelSubCol1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
      this.panelSubCol1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
      this.panelSubCol1.TabStop = false;
      this.panelSubCol1.TitleColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.panelSubCol1.PanelStateChanged += new NodeEventHandler(this.panelSubCol1_PanelStateChanged);
      // 
      // subCollectionEditor1
      // 
      this.subCollectionEditor1.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.subCollectionEditor1, "subCollectionEditor1");
      this.subCollectionEditor1.ItemList = null;
      this.subCollectionEditor1.Name = "subCollectionEditor1";
      this.subCollectionEditor1.SelectedItem = null;
      // 
      // splitterSubCol2
      // 
      resources.ApplyResources(this.splitterSubCol2, "splitterSubCol2");
      this.splitterSubCol2.Name = "splitterSubCol2";
      this.splitterSubCol2.TabStop = false;
      // 
      // panelSubCol2
      // 
      this.panelSubCol2.BackColor = System.Drawing.Color.AliceBlue;
      this.panelSubCol2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
      this.panelSubCol2.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.panelSubCol2.BorderWidth = 1;
      this.panelSubCol2.Controls.Add(this.subCollectionEditor2);
      resources.ApplyResources(this.panelSubCol2, "panelSubCol2");
      this.panelSubCol2.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
      this.panelSubCol2.Expandable = true;
      this.panelSubCol2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
      this.panelSubCol2.Name = "panelSubCol2";
      this.panelSubCol2.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
      this.panelSubCol2.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
      this.panelSubCol2.TabStop = false;
      this.panelSubCol2.TitleColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.panelSubCol2.PanelStateChanged += new NodeEventHandler(this.panelSubCol2_PanelStateChanged);
      // 
      // subCollectionEditor2
      // 
      this.subCollectionEditor2.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.subCollectionEditor2, "subCollectionEditor2");
      this.subCollectionEditor2.ItemList = null;
      this.subCollectionEditor2.Name = "subCollectionEditor2";
      this.subCollectionEditor2.SelectedItem = null;
      // 
      // panelStepAndPreview
      // 
      this.panelStepAndPreview.Controls.Add(this.panelStepPage);
      resources.ApplyResources(this.panelStepAndPreview, "panelStepAndPreview");
      this.panelStepAndPreview.Name = "panelStepAndPreview";
      // 
      // panelNavOuter
      // 
      resources.ApplyResources(this.panelNavOuter, "panelNavOuter");
      this.panelNavOuter.BackColor = System.Drawing.Color.AliceBlue;
      this.panelNavOuter.Controls.Add(this.yaPanelNavigator);
      this.panelNavOuter.Name = "panelNavOuter";
      // 
      // yaPanelNavigator
      // 
      this.yaPanelNavigator.BackColor = System.Drawing.Color.AliceBlue;
      this.yaPanelNavigator.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
      this.yaPanelNavigator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.yaPanelNavigator.BorderWidth = 1;
      this.yaPanelNavigator.Controls.Add(this.panelCollEditor);
      this.yaPanelNavigator.Controls.Add(this.stepTitleAreas);
      this.yaPanelNavigator.Controls.Add(this.stepTitleTitles);
      this.yaPanelNavigator.Controls.Add(this.stepTitleSeries);
      this.yaPanelNavigator.Controls.Add(this.stepTitleLegends);
      this.yaPanelNavigator.Controls.Add(this.stepTitleAppearance);
      resources.ApplyResources(this.yaPanelNavigator, "yaPanelNavigator");
      this.yaPanelNavigator.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
      this.yaPanelNavigator.Expandable = false;
      this.yaPanelNavigator.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
      this.yaPanelNavigator.Name = "yaPanelNavigator";
      this.yaPanelNavigator.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
      this.yaPanelNavigator.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
      this.yaPanelNavigator.TabStop = false;
      this.yaPanelNavigator.TitleColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.yaPanelNavigator.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(11f, System.Drawing.FontStyle.Bold);
      this.yaPanelNavigator.TitleHeight = 23;
      // 
      // stepTitleAreas
      // 
      this.stepTitleAreas.BackColor = System.Drawing.Color.DarkBlue;
      this.stepTitleAreas.BackColor2 = System.Drawing.Color.White;
      this.stepTitleAreas.BorderColor = System.Drawing.Color.Black;
      this.stepTitleAreas.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
      this.stepTitleAreas.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.stepTitleAreas, "stepTitleAreas");
      this.stepTitleAreas.ForeColor = System.Drawing.Color.Black;
      this.stepTitleAreas.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleAreas.Image")));
      this.stepTitleAreas.Name = "stepTitleAreas";
      this.stepTitleAreas.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, null);
      this.stepTitleAreas.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Chart Areas", System.Drawing.Color.Black, null);
      this.stepTitleAreas.Click += new System.EventHandler(this.stepTitle_Click);
      // 
      // stepTitleTitles
      // 
      this.stepTitleTitles.BackColor = System.Drawing.Color.CornflowerBlue;
      this.stepTitleTitles.BackColor2 = System.Drawing.Color.White;
      this.stepTitleTitles.BorderColor = System.Drawing.Color.Black;
      this.stepTitleTitles.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
      this.stepTitleTitles.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.stepTitleTitles, "stepTitleTitles");
      this.stepTitleTitles.ForeColor = System.Drawing.Color.Black;
      this.stepTitleTitles.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleTitles.Image")));
      this.stepTitleTitles.Name = "stepTitleTitles";
      this.stepTitleTitles.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, null);
      this.stepTitleTitles.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Titles", System.Drawing.Color.Black, null);
      this.stepTitleTitles.Click += new System.EventHandler(this.stepTitle_Click);
      // 
      // stepTitleSeries
      // 
      this.stepTitleSeries.BackColor = System.Drawing.Color.CornflowerBlue;
      this.stepTitleSeries.BackColor2 = System.Drawing.Color.White;
      this.stepTitleSeries.BorderColor = System.Drawing.Color.Black;
      this.stepTitleSeries.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
      this.stepTitleSeries.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.stepTitleSeries, "stepTitleSeries");
      this.stepTitleSeries.ForeColor = System.Drawing.Color.Black;
      this.stepTitleSeries.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleSeries.Image")));
      this.stepTitleSeries.Name = "stepTitleSeries";
      this.stepTitleSeries.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, null);
      this.stepTitleSeries.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Series", System.Drawing.Color.Black, null);
      this.stepTitleSeries.Click += new System.EventHandler(this.stepTitle_Click);
      // 
      // stepTitleLegends
      // 
      this.stepTitleLegends.BackColor = System.Drawing.Color.CornflowerBlue;
      this.stepTitleLegends.BackColor2 = System.Drawing.Color.White;
      this.stepTitleLegends.BorderColor = System.Drawing.Color.Black;
      this.stepTitleLegends.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
      this.stepTitleLegends.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.stepTitleLegends, "stepTitleLegends");
      this.stepTitleLegends.ForeColor = System.Drawing.Color.Black;
      this.stepTitleLegends.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleLegends.Image")));
      this.stepTitleLegends.Name = "stepTitleLegends";
      this.stepTitleLegends.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, null);
      this.stepTitleLegends.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Legend", System.Drawing.Color.Black, null);
      this.stepTitleLegends.Click += new System.EventHandler(this.stepTitle_Click);
      // 
      // stepTitleAppearance
      // 
      this.stepTitleAppearance.BackColor = System.Drawing.Color.CornflowerBlue;
      this.stepTitleAppearance.BackColor2 = System.Drawing.Color.White;
      this.stepTitleAppearance.BorderColor = System.Drawing.Color.Black;
      this.stepTitleAppearance.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
      this.stepTitleAppearance.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.stepTitleAppearance, "stepTitleAppearance");
      this.stepTitleAppearance.ForeColor = System.Drawing.Color.Black;
      this.stepTitleAppearance.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleAppearance.Image")));
      this.stepTitleAppearance.Name = "stepTitleAppearance";
      this.stepTitleAppearance.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, null);
      this.stepTitleAppearance.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Appearance", System.Drawing.Color.Black, null);
      this.stepTitleAppearance.Click += new System.EventHandler(this.stepTitle_Click);
      // 
      // ChartDesignerForm
      // 
      this.AcceptButton = this.buttonValidate;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.AliceBlue;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.panelStepAndPreview);
      this.Controls.Add(this.panelNavOuter);
      this.Controls.Add(this.panelButtons);
      this.ForeColor = System.Drawing.Color.Black;
      this.Name = "ChartDesignerForm";
      this.panelButtons.ResumeLayout(false);
      this.toolBarCmds.ResumeLayout(false);
      this.toolBarCmds.PerformLayout();
      this.panelCollEditor.ResumeLayout(false);
      this.panelSubCol1.ResumeLayout(false);
      this.panelSubCol2.ResumeLayout(false);
      this.panelStepAndPreview.ResumeLayout(false);
      this.panelNavOuter.ResumeLayout(false);
      this.yaPanelNavigator.ResumeLayout(false);
      this.ResumeLayout(false);

		}
		#endregion

		#region Onclick Event Handlers

    #region Collection Modified Event Handlers
    private void ChartAreas_Changed( object sender, EventArgs e )
		{
			for (int i = 0; i < NUM_STEPS; ++i)
			{
				IDesignerPane page = stepData[i].Form as IDesignerPane;
				if (page != null)
					page.OnCollectionChange(CollectionType.ChartAreas);
			}
		}

		private void Legends_Changed( object sender, EventArgs e )
		{
			for (int i = 0; i < NUM_STEPS; ++i)
			{
				IDesignerPane page = stepData[i].Form as IDesignerPane;
				if (page != null)
					page.OnCollectionChange(CollectionType.Legends);
			}
		}
    #endregion

    private void buttonFinish_Click(object sender, EventArgs e)
		{
			// overwrite the original control with the properties of the cloned control
			CollectionHelper.CopyControl(graphControl, originalControl);

			// Close the wizard form
			Close( );
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			// overwrite the original control with the properties of the cloned control
			CollectionHelper.CopyControl(graphControl, originalControl);
        }

		private void panelSubCol1_PanelStateChanged(object sender, PanelStateEventArgs e)
		{
            splitterSubCol1.Visible = (e.PanelState == PanelState.Expanded);

			if (e.PanelState == PanelState.Expanded)
			{
				if (currentStep >= 0)
				{
					if (axisEditor == null && stepData[currentStep].FormType == typeof(ChartAreasPage))
						activateSecondaryCollection(ref axisEditor, typeof(AxisEditor), subCollectionEditor1, false);

					if (legendItemEditor == null && stepData[currentStep].FormType == typeof(LegendsPage))
						activateSecondaryCollection(ref legendItemEditor, typeof(LegendItemEditor), subCollectionEditor1, false);
				}
			}
		}

        private void panelSubCol2_PanelStateChanged(object sender, PanelStateEventArgs e)
        {
            splitterSubCol2.Visible = (e.PanelState == PanelState.Expanded);

            if (e.PanelState == PanelState.Expanded)
            {
                if (wallRangeEditor == null)
                    activateSecondaryCollection(ref wallRangeEditor, typeof(WallRangeEditor), subCollectionEditor2, false);
            }
        }

        #region Selection Change Event Handlers
		private void collectionEditor_SelectionChange(object newSelection)
		{
			if (currentStep >= 0 && stepData[currentStep].FormType == typeof(ChartAreasPage))
			{
				ChartArea area = newSelection as ChartArea;
				subCollectionEditor1.ItemList = (area != null) ? area.Axes : null;
				subCollectionEditor2.ItemList = (area != null) ? area.WallRanges : null;
				if (panelStepPage.Controls.Count > 0 && panelStepPage.Controls[0].GetType() != typeof(ChartAreasPage))
				{
					// Activate the ChartDesignerForm
					CollectionHelper.AttachControl(panelStepPage, stepData[currentStep].Form);
					displaySectionTitle(stepData[currentStep].FormType);
				}

                panelSubCol1.Enabled = panelSubCol2.Enabled = (area != null) ? true : false;
            }
			else if (currentStep >= 0 && stepData[currentStep].FormType == typeof(LegendsPage))
			{
				Legend legend = newSelection as Legend;
				subCollectionEditor1.ItemList = (legend != null) ? legend.LegendItems : null;
				subCollectionEditor2.ItemList = null; // legends don't have wall ranges
				if (panelStepPage.Controls.Count > 0 && panelStepPage.Controls[0].GetType() != typeof(LegendsPage))
				{
					// Activate the ChartDesignerForm
					CollectionHelper.AttachControl(panelStepPage, stepData[currentStep].Form);
					displaySectionTitle(stepData[currentStep].FormType);
				}
                panelSubCol1.Enabled = (legend != null) ? true : false;
            }
			else
			{
				subCollectionEditor2.ItemList = subCollectionEditor1.ItemList = null;
			}
		}
		#endregion
		#endregion

		#region Public Designer Entrypoints

		private void stepTitle_Click(object sender, EventArgs e)
		{
			int nextStep = 0;
			while (nextStep < NUM_STEPS 
				&& stepData[nextStep].StepTitle != sender)
				++nextStep;

			if (nextStep >= NUM_STEPS)
				return;

			SwitchStep(nextStep);
		}

		#endregion

		#region Public Support Functions 

		private void SwitchStep( int stepNo )
		{
			// Clamp the index value
			stepNo = Math.Min(Math.Max(stepNo, 0), NUM_STEPS - 1);

			// Exit if we're hitting the same page
			if (currentStep == stepNo)
				return;

			yaPanelNavigator.SuspendLayout();
			panelCollEditor.SuspendLayout();

			if (currentStep >= 0)
			{
                Validate();

				// Save the currently selected item in the step data array
				stepData[currentStep].CurrentObject = collectionEditor.SelectedItem;

				// Drop the currently attached "page", remove the reference and save
				// the selected item for the collection editor
				IDesignerPane oldPage = stepData[currentStep].Form as IDesignerPane;
				if (oldPage != null)
				{
					collectionEditor.ItemAdd -= new CollectionEditor.ItemAddEvent(oldPage.OnItemAddEvent);
					collectionEditor.SelectionChange -= new CollectionEditor.SelectionChangeEvent(oldPage.OnSelectionChange);
				}
				stepData[currentStep].StepTitle.IsSelected = false;
			}

			// Setup parameters for the new page
			currentStep = stepNo;
			panelCollEditor.Visible = stepData[currentStep].FormType != typeof(AppearancePage) ? true : false;
			stepData[currentStep].StepTitle.IsSelected = true;

            yaPanelNavigator.Text = stepData[currentStep].StepTitle.Title.Text;

			if (stepData[currentStep].FormType == typeof(ChartAreasPage))
			{
				panelSubCol1.Visible = panelSubCol2.Visible = true;

				panelSubCol1.Text = ResourceStrings.azw;
				panelSubCol2.Text = ResourceStrings.azy;
			}
			else if (stepData[currentStep].FormType == typeof(LegendsPage))
			{
				panelSubCol1.Visible = true;
				panelSubCol2.Visible = false;

				subCollectionEditor2.ItemList = null;

				panelSubCol1.Text = ResourceStrings.azx;
			}
			else
			{
				panelSubCol2.Visible = panelSubCol1.Visible = false;
				subCollectionEditor2.ItemList = subCollectionEditor1.ItemList = null;
			}
            panelSubCol1.Enabled = panelSubCol2.Enabled = false;

            splitterSubCol2.Visible = panelSubCol2.Visible && panelSubCol2.PanelState == PanelState.Expanded;
            splitterSubCol1.Visible = panelSubCol1.Visible && panelSubCol1.PanelState == PanelState.Expanded; 
			
			areasGridToolbtn.Visible = (stepData[currentStep].FormType == typeof(ChartAreasPage));
			if (areasGridToolbtn.Visible)
			{
				areasGridToolbtn.GridLayout = new Size(graphControl.GridLayout.Columns, graphControl.GridLayout.Rows);
			}

			panelCollEditor.ResumeLayout(true);
			yaPanelNavigator.ResumeLayout(true);

			if (stepData[currentStep].IsCreated == false &&
				stepData[currentStep].FormType != null)
			{
				ConstructorInfo ci;

				ci = stepData[currentStep].FormType.GetConstructor(new Type[] { });
				stepData[currentStep].Form = ci.Invoke(null) as Control;

				// Wire up the event handlers to the new object and
				// setup the GraphControl pointer.
				IDesignerPane page = stepData[currentStep].Form as IDesignerPane;
				if (page != null)
				{
					page.CollMgr = collectionEditor;
					page.Form = this;
					page.Control = graphControl;
				}
			}

			// Wire up the event handlers to the visible form and
			// set it's collection manager.
			CollectionEditor collEditor = collectionEditor;
			IDesignerPane basePage = stepData[currentStep].Form as IDesignerPane;
			collEditor.ItemAdd += new CollectionEditor.ItemAddEvent(basePage.OnItemAddEvent);
			collEditor.SelectionChange += new CollectionEditor.SelectionChangeEvent(basePage.OnSelectionChange);

			// Hook up the collection manager to the actual instance of the
			// collection it needs to manage.
			collEditor.ItemList = (stepData[currentStep].FormType == typeof(ChartAreasPage))
				? (IList)graphControl.ChartAreas
				: (stepData[currentStep].FormType == typeof(TitlesPage))
				? (IList)graphControl.Titles
				: (stepData[currentStep].FormType == typeof(SeriesPage))
				? (IList)graphControl.Series
				: (stepData[currentStep].FormType == typeof(LegendsPage))
				? (IList)graphControl.Legends
				: null;
            
			// Select the current item (if there is one) or select the first item 
			// in the collection.  Make sure we don't touch the appearance page....

			if (stepData[currentStep].CurrentObject == null 
				&& collEditor.ItemList != null 
				&& collEditor.ItemList.Count > 0)
			{
				stepData[currentStep].CurrentObject = collEditor.ItemList[0];
			}

			collectionEditor.SelectedItem = stepData[currentStep].CurrentObject;

			// Activate the new form if it's valid
			CollectionHelper.AttachControl(panelStepPage, stepData[currentStep].Form);
			displaySectionTitle(stepData[currentStep].FormType);
		}

		private void areasGridToolbtn_MouseDown(object sender, MouseEventArgs e)
		{
			areasGridToolbtn.ShowDropDown();
		}

		private void areasGridToolbtn_GridSizeSelectedOK(object sender, GridSizeChangedEventArgs e)
		{
			graphControl.GridLayout.Columns = e.NewGridSize.Width;
			graphControl.GridLayout.Rows = e.NewGridSize.Height;
		}

		private void displaySectionTitle(Type pageType)
		{
			string name = string.Empty;
			if (pageTypeToSectionNameMap.Contains(pageType))
				name = (string)pageTypeToSectionNameMap[pageType];

			panelStepPage.Text = name;
		}

		private void activateSecondaryCollection(ref Control pageControl, Type formType, CollectionEditor collManager, bool activate)
		{
			if (pageControl == null)
			{
				ConstructorInfo ci;

				ci = formType.GetConstructor(new Type[] { });
				pageControl = ci.Invoke(null) as Control;

				IDesignerPane page = pageControl as IDesignerPane;
				if (page != null)
				{
					page.CollMgr = collManager;
					page.Form = this;
					page.Control = graphControl;
				}

				collManager.SelectionChange += new CollectionEditor.SelectionChangeEvent(page.OnSelectionChange);
			}

			if (activate)
			{
				if (panelStepPage.Controls.Count == 0
					|| panelStepPage.Controls[0].GetType() != formType)
				{
					// Activate the ChartDesignerForm
					CollectionHelper.AttachControl(panelStepPage, pageControl);
					panelStepPage.Dock = DockStyle.Fill;

					displaySectionTitle(formType);
				}
			}
		}
		#endregion

		#region Public Entrypoint
		/// <summary>
		/// Entry point from the designers for designing the control
		/// </summary>
		public void Init(SharpGraph control, IDesignerHost designerHost, params object[] extraParameters)
		{
			isOpenXMLDisabled = false;
			if(extraParameters.Length > 0)
			{
				isOpenXMLDisabled = (bool)ConvertToBool(extraParameters[0]);
			}
			
			toolBarButtonOpen.Enabled = !isOpenXMLDisabled;
			
			// Save off the original control (used if the user does a Cancel)
			originalControl = control;

			// Create a local instance of the control (to be used while designing
			graphControl = CollectionHelper.CloneControl( control );

			// hook up the event handlers for collection changes of ChartAreas and Legends
			graphControl.ChartAreas.Change += new EventHandler( ChartAreas_Changed );
			graphControl.Legends.Change += new EventHandler( Legends_Changed );

			graphControl.SetDesignMode(true);
			// Start on the first page
			SwitchStep(0);
		}
		#endregion

		#region ActiveItem Property

		public Item ActiveItem
		{
			get
			{
				return activeItem;
			}
			set
			{
				if (value == null) return;

				// Get the reverse Getparents list - note that this is a live object!
				ArrayList parents = value.InternalGetParents();

				if (parents == null || parents.Count < 2)
					return;

				// Remove the first 2 items from the parent list - 
				// parents[parents.Count - 1] holds the ChartArea or Title or Series or Legend to which this item belongs.
				// parents[parents.Count - 2] holds the ChartAreas collection or the Titles collection
				//	or Series collection or the Legends collection to which this item belongs.

				for (int i = 0; i < 2; ++i)
					parents.RemoveAt(parents.Count - 1);

				// Now the parents list holds only the chain
				// (parents[0] ... parents[number_of_parents - 1]) that has been traversed to get to the point
				// where the chain contains other items and not collections
				parents.Insert(0, value);

				// Now parents[0] holds the starting item

				// Get the page index of the page that needs to be selected
				Type formType = (Type)objectTypeToPageTypeMap[parents[parents.Count - 1].GetType()];
				int stepNo = locatePage(formType);
				if (stepNo >= 0)
				{
					// Go to the current step 
					SwitchStep(stepNo);

					// Let that page do what it wants with the active item info
					(stepData[stepNo].Form as IDesignerPane).ActivateItem(parents);
				}

				activeItem = value;
			}
		}

		private int locatePage(Type formType)
		{
			for (int i = 0; i < stepData.Length; ++i)
			{
				if (stepData[i].FormType == formType)
					return i;
			}
			return -1;
		}
		#endregion


		#region Collection Editors

        private void subCollectionEditor1_SelectionChange(object newSelection)
        {
            if (newSelection != null)
            {
                if (currentStep >= 0)
                {
                    if (stepData[currentStep].FormType == typeof(ChartAreasPage))
                        activateSecondaryCollection(ref axisEditor, typeof(AxisEditor), subCollectionEditor1, true);

                    if (stepData[currentStep].FormType == typeof(LegendsPage))
                        activateSecondaryCollection(ref legendItemEditor, typeof(LegendItemEditor), subCollectionEditor1, true);
                }
            }
        }

        private void subCollectionEditor1_BeforeReorder(int index, ref bool Cancel)
        {
            if (stepData[currentStep].FormType == typeof(ChartAreasPage))
            {
                if (Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
                    Cancel = true;
            }
        }

        private void subCollectionEditor1_BeforeDelete(int index, ref bool Cancel)
        {
            if (stepData[currentStep].FormType == typeof(ChartAreasPage))
            {
                if (Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
                    Cancel = true;
            }
        }

        private void subCollectionEditor2_SelectionChange(object newSelection)
        {
            if (newSelection != null)
            {
                activateSecondaryCollection(ref wallRangeEditor, typeof(WallRangeEditor), subCollectionEditor2, true);
            }
        }

        private void subCollectionEditor1_OnItemAddEvent(out object newItem)
        {
            newItem = null;
            if (currentStep >= 0)
                internalOnItemAddEvent(stepData[currentStep].FormType, subCollectionEditor1, out newItem);
        }

        private void subCollectionEditor2_OnItemAddEvent(out object newItem)
        {
            newItem = null;
            if (currentStep >= 0)
                internalOnItemAddEvent(stepData[currentStep].FormType, subCollectionEditor2, out newItem);
        }

		private void internalOnItemAddEvent(Type baseForm, CollectionEditor collEditor, out object newItem)
		{
            newItem = null;

            if (collEditor == subCollectionEditor1)
            {
                if (baseForm == typeof(LegendsPage))
                {
                    LegendItem item = new LegendItem();

                    item.Name = item.Text = CollectionHelper.GenerateUniqCollectionItemName("item", collEditor);
                    item.Style = StdLegendMarker.Square;
                    newItem = item;
                }
                else
                {
                    CustomAxis customAxis = new CustomAxis();

                    customAxis.Name = CollectionHelper.GenerateUniqCollectionItemName("customAxis", collEditor);
                    newItem = customAxis;
                }
            }
            else
            {
                WallRange wall = new WallRange();
                wall.Name = CollectionHelper.GenerateUniqCollectionItemName("range", collEditor);
                wall.Visible = true;
                wall.Border.Line = new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black, GrapeCity.ActiveReports.Chart.Graphics.LineStyle.Solid);
                wall.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(System.Drawing.Color.LightGray);
                ChartArea area = this.collectionEditor.SelectedItem as ChartArea;
                if (area != null)
                    wall.PrimaryAxis = area.Axes[0];
                newItem = wall;
            }
        }
		#endregion


		#region Tool Button Event Handlers

		private void ToolBarButtonOpen_Click(object sender, EventArgs e)
		{
			graphControl.DoCommand(UICommand.Open);

			// Refresh the page manually
			int step = currentStep;
			if (step >= 0)
			{
				IDesignerPane page = stepData[step].Form as IDesignerPane;
				if (page != null)
				{
					collectionEditor.ItemAdd -= new CollectionEditor.ItemAddEvent(page.OnItemAddEvent);
					collectionEditor.SelectionChange -= new CollectionEditor.SelectionChangeEvent(page.OnSelectionChange);
				}
			}
			currentStep = -1;
			SwitchStep(step);
		}

		private void ToolBarButtonSave_Click(object sender, EventArgs e)
		{
			graphControl.DoCommand(UICommand.Save);
		}

		private void buttonValidate_Click(object sender, EventArgs e)
		{
			this.Validate();
		}
		#endregion

		private bool ConvertToBool(object value)
		{
			try
			{
				return Convert.ToBoolean(value);
			}
			catch (Exception)
			{
				return false;
			}
		}

	}
}
