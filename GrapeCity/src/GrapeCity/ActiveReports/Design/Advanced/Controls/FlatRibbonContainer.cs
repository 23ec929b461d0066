/*
 * Keeps a ribbon-style toolbar in step with a report designer and turns button, combo box and
 * drop-down clicks into designer actions. Assigning ReportDesigner subscribes to the designer's
 * selection, report, layout and status events, fills the font, size and style lists and attaches
 * the master-report pop-up. After that, each event handler asks the designer which actions are
 * enabled, checked or visible and copies the answers onto the controls. The constructor wires the
 * scrollbars, color pickers, plot template picker and alignment drop-downs before any designer
 * exists, so their lambdas read the designer only when clicked or opened. Most refresh steps
 * swallow exceptions, which leaves a control in its previous state when a query fails.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls {
    using ReportDesignHelpers2 = GrapeCity.ActiveReports.Advanced.Win.Internal.ReportDesignHelpers;
    using MasterReportPopUpPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.MasterReportPopUpPanel;
  internal partial class FlatRibbonContainer : UserControl {
    /// <summary>
    /// Both color pop-ups are created once in the constructor and reused for every opening, so each
    /// keeps the last color it showed or was given.
    /// </summary>
    private ColorEditorPopUpPanel _foreColorPanel;
    private ColorEditorPopUpPanel _backColorPanel;
    /// <summary>
    /// Stays null until ReportDesigner is first assigned a non-null value, which is why
    /// CommonBtnsEnabling reaches it through the null-conditional operator.
    /// </summary>
    private MasterReportPopUpPanel _masterPopUpPanel;
    private PlotTemplatesPopUpPanel _plotTemplatesPopUpPanel;
    private Designer _reportDesigner;
    /// <summary>
    /// A null value is stored and returns at once, so nothing below runs. A non-null value
    /// subscribes four handlers, runs a full refresh, fills the combo box lists, builds a new
    /// master pop-up bound to this designer and then raises DesignerChanged.
    /// </summary>
    public Designer ReportDesigner {
      get { return _reportDesigner; }
      set {
        _reportDesigner = value;
        if (_reportDesigner == null) {
          return;
        }
        _reportDesigner.SelectionChanged += OnDesignerSelectionChanged;
        _reportDesigner.ReportChanged += OnReportChanged;
        _reportDesigner.LayoutChanged += OnLayoutChanged;
        _reportDesigner.StatusChanged += OnStatusChanged;
        OnDesignerSelectionChanged();
        InitComboBoxes();

        _masterPopUpPanel = new MasterReportPopUpPanel(_reportDesigner);
        this.masterDDBtn.PopUpPanel = _masterPopUpPanel;
        // Closes the master drop-down after any click inside its pop-up.
        _masterPopUpPanel.ClickAction += () => { this.masterDDBtn.HidePopUp(); };
        // Raised only for non-null assignments, and only after all wiring above is done, so
        // subscribers see a fully connected ribbon.
        DesignerChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raised from the ReportDesigner setter each time a non-null designer is assigned.
    /// </summary>
    public event EventHandler DesignerChanged;

    public FilePanel FilePane { get; set; }

    /// <summary>
    /// The panel getters below hand the ribbon's tab panels to the host, which toggles their
    /// Visible flags; RTBButtonsEnabling toggles some of them as well.
    /// </summary>
    public System.Windows.Forms.Panel HomePanel { get { return this.homePanel; } }

    public System.Windows.Forms.Panel ReportPanel { get { return this.reportPanel; } }

    public System.Windows.Forms.Panel RichTextBoxPanel { get { return this.rtbPanel; } }

    public System.Windows.Forms.Panel ControlsAlignmentPanel { get { return this.layoutPanel; } }
    public System.Windows.Forms.Panel ChartPanel { get { return this.chartPanel; } }

    /// <summary>
    /// The style names last loaded into styleNameComboBox, in order; FillStylesNameComboBox
    /// compares against it to skip reloading an unchanged list.
    /// </summary>
    private List<string> _styleNames = new List<string>();


    /// <summary>
    /// Wiring order matters: InitializeComponent must create the controls first, and the pop-up
    /// lambdas set up here only read _reportDesigner later, when the user acts.
    /// </summary>
    public FlatRibbonContainer() {
      InitializeComponent();
      
      // Each custom horizontal scrollbar is bound to the panel whose content it scrolls: the home
      // strip, the layout alignment strip and the report strip.
      scrollbar.SetScrolledControl(scrollablePanel);
      layoutPanelScrollbar.SetScrolledControl(alignmentPanel);
      reportPanelScrollbar.SetScrolledControl(reportInnerPanel);
      
      InitBtns();
      // InitTooltips reaches into each combo box for its first Button child, so the combo boxes
      // must already exist and contain one.
      InitTooltips();

      _foreColorPanel = new ColorEditorPopUpPanel();
      foreColorBtn.PopUpPanel = _foreColorPanel;
      // Picking a color applies it to the selection through FormatForeColor, then closes the
      // drop-down and the editor; it relies on ReportDesigner having been set by then.
      _foreColorPanel.ClickAction += () => {
        _reportDesigner.ExecuteAction(DesignerAction.FormatForeColor, _foreColorPanel.Color);
        foreColorBtn.HidePopUp();
        _foreColorPanel.CloseEditor();
      };

      // Before the pop-up opens, the picker is seeded with the selection's current fore color;
      // when the designer returns null, the previously shown color is kept.
      foreColorBtn.BeforeShowAction += () => {
        var foreColor = ReportDesignHelpers2.QueryActionValue(_reportDesigner, DesignerAction.FormatForeColor);
        if (foreColor != null) {
          _foreColorPanel.Color = (System.Drawing.Color)foreColor;
        }
        _foreColorPanel.ShowEditor();
      };


      _backColorPanel = new ColorEditorPopUpPanel();
      backColorBtn.PopUpPanel = _backColorPanel;
      // Mirrors the fore color wiring, but applies FormatBackColor.
      _backColorPanel.ClickAction += () => {
        _reportDesigner.ExecuteAction(DesignerAction.FormatBackColor, _backColorPanel.Color);
        backColorBtn.HidePopUp();
        _backColorPanel.CloseEditor();
      };
      backColorBtn.BeforeShowAction += () => {
        var backColor = ReportDesignHelpers2.QueryActionValue(_reportDesigner, DesignerAction.FormatBackColor);
        if (backColor != null) {
          _backColorPanel.Color = (System.Drawing.Color)backColor;
        }
        _backColorPanel.ShowEditor();
      };

      // The callback receives the picked template type, closes the drop-down first and then
      // applies the template to the current selection.
      _plotTemplatesPopUpPanel = new PlotTemplatesPopUpPanel(a => {
        plotTemplateDDBtn.HidePopUp();
        ApplyPlotTemplate(a);
      });
      // The template pop-up gets a fixed height of 554 pixels; the other pop-ups size themselves.
      _plotTemplatesPopUpPanel.Height = 554;
      plotTemplateDDBtn.PopUpPanel = _plotTemplatesPopUpPanel;

      // Runs last, once the drop-down buttons exist, since each panel it builds is bound to its
      // button.
      CreateControlsAlignmentDropDowns();
    }

    /// <summary>
    /// Applies a chart template to every selected chart. Each selected component is mapped to a
    /// DvChartDesigner, either directly or, for a plot, axis, plot area or header/footer designer,
    /// through its parent chart. The chart is then updated inside one ComponentUpdate scope. The
    /// method returns quietly when the host or the selection service is missing.
    /// </summary>
    private void ApplyPlotTemplate(DvChartTemplateType a) {
      // The report is cast to IComponent and its Site is read directly, so the report must be
      // sited here.
      var idesign = ((IComponent)ReportDesigner.Report).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
      var selService = idesign?.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
      if (selService == null)
        return;

      foreach (object o in selService.GetSelectedComponents()) {
        var designer = idesign.GetDesigner((IComponent)o) as DvChartDesigner;

        if (designer == null) {
          GrapeCity.ActiveReports.PageReportModel.DV.Chart chart = null;

          // Sub-element designers are not chart designers themselves; their Parent, when it is a
          // Chart, leads to the chart's designer.
          if (o is PlotDesigner plotDesigner) {
            chart = plotDesigner.Parent as GrapeCity.ActiveReports.PageReportModel.DV.Chart;
          } else if (o is AxisDesigner axisDesigner) {
            chart = axisDesigner.Parent as GrapeCity.ActiveReports.PageReportModel.DV.Chart;
          } else if (o is PlotAreaDesigner plotAreaDesigner) {
            chart = plotAreaDesigner.Parent as GrapeCity.ActiveReports.PageReportModel.DV.Chart;
          } else if (o is HeaderFooterDesigner headerFooterDesigner) {
            chart = headerFooterDesigner.Parent as GrapeCity.ActiveReports.PageReportModel.DV.Chart;
          }

          if (chart != null) {
            designer = idesign.GetDesigner(chart) as DvChartDesigner;
            // When a parent chart is found but has no DvChartDesigner, the whole loop stops and
            // later selected items are left untouched. An item with no chart at all is only
            // skipped, by the continue below.
            if (designer == null) return;
          }
        }

        if (designer == null)
          continue;

        // Both changes happen inside one ComponentUpdate scope, which the using block disposes
        // even if SetTemplate throws.
        using (new ComponentUpdate(designer.ReportItem)) {
          // The chart type selector is switched off, if it is on, before the template is set.
          if (designer.ShowChartTypeSelector) {
            designer.ShowChartTypeSelector = false;
          }
          designer.SetTemplate(a);
        }
      }
    }

    /// <summary>
    /// Builds the five layout drop-downs, one DropDownPanel per button. The size given is the size
    /// of each item. A panel's height grows with its items: the first item gives 40 + 2 = 42, and
    /// each further item adds 40. So the three-item alignment panels end at 122 and the four-item
    /// spacing panels at 162.
    /// </summary>
    private void CreateControlsAlignmentDropDowns() {
      // Bitmaps are read from this class's resource file by key; the cast to Bitmap throws if a
      // key holds any other type.
      var resources = new ComponentResourceManager(typeof(FlatRibbonContainer));

      var ddPanel = new DropDownPanel(horizontalAlignmentDDBtn, new Size(150, 40));
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignRights"), DesignerAction.FormatAlignRight);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignCenters"), DesignerAction.FormatAlignCenter);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignLefts"), DesignerAction.FormatAlignLeft);
      this.horizontalAlignmentDDBtn.PopUpPanel = ddPanel;

      ddPanel = new DropDownPanel(verticalAlignmentDDBtn, new Size(150, 40));
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignBottoms"), DesignerAction.FormatAlignBottom);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignMiddles"), DesignerAction.FormatAlignMiddle);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("AlignTops"), DesignerAction.FormatAlignTop);
      this.verticalAlignmentDDBtn.PopUpPanel = ddPanel;

      ddPanel = new DropDownPanel(correlateSizeDDBtn, new Size(150, 40));
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("MakeSameSize"), DesignerAction.FormatSizeBoth);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("MakeSameHeight"), DesignerAction.FormatSizeSameHeight);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("MakeSameWidth"), DesignerAction.FormatSizeSameWidth);
      this.correlateSizeDDBtn.PopUpPanel = ddPanel;

      ddPanel = new DropDownPanel(horizontalSpacingDDBtn, new Size(210, 40));
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("RemoveHorizontalSpacing"), DesignerAction.FormatSpaceRemoveHorizontal);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("DecreaseHorizontalSpacing"), DesignerAction.FormatSpaceDecreaseHorizontal);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("IncreaseHorizontalSpacing"), DesignerAction.FormatSpaceIncreaseHorizontal);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("MakeHorizontalSpacingEqual"), DesignerAction.FormatSpaceEquallyHorizontal);
      this.horizontalSpacingDDBtn.PopUpPanel = ddPanel;

      ddPanel = new DropDownPanel(verticalSpacingDDBtn, new Size(200, 40));
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("RemoveVerticalSpacing"), DesignerAction.FormatSpaceRemoveVertical);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("DecreaseVerticalSpacing"), DesignerAction.FormatSpaceDecreaseVertical);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("IncreaseVerticalSpacing"), DesignerAction.FormatSpaceIncreaseVertical);
      CreateButtonForDropdown(ddPanel, (Bitmap)resources.GetObject("MakeVerticalSpacingEqual"), DesignerAction.FormatSpaceEquallyVertical);
      this.verticalSpacingDDBtn.PopUpPanel = ddPanel;
    }

    /// <summary>
    /// Adds one item whose label is looked up in AdvancedResources under the action's enum name.
    /// The Tag keeps that same name so DropDownButtonEnabling can parse it back into a
    /// DesignerAction. The click runs the action through ReportDesigner and then closes the pop-up.
    /// </summary>
    private void CreateButtonForDropdown(DropDownPanel ddPanel, System.Drawing.Bitmap image, DesignerAction action) {
      var designerAction = action;
      ddPanel.AddButton(image, Resources.AdvancedResources.ResourceManager.GetString(designerAction.ToString()), () => { ReportDesigner.ExecuteAction(designerAction); }).Tag = designerAction.ToString();
    }

    /// <summary>
    /// Sets blockClick on the toolbar buttons that the generated layout code leaves unset, and
    /// gives the header and footer buttons their two image and text pairs.
    /// </summary>
    private void InitBtns() {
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
      
      // Active is assigned later, in InitializeFooterHeaderButtons, from whether the designer
      // reports the page header or footer action as checked.
      addFooterBtn.InActiveImage = Resources.AdvancedResources.footer_add;
      addFooterBtn.InActiveText = Resources.AdvancedResources.AddFooterString;
      addFooterBtn.ActiveImage = Resources.AdvancedResources.footer_remove;
      addFooterBtn.ActiveText = Resources.AdvancedResources.RemoveFooterString;
      addFooterBtn.ToolTip = toolTip;
      addFooterBtn.blockClick = true;
      
      addHeaderBtn.InActiveImage = Resources.AdvancedResources.header_add;
      addHeaderBtn.InActiveText = Resources.AdvancedResources.AddHeaderString;
      addHeaderBtn.ActiveImage = Resources.AdvancedResources.header_remove;
      addHeaderBtn.ActiveText = Resources.AdvancedResources.RemoveHeaderString;
      addHeaderBtn.ToolTip = toolTip;
      addHeaderBtn.blockClick = true;
    }

    /// <summary>
    /// Requires _reportDesigner to be non-null. Both lists are cleared and refilled; the font size
    /// format depends on the report type.
    /// </summary>
    private void InitComboBoxes() {
      fontComboBox.Items.Clear();
      fontSizeComboBox.Items.Clear();

      // Section reports list bare numbers and other report types add a "pt" suffix, so a size of
      // 10 shows as "10" or "10pt". SyncFontSizeComboBox builds its lookup text the same way and
      // must stay in step.
      if (_reportDesigner.ReportType == DesignerReportType.Section) {
        FillRpxFontSizes();
      } else {
        FillRdlFontSizes();
      }
      // InitFontFamilyComboBox clears the font list again itself, so it can also be called on its
      // own.
      InitFontFamilyComboBox();
      FillStylesNameComboBox();
    }

    private void InitTooltips() {
      toolTip.SetToolTip(copyBtn, Resources.AdvancedResources.Copy);
      toolTip.SetToolTip(pasteBtn, Resources.AdvancedResources.Paste);
      toolTip.SetToolTip(cutBtn, Resources.AdvancedResources.Cut);
      toolTip.SetToolTip(deleteBtn, Resources.AdvancedResources.Delete);
      // First throws if a combo box holds no Button child.
      toolTip.SetToolTip(fontComboBox.Controls.OfType<Button>().First(), Resources.AdvancedResources.FontFamily);
      toolTip.SetToolTip(fontSizeComboBox.Controls.OfType<Button>().First(), Resources.AdvancedResources.FontSize);
      toolTip.SetToolTip(styleNameComboBox.Controls.OfType<Button>().First(), Resources.AdvancedResources.StyleNames);
      toolTip.SetToolTip(boldBtn, Resources.AdvancedResources.Bold);
      toolTip.SetToolTip(italicBtn, Resources.AdvancedResources.Italic);
      toolTip.SetToolTip(underlineBtn, Resources.AdvancedResources.Underline);
      toolTip.SetToolTip(topAlignBtn, Resources.AdvancedResources.AlignTop);
      toolTip.SetToolTip(middleAlignBtn, Resources.AdvancedResources.AlignMiddle);
      toolTip.SetToolTip(bottomAlignBtn, Resources.AdvancedResources.AlignBottom);
      toolTip.SetToolTip(leftAlignBtn, Resources.AdvancedResources.AlignLeft);
      toolTip.SetToolTip(rightAlignBtn, Resources.AdvancedResources.AlignRight);
      toolTip.SetToolTip(centerAlignBtn, Resources.AdvancedResources.AlignCenter);
      toolTip.SetToolTip(justifyAlignBtn, Resources.AdvancedResources.AlignJustify);
      toolTip.SetToolTip(foreColorBtn, Resources.AdvancedResources.ForeColor);
      toolTip.SetToolTip(backColorBtn, Resources.AdvancedResources.BackColor);
    }

    /// <summary>
    /// Returns the names of all installed font families.
    /// </summary>
    private IList<string> GetFontFamilies() {
      return FontFamily.Families.Select(a => a.Name).ToList();
    }

    private void FillRpxFontSizes() {
      foreach (var item in ReportDesignHelpers2.GetAvailableFontSizes())
        fontSizeComboBox.Items.Add(item.ToString());
    }

    private void FillRdlFontSizes() {
      foreach (var item in ReportDesignHelpers2.GetAvailableFontSizes())
        fontSizeComboBox.Items.Add(item.ToString() + "pt");
    }

    private void InitFontFamilyComboBox() {
      fontComboBox.Items.Clear();
      foreach (var font in ReportDesignHelpers2.GetAvailableFontNames())
        fontComboBox.Items.Add(font.ToString());
    }

    /// <summary>
    /// IndexOf returns -1 when the reported font name is not in the list, which clears the
    /// selection in the same way as a null value. Any exception leaves the selection as it was.
    /// </summary>
    private void SyncFontNameComboBox() {
      try {
        var fontName = ReportDesignHelpers2.QueryActionValue(_reportDesigner, DesignerAction.FormatFontName);
        if (fontName != null) {
          fontComboBox.SelectedIndex = fontComboBox.Items.IndexOf(fontName.ToString());
        } else {
          fontComboBox.SelectedIndex = -1;
        }
      } catch (Exception) {
      }
    }

    /// <summary>
    /// The designer's value gets the same suffix as the list entries. For example, 12 in a
    /// non-section report becomes "12pt" before the lookup, while a section report looks up "12".
    /// </summary>
    private void SyncFontSizeComboBox() {
      try {
        var fontSize = ReportDesignHelpers2.QueryActionValue(_reportDesigner, DesignerAction.FormatFontSize);
        if (fontSize != null) {
          var selectedSize = fontSize.ToString();
          if (_reportDesigner.ReportType != DesignerReportType.Section)
            selectedSize += "pt";
          fontSizeComboBox.SelectedIndex = fontSizeComboBox.Items.IndexOf(selectedSize);
        } else {
          fontSizeComboBox.SelectedIndex = -1;
        }
      } catch (Exception) {
      }
    }

    /// <summary>
    /// When no style names are loaded, there is nothing to match, so it returns early.
    /// </summary>
    private void SyncStyleNameComboBox() {
      if (styleNameComboBox.Items.Count == 0)
        return;

      try {
        var styleName = ReportDesignHelpers2.QueryActionValue(_reportDesigner, DesignerAction.FormatStyle);
        // A null style clears the selection only when one exists; otherwise the combo box is just
        // repainted.
        if (styleName != null) {
          styleNameComboBox.SelectedIndex = styleNameComboBox.Items.IndexOf(styleName.ToString());
        } else if (styleNameComboBox.SelectedIndex != -1) {
          styleNameComboBox.SelectedIndex = -1;
        } else {
          styleNameComboBox.Refresh();
        }
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Reloads the style list only when the names differ from _styleNames in content or order.
    /// Status events call this often, and an unchanged list keeps its current selection. A reload
    /// clears the selection and refits the drop-down height.
    /// </summary>
    private void FillStylesNameComboBox() {
      try {
        var names = GetStyleNames();
        if (names.ToList().SequenceEqual(_styleNames))
          return;

        _styleNames = names.ToList();
        styleNameComboBox.Items.Clear();
        styleNameComboBox.SelectedIndex = -1;
        styleNameComboBox.Items.AddRange(names);
        styleNameComboBox.UpdateHeight();
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Style sheet names come from the IVsPackageIntegration service of the report's designer host;
    /// a missing host or service yields an empty array.
    /// </summary>
    private string[] GetStyleNames() {
      var idesign = ((IComponent)_reportDesigner.Report).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
      var pi = idesign?.GetService(typeof(IVsPackageIntegration)) as IVsPackageIntegration;
      return pi?.GetStyleSheets() ?? new string[0];
    }

    private void CopyCutPasteBtnsEnabling() {
      try {
        pasteBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditPaste);
        cutBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditCut);
        copyBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditCopy);
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Active is cleared before the queries, so if one throws, both buttons are left inactive
    /// rather than showing an old state.
    /// </summary>
    private void ColorBtnsEnabling() {
      try {
        foreColorBtn.Active = false;
        backColorBtn.Active = false;
        foreColorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatForeColor);
        backColorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatBackColor);

        foreColorBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatForeColor);
        backColorBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatBackColor);
      } catch (Exception) {
      }
    }

    /// <summary>
    /// The font toggles are reset outside the try block for the same reason: a failing query leaves
    /// them unpressed.
    /// </summary>
    private void FontBtnsEnabling() {
      boldBtn.Active = false;
      italicBtn.Active = false;
      underlineBtn.Active = false;
      try {
        boldBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontBold);
        italicBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontItalic);
        underlineBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontUnderline);
        fontComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontName);
        fontSizeComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatFontSize);

        boldBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontBold);
        italicBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontItalic);
        underlineBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatFontUnderline);
        styleNameComboBox.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatStyle);
      } catch (Exception) {
      }
    }

    private void SyncAlignmentBtns() {
      try {
        topAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignTop);
        middleAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignMiddle);
        bottomAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignBottom);
        leftAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignLeft);
        rightAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignRight);
        centerAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignCenter);
        justifyAlignBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.FormatTextAlignJustify);
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Enabled states are applied first, then SyncAlignmentBtns copies the checked states onto the
    /// same buttons.
    /// </summary>
    private void AlignmentBtnsEnabling() {
      try {
        leftAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignLeft);
        rightAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignRight);
        centerAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignCenter);
        justifyAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignJustify);
        topAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignTop);
        middleAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignMiddle);
        bottomAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatTextAlignBottom);

        SyncAlignmentBtns();
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Refreshes the report-level buttons. Enabled and Visible come from the designer's action
    /// queries, and the header and footer buttons are further limited to reports that are neither
    /// dashboards nor inside master content.
    /// </summary>
    private void CommonBtnsEnabling() {
      try {
        deleteBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.EditDelete);

        var serviceContainer = _reportDesigner.DesignerHost.GetService(typeof(System.ComponentModel.Design.IServiceContainer)) as System.ComponentModel.Design.IServiceContainer;
        var masterContentService = serviceContainer?.GetService(typeof(IMasterContentService)) as IMasterContentService;
        var notInMasterReport = !ReportDesignHelpers.IsDashboardReport(_reportDesigner.Report as PageReport) && !ReportDesignHelpers.IsInMasterReport(masterContentService);
        InitializeFooterHeaderButtons(notInMasterReport, DesignerAction.PageHeader, addHeaderBtn);
        InitializeFooterHeaderButtons(notInMasterReport, DesignerAction.PageFooter, addFooterBtn);

        reportParametersBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportParams);

        // Convert to multi-section is shown only when the action is enabled and multi-section
        // reports are allowed for this designer; otherwise it is disabled and hidden.
        var convertToMultiSectionBtnEnabled = _reportDesigner.QueryActionEnabled(DesignerAction.ConvertToMultiSection) && ReportDesignHelpers.IsMultiSectionReportsAllowed(_reportDesigner);
        convertToMultiSectionBtn.Enabled = convertToMultiSectionBtnEnabled;
        convertToMultiSectionBtn.Visible = convertToMultiSectionBtnEnabled;
        embeddedImagesBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportImages);

        reportPropertiesBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportProperties);

        reportSlicersBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportSlicers);
        reportSlicersBtn.Visible = _reportDesigner.QueryActionVisible(DesignerAction.ReportSlicers);

        reportPartsBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ReportParts);
        reportPartsBtn.Visible = _reportDesigner.QueryActionVisible(DesignerAction.ReportParts);

        stylesheetEditorBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.StyleSheetEditor);
        // The master drop-down serves two actions, so it is enabled when either converting to a
        // master or setting a master report is enabled.
        masterDDBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.ConvertToMaster) || _reportDesigner.QueryActionEnabled(DesignerAction.SetMasterReport);

        if (masterDDBtn.Enabled) {
          _masterPopUpPanel?.EnableButtons();
        }
      } catch (Exception) {
      }
    }

    /// <summary>
    /// The button is hidden as well as disabled when the action is unavailable. Active is refreshed
    /// only while enabled, so a hidden button keeps its last Active value.
    /// </summary>
    private void InitializeFooterHeaderButtons(bool notInMasterReport, DesignerAction action, GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton btn) {
      var enabled = _reportDesigner.QueryActionEnabled(action) && notInMasterReport;
      btn.Enabled = enabled;
      btn.Visible = enabled;
      if (enabled)
        btn.Active = _reportDesigner.QueryActionChecked(action);
    }

    /// <summary>
    /// There is no try block here, so an exception from a query reaches the event that triggered
    /// the refresh.
    /// </summary>
    private void FormatButtonsEnabling() {
      bringToFrontBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatBringToFront);
      sendToBackBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatSendToBack);
      alignToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatAlignToGrid);
      sizeToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatSizeToGrid);
    }

    /// <summary>
    /// When bullets are no longer available while the rich text panel is showing, the ribbon falls
    /// back to the home panel. The report, rich text and layout panels are hidden; the chart panel
    /// is not touched.
    /// </summary>
    private void RTBButtonsEnabling() {
      bulletsBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFBullets);
      increaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFIndent);
      decreaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(DesignerAction.FormatRTFOutdent);
      if (!bulletsBtn.Enabled && RichTextBoxPanel.Visible) {
        HomePanel.Visible = true;
        ReportPanel.Visible = false;
        RichTextBoxPanel.Visible = false;
        ControlsAlignmentPanel.Visible = false;
      }
    }

    /// <summary>
    /// Each layout drop-down is refreshed from the items inside its own pop-up rather than from a
    /// single designer action.
    /// </summary>
    private void AlignmentPanelControlsEnabling() {
      DropDownButtonEnabling(horizontalAlignmentDDBtn);
      DropDownButtonEnabling(verticalAlignmentDDBtn);
      DropDownButtonEnabling(correlateSizeDDBtn);
      DropDownButtonEnabling(horizontalSpacingDDBtn);
      DropDownButtonEnabling(verticalSpacingDDBtn);
    }

    /// <summary>
    /// Enables the drop-down when at least one of its items is enabled. For example, if only Align
    /// Rights is disabled, Align Centers and Align Lefts keep the button enabled. A pop-up that is
    /// not a DropDownPanel leaves the button disabled. Every item must carry a non-null Tag, as
    /// CreateButtonForDropdown sets.
    /// </summary>
    private void DropDownButtonEnabling(Viewer.Win.Controls.DropDownButton ddBtn) {
      ddBtn.Enabled = false;
      var ddPanel = ddBtn.PopUpPanel as DropDownPanel;
      if (ddPanel != null) {
        foreach (var btn in ddPanel.InnerPanel.Controls.OfType<Button>()) {
          if (Enum.TryParse(btn.Tag.ToString(), out DesignerAction action)) {
            btn.Enabled = _reportDesigner.QueryActionEnabled(action);
          }
          ddBtn.Enabled |= btn.Enabled;
        }
      }
    }

    /// <summary>
    /// Lets the host force the same full refresh that a selection change triggers.
    /// </summary>
    internal void RefreshRibbon() {
      OnDesignerSelectionChanged();
    }

    /// <summary>
    /// The full refresh: clipboard, report-level, format, font, alignment and color buttons, then
    /// the three combo box selections. It does not touch the rich text buttons, the layout
    /// drop-downs or the style list contents.
    /// </summary>
    private void OnDesignerSelectionChanged() {
      CopyCutPasteBtnsEnabling();
      CommonBtnsEnabling();
      FormatButtonsEnabling();
      FontBtnsEnabling();
      AlignmentBtnsEnabling();
      ColorBtnsEnabling();
      SyncFontNameComboBox();
      SyncFontSizeComboBox();
      SyncStyleNameComboBox();
    }

    /// <summary>
    /// Status changes refresh clipboard and font state, the rich text and layout controls, and
    /// reload the style names, which FillStylesNameComboBox skips when they are unchanged.
    /// </summary>
    private void OnStatusChanged(object sender, EventArgs e) {
      CopyCutPasteBtnsEnabling();
      FontBtnsEnabling();
      RTBButtonsEnabling();
      AlignmentPanelControlsEnabling();
      FillStylesNameComboBox();
    }

    /// <summary>
    /// Report edits can change the report-level buttons and the current formatting, so those are
    /// refreshed along with the combo box selections.
    /// </summary>
    private void OnReportChanged(object sender, EventArgs e) {
      CommonBtnsEnabling();
      FormatButtonsEnabling();
      AlignmentBtnsEnabling();
      SyncFontNameComboBox();
      SyncFontSizeComboBox();
      SyncStyleNameComboBox();
    }

    /// <summary>
    /// Only a report clear rebuilds the font, size and style lists; other layout changes are
    /// ignored.
    /// </summary>
    private void OnLayoutChanged(object sender, LayoutChangedArgs e) {
      if (e.Type == LayoutChangeType.ReportClear) {
        InitComboBoxes();
      }
    }

    /// <summary>
    /// Cut changes the clipboard, so paste enabling is refreshed at once instead of waiting for the
    /// next designer event.
    /// </summary>
    private void cutBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.EditCut);
      CopyCutPasteBtnsEnabling();
    }

    private void copyBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.EditCopy);
      CopyCutPasteBtnsEnabling();
    }

    /// <summary>
    /// Paste enabling can be out of date by the time of the click, so it is queried again before
    /// executing.
    /// </summary>
    private void pasteBtn_Click(object sender, EventArgs e) {
      if (_reportDesigner.QueryActionEnabled(DesignerAction.EditPaste))
        _reportDesigner.ExecuteAction(DesignerAction.EditPaste);
    }

    private void deleteBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.EditDelete);
    }

    private void boldBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatFontBold);
    }

    private void italicBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatFontItalic);
    }

    private void underlineBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatFontUnderline);
    }

    private void leftAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignLeft);
    }

    private void centerAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignCenter);
    }

    private void rightAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignRight);
    }

    private void justifyAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignJustify);
    }

    private void topAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignTop);
    }

    private void middleAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignMiddle);
    }

    private void bottomAlignBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatTextAlignBottom);
    }

    private void addHeaderBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.PageHeader);
    }

    private void convertToMultiSectionBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ConvertToMultiSection);
    }

    private void addFooterBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.PageFooter);
    }

    /// <summary>
    /// The selected text is passed as is, so sizes in non-section reports reach the designer with
    /// their "pt" suffix, such as "10pt".
    /// </summary>
    private void fontSizeComboBox_SelectionChangeCommitted(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatFontSize, fontSizeComboBox.SelectedItem.ToString());
    }

    /// <summary>
    /// Sends the chosen style sheet name unchanged to FormatStyle.
    /// </summary>
    private void styleNameComboBox_SelectionChangeCommitted(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatStyle, styleNameComboBox.SelectedItem.ToString());
    }
    
    /// <summary>
    /// Sends the chosen font family name to FormatFontName.
    /// </summary>
    private void OnFontSelected(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatFontName, fontComboBox.SelectedItem.ToString());
    }

    /// <summary>
    /// The handlers below each execute one fixed designer action and leave enabling to the next
    /// designer event.
    /// </summary>
    private void OpenReportParametersWindow(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ReportParams);
    }

    private void OpenReportSlicersWindow(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ReportSlicers);
    }

    private void OpenReportPartsWindow(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ReportParts);
    }

    private void OpenEmdeddedImagesCollection(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ReportImages);
    }

    private void OpenReportPropertiesWindow(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.ReportProperties);
    }

    private void OpenStylesheetEditor(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.StyleSheetEditor);
    }

    private void bringToFrontBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatBringToFront);
    }

    private void sendToBackBtn_Click(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatSendToBack);
    }

    private void SizeItemToGrid(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatSizeToGrid);
    }

    private void AlignItemToGrid(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatAlignToGrid);
    }

    private void DecreaseIndentRTB(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatRTFOutdent);
    }

    private void IncreaseIndentRTB(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatRTFIndent);
    }

    private void InsertBulletsToRTB(object sender, EventArgs e) {
      _reportDesigner.ExecuteAction(DesignerAction.FormatRTFBullets);
    }
  }
}
