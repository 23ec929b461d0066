/*
 * Builds the smart-panel page for a chart plot's general settings: a template type selector, a
 * sub-type drop-down, and name and tooltip editors bound to the selected plot. Picking a template
 * raises PlotTemplateChanged, applies that template through the designer, and then shows or hides
 * the sub-type list and resets its selection. Picking a sub-type appends its key to the selector's
 * template name and applies the result if it parses as a template. _currentTemplateType holds the
 * last applied template, so the labels-page callback runs only when label support changes. The
 * panel height is fitted once, on the first paint.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartPlotGeneralPage : ChartPageBase
  {
    private ControlGroupHeadingLabel _chartTypeEditorLabel;
    private ControlGroupHeadingLabel _chartCommonLabel;
    private TypedValueEditor _plotName;
    private TypedValueEditor _plotTooltip;
    private TemplateTypeSelector _templateTypeSelector;
    private LabelEx _subTypesLabel;
    private ComboBox _subTypes;
    private readonly Action<DvChartTemplateType> _updateLabelsPageVisibility;
    private DvChartTemplateType _currentTemplateType;
    private Panel _templateTypesLayout;
    private Panel _layout;

    public event EventHandler<TemplateChangedEventArgs> PlotTemplateChanged;

    private readonly SubType _plainSubType = new SubType() { Key = "Plain", DisplayValue = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotClusterSubtypeMember };
    private readonly SubType _stackedSubType = new SubType() { Key = "Stacked", DisplayValue = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotStackedSubtypeMember };
    private readonly SubType _percentSubType = new SubType() { Key = "Percent", DisplayValue = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotPercentSubtypeMember };

    public ChartPlotGeneralPage(DvChartDesigner chartDesigner, Action<DvChartTemplateType> updateLabelsPageVisibility)
      : base(chartDesigner, false, "PlotGeneral_Panel") {
      // The current template is resolved before InitializeComponent because both the selector and
      // the sub-type list are built from it.
      _currentTemplateType = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
      _updateLabelsPageVisibility = updateLabelsPageVisibility;
      InitializeComponent();
    }

    private void InitializeComponent() {
      _chartTypeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) {
        Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotTypeGroupLabel,
        Dock = DockStyle.Top,
      };
      _chartCommonLabel = new ControlGroupHeadingLabel(ServiceProvider) {
        Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.CommonGroupLabel,
        Dock = DockStyle.Top,
      };
      _plotName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotNameLabel, ChartDesigner.SelectedPlot, "Name") {
        Dock = DockStyle.Top,
      };
      _plotTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TooltipTemplateLabel, ChartDesigner.SelectedPlot, "Template") {
        Dock = DockStyle.Top,
      };
      _templateTypeSelector = new TemplateTypeSelector(ServiceProvider, _currentTemplateType) { Dock = DockStyle.Top };
      _templateTypeSelector.TabStop = false;
      _templateTypeSelector.ChartPlotTemplateChanged += OnChartPlotTemplateChanged;
      _subTypesLabel = new LabelEx(ServiceProvider, null) {
        Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PlotBreakDownLabel,
        TextAlign = ContentAlignment.BottomLeft,
        Dock = DockStyle.Bottom,
      };
      Init_subTypeselector(_currentTemplateType);
      _templateTypesLayout = new Panel() {
        Margin = Padding.Empty,
        Padding = Padding.Empty,
        Controls = {
          _templateTypeSelector,
        },
        Dock = DockStyle.Fill,
        AutoScroll = true,
      };
      _layout = new Panel {
        Margin = Padding.Empty,
        Padding = Padding.Empty,
        Dock = DockStyle.Top,
        Width = 500,
        Controls = {
          _templateTypesLayout,
          new Panel {
            Margin = Padding.Empty,
            Padding = Padding.Empty,
            Dock = DockStyle.Top,
            Height = 6,
          },
          _chartTypeEditorLabel,
          _plotTooltip,
          _plotName,
          _chartCommonLabel,
          _subTypesLabel,
          _subTypes,
        },
      };
      using (new SuspendLayoutTransaction(this, true)) {
        Controls.Clear();
        Controls.Add(_layout);
      }
      Resize += (a, b) => UpdateTemplateTypesScroll();
      Paint += OnPaint;
    }

    /// <summary>
    /// Records the page size at which all content fit without clamping; scroll refreshing happens
    /// only at this size.
    /// </summary>
    private Size normalSize = Size.Empty;

    private void UpdateTemplateTypesScroll() {
      if (Size != normalSize || !_templateTypesLayout.VerticalScroll.Visible)
        return;
      // Turning AutoScroll off and back on makes the panel re-evaluate a vertical scrollbar that
      // is still shown at a size where everything fits.
      _templateTypesLayout.AutoScroll = false;
      _templateTypesLayout.AutoScroll = true;
    }

    private void UpdateLayout() {
      // The selector sits inside _templateTypesLayout rather than directly in _layout, so Union
      // adds its height to the children's heights, plus 2. For example, a total of 400 with a
      // client height of 300 is clamped to 300; a total of 250 is kept and the current size is
      // saved as normalSize.
      var sumHeight = _layout.Controls.Cast<Control>()
        .Union(new[] { _templateTypeSelector }).Sum(a => a.Size.Height) + 2;
      if (sumHeight > ClientSize.Height) {
        sumHeight = ClientSize.Height;
      } else {
        normalSize = Size;
      }
      _layout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      _layout.Height = sumHeight;
      _layout.Width = ClientSize.Width;
    }

    private void OnPaint(object sender, PaintEventArgs e) {
      // Unsubscribing means the fitting runs only on the first paint, once the child controls have
      // real heights.
      Paint -= OnPaint;
      UpdateLayout();
      UpdateTemplateTypesScroll();
    }

    private void Init_subTypeselector(DvChartTemplateType templateType) {
      _subTypes = new ComboBox();
      _subTypes.DropDownStyle = ComboBoxStyle.DropDownList;
      _subTypes.ValueMember = "Key";
      _subTypes.DisplayMember = "DisplayValue";
      _subTypes.Dock = DockStyle.Bottom;
      Init_SubTypeItems(templateType);
      if (TemplateManager.HasSubTypes(templateType)) {
        //Gets distinguished by text so even if it's none of the lists it gets set to "Plain"
        if (templateType.ToString().Contains(_stackedSubType.Key)) {
          // For example, PieStacked selects Stacked, while Pie contains neither key and falls
          // through to Plain.
          _subTypes.SelectedItem = _stackedSubType;
        } else if (templateType.ToString().Contains(_percentSubType.Key)) {
          _subTypes.SelectedItem = _percentSubType;
        } else {
          _subTypes.SelectedItem = _plainSubType;
        }
      } else {
        Hide_subTypes();
      }
      // The handler is attached after the initial selection, so setting SelectedItem above does
      // not call SetTemplate.
      _subTypes.SelectedValueChanged += OnSelectedValueChanged;
    }

    private void Init_SubTypeItems(DvChartTemplateType templateType) {
      if (_subTypes != null) {
        // The pie, doughnut, pyramid and funnel families get no Percent option; every other
        // template gets all three.
        if (templateType == DvChartTemplateType.Pie ||
            templateType == DvChartTemplateType.PieStacked ||
            templateType == DvChartTemplateType.Doughnut ||
            templateType == DvChartTemplateType.DoughnutStacked ||
            templateType == DvChartTemplateType.Pyramid ||
            templateType == DvChartTemplateType.PyramidStacked ||
            templateType == DvChartTemplateType.Funnel ||
            templateType == DvChartTemplateType.FunnelStacked) {
          _subTypes.Items.Add(_plainSubType);
          _subTypes.Items.Add(_stackedSubType);
        } else {
          _subTypes.Items.Add(_plainSubType);
          _subTypes.Items.Add(_stackedSubType);
          _subTypes.Items.Add(_percentSubType);
        }
      }
    }

    private void OnSelectedValueChanged(object sender, EventArgs e) {
      // Removing "Plain" makes the plain choice map to the bare template name, for example Pie
      // plus Stacked gives "PieStacked". If the name is not an enum member, nothing is applied.
      string concatenatedString = _templateTypeSelector.PlotTemplate.ToString() + ((SubType)_subTypes.SelectedItem).Key.ToString().Replace("Plain", "");
      if (Enum.TryParse(concatenatedString, out DvChartTemplateType result)){
          ChartDesigner.SetTemplate(result);
      } 
    }

    private void OnChartPlotTemplateChanged(object sender, EventArgs e) {
      PlotTemplateChanged(this, new TemplateChangedEventArgs(_templateTypeSelector.PlotTemplate));
      ChartDesigner.SetTemplate(_templateTypeSelector.PlotTemplate);
      if (TemplateManager.HasSubTypes(_templateTypeSelector.PlotTemplate)) {
        Init_subTypes();
        // Changing the selection here fires OnSelectedValueChanged, which can apply a combined
        // template, for example Pie with the default Stacked applies PieStacked.
        _subTypes.SelectedItem = GetDefaultSubType(_templateTypeSelector.PlotTemplate);
      } else {
        Hide_subTypes();
      }

      // This comparison must run before _currentTemplateType is overwritten, so the callback fires
      // only when label support flips between the old and new template.
      if (DvChartSmartPanelBuilder.IsLabelsSupported(_currentTemplateType) != DvChartSmartPanelBuilder.IsLabelsSupported(_templateTypeSelector.PlotTemplate))
        _updateLabelsPageVisibility(_templateTypeSelector.PlotTemplate);
      _currentTemplateType = _templateTypeSelector.PlotTemplate;
    }

    private void Init_subTypes() {
      using (SuspendLayoutTransaction.Create(this)) {
        // The items are rebuilt because the Percent option depends on the newly chosen template.
        _subTypes.Items.Clear();
        Init_SubTypeItems(_templateTypeSelector.PlotTemplate);
        _subTypesLabel.Visible = true;
        _subTypes.Visible = true;
      }


    }

    private void Hide_subTypes() {
      using (SuspendLayoutTransaction.Create(this)) {
        _subTypesLabel.Visible = false;
        _subTypes.Visible = false;
      }
    }

    /// <summary>
    /// Only the four base pie-like templates default to Stacked; all other templates default to
    /// Plain.
    /// </summary>
    private SubType GetDefaultSubType(DvChartTemplateType templateType) {
      if (templateType == DvChartTemplateType.Doughnut ||
          templateType == DvChartTemplateType.Funnel ||
          templateType == DvChartTemplateType.Pie ||
          templateType == DvChartTemplateType.Pyramid) {
        return _stackedSubType;
      } else {
        return _plainSubType;
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotGeneralContext;
  }

  /// <summary>
  /// Holds one drop-down entry: Key is matched against and appended to template names, and
  /// DisplayValue is the text shown, through the combo's ValueMember and DisplayMember.
  /// </summary>
  internal class SubType {
    public string Key {
      get;
      set;
    }
    public string DisplayValue {
      get;
      set;
    }
  }
}
