/*
 * Hosts a wizard-style chart designer that edits a clone of the chart given to Init and copies the
 * clone back onto that chart when Apply or Finish is pressed. Five navigator buttons select steps,
 * and each step's page control is built by reflection the first time the step is entered.
 * SwitchStep moves the shared main collection editor between pages: it unhooks the old page's
 * ItemAdd and SelectionChange handlers, hooks the new page's handlers, and loads the matching
 * chart collection. Two secondary collection editors list the axes and wall ranges of the selected
 * chart area, or the legend items of the selected legend. Their editor pages are created on first
 * need and swapped into the step panel when a sub-item is selected. ActiveItem lets a caller jump
 * straight to the step and item for a chart object by walking the object's parent chain.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Pages;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Chart Designer Form.
	/// </summary>
	internal sealed class ChartDesignerForm : Form, ISGDesigner
	{
		#region Fields

		private System.Windows.Forms.Panel panelButtons;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton buttonFinish;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton buttonCancel;
		private System.Windows.Forms.Panel panelStepAndPreview;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton buttonApply;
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
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set from the first extra parameter passed to Init; when true, the Open toolbar button is
		/// disabled.
		/// </summary>
		private bool isOpenXMLDisabled;
		/// <summary>
		/// Must equal the number of entries in stepData. stepTitle_Click scans this many entries,
		/// and SwitchStep clamps step numbers to 0..NUM_STEPS-1.
		/// </summary>
		private const int NUM_STEPS = 5;
		/// <summary>
		/// Maps the type of a top-level chart object to the page that edits it. ActiveItem looks up
		/// the type of the outermost remaining parent here. Appearance has no entry because no
		/// chart object maps to it.
		/// </summary>
		private Hashtable objectTypeToPageTypeMap;
		/// <summary>
		/// Read by displaySectionTitle. Any page type not in this map produces an empty title on
		/// panelStepPage.
		/// </summary>
		private Hashtable pageTypeToSectionNameMap;
		/// <summary>
		/// Lives in the shared main collection editor's toolbar, so SwitchStep shows it only while
		/// the Areas step is current.
		/// </summary>
		private GridLayoutToolBtn areasGridToolbtn;
		/// <summary>
		/// The index into this array is the step number, in navigator order. SwitchStep(0)
		/// therefore opens the Areas page.
		/// </summary>
		private WizardStepData[] stepData;
		/// <summary>
		/// The clone that every page edits. It is null until Init runs.
		/// </summary>
		private SharpGraph graphControl;
		/// <summary>
		/// The chart passed to Init. It changes only when CopyControl runs from Apply or Finish.
		/// </summary>
		private SharpGraph originalControl;
		private Item activeItem;
		/// <summary>
		/// The three secondary editor pages stay null until activateSecondaryCollection first
		/// creates them. After that they are reused for the life of the form.
		/// </summary>
		private Control axisEditor;
		private Control wallRangeEditor;
		private Control legendItemEditor;
		/// <summary>
		/// A value of -1 means no step is shown. SwitchStep returns early when the requested step
		/// equals this value, so setting it to -1 forces a full rebuild.
		/// </summary>
		private int currentStep = -1;

		#endregion
		#region Constructor
		/// <summary>
		/// Runs before the first instance is built, so the injection is already in place when the
		/// constructor and LocalizeComponent read Globalization.strings.
		/// </summary>
		static ChartDesignerForm()
		{
			// do a one time injection of code to the Globalization.strings class
			LocalizedResourceManager.InjectTo(typeof(Globalization.strings));
		}
		
		/// <summary>
		/// InitializeComponent must run first because every later statement uses controls it
		/// creates.
		/// </summary>
		public ChartDesignerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Assigned after InitializeComponent so it replaces whatever font the resources
			// applied to the form.
			this.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
			// Replaces resource texts with localized strings. The navigator button titles,
			// hard-coded in English inside InitializeComponent, are overwritten with localized
			// names just below.
			LocalizeComponent();

			//
			// Initialize stepData[].StepTitle components
			//
			this.stepTitleAreas.Title.Text = Globalization.strings.DesignerStepNameAreas;
			this.stepTitleTitles.Title.Text = Globalization.strings.DesignerStepNameTitles;
			this.stepTitleSeries.Title.Text = Globalization.strings.DesignerStepNameSeries;
			this.stepTitleLegends.Title.Text = Globalization.strings.DesignerStepNameLegends;
			this.stepTitleAppearance.Title.Text = Globalization.strings.DesignerStepNameAppearance;

			//
			// Initialize objectTypeToPageTypeMap
			//
			this.objectTypeToPageTypeMap = new Hashtable();
			// Only these four chart object types can be routed to a step through ActiveItem.
			this.objectTypeToPageTypeMap[typeof(ChartArea)] = typeof(ChartAreasPage);
			this.objectTypeToPageTypeMap[typeof(Title)] = typeof(TitlesPage);
			this.objectTypeToPageTypeMap[typeof(Series)] = typeof(SeriesPage);
			this.objectTypeToPageTypeMap[typeof(Legend)] = typeof(LegendsPage);

			//
			// Initialize pageTypeToSectionNameMap
			//
			this.pageTypeToSectionNameMap = new Hashtable();
			// Also names the secondary editors (axis, wall range, legend item), so the panel title
			// changes when one of them replaces the step page.
			this.pageTypeToSectionNameMap[typeof(ChartAreasPage)] = Globalization.strings.DesignerPageTitleArea;
			this.pageTypeToSectionNameMap[typeof(TitlesPage)] = Globalization.strings.DesignerPageTitleTitle;
			this.pageTypeToSectionNameMap[typeof(SeriesPage)] = Globalization.strings.DesignerPageTitleSeries;
			this.pageTypeToSectionNameMap[typeof(LegendsPage)] = Globalization.strings.DesignerPageTitleLegend;
			this.pageTypeToSectionNameMap[typeof(AxisEditor)] = Globalization.strings.DesignerPageTitleAxis;
			this.pageTypeToSectionNameMap[typeof(WallRangeEditor)] = Globalization.strings.DesignerPageTitleWallRange;
			this.pageTypeToSectionNameMap[typeof(AppearancePage)] = Globalization.strings.DesignerPageTitleAppearance;
			this.pageTypeToSectionNameMap[typeof(LegendItemEditor)] = Globalization.strings.DesignerPageTitleLegendItem;
			// The Areas button's designed height is applied to all five buttons so they line up
			// evenly.
			int height = stepTitleAreas.Height;
			// The base Form is null for every step. Pages are built in SwitchStep when IsCreated
			// is false.
			this.stepData = new WizardStepData[]
			{
				new WizardStepData(this.stepTitleAreas, typeof(ChartAreasPage), false, string.Empty),
				new WizardStepData(this.stepTitleTitles, typeof(TitlesPage), false, string.Empty),
				new WizardStepData(this.stepTitleSeries, typeof(SeriesPage), false, string.Empty),
				new WizardStepData(this.stepTitleLegends, typeof(LegendsPage), false, string.Empty),
				new WizardStepData(this.stepTitleAppearance, typeof(AppearancePage), false, string.Empty)
			};
			foreach (WizardStepData item in stepData)
			{
				item.StepTitle.Height = height;
			}
			
			//
			// hook secondary-all-page events (ItemAdd & SelectionChange)
			//
			collectionEditor.SelectionChange += new CollectionEditor.SelectionChangeEvent(this.collectionEditor_SelectionChange);
			// These handlers run whatever step is current and choose their behaviour from the
			// current step's page type.
			subCollectionEditor1.SelectionChange += new CollectionEditor.SelectionChangeEvent(this.subCollectionEditor1_SelectionChange);
			subCollectionEditor2.SelectionChange += new CollectionEditor.SelectionChangeEvent(this.subCollectionEditor2_SelectionChange);
			subCollectionEditor1.ItemAdd += new CollectionEditor.ItemAddEvent(this.subCollectionEditor1_OnItemAddEvent);
			subCollectionEditor2.ItemAdd += new CollectionEditor.ItemAddEvent(this.subCollectionEditor2_OnItemAddEvent);
			// Reorder and delete guards are attached only to the first sub-editor, the one that
			// lists axes on the Areas step.
			subCollectionEditor1.BeforeReorder += new CollectionEditor.BeforeActionEvent(subCollectionEditor1_BeforeReorder);
			subCollectionEditor1.BeforeDelete += new CollectionEditor.BeforeActionEvent(subCollectionEditor1_BeforeDelete);

			//
			// init secondary panels as not expanded
			//
			this.panelSubCol2.PanelState = this.panelSubCol1.PanelState = PanelState.Collapsed;
			// Stays hidden until SwitchStep shows it for any step other than Appearance.
			this.panelCollEditor.Visible = false; // hide main collection editor

			//
			// assign default colors
			//
			this.panelStepPage.EndColor = this.yaPanelNavigator.EndColor = FlatColors.CurrentEndColor;
			// Uses the current flat colour theme, replacing the gradient colours set in
			// InitializeComponent.
			this.panelStepPage.StartColor = this.yaPanelNavigator.StartColor = FlatColors.CurrentStartColor;
			this.panelCollEditor.BackColor = FlatColors.NormalEndColor;
			this.yaPanelNavigator.BorderColor = this.panelStepPage.BorderColor = Color.FromArgb(0, 45, 150);

			//
			// special proccessing for the Areas page
			//
			this.areasGridToolbtn = new GridLayoutToolBtn();
			// A placeholder 1 x 1 grid. SwitchStep replaces it with the clone's actual grid layout
			// whenever the Areas step opens.
			areasGridToolbtn.GridLayout = new Size(1, 1);
			areasGridToolbtn.Text = " ";
			// Placed in the shared editor's toolbar, so its visibility must be toggled per step
			// rather than per page.
			collectionEditor.Toolbar.Items.Add(areasGridToolbtn); // add button to collEditor toolbar
			areasGridToolbtn.Visible = false; // hide
			// hook my event
			areasGridToolbtn.MouseDown += new System.Windows.Forms.MouseEventHandler(areasGridToolbtn_MouseDown);
			// Receives the grid size the user picked and writes it to the clone.
			areasGridToolbtn.GridSizeSelectedOK += new ItemActionHandler(areasGridToolbtn_GridSizeSelectedOK);
		}

		#endregion
		#region localize method

		/// <summary>
		/// Called from the constructor after InitializeComponent, so these strings override any
		/// text applied from resources.
		/// </summary>
		private void LocalizeComponent()
		{
			this.buttonValidate.Text = Globalization.strings.ChartDesignerFormButtonValidateText;
			this.buttonFinish.Text = Globalization.strings.ChartDesignerFormButtonFinishText;
			this.buttonCancel.Text = Globalization.strings.ChartDesignerFormButtonCancelText;
			this.buttonApply.Text = Globalization.strings.ChartDesignerFormButtonApplyText;
			this.panelStepPage.Text = Globalization.strings.ChartDesignerFormPanelStepPageText;
			this.panelSubCol1.Text = Globalization.strings.ChartDesignerFormPanelSubCol1Text;
			this.panelSubCol2.Text = Globalization.strings.ChartDesignerFormPanelSubCol2Text;
			this.yaPanelNavigator.Text = Globalization.strings.ChartDesignerFormYaPanelNavigatorText;
			this.stepTitleAreas.Text = Globalization.strings.ChartDesignerFormStepTitleAreasText;
			this.stepTitleTitles.Text = Globalization.strings.ChartDesignerFormStepTitleTitlesText;
			this.stepTitleSeries.Text = Globalization.strings.ChartDesignerFormStepTitleSeriesText;
			this.stepTitleLegends.Text = Globalization.strings.ChartDesignerFormStepTitleLegendsText;
			this.stepTitleAppearance.Text = Globalization.strings.ChartDesignerFormStepTitleAppearanceText;
			this.Text = Globalization.strings.ChartDesignerFormText;
			this.toolBarButtonOpen.ToolTipText = Globalization.strings.ChartDesignerFormToolBarButtonOpenToolTipText;
			this.toolBarButtonSave.ToolTipText = Globalization.strings.ChartDesignerFormToolBarButtonSaveToolTipText;
		}

		#endregion
		#region Disposal

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Pages and secondary editors are created by reflection and are not added to
			// components, so each one that was created is disposed explicitly here. A null entry
			// was never built.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}

				foreach (WizardStepData stepDataItem in stepData)
				{
					if (stepDataItem.Form != null)
					{
						stepDataItem.Form.Dispose();
					}
				}
				if (axisEditor != null)
				{
					axisEditor.Dispose();
				}
				if (wallRangeEditor != null)
				{
					wallRangeEditor.Dispose();
				}
				if (legendItemEditor != null)
				{
					legendItemEditor.Dispose();
				}
				// The three collection editors are disposed explicitly as well, after the pages
				// that referenced them.
				collectionEditor.Dispose();
				subCollectionEditor1.Dispose();
				subCollectionEditor2.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion
		#region Component Designer generated code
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
			this.toolBarButton1 = new System.Windows.Forms.ToolStripSeparator();
			this.imageListCmds = new System.Windows.Forms.ImageList(this.components);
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
			// toolBarButton1
			// 
			this.toolBarButton1.Name = "toolBarButton1";
			resources.ApplyResources(this.toolBarButton1, "toolBarButton1");
			// 
			// imageListCmds
			// 
			this.imageListCmds.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCmds.ImageStream")));
			this.imageListCmds.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListCmds.Images.SetKeyName(0, "");
			this.imageListCmds.Images.SetKeyName(1, "");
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
			this.panelStepPage.TitleFont = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(11F, System.Drawing.FontStyle.Bold);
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
			this.panelSubCol1.TitleFont = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold);
			this.panelSubCol1.PanelStateChanged += new GridSelection.NodeEventHandler(this.panelSubCol1_PanelStateChanged);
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
			this.panelSubCol2.TitleFont = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold);
			this.panelSubCol2.PanelStateChanged += new GridSelection.NodeEventHandler(this.panelSubCol2_PanelStateChanged);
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
			this.panelNavOuter.Name = "panelNavOuter";
			this.panelNavOuter.Controls.Add(this.yaPanelNavigator);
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
			this.yaPanelNavigator.TitleFont = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(11F, System.Drawing.FontStyle.Bold);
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
			this.stepTitleAreas.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
			this.stepTitleAreas.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Chart Areas", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold));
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
			this.stepTitleTitles.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
			this.stepTitleTitles.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Titles", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold));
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
			this.stepTitleSeries.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
			this.stepTitleSeries.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Series", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold));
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
			this.stepTitleLegends.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
			this.stepTitleLegends.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Legend", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold));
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
			this.stepTitleAppearance.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
			this.stepTitleAppearance.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("Appearance", System.Drawing.Color.Black, GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Bold));
			this.stepTitleAppearance.Click += new System.EventHandler(this.stepTitle_Click);
			// 
			// ChartDesignerForm
			// 
			this.AcceptButton = this.buttonValidate;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
		#region inner class: WizardStepData

		/// <summary>
		/// Adds two things to the base wizard step: the step's navigator button, and the
		/// main-editor selection remembered while the step is not shown.
		/// </summary>
		internal class WizardStepData : GrapeCity.ActiveReports.Chart.Win.Internal2.WizardStep2
		{
			#region properties

			private Controls.WizardStepButton stepTitle;
			public Controls.WizardStepButton StepTitle { get { return this.stepTitle; } }

			/// <summary>
			/// SwitchStep saves the main editor's selection here when leaving a step and restores
			/// it on return. While null, the first item of the list is chosen on entry.
			/// </summary>
			private object currentObject;
			public object CurrentObject
			{
				get { return this.currentObject; }
				set { this.currentObject = value; }
			}
			#endregion
			#region constructor

			/// <summary>
			/// Passes a null form to the base, so IsCreated stays false until SwitchStep builds the
			/// page.
			/// </summary>
			public WizardStepData(Controls.WizardStepButton stepTitleCtl, Type formType, bool isPreviewAvailable, string title)
				: base(null, formType, isPreviewAvailable, title)
			{
				this.stepTitle = stepTitleCtl;
				this.currentObject = null;
			}
			#endregion

		}
		#endregion
		#region Chart related Events

		/// <summary>
		/// Hooked in Init to the clone's ChartAreas.Change. Every page already created that
		/// implements IDesignerItemHost is told the area collection changed; steps not yet built
		/// have a null Form and are skipped.
		/// </summary>
		private void ChartAreas_Changed(object sender, EventArgs e)
		{
			// notify the panel pages
			for (int pageNo = 0; pageNo < 5; pageNo++)
			{
				// only refresh panel page already created
				IDesignerItemHost pageControl = stepData[pageNo].Form as IDesignerItemHost;
				if (pageControl != null)
				{
					pageControl.OnCollectionChange(CollectionType.ChartAreas);
				}
			}
		}

		/// <summary>
		/// Works like ChartAreas_Changed but reports a Legends change, so pages that list legends
		/// can refresh.
		/// </summary>
		private void Legends_Changed(object sender, EventArgs e)
		{
			// notify the panel pages
			for (int pageNo = 0; pageNo < 5; pageNo++)
			{
				// only refresh panel page already created
				IDesignerItemHost pageControl = stepData[pageNo].Form as IDesignerItemHost;
				if (pageControl != null)
				{
					pageControl.OnCollectionChange(CollectionType.Legends);
				}
			}
		}

		#endregion
		#region Finish Button Clicked

		/// <summary>
		/// Copies the clone onto the original and closes the form. The Cancel button only sets
		/// DialogResult.Cancel, so it performs no copy.
		/// </summary>
		private void buttonFinish_Click(object sender, EventArgs e)
		{
			//
			// done with design, close the designer
			//
			GridSelection.ChartCollectionHelper.CopyControl(this.graphControl, this.originalControl);
			this.Close();
		}

		/// <summary>
		/// Leaves the dialog open and editing continues on the same clone, so a later Apply or
		/// Finish copies the whole clone again.
		/// </summary>
		private void buttonApply_Click(object sender, EventArgs e)
		{
			//
			// copy changes to original control
			// change made here will be permanent even if user cancels it this dialog later
			//
			GridSelection.ChartCollectionHelper.CopyControl(this.graphControl, this.originalControl);
		}

		#endregion
		#region Secondary Panel State Change Implementation

		/// <summary>
		/// The splitter tracks the panel state. The first time the panel expands on the Areas or
		/// Legends step, the axis or legend-item editor is created without being attached (activate
		/// false), so its selection handler is already hooked when the user picks an item.
		/// </summary>
		private void panelSubCol1_PanelStateChanged(object sender, GridSelection.PanelStateEventArgs e)
		{
			this.splitterSubCol1.Visible = e.PanelState == PanelState.Expanded;

			if (e.PanelState == PanelState.Expanded)
			{
				if (this.currentStep >= 0)
				{
					if (this.axisEditor == null && this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
					{
						this.activateSecondaryCollection(ref this.axisEditor, typeof(AxisEditor), this.subCollectionEditor1, false);
					}
					if (this.legendItemEditor == null && this.stepData[this.currentStep].FormType == typeof(LegendsPage))
					{
						this.activateSecondaryCollection(ref this.legendItemEditor, typeof(LegendItemEditor), this.subCollectionEditor1, false);
					}
				}
			}
		}

		/// <summary>
		/// panelSubCol2 is visible only on the Areas step, so expanding it always means wall
		/// ranges. The editor is created once and not yet attached.
		/// </summary>
		private void panelSubCol2_PanelStateChanged(object sender, GridSelection.PanelStateEventArgs e)
		{
			this.splitterSubCol2.Visible = e.PanelState == PanelState.Expanded;

			if (e.PanelState == PanelState.Expanded)
			{
				if (this.wallRangeEditor == null)
				{
					this.activateSecondaryCollection(
						ref this.wallRangeEditor, typeof(WallRangeEditor), this.subCollectionEditor2, false);
				}
			}
		}
		#endregion
		#region inner controls events handling

		/// <summary>
		/// Hooked once in the constructor, so it runs in addition to the current page's own
		/// OnSelectionChange handler. It feeds the selected chart area's Axes and WallRanges, or
		/// the selected legend's LegendItems, into the sub-editors.
		/// </summary>
		private void collectionEditor_SelectionChange(object newSelection)
		{
			if (this.currentStep >= 0 && this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
			{
				ChartArea area = newSelection as ChartArea;
				this.subCollectionEditor1.ItemList = area != null ? area.Axes : null;
				this.subCollectionEditor2.ItemList = area != null ? area.WallRanges : null;
				// Controls[0] is the control currently shown in the step panel. If a secondary
				// editor such as AxisEditor is showing, the step's own page is put back so it
				// matches the new main selection.
				if (this.panelStepPage.Controls.Count > 0 && this.panelStepPage.Controls[0].GetType() !=
					typeof(GrapeCity.ActiveReports.Chart.Win.Designer.Pages.ChartAreasPage))
				{
					GridSelection.ChartCollectionHelper.AttachControl(this.panelStepPage, this.stepData[this.currentStep].Form);
					this.displaySectionTitle(this.stepData[this.currentStep].FormType);
				}
				// With no area selected (null or a non-area), both sub-panels are disabled because
				// their lists were just cleared.
				this.panelSubCol1.Enabled = this.panelSubCol2.Enabled = area != null;
			}
			else if (this.currentStep >= 0 && this.stepData[this.currentStep].FormType == typeof(LegendsPage))
			{
				Legend legend = newSelection as Legend;
				this.subCollectionEditor1.ItemList = legend != null ? legend.LegendItems : null;
				this.subCollectionEditor2.ItemList = null;
				if (this.panelStepPage.Controls.Count > 0 && this.panelStepPage.Controls[0].GetType() !=
					typeof(GrapeCity.ActiveReports.Chart.Win.Designer.Pages.LegendsPage))
				{
					GridSelection.ChartCollectionHelper.AttachControl(this.panelStepPage, this.stepData[this.currentStep].Form);
					this.displaySectionTitle(this.stepData[this.currentStep].FormType);
				}
				this.panelSubCol1.Enabled = legend != null;
			}
			else
			{
				// Steps without sub-collections clear both sub-editor lists.
				this.subCollectionEditor2.ItemList = this.subCollectionEditor1.ItemList = null;
			}
		}

		/// <summary>
		/// Finds the index of the clicked button. If no button matches, stepNo ends at NUM_STEPS
		/// and nothing switches.
		/// </summary>
		private void stepTitle_Click(object sender, EventArgs e)
		{
			int stepNo = 0;
			for (; stepNo < NUM_STEPS; stepNo++)
			{
				if (stepData[stepNo].StepTitle == sender)
				{
					break;
				}
			}
			if (stepNo < NUM_STEPS)
			{
				SwitchStep(stepNo);
			}
		}

		#endregion
		#region utility

		/// <summary>
		/// Clamps the step number first: for example -3 becomes 0 and 7 becomes 4. Re-selecting the
		/// current step therefore does nothing, which is why ToolBarButtonOpen_Click resets
		/// currentStep to -1 before calling this.
		/// </summary>
		private void SwitchStep(int stepNo)
		{
			// make sure new step is within range
			stepNo = Math.Min(Math.Max(stepNo, 0), NUM_STEPS - 1);

			// don't do anything if the new step is the same as the current step
			if (this.currentStep == stepNo)
			{
				return;
			}

			this.yaPanelNavigator.SuspendLayout();
			#region main collection editor
			this.panelCollEditor.SuspendLayout();

			// Leaving the old step: Validate commits the focused control's pending edit, the main
			// selection is saved, and the old page's handlers are unhooked so only one page reacts
			// to main editor events. The -= removal matches because delegates with the same target
			// and method compare equal.
			if (this.currentStep >= 0)
			{
				// clean up old step
				this.Validate();
				this.stepData[this.currentStep].CurrentObject = this.collectionEditor.SelectedItem;
				IDesignerItemHost oldPageControl = this.stepData[this.currentStep].Form as IDesignerItemHost;
				if (oldPageControl != null)
				{
					this.collectionEditor.ItemAdd -= new CollectionEditor.ItemAddEvent(oldPageControl.OnItemAddEvent);
					this.collectionEditor.SelectionChange -= new CollectionEditor.SelectionChangeEvent(oldPageControl.OnSelectionChange);
				}
				this.stepData[this.currentStep].StepTitle.IsSelected = false;
			}

			// now do the switch
			this.currentStep = stepNo;
			// special step handling
			this.panelCollEditor.Visible = this.stepData[this.currentStep].FormType != typeof(AppearancePage);
			//
			this.stepData[this.currentStep].StepTitle.IsSelected = true;
			// The navigator caption follows the selected step's button title. Just above, the main
			// collection editor is hidden only for the Appearance page.
			this.yaPanelNavigator.Text = this.stepData[this.currentStep].StepTitle.Title.Text;
			// init the secondary panels
			if (this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
			{
				// The Areas step uses both sub-panels, titled for axes and wall ranges.
				this.panelSubCol2.Visible = this.panelSubCol1.Visible = true;
				this.panelSubCol1.Text = Globalization.strings.DesignerSubStepNameAxes;
				this.panelSubCol2.Text = Globalization.strings.DesignerSubStepNameWallRanges;
			}
			else if (this.stepData[this.currentStep].FormType == typeof(LegendsPage))
			{
				// The Legends step uses only the first sub-panel, for legend items, and clears the
				// second list.
				this.panelSubCol1.Visible = true;
				this.panelSubCol2.Visible = false;
				this.subCollectionEditor2.ItemList = null;
				this.panelSubCol1.Text = Globalization.strings.DesignerSubStepNameLegendItems;
			}
			else
			{
				// Titles, Series and Appearance use neither sub-panel, and both lists are cleared.
				this.panelSubCol2.Visible = this.panelSubCol1.Visible = false;
				this.subCollectionEditor2.ItemList = this.subCollectionEditor1.ItemList = null;
			}
			// Both sub-panels start disabled. collectionEditor_SelectionChange enables them once a
			// chart area or legend is selected.
			this.panelSubCol1.Enabled = this.panelSubCol2.Enabled = false;
			// A splitter is shown only while its panel is both visible and expanded.
			this.splitterSubCol2.Visible = this.panelSubCol2.Visible && panelSubCol2.PanelState == PanelState.Expanded;
			this.splitterSubCol1.Visible = this.panelSubCol1.Visible && panelSubCol1.PanelState == PanelState.Expanded;

			// Now do the special page handling for the Areas page
			this.areasGridToolbtn.Visible = (this.stepData[this.currentStep].FormType == typeof(ChartAreasPage));
			// Mirrors the clone's grid into the button as width = columns, height = rows; for
			// example 2 columns and 3 rows becomes Size(2, 3). This is the same mapping
			// areasGridToolbtn_GridSizeSelectedOK uses to write back.
			if (this.areasGridToolbtn.Visible)
			{
				this.areasGridToolbtn.GridLayout =
					new Size(this.graphControl.GridLayout.Columns, this.graphControl.GridLayout.Rows);
			}
			this.panelCollEditor.ResumeLayout(true);
			#endregion
			this.yaPanelNavigator.ResumeLayout(true);

			// Builds the page on first entry through its parameterless constructor, then gives it
			// the main editor, this form and the clone.
			if (!this.stepData[this.currentStep].IsCreated && this.stepData[this.currentStep].FormType != null)
			{
				// create the page control
				ConstructorInfo ci = this.stepData[this.currentStep].FormType.GetConstructor(new Type[] { });
				this.stepData[this.currentStep].Form = ci.Invoke(null) as Control;
				IDesignerItemHost pageControl = this.stepData[this.currentStep].Form as IDesignerItemHost;
				if (pageControl != null)
				{
					pageControl.CollMgr = this.collectionEditor;
					pageControl.Form = this;
					pageControl.Control = this.graphControl;
				}
			}
			// hook up item add event handler
			CollectionEditor collMgr = this.collectionEditor;
			// The current page's handlers are hooked on every entry. They are removed again when
			// the step is left or in ToolBarButtonOpen_Click, so each page is subscribed at most
			// once.
			IDesignerItemHost p = this.stepData[this.currentStep].Form as IDesignerItemHost;
			collMgr.ItemAdd += new CollectionEditor.ItemAddEvent(p.OnItemAddEvent);
			// hook up selection change event handler and set item list
			collMgr.SelectionChange += new CollectionEditor.SelectionChangeEvent(p.OnSelectionChange);
			// Chooses the clone collection that matches the page type. The Appearance page gets a
			// null list.
			collMgr.ItemList = this.stepData[this.currentStep].FormType == typeof(ChartAreasPage) ? this.graphControl.ChartAreas :
				this.stepData[this.currentStep].FormType == typeof(TitlesPage) ? this.graphControl.Titles :
				this.stepData[this.currentStep].FormType == typeof(SeriesPage) ? this.graphControl.Series :
				this.stepData[this.currentStep].FormType == typeof(LegendsPage) ? this.graphControl.Legends : null;

			// set current item
			if (this.stepData[this.currentStep].CurrentObject == null && collMgr.ItemList != null && collMgr.ItemList.Count > 0)
			{
				// On first entry to a non-empty list the first item is selected, for example
				// Series[0]. Later entries restore the remembered selection.
				this.stepData[this.currentStep].CurrentObject = collMgr.ItemList[0];
			}
			this.collectionEditor.SelectedItem = this.stepData[this.currentStep].CurrentObject;

			// attach to panelStepPage
			GridSelection.ChartCollectionHelper.AttachControl(this.panelStepPage, this.stepData[this.currentStep].Form);
			// Updates the step panel title to match the page just attached.
			this.displaySectionTitle(this.stepData[this.currentStep].FormType);
		}

		#endregion
		#region Special Handling of the Areas page

		/// <summary>
		/// Opens the grid picker on mouse down rather than waiting for a click.
		/// </summary>
		private void areasGridToolbtn_MouseDown(object sender, MouseEventArgs e)
		{
			// we're just doing this for the mouse down event for user's benefit
			this.areasGridToolbtn.ShowDropDown();
		}

		/// <summary>
		/// Changes only the clone's grid. The original changes on Apply or Finish.
		/// </summary>
		private void areasGridToolbtn_GridSizeSelectedOK(object sender, GridSizeEventArgs e)
		{
			this.graphControl.GridLayout.Columns = e.NewGridSize.Width;
			this.graphControl.GridLayout.Rows = e.NewGridSize.Height;
		}

		#endregion
		/// <summary>
		/// Looks up the section name for the page type and shows it on panelStepPage. An unmapped
		/// type gives an empty title.
		/// </summary>
		private void displaySectionTitle(Type pageType)
		{
			String strSectionName = String.Empty;
			if (this.pageTypeToSectionNameMap.Contains(pageType))
			{
				strSectionName = (string)this.pageTypeToSectionNameMap[pageType];
			}
			// Chage Title of Designer panelStepPage
			this.panelStepPage.Text = strSectionName;
		}

		/// <summary>
		/// The ref parameter lets the caller's field (axisEditor, wallRangeEditor or
		/// legendItemEditor) keep the created control, so each editor is built once and its
		/// SelectionChange handler is hooked only at creation. With activate true, the editor
		/// replaces the step page unless a control of the same type is already shown.
		/// </summary>
		private void activateSecondaryCollection(
			ref Control pageControl, Type formType, CollectionEditor collManager, bool activate)
		{
			if (pageControl == null)
			{
				// create secondary designer
				ConstructorInfo ci = formType.GetConstructor(new Type[] { });
				pageControl = ci.Invoke(null) as Control;
				IDesignerItemHost page = pageControl as IDesignerItemHost;
				if (page != null)
				{
					page.CollMgr = collManager;
					page.Form = this;
					page.Control = this.graphControl;
				}
				collManager.SelectionChange += new CollectionEditor.SelectionChangeEvent(page.OnSelectionChange);
			}
			if (activate)
			{
				// now switch
				if (this.panelStepPage.Controls.Count == 0 || this.panelStepPage.Controls[0].GetType() != formType)
				{
					GridSelection.ChartCollectionHelper.AttachControl(this.panelStepPage, pageControl);
					this.panelStepPage.Dock = DockStyle.Fill;
					this.displaySectionTitle(formType);
				}
			}
		}

		#region ISGDesigner Members
		/// <summary>
		/// Initialize the designer.
		/// </summary>
		/// <param name="control">Object being designed.</param>
		/// <param name="designerHost">The designer host that is loading this document.</param>
		/// <param name="extraParameters">List of objects that are passed to the designer. First item is the bool to disable the OpenXmlMenu.</param>
		public void Init(SharpGraph control, System.ComponentModel.Design.IDesignerHost designerHost, params object[] extraParameters)
		{
			// The flag is reset on every Init. Only the first extra parameter is read; for example
			// "true" or 1 gives true, and an unconvertible value gives false through
			// ConvertToBool.
			this.isOpenXMLDisabled = false;
			if (extraParameters.Length != 0)
			{
				// Convert the object to a bool
				this.isOpenXMLDisabled = ConvertToBool(extraParameters[0]);
			}
			this.toolBarButtonOpen.Enabled = !this.isOpenXMLDisabled;

			//
			// arrange variables
			//
			this.originalControl = control;
			// From here on every page edits this clone, never the original directly.
			this.graphControl = GridSelection.ChartCollectionHelper.CloneControl(control);
			// attach chart object change events
			this.graphControl.ChartAreas.Change += new EventHandler(this.ChartAreas_Changed);
			this.graphControl.Legends.Change += new EventHandler(this.Legends_Changed);

			// set design mode in SharpGraph
			this.graphControl.SetDesignMode(true);

			// initial step selection
			this.SwitchStep(0);
		}
		/// <summary>
		/// Get/sets the ActiveItem.
		/// </summary>
		/// <remarks>
		/// The item selection is set by the region box call which will popup the GraphDesigner
		/// and display the proper editor pane in the proper step.  This is the interface that the
		/// Graph region displays popup uses to call into the designer code.
		/// </remarks>
		public Item ActiveItem
		{
			// The getter returns the last value accepted by the setter. A null value, or an item
			// with fewer than two parents, is ignored and leaves activeItem unchanged.
			get
			{
				return this.activeItem;
			}
			set
			{
				if (value == null)
				{
					return;
				}

				// Requires at least two parents because the last two entries are removed. For
				// example, a chart area with exactly two parents becomes [area], so its own type
				// selects the Areas step.
				ArrayList arrItemParents = value.InternalGetParents();
				if (arrItemParents == null || arrItemParents.Count < 2)
				{
					return;
				}

				for (int i = 0; i < 2; i++)
				{
					// get rid of SharpGraph & Document
					arrItemParents.RemoveAt(arrItemParents.Count - 1);
				}
				// 1st item is the "dot" item to be shown
				arrItemParents.Insert(0, value);

				// The last entry left in the list is the top-level chart object. A type missing
				// from the map yields null, locatePage returns -1, no step switches, but
				// activeItem is still stored.
				Type arrObjectTypeOfItem = (Type)objectTypeToPageTypeMap[arrItemParents[arrItemParents.Count - 1].GetType()];
				int stepToSet = locatePage(arrObjectTypeOfItem);
				if (stepToSet >= 0)
				{
					this.SwitchStep(stepToSet);
					(this.stepData[stepToSet].Form as IDesignerItemHost).ActivateItem(arrItemParents);
				}
				this.activeItem = value;
			}
		}

		// search the stepData for the page with the specific formType
		private int locatePage(Type formType)
		{
			// Linear search over all steps. Returns the first index whose FormType matches, or -1.
			for (int i = 0; i < this.stepData.Length; ++i)
			{
				if (this.stepData[i].FormType == formType)
				{
					return i;
				}
			}
			return -1;
		}
		#endregion
		/// <summary>
		/// Only a non-null sub-selection attaches the axis or legend-item editor in place of the
		/// step page. A null selection leaves the current page showing.
		/// </summary>
		private void subCollectionEditor1_SelectionChange(object newSelection)
		{
			if (newSelection != null)
			{
				// currently only for ChartAreasPage and LegendsPage
				if (this.currentStep >= 0)
				{
					if (this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
					{
						this.activateSecondaryCollection(
							ref this.axisEditor, typeof(AxisEditor), this.subCollectionEditor1, true);
					}
					if (this.stepData[this.currentStep].FormType == typeof(LegendsPage))
					{
						this.activateSecondaryCollection(
							ref this.legendItemEditor, typeof(LegendItemEditor), this.subCollectionEditor1, true);
					}
				}
			}
		}

		/// <summary>
		/// On the Areas step, any index that equals a defined StandardAxis value is blocked from
		/// reordering, so only positions beyond those values can be moved.
		/// </summary>
		void subCollectionEditor1_BeforeReorder(int index, ref bool Cancel)
		{
			if (this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
			{
				if (Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
				{
					Cancel = true;
				}
			}
		}

		/// <summary>
		/// Uses the same rule as BeforeReorder: on the Areas step, indices matching a defined
		/// StandardAxis value cannot be deleted.
		/// </summary>
		void subCollectionEditor1_BeforeDelete(int index, ref bool Cancel)
		{
			if (this.stepData[this.currentStep].FormType == typeof(ChartAreasPage))
			{
				if (Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
				{
					Cancel = true;
				}
			}
		}

		/// <summary>
		/// Selecting a wall range shows the wall range editor in the step panel.
		/// </summary>
		private void subCollectionEditor2_SelectionChange(object newSelection)
		{
			if (newSelection != null)
			{
				this.activateSecondaryCollection(
					ref this.wallRangeEditor, typeof(WallRangeEditor), this.subCollectionEditor2, true);
			}
		}

		/// <summary>
		/// newItem stays null when no step is current.
		/// </summary>
		private void subCollectionEditor1_OnItemAddEvent(out object newItem)
		{
			newItem = null;
			if (this.currentStep >= 0)
			{
				this.internalOnItemAddEvent(this.stepData[this.currentStep].FormType, this.subCollectionEditor1, out  newItem);
			}
		}

		private void subCollectionEditor2_OnItemAddEvent(out object newItem)
		{
			newItem = null;
			if (this.currentStep >= 0)
			{
				this.internalOnItemAddEvent(this.stepData[this.currentStep].FormType, this.subCollectionEditor2, out newItem);
			}
		}

		/// <summary>
		/// The first sub-editor gets a legend item on the Legends step and a custom axis otherwise.
		/// The second sub-editor always gets a wall range.
		/// </summary>
		private void internalOnItemAddEvent(Type baseForm, CollectionEditor collEditor, out object newItem)
		{
			newItem = null;
			if (collEditor == this.subCollectionEditor1)
			{
				// Custom axis or Legend Item
				if (baseForm == typeof(LegendsPage))
				{
					LegendItem legItem = new LegendItem();
					// Name and Text share one generated name that is unique within the editor's
					// list.
					legItem.Name =
						legItem.Text = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("item", collEditor);
					legItem.Style = StdLegendMarker.Bar;

					newItem = legItem;
				}
				else
				{
					CustomAxis customAx = new CustomAxis();
					customAx.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("customAxis", collEditor);

					newItem = customAx;
				}
			}
			else
			{
				// it's Wall Range
				WallRange wallRange = new WallRange();
				wallRange.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("range", collEditor);
				// fill in the details
				wallRange.Visible = true;
				wallRange.Border.Line = new GrapeCity.ActiveReports.Chart.Graphics.Line(
					Color.Black, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None);
				wallRange.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.LightGray);
				// The parent area comes from the main editor's selection. Without one, PrimaryAxis
				// stays as the WallRange constructor left it.
				ChartArea parentChartArea = this.collectionEditor.SelectedItem as ChartArea;
				if (parentChartArea != null)
				{
					wallRange.PrimaryAxis = parentChartArea.Axes[0];
				}

				newItem = wallRange;
			}
		}

		#region toolbar button callbacks
		/// <summary>
		/// Loads XML into the clone, then rebuilds the shown step. The step page's handlers are
		/// removed and currentStep is set to -1 so that SwitchStep does not return early and hooks
		/// them again. If no step was shown, SwitchStep clamps -1 to 0.
		/// </summary>
		private void ToolBarButtonOpen_Click(object sender, EventArgs e)
		{
			this.graphControl.DoCommand(UICommand.OpenXml);

			// refresh display
			int step = this.currentStep;
			IDesignerItemHost shownPage = step >= 0 ? this.stepData[step].Form as IDesignerItemHost : null;
			if (shownPage != null)
			{
				this.collectionEditor.ItemAdd -= new CollectionEditor.ItemAddEvent(shownPage.OnItemAddEvent);
				this.collectionEditor.SelectionChange -= new CollectionEditor.SelectionChangeEvent(shownPage.OnSelectionChange);
			}
			this.currentStep = -1;
			this.SwitchStep(step);
		}

		/// <summary>
		/// Saves the clone, so unapplied edits are included in the file.
		/// </summary>
		private void ToolBarButtonSave_Click(object sender, EventArgs e)
		{
			this.graphControl.DoCommand(UICommand.SaveXml);
		}
		#endregion

		/// <summary>
		/// This button is the form's AcceptButton, so Enter validates the focused control instead
		/// of closing the form.
		/// </summary>
		private void buttonValidate_Click(object sender, EventArgs e)
		{
			this.Validate();
		}

		/// <summary>
		/// Convert.ToBoolean accepts booleans, numbers (nonzero is true) and "True"/"False"
		/// strings. Any exception it throws becomes false.
		/// </summary>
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
