/*
 * Runs a five-step dialog that edits a copy of a chart: chart areas, titles, series, legends and
 * appearance. Init clones the chart passed in, and every page and editor then works on that clone;
 * Apply and Finish copy the clone back over the original. SwitchStep drives navigation: it creates
 * each step page on first visit, moves the shared main list editor's add and selection handlers to
 * that page, loads the step's collection and restores the item last selected there. Two side lists
 * follow the main selection, showing axes and wall ranges of the selected chart area or items of
 * the selected legend. Their editor pages are created on demand and swapped into the step panel.
 * Init must run before the form is used, since nothing else creates the clone or selects the first
 * step.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Pages;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Designer.UI;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal sealed class ChartDesignerForm : Form, ISGDesigner
	{
		private Panel panelButtons;
		private FlatButton buttonFinish;
		private FlatButton buttonCancel;
		private Panel panelStepAndPreview;
		private FlatButton buttonApply;
		private Panel panelNavOuter;
		private YaPanel panelSubCol1;
		private YaPanel panelSubCol2;
		private Panel panelCollEditor;
		private Splitter splitterSubCol2;
		private Splitter splitterSubCol1;
		private YaPanel panelStepPage;
		/// <summary>
		/// Main list editor shared by the four collection steps. SwitchStep swaps its ItemList and
		/// moves its ItemAdd and SelectionChange handlers to whichever page is active.
		/// </summary>
		private CollectionEditor collectionEditor;
		/// <summary>
		/// Side list 1 holds the axes of the selected chart area, or the legend items of the
		/// selected legend.
		/// </summary>
		private CollectionEditor subCollectionEditor1;
		/// <summary>
		/// Side list 2 holds the wall ranges of the selected chart area and is visible only on the
		/// chart areas step.
		/// </summary>
		private CollectionEditor subCollectionEditor2;
		private YaPanel yaPanelNavigator;
		private WizardStepButton stepTitleAppearance;
		private WizardStepButton stepTitleLegends;
		private WizardStepButton stepTitleSeries;
		private WizardStepButton stepTitleTitles;
		private WizardStepButton stepTitleAreas;
		private ToolStrip toolBarCmds;
		private ToolStripButton toolBarButtonOpen;
		private ToolStripButton toolBarButtonSave;
		private ImageList imageListCmds;
		private ToolStripSeparator toolBarButton1;
		private ToolStripSeparator toolBarButton2;
		private Button buttonValidate;
		private IContainer components;
		/// <summary>
		/// Set from Init's first extra parameter and used to disable the Open toolbar button.
		/// </summary>
		private bool isOpenXMLDisabled;
		/// <summary>
		/// Length of stepData. Loops, locatePage and the clamp in SwitchStep all depend on it
		/// matching the five entries built in the constructor.
		/// </summary>
		private const int NUM_STEPS = 5;
		/// <summary>
		/// Maps a model object type to the step page that edits it. ActiveItem uses it to choose a
		/// step.
		/// </summary>
		private Hashtable objectTypeToPageTypeMap;
		/// <summary>
		/// Maps a page or editor type to the localized caption shown on panelStepPage.
		/// displaySectionTitle shows an empty caption for types not in this map.
		/// </summary>
		private Hashtable pageTypeToSectionNameMap;
		private GridLayoutToolBtn areasGridToolbtn;
		private WizardStepData[] stepData;
		/// <summary>
		/// The clone that is edited. Every page and secondary editor is bound to this object, not
		/// to originalControl.
		/// </summary>
		private SharpGraph graphControl;
		/// <summary>
		/// Chart passed to Init. It is written only when Apply or Finish copies graphControl over
		/// it.
		/// </summary>
		private SharpGraph originalControl;
		private Item activeItem;
		/// <summary>
		/// Secondary editor pages stay null until first needed, are then kept and reused, and are
		/// disposed in Dispose.
		/// </summary>
		private Control axisEditor;
		private Control wallRangeEditor;
		private Control legendItemEditor;

		/// <summary>
		/// Runs once before the type is first used, so the strings resource class goes through the
		/// culture-aware manager before any constructor reads a strings property.
		/// </summary>
		static ChartDesignerForm()
		{
			CultureAwareResourceManager.InjectResourceManager(typeof(strings));
		}

		/// <summary>
		/// Index of the shown step. It is -1 before the first SwitchStep and for a moment inside
		/// ToolBarButtonOpen_Click, so handlers test it before indexing stepData.
		/// </summary>
		private int currentStep = -1;

		/// <summary>
		/// InitializeComponent must run first because every later line configures controls it
		/// creates. Step pages are not built here; SwitchStep creates each one on first visit.
		/// </summary>
		public ChartDesignerForm()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
			// Title.Text is the text SwitchStep later copies into the navigator caption, so these
			// labels also become the navigator headings.
			stepTitleAreas.Title.Text = strings.STEP_NAMES_CHARTAREAS_LABEL;
			stepTitleTitles.Title.Text = strings.STEP_NAMES_TITLES_LABEL;
			stepTitleSeries.Title.Text = strings.STEP_NAMES_SERIES_LABEL;
			stepTitleLegends.Title.Text = strings.STEP_NAMES_LEGENDS_LABEL;
			stepTitleAppearance.Title.Text = strings.STEP_NAMES_APPEARANCE_LABEL;

			// Load Object to Page mapping
			objectTypeToPageTypeMap = new Hashtable();
			objectTypeToPageTypeMap[typeof(ChartArea)] = typeof(ChartAreasPage);
			objectTypeToPageTypeMap[typeof(Title)] = typeof(TitlesPage);
			objectTypeToPageTypeMap[typeof(Series)] = typeof(SeriesPage);
			objectTypeToPageTypeMap[typeof(Legend)] = typeof(LegendsPage);

			// Load Page to Section name mapping
			pageTypeToSectionNameMap = new Hashtable();
			pageTypeToSectionNameMap[typeof(ChartAreasPage)] = strings.SECTION_NAMES_AXES;
			pageTypeToSectionNameMap[typeof(TitlesPage)] = strings.SECTION_NAMES_TITLES;
			pageTypeToSectionNameMap[typeof(SeriesPage)] = strings.SECTION_NAMES_SERIES;
			pageTypeToSectionNameMap[typeof(LegendsPage)] = strings.SECTION_NAMES_LEGENDS;
			pageTypeToSectionNameMap[typeof(AxisEditor)] = strings.SECTION_NAMES_AXISCATEGORIES;
			pageTypeToSectionNameMap[typeof(WallRangeEditor)] = strings.SECTION_NAMES_RANGES;
			pageTypeToSectionNameMap[typeof(AppearancePage)] = strings.SECTION_NAMES_APPEARANCE;
			pageTypeToSectionNameMap[typeof(LegendItemEditor)] = strings.SECTION_NAMES_LEGENDENTRIES;

			// Every step button is given the height of the areas button, so the navigator rows
			// line up whatever heights the resources set.
			int cxTitlesHeight = stepTitleAreas.Height;
			// Array order defines the step numbers: 0 areas, 1 titles, 2 series, 3 legends, 4
			// appearance. SwitchStep(0) in Init, locatePage and stepTitle_Click rely on this
			// order.
			stepData = new WizardStepData[NUM_STEPS] {
                new WizardStepData(stepTitleAreas, typeof(ChartAreasPage), false, String.Empty),
                new WizardStepData(stepTitleTitles, typeof(TitlesPage), false, String.Empty),
                new WizardStepData(stepTitleSeries, typeof(SeriesPage), false, String.Empty),
                new WizardStepData(stepTitleLegends, typeof(LegendsPage), false, String.Empty),
                new WizardStepData(stepTitleAppearance, typeof(AppearancePage), false, String.Empty)
            };

			// Initialize titles' height
			foreach (WizardStepData cxStepData in stepData)
				cxStepData.StepTitle.Height = cxTitlesHeight;

			// These form-level handlers stay attached for the form's lifetime. Only the per-page
			// handlers on collectionEditor are moved by SwitchStep.
			collectionEditor.SelectionChange += collectionEditor_SelectionChange;
			subCollectionEditor1.SelectionChange += subCollectionEditor1_SelectionChange;
			subCollectionEditor2.SelectionChange += subCollectionEditor2_SelectionChange;
			subCollectionEditor1.ItemAdd += subCollectionEditor1_OnItemAddEvent;
			subCollectionEditor2.ItemAdd += subCollectionEditor2_OnItemAddEvent;
			// Reorder and delete vetoes are attached only to list 1, the list where standard axes
			// appear.
			subCollectionEditor1.BeforeReorder += subCollectionEditor1_BeforeReorder;
			subCollectionEditor1.BeforeDelete += subCollectionEditor1_BeforeDelete;

			// Side panels start collapsed, so their editor pages are only built when the user
			// expands them.
			panelSubCol2.PanelState = panelSubCol1.PanelState = PanelState.Collapsed;
			// Stays hidden until SwitchStep shows it for any step other than appearance.
			panelCollEditor.Visible = false;

			panelStepPage.EndColor = yaPanelNavigator.EndColor = ChartColors.CurrentEndColor;
			panelStepPage.StartColor = yaPanelNavigator.StartColor = ChartColors.CurrentStartColor;
			panelCollEditor.BackColor = ChartColors.NormalEndColor;
			yaPanelNavigator.BorderColor = panelStepPage.BorderColor = Color.FromArgb(0, 45, 150);

			// Starts as a 1 by 1 grid. SwitchStep overwrites it from the chart's GridLayout each
			// time the areas step is entered.
			areasGridToolbtn = new GridLayoutToolBtn();
			areasGridToolbtn.GridLayout = new Size(1, 1);
			areasGridToolbtn.Text = GrapeCity.ActiveReports.Win.UIStrings._GetString("AreasGridToolBtn_Text");
			collectionEditor.Toolbar.Items.Add(areasGridToolbtn);
			// The grid button is shown only on the chart areas step; SwitchStep toggles it.
			areasGridToolbtn.Visible = false;
			// A mouse press opens the grid picker, and a confirmed pick writes the chosen columns
			// and rows to the clone.
			areasGridToolbtn.MouseDown += areasGridToolbtn_MouseDown;
			areasGridToolbtn.GridSizeSelectedOK += areasGridToolbtn_GridSizeSelectedOK;
		}

		/// <summary>
		/// Replaces designer texts with localized strings. The navigator and step panel captions
		/// set here are later overwritten by SwitchStep and displaySectionTitle.
		/// </summary>
		private void LocalizeComponent()
		{
			buttonValidate.Text = strings.DS_BUTTON_VALIDATE_LABEL;
			buttonFinish.Text = strings.DS_BUTTON_FINISH_LABEL;
			buttonCancel.Text = strings.DS_BUTTON_CANCEL_LABEL;
			buttonApply.Text = strings.DS_BUTTON_APPLY_LABEL;
			panelStepPage.Text = strings.DS_PANEL_STEPPAGE_LABEL;
			panelSubCol1.Text = strings.DS_PANEL_SUBCOL1_LABEL;
			panelSubCol2.Text = strings.DS_PANEL_SUBCOL2_LABEL;
			yaPanelNavigator.Text = strings.DS_PANEL_NAVIGATOR_LABEL;
			stepTitleAreas.Text = strings.DS_STEPTITLEAREAS_TEXT;
			stepTitleTitles.Text = strings.DS_STEPTITLETITLES_TEXT;
			stepTitleSeries.Text = strings.DS_STEPTITLESERIES_TEXT;
			stepTitleLegends.Text = strings.DS_STEPTITLELEGENDS_TEXT;
			stepTitleAppearance.Text = strings.DS_STEPTITLEAPPEARANCE_TEXT;
			this.Text = strings.DS_FORM_TEXT;
			this.toolBarButtonOpen.ToolTipText = strings.DS_TOOLBUTTONOPEN_TOOLTIPTEXT;
			this.toolBarButtonSave.ToolTipText = strings.DS_TOOLBUTTONSAVE_TOOLTIPTEXT;
		}

		/// <summary>
		/// Step pages and secondary editors that were never created are still null and are skipped.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Step pages and secondary editors are created outside InitializeComponent, so the
				// form disposes them itself.
				foreach (WizardStepData cxStepData in stepData)
					if (cxStepData.Control != null)
						cxStepData.Control.Dispose();
				if (axisEditor != null) axisEditor.Dispose();
				if (wallRangeEditor != null) wallRangeEditor.Dispose();
				if (legendItemEditor != null) legendItemEditor.Dispose();
				collectionEditor.Dispose();
				subCollectionEditor1.Dispose();
				subCollectionEditor2.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ChartDesignerForm));
			this.panelButtons = new Panel();
			this.buttonValidate = new Button();
			this.toolBarCmds = new ToolStrip();
			this.imageListCmds = new ImageList(this.components);
			this.toolBarButton1 = new ToolStripSeparator();
			this.toolBarButtonOpen = new ToolStripButton();
			this.toolBarButtonSave = new ToolStripButton();
			this.toolBarButton2 = new ToolStripSeparator();
			this.buttonFinish = new FlatButton();
			this.buttonCancel = new FlatButton();
			this.buttonApply = new FlatButton();
			this.panelStepPage = new YaPanel();
			this.panelCollEditor = new Panel();
			this.collectionEditor = new CollectionEditor();
			this.splitterSubCol1 = new Splitter();
			this.panelSubCol1 = new YaPanel();
			this.subCollectionEditor1 = new CollectionEditor();
			this.splitterSubCol2 = new Splitter();
			this.panelSubCol2 = new YaPanel();
			this.subCollectionEditor2 = new CollectionEditor();
			this.panelStepAndPreview = new Panel();
			this.panelNavOuter = new Panel();
			this.yaPanelNavigator = new YaPanel();
			this.stepTitleAreas = new WizardStepButton();
			this.stepTitleTitles = new WizardStepButton();
			this.stepTitleSeries = new WizardStepButton();
			this.stepTitleLegends = new WizardStepButton();
			this.stepTitleAppearance = new WizardStepButton();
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
			this.buttonValidate.Click += new EventHandler(this.buttonValidate_Click);
			// 
			// toolBarCmds
			// 
			resources.ApplyResources(this.toolBarCmds, "toolBarCmds");
			this.toolBarCmds.ImageList = this.imageListCmds;
			this.toolBarCmds.Items.AddRange(new ToolStripItem[]
			{
			    this.toolBarButton1,
			    this.toolBarButtonOpen,
			    this.toolBarButtonSave,
			    this.toolBarButton2
			});
			this.toolBarCmds.Name = "toolBarCmds";
			this.toolBarCmds.TabStop = true;
			this.imageListCmds.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListCmds.ImageStream")));
			this.imageListCmds.TransparentColor = Color.Transparent;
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
			this.toolBarButtonOpen.Click += new EventHandler(this.ToolBarButtonOpen_Click);
			// 
			// toolBarButtonSave
			// 
			resources.ApplyResources(this.toolBarButtonSave, "toolBarButtonSave");
			this.toolBarButtonSave.Name = "toolBarButtonSave";
			this.toolBarButtonSave.Click += new EventHandler(this.ToolBarButtonSave_Click);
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
			this.buttonFinish.Click += new EventHandler(this.buttonFinish_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// buttonApply
			// 
			resources.ApplyResources(this.buttonApply, "buttonApply");
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
			// 
			// panelStepPage
			// 
			this.panelStepPage.BackColor = Color.AliceBlue;
			this.panelStepPage.BorderColor = Color.FromArgb(0, 45, 150);
			this.panelStepPage.BorderStyle = BorderStyle.FixedSingle;
			this.panelStepPage.BorderWidth = 1;
			resources.ApplyResources(this.panelStepPage, "panelStepPage");
			this.panelStepPage.EndColor = Color.FromArgb(125, 165, 224);
			this.panelStepPage.Expandable = false;
			this.panelStepPage.GradientMode = LinearGradientMode.Vertical;
			this.panelStepPage.Name = "panelStepPage";
			this.panelStepPage.PanelState = PanelState.Expanded;
			this.panelStepPage.StartColor = Color.FromArgb(202, 225, 252);
			this.panelStepPage.TabStop = false;
			this.panelStepPage.TitleColor = Color.White;
			this.panelStepPage.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(11f, FontStyle.Bold);
			this.panelStepPage.TitleHeight = 23;
			// 
			// panelCollEditor
			// 
			this.panelCollEditor.BackColor = Color.Red;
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
			this.collectionEditor.BackColor = SystemColors.Control;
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
			this.panelSubCol1.BackColor = Color.AliceBlue;
			this.panelSubCol1.BorderColor = Color.FromArgb(0, 45, 150);
			this.panelSubCol1.BorderStyle = BorderStyle.None;
			this.panelSubCol1.BorderWidth = 1;
			this.panelSubCol1.Controls.Add(this.subCollectionEditor1);
			resources.ApplyResources(this.panelSubCol1, "panelSubCol1");
			this.panelSubCol1.EndColor = Color.FromArgb(125, 165, 224);
			this.panelSubCol1.Expandable = true;
			this.panelSubCol1.GradientMode = LinearGradientMode.Vertical;
			this.panelSubCol1.Name = "panelSubCol1";
			this.panelSubCol1.PanelState = PanelState.Expanded;
			this.panelSubCol1.StartColor = Color.FromArgb(202, 225, 252);
			this.panelSubCol1.TabStop = false;
			this.panelSubCol1.TitleColor = SystemColors.ActiveCaptionText;
			this.panelSubCol1.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold);
			this.panelSubCol1.PanelStateChanged += panelSubCol1_PanelStateChanged;
			// 
			// subCollectionEditor1
			// 
			this.subCollectionEditor1.BackColor = SystemColors.Control;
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
			this.panelSubCol2.BackColor = Color.AliceBlue;
			this.panelSubCol2.BorderColor = Color.FromArgb(0, 45, 150);
			this.panelSubCol2.BorderStyle = BorderStyle.None;
			this.panelSubCol2.BorderWidth = 1;
			this.panelSubCol2.Controls.Add(this.subCollectionEditor2);
			resources.ApplyResources(this.panelSubCol2, "panelSubCol2");
			this.panelSubCol2.EndColor = Color.FromArgb(125, 165, 224);
			this.panelSubCol2.Expandable = true;
			this.panelSubCol2.GradientMode = LinearGradientMode.Vertical;
			this.panelSubCol2.Name = "panelSubCol2";
			this.panelSubCol2.PanelState = PanelState.Expanded;
			this.panelSubCol2.StartColor = Color.FromArgb(202, 225, 252);
			this.panelSubCol2.TabStop = false;
			this.panelSubCol2.TitleColor = SystemColors.ActiveCaptionText;
			this.panelSubCol2.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold);
			this.panelSubCol2.PanelStateChanged += panelSubCol2_PanelStateChanged;
			// 
			// subCollectionEditor2
			// 
			this.subCollectionEditor2.BackColor = SystemColors.Control;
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
			this.panelNavOuter.BackColor = Color.AliceBlue;
			this.panelNavOuter.Controls.Add(this.yaPanelNavigator);
			this.panelNavOuter.Name = "panelNavOuter";
			// 
			// yaPanelNavigator
			// 
			this.yaPanelNavigator.BackColor = Color.AliceBlue;
			this.yaPanelNavigator.BorderColor = Color.FromArgb(0, 45, 150);
			this.yaPanelNavigator.BorderStyle = BorderStyle.FixedSingle;
			this.yaPanelNavigator.BorderWidth = 1;
			this.yaPanelNavigator.Controls.Add(this.panelCollEditor);
			this.yaPanelNavigator.Controls.Add(this.stepTitleAreas);
			this.yaPanelNavigator.Controls.Add(this.stepTitleTitles);
			this.yaPanelNavigator.Controls.Add(this.stepTitleSeries);
			this.yaPanelNavigator.Controls.Add(this.stepTitleLegends);
			this.yaPanelNavigator.Controls.Add(this.stepTitleAppearance);
			resources.ApplyResources(this.yaPanelNavigator, "yaPanelNavigator");
			this.yaPanelNavigator.EndColor = Color.FromArgb(125, 165, 224);
			this.yaPanelNavigator.Expandable = false;
			this.yaPanelNavigator.GradientMode = LinearGradientMode.Vertical;
			this.yaPanelNavigator.Name = "yaPanelNavigator";
			this.yaPanelNavigator.PanelState = PanelState.Expanded;
			this.yaPanelNavigator.StartColor = Color.FromArgb(202, 225, 252);
			this.yaPanelNavigator.TabStop = false;
			this.yaPanelNavigator.TitleColor = SystemColors.ActiveCaptionText;
			this.yaPanelNavigator.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(11f, FontStyle.Bold);
			this.yaPanelNavigator.TitleHeight = 23;
			// 
			// stepTitleAreas
			// 
			this.stepTitleAreas.BackColor = Color.DarkBlue;
			this.stepTitleAreas.BackColor2 = Color.White;
			this.stepTitleAreas.BorderColor = Color.Black;
			this.stepTitleAreas.BordersSet = BordersSet.Top;
			this.stepTitleAreas.Cursor = Cursors.Hand;
			resources.ApplyResources(this.stepTitleAreas, "stepTitleAreas");
			this.stepTitleAreas.ForeColor = Color.Black;
			this.stepTitleAreas.Image = ((Image)(resources.GetObject("stepTitleAreas.Image")));
			this.stepTitleAreas.Name = "stepTitleAreas";
			this.stepTitleAreas.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular));
			this.stepTitleAreas.Title = new StepTitle("Title", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold));
			this.stepTitleAreas.Click += stepTitle_Click;
			// 
			// stepTitleTitles
			// 
			this.stepTitleTitles.BackColor = Color.CornflowerBlue;
			this.stepTitleTitles.BackColor2 = Color.White;
			this.stepTitleTitles.BorderColor = Color.Black;
			this.stepTitleTitles.BordersSet = BordersSet.Top;
			this.stepTitleTitles.Cursor = Cursors.Hand;
			resources.ApplyResources(this.stepTitleTitles, "stepTitleTitles");
			this.stepTitleTitles.ForeColor = Color.Black;
			this.stepTitleTitles.Image = ((Image)(resources.GetObject("stepTitleTitles.Image")));
			this.stepTitleTitles.Name = "stepTitleTitles";
			this.stepTitleTitles.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular));
			this.stepTitleTitles.Title = new StepTitle("Title", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold));
			this.stepTitleTitles.Click += stepTitle_Click;
			// 
			// stepTitleSeries
			// 
			this.stepTitleSeries.BackColor = Color.CornflowerBlue;
			this.stepTitleSeries.BackColor2 = Color.White;
			this.stepTitleSeries.BorderColor = Color.Black;
			this.stepTitleSeries.BordersSet = BordersSet.Top;
			this.stepTitleSeries.Cursor = Cursors.Hand;
			resources.ApplyResources(this.stepTitleSeries, "stepTitleSeries");
			this.stepTitleSeries.ForeColor = Color.Black;
			this.stepTitleSeries.Image = ((Image)(resources.GetObject("stepTitleSeries.Image")));
			this.stepTitleSeries.Name = "stepTitleSeries";
			this.stepTitleSeries.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular));
			this.stepTitleSeries.Title = new StepTitle("Title", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold));
			this.stepTitleSeries.Click += stepTitle_Click;
			// 
			// stepTitleLegends
			// 
			this.stepTitleLegends.BackColor = Color.CornflowerBlue;
			this.stepTitleLegends.BackColor2 = Color.White;
			this.stepTitleLegends.BorderColor = Color.Black;
			this.stepTitleLegends.BordersSet = BordersSet.Top;
			this.stepTitleLegends.Cursor = Cursors.Hand;
			resources.ApplyResources(this.stepTitleLegends, "stepTitleLegends");
			this.stepTitleLegends.ForeColor = Color.Black;
			this.stepTitleLegends.Image = ((Image)(resources.GetObject("stepTitleLegends.Image")));
			this.stepTitleLegends.Name = "stepTitleLegends";
			this.stepTitleLegends.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular));
			this.stepTitleLegends.Title = new StepTitle("Title", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold));
			this.stepTitleLegends.Click += stepTitle_Click;
			// 
			// stepTitleAppearance
			// 
			this.stepTitleAppearance.BackColor = Color.CornflowerBlue;
			this.stepTitleAppearance.BackColor2 = Color.White;
			this.stepTitleAppearance.BorderColor = Color.Black;
			this.stepTitleAppearance.BordersSet = BordersSet.Top;
			this.stepTitleAppearance.Cursor = Cursors.Hand;
			resources.ApplyResources(this.stepTitleAppearance, "stepTitleAppearance");
			this.stepTitleAppearance.ForeColor = Color.Black;
			this.stepTitleAppearance.Image = ((Image)(resources.GetObject("stepTitleAppearance.Image")));
			this.stepTitleAppearance.Name = "stepTitleAppearance";
			this.stepTitleAppearance.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular));
			this.stepTitleAppearance.Title = new StepTitle("Title", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Bold));
			this.stepTitleAppearance.Click += stepTitle_Click;
			// 
			// ChartDesigner
			// 
			this.AcceptButton = this.buttonValidate;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.AliceBlue;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelStepAndPreview);
			this.Controls.Add(this.panelNavOuter);
			this.Controls.Add(this.panelButtons);
			this.ForeColor = Color.Black;
			this.Name = "ChartDesigner";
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

		/// <summary>
		/// Hooked to the clone's ChartAreas.Change in Init. Steps not yet visited have a null
		/// Control, which fails the is test and is skipped.
		/// </summary>
		private void ChartAreas_Changed(object sender, System.EventArgs e)
		{
			// Forwards collection changes to every page already created, so pages that depend on
			// areas or legends can refresh their lists.
			for (int i = 0; i < NUM_STEPS; i++)
				if (stepData[i].Control is IDesignerHost2)
					((IDesignerHost2)stepData[i].Control).OnCollectionChange(CollectionType.ChartAreas);
		}

		/// <summary>
		/// Same forwarding as ChartAreas_Changed, for the clone's Legends collection.
		/// </summary>
		private void Legends_Changed(object sender, System.EventArgs e)
		{
			for (int i = 0; i < NUM_STEPS; i++) if (stepData[i].Control is IDesignerHost2) ((IDesignerHost2)stepData[i].Control).OnCollectionChange(CollectionType.Legends);
		}

		/// <summary>
		/// Copies the clone over the chart passed to Init and then closes. Cancel closes through
		/// its DialogResult without any copy, so the original keeps its state.
		/// </summary>
		private void buttonFinish_Click(object sender, System.EventArgs e)
		{
			UiHelpers.CopyGraph(graphControl, originalControl);
			this.Close();
		}

		/// <summary>
		/// Copies edits back without closing. The clone stays the edited object, so later changes
		/// need another Apply or Finish.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			UiHelpers.CopyGraph(graphControl, originalControl);
		}

		private void panelSubCol1_PanelStateChanged(object sender, PanelStateEventArgs e)
		{
			// The splitter follows the panel, so a collapsed panel leaves no draggable gap.
			splitterSubCol1.Visible = e.State == PanelState.Expanded;
			// Pages for the side lists are created lazily on first expansion, and only while the
			// matching step is active. The page is not shown until an item is selected.
			if (e.State == PanelState.Expanded && currentStep >= 0 && axisEditor == null && (stepData[currentStep].StepType == typeof(ChartAreasPage)))
				activateSecondaryCollection(ref axisEditor, typeof(AxisEditor), subCollectionEditor1, false);
			else if (e.State == PanelState.Expanded && currentStep >= 0 && legendItemEditor == null && stepData[currentStep].StepType == typeof(LegendsPage))
				activateSecondaryCollection(ref legendItemEditor, typeof(LegendItemEditor), subCollectionEditor1, false);
		}

		private void panelSubCol2_PanelStateChanged(object sender, PanelStateEventArgs e)
		{
			splitterSubCol2.Visible = e.State == PanelState.Expanded;
			// The wall range page is not tied to a step check because panelSubCol2 is only visible
			// on the chart areas step.
			if (e.State == PanelState.Expanded && wallRangeEditor == null)
				activateSecondaryCollection(ref wallRangeEditor, typeof(WallRangeEditor), subCollectionEditor2, false);
		}

		/// <summary>
		/// Raised by the main list. On the areas step the side lists are rebound to the selected
		/// area's Axes and WallRanges, and on the legends step list 1 gets its LegendItems. A null
		/// or non-matching selection empties the lists and disables the side panels.
		/// </summary>
		private void collectionEditor_SelectionChange(object newSelection)
		{
			if (currentStep >= 0 && stepData[currentStep].StepType == typeof(ChartAreasPage))
			{
				ChartArea chartArea = newSelection as ChartArea;
				subCollectionEditor1.ItemList = chartArea == null ? null : chartArea.Axes;
				subCollectionEditor2.ItemList = chartArea == null ? null : chartArea.WallRanges;
				// If a secondary editor (axis, wall range or legend item) is occupying the step
				// panel, the step's own page is put back there.
				if (panelStepPage.Controls.Count > 0 && panelStepPage.Controls[0].GetType() != typeof(ChartAreasPage))
				{
					UiHelpers.ReplaceChildControl(panelStepPage, stepData[currentStep].Control);
					displaySectionTitle(stepData[currentStep].StepType);
				}
				// Side panels can be used only while an actual chart area is selected.
				panelSubCol1.Enabled = panelSubCol2.Enabled = (chartArea != null);
			}
			else if (currentStep >= 0 && stepData[currentStep].StepType == typeof(LegendsPage))
			{
				Legend legend = newSelection as Legend;
				subCollectionEditor1.ItemList = (legend == null ? null : legend.LegendItems);
				subCollectionEditor2.ItemList = null;
				if (panelStepPage.Controls.Count > 0 && panelStepPage.Controls[0].GetType() != typeof(LegendsPage))
				{
					UiHelpers.ReplaceChildControl(panelStepPage, stepData[currentStep].Control);
					displaySectionTitle(stepData[currentStep].StepType);
				}
				panelSubCol1.Enabled = (legend != null);
			}
			else
				subCollectionEditor2.ItemList = subCollectionEditor1.ItemList = null;
		}

		/// <summary>
		/// Click handler shared by all five navigator buttons, which are hooked in
		/// InitializeComponent.
		/// </summary>
		private void stepTitle_Click(object sender, System.EventArgs e)
		{
			int stepNo;
			// An empty loop that finds the index of the clicked title. Senders that are not step
			// titles match nothing and are ignored.
			for (stepNo = 0; stepNo < NUM_STEPS && stepData[stepNo].StepTitle != sender; stepNo++) ;
			if (stepNo < NUM_STEPS)
				SwitchStep(stepNo);
		}

		/// <summary>
		/// For example, SwitchStep(7) shows step 4 (appearance) and SwitchStep(-1) shows step 0
		/// (areas).
		/// </summary>
		private void SwitchStep(int stepNo)
		{
			// Clamps any request into 0..NUM_STEPS-1, so an out-of-range number selects the first
			// or last step rather than throwing.
			stepNo = Math.Min(Math.Max(stepNo, 0), NUM_STEPS - 1);
			// Choosing the step already shown does nothing, so clicking the active title keeps its
			// page and selection as they are.
			if (currentStep != stepNo)
			{
				// Layout is suspended while visibility and texts change and resumed once
				// afterwards, so the panels are laid out one time.
				panelCollEditor.SuspendLayout();
				yaPanelNavigator.SuspendLayout();

				// Unsubscribe collection manager events from old step
				if (currentStep >= 0)
				{
					// Validation runs before the old page is detached, so pending edits in its
					// controls are committed to the cloned chart first.
					this.Validate();
					// Remembers the selection per step, so returning to a step restores the item
					// that was selected there.
					stepData[currentStep].CurrentObject = collectionEditor.SelectedItem;
					if (stepData[currentStep].Control is IDesignerHost2)
					{
						IDesignerHost2 prev = (IDesignerHost2)stepData[currentStep].Control;
						// Handlers are removed from the old page so that only the active page
						// answers add and selection events from the shared editor.
						collectionEditor.ItemAdd -= prev.OnItemAddEvent;
						collectionEditor.SelectionChange -= prev.OnSelectionChange;
					}
					stepData[currentStep].StepTitle.IsSelected = false;
				}

				currentStep = stepNo;

				// The appearance step has no collection, so the list column is hidden there.
				panelCollEditor.Visible = (stepData[currentStep].StepType != typeof(AppearancePage));
				stepData[currentStep].StepTitle.IsSelected = true;
				yaPanelNavigator.Text = stepData[currentStep].StepTitle.Title.Text;
				if (stepData[currentStep].StepType == typeof(ChartAreasPage))
				{
					panelSubCol2.Visible = panelSubCol1.Visible = true;
					panelSubCol1.Text = strings.AXIS_SUBSTEPNAME_AXES;
					panelSubCol2.Text = strings.AXIS_SUBSTEPNAME_RANGES;
				}
				else if (stepData[currentStep].StepType == typeof(LegendsPage))
				{
					panelSubCol1.Visible = true;
					panelSubCol2.Visible = false;
					// List 2 only ever holds wall ranges, which do not apply on the legends step,
					// so it is unbound.
					subCollectionEditor2.ItemList = null;
					panelSubCol1.Text = strings.LEGEND_SUBSTEPNAME;
				}
				else
				{
					panelSubCol2.Visible = panelSubCol1.Visible = false;
					subCollectionEditor2.ItemList = subCollectionEditor1.ItemList = null;
				}
				// Side panels start disabled. The main editor's selection-change handler enables
				// them once a chart area or legend is selected.
				panelSubCol1.Enabled = panelSubCol2.Enabled = false;
				// Splitters are shown only beside a panel that is both visible and expanded.
				splitterSubCol2.Visible = panelSubCol2.Visible && panelSubCol2.PanelState == PanelState.Expanded;
				splitterSubCol1.Visible = panelSubCol1.Visible && panelSubCol1.PanelState == PanelState.Expanded;
				areasGridToolbtn.Visible = stepData[currentStep].StepType == typeof(ChartAreasPage);
				if (areasGridToolbtn.Visible)
				{
					// Syncs the grid picker with the chart's current layout, given as columns by
					// rows.
					areasGridToolbtn.GridLayout = new Size(graphControl.GridLayout.Columns, graphControl.GridLayout.Rows);
				}

				panelCollEditor.ResumeLayout(true);
				yaPanelNavigator.ResumeLayout(true);

				// Create the page control if necessary.
				if (!stepData[currentStep].HasControl && stepData[currentStep].StepType != null)
				{
					// Every step type must have a public parameterless constructor for this
					// reflective creation.
					ConstructorInfo constructorInfo = stepData[currentStep].StepType.GetConstructor(new System.Type[0]);
					stepData[currentStep].Control = constructorInfo.Invoke(null) as Control;
					if (stepData[currentStep].Control is IDesignerHost2)
					{
						IDesignerHost2 newPage = (IDesignerHost2)stepData[currentStep].Control;
						// The new page gets the shared main editor, this form and the clone. This
						// happens once, when the page is created.
						newPage.CollMgr = collectionEditor;
						newPage.Form = this;
						newPage.Control = graphControl;
					}
				}

				// Subscribe collection manager events from new page.
				collectionEditor.ItemAdd += ((IDesignerHost2)stepData[currentStep].Control).OnItemAddEvent;
				// These handlers are removed when the step is left, or by ToolBarButtonOpen_Click,
				// so handlers do not build up on repeat visits.
				collectionEditor.SelectionChange += ((IDesignerHost2)stepData[currentStep].Control).OnSelectionChange;

				// Initialize the collection manager
				collectionEditor.ItemList =
					stepData[currentStep].StepType == typeof(ChartAreasPage) ? graphControl.ChartAreas :
					stepData[currentStep].StepType == typeof(TitlesPage) ? graphControl.Titles :
					stepData[currentStep].StepType == typeof(SeriesPage) ? graphControl.Series :
					stepData[currentStep].StepType == typeof(LegendsPage) ? graphControl.Legends :
					null;

				// With no remembered selection, the first item is selected when the collection is
				// not empty. An empty collection leaves the selection null.
				if (stepData[currentStep].CurrentObject == null && collectionEditor.ItemList != null && collectionEditor.ItemList.Count > 0)
					stepData[currentStep].CurrentObject = collectionEditor.ItemList[0];

				// CurrentObject may still be null here, for the appearance step or an empty
				// collection.
				collectionEditor.SelectedItem = stepData[currentStep].CurrentObject;

				// The step page replaces whatever the panel holds, including a secondary editor
				// left open on the previous step.
				UiHelpers.ReplaceChildControl(panelStepPage, stepData[currentStep].Control);
				displaySectionTitle(stepData[currentStep].StepType);
			}
		}

		private void areasGridToolbtn_MouseDown(object sender, MouseEventArgs e)
		{
			areasGridToolbtn.ShowDropDown();
		}

		/// <summary>
		/// Width is taken as columns and Height as rows, the same order SwitchStep uses when it
		/// reads the layout back into the picker.
		/// </summary>
		private void areasGridToolbtn_GridSizeSelectedOK(object sender, GridSizeSelectedEventArgs e)
		{
			graphControl.GridLayout.Columns = e.cxGridSizeSelected.Width;
			graphControl.GridLayout.Rows = e.cxGridSizeSelected.Height;
		}

		/// <summary>
		/// Types missing from the map clear the caption instead of throwing.
		/// </summary>
		private void displaySectionTitle(Type pageType)
		{
			String title = String.Empty;
			if (pageTypeToSectionNameMap.Contains(pageType))
				title = (String)(pageTypeToSectionNameMap[pageType]);
			panelStepPage.Text = title;
		}

		/// <summary>
		/// Creates the page on first use and wires it to the given editor's selection events. Later
		/// calls reuse the same instance. The page replaces the step panel content only when
		/// activate is true and the panel does not already show that type.
		/// </summary>
		private void activateSecondaryCollection(
			ref Control pageControl, Type formType, CollectionEditor collManager, bool activate)
		{
			if (pageControl == null)
			{
				ConstructorInfo constructorInfo = formType.GetConstructor(new System.Type[0]);

				pageControl = constructorInfo.Invoke(null) as Control;
				if (pageControl is IDesignerHost2)
				{
					IDesignerHost2 newPage = (IDesignerHost2)pageControl;
					newPage.CollMgr = collManager;
					newPage.Form = this;
					newPage.Control = graphControl;
				}
				// Subscribed once, at creation, so repeated activations do not stack handlers.
				collManager.SelectionChange += ((IDesignerHost2)pageControl).OnSelectionChange;
			}
			if (activate && (panelStepPage.Controls.Count == 0 || panelStepPage.Controls[0].GetType() != formType))
			{
				UiHelpers.ReplaceChildControl(panelStepPage, pageControl);
				panelStepPage.Dock = DockStyle.Fill;
				displaySectionTitle(formType);
			}
		}

		/// <summary>
		/// Called once by the host to bind the dialog to a chart. It builds the clone, hooks its
		/// change events and shows the first step.
		/// </summary>
		public void Init(SharpGraph control, IDesignerHost designerHost, params object[] extraParameters)
		{
			// The first extra parameter, when given, disables opening XML. Values that cannot be
			// converted count as false.
			if (extraParameters.Length != 0)
			{
				// For example, true or the string "True" disables Open, while the string "yes"
				// throws inside Convert.ToBoolean and so counts as false, leaving Open enabled.
				this.isOpenXMLDisabled = ConvertToBool(extraParameters[0]);
				toolBarButtonOpen.Enabled = !this.isOpenXMLDisabled;
			}
			// Edits go to a clone. The original chart changes only when Apply or Finish copies the
			// clone back over it.
			originalControl = control;
			graphControl = UiHelpers.CloneGraph(control);
			// The change handlers are attached to the clone, so they report edits made in this
			// dialog, not changes to the original.
			graphControl.ChartAreas.Change += new System.EventHandler(this.ChartAreas_Changed);
			graphControl.Legends.Change += new System.EventHandler(this.Legends_Changed);

			graphControl.SetDesignMode(true);
			// Step 0 must be entered after the clone exists, because pages receive graphControl
			// when they are created.
			SwitchStep(0);
		}
		/// <summary>
		/// The getter returns the last item the setter accepted, even when no step matched that
		/// item.
		/// </summary>
		public Item ActiveItem
		{
			get { return activeItem; }
			set
			{
				if (value == null) return;
				ArrayList cxHierarchy = value.InternalGetParents();
				if (cxHierarchy == null) return;
				// Chains shorter than two entries cannot survive the removal of two entries, so
				// they are ignored and activeItem keeps its old value.
				if (cxHierarchy.Count < 2) return;
				// Drops the last two entries of the parent chain, then puts the item itself at the
				// front. The last entry left picks the step. For a chain [a, b, c, d] this gives
				// [value, a, b], and the type of b chooses the page.
				for (int i = 2; i > 0; --i)
				{
					cxHierarchy.RemoveAt(cxHierarchy.Count - 1);
				}
				cxHierarchy.Insert(0, value);
				// A parent type that is missing from the map yields a null Type. locatePage then
				// returns -1 because every step has a page type, so the setter only records the
				// item.
				Type cxType = (Type)objectTypeToPageTypeMap[cxHierarchy[cxHierarchy.Count - 1].GetType()];
				int nStepNumber = locatePage(cxType);
				if (nStepNumber >= 0)
				{
					SwitchStep(nStepNumber);
					(stepData[nStepNumber].Control as IDesignerHost2).ActivateItem(cxHierarchy);
				}
				activeItem = value;
			}
		}
		/// <summary>
		/// Linear search by page type that returns the first matching index or -1. For example,
		/// typeof(SeriesPage) gives 2.
		/// </summary>
		private int locatePage(Type formType)
		{
			for (int i = 0; i < stepData.Length; i++) if (stepData[i].StepType == formType) return i;
			return -1;
		}

		/// <summary>
		/// Opens the axis or legend item editor in the step panel only for a non-null selection.
		/// Clearing the selection leaves the current page shown.
		/// </summary>
		private void subCollectionEditor1_SelectionChange(object newSelection)
		{
			if (newSelection != null && currentStep >= 0)
			{
				if (stepData[currentStep].StepType == typeof(ChartAreasPage))
					activateSecondaryCollection(ref axisEditor, typeof(AxisEditor), subCollectionEditor1, true);
				else if (stepData[currentStep].StepType == typeof(LegendsPage))
					activateSecondaryCollection(ref legendItemEditor, typeof(LegendItemEditor), subCollectionEditor1, true);
			}
		}

		/// <summary>
		/// The cast from index to StandardAxis never fails; Enum.IsDefined then checks whether that
		/// number names one of the enum's members.
		/// </summary>
		private void subCollectionEditor1_BeforeReorder(int index, ref bool Cancel)
		{
			// Indexes that are values of StandardAxis are treated as built-in axes of a chart area
			// and cannot be moved. Custom axes after them can be reordered.
			if ((stepData[currentStep].StepType == typeof(ChartAreasPage)) && Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
				Cancel = true;
		}

		private void subCollectionEditor1_BeforeDelete(int index, ref bool Cancel)
		{
			// The same rule as reordering: axes whose index is a StandardAxis value cannot be
			// deleted on the chart areas step.
			if ((stepData[currentStep].StepType == typeof(ChartAreasPage)) && Enum.IsDefined(typeof(StandardAxis), (StandardAxis)index))
				Cancel = true;
		}

		/// <summary>
		/// No step test is needed because the wall range editor is the only page list 2 opens.
		/// </summary>
		private void subCollectionEditor2_SelectionChange(object newSelection)
		{
			if (newSelection != null)
				activateSecondaryCollection(ref wallRangeEditor, typeof(WallRangeEditor), subCollectionEditor2, true);
		}

		/// <summary>
		/// newItem stays null when no step is active, so the editor receives no item to add.
		/// </summary>
		private void subCollectionEditor1_OnItemAddEvent(out object newItem)
		{
			newItem = null;
			if (currentStep >= 0)
				internalOnItemAddEvent(stepData[currentStep].StepType, subCollectionEditor1, out newItem);
		}

		private void subCollectionEditor2_OnItemAddEvent(out object newItem)
		{
			newItem = null;
			if (currentStep >= 0)
				internalOnItemAddEvent(stepData[currentStep].StepType, subCollectionEditor2, out newItem);
		}

		/// <summary>
		/// Creates the new item for a side list: a legend item on the legends step, otherwise a
		/// custom axis for list 1 and a wall range for list 2. Names are made unique within the
		/// target editor.
		/// </summary>
		private void internalOnItemAddEvent(Type baseForm, CollectionEditor collEditor, out object newItem)
		{
			// Each branch below assigns newItem, so the null set here only satisfies the out
			// parameter rule.
			newItem = null;

			if (collEditor == subCollectionEditor1)
			{
				if (baseForm == typeof(LegendsPage))
				{
					LegendItem item = new LegendItem();
					item.Text = item.Name = UiHelpers.MakeUniqueNameFromEditor(strings.LEGENDITEM_NAME, collEditor);
					item.Style = StdLegendMarker.Bar;
					newItem = item;
				}
				else
				{
					CustomAxis item = new CustomAxis();
					item.Name = UiHelpers.MakeUniqueNameFromEditor(strings.AXIS_NAME, collEditor);
					newItem = item;
				}
			}
			else
			{
				WallRange item = new WallRange();
				item.Name = UiHelpers.MakeUniqueNameFromEditor(strings.WALLRANGE_NAME, collEditor);
				item.Visible = true;
				item.Border.Line = new Line(Color.Black, LineStyle.None);
				item.Backdrop = new Backdrop(Color.LightGray);
				// The new range is tied to the first axis of the selected area. With no area
				// selected, PrimaryAxis keeps the value set by the WallRange constructor.
				ChartArea ca = collectionEditor.SelectedItem as ChartArea;
				if (ca != null)
					item.PrimaryAxis = ca.Axes[0];
				newItem = item;
			}
		}

		/// <summary>
		/// After the XML load, the step is entered again. Because currentStep is -1, SwitchStep
		/// skips Validate and its own cleanup, then rebinds the main list to the clone's
		/// collections. If no step had been shown, step is -1 and the clamp turns it into step 0.
		/// </summary>
		private void ToolBarButtonOpen_Click(object sender, EventArgs e)
		{
			graphControl.DoCommand(UICommand.LoadXml);

			// The shown page is unhooked here and currentStep reset to -1, so SwitchStep rebuilds
			// the current step for the reloaded chart without cleaning up another step.
			int step = currentStep;
			if (step >= 0 && stepData[step].Control is IDesignerHost2)
			{
				IDesignerHost2 shown = (IDesignerHost2)stepData[step].Control;
				collectionEditor.ItemAdd -= shown.OnItemAddEvent;
				collectionEditor.SelectionChange -= shown.OnSelectionChange;
			}
			currentStep = -1;

			SwitchStep(step);
		}

		/// <summary>
		/// Saves the clone, so unapplied edits in this dialog are part of the saved XML.
		/// </summary>
		private void ToolBarButtonSave_Click(object sender, EventArgs e)
		{
			graphControl.DoCommand(UICommand.SaveXml);
		}

		/// <summary>
		/// Validate commits the pending edit of the focused control. This button is also the form's
		/// AcceptButton, so Enter validates rather than finishing.
		/// </summary>
		private void buttonValidate_Click(object sender, EventArgs e)
		{
			this.Validate();
		}

		/// <summary>
		/// Returns false for any value Convert.ToBoolean rejects, instead of throwing.
		/// </summary>
		private bool ConvertToBool(object value)
		{
			try
			{
				return Convert.ToBoolean(value);
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// Per-step state: the navigator button and the item last selected in that step.
		/// </summary>
		internal class WizardStepData : WizardStepInfo
		{
			/// <summary>
			/// The navigator button for the step. stepTitle_Click matches the click sender against
			/// it by reference.
			/// </summary>
			private WizardStepButton stepTitle;
			/// <summary>
			/// Item last selected on this step. SwitchStep stores it when the step is left and
			/// fills it with the first list item when it is null on entry.
			/// </summary>
			private object currentObject;

			public WizardStepButton StepTitle => stepTitle;

			public object CurrentObject
			{
				get { return currentObject; }
				set { currentObject = value; }
			}

			/// <summary>
			/// The base gets null as its first argument and formType as the step type. The page
			/// control itself is created later by SwitchStep.
			/// </summary>
			public WizardStepData(WizardStepButton stepTitleCtl, Type formType, bool isPreviewAvailable, string title) : base(null, formType, isPreviewAvailable, title)
			{
				stepTitle = stepTitleCtl;
				currentObject = null;
			}
		}
	}
}
