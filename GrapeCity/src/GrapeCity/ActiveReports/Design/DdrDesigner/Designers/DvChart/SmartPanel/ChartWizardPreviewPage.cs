/*
 * Builds the Preview step of the chart wizard: a palette editor, a panel of links to chart
 * elements, and a rendered picture of the chart. Which links appear depends on the selected plot's
 * chart type and its encodings. Clicking a link selects that element in the chart designer and
 * reopens the designer action UI in wizard mode. The designer action UI service drives updates: a
 * Show event rebuilds the links and redraws, and a Refresh event only redraws. Entering the step
 * from the data fields page first applies that page's properties. Layout results are held in a
 * cached size that each layout pass clears, and the picture is drawn only while the page is active
 * and after a layout pass caused by a Bounds change.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using LegendType = GrapeCity.DataVisualization.Options.LegendType;


    /// <summary>
    /// Class to provide the DesignerAction UI for ChartWizard Preview page.
    /// </summary>
    internal class ChartWizardPreviewPage : ChartPageBase, Services.UI.DesignerActionUI.IChartWizardPage
    {

        private ControlGroupHeadingLabel _paletteLabel;
        private TypedValueEditor _typedValuePalette;
        private ControlGroupHeadingLabel _customizationLabel;
        private FlowLayoutPanel _buttonsPanel;
        private PictureBox _previewBox;

        /// <summary>
        /// Inner padding, in pixels, of the links panel.
        /// </summary>
        private const int ButtonsPadding = 8;

        /// <summary>
        /// Set only at the end of InitializeComponent. Until then DoLayout and RefreshPreview do
        /// nothing, because layout can fire while only some controls exist.
        /// </summary>
        private bool _isInitialized;

        private DesignerActionUIService _designerActionUiService;

        private DesignerActionUIService DesignerActionUiService
        {
            get
            {
                // The service is fetched once and cached; if the lookup returns null, it is looked
                // up again on the next access.
                return _designerActionUiService ??= ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            }
        }

        /// <summary>
        /// Re-evaluated on each access; it decides the link area given to each link label.
        /// </summary>
        private bool IsFlatDesigner => (ServiceProvider.GetService(typeof(IUIService)) as IUIService) is FlatDesigner;

        /// <summary>
        /// Size.Empty means the layout must be recomputed. OnLayout resets it on every pass, so
        /// DoLayout recomputes each time it is called from there.
        /// </summary>
        private Size _cachedSize = Size.Empty;

        /// <summary>
        /// AffectedProperty of the most recent layout event; RefreshPreview draws only when this is
        /// "Bounds".
        /// </summary>
        private string _currentAffectedProperty = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartWizardPreviewPage" /> class.
        /// </summary>
        /// <param name="context"></param>
        public ChartWizardPreviewPage(UI.ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_PreviewPanel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to designer action UI state changes before any control exists. The palette
        /// editor is bound to the chart's Palette property and redraws the preview when it changes.
        /// The links are built while layout is suspended, and _isInitialized is set only after
        /// every control has been added.
        /// </summary>
        private void InitializeComponent()
        {
            DesignerActionUiService.DesignerActionUIStateChange += OnDesignerActionUiStateChange;

            var prop = ComponentProperty.Create(Chart, "Palette");
            _typedValuePalette = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty, prop);
            _typedValuePalette.ValueChanged += OnChangedPalette;

            _paletteLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                // Palette editor
                Text = DvChartSmartPanel.ChartWizardChartPaletteGroupLabel,
            };

            _customizationLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                // Advanced editors
                Text = DvChartSmartPanel.ChartWizardAdvancedGroupLabel,
            };

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _buttonsPanel = new FlowLayoutPanel
                {
                    AutoSize = false,
                    Dock = DockStyle.Fill,
                    FlowDirection = FlowDirection.TopDown,
                    Padding = new Padding(ButtonsPadding),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Width = ClientSize.Width,
                };

                _previewBox = new PictureBox
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Dock = DockStyle.Fill,
                    TabStop = false,
                    Width = ClientSize.Width
                };

                Controls.Add(_paletteLabel);
                Controls.Add(_typedValuePalette);
                Controls.Add(_customizationLabel);
                Controls.Add(_buttonsPanel);
                Controls.Add(_previewBox);

                InitializeLinks();
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Called when the current step is changed.
        /// </summary>
        /// <param name="oldPanel">Previously active panel</param>
        /// <param name="isForward">Direction</param>
        public void SelectedStepChanging(DesignerActionPage oldPanel, bool isForward)
        {
            // The data fields page applies its properties before this page reads the encodings, so
            // the links and the preview reflect the fields just chosen.
            if (oldPanel is ChartWizardDataFieldsListPage page)
            {
                page.ApplyProperties();
            }
            RefreshUIControls();
        }

        /// <summary>
        /// "PlotArea" and "Header" always come first, and "Plot" and "Footer" always come last.
        /// Gauge plots get only a Y axis link, Pie, Funnel and Pyramid get no axis links, and every
        /// other type gets both.
        /// </summary>
        private void InitializeLinks()
        {
            if (_buttonsPanel is not null)
            {
                _buttonsPanel.Controls.Add(CreateLink("PlotArea", DvChartSmartPanel.CharWizardPreviewAreaLink));
                _buttonsPanel.Controls.Add(CreateLink("Header", DvChartSmartPanel.CharWizardPreviewHeaderLink));

                if (ChartDesigner.SelectedPlot.Component.PlotChartType is PlotChartType.Gauge)
                {
                    _buttonsPanel.Controls.Add(CreateLink("YAxis", DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }
                else if (ChartDesigner.SelectedPlot.Component.PlotChartType is not PlotChartType.Pie
                    and not PlotChartType.Funnel
                    and not PlotChartType.Pyramid)
                {
                    _buttonsPanel.Controls.Add(CreateLink("XAxis", DvChartSmartPanel.CharWizardPreviewXAxisLink));
                    _buttonsPanel.Controls.Add(CreateLink("YAxis", DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }

                // Missing encodings count as zero. A legend link appears when details exist
                // ("Legend", the color legend) or when there is more than one value series and no
                // details ("GlobalLegend"). For example, 0 details with 2 values gives
                // "GlobalLegend", while 0 details with 1 value gives no legend link.
                var detailsCount = ChartDesigner.SelectedPlot?.Encodings?.Details?.Count ?? 0;
                var seriesCount = ChartDesigner.SelectedPlot?.Encodings?.Values?.Count ?? 0;
                if (detailsCount > 0 || seriesCount > 1)
                {
                    if (detailsCount > 0)
                    {
                        _buttonsPanel.Controls.Add(CreateLink("Legend", DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                    else
                    {
                        _buttonsPanel.Controls.Add(CreateLink("GlobalLegend", DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                }
                _buttonsPanel.Controls.Add(CreateLink("Plot", DvChartSmartPanel.CharWizardPreviewPlotLink));
                _buttonsPanel.Controls.Add(CreateLink("Footer", DvChartSmartPanel.CharWizardPreviewFooterLink));
            }
        }

        private void ReInitializeUIControls()
        {
            // The using declaration keeps layout suspended until the method returns. The old links
            // are unhooked and disposed before the new set is added.
            using var _ = new SuspendLayoutTransaction(this, true);
            DisposeLinks();
            InitializeLinks();
        }

        private void OnChangedPalette(object sender, EventArgs e)
        {
            RefreshPreview();
        }

        /// <summary>
        /// Routes on the name each link was created with; any name without a case, including
        /// "PlotArea", selects the plot area. The links are then laid out again and the smart UI is
        /// reopened for the chart in wizard mode, even when there is no clicked link.
        /// </summary>
        private void GotoLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link != null)
            {
                switch (e.Link.Name)
                {
                    case "Header":
                        ChartDesigner.SelectedItem = ChartDesigner.Header;
                        break;
                    case "Footer":
                        ChartDesigner.SelectedItem = ChartDesigner.Footer;
                        break;
                    case "Legend":
                        ChartDesigner.SelectedItem = ChartDesigner.Legend(LegendType.Color);
                        break;
                    case "XAxis":
                        // GetAxis returns null when no axis of that type lists the plot, and the
                        // selection is set to that null.
                        ChartDesigner.SelectedItem = GetAxis(ChartDesigner.SelectedPlot.Name, AxisType.X);
                        break;
                    case "YAxis":
                        ChartDesigner.SelectedItem = GetAxis(ChartDesigner.SelectedPlot.Name, AxisType.Y);
                        break;
                    case "Plot":
                        ChartDesigner.SelectedItem = ChartDesigner.SelectedPlot;
                        break;
                    case "GlobalLegend":
                        ChartDesigner.SelectedItem = ChartDesigner.GlobalLegend;
                        break;
                    default:
                        ChartDesigner.SelectedItem = ChartDesigner.PlotArea;
                        break;
                }
            }

            DoLinksLayout();
            ShowSmartDialog(ChartDesigner.Component);
        }

        /// <summary>
        /// Show rebuilds the links and redraws, Refresh only redraws, and other change types are
        /// ignored.
        /// </summary>
        private void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
        {
            switch (e.ChangeType)
            {
                case DesignerActionUIStateChangeType.Show:
                    RefreshUIControls();
                    break;

                case DesignerActionUIStateChangeType.Refresh:
                    RefreshPreview();
                    break;
            }
        }

        /// <summary>
        /// Process layout request to this control.
        /// </summary>
        /// <param name="levent">
        /// LayoutEvent arguments
        /// </param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (_typedValuePalette is null)
            {
                return;
            }

            // The affected property is kept for RefreshPreview. Clearing the cache forces DoLayout
            // to recompute and redraw on this pass.
            _currentAffectedProperty = levent.AffectedProperty;
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Removes this page's handlers from the service and the palette editor and disposes the
        /// link labels before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DesignerActionUiService.DesignerActionUIStateChange -= OnDesignerActionUiStateChange;

            if (_typedValuePalette is not null)
            {
                _typedValuePalette.ValueChanged -= OnChangedPalette;
            }

            DisposeLinks();
            base.Dispose(disposing);
        }

        private void DisposeLinks()
        {
            if (_buttonsPanel is not null)
            {
                // Disposing a child control removes it from its parent's collection, so the loop
                // enumerates a copied array rather than the live collection.
                foreach (var item in _buttonsPanel.Controls.Cast<Control>().ToArray())
                {
                    if (item is LinkLabel lbl)
                    {
                        lbl.LinkClicked -= GotoLink;
                        lbl.Dispose();
                    }
                }

                _buttonsPanel.Controls.Clear();
            }
        }

        /// <summary>
        /// Stacks the palette label, the editor, the customization label and the links panel, and
        /// the preview fills the remaining height. For example, with a client height of 400 and a
        /// links panel Bottom of 200, the preview sits at y 206 with height 194, and the cached
        /// size becomes (width, 400).
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int vgap = 6;                         // vgap between controls

                        _paletteLabel.Location = new Point(0, 0);
                        _typedValuePalette.Location = new Point(0, _paletteLabel.Bottom + vgap);

                        DoLinksLayout();

                        _previewBox.Location = new Point(0, _buttonsPanel.Bottom + vgap);
                        _previewBox.Height = ClientSize.Height - _buttonsPanel.Bottom - vgap;
                        _previewBox.Width = ClientSize.Width;
                        _cachedSize = new Size(ClientSize.Width, _previewBox.Bottom);

                        RefreshPreview();
                    }
                }
            }
            return _cachedSize;
        }

        private void DoLinksLayout()
        {
            int vgap = 6;
            _customizationLabel.Location = new Point(0, (_typedValuePalette).Bottom + vgap);
            _buttonsPanel.Location = new Point(0, _customizationLabel.Bottom + vgap);
            // The panel has a fixed height of 120, and every link is given half the panel's width.
            _buttonsPanel.Height = 120;
            _buttonsPanel.Width = ClientSize.Width;
            foreach (var item in _buttonsPanel.Controls)
            {
                ((Control)item).Width = _buttonsPanel.Width / 2;
            }
        }

        /// <summary>
        /// Returns early when the page is not initialized, the box has no area, the page is not
        /// active, or the last layout was not caused by a Bounds change. Otherwise it renders the
        /// chart at the box's size, scales it into the border-inset rectangle of a new ARGB bitmap,
        /// and draws the border around it.
        /// </summary>
        private void RefreshPreview()
        {
            if (_isInitialized)
            {
                if (_previewBox.Width < 1 || _previewBox.Height < 1 || !IsActive)
                {
                    return;
                }
                if (_currentAffectedProperty != "Bounds")
                {
                    return;
                }

                var bitmap = new Bitmap(_previewBox.Width, _previewBox.Height, PixelFormat.Format32bppArgb);
                var graph = Graphics.FromImage(bitmap);

                // Get Rendered Chart Image
                var bmp = ((ChartBodyGlyph)ChartDesigner.ControlGlyph).RenderChartToBitmap(new Rectangle(0, 0, _previewBox.Width, _previewBox.Height), ChartDesigner.DesignTimeChart);
                // Drawing Chart To bitmap
                var borderColor = ChartDesigner.BorderStyles.GetColor(ReportComponentDesigner.Border.Top);
                // Only the top border's color, style and width are used for the whole border drawn
                // around the preview.
                var borderColorStyle = ChartDesigner.BorderStyles.GetStyle(ReportComponentDesigner.Border.Top);
                var borderColorWidth = (ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top));
                var bounds = GetPreviewBound();
                using var imageAttributes = new ImageAttributes();
                graph.DrawImage(bmp, bounds, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imageAttributes);

                ReportDesignHelpers.RenderBorder(graph, bounds, borderColorStyle, borderColorWidth, borderColor);
                graph.Dispose();
                bmp.Dispose();
                // The old image is disposed only after the new bitmap is assigned, so the box
                // never shows a disposed image.
                var oldImage = _previewBox.Image;
                _previewBox.Image = bitmap;
                oldImage?.Dispose();
            }
        }

        /// <summary>
        /// Shrinks the box rectangle by each side's border width and by one more pixel in width and
        /// height. For example, a 300x200 box with 2-pixel borders gives X 2, Y 2, width 295 and
        /// height 195.
        /// </summary>
        private Rectangle GetPreviewBound()
        {
            Rectangle bounds = new Rectangle(0, 0, _previewBox.Width, _previewBox.Height);

            int borderColorWidthLeft = ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
            int borderColorWidthTop = (ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top));
            int borderColorWidthRight = (ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right));
            int borderColorWidthBottom = (ChartDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom));

            bounds.X += borderColorWidthLeft;
            bounds.Width -= borderColorWidthLeft + borderColorWidthRight + 1;
            bounds.Y += borderColorWidthTop;
            bounds.Height -= borderColorWidthTop + borderColorWidthBottom + 1;
            return bounds;
        }


        /// <summary>
        /// Show Smart Dialog.
        /// </summary>
        /// <returns>CommandStatus.NoError</returns>
        private CommandStatus ShowSmartDialog(System.ComponentModel.IComponent component)
        {
            // The service comes from the component's site rather than from this page's provider;
            // without a site or service nothing is shown. NoError is returned in every case.
            var uiSrvc = component?.Site?.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (uiSrvc != null)
            {
                uiSrvc.ShowUi(component, new object[] { DvChartDesigner.ChartWizardMode.Wizard });
                // Focus returns to this page after the UI is shown.
                Focus();
            }

            return CommandStatus.NoError;
        }

        private void RefreshUIControls()
        {
            ReInitializeUIControls();
            RefreshPreview();
        }

        /// <summary>
        /// Returns the first axis of the given type whose Plots list contains plotName, or null
        /// when the plot area or its axes are null or no axis matches.
        /// </summary>
        private System.ComponentModel.IComponent GetAxis(string plotName, AxisType type)
        {
            return ChartDesigner.PlotArea?.Axes
                ?.FirstOrDefault(axis => axis.Component.Type == type && axis.Component.Plots.Contains(plotName));
        }

        /// <summary>
        /// The name given here is what GotoLink matches against e.Link.Name.
        /// </summary>
        private Control CreateLink(string name, string text)
        {
            LinkLabel linkLabel = new LinkLabel()
            {
                LinkArea = GetLinkArea(text)
            };
            linkLabel.LinkClicked += GotoLink;
            linkLabel.Text = text;
            linkLabel.AddLink(name);

            return linkLabel;
        }

        /// <summary>
        /// In the flat designer the link area has zero length; otherwise it spans the whole text.
        /// </summary>
        private LinkArea GetLinkArea(string text)
        {
            if (IsFlatDesigner)
            {
                return new LinkArea(0, 0);
            }

            return new LinkArea(0, text.Length);
        }

        public override Guid UserContext => SmartPanelContexts.ChartWizardPreviewContext;
    }
}
