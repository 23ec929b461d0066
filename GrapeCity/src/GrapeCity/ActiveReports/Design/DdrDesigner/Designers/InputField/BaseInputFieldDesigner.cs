/*
 * Provides the design-time behaviour shared by input-field report items: custom report items whose
 * Type is "InputField" and whose settings are stored as string custom properties. Property getters
 * read those custom properties with defaults, and setters write them back, so the property grid
 * edits the report item directly. Changing InputType goes through ChangeDesigner, which builds a
 * fresh custom report item carrying the current name, flags, field name, style and size, swaps it
 * into the parent designer and disposes this designer. FieldName writes are checked against the
 * other input fields in the host container for a case-insensitive clash.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
  [ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "input_field.bmp")]
  internal abstract class BaseInputFieldDesigner : ReportItemDesigner
  {
    /// <summary>
    /// Not assigned in this class; ControlGlyph returns it, and Dispose removes it from the
    /// behavior service when it is non-null.
    /// </summary>
    protected Glyph _controlGlyph;
    /// <summary>
    /// Fetched from the report item's site in Initialize and passed to DesignStyle so that
    /// expression-based style values can be evaluated; it stays null if the site offers no such
    /// service.
    /// </summary>
    protected IExpressionEvaluatorService _evaluatorService;

    #region Style property helper
    public IStyle Style
    {
      get
      {
        // A new DesignStyle is built on every read, so callers always wrap the report item's
        // current Style object rather than a cached wrapper.
        return new DesignStyle(ReportItem.Style, _evaluatorService);
      }
    }
    #endregion

    #region Services

    private IDesignerHost _host;
    private IDesignerHost Host
    {
      get
      {
        // The host is looked up once and cached, but a null result is not cached, so the lookup
        // repeats until a host is found.
        if (_host != null)
          return _host;

        _host = this.GetDesignerHost();
        return _host;
      }
    }


    #endregion Services

    public override Glyph ControlGlyph
    {
      get
      {
        return _controlGlyph;
      }
    }
    #region ReportItem

    private CustomReportItem Component { get { return base.Component as CustomReportItem; } }

    internal new CustomReportItem ReportItem { get { return base.ReportItem as CustomReportItem; } }
    #endregion

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // Runs after base.Initialize so the base designer already holds the component when
      // ReportItem is read through it.
      this._evaluatorService = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
      AccessibleName = component.Site.Name;

      // The inherited Tooltip shadow property is dropped and replaced by one bound directly to the
      // item's ToolTip expression, with the input-field description and display name.
      ShadowProperties.Remove("Tooltip");
      this.AddProperty<CustomReportItem, ExpressionInfo>(ReportItem, x => x.ToolTip,
          new DescriptionAttribute(CommonResources.PropertyInputFieldToolTipDescription), new DisplayNameAttribute(CommonResources.PropertyToolTip));

    }

    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
      // The adorner surface is invalidated before the base handler runs, so any component change
      // triggers a repaint.
      BehaviorService.Invalidate();
      base.OnComponentChanged(sender, ce);

      // Only changes to members declared on StyleDesigner discard the rendering objects, so style
      // edits are redrawn from scratch while other property changes keep them.
      PropertyDescriptor propertyDescriptor = ce.Member as PropertyDescriptor;
      if (propertyDescriptor != null && propertyDescriptor.ComponentType == typeof(StyleDesigner))
      {
        DeleteRenderingObjects();
      }
    }

    /// <summary>
    /// Replaces this item with a new input field of the requested type, and does nothing when the
    /// parent is not a composite designer. When the glyph can move, the old item is deleted and
    /// destroyed recursively, and the new one is added at the saved location. Otherwise the parent
    /// swaps the items in place and selection moves to the new component. Both paths copy the name,
    /// site name and DataElementName across, then dispose this designer.
    /// </summary>
    private void ChangeDesigner(InputType newType)
    {
      IReportItemCompositeDesigner parentDesigner = Parent as IReportItemCompositeDesigner;
      if (parentDesigner != null)
      {
        if (ControlGlyph != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
        {
          // The location is captured first because it is read from the item that is about to be
          // deleted.
          DesignPoint rectpoint = ComponentLocation;
          parentDesigner.Delete(ReportItem);

          GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DestroyRecursively(Host, (GrapeCity.ActiveReports.PageReportModel.ReportItem)ReportItem, GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetFplDesigner(this), true);

          var newDesigner = CreateNewDesigner(newType);
          newDesigner.ReportItem.Name = this.ReportItem.Name;
          newDesigner.ReportItem.Site.Name = this.ReportItem.Name;
          newDesigner.ReportItem.DataElementName = this.ReportItem.DataElementName;

          parentDesigner.Add(newDesigner.ReportItem, rectpoint);
        }
        else
        {
          ReportItemDesigner associatedReportDesigner = this.CreateNewDesigner(newType);
          parentDesigner.ReplaceItem(ReportItem, associatedReportDesigner.ReportItem);

          associatedReportDesigner.ReportItem.Name = this.ReportItem.Name;
          associatedReportDesigner.ReportItem.Site.Name = this.ReportItem.Name;
          associatedReportDesigner.ReportItem.DataElementName = this.ReportItem.DataElementName;

          SelectionService.SetSelectedComponents(new IComponent[] { associatedReportDesigner.Component }, SelectionTypes.Replace);
        }

        Dispose(true);
      }
    }

    /// <summary>
    /// Builds a new CustomReportItem, adds it to the host and returns its designer, or returns null
    /// when there is no host. InputType, TabIndex, Readonly and Required are always written, with
    /// TabIndex reset to "0" rather than copied. FieldName is copied only when non-empty, and
    /// style, width and height come from the current item.
    /// </summary>
    private ReportItemDesigner CreateNewDesigner(InputType inputType)
    {
      if (Host == null)
        return null;

      var reportItem = new CustomReportItem() { Type = "InputField" };
      reportItem.CustomProperties.Add(new CustomPropertyDefinition("InputType", inputType.ToString()));
      reportItem.CustomProperties.Add(new CustomPropertyDefinition("TabIndex", "0"));
      reportItem.CustomProperties.Add(new CustomPropertyDefinition("Readonly", Readonly.ToString()));
      reportItem.CustomProperties.Add(new CustomPropertyDefinition("Required", Required.ToString()));
      if (!string.IsNullOrEmpty(FieldName))
        reportItem.CustomProperties.Add(new CustomPropertyDefinition("FieldName", FieldName));

      reportItem.Style = ReportItem.Style;
      reportItem.Width = ReportItem.Width;
      reportItem.Height = ReportItem.Height;
      ((GrapeCity.ActiveReports.Design.Win.Internal.DesignerHost2)Host).Add(reportItem);

      ReportItemDesigner designer = Host.GetDesigner(reportItem) as ReportItemDesigner;
      // Defaults are applied once the host has created the designer, then TypeDescriptor.Refresh
      // clears cached property descriptors so the grid sees the new item's properties.
      designer?.InitializeComponentDefaults();
      TypeDescriptor.Refresh(reportItem);

      return designer;
    }

    protected override void InitializeStyleDesigner()
    {
      StyleDesigner.SetBorderEnum(typeof(BorderDrawingStylePDF));
      StyleDesigner.SetBordersNotExpandableTypeConverters();
    }

    #region Properties

    [ShadowProperty("PropertyInputType", "PropertyInputTypeDescription")]
    [DefaultValue(InputType.Text)]
    [Category("Design")]
    public InputType InputType
    {
      get
      {
        return ReportItem.GetCustomPropertyAsEnum("InputType", InputType.Text);
      }
      set
      {
        // The property write and the designer swap share one ComponentUpdate; if either step
        // throws, the update is rolled back and the exception is swallowed, so it never reaches
        // the property grid.
        using (ComponentUpdate update = new ComponentUpdate(Component))
        {
          try
          {
            ReportItem.SetCustomProperty("InputType", value.ToString());
            ChangeDesigner(value);
            return;
          }
          catch (Exception)
          {
            update.Rollback();
          }
        }
      }
    }

    [ShadowProperty("PropertyTabIndex", "PropertyTabIndexDescription")]
    [DefaultValue(0)]
    [LocalizedCategory("ExportedPdf")]
    public int TabIndex
    {
      get
      {
        return ReportItem.GetCustomPropertyAsInteger("TabIndex", 0);
      }
      set
      {
        ReportItem.SetCustomProperty("TabIndex", value.ToString());
      }
    }

    [ShadowProperty("PropertyInputReadonly", "PropertyInputReadonlyDescription")]
    [DefaultValue(false)]
    [LocalizedCategory("ExportedPdf")]
    public bool Readonly
    {
      get
      {
        return ReportItem.GetCustomPropertyAsBoolean("Readonly", false);
      }
      set
      {
        // Stored as bool.ToString(), that is "True" or "False"; Required is stored the same way.
        ReportItem.SetCustomProperty("Readonly", value.ToString());
      }
    }

    [ShadowProperty("PropertyInputRequired", "PropertyInputRequiredDescription")]
    [DefaultValue(false)]
    [LocalizedCategory("ExportedPdf")]
    public bool Required
    {
      get
      {
        return ReportItem.GetCustomPropertyAsBoolean("Required", false);
      }
      set
      {
        ReportItem.SetCustomProperty("Required", value.ToString());
      }
    }

    /// <summary>
    /// The PDF form field name of the input field
    /// </summary>
    [ShadowProperty("PropertyInputFieldName", "PropertyInputFieldNameDescription")]
    [DefaultValue(false)]
    [LocalizedCategory("ExportedPdf")]
    public string FieldName
    {
      get
      {
        return ReportItem.GetCustomPropertyAsString("FieldName");
      }
      set
      {
        // The duplicate check uses the trimmed name, so " Name1 " clashes with an existing
        // "name1", but the value stored is the untrimmed input.
        var host = Host as GrapeCity.ActiveReports.Design.Win.Internal.DesignerHost2;
        if (ExistsFieldName(host, ReportItem, value.Trim()))
        {
          throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateFieldName, value.Trim()));
        }

        ReportItem.SetCustomProperty("FieldName", value);
      }
    }

    /// <summary>
    /// Find duplicate FieldName among the input fields
    /// except for the current item (to allow the change in the property window)
    /// </summary>
    private static bool ExistsFieldName(GrapeCity.ActiveReports.Design.Win.Internal.DesignerHost2 host, CustomReportItem currentItem, string newFieldName)
    {
      var inputFieldsFieldNames = host.Container.Components.OfType<CustomReportItem>()
        .Where(x => x.Type == "InputField" && x != currentItem)
        .ToList()
        .Where(ri =>
        {
          var pdfName = ri.GetCustomPropertyAsString("FieldName");
          return !string.IsNullOrEmpty(pdfName)
                && string.Equals(pdfName, newFieldName, StringComparison.CurrentCultureIgnoreCase);
        });
      return inputFieldsFieldNames.Any();
    }

    #endregion Properties

    #region IDisposable overrides

    /// <summary>
    /// The control glyph is removed only on explicit disposal; base disposal runs in finally, so it
    /// still happens if the removal throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (_controlGlyph != null)
            BehaviorService.RemoveGlyph(_controlGlyph);
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #endregion

    /// <summary>
    /// Transparency follows the background color evaluated through Style.
    /// </summary>
    internal override bool IsTransparent => BackgroundColor.IsTransparent();

    internal override Color BackgroundColor => Style.BackgroundColor.ToColor();
  }
}
