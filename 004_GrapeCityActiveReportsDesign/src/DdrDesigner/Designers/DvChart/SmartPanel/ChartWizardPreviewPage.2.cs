/*
 * Builds the final chart wizard page, which holds a palette editor, links to parts of the chart
 * and a rendered preview. The set of links depends on the selected plot's chart type and
 * encodings. The links are rebuilt when the wizard step changes and when the designer action UI is
 * shown or hidden. Clicking a link selects that part in ChartDesigner and reopens the smart dialog
 * in Wizard mode. The preview is drawn into a bitmap sized to the picture box, inset by the
 * chart's border widths and outlined with the top border's style.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    internal class ChartWizardPreviewPage : ChartPageBase, IChartWizardPage
    {
        /// <summary>
        /// Inner padding of the links panel, on every side.
        /// </summary>
        private const int ButtonsPadding = 8;

        private ControlGroupHeadingLabel _paletteLabel;
        private TypedValueEditor _typedValuePalette;
        private ControlGroupHeadingLabel _customizationLabel;
        private FlowLayoutPanel _buttonsPanel;
        private PictureBox _previewBox;

        /// <summary>
        /// Stays false until InitializeComponent finishes; while false, DoLayout and RefreshPreview
        /// do nothing.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Size.Empty marks the layout as stale. OnLayout resets it, and DoLayout fills it with the
        /// width and the preview's bottom edge.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// AffectedProperty of the last layout pass; a preview is rendered only when it is
        /// "Bounds".
        /// </summary>
        private string _currentAffectedProperty = string.Empty;

        private DesignerActionUIService _designerActionUiService;
        /// <summary>
        /// Looked up lazily and cached once a non-null service is found; a null result is looked up
        /// again on the next access.
        /// </summary>
        private DesignerActionUIService DesignerActionUiService
        {
            get
            {
                if (this._designerActionUiService == null)
                {
                    this._designerActionUiService = this.ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                return this._designerActionUiService;
            }
        }

        /// <summary>
        /// Asked anew on each access; true only when the registered IUIService is a FlatDesigner.
        /// </summary>
        private bool IsFlatDesigner
        {
            get
            {
                var flatDesigner = this.ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                return flatDesigner != null && flatDesigner is FlatDesigner;
            }
        }

        /// <summary>
        /// Unlike the general page, this page does not keep the context.
        /// </summary>
        public ChartWizardPreviewPage(ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_PreviewPanel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Subscribes to designer action UI state changes, which Dispose undoes. It binds the
        /// palette editor to the chart's Palette property and builds the links while layout is
        /// suspended. _isInitialized is set last, so layout and preview requests made earlier are
        /// ignored.
        /// </summary>
        private void InitializeComponent()
        {
            this.DesignerActionUiService.DesignerActionUIStateChange += this.OnDesignerActionUiStateChange;
            var property = ComponentProperty.Create(Chart, "Palette");
            this._typedValuePalette = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, "", property);

            this._typedValuePalette.ValueChanged += new EventHandler(this.OnChangedPalette);

            this._paletteLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Design.Resources.DvChartSmartPanel.ChartWizardChartPaletteGroupLabel };
            this._customizationLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Design.Resources.DvChartSmartPanel.ChartWizardAdvancedGroupLabel };


            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._buttonsPanel = new FlowLayoutPanel
                {
                    AutoSize = false,
                    Dock = DockStyle.Fill,
                    FlowDirection = FlowDirection.TopDown,
                    Padding = new Padding(ButtonsPadding),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Width = this.ClientRectangle.Width
                };

                this._previewBox = new PictureBox()
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Dock = DockStyle.Fill,
                    TabStop = false,
                    Width = this.ClientRectangle.Width
                };

                this.Controls.Add(_paletteLabel);
                this.Controls.Add(_typedValuePalette);
                this.Controls.Add(_customizationLabel);
                this.Controls.Add(_buttonsPanel);
                this.Controls.Add(this._previewBox);
                this.InitializeLinks();
            }

            this._isInitialized = true;
        }

        /// <summary>
        /// Leaving the data fields page first applies its pending properties, so the rebuilt legend
        /// links see the new encodings.
        /// </summary>
        public void SelectedStepChanging(DesignerActionPage currentPage, bool showUiOptions)
        {
            if (currentPage is ChartWizardDataFieldsListPage page)
            {
                page.ApplyProperties();
            }
            this.RefreshUIControls();
        }

        /// <summary>
        /// PlotArea and Header come first and Plot and Footer last. Funnel adds only YAxis. Pie,
        /// Pyramid and Doughnut add no axis links. Every other type adds XAxis and YAxis.
        /// </summary>
        private void InitializeLinks()
        {
            if (_buttonsPanel != null)
            {
                _buttonsPanel.Controls.Add(this.CreateLink("PlotArea", Design.Resources.DvChartSmartPanel.CharWizardPreviewAreaLink));
                _buttonsPanel.Controls.Add(this.CreateLink("Header", Design.Resources.DvChartSmartPanel.CharWizardPreviewHeaderLink));

                if (this.ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Funnel)
                {
                    _buttonsPanel.Controls.Add(this.CreateLink("YAxis", Design.Resources.DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }
                else if (this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Pie &&
                        this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Pyramid &&
                        this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Doughnut)
                {
                    _buttonsPanel.Controls.Add(this.CreateLink("XAxis", Design.Resources.DvChartSmartPanel.CharWizardPreviewXAxisLink));
                    _buttonsPanel.Controls.Add(this.CreateLink("YAxis", Design.Resources.DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }
                // Any null step in the chain counts as zero.
                var detailsCount = this.ChartDesigner.SelectedPlot?.Encodings?.Details?.Count ?? 0;
                var valuesCount = this.ChartDesigner.SelectedPlot?.Encodings?.Values?.Count ?? 0;
                bool chartHasSeriesGrouping = detailsCount > 0;
                bool chartHasMultipleValues = valuesCount > 1;
                // Detail (series) encodings give the series legend link. Without them, more than
                // one value gives the global legend link instead. For example, 0 details and 2
                // values adds "GlobalLegend", and 1 detail adds "Legend".
                if (chartHasSeriesGrouping || chartHasMultipleValues)
                {
                    if (chartHasSeriesGrouping)
                    {
                        _buttonsPanel.Controls.Add(this.CreateLink("Legend", Design.Resources.DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                    else
                    {
                        _buttonsPanel.Controls.Add(this.CreateLink("GlobalLegend", Design.Resources.DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                }
                _buttonsPanel.Controls.Add(this.CreateLink("Plot", Design.Resources.DvChartSmartPanel.CharWizardPreviewPlotLink));
                _buttonsPanel.Controls.Add(this.CreateLink("Footer", Design.Resources.DvChartSmartPanel.CharWizardPreviewFooterLink));
            }
        }

        /// <summary>
        /// The old links are disposed before new ones are built, under suspended layout, so the
        /// panel never holds both sets.
        /// </summary>
        private void ReInitializeUIControls()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                this.DisposeLinks();
                this.InitializeLinks();
            }
        }

        private void OnChangedPalette(object sender, EventArgs e)
        {
            RefreshPreview();
        }

        /// <summary>
        /// Switches on the clicked link's name. "PlotArea" and any unknown key fall to the default
        /// case. Clicks whose Link is null still relayout and reopen the dialog.
        /// </summary>
        private void GotoLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link != null)
            {
                var linkTag = e.Link.Name;
                switch (linkTag)
                {
                    case "Header":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Header;
                        break;
                    case "Footer":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Footer;
                        break;
                    case "Legend":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Legend(LegendType.Series);
                        break;
                    case "XAxis":
                        // GetAxis yields null when no category axis lists the selected plot, and
                        // null is then assigned as the selected item.
                        this.ChartDesigner.SelectedItem = GetAxis(this.ChartDesigner.SelectedPlot.Name, AxisType.Category);
                        break;
                    case "YAxis":
                        this.ChartDesigner.SelectedItem = GetAxis(this.ChartDesigner.SelectedPlot.Name, AxisType.Value);
                        break;
                    case "Plot":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.SelectedPlot;
                        break;
                    case "GlobalLegend":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.GlobalLegend;
                        break;
                    default:
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.PlotArea;
                        break;
                }
            }

            // Link widths are recomputed before the smart dialog is shown again in Wizard mode.
            this.DoLinksLayout();
            this.ShowSmartDialog(this.ChartDesigner.Component);
        }

        /// <summary>
        /// Show and Hide rebuild the links and the preview, while Refresh only redraws the preview;
        /// other change types are ignored.
        /// </summary>
        private void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
        {
            switch (e.ChangeType)
            {
                case DesignerActionUIStateChangeType.Show:
                case DesignerActionUIStateChangeType.Hide:
                    this.RefreshUIControls();
                    break;
                case DesignerActionUIStateChangeType.Refresh:
                    this.RefreshPreview();
                    break;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (this._typedValuePalette == null)
            {
                return;
            }

            // Recorded before DoLayout so that the RefreshPreview called from DoLayout can test
            // it.
            this._currentAffectedProperty = levent.AffectedProperty;
            this._cachedSize = Size.Empty;

            this.DoLayout();
        }

        /// <summary>
        /// Removing a freshly created delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        protected override void Dispose(bool disposed)
        {
            this.DesignerActionUiService.DesignerActionUIStateChange -= this.OnDesignerActionUiStateChange;

            if (this._typedValuePalette != null)
            {
                this._typedValuePalette.ValueChanged -= new EventHandler(this.OnChangedPalette);
            }

            DisposeLinks();

            base.Dispose(disposed);
        }

        private void DisposeLinks()
        {
            if (_buttonsPanel != null)
            {
                // The controls are copied to an array first, because disposing a control removes
                // it from the collection being walked.
                foreach (var itm in _buttonsPanel.Controls.Cast<object>().ToArray())
                {
                   if (itm is LinkLabel link)
                   {
                      link.LinkClicked -= new LinkLabelLinkClickedEventHandler(this.GotoLink);
                      link.Dispose();
                   }
                }

                this._buttonsPanel.Controls.Clear();
            }
        }

        /// <summary>
        /// The palette heading sits at the top, then the editor, the links heading and the links
        /// panel, each 6 pixels apart. The preview fills the remaining height. For example, a
        /// client height of 400 with the panel bottom at 250 gives a preview at y = 256 that is 144
        /// high.
        /// </summary>
        private Size DoLayout()
        {
            if (this._isInitialized)
            {
                if (this._cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {

                        int padding = 6;

                        _paletteLabel.Location = new Point(0, 0);
                        _typedValuePalette.Location = new Point(0, _paletteLabel.Bottom + padding);


                        DoLinksLayout();

                        _previewBox.Location = new Point(0, this._buttonsPanel.Bottom + padding);
                        this._previewBox.Height = this.ClientRectangle.Height - this._buttonsPanel.Bottom - padding;
                        this._previewBox.Width = this.ClientRectangle.Width;

                        this._cachedSize = new Size(this.ClientRectangle.Width, _previewBox.Bottom);
                        // The preview is redrawn at the new size while layout is still suspended.
                        RefreshPreview();
                    }
                }
            }

            return _cachedSize;
        }

        private void DoLinksLayout()
        {
            int padding = 6;
            this._customizationLabel.Location = new Point(0, this._typedValuePalette.Bottom + padding);
            this._buttonsPanel.Location = new Point(0, this._customizationLabel.Bottom + padding);
            // With a fixed height of 120 and top-down flow, links that don't fit wrap into further
            // columns.
            this._buttonsPanel.Height = 120;
            this._buttonsPanel.Width = this.ClientRectangle.Width;
            foreach (var c in this._buttonsPanel.Controls)
            {
                Control control = (Control)c;
                // Each link takes half the panel width, so wrapped columns sit two across.
                control.Width = this._buttonsPanel.Width / 2;
            }
        }

        /// <summary>
        /// Draws only when the page is initialized, the box is at least 1 by 1, the page is active
        /// and the last layout came from a Bounds change. The chart is rendered at the full box
        /// size and then drawn into the border-inset rectangle.
        /// </summary>
        private void RefreshPreview()
        {
            if (this._isInitialized)
            {
                if (this._previewBox.Width >= 1)
                {
                    if (this._previewBox.Height >= 1)
                    {
                        if (this.IsActive && this._currentAffectedProperty == "Bounds")
                        {
                            var image = new Bitmap(this._previewBox.Width, this._previewBox.Height, PixelFormat.Format32bppArgb);
                            var gr = Graphics.FromImage(image);
                            var img = ((ChartBodyGlyph)this.ChartDesigner.ControlGlyph).RenderChartToBitmap(new Rectangle(0, 0, this._previewBox.Width, this._previewBox.Height), ChartDesigner.DesignTimeChart);
                            var color = this.ChartDesigner.BorderStyles.GetColor(ReportComponentDesigner.Border.Top);
                            var style = this.ChartDesigner.BorderStyles.GetStyle(ReportComponentDesigner.Border.Top);
                            var width = this.ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top);
                            var sourceRect = this.GetPreviewBound();
                            // The full rendered image is scaled down into the inset rectangle
                            // instead of being cropped.
                            gr.DrawImage(img, sourceRect,
                                0, 0, img.Width, img.Height,
                                GraphicsUnit.Pixel, new ImageAttributes());
                            // The top edge's style, width and colour are applied to the whole
                            // rectangle.
                            GrapeCity.ActiveReports.Design.Win.Internal.jk.RenderBorder(gr, sourceRect, style, width, color);

                            this._previewBox.Image = image;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the box rectangle by each border width plus one pixel. For example, a 300 by 200
        /// box with 1-pixel borders gives X = 1, Y = 1 and a size of 297 by 197.
        /// </summary>
        private Rectangle GetPreviewBound()
        {
            var result = new Rectangle(0, 0, this._previewBox.Width, this._previewBox.Height);
            var l = this.ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
            var t = this.ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top);
            var r = this.ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right);
            var b = this.ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom);
            result.X += l;
            result.Width -= l + r + 1;

            result.Y += t;
            result.Height -= t + b + 1;
            return result;
        }

        #region Hack Dialogs

        private CommandStatus ShowSmartDialog(System.ComponentModel.IComponent component)
        {
            // The service comes from the component's own site; a null component, site or service
            // skips showing the dialog.
            var designerActionUi = (component?.Site?.GetService(typeof(DesignerActionUIService))) as DesignerActionUIService;
            if (designerActionUi != null)
            {
                designerActionUi.ShowUi(component, new object[] { DvChartDesigner.ChartWizardMode.Wizard });
                this.Focus();
            }

            // NoError is returned whether or not the dialog was shown.
            return CommandStatus.NoError;
        }

        #endregion

        /// <summary>
        /// Links are rebuilt before the preview so that both reflect the current plot.
        /// </summary>
        private void RefreshUIControls()
        {
            this.ReInitializeUIControls();
            this.RefreshPreview();
        }

        private System.ComponentModel.IComponent GetAxis(string plotName, AxisType type)
        {

            // Returns the first axis of the given type that lists the plot, or null when PlotArea
            // or Axes is null or nothing matches.
            var axis = this.ChartDesigner.PlotArea?.Axes?.FirstOrDefault(a => a.Component.Type == type && a.Component.Plots.Contains(plotName));
            return axis;
        }

        /// <summary>
        /// linkData is the key that GotoLink switches on, while linkText is the visible caption.
        /// </summary>
        private Control CreateLink(string linkData, string linkText)
        {
            var link = new LinkLabel()
            {
                LinkArea = this.GetLinkArea(linkText),
            };


            link.LinkClicked += new LinkLabelLinkClickedEventHandler(this.GotoLink);
            link.Text = linkText;
            link.AddLink(linkData);
            return link;
        }

        private LinkArea GetLinkArea(string text)
        {
            // Under the flat designer the link area is empty, so no part of the caption is marked
            // as a link; otherwise the whole text is.
            if (this.IsFlatDesigner)
            {
                return new LinkArea(0, 0);
            }
            return new LinkArea(0, text.Length);
        }

        /// <summary>
        /// Context identifier this page reports to the designer.
        /// </summary>
        public override Guid UserContext => be.ChartWizardPreviewContext;
    }
}
