/*
 * Builds and checks what the report designer needs when items are dropped, selected or drawn. It
 * answers whether a container accepts dragged data and walks parent chains to find a data region's
 * data set. It turns data set fields into expression strings such as `=Fields!Name.Value` or
 * aggregates, and grows sizes to fit child items. It also tests master/child report ownership and
 * toolbox and header/footer rules, and strips visual themes from control trees. Most results come
 * from the designer host, selection service and master content service reached through an
 * `IServiceProvider`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;
using Field = GrapeCity.ActiveReports.PageReportModel.Field;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static partial class DesignerHelpers
  {
    /// <summary>
    /// Decides whether the glyph's component can take the dragged object. A data set drop is
    /// refused first when the designer is an `IDataSetItemDropHost` that declines. Designers that
    /// are not composite accept only if the component is a `ReportItem` and the drop is not a data
    /// set. Composite designers are asked with the navigator itself, and, if they report
    /// `SupportsOtherFormats`, asked again with the object from `GetObject()`.
    /// </summary>
    public static bool CanContainerAccept(
      Glyph lComponent,
      DataObjectNavigator dataObject,
      System.Drawing.Point location,
      bool useLocation)
    {
      if (lComponent == null || dataObject == null)
        return false;
      // A hard cast, so a non-null `dataObject` must implement `IDataSetResolver` or this line
      // throws.
      IDataSetResolver dataSetResolver = (IDataSetResolver) dataObject;
      if (dataSetResolver != null && dataSetResolver.IsDataSet() && lComponent.ComponentDesigner is IDataSetItemDropHost componentDesigner && !componentDesigner.CanAccept())
        return false;
      if (!(lComponent.ComponentDesigner is IReportItemCompositeDesigner componentDesigner1))
      {
        if (!(lComponent.Component is ReportItem))
          return false;
        return dataSetResolver == null || !dataSetResolver.IsDataSet();
      }
      // `useLocation` picks the overload that lets the designer judge by drop point, for example
      // which cell of a composite is under the cursor.
      CompositionCapabilities compositionCapabilities = useLocation ? componentDesigner1.CanAccept(location, (object) dataObject) : componentDesigner1.CanAccept((object) dataObject);
      if ((bool) compositionCapabilities)
        return true;
      return compositionCapabilities.SupportsOtherFormats && (bool) (useLocation ? componentDesigner1.CanAccept(location, dataObject.GetObject()) : componentDesigner1.CanAccept(dataObject.GetObject()));
    }

    private static bool IsIntrinsicReportItem(Type type)
    {
      return !(type == (Type) null) && typeof (ReportItem).IsAssignableFrom(type);
    }

    public static string GetCustomItemTypeName(Type type)
    {
      // Returns an empty string when no `IDesignConfiguration` is available, so callers never
      // receive null from this path.
      return !(GlobalServices.Instance.EnsureDesignConfiguration(null) is IDesignConfiguration designConfiguration) ? string.Empty : designConfiguration.CustomItemDesigners.GetCustomTypeNameForDesigner(type);
    }

    private static IEnumerable<KeyValuePair<string, ExpressionInfo>> GetCustomItemStyleDefaults(
      Type type)
    {
      // Unlike the type-name lookup above, this returns null when there is no design
      // configuration, so callers must handle null.
      return GlobalServices.Instance.EnsureDesignConfiguration(null) is IDesignConfiguration designConfiguration ? designConfiguration.CustomItemDesigners.GetStyleDefaultsForDesigner(type) : (IEnumerable<KeyValuePair<string, ExpressionInfo>>) null;
    }

    /// <summary>
    /// Walks up from `component` to the nearest enclosing data region, either a `DataRegion` or a
    /// `CustomReportItem` flagged `IsDataRegion`, and returns its data set name. It returns an
    /// empty string if the root is reached without finding one.
    /// </summary>
    internal static string GetBoundDataSetName(IReportComponentContainer component)
    {
      while (component != null)
      {
        if (component is DataRegion dataRegion)
          return dataRegion.DataSetName;
        if (component is CustomReportItem reportItem && reportItem.IsDataRegion)
          return reportItem.CustomData.DataSetName;
        component = component.Parent;
      }
      return string.Empty;
    }

    public static SectionReport GetSectionReportFromServiceProvider(IServiceProvider provider)
    {
      if (provider == null)
        return (SectionReport) null;
      // The provider may itself be the designer host, so that case is tried before asking it for
      // the service.
      IDesignerHost service = provider as IDesignerHost ?? provider.GetService(typeof (IDesignerHost)) as IDesignerHost;
      return service != null ? service.RootComponent as SectionReport : (SectionReport) null;
    }

    public static GrapeCity.ActiveReports.PageReportModel.Report GetReportFromServiceProvider(
      IServiceProvider provider)
    {
      if (provider == null)
        return (GrapeCity.ActiveReports.PageReportModel.Report) null;
      IDesignerHost service = provider as IDesignerHost ?? provider.GetService(typeof (IDesignerHost)) as IDesignerHost;
      // Null when there is no host or the root component is not a `PageReport`, for example when a
      // section report is being designed.
      return service == null ? (GrapeCity.ActiveReports.PageReportModel.Report) null : !(service.RootComponent is PageReport rootComponent) ? (GrapeCity.ActiveReports.PageReportModel.Report) null : rootComponent.Report;
    }

    /// <summary>
    /// Lists field expressions for the data region that encloses the data region of the current
    /// selection. It falls back to the selection's own region when there is no outer one, which
    /// suits a nested region that binds to its parent's data set.
    /// </summary>
    internal static StringCollection GetFieldsForParentComponentsDataSet(IServiceProvider provider)
    {
      GrapeCity.ActiveReports.PageReportModel.Report reportFromServiceProvider = GetReportFromServiceProvider(provider);
      if (reportFromServiceProvider == null)
        return DesignerHelpers.EmptyStringCollection;
      IReportComponent dataRegionComponent = DesignerHelpers.GetDataRegionComponent(DesignerHelpers.GetPrimarySelection(provider));
      if (dataRegionComponent == null)
        return DesignerHelpers.EmptyStringCollection;
      // If neither candidate yields a data set name, `GetDataSetName` returns null.
      return DesignerHelpers.GetDataSetFields(reportFromServiceProvider, DesignerHelpers.GetDataSetName((object) DesignerHelpers.GetParentComponent(dataRegionComponent) ?? (object) dataRegionComponent));
    }

    internal static StringCollection GetFieldsForSelectedComponentsDataSet(IServiceProvider provider)
    {
      GrapeCity.ActiveReports.PageReportModel.Report reportFromServiceProvider = GetReportFromServiceProvider(provider);
      if (reportFromServiceProvider == null)
        return DesignerHelpers.EmptyStringCollection;
      IReportComponent dataRegionComponent = DesignerHelpers.GetDataRegionComponent(DesignerHelpers.GetPrimarySelection(provider));
      if (dataRegionComponent == null)
        return DesignerHelpers.EmptyStringCollection;
      return DesignerHelpers.GetDataSetFields(reportFromServiceProvider, DesignerHelpers.GetDataSetName((object) dataRegionComponent));
    }

    /// <summary>
    /// Custom data-region items take priority and need non-null `CustomData`. Any other object that
    /// is not a `DataRegion` gives null.
    /// </summary>
    private static string GetDataSetName(object dataRegion)
    {
      return dataRegion is CustomReportItem customReportItem && customReportItem.IsDataRegion && (customReportItem.CustomData != null) ? customReportItem.CustomData.DataSetName : (dataRegion is DataRegion dataRegion1 ? dataRegion1.DataSetName : (string) null);
    }

    private static StringCollection GetDataSetFields(
      GrapeCity.ActiveReports.PageReportModel.Report report,
      string dataSetName)
    {
      StringCollection fields = new StringCollection();
      // Data set names are matched case-insensitively, so "orders" finds "Orders".
      IDataSet dataSet = report.DataSets.FirstOrDefault<IDataSet>((Func<IDataSet, bool>) (d => dataSetName.Equals(d.Name, StringComparison.InvariantCultureIgnoreCase)));
      if (dataSet != null)
      {
        foreach (Field field in DesignerHelpers.GetVisibleDataSetFields(report, dataSet))
          fields.Add(string.Format("={0}", (object) DesignerHelpers.GenerateFieldValueExpression(field.Name)));
      }
      return fields;
    }

    internal static IEnumerable<Field> GetDataSetFieldsFromReport(
      GrapeCity.ActiveReports.PageReportModel.Report report,
      string name)
    {
      string dataSetName = name;
      // Blank names and a null report give an empty sequence rather than null.
      if (string.IsNullOrWhiteSpace(dataSetName) || report == null)
        return Enumerable.Empty<Field>();
      IDataSet dataSet = report.DataSets.Where<IDataSet>((Func<IDataSet, bool>) (c => c.Name.Equals(dataSetName, StringComparison.OrdinalIgnoreCase))).FirstOrDefault<IDataSet>();
      return dataSet != null ? DesignerHelpers.GetVisibleDataSetFields(report, dataSet) : Enumerable.Empty<Field>();
    }

    /// <summary>
    /// Hides fields in `dataSet` that serve as the link to nested data sets. Any data set whose
    /// parent data set name matches `dataSet` contributes its parent field name to `hiddenFields`.
    /// For example, if data set Items names Orders as its parent and "Lines" as its parent field,
    /// Orders' field "Lines" is left out. The hidden-name array is built at once, while the
    /// returned filter is lazy and compares names case-sensitively.
    /// </summary>
    internal static IEnumerable<Field> GetVisibleDataSetFields(
      GrapeCity.ActiveReports.PageReportModel.Report report,
      IDataSet dataSet)
    {
      IDataSet reportDataSet = dataSet;
      string[] hiddenFields = report.DataSets.Where<IDataSet>((Func<IDataSet, bool>) (c => reportDataSet.Name.Equals(DataSetExtensions.GetParentDataSetName(c), StringComparison.InvariantCultureIgnoreCase))).Select<IDataSet, string>((Func<IDataSet, string>) (d => DataSetExtensions.GetParentFieldName(d))).ToArray<string>();
      return reportDataSet.Fields.Where<Field>((Func<Field, bool>) (e => Array.IndexOf<string>(hiddenFields, e.Name) < 0));
    }

    /// <summary>
    /// Maps a selection to its data region. A tablix member designer resolves to the `DataRegion`
    /// above its member. A child element resolves through its parent report item. An item that is
    /// not itself a data region defers to `GetParentDataRegion`.
    /// </summary>
    private static IReportComponent GetDataRegionComponent(object selected)
    {
      if (selected == null)
        return (IReportComponent) null;
      if (selected is TxMemberDesigner txMemberDesigner)
        return (IReportComponent) DesignerHelpers.GetDataRegionForTablixMember(txMemberDesigner.Component);
      ReportItem reportItem = selected as ReportItem;
      if (reportItem == null)
      {
        if (selected is IReportItemChild reportItemChild)
          reportItem = reportItemChild.Parent;
        if (reportItem == null)
          return (IReportComponent) null;
      }
      return reportItem is DataRegion || reportItem is CustomReportItem && ((CustomReportItem) reportItem).IsDataRegion ? (IReportComponent) reportItem : (IReportComponent) DesignerHelpers.GetParentDataRegion(reportItem);
    }

    private static object GetPrimarySelection(IServiceProvider provider)
    {
      return provider.GetService(typeof (ISelectionService)) is ISelectionService service ? service.PrimarySelection : (object) null;
    }

    /// <summary>
    /// Recurses up the parent chain and returns the nearest ancestor that is a `DataRegion` or a
    /// data-region custom item. It returns null when the top is reached. The component itself is
    /// never returned.
    /// </summary>
    private static IReportComponent GetParentComponent(IReportComponent component)
    {
      if (component.Parent == null)
        return (IReportComponent) null;
      if (component.Parent is DataRegion)
        return component.Parent;
      return component.Parent is CustomReportItem parent && parent.IsDataRegion ? (IReportComponent) parent : DesignerHelpers.GetParentComponent(component.Parent);
    }

    /// <summary>
    /// Keeps climbing until a parent is a `DataRegion`, so tablix members nested in groups at any
    /// depth reach their tablix.
    /// </summary>
    private static DataRegion GetDataRegionForTablixMember(
      IReportComponentContainer component)
    {
      return component.Parent as DataRegion ?? DesignerHelpers.GetDataRegionForTablixMember(component.Parent);
    }

    public static StringCollection GetFieldsForSectionRootControl(IServiceProvider provider)
    {
      return DesignerHelpers.GetFieldsForSectionRootControl(provider, string.Empty);
    }

    /// <summary>
    /// With a data set name, this returns plain `=Fields!X.Value` expressions for every field of
    /// the first matching data set, hidden link fields included. With an empty name, it visits
    /// every data set and adds an aggregate per visible field, such as `=Sum(Fields!Amount.Value,
    /// "Orders")`.
    /// </summary>
    public static StringCollection GetFieldsForSectionRootControl(
      IServiceProvider context,
      string dataSetName)
    {
      StringCollection sectionRootControl = new StringCollection();
      GrapeCity.ActiveReports.PageReportModel.Report reportFromServiceProvider = DesignerHelpers.GetReportFromServiceProvider(context);
      if (reportFromServiceProvider == null)
        return sectionRootControl;
      if (context.GetService<IDesignerHost>() is IDesignerHost service)
      {
        ISchemaStore schemaStore = service.GetService<ISchemaStore>();
        foreach (GrapeCity.ActiveReports.PageReportModel.DataSet dataSet in reportFromServiceProvider.DataSets)
        {
          if (string.IsNullOrEmpty(dataSetName) || string.Compare(dataSet.Name, dataSetName, true, CultureInfo.InvariantCulture) == 0)
          {
            // A data set that is not shared must resolve its data source. Nested data sets use the
            // source named by their root data set's query. If the source is not found, the method
            // returns at once with whatever was collected so far, and later data sets are skipped.
            if (dataSet.SharedDataSet == null && DesignerHelpers.GetDataSource(reportFromServiceProvider, dataSet.IsNested() ? DataSetUtils.FindRootDataSet(dataSet, reportFromServiceProvider.DataSets)?.Query.DataSourceName : ((IDataSet) dataSet).Query.DataSourceName) == null)
              return sectionRootControl;
            if (!string.IsNullOrEmpty(dataSetName))
            {
              foreach (Field field in dataSet.Fields)
              {
                string str = string.Format((IFormatProvider) CultureInfo.InvariantCulture, "={0}", (object) DesignerHelpers.GenerateFieldValueExpression(field.Name));
                sectionRootControl.Add(str);
              }
              return sectionRootControl;
            }
            // The schema may be null when no `ISchemaStore` is registered. In that case every
            // field gets the "First" aggregate.
            ISchemaModel schema = schemaStore?.GetSchema(dataSet);
            foreach (Field field in DesignerHelpers.GetVisibleDataSetFields(reportFromServiceProvider, dataSet))
            {
              string aggregateForField = DesignerHelpers.GetAggregateForField(schema, field);
              string str = string.Format((IFormatProvider) CultureInfo.InvariantCulture, "={0}({1}, \"{2}\")", (object) aggregateForField, (object) DesignerHelpers.GenerateFieldValueExpression(field.Name), (object) dataSet.Name);
              sectionRootControl.Add(str);
            }
          }
        }
      }
      return sectionRootControl;
    }

    internal static string GenerateThemeImageExpression(string imageName)
    {
      // Valid identifiers use the bang form `Theme.Images!Logo`. Other names are quoted inside
      // `Theme.Images("...")`.
      return string.Format(DesignerHelpers.IsValidCLRIdentifier(imageName) ? "Theme.Images!{0}" : "Theme.Images(\"{0}\")", (object) imageName);
    }

    /// <summary>
    /// `kind` is formatted by its enum member name, "Fields" or "Parameters". Quotes are doubled
    /// before the identifier test. So "Amount" yields `Fields!Amount.Value`, while a name rejected
    /// by `IsValidCLRIdentifier` yields the item form, for example `Fields.Item("My""Name").Value`.
    /// </summary>
    private static string GenerateFieldOrParameterValueExpression(
      string shortName,
      DesignerHelpers.ExpressionKind kind)
    {
      shortName = DesignerHelpers.EscapeFieldOrParameterName(shortName);
      return string.Format(DesignerHelpers.IsValidCLRIdentifier(shortName) ? "{0}!{1}.Value" : "{0}.Item(\"{1}\").Value", (object) kind, (object) shortName);
    }

    /// <summary>
    /// Puts a backslash before each character found in `EscapingSymbols`, leaving all other
    /// characters unchanged.
    /// </summary>
    private static string EscapeShortName(string name)
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (char ch in name)
      {
        if (DesignerHelpers.EscapingSymbols.Contains<char>(ch))
          stringBuilder.Append('\\');
        stringBuilder.Append(ch);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// A backslash makes the next character literal, so `a\.b` gives `a.b` and `a\\b` gives `a\b`.
    /// A trailing lone backslash is dropped, so `ab\` gives `ab`.
    /// </summary>
    private static string UnescapeShortFieldOrParameterName(string name)
    {
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 0; i < name.Length; ++i)
      {
        if (name[i] == '\\')
        {
          if (name.Length > i + 1)
            ++i;
          else
            break;
        }
        stringBuilder.Append(name[i]);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Doubles each quote so the name can sit inside a quoted string literal in an expression.
    /// `UnescapeFieldOrParameterName` reverses this.
    /// </summary>
    private static string EscapeFieldOrParameterName(string name)
    {
      return name.Replace("\"", "\"\"");
    }

    private static string UnescapeFieldOrParameterName(string name)
    {
      return name.Replace("\"\"", "\"");
    }

    internal static string GenerateFieldValueExpression(string shortName)
    {
      return DesignerHelpers.GenerateFieldOrParameterValueExpression(shortName, DesignerHelpers.ExpressionKind.Fields);
    }

    internal static string GenerateParameterValueExpression(string shortName)
    {
      return DesignerHelpers.GenerateFieldOrParameterValueExpression(shortName, DesignerHelpers.ExpressionKind.Parameters);
    }

    internal static string GenerateGlobalValueExpression(string shortName)
    {
      // "UserID" and "Language" are matched case-insensitively and use the user collection. Every
      // other name uses the globals collection.
      string str = string.Equals(shortName, "UserID", StringComparison.InvariantCultureIgnoreCase) || string.Equals(shortName, "Language", StringComparison.InvariantCultureIgnoreCase) ? DesignerHelpers._userCollectionName : DesignerHelpers._globalsCollectionName;
      return string.Format(DesignerHelpers.IsValidCLRIdentifier(shortName) ? "{0}!{1}" : "{0}(\"{1}\")", (object) str, (object) shortName);
    }

    /// <summary>
    /// Finds the schema field whose name equals the report field's `DataField`, ignoring case. It
    /// returns "Sum" for numeric schema types and "First" when there is no schema or no matching
    /// field.
    /// </summary>
    private static string GetAggregateForField(ISchemaModel query, Field field)
    {
      Field infoField = field;
      ISchemaField schemaField = query == null ? (ISchemaField) null : query.Fields.FirstOrDefault<ISchemaField>((Func<ISchemaField, bool>) (f => string.Equals(f.Name, infoField.DataField, StringComparison.InvariantCultureIgnoreCase)));
      return schemaField != null ? DesignerHelpers.GetDataSetFieldPrefix(schemaField) : "First";
    }

    internal static string GetDataSetFieldPrefix(ISchemaField field)
    {
      // Only short, int, long, decimal, double, float, ushort, uint and ulong give "Sum". Any
      // other type, including byte and sbyte, gives "First".
      return field.DataType == typeof (short) || field.DataType == typeof (int) || (field.DataType == typeof (long) || field.DataType == typeof (Decimal)) || (field.DataType == typeof (double) || field.DataType == typeof (float) || (field.DataType == typeof (ushort) || field.DataType == typeof (uint))) || field.DataType == typeof (ulong) ? "Sum" : "First";
    }

    private static GrapeCity.ActiveReports.PageReportModel.DataSource GetDataSource(
      GrapeCity.ActiveReports.PageReportModel.Report report,
      string name)
    {
      foreach (GrapeCity.ActiveReports.PageReportModel.DataSource dataSource in report.DataSources)
      {
        // The name comparison is ordinal and case-sensitive, unlike the data set lookups above.
        if (dataSource.Name == name)
          return dataSource;
      }
      return (GrapeCity.ActiveReports.PageReportModel.DataSource) null;
    }

    /// <summary>
    /// Grows `size` so it reaches at least the far edge of the children's minimal bounds, taking
    /// each axis separately. For example, with a minimal location (1in, 0.5in) and minimal size
    /// (2in, 1in), a requested 2.5in × 4in becomes 3in × 4in.
    /// </summary>
    public static DesignSize ValidateMinBounds(
      IReportItemContainerDesigner composite,
      DesignSize size)
    {
      if (composite == null || composite.Designers == null)
        return size;
      composite.Designers.GetMinimalBounds(out DesignPoint minLocation, out DesignSize minSize);
      GrapeCity.ActiveReports.PageReportModel.Length length1 = minLocation.Left + minSize.Width;
      GrapeCity.ActiveReports.PageReportModel.Length length2 = minLocation.Top + minSize.Height;
      if (size.Width < length1 || size.Height < length2)
        return new DesignSize(size.Width < length1 ? length1 : size.Width, size.Height < length2 ? length2 : size.Height);
      return size;
    }

    /// <summary>
    /// True for the property names that move a component, so a change to any of them should resync
    /// its location.
    /// </summary>
    public static bool GetSynchLocation(MemberDescriptor desc)
    {
      if (desc != null)
      {
        string name = desc.Name;
        if (name == "ComponentLocation" || name == "Top" || name == "Left")
          return true;
      }
      return false;
    }

    /// <summary>
    /// True for the property names that resize a component, so a change to any of them should
    /// resync its size.
    /// </summary>
    public static bool GetSynchSize(MemberDescriptor desc)
    {
      if (desc != null)
      {
        string name = desc.Name;
        if (name == "ComponentSize" || name == "Width" || name == "Height")
          return true;
      }
      return false;
    }

    /// <summary>
    /// Runs only when `DisableThemes` is true. It then calls `SetWindowTheme` with a null and an
    /// empty string on the control and, recursively, on every descendant. Reading `Handle` creates
    /// window handles that do not yet exist.
    /// </summary>
    internal static void UpdateThemeSettings(Control ctrl)
    {
      if (!DesignerHelpers.DisableThemes)
        return;
      NativeMethods.SetWindowTheme(ctrl.Handle, (string) null, string.Empty);
      DesignerHelpers.UpdateThemeSettingsControls((ICollection) ctrl.Controls);
    }

    private static void UpdateThemeSettingsControls(ICollection ctrls)
    {
      foreach (Control ctrl in (IEnumerable) ctrls)
      {
        NativeMethods.SetWindowTheme(ctrl.Handle, (string) null, string.Empty);
        if (ctrl.Controls.Count > 0)
          DesignerHelpers.UpdateThemeSettingsControls((ICollection) ctrl.Controls);
      }
    }

    /// <summary>
    /// Returns false on NT 5.1 or later, or any major version above 5, when `DllGetVersion`
    /// succeeds with major version 6 or higher. In every other case, including when the probe
    /// throws, it reports whether OS themes are present. Because `&amp;&amp;` binds tighter than
    /// `||`, the Win32NT platform test applies only to the major-version-5 branch.
    /// </summary>
    private static bool DisableThemes
    {
      get
      {
        try
        {
          OperatingSystem osVersion = Environment.OSVersion;
          if (osVersion.Platform == PlatformID.Win32NT && osVersion.Version.Major == 5 && osVersion.Version.Minor >= 1 || osVersion.Version.Major > 5)
          {
            NativeMethods.DLLVERSIONINFO dllVersionInfo = new NativeMethods.DLLVERSIONINFO()
            {
              cbSize = Marshal.SizeOf(typeof (NativeMethods.DLLVERSIONINFO))
            };
            if (NativeMethods.DllGetVersion(ref dllVersionInfo) == 0 && dllVersionInfo.dwMajorVersion >= 6)
              return false;
          }
        }
        catch (Exception)
        {
        }
        return OSFeature.Feature.GetVersionPresent(OSFeature.Themes) != (Version) null;
      }
    }

    public static bool ItemSupportsComposition(IReportComponent component)
    {
      // Null, text boxes, images, lines, charts and subreports cannot host child items. Every
      // other component can.
      return component != null && !(component is TextItem) && (!(component is GrapeCity.ActiveReports.PageReportModel.Image) && !(component is Line) && (!(component is Chart) && !(component is Subreport)));
    }

    public static bool IsGlyphProtected(IMasterContentService masterContentSvc, Glyph glyph)
    {
      if (glyph == null || glyph.Component == null || glyph.Component is GrapeCity.ActiveReports.PageReportModel.Report)
        return false;
      // For a section designer, only its `ControlGlyph` is checked. Its other glyphs never count
      // as protected.
      if (glyph.ComponentDesigner is SectionDesigner componentDesigner && componentDesigner.ControlGlyph != glyph)
        return false;
      return DesignerHelpers.IsItemProtected(masterContentSvc, glyph.Component as IReportComponent);
    }

    public static bool IsItemProtected(ReportComponentDesigner rc)
    {
      return rc != null && DesignerHelpers.IsItemProtected(rc.MasterContentService, rc.Component as IReportComponent);
    }

    public static bool IsItemProtected(
      IMasterContentService masterContentSvc,
      IReportComponent component)
    {
      if (masterContentSvc == null || component == null)
        return false;
      ItemOwners owner = masterContentSvc.GetOwner((IComponent) component);
      // Protected means the master content service knows the owner and it is not the child report,
      // so items owned by a master report are protected.
      return owner != ItemOwners.Undefined && owner != ItemOwners.Child;
    }

    public static bool IsComponentSupported(IComponent component)
    {
      switch (component)
      {
        case Body _:
          // A `Body` is supported unless `IsFplReport` reports the report as FPL. Reports, report
          // items and page headers/footers are always supported.
          return !DesignerHelpers.IsFplReport((object) component);
        case GrapeCity.ActiveReports.PageReportModel.Report _:
        case ReportItem _:
          return true;
        default:
          return component is PageHeaderFooter;
      }
    }

    public static bool IsProtectedContentPlaceHolder(
      IMasterContentService masterContentSvc,
      ReportItem reportItem)
    {
      // Applies only inside a child report, that is, when the service exists and is not the
      // master. There, a custom item whose `Type` is exactly "ContentPlaceHolder" is protected,
      // with case-sensitive matching.
      if (masterContentSvc == null || reportItem == null || masterContentSvc.IsMaster || !(reportItem is CustomReportItem customReportItem))
        return false;
      string type = customReportItem.Type;
      return string.Compare(type, "ContentPlaceHolder", false) == 0;
    }

    public static bool IsMasterReport(PageReport report)
    {
      if (report == null || report.Site == null)
        return false;
      return report.Site.GetService(typeof (IMasterContentService)) is IMasterContentService service && service.IsMaster;
    }

    /// <summary>
    /// A tool must first be a registered toolbox item. Content placeholders are then allowed only
    /// in master reports and `OverflowPlaceHolder` only in FPL reports. All other registered tools
    /// are allowed.
    /// </summary>
    public static bool GetToolSupported(PageReport report, Type toolType)
    {
      if (report == null || toolType == (Type) null || !(GlobalServices.Instance.GetService(typeof (ActiveReportsServiceKey)) is ActiveReportsServiceKey service) || !service.IsToolboxItem(toolType))
        return false;
      if (toolType == typeof (ContentPlaceHolderDesigner))
        return DesignerHelpers.IsMasterReport(report);
      return !(toolType == typeof (OverflowPlaceHolder)) || DesignerHelpers.IsFplReport((object) report);
    }

    /// <summary>
    /// Depth-first search through designer controls for a content placeholder owned by the child
    /// report. It stops at the first match. Controls that are not `ReportComponentDesigner`s end
    /// their branch, because the recursive call returns false for null.
    /// </summary>
    public static bool ContainsChildContentPlaceHolder(ReportComponentDesigner root)
    {
      if (root == null || root.MasterContentService == null)
        return false;
      switch (root)
      {
        case ContentPlaceHolderDesigner _:
          if (root.MasterContentService.GetOwner(root.Component) == ItemOwners.Child)
            return true;
          break;
      }
      foreach (Control control in root.Controls)
      {
        if (DesignerHelpers.ContainsChildContentPlaceHolder(control as ReportComponentDesigner))
          return true;
      }
      return false;
    }

    public static bool IsInMasterReport(IMasterContentService masterContentSvc)
    {
      // A non-empty `MasterReport` name means the current report is built on a master.
      return masterContentSvc != null && !string.IsNullOrEmpty(masterContentSvc.MasterReport);
    }

    internal static bool CanAcceptRequiresDesigner(Type t)
    {
      return t == typeof (CustomReportItem);
    }

    /// <summary>
    /// The listed designer types, such as content placeholders, formatted text, barcodes, text
    /// inputs and checkbox inputs, are always allowed. Other types must be `ReportItem` subtypes
    /// other than `CustomReportItem`, `Subreport` and `TableOfContents`. Types deriving directly
    /// from `DataRegion` are also refused, and only the immediate base type is checked.
    /// </summary>
    public static bool IsItemAllowedInHeaderFooter(Type type)
    {
      if (type == (Type) null)
        return false;
      if (type == typeof (ContentPlaceHolderDesigner) || type == typeof (FormattedTextDesigner) || (type == typeof (BarcodeDesigner) || type == typeof (TextInputDesigner)) || type == typeof (CheckboxInputDesigner))
        return true;
      return DesignerHelpers.IsIntrinsicReportItem(type) && !(type == typeof (CustomReportItem)) && (!(type.BaseType == typeof (DataRegion)) && !(type == typeof (Subreport))) && type != typeof (TableOfContents);
    }
  }
}
