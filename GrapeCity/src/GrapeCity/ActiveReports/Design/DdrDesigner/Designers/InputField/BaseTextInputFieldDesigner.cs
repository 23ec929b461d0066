/*
 * Extends the input-field designer with text editing and data-field binding for text-style input
 * fields. Derived designers supply GetValue and SetValue, and the field selector routes a chosen
 * field's expression through SetValue. The TextEditorController is created on first use and
 * resynchronised each time rendering objects are updated. The data-object and schema services are
 * fetched from the designer's service provider on first use and cached.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using PageReport = GrapeCity.ActiveReports.PageReport;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
  internal abstract class BaseTextInputFieldDesigner : BaseInputFieldDesigner, IFieldSelectorDesigner, ITextEditorDesigner, IFontStyleDesigner
  {

    private GrapeCity.ActiveReports.Design.Win.Internal.IDataObjectNavigatorFactory _dataObjectService;
    private GrapeCity.ActiveReports.Design.Win.Internal.ISchemaStore _dataSourceSchemaCacheService;
    /// <summary>
    /// Toggled through the explicit IFieldSelectorDesigner property; a change repaints only this
    /// control's rectangle.
    /// </summary>
    private bool _showFieldSelector;
    private TextEditorController _editor;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      this.ActionLists.Add(new TextActionList(this, component.GetType()));
    }

    /// <summary>
    /// Registers the preferable component size of the <see cref="BaseTextInputFieldDesigner"/> class.
    /// </summary>
    static BaseTextInputFieldDesigner()
    {
      // Runs once for the type; if no culture service is registered, the preferred-size
      // registration is skipped.
      DesignerCultureService service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
      service?.AddPreferableComponentSize(typeof(BaseTextInputFieldDesigner), new DesignSize(service.TextboxDefaultWidth, service.TextboxDefaultHeight));
    }

    protected override void InitializeStyleDesigner()
    {
      base.InitializeStyleDesigner();
      StyleDesigner.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
    }

    protected override void UpdateRenderingObjects()
    {
      base.UpdateRenderingObjects();
      // Keeps the editor in step with the component after each rendering refresh; reading
      // TextEditor here creates the editor if it does not exist yet.
      TextEditor.Editor.SynchEditorWithComponent();
    }
    #region IReportItem

    public override void InitializeComponentDefaults()
    {
      base.InitializeComponentDefaults();
      // New items start with 2pt padding on every side.
      StyleDesigner.Padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
    }

    #endregion

    #region IFieldSelectorDesigner Element
    bool IFieldSelectorDesigner.ShowFieldSelector
    {
      get
      {
        return _showFieldSelector;
      }
      set
      {
        // An unchanged value returns early, so no repaint is requested.
        if (_showFieldSelector == value)
          return;
        _showFieldSelector = value;
        BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
      }
    }

    public bool FieldSelectorEnabled
    {
      get
      {
        // The selector is offered when the report has data or the item sits outside the body
        // section, and only if the item is not protected and the data-field visibility check for
        // this glyph and report definition passes.
        return (HasReportData || !ParentSectionIsBody)
            && !GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsItemProtected(this)
            && GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
      }
    }

    public GrapeCity.ActiveReports.Design.Win.Internal.ISchemaStore DataSourceSchemaCacheService
    {
      get
      {
        // Cached after the first non-null lookup; a null result is retried on the next read.
        // DataObjectService follows the same pattern.
        return _dataSourceSchemaCacheService ?? (_dataSourceSchemaCacheService = GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ISchemaStore)) as GrapeCity.ActiveReports.Design.Win.Internal.ISchemaStore);
      }
    }

    public GrapeCity.ActiveReports.Design.Win.Internal.IDataObjectNavigatorFactory DataObjectService
    {
      get
      {
        return _dataObjectService ?? (_dataObjectService = GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.IDataObjectNavigatorFactory)) as GrapeCity.ActiveReports.Design.Win.Internal.IDataObjectNavigatorFactory);
      }
    }

    PageReport IFieldSelectorDesigner.GetReportDefinition()
    {
      return GetReportDefinition();
    }

    public bool IsFieldTypeAllowed(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField field)
    {
      // Numeric and date fields are accepted first. Otherwise only the Object, Boolean and String
      // type codes pass, so a Char or DBNull field is rejected unless the numeric-or-date check
      // already accepted it.
      if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsNumericOrDateField(field))
        return true;

      var typeCode = Type.GetTypeCode(field.DataType);
      if (typeCode == TypeCode.Object || typeCode == TypeCode.Boolean || typeCode == TypeCode.String)
        return true;

      return false;
    }

    public void OnFieldSelectorSetValue(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField field, ExpressionInfo newValue)
    {
      // The schema field itself is ignored; only the expression is passed on.
      SetValue(newValue);
    }
    #endregion IFieldSelectorDesigner Element

    #region IReportItem implementation

    public abstract string GetValue();
    public abstract void SetValue(ExpressionInfo newValue);


    public TextEditorController TextEditor
    {
      get
      {
        if (_editor != null)
          return _editor;

        _editor = new TextEditorController(this, _evaluatorService);
        return _editor;
      }
    }

    #endregion

    #region IFontStyleDesigner

    /// <summary>
    /// Detects if user clicked Bold, Italic and Underline
    /// </summary>
    public bool? FontStyleChanged { get; set; }
    /// <summary>
    /// PropertyForm OK result as of Font changes in FontDesignDialog
    /// </summary>
    public bool FontStyleResult { get; set; }
    #endregion
  }
}
