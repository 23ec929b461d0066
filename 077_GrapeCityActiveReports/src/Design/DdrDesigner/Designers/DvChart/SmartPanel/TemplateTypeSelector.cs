/*
 * Shows a grid of chart-type buttons inside a bordered panel and keeps one of them highlighted for
 * the current plot template. The constructor builds the buttons once from a fixed type list. It
 * lays them out in rows that wrap at the panel width and sizes the panel to fit those rows; every
 * later bounds change reruns that layout and forces the height again. Clicking a button writes its
 * Tag into PlotTemplate, which raises ChartPlotTemplateChanged and then re-highlights the buttons.
 * Buttons are matched on their types with the Stacked and Percent parts of the name removed.
 * Rendering settings sit in a static field that each constructor replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ChartGalleryInfo;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class TemplateTypeSelector : Panel, IPanelEx
    {
        // For design time access to rendering settings
        private static ControlRendering _controlRendering;

        // Chart settings
        private DvChartTemplateType _plotTemplate;

        // Controls
        private Panel hostPanel;
        /// <summary>
        /// Shrinks the inner panel by one pixel on each side (offset 1 plus size minus 2), so the
        /// border drawn in OnPaint stays visible around it.
        /// </summary>
        private const int hostPanelSizeAdjustment = 2;
        private const int hostPanelOffset = 1;

        /// <summary>
        /// Built once, on the first layout pass, and reused by every later pass, so a relayout
        /// never creates a button twice. Its order is the order of _chartTypes, which also sets the
        /// tab order.
        /// </summary>
        private List<TemplateButton> chartButtons;

        /// <summary>
        /// Decides which buttons exist and their left-to-right, top-to-bottom order, with 24
        /// entries. Pie, doughnut, funnel and pyramid appear only as their Stacked members, and
        /// GetBaseType strips Stacked from those names when matching the selection.
        /// </summary>
        private readonly DvChartTemplateType[] _chartTypes = new DvChartTemplateType[]
        {
            DvChartTemplateType.Bar, DvChartTemplateType.Column, DvChartTemplateType.Line, DvChartTemplateType.Area,
            DvChartTemplateType.FunnelStacked, DvChartTemplateType.PieStacked, DvChartTemplateType.DoughnutStacked,
            DvChartTemplateType.Spiral, DvChartTemplateType.Polar, DvChartTemplateType.PyramidStacked, DvChartTemplateType.RadarArea, DvChartTemplateType.RadarScatter, DvChartTemplateType.RadarLine, DvChartTemplateType.RadarBubble,
            DvChartTemplateType.Bubble,
DvChartTemplateType.Gantt,
DvChartTemplateType.Candlestick,
DvChartTemplateType.HighLowClose,
DvChartTemplateType.HighLowOpenClose,
DvChartTemplateType.Scatter,
DvChartTemplateType.RangeArea,
DvChartTemplateType.RangeBar,
DvChartTemplateType.RangeColumn,
            DvChartTemplateType.Gauge
        };

        /// <summary>
        /// Supplies the padding values that CreateChartSubtypeButtons uses. It must be set before
        /// InitializeComponent runs, because that method lays out the buttons.
        /// </summary>
        private readonly ChartTypeSectionInfo _chartTypeSectionInfo;

        internal TemplateTypeSelector(IServiceProvider provider, DvChartTemplateType templateType)
        {
            // Assigns the static field, so every instance reads the settings of whichever selector
            // was constructed last.
            _controlRendering = new ControlRendering(provider, null);

            _chartTypeSectionInfo = _controlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
            InitializeComponent();

            // Set through the field rather than the PlotTemplate setter, so no
            // ChartPlotTemplateChanged event fires for the starting value; the buttons are
            // highlighted directly instead.
            _plotTemplate = templateType;
            UpdateSelectedItem(templateType);
        }

        public ControlRendering ControlRendering { get => _controlRendering; }

        public event EventHandler ChartPlotTemplateChanged;

        /// <summary>
        /// Assigning the current value does nothing. A different value raises the event and then
        /// updates the highlighted button.
        /// </summary>
        public DvChartTemplateType PlotTemplate
        {
            get
            {
                return _plotTemplate;
            }

            set
            {
                if (_plotTemplate != value)
                {
                    _plotTemplate = value;
                    OnChartPlotTemplateChanged();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Width and height are reduced by one because DrawRectangle covers one pixel more than
            // the rectangle size. This keeps the right and bottom edges of the border inside the
            // control.
            Rectangle rect = new Rectangle(0, 0, this.Bounds.Width - 1, this.Bounds.Height - 1);
            using (Pen border = new Pen(_controlRendering.Colors.SelectedText, 1f))
            {
                e.Graphics.DrawRectangle(border, rect);
            }
        }

        private void OnChartPlotTemplateChanged()
        {
            // Subscribers run before the buttons are re-highlighted, so while a handler runs the
            // previously selected button still shows as selected.
            if (ChartPlotTemplateChanged != null)
            {
                ChartPlotTemplateChanged(this, EventArgs.Empty);
            }

            UpdateSelectedItem(PlotTemplate);
        }

        private void UpdateSelectedItem(DvChartTemplateType type)
        {
            //Assume all of the child charts, that need to be checked, are stacked so ignore that
            DvChartTemplateType baseType = GetBaseType(type);

            // Every child of hostPanel is a TemplateButton added by GetChartGalleryButtons, and
            // the cast in this loop relies on that. Buttons are compared by base type, so
            // ColumnPercent selects the Column button. LineSmooth keeps its name and selects none
            // of the listed buttons.
            foreach (TemplateButton button in hostPanel.Controls)
            {
                button.Selected = GetBaseType((DvChartTemplateType)button.Tag) == baseType;
            }
        }

        /// <summary>
        /// Removes every "Percent" and "Stacked" from the member name and parses what is left; for
        /// example, BarPercent becomes the name Bar. Enum.Parse throws ArgumentException when the
        /// remaining name is not a member, so any type passed here needs such a base member.
        /// </summary>
        static DvChartTemplateType GetBaseType(DvChartTemplateType type)
        {
            string typeName = type.ToString().Replace("Percent", "").Replace("Stacked", "");
            return (DvChartTemplateType)Enum.Parse(typeof(DvChartTemplateType), typeName);
        }

        /// <summary>
        /// Creates hostPanel first, because CreateChartSubtypeButtons adds the new buttons to it.
        /// Setting Width goes through SetBoundsCore, which reruns the layout and replaces any
        /// requested height with the computed one, so the later Height assignment is replaced too.
        /// The four-side anchor keeps hostPanel one pixel inside the border as the panel resizes.
        /// Vertical scrolling is switched off because the height is taken from the row count.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            hostPanel = new PanelEx();
            hostPanel.BackColor = ControlRendering.Colors.Window;
            hostPanel.AccessibleName = "PlotTypeSelectorPanel";
            hostPanel.Height = CreateChartSubtypeButtons(this.ClientSize.Width) - hostPanelSizeAdjustment;
            hostPanel.Width = this.ClientSize.Width - hostPanelSizeAdjustment;
            Width = this.ClientSize.Width;
            Height = hostPanel.Height;
            hostPanel.Location = new Point(hostPanelOffset, hostPanelOffset);
            hostPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            BackColor = _controlRendering.Colors.Window;
            Controls.Add(hostPanel);

            VerticalScroll.Enabled = false;
            VerticalScroll.Visible = false;
            ResumeLayout(false);
        }

        //Calculates the optimal placement for all of the button controls, positions them on the current form, and returns the required height
        private int CreateChartSubtypeButtons(int width)
        {
            // Each button goes to the right of the previous one. When a button would cross the
            // width, a new row starts at the left padding, moved down by the button height plus a
            // quarter of the top padding. For example, with a left padding of 10 and buttons 89
            // pixels wide in a width of 300, buttons sit at x = 5, 94 and 183. The fourth would
            // end at 361, so it wraps, and 24 buttons then fill 8 rows.
            int maxHeight = 0;
            int rowCount = 1;
            int tabIndex = 0;
            // Integer division, so odd padding values lose their remainder.
            int posX = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft / 2;
            int posY = _chartTypeSectionInfo.ChartTypeSectionPaddingTop / 2;

            SuspendLayout();

            // The button list is built only on the first call. Later calls, which come from
            // SetBoundsCore on each bounds change, only move the existing buttons.
            if (chartButtons == null)
                chartButtons = GetChartGalleryButtons();

            foreach (var button in chartButtons)
            {
                // A width narrower than one button makes even the first button wrap. That leaves
                // an empty first row which still counts in rowCount, so 24 buttons give 25 rows.
                if (posX + button.Width > width)
                {
                    //Start a new row
                    posX = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft / 2;
                    posY += (button.Height) + _chartTypeSectionInfo.ChartTypeSectionPaddingTop / 4;
                    rowCount++;
                }

                button.Location = new Point(posX, posY);
                button.TabStop = true;
                button.TabIndex = tabIndex;

                posX += button.Width;
                tabIndex++;
                // Recomputed for each button, so the last button's height decides the row height;
                // all buttons share the size that CreateButton gives them.
                maxHeight = button.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingBottom / 2 + _chartTypeSectionInfo.ChartTypeSectionPaddingTop / 4;
            }
            ResumeLayout(false);
            // The height is the row count times that row height; for example, 8 rows of 80 pixels
            // give 640.
            return rowCount * maxHeight;
        }

        /// <summary>
        /// Stacked and Percent variants share the caption of their base type. Types with no case
        /// get no caption text.
        /// </summary>
        private string GetTemplateButtonCaption(DvChartTemplateType type)
        {
            switch (type)
            {
                case DvChartTemplateType.Bar:
                case DvChartTemplateType.BarStacked:
                case DvChartTemplateType.BarPercent:
                    return CommonResources.ChartSmartPanelTemplateBar;
                case DvChartTemplateType.Area:
                case DvChartTemplateType.AreaStacked:
                case DvChartTemplateType.AreaPercent:
                    return CommonResources.ChartSmartPanelTemplateArea;
                case DvChartTemplateType.Line:
                case DvChartTemplateType.LineSmooth:
                    return CommonResources.ChartSmartPanelTemplateLine;
                case DvChartTemplateType.Column:
                case DvChartTemplateType.ColumnStacked:
                case DvChartTemplateType.ColumnPercent:
                    return CommonResources.ChartSmartPanelTemplateColumn;
                case DvChartTemplateType.PieStacked:
                    return CommonResources.ChartSmartPanelTemplatePie;
                case DvChartTemplateType.DoughnutStacked:
                    return CommonResources.ChartSmartPanelTemplateDoughnut;
                case DvChartTemplateType.Spiral:
                case DvChartTemplateType.SpiralStacked:
                case DvChartTemplateType.SpiralPercent:
                    return CommonResources.ChartSmartPanelTemplateSpiral;
                case DvChartTemplateType.Polar:
                case DvChartTemplateType.PolarStacked:
                case DvChartTemplateType.PolarPercent:
                    return CommonResources.ChartSmartPanelTemplatePolar;
                case DvChartTemplateType.RadarArea:
                    return CommonResources.ChartSmartPanelTemplateRadarArea;
                case DvChartTemplateType.RadarBubble:
                    return CommonResources.ChartSmartPanelTemplateRadarBubble;
                case DvChartTemplateType.RadarLine:
                    return CommonResources.ChartSmartPanelTemplateRadarLine;
                case DvChartTemplateType.RadarScatter:
                    return CommonResources.ChartSmartPanelTemplateRadarScatter;
                case DvChartTemplateType.Gantt:
                    return CommonResources.ChartSmartPanelTemplateGantt;
                case DvChartTemplateType.Candlestick:
                    return CommonResources.ChartSmartPanelTemplateCandlestick;
                case DvChartTemplateType.HighLowClose:
                    return CommonResources.ChartSmartPanelTemplateHighLowClose;
                case DvChartTemplateType.HighLowOpenClose:
                    return CommonResources.ChartSmartPanelTemplateHighLowOpenClose;
                case DvChartTemplateType.FunnelStacked:
                    return CommonResources.ChartSmartPanelTemplateFunnel;
                case DvChartTemplateType.PyramidStacked:
                    return CommonResources.ChartSmartPanelTemplatePyramid;
                case DvChartTemplateType.Scatter:
                    return CommonResources.ChartSmartPanelTemplateScatter;
                case DvChartTemplateType.Bubble:
                    return CommonResources.ChartSmartPanelTemplateBubble;
                case DvChartTemplateType.RangeArea:
                    return CommonResources.ChartSmartPanelTemplateRangeArea;
                case DvChartTemplateType.RangeBar:
                    return CommonResources.ChartSmartPanelTemplateRangeBar;
                case DvChartTemplateType.RangeColumn:
                    return CommonResources.ChartSmartPanelTemplateRangeColumn;
                case DvChartTemplateType.Gauge:
                    return CommonResources.ChartSmartPanelTemplateGauge;
                default:
                    return "";
            }
        }

        private TemplateButton CreateButton(Bitmap image, DvChartTemplateType type)
        {
            var button = new TemplateButton(this, image);
            button.AccessibleName = type.ToString();
            // The Tag holds the type, which both the click handler and UpdateSelectedItem read
            // back, so it must stay a DvChartTemplateType.
            button.Tag = type;
            button.Caption = GetTemplateButtonCaption(type);
            // The click goes through the PlotTemplate setter, so clicking the button that is
            // already current raises no event.
            button.Click += (sender, e) =>
            {
                var button1 = (Control)sender;
                PlotTemplate = (DvChartTemplateType)button1.Tag;
            };
            // The size is given in inches and converted through ControlRendering, and
            // CreateChartSubtypeButtons spaces the grid by this size.
            button.Size = new Size(ControlRendering.InchesToPixelsX(00.93f), ControlRendering.InchesToPixelsY(0.875f));
            return button;
        }

        /// <summary>
        /// For each entry of _chartTypes, looks among this control's own children for a
        /// TemplateButton with the same Tag and uses it if one is found. Otherwise it creates a
        /// button with the matching image and adds it to hostPanel. Either way the button joins the
        /// returned list, so the list keeps the order of _chartTypes.
        /// </summary>
        private List<TemplateButton> GetChartGalleryButtons()
        {
            List<TemplateButton> buttons = new List<TemplateButton>();
            foreach (DvChartTemplateType type in _chartTypes)
            {
                bool found = false;
                TemplateButton element = null;
                foreach (var button in Controls.OfType<TemplateButton>())
                {
                    if ((DvChartTemplateType)button.Tag == type)
                    {
                        element = button;
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    // Stacked and Percent variants share the image of their base type. A type with
                    // no case gets a button with no image.
                    switch (type)
                    {
                        case DvChartTemplateType.Bar:
                        case DvChartTemplateType.BarStacked:
                        case DvChartTemplateType.BarPercent:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartBar), type);
                            break;
                        case DvChartTemplateType.Area:
                        case DvChartTemplateType.AreaStacked:
                        case DvChartTemplateType.AreaPercent:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartArea), type);
                            break;
                        case DvChartTemplateType.Line:
                        case DvChartTemplateType.LineSmooth:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartLine), type);
                            break;
                        case DvChartTemplateType.Column:
                        case DvChartTemplateType.ColumnStacked:
                        case DvChartTemplateType.ColumnPercent:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartColumn), type);
                            break;
                        case DvChartTemplateType.PieStacked:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartPie), type);
                            break;
                        case DvChartTemplateType.DoughnutStacked:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartDoughnut), type);
                            break;
                        case DvChartTemplateType.Spiral:
                        case DvChartTemplateType.SpiralStacked:
                        case DvChartTemplateType.SpiralPercent:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartSpiral), type);
                            break;
                        case DvChartTemplateType.Polar:
                        case DvChartTemplateType.PolarStacked:
                        case DvChartTemplateType.PolarPercent:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartPolar), type);
                            break;
                        case DvChartTemplateType.RadarArea:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRadarArea), type);
                            break;
                        case DvChartTemplateType.RadarBubble:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRadarBubble), type);
                            break;
                        case DvChartTemplateType.RadarLine:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRadarLine), type);
                            break;
                        case DvChartTemplateType.RadarScatter:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRadarScatter), type);
                            break;
                        case DvChartTemplateType.Gantt:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartGantt), type);
                            break;
                        case DvChartTemplateType.Candlestick:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartCandlestick), type);
                            break;
                        case DvChartTemplateType.HighLowClose:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartHighLowClose), type);
                            break;
                        case DvChartTemplateType.HighLowOpenClose:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartHighLowOpenClose), type);
                            break;
                        case DvChartTemplateType.FunnelStacked:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartFunnel), type);
                            break;
                        case DvChartTemplateType.PyramidStacked:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartPyramid), type);
                            break;
                        case DvChartTemplateType.Bubble:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartBubble), type);
                            break;
                        case DvChartTemplateType.Scatter:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartScatter), type);
                            break;
                        case DvChartTemplateType.RangeArea:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRangeArea), type);
                            break;
                        case DvChartTemplateType.RangeBar:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRangeBar), type);
                            break;
                        case DvChartTemplateType.RangeColumn:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartRangeColumn), type);
                            break;
                        case DvChartTemplateType.Gauge:
                            element = CreateButton(ImageHelper2.MakeTransparentCopy(CommonResources.DvChartGauge), type);
                            break;
                        default:
                            element = CreateButton(null,  type);
                            break;
                    }
                    // New buttons are parented to hostPanel, not to this control, so they sit
                    // inside the border and are the controls that UpdateSelectedItem walks.
                    hostPanel.Controls.Add(element);
                }
                buttons.Add(element);
            }
            return buttons;
        }

        /// <summary>
        /// Every move or resize reruns the layout for the new width and replaces the requested
        /// height with the one the rows need. Adding BoundsSpecified.Height makes the base class
        /// apply that height even when the caller set only the width or the location.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            height = CreateChartSubtypeButtons(width);
            base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Height);
        }
    }
}
