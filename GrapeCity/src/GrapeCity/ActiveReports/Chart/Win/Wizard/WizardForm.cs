/*
 * A modal Windows Forms wizard that edits a chart across six pages while working on a preview
 * copy, not on the chart it was given. Init copies the supplied SharpGraph into the preview, adds
 * a default chart area, legend and series where they are missing, and opens step 0. SwitchStep
 * handles every move between pages: it validates, keeps the user on the chart type page until a
 * type exists, builds each page on first use and docks it beside the preview. Finish copies the
 * preview back to the original chart. Closing with any result other than Cancel may save the
 * autorun checkbox to the current user's registry. Init must run before the form is shown or any
 * step is switched, because SwitchStep reads originalControl.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Serialization;
using GrapeCity.ActiveReports.Chart.Utilities;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Wizard;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
    /// <summary>
    /// Holds the preview chart, the chart being edited and one descriptor per step. Its ISGDesigner
    /// members ActiveItem and SeriesCollectionEditor carry no state.
    /// </summary>
    internal sealed class WizardForm : Form, ISGDesigner
    {
		#region Constants
		/// <summary>
		/// Name of the registry value that IsWizardAutoStart reads and WizardForm_Closing writes,
		/// under the key from GetSettingsRegistryKey.
		/// </summary>
		const string CREGKEY_AUTORUNWIZARD = "AutoRunWizard";
		#endregion

        private Panel panelButtons;
        private Panel panelStepForm;
        private FlatButton buttonNext;
        private FlatButton buttonPrevStep;
        private FlatButton buttonFinish;
        private FlatButton buttonCancel;
        private Label labelStepDesc;
        private IContainer components;
        /// <summary>
        /// Kept so that Init can pass it to the edited chart when SetCanvasFactory was called
        /// before Init.
        /// </summary>
        private Func<System.Drawing.Graphics, Canvas> _canvasFactory;
        /// <summary>
        /// Must equal the length of stepData, because the clamping in SwitchStep, the Next button
        /// state and the lookup in stepTitle_Click all use it as the step count.
        /// </summary>
        private const int NUM_STEPS = 6;
        /// <summary>
        /// Each entry pairs a step button, a page type, an optional flag and a description. Its
        /// Control is filled in lazily by SwitchStep.
        /// </summary>
        private WizardStepInfo[] stepData;
        private readonly int chartTypeStepNo;
        private SharpGraph sharpGraphPreview;
        /// <summary>
        /// Read once in the constructor and compared on close to decide whether to write the
        /// registry.
        /// </summary>
        private bool isAutoRunWizardInitialValue = false;

        static WizardForm()
        {
            // Static constructor. It runs once, before the first form is built, so the strings
            // below come from the injected resource manager.
            CultureAwareResourceManager.InjectResourceManager(typeof(strings));
        }

        public WizardForm()
        {
            // Must run first, because every line after it uses controls that InitializeComponent
            // creates.
            InitializeComponent();
            Font = DefaultFontFactory.DefaultWinFormsFont;
            labelStepDesc.Font = Font;

            //resources
            checkBoxAutoRunWizard.Text = strings.Dlg_AutoRunWizard;
            toolTip.SetToolTip(checkBoxAutoRunWizard, strings.Tooltip_AutoRunWizard);
            buttonNext.Text = strings.Label_Next;
            toolTip.SetToolTip(buttonNext, strings.Tooltip_Next);
            buttonPrevStep.Text = strings.Label_Back;
            toolTip.SetToolTip(buttonPrevStep, strings.Tooltip_Back);
            buttonValidate.Text = strings.Label_Validate;
            buttonFinish.Text = strings.Label_Finish;
            buttonCancel.Text = strings.Label_Cancel;
            labelStepDesc.Text = strings.Label_Step_Descr;
            stepTitleLegends.Text = strings.Wzrd_StepTitle_Legend;
            stepTitleAxes.Text = strings.Wzrd_StepTitle_Axes;
            stepTitleTitles.Text = strings.Wzrd_StepTitle_Titles;
            stepTitleDefineSeries.Text = strings.Wzrd_StepTitle_DefineSeries;
            stepTitleAppearance.Text = strings.Wzrd_StepTitle_Appearance;
            stepTitleChartType.Text = strings.Wzrd_StepTitle_ChartType;

            Text = string.Format(strings.Dlg_Title);

            // The order of this array is the step order, and its indices are step numbers. The
            // chart type page must stay at chartTypeStepNo.
            stepData = new WizardStepInfo[NUM_STEPS]
            {
                new WizardStepInfo(stepTitleChartType,		typeof(WizardChartTypePage),		true, strings.Step_ChartType_Descr),
                new WizardStepInfo(stepTitleAppearance,		typeof(WizardAppearancePage),		true, strings.Step_Appearance_Descr),
                new WizardStepInfo(stepTitleDefineSeries,		typeof(WizardChartSeriesPage),		true, strings.Step_DefineSeries_Descr),
                new WizardStepInfo(stepTitleTitles,			typeof(WizardTitlesPage),			true, strings.Step_Titles_Descr),
                new WizardStepInfo(stepTitleAxes,				typeof(WizardAxesPage),		    	true, strings.Step_Axes_Descr),
                new WizardStepInfo(stepTitleLegends,			typeof(WizardLegendPage),			true, strings.Step_Legend_Descr)
            };

            stepTitleChartType.Title.Text = strings.Step_ChartType_Title;
            stepTitleAppearance.Title.Text = strings.Step_Appearance_Title;
            stepTitleDefineSeries.Title.Text = strings.Step_DefineSeries_Title;
            stepTitleTitles.Title.Text = strings.Step_Titles_Title;
            stepTitleAxes.Title.Text = strings.Step_Axes_Title;
            stepTitleLegends.Title.Text = strings.Step_Legend_Title;


            // CurrentChartTypeDesc and SwitchStep index stepData with this, so it must match the
            // chart type entry's position, 0.
            chartTypeStepNo = 0;

            //set-up objects
            sharpGraphPreview = new SharpGraph(null);
            sharpGraphPreview.Location = new Point(4, 4);
            sharpGraphPreview.Name = "sharpGraphPreview";
            sharpGraphPreview.RightToLeft = RightToLeft.No;
            // Sets the size to 292 by 439 (240 + 52 and 428 + 10 + 1), but Dock Fill on the next
            // line makes panelPreview set the size that is actually used.
            sharpGraphPreview.Size = new Size(240 + 52, 428 + 10 + 1);
            sharpGraphPreview.Dock = DockStyle.Fill;
            sharpGraphPreview.TabIndex = 0;
            sharpGraphPreview.SetDesignMode(true);
            panelPreview.Controls.Add(sharpGraphPreview);

            // Stretches the sidebar image to fill the whole picture box.
            pbSidebar.SizeMode = PictureBoxSizeMode.StretchImage;

            // The starting value is kept so that closing writes the registry only on a real
            // change.
            checkBoxAutoRunWizard.Checked = isAutoRunWizardInitialValue = IsWizardAutoStart();
        }

        /// <summary>
        /// Ensures that the preview has at least one chart area, one legend and one series, so that
        /// the pages and preview have something to work on. For example, a chart with one Cartesian
        /// area and nothing else gains "Legend0", docked right in that area, and "Series0" of type
        /// Column linked to that legend.
        /// </summary>
        private void validateControl(SharpGraph target)
        {
            SharpGraph control = target as SharpGraph;

            // Adds a chart area only when there are none, so that index 0 exists for the legend
            // and series code below.
            for (int i = control.ChartAreas.Count; i < 1; ++i)
            {
                ChartArea area = new ChartArea(true);
                control.ChartAreas.Add(area);
            }
            if (control.Legends.Count < 1)
            {
                Legend legend = new Legend();

                legend.Name = "Legend0";
                legend.Alignment = Alignment.Right;
                legend.DockArea = control.ChartAreas[0];

                control.Legends.Add(legend);
            }
            if (control.Series.Count < 1)
            {
                // Axis 0 is switched to categorical only when the default series is added. A chart
                // that already has series keeps its axis type.
                control.ChartAreas[0].Axes[0].AxisType = AxisType.Categorical;
                Series series = new Series();
                // The default series follows the area's projection: Column for Cartesian areas,
                // Pie for any other.
                series.Type = (control.ChartAreas[0].Projection.ProjectionType == ProjectionType.Cartesian) ? ChartType.Column : ChartType.Pie;
                series.Name = "Series0";
                series.Legend = control.Legends[0];
                control.Series.Add(series);
            }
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
        /// Builds the control tree and applies the localized layout from the form's resources.
        /// AcceptButton is buttonValidate, so Enter runs validation and does not go to the next
        /// step or finish. CancelButton is buttonCancel, so Esc cancels.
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
            this.panelStepPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.panelStepPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelStepPage.BorderWidth = 1;
            this.panelStepPage.Controls.Add(this.stepTitleLegends);
            this.panelStepPage.Controls.Add(this.stepTitleAxes);
            this.panelStepPage.Controls.Add(this.stepTitleTitles);
            this.panelStepPage.Controls.Add(this.stepTitleDefineSeries);
            this.panelStepPage.Controls.Add(this.stepTitleAppearance);
            this.panelStepPage.Controls.Add(this.stepTitleChartType);
            this.panelStepPage.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
            this.panelStepPage.Expandable = false;
            this.panelStepPage.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelStepPage.Name = "panelStepPage";
            this.panelStepPage.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panelStepPage.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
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
            this.stepTitleLegends.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleLegends.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
            this.stepTitleAxes.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAxes.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
            this.stepTitleTitles.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleTitles.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
            this.stepTitleDefineSeries.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleDefineSeries.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
            this.stepTitleAppearance.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleAppearance.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
            this.stepTitleChartType.SubTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
            this.stepTitleChartType.Title = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.StepTitle("", System.Drawing.Color.Black, DefaultFontFactory.GetDefaultWinFormsFont(9F, System.Drawing.FontStyle.Regular));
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
        #region Private Properties


        /// <summary>
        /// Stays -1 until the first SwitchStep call. SwitchStep treats a negative value as "no page
        /// shown yet" and then skips deselecting a button and the chart type check.
        /// </summary>
        private int currentStep = -1;
        private Button buttonValidate;
        private CheckBox checkBoxAutoRunWizard;
        private ToolTip toolTip;
        private Panel panelBackground;
        private GradientPanel2 pnlStep;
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
        private GradientPanel2 panelPreview;
        private Splitter splitter1;

        #endregion
		#region Private Members
		/// <summary>
		/// The chart given to Init. It is read for ParentHost and DataSource, and it receives the
		/// preview through CopyGraph on Finish.
		/// </summary>
		private SharpGraph originalControl;
		/// <summary>
		/// Set from Init's argument, or else from its first extra parameter when that is an
		/// IDesignerHost.
		/// </summary>
		private IDesignerHost designerHost;
        #endregion
		internal SharpGraph PreviewControl
		{
			get { return sharpGraphPreview; } 
		}
        internal IDesignerHost DesignerHost
        {
            get { return designerHost; }
        }
        internal WizardChartDesc CurrentChartTypeDesc
        {
            get
            {
                // Before the chart type page has been built, this reports the empty descriptor
                // instead of a selection.
                return stepData[chartTypeStepNo].Control == null ?
                    WizardChartDesc.EmptyDescriptor : (stepData[chartTypeStepNo].Control as WizardChartTypePage).SelectedChartType;
            }
        }
        /// <summary>
        /// May be called before or after Init. Before Init, only the preview and the stored field
        /// get the factory.
        /// </summary>
        internal void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
        {
            _canvasFactory = canvasFactory;
            sharpGraphPreview.SetCanvasFactory(canvasFactory);
            // Lets a factory set after Init reach the report's chart as well as the preview.
            originalControl?.SetCanvasFactory(canvasFactory);
        }

        #region Private Methods
        /// <summary>
        /// Checks run in this order: clamp, same-step exit, Validate, chart type guard. Only after
        /// all of them pass does the step change, so a rejected move leaves the button selection,
        /// the page and currentStep as they were.
        /// </summary>
        void SwitchStep(int stepNo)
		{
			SharpGraph control = PreviewControl;
			// Runs on every call, before the bounds checks. Init must have set originalControl
			// first.
			object controlHost=originalControl.ParentHost;

			//switch of control's ControlHost
			control.ParentHost = controlHost;

			// Out-of-range requests are clamped to the first or last step.
			if (stepNo < 0)
				stepNo = 0;
			// With NUM_STEPS at 6, a request for step 7 becomes step 5.
			if (stepNo >= NUM_STEPS)
				stepNo = NUM_STEPS - 1;

			// Picking the step that is already shown does nothing, and Validate is not run.
			if (currentStep == stepNo)
				return;

			// If validation of the current page fails, the wizard stays on that page.
			if (!Validate())
				return;

			//we need to check if the ChartTypeDesc is not set yet, cause if it still isn't
			//we cannot leave this page
			if (currentStep >= 0)
			{
				if (stepData[currentStep].Control is WizardChartTypePage)
				{
					// The chart type page can be left only when a type is chosen or the preview
					// already has series. A chart that came in with series can pass without a new
					// pick.
					if (CurrentChartTypeDesc.IsEmpty()	&& PreviewControl.Series.Count == 0)
					{
						MessageBox.Show(this, strings.Err_SelectChartType, Text);
						return;
					}
				}
			}
			//change active step
			if (currentStep >= 0)
				stepData[currentStep].StepButton.IsSelected = false;
			currentStep = stepNo;
			stepData[currentStep].StepButton.IsSelected = true;

			// Each page is built once, on its first visit, and reused after that. Its type must
			// have a public parameterless constructor.
			if (!stepData[currentStep].HasControl && stepData[currentStep].StepType != null)
			{
				//create control
				ConstructorInfo info = stepData[currentStep].StepType.GetConstructor(new Type[0]);

				stepData[currentStep].Control = info.Invoke(null) as Control;
				// Matches the page's background to the panel it is docked in.
				stepData[currentStep].Control.BackColor = panelStepForm.BackColor;
				var iwizardControl = stepData[currentStep].Control as IWizardAware;
				// Pages implementing IWizardAware get this form. OnDataSourceChanged later
				// notifies these same pages.
				if (iwizardControl != null)
				{
					iwizardControl.WizardForm = this;
				}
			}

			//control description
			labelStepDesc.Text = stepData[currentStep].StepName;

			//dock control into panel
			UiHelpers.ReplaceChildControl(panelStepForm, stepData[currentStep].Control);
			// Every step is marked optional, so each page docks left with the preview shown beside
			// it.
			panelStepForm.Dock = stepData[currentStep].IsOptional ? DockStyle.Left : DockStyle.Fill;

			//show or hide preview
			panelPreview.Visible = stepData[currentStep].IsOptional;

			//next buttons
			buttonNext.Enabled = currentStep < NUM_STEPS - 1;

			//prev buttons
			buttonPrevStep.Enabled = currentStep > 0;
		}

		internal void LeaveCurrentStep()
		{
			// On the last step this does nothing, which stops the step index from going past the
			// end.
			if (currentStep < NUM_STEPS - 1)
			{
				SwitchStep(currentStep + 1);
			}
		}

		#endregion
		#region Event Raisers
		/// <summary>
		/// With currentStep at 0 this asks for -1, which is clamped to 0, equal to the current
		/// step, so nothing happens. buttonPrevStep is disabled there in any case.
		/// </summary>
		void buttonPrevStep_Click(object sender, EventArgs e)
		{
			SwitchStep(currentStep - 1);
		}

		/// <summary>
		/// On the last step, 6 is clamped to 5 and nothing happens.
		/// </summary>
		void buttonNext_Click(object sender, EventArgs e)
		{
			SwitchStep(currentStep + 1);
		}

		/// <summary>
		/// Finds the clicked button by reference among the step descriptors, so any step can be
		/// opened directly, still subject to the checks in SwitchStep.
		/// </summary>
		void stepTitle_Click(object sender, EventArgs e)
		{
			int stepNo;
			for (stepNo = 0; stepNo < NUM_STEPS; ++stepNo)
			{
				if (stepData[stepNo].StepButton == sender)
					break;
			}
			// The loop ends with stepNo equal to NUM_STEPS when the sender is not a step button.
			// Nothing happens in that case.
			if (stepNo < NUM_STEPS)
				SwitchStep(stepNo);
		}


		void buttonFinish_Click(object sender, EventArgs e)
		{
			// A page that fails validation keeps the dialog open, and the original chart is not
			// touched.
			if (!Validate())
				return;

		    // The form is validated once more before the copy, so Finish cannot write back a page
		    // that fails validation.
		    UiHelpers.CopyGraph(sharpGraphPreview, originalControl);
		    // Setting OK means WizardForm_Closing does not skip its autorun check.
		    DialogResult = DialogResult.OK;
			Close();
		}

		void buttonCancel_Click(object sender, EventArgs e)
		{
			// With Cancel set, WizardForm_Closing skips the registry write. buttonCancel also has
			// CausesValidation off, so leaving a field with invalid input does not block it.
			DialogResult = DialogResult.Cancel;
			Close();
		}
		private void buttonValidate_Click(object sender, EventArgs e)
		{
			// The result is ignored: this button only runs validation of the focused control, and
			// Enter reaches it through AcceptButton.
			this.Validate();
		}
		#endregion
		/// <summary>
		/// Closing a modal form from its title bar also leaves DialogResult as Cancel, so only
		/// Finish can save the checkbox.
		/// </summary>
		private void WizardForm_Closing(object sender, CancelEventArgs args)
		{
			// Cancel skips saving, so a change to the autorun checkbox is lost on Cancel.
			if (DialogResult == DialogResult.Cancel)
				return;
			// The registry is written only when the user changed the checkbox. Write errors are
			// ignored, so the dialog always closes.
			if (checkBoxAutoRunWizard.Checked != isAutoRunWizardInitialValue)
			{
				try
				{
					using (RegistryKey key = GetSettingsRegistryKey(true))
					{
						// Stored as 1 or 0. IsWizardAutoStart treats any value other than 0 as
						// enabled.
						key.SetValue(CREGKEY_AUTORUNWIZARD, checkBoxAutoRunWizard.Checked ? 1 : 0); 
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Opens the product settings key under HKEY_CURRENT_USER. The caller owns the returned key
		/// and disposes it with using.
		/// </summary>
		private static RegistryKey GetSettingsRegistryKey(bool forWrite)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(StandardRemoteSettings.RootRegKey + ProductInfo.ActiveReportsKey + StandardRemoteSettings.SettingsRootRegKey, forWrite);
			// A read returns null when the key is missing. A write creates the key instead.
			if (!forWrite || key != null)
				return key;
			return Registry.CurrentUser.CreateSubKey(StandardRemoteSettings.RootRegKey + ProductInfo.ActiveReportsKey + StandardRemoteSettings.SettingsRootRegKey);
		}

		/// <summary>
		/// Entry point from the host. It stores the target chart, picks the designer host, copies
		/// the chart into the preview, fills in defaults and opens the first page.
		/// </summary>
		public void Init(SharpGraph control, IDesignerHost designerHost, params object[] extraParameters)
		{
			this.originalControl = control;
		    // Applies whatever factory was stored earlier through SetCanvasFactory.
		    control.SetCanvasFactory(_canvasFactory);

			if (designerHost != null)
			{
				this.designerHost = designerHost;
			}
			else if (extraParameters.Length > 0)
			{
				// If neither source supplies a host, designerHost keeps its earlier value, which
				// is null on a new form.
				this.designerHost = extraParameters[0] as IDesignerHost;
			}

			// The wizard edits only the preview copy. The report's chart stays untouched until
			// Finish copies the preview back, so Cancel leaves it unchanged.
			UiHelpers.CopyGraph(originalControl, sharpGraphPreview);
		    // Runs after the copy, so the defaults exist only in the preview. They reach the
		    // original chart only if Finish copies them back.
		    validateControl(sharpGraphPreview);
			
			// currentStep is -1 here, so this runs Validate, builds the chart type page and
			// selects its button.
			SwitchStep(0);
		}
		/// <summary>
		/// The wizard reports no active item, and anything assigned is ignored.
		/// </summary>
		public Item ActiveItem
		{
			get { return null; }
			set { }
		}

        /// <summary>
        /// Called with the page that changed the data source. That page is skipped during
        /// notification because it raised the change, and every other page that has been built and
        /// is IWizardAware is told to refresh.
        /// </summary>
        internal void OnDataSourceChanged(object sourceControl)
        {
            // When the source is unchanged, the pages are not notified again.
            if(PreviewControl.DataSource == originalControl.DataSource)
                return;

            // The preview takes the original chart's data source, not a value supplied by the
            // caller.
            PreviewControl.DataSource = originalControl.DataSource;
            // delegate to all child controls as they need to update their internal state as well
            for (var i = 0; i < NUM_STEPS; i++)
	            if (stepData[i].Control is IWizardAware c && c != sourceControl)
		            c.OnDatasourceChanged();
        }

        /// <summary>
        /// Returns true unless the stored value is exactly 0. A missing key, a missing value
        /// (default 1) or any read error, such as a value of a type that cannot be cast to int,
        /// leaves the result true.
        /// </summary>
        bool IsWizardAutoStart()
		{
			bool autorunEnabled = true;
			try
			{
				using (RegistryKey key = GetSettingsRegistryKey(false))
				{
					if (key != null)
						autorunEnabled = (int) key.GetValue(CREGKEY_AUTORUNWIZARD, 1) != 0; 
				}
			}
			catch (Exception)
			{
			}
			return autorunEnabled;
		}

		/// <summary>
		/// Always returns null. No series collection editor is provided by this form.
		/// </summary>
		internal Designer.CollectionEditor SeriesCollectionEditor
		{
			get{return null;}
		}
	}
}
