/*
 * Builds the report designer's flat ribbon toolbar. Its buttons, combo boxes and pop-up panels
 * pass user clicks to the designer as DesignerAction calls. Each control's state is refreshed by
 * asking the designer which actions are enabled, checked or visible. Assigning ReportDesigner
 * connects the designer's SelectionChanged, ReportChanged, LayoutChanged and StatusChanged events
 * to handlers, and each handler reruns a different subset of the Enabling and Sync methods. Chart
 * template handling uses the selection service to find the chart designer behind a selected chart
 * or chart part. Most refresh methods swallow exceptions, so a failed query leaves that method's
 * remaining controls as they were.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using ChartDefinition = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	partial class FlatRibbonContainer : UserControl
	{
		/// <summary>
		/// Setting a non-null designer subscribes four event handlers and refreshes every ribbon
		/// state through OnDesignerSelectionChanged. It then fills the combo boxes, builds a new
		/// master-report pop-up bound to that designer and raises DesignerChanged. Setting null
		/// only stores the value and does nothing else.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get
			{
				return this._reportDesigner;
			}
			set
			{
				this._reportDesigner = value;
				if (this._reportDesigner != null)
				{
					this._reportDesigner.SelectionChanged += this.OnDesignerSelectionChanged;
					this._reportDesigner.ReportChanged += this.OnReportChanged;
					this._reportDesigner.LayoutChanged += this.OnLayoutChanged;
                    this._reportDesigner.StatusChanged += this.OnStatusChanged;
                    // This runs before _masterPopUpPanel is created below. On the first assignment
                    // the pop-up is still null, which is why CommonBtnsEnabling reaches it through
                    // a null-conditional call.
                    this.OnDesignerSelectionChanged();
					this.InitComboBoxes();
					// A fresh pop-up is created on every non-null assignment, and its ClickAction
					// hook is set to close the master drop-down.
					this._masterPopUpPanel = new MasterReportPopUpPanel(this._reportDesigner);
                    masterDDBtn.PopUpPanel = _masterPopUpPanel;
					_masterPopUpPanel.ClickAction += () => { masterDDBtn.HidePopUp(); };
					// Raised last, so listeners see a designer whose events are wired and whose
					// combo lists are filled.
					this.DesignerChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raised only from the ReportDesigner setter, after a non-null designer has been fully
		/// wired.
		/// </summary>
		public event EventHandler DesignerChanged;

		/// <summary>
		/// These accessors expose the ribbon's tab panels so outside code can switch which one is
		/// visible. RTBButtonsEnabling uses the same accessors to fall back to the home panel.
		/// </summary>
		public Panel HomePanel
		{
			get { return homePanel; }
		}

		public Panel ReportPanel
		{
			get { return reportPanel; }
		}

		public Panel RichTextBoxPanel
		{
			get { return rtbPanel; }
		}

		public Panel ControlsAlignmentPanel
		{
			get { return layoutPanel; }
		}

        public Panel ChartPanel
        {
            get { return chartPanel; }
        }

        public FlatRibbonContainer()
        {
            // _styleNames must exist before anything calls FillStylesNameComboBox, because that
            // method compares new names against it with SequenceEqual.
            this._styleNames = new List<string>();
            this.InitializeComponent();
            // Each custom scrollbar is bound to the panel whose content it scrolls.
            this.scrollbar.SetScrolledControl(this.scrollablePanel);
            this.layoutPanelScrollbar.SetScrolledControl(this.alignmentPanel);
            this.reportPanelScrollbar.SetScrolledControl(this.reportInnerPanel);
            this.InitBtns();
            this.InitTooltips();
            // The color pop-ups are built here, but their handlers read _reportDesigner only when
            // they run. They therefore act on whichever designer is assigned at that moment.
            this._foreColorPanel = new ColorEditorPopUpPanel();
            foreColorBtn.PopUpPanel = _foreColorPanel;
            _foreColorPanel.ClickAction += () =>
            {
                // Applying a color runs the format action, hides the pop-up and then closes its
                // editor. The back color pop-up below follows the same order.
                _reportDesigner.ExecuteAction(DesignerAction.FormatForeColor, _foreColorPanel.Color);
                foreColorBtn.HidePopUp();
                _foreColorPanel.CloseEditor();
            };
            foreColorBtn.BeforeShowAction += () =>
            {
                // Before the pop-up opens, it preloads the fore color of the current selection. A
                // null result keeps the color the panel last showed.
                object val = Internal.mn.QueryActionValue(_reportDesigner, DesignerAction.FormatForeColor);
                if (val != null)
                {
                    _foreColorPanel.Color = (Color)val;
                }
                _foreColorPanel.ShowEditor();
            };
            this._backColorPanel = new ColorEditorPopUpPanel();
            backColorBtn.PopUpPanel = _backColorPanel;
            _backColorPanel.ClickAction += () =>
            {
                _reportDesigner.ExecuteAction(DesignerAction.FormatBackColor, _backColorPanel.Color);
                backColorBtn.HidePopUp();
                _backColorPanel.CloseEditor();
            };
            backColorBtn.BeforeShowAction += () =>
            {
                // Same preload as for the fore color, but it reads the back color action's value.
                var val = Internal.mn.QueryActionValue(_reportDesigner, DesignerAction.FormatBackColor);
                if (val != null)
                {
                    _backColorPanel.Color = (Color)val;
                }
                _backColorPanel.ShowEditor();
            };
            // Choosing a template first hides the drop-down, then applies the template to every
            // chart in the selection.
            _plotTemplatesPopUpPanel =
                 new PlotTemplatesPopUpPanel(
                     (a) =>
                     {
                         plotTemplateDDBtn.HidePopUp();
                         ApplyPlotTemplate(a);
                     });
            _plotTemplatesPopUpPanel.Height = 554;
            plotTemplateDDBtn.PopUpPanel = _plotTemplatesPopUpPanel;
            // The alignment drop-downs attach to buttons created by InitializeComponent, so this
            // must run after it.
            this.CreateControlsAlignmentDropDowns();
        }

        /// <summary>
        /// Gets the designer host from the report's site and the selection service from the host;
        /// if either is missing, nothing happens. Each selected component is mapped to a chart
        /// designer, and the chosen template is applied to every chart found. The mapping is
        /// direct, or goes through the parent chart when a plot, axis, plot area, header/footer or
        /// legend is selected.
        /// </summary>
        private void ApplyPlotTemplate(DvChartTemplateType templateType)
        {
            var host = this.ReportDesigner.Report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

            if ((host?.GetService(typeof(ISelectionService)) as ISelectionService) is not { } ss)
            {
                return;
            }

            // Reassigned on every iteration, so a value from an earlier component never carries
            // over to the next.
            DvChartDesigner? plotDs = null;

            var selComponents = ss.GetSelectedComponents();

            foreach (var sel in selComponents)
            {
                plotDs = host.GetDesigner(sel as IComponent) as DvChartDesigner;
                if (plotDs == null)
                {
                    ChartDefinition chart = null;
                    if (sel is PlotDesigner plotSeries)
                    {
                        chart = plotSeries.Parent as ChartDefinition;
                    }
                    else if (sel is AxisDesigner axis)
                    {
                        chart = axis.Parent as ChartDefinition;
                    }
                    else if (sel is PlotAreaDesigner plotArea)
                    {
                        chart = plotArea.Parent as ChartDefinition;
                    }
                    else if (sel is HeaderFooterDesigner hf)
                    {
                        chart = hf.Parent as ChartDefinition;
                    }
                    else if (sel is LegendSeriesDesigner ls)
                    {
                        chart = ls.Parent as ChartDefinition;
                    }
                    // If a chart part's parent chart has no chart designer, the method returns at
                    // once and later selected components are not processed. A part without a chart
                    // parent falls through to the continue below instead.
                    if (chart != null)
                    {
                        plotDs = host.GetDesigner(chart) as DvChartDesigner;
                        if (plotDs == null)
                        {
                            return;
                        }
                    }
                }
                // Components that are neither a chart nor a recognised chart part are skipped. If
                // two parts of the same chart are selected, that chart's template is set once for
                // each of them.
                if (plotDs == null)
                {
                    continue;
                }
                // SetTemplate runs inside a ComponentUpdate scope on the chart's report item. The
                // using block disposes the scope even if SetTemplate throws.
                using (new ComponentUpdate(plotDs.ReportItem))
                {
                    plotDs.SetTemplate(templateType);
                }
            }
        }

        /// <summary>
        /// Works out which template matches the selected chart and passes it to the pop-up, so the
        /// pop-up's highlighted entry follows the selection.
        /// </summary>
        public void RefreshSelectedPlotBackground()
        {
            var current = CheckPlotTemplate();
            _plotTemplatesPopUpPanel.RefreshSelectedPlotBackground(current);
        }

        /// <summary>
        /// Uses the same chart lookup as ApplyPlotTemplate but returns the template of the first
        /// chart found. Column is returned when there is no selection service, nothing is selected,
        /// or no chart is among the selected items. Unlike ApplyPlotTemplate, a part whose chart
        /// has no designer is skipped rather than ending the search.
        /// </summary>
        private DvChartTemplateType CheckPlotTemplate()
        {
            var host = this.ReportDesigner.Report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

            if ((host?.GetService(typeof(ISelectionService)) as ISelectionService) is not { } ss)
            {
                return DvChartTemplateType.Column;
            }

            foreach (var sel in ss.GetSelectedComponents())
            {
                DvChartDesigner? plotDs = host.GetDesigner(sel as IComponent) as DvChartDesigner;
                if (plotDs == null)
                {
                    ChartDefinition chart = null;
                    if (sel is PlotDesigner plotSeries)
                    {
                        chart = plotSeries.Parent as ChartDefinition;
                    }
                    else if (sel is AxisDesigner axis)
                    {
                        chart = axis.Parent as ChartDefinition;
                    }
                    else if (sel is PlotAreaDesigner plotArea)
                    {
                        chart = plotArea.Parent as ChartDefinition;
                    }
                    else if (sel is HeaderFooterDesigner hf)
                    {
                        chart = hf.Parent as ChartDefinition;
                    }
                    else if (sel is LegendSeriesDesigner ls)
                    {
                        chart = ls.Parent as ChartDefinition;
                    }
                    if (chart != null)
                    {
                        plotDs = host.GetDesigner(chart) as DvChartDesigner;
                    }
                }

                if (plotDs != null)
                {
                    return TemplateManager.ResolveCurrentTemplateType(plotDs);
                }
            }
            return DvChartTemplateType.Column;
        }

        /// <summary>
        /// Builds five drop-down panels, each tied to one ribbon drop-down button and holding
        /// buttons that run a layout action on the designer. Widths differ by group: 150 for the
        /// three-button alignment and size groups, 210 for horizontal spacing and 200 for vertical
        /// spacing. Images come from this control's own resources under the names passed to
        /// GetObject.
        /// </summary>
        private void CreateControlsAlignmentDropDowns()
        {
            ComponentResourceManager rm = new ComponentResourceManager(typeof(FlatRibbonContainer));
            DropDownPanel ddp = new DropDownPanel(horizontalAlignmentDDBtn, new Size(150, 40));
            // The local function captures ddp as a variable, not its value. Each button therefore
            // goes into whichever panel ddp holds at call time, and reassigning ddp below is what
            // moves later buttons into the next panel.
            void CreateButton(Bitmap image, DesignerAction action)
            {
                // Each click lambda captures its own action parameter, so each button runs the
                // action it was created with. The text passed to AddButton is looked up in the
                // resources under the action's enum name.
                var button = ddp.AddButton(image, AdvancedResources.ResourceManager.GetString(action.ToString()), () => ReportDesigner.ExecuteAction(action));
                // Tag stores the enum name so DropDownButtonEnabling can parse it back into a
                // DesignerAction.
                button.Tag = action.ToString();
            }
            CreateButton((Bitmap)rm.GetObject("AlignRights"), DesignerAction.FormatAlignRight);
            CreateButton((Bitmap)rm.GetObject("AlignCenters"), DesignerAction.FormatAlignCenter);
            CreateButton((Bitmap)rm.GetObject("AlignLefts"), DesignerAction.FormatAlignLeft);
            horizontalAlignmentDDBtn.PopUpPanel = ddp;
            ddp = new DropDownPanel(verticalAlignmentDDBtn, new Size(150, 40));
            CreateButton((Bitmap)rm.GetObject("AlignBottoms"), DesignerAction.FormatAlignBottom);
            CreateButton((Bitmap)rm.GetObject("AlignMiddles"), DesignerAction.FormatAlignMiddle);
            CreateButton((Bitmap)rm.GetObject("AlignTops"), DesignerAction.FormatAlignTop);
            verticalAlignmentDDBtn.PopUpPanel = ddp;
            ddp = new DropDownPanel(correlateSizeDDBtn, new Size(150, 40));
            CreateButton((Bitmap)rm.GetObject("MakeSameSize"), DesignerAction.FormatSizeBoth);
            CreateButton((Bitmap)rm.GetObject("MakeSameHeight"), DesignerAction.FormatSizeSameHeight);
            CreateButton((Bitmap)rm.GetObject("MakeSameWidth"), DesignerAction.FormatSizeSameWidth);
            correlateSizeDDBtn.PopUpPanel = ddp;
            ddp = new DropDownPanel(horizontalSpacingDDBtn, new Size(210, 40));
            CreateButton((Bitmap)rm.GetObject("RemoveHorizontalSpacing"), DesignerAction.FormatSpaceRemoveHorizontal);
            CreateButton((Bitmap)rm.GetObject("DecreaseHorizontalSpacing"), DesignerAction.FormatSpaceDecreaseHorizontal);
            CreateButton((Bitmap)rm.GetObject("IncreaseHorizontalSpacing"), DesignerAction.FormatSpaceIncreaseHorizontal);
            CreateButton((Bitmap)rm.GetObject("MakeHorizontalSpacingEqual"), DesignerAction.FormatSpaceEquallyHorizontal);
            horizontalSpacingDDBtn.PopUpPanel = ddp;
            ddp = new DropDownPanel(verticalSpacingDDBtn, new Size(200, 40));
            CreateButton((Bitmap)rm.GetObject("RemoveVerticalSpacing"), DesignerAction.FormatSpaceRemoveVertical);
            CreateButton((Bitmap)rm.GetObject("DecreaseVerticalSpacing"), DesignerAction.FormatSpaceDecreaseVertical);
            CreateButton((Bitmap)rm.GetObject("IncreaseVerticalSpacing"), DesignerAction.FormatSpaceIncreaseVertical);
            CreateButton((Bitmap)rm.GetObject("MakeVerticalSpacingEqual"), DesignerAction.FormatSpaceEquallyVertical);
            verticalSpacingDDBtn.PopUpPanel = ddp;
        }

        /// <summary>
        /// The header and footer buttons get an add image and text for their inactive state and a
        /// remove image and text for their active state. InitializeFooterHeaderButtons later sets
        /// Active from whether the page header or footer action is checked. Both buttons also share
        /// this control's tooltip component.
        /// </summary>
        private void InitBtns()
        {
            leftAlignBtn.blockClick = true;
            rightAlignBtn.blockClick = true;
            centerAlignBtn.blockClick = true;
            justifyAlignBtn.blockClick = true;
            topAlignBtn.blockClick = true;
            middleAlignBtn.blockClick = true;
            bottomAlignBtn.blockClick = true;
            foreColorBtn.blockClick = true;
            backColorBtn.blockClick = true;
            plotTemplateDDBtn.blockClick = true;
            addFooterBtn.InActiveImage = AdvancedResources.footer_add;
            addFooterBtn.InActiveText = AdvancedResources.AddFooterString;
            addFooterBtn.ActiveImage = AdvancedResources.footer_remove;
            addFooterBtn.ActiveText = AdvancedResources.RemoveFooterString;
            addFooterBtn.ToolTip = this.toolTip;
            addFooterBtn.blockClick = true;
            addHeaderBtn.InActiveImage = AdvancedResources.header_add;
            addHeaderBtn.InActiveText = AdvancedResources.AddHeaderString;
            addHeaderBtn.ActiveImage = AdvancedResources.header_remove;
            addHeaderBtn.ActiveText = AdvancedResources.RemoveHeaderString;
            addHeaderBtn.ToolTip = this.toolTip;
            addHeaderBtn.blockClick = true;
        }

        /// <summary>
        /// Clears and refills the font name and size lists, then the style list. RPX reports list
        /// sizes as bare numbers and other report types add a pt suffix; SyncFontSizeComboBox and
        /// the size combo's commit handler rely on the same text form. This needs _reportDesigner
        /// to be set, since it reads ReportType.
        /// </summary>
        private void InitComboBoxes()
        {
            this.fontComboBox.Items.Clear();
            this.fontSizeComboBox.Items.Clear();
            if (_reportDesigner.ReportType == RTLType.Rpx)
            {
                this.FillRpxFontSizes();
            }
            else
            {
                this.FillRdlFontSizes();
            }
            this.InitFontFamilyComboBox();
            FillStylesNameComboBox();
        }

        /// <summary>
        /// Each combo box gets its tooltip on its first child Button. First throws if a combo box
        /// has no Button child.
        /// </summary>
        private void InitTooltips()
        {
            this.toolTip.SetToolTip(this.copyBtn, AdvancedResources.Copy);
            this.toolTip.SetToolTip(this.pasteBtn, AdvancedResources.Paste);
            this.toolTip.SetToolTip(this.cutBtn, AdvancedResources.Cut);
            this.toolTip.SetToolTip(this.deleteBtn, AdvancedResources.Delete);
            this.toolTip.SetToolTip(fontComboBox.Controls.OfType<Button>().First(), AdvancedResources.FontFamily);
            this.toolTip.SetToolTip(fontSizeComboBox.Controls.OfType<Button>().First(), AdvancedResources.FontSize);
            this.toolTip.SetToolTip(styleNameComboBox.Controls.OfType<Button>().First(), AdvancedResources.StyleNames);
            this.toolTip.SetToolTip(boldBtn, AdvancedResources.Bold);
            this.toolTip.SetToolTip(italicBtn, AdvancedResources.Italic);
            this.toolTip.SetToolTip(underlineBtn, AdvancedResources.Underline);
            this.toolTip.SetToolTip(topAlignBtn, AdvancedResources.AlignTop);
            this.toolTip.SetToolTip(middleAlignBtn, AdvancedResources.AlignMiddle);
            this.toolTip.SetToolTip(bottomAlignBtn, AdvancedResources.AlignBottom);
            this.toolTip.SetToolTip(leftAlignBtn, AdvancedResources.AlignLeft);
            this.toolTip.SetToolTip(rightAlignBtn, AdvancedResources.AlignRight);
            this.toolTip.SetToolTip(centerAlignBtn, AdvancedResources.AlignCenter);
            this.toolTip.SetToolTip(justifyAlignBtn, AdvancedResources.AlignJustify);
            this.toolTip.SetToolTip(foreColorBtn, AdvancedResources.ForeColor);
            this.toolTip.SetToolTip(backColorBtn, AdvancedResources.BackColor);
        }

        private IList<string> GetFontFamilies()
        {
            // Returns the names of the font families installed on the system, in the order
            // FontFamily.Families gives them.
            return FontFamily.Families.Select(a => a.Name).ToList();
        }

        private void FillRpxFontSizes()
        {
            foreach (object fontSize in Internal.mn.GetAvailableFontSizes())
            {
                this.fontSizeComboBox.Items.Add(fontSize.ToString());
            }
        }

        /// <summary>
        /// For an available size of 10, the RPX list gets "10" and this list gets "10pt". The
        /// selected text is later passed unchanged as the FormatFontSize value.
        /// </summary>
        private void FillRdlFontSizes()
        {
            foreach (object fontSize in Internal.mn.GetAvailableFontSizes())
            {
                this.fontSizeComboBox.Items.Add(fontSize + "pt");
            }
        }

        /// <summary>
        /// Clears the list again even though InitComboBoxes already cleared it, so this method is
        /// also correct when called on its own.
        /// </summary>
        private void InitFontFamilyComboBox()
        {
            this.fontComboBox.Items.Clear();
            foreach (object fontFamily in Internal.mn.GetAvailableFontNames())
            {
                this.fontComboBox.Items.Add(fontFamily.ToString());
            }
        }

        /// <summary>
        /// Selects the entry whose text equals the font name of the selection. A name missing from
        /// the list makes IndexOf return -1, which clears the selection, as a null value also does.
        /// </summary>
        private void SyncFontNameComboBox()
        {
            try
            {
                object fontNameObj = Internal.mn.QueryActionValue(_reportDesigner, DesignerAction.FormatFontName);
                if (fontNameObj != null)
                {
                    this.fontComboBox.SelectedIndex = this.fontComboBox.Items.IndexOf(fontNameObj.ToString());
                }
                else
                {
                    this.fontComboBox.SelectedIndex = -1;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the same text form that the list uses: a size of 12 becomes "12" for RPX and
        /// "12pt" otherwise, so IndexOf can match it. A null or unmatched size leaves nothing
        /// selected.
        /// </summary>
        private void SyncFontSizeComboBox()
        {
            try
            {
                object fontNameObj = Internal.mn.QueryActionValue(_reportDesigner, DesignerAction.FormatFontSize);
                if (fontNameObj == null)
                {
                    this.fontSizeComboBox.SelectedIndex = -1;
                    return;
                }
                var fontSize = fontNameObj.ToString();
                if (_reportDesigner.ReportType != RTLType.Rpx)
                {
                    fontSize += "pt";
                }
                this.fontSizeComboBox.SelectedIndex = this.fontSizeComboBox.Items.IndexOf(fontSize);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns early when the style list is empty. A null style clears any current selection;
        /// when nothing is selected already, the box is only redrawn.
        /// </summary>
        private void SyncStyleNameComboBox()
        {
            if (this.styleNameComboBox.Items.Count == 0)
            {
                return;
            }
            try
            {
                object? styleName = Internal.mn.QueryActionValue(_reportDesigner, DesignerAction.FormatStyle);
                if (styleName != null)
                {
                    this.styleNameComboBox.SelectedIndex = this.styleNameComboBox.Items.IndexOf(styleName.ToString());
                }
                else if (this.styleNameComboBox.SelectedIndex != -1)
                {
                    this.styleNameComboBox.SelectedIndex = -1;
                }
                else
                {
                    this.styleNameComboBox.Refresh();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the style list only when the names differ from the cached _styleNames, compared
        /// element by element and in order, so repeated StatusChanged events do not reset the box.
        /// On a change, the cache is replaced, the selection cleared, the new names added and
        /// UpdateHeight called.
        /// </summary>
        private void FillStylesNameComboBox()
        {
            try
            {
                string[] styleNames = GetStyleNames();
                if (styleNames.ToList().SequenceEqual(this._styleNames))
                {
                    return;
                }
                this._styleNames = styleNames.ToList();
                this.styleNameComboBox.Items.Clear();
                this.styleNameComboBox.SelectedIndex = -1;
                this.styleNameComboBox.Items.AddRange(styleNames);
                this.styleNameComboBox.UpdateHeight();
            }
            catch (Exception)
            {
            }
        }

        private string[] GetStyleNames()
        {
            // Style sheet names come from an IVsPackageIntegration service found through the
            // designer host. With no host, no service or a null result, an empty array is returned
            // and the list is cleared on the next rebuild.
            var host = this.ReportDesigner.Report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (((host?.GetService(typeof(IVsPackageIntegration)) as IVsPackageIntegration)?.GetStyleSheets() is { } stylesheetpaths))
            {
                return stylesheetpaths;
            }
            return new string[0];
        }

        /// <summary>
        /// Paste availability can change after a cut or copy, which is why those click handlers
        /// call this again.
        /// </summary>
        private void CopyCutPasteBtnsEnabling()
        {
            try
            {
                this.pasteBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditPaste);
                this.cutBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditCut);
                this.copyBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditCopy);
            }
            catch (Exception)
            {
            }
        }

        private void ColorBtnsEnabling()
        {
            try
            {
                // Both color buttons are reset to inactive first, so if a later query throws they
                // do not keep showing the previous selection's state.
                foreColorBtn.Active = false;
                backColorBtn.Active = false;
                this.foreColorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatForeColor);
                this.backColorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatBackColor);
                this.foreColorBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatForeColor);
                this.backColorBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatBackColor);
            }
            catch (Exception)
            {
            }
        }

        private void FontBtnsEnabling()
        {
            // The three style toggles are reset outside the try. A throwing query therefore leaves
            // them inactive rather than showing stale state, although their Enabled values may
            // stay stale.
            this.boldBtn.Active = false;
            this.italicBtn.Active = false;
            this.underlineBtn.Active = false;
            try
            {
                this.boldBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontBold);
                this.italicBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontItalic);
                this.underlineBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontUnderline);

                this.fontComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontName);
                this.fontSizeComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontSize);

                this.boldBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontBold);
                this.italicBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontItalic);
                this.underlineBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontUnderline);
                
                // The style combo's enabled state is set here, while its items are filled by
                // FillStylesNameComboBox and its selection by SyncStyleNameComboBox.
                this.styleNameComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatStyle);

            }
            catch (Exception)
            {
            }
        }

        private void SyncAlignmentBtns()
        {
            try
            {
                // Each alignment button is active when the designer reports its action as checked.
                this.topAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignTop);
                this.middleAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignMiddle);
                this.bottomAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignBottom);
                this.leftAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignLeft);
                this.rightAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignRight);
                this.centerAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignCenter);
                this.justifyAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignJustify);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets Enabled for all seven text alignment buttons, then updates their Active state
        /// through SyncAlignmentBtns, which has its own try block.
        /// </summary>
        private void AlignmentBtnsEnabling()
        {
            try
            {
                this.leftAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignLeft);
                this.rightAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignRight);
                this.centerAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignCenter);
                this.justifyAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignJustify);
                this.topAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignTop);
                this.middleAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignMiddle);
                this.bottomAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignBottom);
                this.SyncAlignmentBtns();
            }
            catch (Exception)
            {
            }
        }

        private void CommonBtnsEnabling()
        {
            try
            {
                this.deleteBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditDelete);

                // The master content service is found through the host's IServiceContainer and may
                // be null. Header and footer buttons are allowed only when the report is not a
                // dashboard report and the designer is not editing inside a master report.
                var serviceContainer = _reportDesigner.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
                var service = serviceContainer?.GetService(typeof(IMasterContentService));
                var masterContentService = service as IMasterContentService;
                bool enabled = !Internal.DesignerHelper.IsDashboardReport(_reportDesigner.Report as PageReport) && !Internal.DesignerHelper.IsInMasterReport(masterContentService);
                InitializeFooterHeaderButtons(enabled, DesignerAction.PageHeader, this.addHeaderBtn);
                InitializeFooterHeaderButtons(enabled, DesignerAction.PageFooter, this.addFooterBtn);

                this.reportParametersBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportParams);
                // Convert to multi-section is shown and enabled only when its action is enabled
                // and multi-section reports are allowed for this designer.
                var convertTo = _reportDesigner.QueryActionEnabled(DesignerAction.ConvertToMultiSection) &&
                                Internal.DesignerHelper.IsMultiSectionReportsAllowed(_reportDesigner);
                this.convertToMultiSectionBtn.Enabled = convertTo;
                this.convertToMultiSectionBtn.Visible = convertTo;
                this.embeddedImagesBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportImages);
                this.reportPropertiesBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportProperties);
                this.reportSlicersBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportSlicers);
                this.reportSlicersBtn.Visible = _reportDesigner.QueryActionVisible(DesignerAction.ReportSlicers);
                this.reportPartsBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportParts);
                this.reportPartsBtn.Visible = _reportDesigner.QueryActionVisible(DesignerAction.ReportParts);
                this.stylesheetEditorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.StyleSheetEditor);
                // The master drop-down is enabled when either the convert-to-master or the
                // set-master action is enabled. Its pop-up may still be null during the first
                // ReportDesigner assignment.
                this.masterDDBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ConvertToMaster) || _reportDesigner.QueryActionEnabled(DesignerAction.SetMasterReport);
                if (masterDDBtn.Enabled)
                {
                    _masterPopUpPanel?.EnableButtons();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Combines the caller's allowance with the action's own enabled state and uses the result
        /// for both Enabled and Visible, so a disallowed header or footer button disappears. Active
        /// is updated only while the button is shown and keeps its previous value otherwise.
        /// </summary>
        private void InitializeFooterHeaderButtons(bool enabled, DesignerAction do_action, HoverButton addBtn)
        {
            enabled &= _reportDesigner.QueryActionEnabled(do_action);
            addBtn.Enabled = enabled;
            addBtn.Visible = enabled;
            if (enabled) addBtn.Active = _reportDesigner.QueryActionChecked(do_action);
        }

        /// <summary>
        /// These four queries are not wrapped in a try, so an exception here stops the rest of the
        /// calling handler.
        /// </summary>
        private void FormatButtonsEnabling()
        {
            this.bringToFrontBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatBringToFront);
            this.sendToBackBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatSendToBack);
            this.alignToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatAlignToGrid);
            this.sizeToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatSizeToGrid);
        }

        /// <summary>
        /// The bullets action doubles as the test for whether rich text formatting is available.
        /// When it is disabled while the rich text panel is showing, the ribbon switches to the
        /// home panel and hides the report, rich text and alignment panels.
        /// </summary>
        private void RTBButtonsEnabling()
        {
            this.bulletsBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFBullets);
            this.increaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFIndent);
            this.decreaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFOutdent);
            if (!bulletsBtn.Enabled && RichTextBoxPanel.Visible)
            {
                HomePanel.Visible = true;
                this.ReportPanel.Visible = false;
                this.RichTextBoxPanel.Visible = false;
                this.ControlsAlignmentPanel.Visible = false;
            }
        }

        /// <summary>
        /// Recomputes all five layout drop-downs built by CreateControlsAlignmentDropDowns.
        /// </summary>
        private void AlignmentPanelControlsEnabling()
        {
            DropDownButtonEnabling(horizontalAlignmentDDBtn);
            DropDownButtonEnabling(verticalAlignmentDDBtn);
            DropDownButtonEnabling(correlateSizeDDBtn);
            DropDownButtonEnabling(horizontalSpacingDDBtn);
            DropDownButtonEnabling(verticalSpacingDDBtn);
        }

        /// <summary>
        /// A drop-down starts disabled and becomes enabled if any of its inner buttons is. For
        /// example, if only FormatAlignLeft is enabled in the horizontal group, that button and the
        /// drop-down are enabled while the other two buttons are not. A button whose Tag does not
        /// parse as a DesignerAction keeps its current Enabled value, which still counts.
        /// </summary>
        private void DropDownButtonEnabling(DropDownButton ddb)
        {
            ddb.Enabled = false;
            if (ddb.PopUpPanel is DropDownPanel ddp)
            {
                foreach (Button btn in ddp.InnerPanel.Controls.OfType<Button>())
                {
                    if (Enum.TryParse(btn.Tag.ToString(), out DesignerAction action))
                    {
                        btn.Enabled = _reportDesigner.QueryActionEnabled(action);
                    }
                    ddb.Enabled |= btn.Enabled;
                }
            }
        }

        /// <summary>
        /// Lets outside code rerun the full refresh that a selection change triggers.
        /// </summary>
        internal void RefreshRibbon()
        {
            this.OnDesignerSelectionChanged();
        }

        /// <summary>
        /// Full refresh, used on selection change and on the first designer assignment. It covers
        /// the edit, common, format, font, alignment and color buttons, then the three combo
        /// selections. It does not touch the rich text buttons, the layout drop-downs or the style
        /// list contents; StatusChanged covers those.
        /// </summary>
        private void OnDesignerSelectionChanged()
        {
            this.CopyCutPasteBtnsEnabling();
            this.CommonBtnsEnabling();
            this.FormatButtonsEnabling();
            this.FontBtnsEnabling();
            this.AlignmentBtnsEnabling();
            this.ColorBtnsEnabling();
            this.SyncFontNameComboBox();
            this.SyncFontSizeComboBox();
            this.SyncStyleNameComboBox();
        }

        /// <summary>
        /// Status changes refresh the edit and font buttons, the rich text tab, the layout
        /// drop-downs and the style list contents, but not the combo selections.
        /// </summary>
        private void OnStatusChanged(object sender, EventArgs e)
        {
            this.CopyCutPasteBtnsEnabling();
            this.FontBtnsEnabling();
            this.RTBButtonsEnabling();
            this.AlignmentPanelControlsEnabling();
            this.FillStylesNameComboBox();
        }

        /// <summary>
        /// Report changes refresh the common, format and alignment buttons and re-sync the three
        /// combo selections, but not the edit or color buttons.
        /// </summary>
        private void OnReportChanged(object sender, EventArgs e)
        {
            this.CommonBtnsEnabling();
            this.FormatButtonsEnabling();
            this.AlignmentBtnsEnabling();
            this.SyncFontNameComboBox();
            this.SyncFontSizeComboBox();
            this.SyncStyleNameComboBox();
        }

        /// <summary>
        /// Only ReportClear is handled. It rebuilds every combo list, since the size text form
        /// depends on ReportType, which InitComboBoxes reads again.
        /// </summary>
        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type == LayoutChangeType.ReportClear)
            {
                this.InitComboBoxes();
            }

        }

        private void cutBtn_Click(object sender, EventArgs e)
        {
            // Edit state is refreshed right after the action, so the paste button reflects the new
            // clipboard contents.
            this._reportDesigner.ExecuteAction(DesignerAction.EditCut);
            this.CopyCutPasteBtnsEnabling();
        }

        private void copyBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.EditCopy);
            this.CopyCutPasteBtnsEnabling();
        }

        private void pasteBtn_Click(object sender, EventArgs e)
        {
            // Paste runs only if the designer still reports it as enabled at click time; otherwise
            // the click does nothing.
            if (this._reportDesigner.QueryActionEnabled(DesignerAction.EditPaste))
            {
                this._reportDesigner.ExecuteAction(DesignerAction.EditPaste);
            }
        }

        private void deleteBtn_Click(object sender, EventArgs e)
        {
            // Unlike cut and copy, delete does not refresh any button state here.
            this._reportDesigner.ExecuteAction(DesignerAction.EditDelete);
        }

        /// <summary>
        /// This and the following formatting handlers each pass one click to the designer as a
        /// single action with no value. None of them updates its button's Active state itself.
        /// </summary>
        private void boldBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatFontBold);
        }

        private void italicBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatFontItalic);
        }

        private void underlineBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatFontUnderline);
        }

        private void leftAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignLeft);
        }

        private void centerAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignCenter);
        }

        private void rightAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignRight);
        }

        private void justifyAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignJustify);
        }

        private void topAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignTop);
        }

        private void middleAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignMiddle);
        }

        private void bottomAlignBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignBottom);
        }

        private void addHeaderBtn_Click(object sender, EventArgs e)
        {
            // Sends PageHeader whatever the button's current Active state is; the footer handler
            // below does the same with PageFooter.
            this._reportDesigner.ExecuteAction(DesignerAction.PageHeader);
        }

        private void convertToMultiSectionBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ConvertToMultiSection);
        }

        private void addFooterBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.PageFooter);
        }

        private void fontSizeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The selected item's text, such as "10pt" for RDL or "10" for RPX, is passed as the
            // action value.
            this._reportDesigner.ExecuteAction(DesignerAction.FormatFontSize, this.fontSizeComboBox.SelectedItem.ToString());
        }

        private void styleNameComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Passes the chosen style sheet name as text, in the form GetStyleNames supplied it.
            this._reportDesigner.ExecuteAction(DesignerAction.FormatStyle, this.styleNameComboBox.SelectedItem.ToString());
        }

        private void OnFontSelected(object sender, EventArgs e)
        {
            // Passes the chosen font family name as text, as it was listed by
            // InitFontFamilyComboBox.
            this._reportDesigner.ExecuteAction(DesignerAction.FormatFontName, this.fontComboBox.SelectedItem.ToString());
        }

        /// <summary>
        /// These open-window handlers each send one report-level action. CommonBtnsEnabling decides
        /// whether their buttons are enabled or shown.
        /// </summary>
        private void OpenReportParametersWindow(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ReportParams);
        }

        private void OpenReportSlicersWindow(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ReportSlicers);
        }

        private void OpenReportPartsWindow(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ReportParts);
        }

        private void OpenEmdeddedImagesCollection(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ReportImages);
        }

        private void OpenReportPropertiesWindow(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.ReportProperties);
        }

        private void OpenStylesheetEditor(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.StyleSheetEditor);
        }

        /// <summary>
        /// The arrange and grid handlers below are enabled by FormatButtonsEnabling.
        /// </summary>
        private void bringToFrontBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatBringToFront);
        }

        private void sendToBackBtn_Click(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatSendToBack);
        }

        private void SizeItemToGrid(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatSizeToGrid);
        }

        private void AlignItemToGrid(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatAlignToGrid);
        }

        /// <summary>
        /// The rich text handlers below are enabled by RTBButtonsEnabling, which also uses the
        /// bullets state to decide whether the rich text tab stays visible.
        /// </summary>
        private void DecreaseIndentRTB(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatRTFOutdent);
        }

        private void IncreaseIndentRTB(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatRTFIndent);
        }

        private void InsertBulletsToRTB(object sender, EventArgs e)
        {
            this._reportDesigner.ExecuteAction(DesignerAction.FormatRTFBullets);
        }

        private partial class DropDownPanel : PopUpPanel
        {
            /// <summary>
            /// Without an explicit size, each button defaults to 100 by 40.
            /// </summary>
            public DropDownPanel(DropDownButton ddButton) : this(ddButton, new Size(100, 40))
            { }
            public DropDownPanel(DropDownButton ddButton, Size size)
            {
                // Stores the button size and the owning drop-down for later use. The outer panel
                // is two pixels wider than the button width and the inner panel sits at (1,1), so
                // the outer color shows as a one-pixel frame. With a width of 150, the outer panel
                // is 152 wide and the inner one 150.
                this._buttonSize = size;
                this._ddButton = ddButton;
                this.BackColor = Color.FromArgb(224, 224, 224);
                this.Size = new Size(_buttonSize.Width + 2, 12);
                this.InnerPanel = new Panel();
                this.InnerPanel.Location = new Point(1, 1);
                this.InnerPanel.Size = new Size(_buttonSize.Width, 10);
                this.InnerPanel.BackColor = Color.FromArgb(241, 241, 241);
                // The inner panel is anchored on all four sides, so it grows and shrinks with the
                // outer panel, which starts only 12 pixels tall.
                this.InnerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.Controls.Add(this.InnerPanel);
            }
        }

        /// <summary>
        /// When called from Dispose(), this disposes the designer-generated components container,
        /// then lets the base control dispose itself.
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
    }
}
