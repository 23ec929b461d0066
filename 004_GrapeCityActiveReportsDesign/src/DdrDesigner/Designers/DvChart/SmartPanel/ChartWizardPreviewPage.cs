/*
 * Builds the chart wizard's preview step: a palette editor, a panel of links to chart parts, and a
 * picture box showing a bitmap rendered from the design-time chart. InitializeComponent subscribes
 * to the designer action UI service and creates the controls, then layout stacks them top to
 * bottom and triggers a render. Clicking a link selects the matching chart element in the chart
 * designer and reopens the smart dialog in wizard mode. Selection or Execute notifications rebuild
 * the links and re-render, while Refresh notifications and palette edits only re-render. The
 * fields _isInitialized, _cachedSize and _currentAffectedProperty decide when layout is recomputed
 * and when rendering happens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel.WinControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartWizardPreviewPage : ChartPageBase, IChartWizardPage
    {
        /// <summary>
        /// Resolves the service from ServiceProvider on first use and caches it; if the lookup
        /// yields null, it is tried again on the next access.
        /// </summary>
        private DesignerActionUIService DesignerActionUiService
        {
            get
            {
                if (this._designerActionUiService == null)
                {
                    this._designerActionUiService = (this.ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
                }
                return this._designerActionUiService;
            }
        }
        /// <summary>
        /// Looked up on every access rather than cached, and true only when the UI service is the
        /// FlatDesigner implementation.
        /// </summary>
        private bool IsFlatDesigner
        {
            get
            {
                IUIService iuiservice = this.ServiceProvider.GetService(typeof(IUIService)) as IUIService;
                return iuiservice != null && iuiservice is FlatDesigner;
            }
        }
        /// <summary>
        /// Order matters here: OnLayout does nothing while _typedValuePalette is null, and
        /// _isInitialized is set last so that DoLayout and RefreshPreview stay inert until every
        /// control has been added; the links are built inside the layout suspension so they exist
        /// before the first layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.DesignerActionUiService.DesignerActionUIStateChange += this.OnDesignerActionUiStateChange;
            ComponentProperty obj = ComponentProperty.Create(this.Chart, "Palette");
            this._typedValuePalette = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, "", obj);

            this._typedValuePalette.ValueChanged += this.OnChangedPalette;
            this._paletteLabel = new ControlGroupHeadingLabel(this.ServiceProvider)
            {
                Text = DvChartSmartPanel.ChartWizardChartPaletteGroupLabel
            };
            this._customizationLabel = new ControlGroupHeadingLabel(this.ServiceProvider)
            {
                Text = DvChartSmartPanel.ChartWizardAdvancedGroupLabel
            };
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._buttonsPanel = new FlowLayoutPanel
                {
                    AutoSize = false,
                    Dock = DockStyle.Fill,
                    FlowDirection = FlowDirection.TopDown,
                    Padding = new Padding(8),
                    Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
                    Width = base.ClientSize.Width
                };
                this._previewBox = new PictureBox
                {
                    Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
                    Dock = DockStyle.Fill,
                    TabStop = false,
                    Width = base.ClientSize.Width
                };
                this.Controls.Add(this._paletteLabel);
                this.Controls.Add(this._typedValuePalette);
                this.Controls.Add(this._customizationLabel);
                this.Controls.Add(this._buttonsPanel);
                this.Controls.Add(this._previewBox);
                this.InitializeLinks();
            }
            this._isInitialized = true;
        }

        /// <summary>
        /// Before the wizard leaves a data fields page, ApplyProperties pushes that page's edits to
        /// the chart, so the rebuilt links and the preview reflect them; other page types go
        /// straight to the refresh.
        /// </summary>
        public void SelectedStepChanging(DesignerActionPage selectedPage, bool IsDataFilter)
        {
            ChartWizardDataFieldsListPage chartWizardDataFieldsListPage = selectedPage as ChartWizardDataFieldsListPage;
            if (chartWizardDataFieldsListPage != null)
            {
                chartWizardDataFieldsListPage.ApplyProperties();
            }
            this.RefreshUIControls();
        }
        /// <summary>
        /// The link set depends on the plot type: CSharpChart gets only a Y axis link, pie, funnel
        /// and gauge plots get no axis links, and every other type gets X and Y; PlotArea, Header,
        /// Plot and Footer links are added in every case, and nothing happens if the panel has not
        /// been created.
        /// </summary>
        private void InitializeLinks()
        {
            if (this._buttonsPanel != null)
            {
                ControlCollection controls = this._buttonsPanel.Controls;
                controls.Add(this.CreateLink("PlotArea", DvChartSmartPanel.CharWizardPreviewAreaLink));
                controls.Add(this.CreateLink("Header", DvChartSmartPanel.CharWizardPreviewHeaderLink));
                if (this.ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.CSharpChart)
                {
                    controls.Add(this.CreateLink("YAxis", DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }
                else if (this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.PieChart && this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.FunnelChart && this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.GaugeChart)
                {
                    controls.Add(this.CreateLink("XAxis", DvChartSmartPanel.CharWizardPreviewXAxisLink));
                    controls.Add(this.CreateLink("YAxis", DvChartSmartPanel.CharWizardPreviewYAxisLink));
                }
                // A missing plot or missing encodings count as zero; for example, 0 details and 2
                // values add GlobalLegend, 3 details add Legend, and 0 details with 1 value add no
                // legend link.
                int num = this.ChartDesigner.SelectedPlot?.Encodings?.Details?.Count ?? 0;
                int num2 = this.ChartDesigner.SelectedPlot?.Encodings?.Values?.Count ?? 0;
                if (num > 0 || num2 > 1)
                {
                    if (num > 0)
                    {
                        controls.Add(this.CreateLink("Legend", DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                    else
                    {
                        controls.Add(this.CreateLink("GlobalLegend", DvChartSmartPanel.CharWizardPreviewLegendLink));
                    }
                }
                controls.Add(this.CreateLink("Plot", DvChartSmartPanel.CharWizardPreviewPlotLink));
                controls.Add(this.CreateLink("Footer", DvChartSmartPanel.CharWizardPreviewFooterLink));
            }
        }
        /// <summary>
        /// Rebuilds the links from scratch because the plot type or encodings may have changed
        /// since they were built; the old labels are unhooked and disposed before the new ones are
        /// created.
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
            this.RefreshPreview();
        }
        /// <summary>
        /// The link name is the key passed to CreateLink, and any unlisted key, including
        /// "PlotArea", falls to the default and selects the plot area; an axis link selects the
        /// first axis of that type bound to the selected plot, which can be null.
        /// </summary>
        private void GotoLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link != null)
            {
                switch (e.Link.Name)
                {
                    case "Plot":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.SelectedPlot;
                        break;
                    case "XAxis":
                        this.ChartDesigner.SelectedItem = this.GetAxis(this.ChartDesigner.SelectedPlot.Name, AxisType.XAxis);
                        break;
                    case "YAxis":
                        this.ChartDesigner.SelectedItem = this.GetAxis(this.ChartDesigner.SelectedPlot.Name, AxisType.YAxis);
                        break;
                    case "Legend":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Legend(LegendType.Vertical);
                        break;
                    case "Header":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Header;
                        break;
                    case "Footer":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.Footer;
                        break;
                    case "GlobalLegend":
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.GlobalLegend;
                        break;
                    default:
                        this.ChartDesigner.SelectedItem = this.ChartDesigner.PlotArea;
                        break;
                }
            }
            // This runs even when e.Link is null, re-laying out the links and reopening the smart
            // dialog for the chart component in wizard mode.
            this.DoLinksLayout();
            this.ShowSmartDialog(this.ChartDesigner.Component);
        }
        /// <summary>
        /// Selection and Execute trigger a full link rebuild followed by a preview render, Refresh
        /// only re-renders, and every other change type is ignored.
        /// </summary>
        private void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
        {
            DesignerActionUIStateChangeType changeType = e.ChangeType;
            if (changeType != DesignerActionUIStateChangeType.Selection && changeType != DesignerActionUIStateChangeType.Execute)
            {
                if (changeType != DesignerActionUIStateChangeType.Refresh)
                {
                    return;
                }
                this.RefreshPreview();
                return;
            }
            this.RefreshUIControls();
        }
        /// <summary>
        /// Records which property caused this layout, because RefreshPreview renders only when it
        /// is "Bounds", and clears the cached size so that DoLayout recomputes positions on every
        /// layout pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (this._typedValuePalette == null)
            {
                return;
            }
            this._currentAffectedProperty = e.AffectedProperty;
            this._cachedSize = Size.Empty;
            this.DoLayout();
        }
        /// <summary>
        /// Handlers are removed before the base dispose so that the service and the palette editor
        /// no longer call back into this page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.DesignerActionUiService.DesignerActionUIStateChange -= this.OnDesignerActionUiStateChange;
            if (this._typedValuePalette != null)
            {
                this._typedValuePalette.ValueChanged -= this.OnChangedPalette;
            }
            this.DisposeLinks();
            base.Dispose(disposing);
        }
        private void DisposeLinks()
        {
            if (this._buttonsPanel != null)
            {
                // Works on a copied list because disposing a child control removes it from the
                // collection being enumerated.
                foreach (object control in this._buttonsPanel.Controls.Cast<object>().ToList())
                {
                    LinkLabel linkLabel = control as LinkLabel;
                    if (linkLabel != null)
                    {
                        linkLabel.LinkClicked -= this.GotoLink;
                        linkLabel.Dispose();
                    }
                }
                this._buttonsPanel.Controls.Clear();
            }
        }
        /// <summary>
        /// Runs only after initialization and when the cache is empty, stacking the palette label,
        /// palette editor, link heading, link panel and preview with 6 px gaps; the preview fills
        /// the remaining height, so a 400 px client height with the panel ending at 200 places the
        /// preview at y 206 with height 194. Before initialization the empty size is returned.
        /// </summary>
        private Size DoLayout()
        {
            if (this._isInitialized && this._cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    int num = 6;
                    this._paletteLabel.Location = new Point(0, 0);
                    this._typedValuePalette.Location = new Point(0, this._paletteLabel.Bottom + num);
                    this.DoLinksLayout();
                    this._previewBox.Location = new Point(0, this._buttonsPanel.Bottom + num);
                    this._previewBox.Height = base.ClientSize.Height - this._buttonsPanel.Bottom - num;
                    this._previewBox.Width = base.ClientSize.Width;
                    this._cachedSize = new Size(base.ClientSize.Width, this._previewBox.Bottom);
                    this.RefreshPreview();
                }
            }
            return this._cachedSize;
        }
        /// <summary>
        /// Places the heading and the fixed 120 px link panel under the palette editor and makes
        /// each link half the panel width, so links can sit two abreast once the top-down flow
        /// fills that height.
        /// </summary>
        private void DoLinksLayout()
        {
            int num = 6;
            this._customizationLabel.Location = new Point(0, this._typedValuePalette.Bottom + num);
            this._buttonsPanel.Location = new Point(0, this._customizationLabel.Bottom + num);
            this._buttonsPanel.Height = 120;
            this._buttonsPanel.Width = base.ClientSize.Width;
            foreach (object item in this._buttonsPanel.Controls)
            {
                Control control = (Control)item;
                control.Width = this._buttonsPanel.Width / 2;
            }
        }
        /// <summary>
        /// Bails out before initialization or when the box has no area, since a bitmap needs
        /// positive dimensions, and renders only while the page is active and the last layout came
        /// from a bounds change.
        /// </summary>
        private void RefreshPreview()
        {
            if (!this._isInitialized)
            {
                return;
            }
            if (this._previewBox.Width < 1)
            {
                return;
            }
            if (this._previewBox.Height < 1)
            {
                return;
            }
            if (this.IsActive && this._currentAffectedProperty == "Bounds")
            {
                Image image = new Bitmap(this._previewBox.Width, this._previewBox.Height, PixelFormat.Format32bppArgb);
                Graphics graphics = Graphics.FromImage(image);
                // The chart is rendered at the full box size, then drawn scaled into the
                // border-inset rectangle, and a border is painted around it using the chart's top
                // border style, width and color.
                Image image2 = ((ChartBodyGlyph)this.ChartDesigner.ControlGlyph).RenderChartToBitmap(new Rectangle(0, 0, this._previewBox.Width, this._previewBox.Height), this.ChartDesigner.DesignTimeChart);
                Color color = this.ChartDesigner.BorderStyles.GetColor(Designers.ReportComponentDesigner.Border.Top);
                Tools.Enums.BorderStyle style = this.ChartDesigner.BorderStyles.GetStyle(Designers.ReportComponentDesigner.Border.Top);
                int width = this.ChartDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Top);
                Rectangle previewBound = this.GetPreviewBound();
                graphics.DrawImage(image2, previewBound, 0, 0, image2.Width, image2.Height, GraphicsUnit.Pixel, new ImageAttributes());
                DesignerUtilities.RenderBorder(graphics, previewBound, style, width, color);
                graphics.Dispose();
                // The old image is disposed only after the new one is assigned, so the picture box
                // never holds a disposed image.
                Image oldImage = this._previewBox.Image;
                this._previewBox.Image = image;
                oldImage?.Dispose();
            }
        }
        /// <summary>
        /// Insets by each side's border width and takes one more pixel off the width and height; a
        /// 300x200 box with 2 px borders gives X 2, Y 2, width 295, height 195.
        /// </summary>
        private Rectangle GetPreviewBound()
        {
            Rectangle bounds = new Rectangle(0, 0, this._previewBox.Width, this._previewBox.Height);
            int width = this.ChartDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Left);
            int width2 = this.ChartDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Top);
            int width3 = this.ChartDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Right);
            int width4 = this.ChartDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Bottom);
            bounds.X += width;
            bounds.Width -= width + width3 + 1;
            bounds.Y += width2;
            bounds.Height -= width2 + width4 + 1;
            return bounds;
        }

        /// <summary>
        /// The service is taken from the component's own site rather than from this page's
        /// provider, and nothing is shown when the component or its site is missing; afterwards
        /// focus returns to this page, and the result is NoError in every case.
        /// </summary>
        private CommandStatus ShowSmartDialog(IComponent targetObject)
        {
            DesignerActionUIService designerActionUIService = ((targetObject != null) ? targetObject.Site?.GetService(typeof(DesignerActionUIService)) : null) as DesignerActionUIService;
            if (designerActionUIService != null)
            {
                designerActionUIService.ShowUi(targetObject, new object[]
                {
                    DvChartDesigner.ChartWizardMode.Wizard
                });
                this.Focus();
            }
            return CommandStatus.NoError;
        }
        private void RefreshUIControls()
        {
            this.ReInitializeUIControls();
            this.RefreshPreview();
        }
        /// <summary>
        /// Returns the first axis of the requested type whose Plots list contains the plot name, or
        /// null when there is no plot area or no such axis.
        /// </summary>
        private IComponent GetAxis(string plotName, AxisType type)
        {
            var axes = this.ChartDesigner.PlotArea?.Axes;
            if (axes == null)
            {
                return null;
            }
            return (from c in axes
                    where c.Component.Type == type && c.Component.Plots.Contains(plotName)
                    select c).FirstOrDefault<Designers.DvChart.AxisDesigner>();
        }
        /// <summary>
        /// The linkKey values match the names that GotoLink switches on.
        /// </summary>
        private Control CreateLink(string linkKey, string linkString)
        {
            LinkLabel linkLabel = new LinkLabel();
            linkLabel.LinkArea = this.GetLinkArea(linkString);
            linkLabel.LinkClicked += this.GotoLink;
            linkLabel.Text = linkString;
            LinkLabelExtention.AddLink(linkLabel, linkKey);
            return linkLabel;
        }
        /// <summary>
        /// The flat designer gets a zero-length link area, while the other designers make the whole
        /// label text the link.
        /// </summary>
        private LinkArea GetLinkArea(string linkString)
        {
            if (this.IsFlatDesigner)
            {
                return new LinkArea(0, 0);
            }
            return new LinkArea(0, linkString.Length);
        }
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.ChartWizardPreviewContext;
            }
        }
    }
}
