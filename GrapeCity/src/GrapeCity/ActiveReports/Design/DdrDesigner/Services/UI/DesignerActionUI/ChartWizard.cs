/*
 * Runs a step-by-step chart setup dialog for one chart item in the report designer and returns the
 * outcome as the form's DialogResult. The constructor selects the chart and builds a wizard
 * context from it. It then hosts the steps in a SmartPanelControl above Back, Next, Finish and
 * Cancel buttons. Back and Next validate the current page, notify the target page and move
 * CurrentStepIndex. Finish, Cancel and the close box report a result through the panel's
 * OnCompleted, and its Completed event ends in Dismiss. The _dismissed flag keeps the cancel
 * cleanup, which resets the chart to a default state, from running twice.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal class ChartWizard : Form
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the first wizard is constructed and ahead of the CommonSmartPanel and
        /// DvChartSmartPanel captions and headings that instances read.
        /// </summary>
        static ChartWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(CommonSmartPanel), typeof(DvChartSmartPanel));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ChartWizard"/> class for the specified chart designer and service provider.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="designer">The DvChart designer.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ChartWizard(IServiceProvider serviceProvider, DvChartDesigner designer)
        {
            // Lets the form see key events before the focused child control does.
            KeyPreview = true;
            _selectionService = designer.SelectionService;
            if (_selectionService == null)
                throw new ArgumentNullException("selectionService");
            //Force to select appropriate chart in report designer surface
            _selectionService.SetSelectedComponents(new[] { designer.ReportItem }, SelectionTypes.Replace);
            if (serviceProvider == null)
                throw new ArgumentNullException(nameof(serviceProvider));
            _serviceProvider = serviceProvider;
            // The context is used later by the wizard builder, by the page title lookup and by the
            // cancel paths that reset the chart.
            _context = TemplateManager.CreateWizardContext(designer.ReportItem, designer);
            // Must follow the assignments above, because CreateWizardGroup, called from
            // InitializeComponent, reads _serviceProvider and _context.
            InitializeComponent();
            // Handlers are attached only after InitializeComponent has created the panel and the
            // buttons they hook.
            AttachEvents();
        }

        #endregion

        #region Fields
        /// <summary>
        /// Screen DPI captured when the wizard is created; InchesToPixels multiplies by it.
        /// </summary>
        private PointF _dpi = new PointF(GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.dpiX, GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.dpiY);
        private readonly ICoreSelectionTrackService _selectionService;
        private readonly IServiceProvider _serviceProvider;
        private ButtonEx _backButton;
        private ButtonEx _nextButton;
        private ButtonEx _finishButton;
        private ButtonEx _cancelButton;
        private FlowLayoutPanel _buttonsPanel;
        private SmartPanelControl _smartPanelControl;
        private ChartWizardContext _context;
        private ControlRendering _controlRendering;
        /// <summary>
        /// Set by Dismiss before DialogResult closes the form; OnFormClosed and CancelButtonClick
        /// check it so the reset and cancel are not repeated.
        /// </summary>
        private bool _dismissed;

        #endregion

        #region Properties

        private IServiceProvider ServiceProvider => _serviceProvider;

        private ControlRendering ControlRendering
        {
            // Created on first use; InitializeComponent needs it for the dialog font and OnPaint
            // for the border.
            get { return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null)); }
        }
        #endregion

        #region Overloads
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are removed before the controls they belong to are disposed.
                DetachEvents();

                _smartPanelControl.Dispose();
                _smartPanelControl = null;

                _backButton.Dispose();
                _backButton = null;

                _nextButton.Dispose();
                _nextButton = null;

                _finishButton.Dispose();
                _finishButton = null;

                _cancelButton.Dispose();
                _cancelButton = null;

                _buttonsPanel.Dispose();
                _buttonsPanel = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Methods

        /// <summary>
        /// The fill panel is added before the bottom button strip, and WinForms docks the
        /// last-added control first, so the strip takes the bottom edge and the wizard fills the
        /// rest. The strip flows right to left, so from the right the buttons are Finish, Next,
        /// Back, Cancel. The flow layout replaces the Location values given to the buttons. Sizes
        /// are in inches: at 96 DPI the 4 by 5 inch minimum is 384 by 480 pixels and the 5.5 by 7
        /// maximum is 528 by 672. The final ClientSize comes from GetDefaultPanelSize.
        /// </summary>
        private void InitializeComponent()
        {
            _smartPanelControl = new SmartPanelControl(_serviceProvider)
            {
                Parent = this
            };
            _smartPanelControl.WizardGroup = CreateWizardGroup();

            _smartPanelControl.NavigationPanel.Visible = false;
            SuspendLayout();

            _smartPanelControl.Dock = DockStyle.Fill;
            Controls.Add(_smartPanelControl);

            var buttonsPanelPadding = Padding.Empty;
            buttonsPanelPadding.Left = 8;
            buttonsPanelPadding.Bottom = 8;
            buttonsPanelPadding.Right = 8;

            _buttonsPanel = new FlowLayoutPanel()
            {
                AutoSize = true,
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8)
            };

            _backButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.BackButtonCaption,
                AutoSize = true,
                Width = 80,
                Height = 24,
                Location = new Point(ClientSize.Width - 80 - 8, 8),
                Enabled = false
            };

            _cancelButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.CancelButtonCaption,
                AutoSize = true,
                Width = 80,
                Height = 24,
                Location = new Point(ClientSize.Width - 80 - 8, 8),
                DialogResult = DialogResult.Cancel
            };

            _nextButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.NextButtonCaption,
                AutoSize = true,
                Width = 80,
                Height = 24,
                Location = new Point(_cancelButton.Left - 8 - 80, 8),
            };

            _finishButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.FinishButtonCaption,
                AutoSize = true,
                Width = 80,
                Height = 24,
                Location = new Point(_cancelButton.Left - 8 - 80, 8),
                Visible = false
            };

            _buttonsPanel.Controls.Add(_finishButton);
            _buttonsPanel.Controls.Add(_nextButton);
            _buttonsPanel.Controls.Add(_backButton);
            _buttonsPanel.Controls.Add(_cancelButton);

            Controls.Add(_buttonsPanel);

            ClientSize = InchesToPixels(4F, 5F);
            DockPadding.All = 1;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimizeBox = false;
            MinimumSize = InchesToPixels(4F, 5F);
            MaximizeBox = false;
            MaximumSize = InchesToPixels(5.5F, 7.0F);
            Font = ControlRendering.Fonts.Dialog;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;

            ResumeLayout(false);

            ClientSize = GetDefaultPanelSize(0, _buttonsPanel.Height);
        }

        private void AttachEvents()
        {
            // Completed ends the dialog through Dismiss; ErrorStateChanged only toggles the Next
            // button.
            _smartPanelControl.Completed += OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged += SmartPanelControlErrorStateChanged;

            _cancelButton.Click += CancelButtonClick;
            _backButton.Click += BackButtonClick;
            _nextButton.Click += NextButtonClick;
            _finishButton.Click += AcceptButtonClick;
        }

        /// <summary>
        /// Finish is refused while the current page's validation sets Cancel; otherwise the result
        /// is reported as Accepted, which leads through Completed to Dismiss with OK and
        /// WizardGroup.Accept.
        /// </summary>
        private void AcceptButtonClick(object sender, EventArgs e)
        {
            var cancEvent = new CancelEventArgs();
            _smartPanelControl.Validate(cancEvent);
            if (cancEvent.Cancel)
                return;
            _smartPanelControl.OnCompleted(SmartPanelResult.Accepted);
        }

        /// <summary>
        /// Moving back never lands on the last step, so Next is shown and Finish hidden, and Back
        /// is disabled on step 0. Example: with three steps at index 2, the target is 1, so Back
        /// stays enabled and Next reappears. At index 0 the target is -1 and nothing changes.
        /// </summary>
        private void BackButtonClick(object sender, EventArgs e)
        {
            var cancEvent = new CancelEventArgs();
            _smartPanelControl.Validate(cancEvent);
            if (cancEvent.Cancel)
                return;
            var selectedIndex = _smartPanelControl.WizardGroup.CurrentStepIndex - 1;
            if (selectedIndex >= 0)
            {
                SelectedStepChanging(selectedIndex, true);
                _smartPanelControl.WizardGroup.CurrentStepIndex = selectedIndex;
                _backButton.Enabled = selectedIndex != 0;
                _nextButton.Visible = true;
                _finishButton.Visible = false;
            }
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Mono's button sets the dialog's DialogResult before this handler runs, which closes
            // the dialog at once: its close-box path has already reset the chart and dismissed it.
            if (_dismissed)
                return;
            // Resets the chart through the context before reporting Canceled, which closes the
            // dialog via Dismiss.
            _context.ClearDesignerAndSetDefault();
            _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
        }

        /// <summary>
        /// Example with three steps: from index 1 the target is 2, which is below Count 3, so the
        /// step changes and Back is enabled. Next is hidden because 2 equals Count minus 1, and
        /// Finish is shown. From index 2 the target 3 fails the check and the click does nothing.
        /// </summary>
        private void NextButtonClick(object sender, EventArgs e)
        {
            var cancEvent = new CancelEventArgs();
            _smartPanelControl.Validate(cancEvent);
            if (cancEvent.Cancel)
                return;
            var selectedIndex = _smartPanelControl.WizardGroup.CurrentStepIndex + 1;
            if (selectedIndex < _smartPanelControl.WizardGroup.Steps.Count)
            {
                // Called before CurrentStepIndex changes, so the helper still sees the step being
                // left as CurrentStep.
                SelectedStepChanging(selectedIndex, false);

                _smartPanelControl.WizardGroup.CurrentStepIndex = selectedIndex;
                _backButton.Enabled = selectedIndex != 0;
                _nextButton.Visible = selectedIndex != _smartPanelControl.WizardGroup.Steps.Count - 1;
                _finishButton.Visible = selectedIndex == _smartPanelControl.WizardGroup.Steps.Count - 1;
            }
        }

        /// <summary>
        /// Callers have already checked selectedIndex against the step count. The data fields page
        /// gets its title rebuilt each time it is entered, so the title follows the chart's
        /// currently selected plot. A page implementing IChartWizardPage is then told which page
        /// was left and in which direction.
        /// </summary>
        private void SelectedStepChanging(int selectedIndex, bool isBackward)
        {
            WizardStep selectedStep = null;
            WizardStep currentStep = null;
            if (_smartPanelControl.WizardGroup != null)
            {
                selectedStep = _smartPanelControl.WizardGroup.Steps[selectedIndex];
                currentStep = _smartPanelControl.WizardGroup.CurrentStep;
            }
            if (selectedStep != null)
            {
                if (selectedStep.Page is ChartWizardDataFieldsListPage)
                {
                    selectedStep.Title = GetSettingsPageTitle(_context.ChartDesigner);
                }
                var selectedContent = selectedStep.Page as IChartWizardPage;
                selectedContent?.SelectedStepChanging(currentStep?.Page, isBackward);
            }
        }

        private void DetachEvents()
        {
            _smartPanelControl.Completed -= OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged -= SmartPanelControlErrorStateChanged;
            _finishButton.Click -= AcceptButtonClick;
            _cancelButton.Click -= CancelButtonClick;
            _backButton.Click -= BackButtonClick;
            _nextButton.Click -= NextButtonClick;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Back is disabled on every close, whatever the reason.
            _backButton.Enabled = false;
            // Mono reports UserClosing also when Dismiss closes the dialog through its DialogResult.
            if (e.CloseReason == CloseReason.UserClosing && !_dismissed)
            {
                // If the X close button has been pressed, we have to clean the chart 
                // and migrate it to a default state, because user can choose another designer
                // in the wizard.
                _context.ClearDesignerAndSetDefault();
                _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape goes through Close, which reports UserClosing, so it takes the same reset and
            // cancel path in OnFormClosed as the close box.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void SmartPanelControlErrorStateChanged(object sender, SmartPanelControl.ErrorStateEventArgs e)
        {
            // Only Next follows the error state; Back, Finish and Cancel keep their current state.
            _nextButton.Enabled = !e.ErrorState;
        }

        private void OnSmartPanelCompleted(object sender, SmartPanelCompletedEventArgs e)
        {
            // Accepted maps to OK; every other result maps to Cancel.
            Dismiss(e.Result == SmartPanelResult.Accepted ? DialogResult.OK : DialogResult.Cancel);
        }

        /// <summary>
        ///	Paints the background of the control and draws a border around the edges of the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlRendering.DrawBorder(this, e, EdgeStyle.Default, Edges.All);
        }

        #endregion

        private void Dismiss(DialogResult result)
        {
            // Set before DialogResult, because assigning DialogResult closes a modal dialog and
            // the close handlers read this flag.
            _dismissed = true;
            DialogResult = result;
            // The wizard group is accepted only for OK and is disposed for any result.
            if (_smartPanelControl.WizardGroup != null)
            {
                if (result == DialogResult.OK)
                {
                    _smartPanelControl.WizardGroup.Accept();
                }
                _smartPanelControl.WizardGroup.Dispose();
            }
        }

        private Size InchesToPixels(float x, float y)
        {
            // Truncates toward zero: 5.5 inches at 96 DPI gives 528 pixels, and 4 inches at 120
            // DPI gives 480.
            return new Size((int)(x * _dpi.X), (int)(y * _dpi.Y));
        }

        private Size GetDefaultPanelSize(int widthOffset, int heightOffset)
        {
            // Reading Handle creates the window handle if it does not exist yet, so the screen the
            // form is on can be found.
            Screen screen = Screen.FromHandle(Handle);
            // Each dimension starts at the minimum and grows toward the working area less the
            // offset, capped at the maximum. Example at 96 DPI: a working area 1040 pixels high
            // with a 40 pixel offset gives 1000, which exceeds 480 and is capped at 672. A working
            // area smaller than the minimum leaves the minimum.
            Size size = new Size(MinimumSize.Width, MinimumSize.Height);
            var nw = screen.WorkingArea.Width - widthOffset;
            if (nw > size.Width)
            {
                size.Width = Math.Min(nw, MaximumSize.Width);
            }
            var nh = screen.WorkingArea.Height - heightOffset;
            if (nh > size.Height)
            {
                size.Height = Math.Min(nh, MaximumSize.Height);
            }

            return size;
        }

        private string GetSettingsPageTitle(DvChartDesigner chartDesigner)
        {
            string subTitle = string.Empty;
            var plot = chartDesigner.SelectedPlot?.Component;
            // Selects the Y axes whose Plots list names the selected plot; the query is lazy and
            // runs when ResolveTemplateType enumerates it.
            var yAxes = chartDesigner.PlotArea.Axes.Where(item => item.Component.Plots.Contains(plot.Name) && item.Component.Type == GrapeCity.DataVisualization.Options.AxisType.Y).Select(cd => cd.Component);
            var plotType = TemplateManager.ResolveTemplateType(plot, yAxes);
            // Plain and stacked pie, doughnut, funnel and pyramid each share one heading; types
            // not listed fall back to the column heading.
            switch (plotType)
            {
                case DvChartTemplateType.Candlestick:
                    subTitle = DvChartSmartPanel.CharWizardCandleSettingsHeading;
                    break;
                case DvChartTemplateType.HighLowClose:
                    subTitle = DvChartSmartPanel.CharWizardHLCSettingsHeading;
                    break;
                case DvChartTemplateType.HighLowOpenClose:
                    subTitle = DvChartSmartPanel.CharWizardHLOCSettingsHeading;
                    break;
                case DvChartTemplateType.Gantt:
                    subTitle = DvChartSmartPanel.CharWizardGanttSettingsHeading;
                    break;
                case DvChartTemplateType.Pie:
                case DvChartTemplateType.PieStacked:
                    subTitle = DvChartSmartPanel.CharWizardPieSettingsHeading;
                    break;
                case DvChartTemplateType.Doughnut:
                case DvChartTemplateType.DoughnutStacked:
                    subTitle = DvChartSmartPanel.CharWizardDonutSettingsHeading;
                    break;
                case DvChartTemplateType.Funnel:
                case DvChartTemplateType.FunnelStacked:
                    subTitle = DvChartSmartPanel.CharWizardFunnelSettingsHeading;
                    break;
                case DvChartTemplateType.Pyramid:
                case DvChartTemplateType.PyramidStacked:
                    subTitle = DvChartSmartPanel.CharWizardPyramidSettingsHeading;
                    break;
                case DvChartTemplateType.Line:
                    subTitle = DvChartSmartPanel.CharWizardLineSettingsHeading;
                    break;
                case DvChartTemplateType.RadarLine:
                    subTitle = DvChartSmartPanel.CharWizardRadarLineSettingsHeading;
                    break;
                case DvChartTemplateType.Scatter:
                    subTitle = DvChartSmartPanel.CharWizardScatterSettingsHeading;
                    break;
                case DvChartTemplateType.RadarScatter:
                    subTitle = DvChartSmartPanel.CharWizardRadarScatterSettingsHeading;
                    break;
                case DvChartTemplateType.Bubble:
                    subTitle = DvChartSmartPanel.CharWizardBubbleSettingsHeading;
                    break;
                case DvChartTemplateType.RadarBubble:
                    subTitle = DvChartSmartPanel.CharWizardRadarBubbleSettingsHeading;
                    break;
                case DvChartTemplateType.Column:
                    subTitle = DvChartSmartPanel.CharWizardColumnSettingsHeading;
                    break;
                case DvChartTemplateType.Bar:
                    subTitle = DvChartSmartPanel.CharWizardBarSettingsHeading;
                    break;
                case DvChartTemplateType.Spiral:
                    subTitle = DvChartSmartPanel.CharWizardSpiralSettingsHeading;
                    break;
                case DvChartTemplateType.Polar:
                    subTitle = DvChartSmartPanel.CharWizardPolarSettingsHeading;
                    break;
                case DvChartTemplateType.Area:
                    subTitle = DvChartSmartPanel.CharWizardAreaSettingsHeading;
                    break;
                case DvChartTemplateType.RadarArea:
                    subTitle = DvChartSmartPanel.CharWizardRadarAreaSettingsHeading;
                    break;
                case DvChartTemplateType.RangeArea:
                    subTitle = DvChartSmartPanel.CharWizardRangeAreaSettingsHeading;
                    break;
                case DvChartTemplateType.RangeBar:
                    subTitle = DvChartSmartPanel.CharWizardRangeBarSettingsHeading;
                    break;
                case DvChartTemplateType.RangeColumn:
                    subTitle = DvChartSmartPanel.CharWizardRangeColumnSettingsHeading;
                    break;
                case DvChartTemplateType.Gauge:
                    subTitle = DvChartSmartPanel.CharWizardGaugeSettingsHeading;
                    break;
                default:
                    subTitle = DvChartSmartPanel.CharWizardColumnSettingsHeading;
                    break;
            }
            // The chosen heading fills the general page title format.
            return string.Format(DvChartSmartPanel.CharWizardGeneralPanelTitleFormat, subTitle);
        }
        
        private WizardGroup CreateWizardGroup()
        {
            WizardGroup wizardGroup = null;
            // The build runs inside RunInSystemAwareDpiScope of whichever package service is found
            // first. That is the IPackageService entry if it also implements
            // ICodeDomPackageService, otherwise the ICodeDomPackageService entry. With neither
            // service present, the group is built directly.
            if(_serviceProvider.GetService(typeof(IPackageService)) is ICodeDomPackageService p)
                p.RunInSystemAwareDpiScope(() =>
                {
                    wizardGroup = DvChartSmartPanelBuilder.BuildWizardPanel(_context);
                });
            else if(_serviceProvider.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService cp)
                cp.RunInSystemAwareDpiScope(() =>
                {
                    wizardGroup = DvChartSmartPanelBuilder.BuildWizardPanel(_context);
                });
            else
                wizardGroup = DvChartSmartPanelBuilder.BuildWizardPanel(_context);
            return wizardGroup;
        }
    }
}
