/*
 * Runs a six-step modal wizard that edits a copy of a chart. Init takes the caller's chart and
 * copies it into a preview chart. It adds a default area, legend and series where they are
 * missing, then opens step 0. Next, Previous and the step title buttons all go through SwitchStep.
 * SwitchStep validates the move, builds each step page the first time it is visited, and shows it
 * beside the preview. Finish copies the preview back into the original chart and closes with OK.
 * Closing with any other result except Cancel saves the auto-run checkbox to the current user's
 * registry if it changed.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
    internal sealed class WizardForm : Form, ISGDesigner
    {
        /// <summary>
        /// Kept so that Init can apply the factory to a chart that arrives after SetCanvasFactory
        /// was called.
        /// </summary>
        private System.Func<System.Drawing.Graphics, Canvas> _canvasFactory;

        private Panel panelButtons;
        private Panel panelStepForm;
        private readonly int chartTypeStepNo;
        private FlatButton buttonNext;
        private FlatButton buttonPrevStep;
        private FlatButton buttonFinish;
        private FlatButton buttonCancel;
        private Label labelStepDesc;
        private const string CREGKEY_AUTORUNWIZARD = "AutoRunWizard";
        private SharpGraph sharpGraphPreview;
        /// <summary>
        /// Registry value read in the constructor; the Closing handler writes the registry only
        /// when the checkbox differs from this value.
        /// </summary>
        private bool isAutoRunWizardInitialValue;
        /// <summary>
        /// Chart passed to Init. It is the source copied into the preview and the target Finish
        /// copies back into. SwitchStep and OnDataSourceChanged dereference it, so Init must run
        /// before either of them.
        /// </summary>
        private SharpGraph originalControl;
        private Button buttonValidate;
        private CheckBox checkBoxAutoRunWizard;
        private ToolTip toolTip;
        private IContainer components;
        private Panel panelBackground;
        private Dpi.GradientPanel2 pnlStep;
        private Panel pnlStepTitle;
        private Panel panelSteps;
        private YaPanel panelStepPage;
        private WizardStepButton stepTitleLegends;
        private WizardStepButton stepTitleAxes;
        private WizardStepButton stepTitleTitles;
        private WizardStepButton stepTitleAppearance;
        private WizardStepButton stepTitleDefineSeries;
        private WizardStepButton stepTitleChartType;
        private PictureBox pbSidebar;
        private Panel panelPreviewHost;
        private Dpi.GradientPanel2 panelPreview;
        private Splitter splitter1;
        private System.ComponentModel.Design.IDesignerHost designerHost;

        #region class data
        /// <summary>
        /// Must equal the number of entries in stepData, because SwitchStep clamps indexes and
        /// enables buttons against it.
        /// </summary>
        private const int NUM_STEPS = 6;
        private WizardStep2[] stepData;
        #endregion

        /// <summary>
        /// Registers the localized resources for strings once, before any instance reads its texts
        /// in the constructor.
        /// </summary>
        static WizardForm()
        {
            LocalizedResourceManager.InjectTo(typeof(strings));
        }

        internal SharpGraph PreviewControl
        {
            get
            {
                return this.sharpGraphPreview;
            }
        }

        internal IDesignerHost DesignerHost => this.designerHost;

        /// <summary>
        /// Returns Empty until the chart type page has been built on its first visit.
        /// </summary>
        internal ChartTypeDescriptor CurrentChartTypeDesc
        {
            get
            {
                if (this.stepData[chartTypeStepNo].Form != null)
                {
                    return ((stepData[chartTypeStepNo].Form as WizardChartTypePage)).SelectedChartType;
                }
                return ChartTypeDescriptor.Empty;
            }
        }

        /// <summary>
        /// originalControl is still null when this runs before Init, hence the null-conditional
        /// call.
        /// </summary>
        internal void SetCanvasFactory(System.Func<System.Drawing.Graphics, Canvas> canvasFactory)
        {
            _canvasFactory = canvasFactory;
            this.sharpGraphPreview.SetCanvasFactory(canvasFactory);
            originalControl?.SetCanvasFactory(canvasFactory);
        }


        /// <summary>
        /// -1 means no step has been shown yet, so SwitchStep has no previous title to deselect.
        /// </summary>
        private int currentStep = -1;
        public WizardForm()
        {
            InitializeComponent();
            Font = DefaultFontFactory.DefaultWinFormsFont;
            labelStepDesc.Font = Font;

            checkBoxAutoRunWizard.Text = strings.WizardFormCheckBoxAutoRunWizardText;
            toolTip.SetToolTip(checkBoxAutoRunWizard, strings.WizardFormCheckBoxAutoRunWizardToolTip);
            buttonNext.Text = strings.WizardFormButtonNextText;
            toolTip.SetToolTip(buttonNext, strings.WizardFormButtonNextToolTip);
            buttonPrevStep.Text = strings.WizardFormButtonPrevStepText;
            toolTip.SetToolTip(buttonPrevStep, strings.WizardFormButtonPrevStepToolTip);
            buttonValidate.Text = strings.WizardFormButtonValidateText;
            buttonFinish.Text = strings.WizardFormButtonFinishText;
            buttonCancel.Text = strings.WizardFormButtonCancelText;
            labelStepDesc.Text = strings.WizardFormLabelStepDescText;

            stepTitleLegends.Text = strings.WizardFormStepTitleLegendsText;
            stepTitleAxes.Text = strings.WizardFormStepTitleAxesText;
            stepTitleTitles.Text = strings.WizardFormStepTitleTitlesText;
            stepTitleDefineSeries.Text = strings.WizardFormStepTitleDefineSeriesText;
            stepTitleAppearance.Text = strings.WizardFormStepTitleAppearanceText;
            stepTitleChartType.Text = strings.WizardFormStepTitleChartTypeText;
            Text = string.Format(strings.WizardTitleArChart);

            // setup step data
            this.stepData = new WizardStep2[NUM_STEPS]
            {
                new WizardStep2( stepTitleChartType, typeof( WizardChartTypePage ), true, strings.WizardStepDescChartType )
                ,new WizardStep2( stepTitleAppearance, typeof( WizardAppearancePage ), true, strings.WizardStepDescAppearance )
                ,new WizardStep2( stepTitleDefineSeries, typeof( WizardChartSeriesPage ), true, strings.WizardStepDescDefineSeries )
                ,new WizardStep2( stepTitleTitles, typeof( WizardTitlesPage ), true, strings.WizardStepDescTitles )
                ,new WizardStep2( stepTitleAxes, typeof( WizardAxesPage ), true, strings.WizardStepDescAxes )
                ,new WizardStep2( stepTitleLegends, typeof( WizardLegendPage ), true, strings.WizardStepDescLegends )

            };
            this.stepTitleChartType.Title.Text = strings.WizardStepNameChartType;
            this.stepTitleAppearance.Title.Text = strings.WizardStepNameAppearance;
            this.stepTitleDefineSeries.Title.Text = strings.WizardStepNameDefineSeries;
            this.stepTitleTitles.Title.Text = strings.WizardStepNameTitles;
            this.stepTitleAxes.Title.Text = strings.WizardStepNameAxes;
            this.stepTitleLegends.Title.Text = strings.WizardStepNameLegends;

            // Matches the position of the chart type entry, which is first in stepData.
            this.chartTypeStepNo = 0;

            // setup preview chart
            this.sharpGraphPreview = new SharpGraph(null);
            this.sharpGraphPreview.Location = new System.Drawing.Point(4, 4);
            this.sharpGraphPreview.Name = "sharpGraphPreview";
            this.sharpGraphPreview.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.sharpGraphPreview.Size = new System.Drawing.Size(292, 439);
            this.sharpGraphPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sharpGraphPreview.TabIndex = 0;
            this.sharpGraphPreview.SetDesignMode(true);
            this.panelPreview.Controls.Add(this.sharpGraphPreview);
            this.pbSidebar.SizeMode = PictureBoxSizeMode.StretchImage;
            // The registry is read once; the same value sets the checkbox and becomes the baseline
            // for the save check on close.
            checkBoxAutoRunWizard.Checked = isAutoRunWizardInitialValue = IsWizardAutoStart();
        }

        /// <summary>
        /// Ensures the preview has the minimum structure that the pages expect. The order matters:
        /// the area comes first because the legend and series index ChartAreas[0], and the legend
        /// comes before the series that points at Legends[0]. For an empty chart, the result is one
        /// area, "defaultLegend" docked right in that area, and "Series 1". That series is Bar2D
        /// when the area's projection is Identical and Doughnut otherwise.
        /// </summary>
        private void validateControl(SharpGraph target)
        {
            if (target.ChartAreas.Count < 1)
            {
                ChartArea area = new ChartArea(true);
                target.ChartAreas.Add(area);
            }
            if (target.Legends.Count < 1)
            {
                Legend legend = new Legend();
                legend.Name = "defaultLegend";
                legend.Alignment = Alignment.Right;
                legend.DockArea = target.ChartAreas[0];
                target.Legends.Add(legend);
            }
            if (target.Series.Count < 1)
            {
                // The first axis becomes categorical only when the chart has no series at all.
                target.ChartAreas[0].Axes[0].AxisType = AxisType.Categorical;
                Series series = new Series();
                series.Type = target.ChartAreas[0].Projection.ProjectionType == ProjectionType.Identical ? ChartType.Bar2D : ChartType.Doughnut;
                series.Name = "Series 1";
                series.Legend = target.Legends[0];
                target.Series.Add(series);
            }
        }


        #region form implementation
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
        /// Layout, text and images largely come from the form's resources. AcceptButton is
        /// buttonValidate, so Enter runs validation only and does not advance the wizard.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.checkBoxAutoRunWizard = new System.Windows.Forms.CheckBox();
            this.buttonValidate = new System.Windows.Forms.Button();
            this.buttonNext = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonPrevStep = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonFinish = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonCancel = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.labelStepDesc = new System.Windows.Forms.Label();
            this.panelStepForm = new System.Windows.Forms.Panel();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.pnlStep = new GrapeCity.ActiveReports.Chart.Win.Dpi.GradientPanel2();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelPreviewHost = new System.Windows.Forms.Panel();
            this.panelPreview = new GrapeCity.ActiveReports.Chart.Win.Dpi.GradientPanel2();
            this.pnlStepTitle = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelSteps = new System.Windows.Forms.Panel();
            this.panelStepPage = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
            this.stepTitleLegends = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.stepTitleAxes = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.stepTitleTitles = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.stepTitleDefineSeries = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.stepTitleAppearance = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.stepTitleChartType = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton();
            this.pbSidebar = new System.Windows.Forms.PictureBox();
            this.panelButtons.SuspendLayout();
            this.panelBackground.SuspendLayout();
            this.pnlStep.SuspendLayout();
            this.panelPreviewHost.SuspendLayout();
            this.pnlStepTitle.SuspendLayout();
            this.panelSteps.SuspendLayout();
            this.panelStepPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSidebar)).BeginInit();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(215)))), ((int)(((byte)(182)))));
            this.panelButtons.Controls.Add(this.checkBoxAutoRunWizard);
            this.panelButtons.Controls.Add(this.buttonValidate);
            this.panelButtons.Controls.Add(this.buttonNext);
            this.panelButtons.Controls.Add(this.buttonPrevStep);
            this.panelButtons.Controls.Add(this.buttonFinish);
            this.panelButtons.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // checkBoxAutoRunWizard
            // 
            resources.ApplyResources(this.checkBoxAutoRunWizard, "checkBoxAutoRunWizard");
            this.checkBoxAutoRunWizard.Name = "checkBoxAutoRunWizard";
            this.toolTip.SetToolTip(this.checkBoxAutoRunWizard, resources.GetString("checkBoxAutoRunWizard.ToolTip"));
            // 
            // buttonValidate
            // 
            resources.ApplyResources(this.buttonValidate, "buttonValidate");
            this.buttonValidate.Name = "buttonValidate";
            this.buttonValidate.TabStop = false;
            this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.toolTip.SetToolTip(this.buttonNext, resources.GetString("buttonNext.ToolTip"));
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrevStep
            // 
            resources.ApplyResources(this.buttonPrevStep, "buttonPrevStep");
            this.buttonPrevStep.Name = "buttonPrevStep";
            this.toolTip.SetToolTip(this.buttonPrevStep, resources.GetString("buttonPrevStep.ToolTip"));
            this.buttonPrevStep.Click += new System.EventHandler(this.buttonPrevStep_Click);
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
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelStepDesc
            // 
            resources.ApplyResources(this.labelStepDesc, "labelStepDesc");
            this.labelStepDesc.Name = "labelStepDesc";
            // 
            // panelStepForm
            // 
            this.panelStepForm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(215)))), ((int)(((byte)(182)))));
            resources.ApplyResources(this.panelStepForm, "panelStepForm");
            this.panelStepForm.Name = "panelStepForm";
            // 
            // panelBackground
            // 
            this.panelBackground.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(215)))), ((int)(((byte)(182)))));
            this.panelBackground.Controls.Add(this.pnlStep);
            resources.ApplyResources(this.panelBackground, "panelBackground");
            this.panelBackground.Name = "panelBackground";
            // 
            // pnlStep
            // 
            this.pnlStep.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(234)))), ((int)(((byte)(217)))));
            this.pnlStep.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(234)))), ((int)(((byte)(217)))));
            this.pnlStep.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlStep.Controls.Add(this.splitter1);
            this.pnlStep.Controls.Add(this.panelPreviewHost);
            this.pnlStep.Controls.Add(this.panelStepForm);
            this.pnlStep.Controls.Add(this.pnlStepTitle);
            this.pnlStep.CornerRadius = 6;
            resources.ApplyResources(this.pnlStep, "pnlStep");
            this.pnlStep.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pnlStep.Name = "pnlStep";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // panelPreviewHost
            // 
            this.panelPreviewHost.Controls.Add(this.panelPreview);
            resources.ApplyResources(this.panelPreviewHost, "panelPreviewHost");
            this.panelPreviewHost.Name = "panelPreviewHost";
            // 
            // panelPreview
            // 
            this.panelPreview.BackColor = System.Drawing.Color.White;
            this.panelPreview.EndColor = System.Drawing.Color.White;
            this.panelPreview.BorderColor = System.Drawing.Color.White;
            this.panelPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPreview.CornerRadius = 6;
            resources.ApplyResources(this.panelPreview, "panelPreview");
            this.panelPreview.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelPreview.Name = "panelPreview";
            // 
            // pnlStepTitle
            // 
            this.pnlStepTitle.Controls.Add(this.labelStepDesc);
            resources.ApplyResources(this.pnlStepTitle, "pnlStepTitle");
            this.pnlStepTitle.Name = "pnlStepTitle";
            // 
            // panelSteps
            // 
            this.panelSteps.BackColor = System.Drawing.SystemColors.Window;
            this.panelSteps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSteps.Controls.Add(this.panelStepPage);
            this.panelSteps.Controls.Add(this.pbSidebar);
            resources.ApplyResources(this.panelSteps, "panelSteps");
            this.panelSteps.Name = "panelSteps";
            // 
            // panelStepPage
            // 
            resources.ApplyResources(this.panelStepPage, "panelStepPage");
            this.panelStepPage.BackColor = System.Drawing.Color.AliceBlue;
            this.panelStepPage.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.panelStepPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelStepPage.BorderWidth = 1;
            this.panelStepPage.Controls.Add(this.stepTitleLegends);
            this.panelStepPage.Controls.Add(this.stepTitleAxes);
            this.panelStepPage.Controls.Add(this.stepTitleTitles);
            this.panelStepPage.Controls.Add(this.stepTitleDefineSeries);
            this.panelStepPage.Controls.Add(this.stepTitleAppearance);
            this.panelStepPage.Controls.Add(this.stepTitleChartType);
            this.panelStepPage.EndColor = System.Drawing.Color.FromArgb(125, 165, 224);
            this.panelStepPage.Expandable = false;
            this.panelStepPage.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelStepPage.Name = "panelStepPage";
            this.panelStepPage.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panelStepPage.StartColor = System.Drawing.Color.FromArgb(202, 225, 252);
            this.panelStepPage.TabStop = false;
            this.panelStepPage.TitleColor = System.Drawing.Color.White;
            this.panelStepPage.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(11F, System.Drawing.FontStyle.Bold);
            this.panelStepPage.TitleHeight = 23;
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
            this.stepTitleLegends.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleLegends.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleLegends.Click += new System.EventHandler(this.stepTitle_Click);
            // 
            // stepTitleAxes
            // 
            this.stepTitleAxes.BackColor = System.Drawing.Color.CornflowerBlue;
            this.stepTitleAxes.BackColor2 = System.Drawing.Color.White;
            this.stepTitleAxes.BorderColor = System.Drawing.Color.Black;
            this.stepTitleAxes.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
            this.stepTitleAxes.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.stepTitleAxes, "stepTitleAxes");
            this.stepTitleAxes.ForeColor = System.Drawing.Color.Black;
            this.stepTitleAxes.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleAxes.Image")));
            this.stepTitleAxes.Name = "stepTitleAxes";
            this.stepTitleAxes.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAxes.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAxes.Click += new System.EventHandler(this.stepTitle_Click);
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
            this.stepTitleTitles.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleTitles.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleTitles.Click += new System.EventHandler(this.stepTitle_Click);
            // 
            // stepTitleDefineSeries
            // 
            this.stepTitleDefineSeries.BackColor = System.Drawing.Color.DarkBlue;
            this.stepTitleDefineSeries.BackColor2 = System.Drawing.Color.White;
            this.stepTitleDefineSeries.BorderColor = System.Drawing.Color.Black;
            this.stepTitleDefineSeries.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
            this.stepTitleDefineSeries.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.stepTitleDefineSeries, "stepTitleDefineSeries");
            this.stepTitleDefineSeries.ForeColor = System.Drawing.Color.Black;
            this.stepTitleDefineSeries.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleDefineSeries.Image")));
            this.stepTitleDefineSeries.Name = "stepTitleDefineSeries";
            this.stepTitleDefineSeries.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleDefineSeries.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleDefineSeries.Click += new System.EventHandler(this.stepTitle_Click);
            // 
            // stepTitleAppearance
            // 
            this.stepTitleAppearance.BackColor = System.Drawing.Color.DarkBlue;
            this.stepTitleAppearance.BackColor2 = System.Drawing.Color.White;
            this.stepTitleAppearance.BorderColor = System.Drawing.Color.Black;
            this.stepTitleAppearance.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.Top;
            this.stepTitleAppearance.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.stepTitleAppearance, "stepTitleAppearance");
            this.stepTitleAppearance.ForeColor = System.Drawing.Color.Black;
            this.stepTitleAppearance.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleAppearance.Image")));
            this.stepTitleAppearance.Name = "stepTitleAppearance";
            this.stepTitleAppearance.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAppearance.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAppearance.Click += new System.EventHandler(this.stepTitle_Click);
            // 
            // stepTitleChartType
            // 
            this.stepTitleChartType.BackColor = System.Drawing.Color.DarkBlue;
            this.stepTitleChartType.BackColor2 = System.Drawing.Color.White;
            this.stepTitleChartType.BorderColor = System.Drawing.Color.Black;
            this.stepTitleChartType.BordersSet = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.BordersSet.None;
            this.stepTitleChartType.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.stepTitleChartType, "stepTitleChartType");
            this.stepTitleChartType.ForeColor = System.Drawing.Color.Black;
            this.stepTitleChartType.Image = ((System.Drawing.Image)(resources.GetObject("stepTitleChartType.Image")));
            this.stepTitleChartType.Name = "stepTitleChartType";
            this.stepTitleChartType.SubTitle = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleChartType.Title = new StepTitle("", Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleChartType.Click += new System.EventHandler(this.stepTitle_Click);
            // 
            // pbSidebar
            // 
            this.pbSidebar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(137)))), ((int)(((byte)(97)))));
            resources.ApplyResources(this.pbSidebar, "pbSidebar");
            this.pbSidebar.Name = "pbSidebar";
            this.pbSidebar.TabStop = false;
            // 
            // WizardForm
            // 
            this.AcceptButton = this.buttonValidate;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelBackground);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelSteps);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.WizardForm_Closing);
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.panelBackground.ResumeLayout(false);
            this.pnlStep.ResumeLayout(false);
            this.panelPreviewHost.ResumeLayout(false);
            this.pnlStepTitle.ResumeLayout(false);
            this.panelSteps.ResumeLayout(false);
            this.panelStepPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbSidebar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Central navigation routine. The target index is clamped to 0..NUM_STEPS-1. For example,
        /// Next on step 5 asks for 6, which is clamped to 5, equals currentStep, and returns with
        /// no change. The move is abandoned if form validation fails, or if the user leaves the
        /// chart type page with no type selected and no series in the preview.
        /// </summary>
        private void SwitchStep(int stepNo)
        {
            // Runs on every call, including no-op moves, and requires originalControl to be set.
            PreviewControl.ParentHost = originalControl.ParentHost;
            if (stepNo < 0)
            {
                stepNo = 0;
            }
            else if (stepNo >= NUM_STEPS)
            {
                stepNo = NUM_STEPS - 1;
            }
            if (currentStep == stepNo)
            {
                return;
            }
            if (!Validate())
            {
                return;
            }
            // Checked only when leaving the chart type page; clicking that page's own title
            // returns earlier as a same-step move.
            if (currentStep >= 0 && (stepData[currentStep].Form as WizardChartTypePage) != null)
            {
                if (CurrentChartTypeDesc.IsEmpty() == true && PreviewControl.Series.Count == 0)
                {
                    MessageBox.Show(this, strings.MessageSelectChartType, Text);
                    return;
                }
            }
            if (currentStep >= 0)
            {
                stepData[currentStep].LabelControl.IsSelected = false;
            }
            currentStep = stepNo;
            stepData[currentStep].LabelControl.IsSelected = true;

            // Each page is built once, through its public parameterless constructor, and stored in
            // stepData. It is then reused, so its state survives moving back and forth.
            if (!stepData[currentStep].IsCreated && stepData[currentStep].FormType != null)
            {
                ConstructorInfo formInfo = stepData[currentStep].FormType.GetConstructor(new Type[] { });
                stepData[currentStep].Form = (formInfo.Invoke(null)) as Control;
                stepData[currentStep].Form.BackColor = panelStepForm.BackColor;
                // Pages implementing the listener get a back reference, which they need to call
                // OnDataSourceChanged or LeaveCurrentStep.
                var form = stepData[currentStep].Form as IWizardDatasourceListener;
                if (form != null)
                {
                    form.WizardForm = this;
                }
            }
            labelStepDesc.Text = stepData[currentStep].Description;
            GridSelection.ChartCollectionHelper.AttachControl(panelStepForm, stepData[currentStep].Form);
            // Every entry in stepData currently passes true for preview, so each page docks left
            // beside a visible preview.
            panelStepForm.Dock = stepData[currentStep].IsPreviewAvailable ? DockStyle.Left : DockStyle.Fill;
            panelPreview.Visible = stepData[currentStep].IsPreviewAvailable;
            buttonNext.Enabled = (currentStep < NUM_STEPS - 1);
            buttonPrevStep.Enabled = currentStep > 0;
        }

        /// <summary>
        /// Moves a page forward. On the last step this does nothing.
        /// </summary>
        internal void LeaveCurrentStep()
        {
            if (currentStep < NUM_STEPS - 1)
            {
                SwitchStep(currentStep + 1);
            }
        }

        private void buttonPrevStep_Click(object sender, EventArgs e)
        {
            SwitchStep(currentStep - 1);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            SwitchStep(currentStep + 1);
        }

        /// <summary>
        /// Finds the clicked title by reference. A sender that is not in stepData leaves stepNo at
        /// NUM_STEPS, so nothing happens.
        /// </summary>
        private void stepTitle_Click(object sender, EventArgs e)
        {
            int stepNo;
            for (stepNo = 0; stepNo < NUM_STEPS; stepNo++)
            {
                if (stepData[stepNo].LabelControl == sender)
                {
                    break;
                }
            }
            if (stepNo < NUM_STEPS)
            {
                SwitchStep(stepNo);
            }
        }

        /// <summary>
        /// The original chart is written only here, and only after validation passes. Close then
        /// raises Closing with DialogResult OK, which saves the checkbox.
        /// </summary>
        private void buttonFinish_Click(object sender, EventArgs e)
        {
            if (!Validate())
            {
                return;
            }
            GridSelection.ChartCollectionHelper.CopyControl(sharpGraphPreview, originalControl);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With DialogResult set to Cancel, the Closing handler returns early, so a changed
        /// checkbox is not saved.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonValidate_Click(object sender, EventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Any close whose DialogResult is not Cancel persists the checkbox if it changed. Registry
        /// failures are swallowed, so the setting is silently left unsaved.
        /// </summary>
        private void WizardForm_Closing(object sender, CancelEventArgs args)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                return;
            }
            if (checkBoxAutoRunWizard.Checked != isAutoRunWizardInitialValue)
            {
                try
                {
                    using (Microsoft.Win32.RegistryKey key = GetSettingsRegistryKey(true))
                    {
                        // An int is stored as a DWORD: 1 for checked, 0 for unchecked.
                        key.SetValue(CREGKEY_AUTORUNWIZARD, checkBoxAutoRunWizard.Checked ? 1 : 0);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// When reading, this returns null if the key is absent. When writing, it creates the key.
        /// The caller owns and disposes the key.
        /// </summary>
        private static Microsoft.Win32.RegistryKey GetSettingsRegistryKey(bool forWrite)
        {
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + RegistryKeys.ActiveReportsKey + @"\Windows", forWrite);
            if (forWrite && key == null)
            {
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + RegistryKeys.ActiveReportsKey + @"\Windows");
            }
            return key;
        }
        #endregion
        #region implementation of ISGDesigner
        /// <summary>
        /// A host passed directly takes precedence; otherwise the first extra parameter is used if
        /// it is an IDesignerHost. With neither, designerHost stays unset. _canvasFactory is
        /// applied even when SetCanvasFactory was never called.
        /// </summary>
        public void Init(SharpGraph control, IDesignerHost designerHost, params object[] extraParameters)
        {
            originalControl = control;
            control.SetCanvasFactory(_canvasFactory);
            if (designerHost != null)
            {
                this.designerHost = designerHost;
            }
            else if (extraParameters.Length > 0)
            {
                this.designerHost = extraParameters[0] as IDesignerHost;
            }
            GridSelection.ChartCollectionHelper.CopyControl(originalControl, sharpGraphPreview);
            validateControl(sharpGraphPreview);
            // Moving from -1 to 0 runs validation and builds the chart type page.
            SwitchStep(0);
        }

        /// <summary>
        /// The getter always returns null and the setter ignores its value.
        /// </summary>
        public Item ActiveItem
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        #endregion
        /// <summary>
        /// Copies the original chart's data source into the preview, then notifies each built
        /// listener page except the one that raised the change. Returns early when both charts
        /// already share the data source, so repeated calls do nothing. Pages not yet built have a
        /// null Form and are skipped.
        /// </summary>
        internal void OnDataSourceChanged(object sourceControl)
        {
            if (PreviewControl.DataSource == originalControl.DataSource)
            {
                return;
            }
            PreviewControl.DataSource = originalControl.DataSource;
            for (int i = 0; i < stepData.Length; i++)
            {
                if (stepData[i].Form is IWizardDatasourceListener)
                {
                    IWizardDatasourceListener page = stepData[i].Form as IWizardDatasourceListener;
                    if (page != sourceControl)
                    {
                        page.OnDatasourceChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to true when the key is missing or the value is absent. It also defaults to
        /// true when reading throws, for example an InvalidCastException when the stored value is
        /// not an int. Only a stored 0 turns auto-run off.
        /// </summary>
        private bool IsWizardAutoStart()
        {
            bool result = true;
            try
            {
                using (Microsoft.Win32.RegistryKey key = GetSettingsRegistryKey(false))
                {
                    if (key != null)
                    {
                        result = ((int)key.GetValue(CREGKEY_AUTORUNWIZARD, 1) != 0);
                    }
                }
            }
            catch (Exception) // e.g. SecurityException or ObjectDisposedException 
            {
            }
            return result;
        }
        internal GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor SeriesCollectionEditor
        {
            get
            {
                return null;
            }
        }
    }
}
