/*
 * Wraps a map line layer model for the report designer, exposing its line rules, line template and
 * spatial data as categorized properties and building a smart panel wizard over them. The nested
 * LineDesigner wraps one map line and adds or removes a per-line LineTemplate property according
 * to its UseCustomLineTemplate expression, cloning the layer's template the first time a custom
 * one is switched on. LinesCollection builds LineDesigner instances for the layer's MapLines,
 * handing each the layer and the field definitions given to New.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map;

[System.ComponentModel.Editor(typeof(SmartPanelComponentEditor), typeof(System.ComponentModel.ComponentEditor))]
internal sealed class LineLayerDesigner : VectorLayerDesigner
{
  public LineLayerDesigner(PageReportModel.MapLineLayer component, PageReportModel.Map map)
    : base(component, map)
  {
    // Each sub-designer is created before its AddProperty call and registered under Appearance;
    // SpatialData is registered last, under Spatial, through the lazy override below.
    LineRules = new LineRulesDesigner(component.MapLineRules);
    this.AddProperty(x => x.LineRules, Categories.Appearance);
    LineTemplate = new LineTemplateDesigner(component.MapLineTemplate);
    this.AddProperty(t => t.LineTemplate, Categories.Appearance);
    this.AddProperty(x => x.SpatialData, Categories.Spatial);
  }

  [System.ComponentModel.Browsable(false)]
  public new PageReportModel.MapLineLayer Component => (PageReportModel.MapLineLayer)base.Component;

  /// <summary>
  /// The cast relies on SpatialData yielding a LineLayerSpatialDataDesigner, which the override
  /// below creates whenever the field is still empty.
  /// </summary>
  public LineLayerSpatialDataDesigner LineSpatialData => (LineLayerSpatialDataDesigner)SpatialData;

  /// <summary>
  /// Created on first access and cached in _spatialData, so every later read returns the same
  /// designer bound to this layer.
  /// </summary>
  public override SpatialDataDesigner SpatialData => _spatialData ?? (_spatialData = new LineLayerSpatialDataDesigner(this));

  /// <summary>
  /// Most pages bind to LineTemplate, its Style or its Action, while visibility and size rule pages
  /// bind to this layer designer and the color rule page to LineRules.ColorRule; all steps share
  /// one heading.
  /// </summary>
  public override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
  {
    string heading = Resources.MapSmartPanel.LineLayerPanelCaption;
    var generalPage = new SmartPanel.MapLineLayerPages.GeneralPage(Site).Attach(this.LineTemplate);
    var appearancePage = new SmartPanel.MapLineLayerPages.AppearancePage(Site).Attach(this.LineTemplate);
    var fontPage = new SmartPanel.CommonPages.FontPage(Site).Attach(this.LineTemplate.Style);
    var visibilityPage = new SmartPanel.LayerPages.VisibilityPage(Site, this);
    var actionPage = new SmartPanel.CommonPages.NavigationPage(Site).Attach(this.LineTemplate.Action);
    // The data output page is limited to the Auto and element label options.
    var dataOutputPage = new SmartPanel.CommonPages.DataOutputPage(Site, SmartPanel.CommonPages.DataOutputOptions.HasAuto | SmartPanel.CommonPages.DataOutputOptions.HasElementLabel).Attach(this.LineTemplate);
    var wizard = new Services.UI.DesignerActionUI.WizardGroup(null, null, Site);
    // Steps run in the order added here: General, Color rule, Size rule, Visibility, Navigation,
    // Appearance, Font, Data output, not the order the page variables were built.
    wizard.AddStep(generalPage, heading, Resources.MapSmartPanel.StepGeneral, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.General_16);
    wizard.AddStep(new SmartPanel.LayerPages.ColorRulePage(Site).Attach(this.LineRules.ColorRule),
      heading,
      Resources.MapSmartPanel.StepColorRule,
      GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.ColorRule_16);
    // The shared size rule page is given width-specific labels and attached to the whole layer
    // designer rather than to LineRules.
    wizard.AddStep(new SmartPanel.LayerPages.SizeRulePage(
      Site, 
      Resources.MapSmartPanel.LineLayerSizeRuleUseDefaultLabel,
      Resources.MapSmartPanel.LineLayerSizeRuleUseCustomLabel,
      Resources.MapSmartPanel.LineLayerSizeRuleMinimumWidthLabel,
      Resources.MapSmartPanel.LineLayerSizeRuleMaximumWidthLabel).Attach(this),
      heading,
      Resources.MapSmartPanel.StepSizeRule,
      GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.SizeRule_16);
    wizard.AddStep(visibilityPage, heading, Resources.MapSmartPanel.StepVisibility, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.Visibility_16);
    wizard.AddStep(actionPage, heading, Resources.MapSmartPanel.StepNavigation, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.Navigation_16);

    wizard.AddStep(appearancePage, heading, Resources.MapSmartPanel.StepAppearance, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.Appearance_16);
    wizard.AddStep(fontPage, heading, Resources.MapSmartPanel.StepFont, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.Font_16);
    wizard.AddStep(dataOutputPage, heading, Resources.MapSmartPanel.StepDataOutput, GrapeCity.ActiveReports.Design.Resources.MapSmartPanel.DataOutput_16);
    return wizard;
  }

  internal sealed class LineDesigner :
    SpatialElementDesigner,
    IItemDesigner<PageReportModel.MapLine>
  {
    public LineDesigner(LineLayerDesigner layer, PageReportModel.MapLine line, MapFieldDefinitionCollection fieldDefinitions)
      : base(layer, line, fieldDefinitions)
    {
      // The layer model is kept so UpdateCustomLineTemplate can clone the layer's template.
      _layer = layer.Component;
      Component = line;
      this.AddProperty(x => x.Name, System.Array.Empty<Attribute>())
        .SetVisibility(false);
      var propUseLineTemplate = this.AddProperty(x => x.UseCustomLineTemplate, Categories.Appearance);
      // Ties UpdateCustomLineTemplate to this property; the following invalidation runs it once so
      // LineTemplate matches the initial value.
      this.RegisterDependencyProperty(propUseLineTemplate, UpdateCustomLineTemplate);
      InvalidateDependencyProperties();
    }

    [GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(bool))]
    [System.ComponentModel.DefaultValue(typeof(Enterprise.Data.Expressions.ExpressionInfo), "False")]
    public Enterprise.Data.Expressions.ExpressionInfo UseCustomLineTemplate
    {
      get => Component.UseCustomLineTemplate;
      set => Component.UseCustomLineTemplate = value;
    }

    [System.ComponentModel.Browsable(false)]
    public string Name => "MapLine";

    private void UpdateCustomLineTemplate()
    {
      if (EvaluateToBool(UseCustomLineTemplate))
      {
        // Cloning only when the line has no template keeps an existing custom template, so
        // toggling off and on again preserves earlier edits, since the else branch drops only the
        // property.
        if (Component.MapLineTemplate == null)
        {
          Component.MapLineTemplate = (PageReportModel.MapLineTemplate)_layer.MapLineTemplate.Clone();
        }

        // A fresh designer is built each time the flag evaluates true.
        LineTemplate = new LineTemplateDesigner(Component.MapLineTemplate);
        this.AddProperty(x => x.LineTemplate, Categories.Appearance);
      }
      else
      {
        RemoveProperty(nameof(LineTemplate));
      }
    }
  }

  internal sealed class LinesCollection : DesignCollection<PageReportModel.MapLine, LineDesigner>
  {
    /// <summary>
    /// The private constructor forces use of New, which sets _layer and _fieldDefinitions before
    /// Initialize runs.
    /// </summary>
    private LinesCollection() { }

    public static LinesCollection New(LineLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
    {
      var collection = new LinesCollection
      {
        _layer = layer,
        _fieldDefinitions = fieldDefinitions
      };
      collection.Initialize(layer.Component.MapLines);
      return collection;
    }

    protected override PageReportModel.MapLine CreateItem(Type itemType)
    {
      // itemType is ignored; a plain MapLine is always created.
      return new PageReportModel.MapLine();
    }

    public override LineDesigner CreateDesigner(PageReportModel.MapLine component)
    {
      // Every line designer shares the layer and field definitions captured in New.
      return new LineDesigner(_layer, component, _fieldDefinitions);
    }
  }
}
