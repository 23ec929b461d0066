/*
 * Static designer helpers for a page report: they find which section of a multi-section report
 * holds a component, decide whether items and glyphs are on the active layer and visible, check
 * lengths, format colors, find the selected report component, and split field paths into tree
 * segments. The larger part manages per-language localization resources, each keyed as
 * "ItemName.PropertyName". To copy items with their translations,
 * GetSerializedLocalizationResources first gathers the entries of an item tree.
 * GetItemsMapForLocalizationResources then maps the names found in those entries to items in a
 * target tree. ApplyLocalizationResources writes each value again under the mapped item's current
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using DataSource=GrapeCity.ActiveReports.PageReportModel.DataSource;
using Graphics=GrapeCity.ActiveReports.Drawing.Graphics;
using Image=GrapeCity.ActiveReports.PageReportModel.Image;
using Tablix=GrapeCity.ActiveReports.PageReportModel.Tablix;
using BackgroundRepeat = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static partial class ReportDesignHelpers
  {
    internal static int GetSectionIndex(IComponent component)
    {
      // Anything that is not a ReportComponent counts as section 0.
      ReportComponent reportComponent = component as ReportComponent;
      if (reportComponent == null)
        return 0;
      // The loop climbs the parent chain until it reaches a ReportSection or runs out, so
      // sectionParent ends as the component directly under the section, such as its Body or page
      // header/footer.
      IReportComponentContainer reportComponentContainer = reportComponent.Parent;
      ReportComponent sectionParent = reportComponent;
      for (; reportComponentContainer != null && !(reportComponentContainer is ReportSection); reportComponentContainer = reportComponentContainer.Parent)
        sectionParent = reportComponentContainer as ReportComponent;
      // Only components under a Body or PageHeaderFooter have a section index. Other containers
      // fall back to 0.
      if (!(sectionParent is Body) && !(sectionParent is PageHeaderFooter))
        return 0;
      ReportDefinitionDesigner definitionDesigner = GetReportDefinitionDesigner(component);
      if (definitionDesigner == null)
        return 0;
      // The result is the number of section designers that come before the one whose component is
      // sectionParent. For an item in the Body of the third section, the first two designers do
      // not match, so the result is 2. If no designer matches, the result is the total number of
      // designers.
      var designers = definitionDesigner.SectionsPanel.Controls.OfType<SectionDesigner>().TakeWhile(designer => designer.Component != sectionParent);
      return designers.Count();
    }

    internal static bool IsMultiSectionReport(IComponent component)
    {
      var reportDefinitionDesigner = GetReportDefinitionDesigner(component);
      if (reportDefinitionDesigner == null)
        return false;
      // A report counts as multi-section only when its sections panel holds at least two
      // SectionDesigner controls. Without a definition designer the answer is false.
      return reportDefinitionDesigner.SectionsPanel.Controls.OfType<SectionDesigner>().Count() > 1;
    }

    /// <summary>
    /// Matches the text against the enum member names without regard to case and culture, so
    /// "repeatx" gives RepeatX. Null, empty or unknown text gives NoRepeat.
    /// </summary>
    internal static BackgroundRepeat ParseRepeatOption(string value)
    {
      if (string.IsNullOrEmpty(value))
        return BackgroundRepeat.NoRepeat;
      var backgroundRepeat = BackgroundRepeat.NoRepeat;
      if (string.Compare(value, BackgroundRepeat.NoRepeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
      {
        backgroundRepeat = BackgroundRepeat.NoRepeat;
      }
      else if (string.Compare(value, BackgroundRepeat.Repeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
      {
        backgroundRepeat = BackgroundRepeat.Repeat;
      }
      else if (string.Compare(value, BackgroundRepeat.RepeatX.ToString(), true, CultureInfo.InvariantCulture) == 0)
      {
        backgroundRepeat = BackgroundRepeat.RepeatX;
      }
      else if (string.Compare(value, BackgroundRepeat.RepeatY.ToString(), true, CultureInfo.InvariantCulture) == 0)
      {
        backgroundRepeat = BackgroundRepeat.RepeatY;
      }
      return backgroundRepeat;
    }

    /// <summary>
    /// Checks the value against the class's default LengthMin..LengthMax range.
    /// </summary>
    public static void ValidateLength(string paramName, Length value)
    {
      ValidateLength(paramName, value, LengthMin, LengthMax);
    }

    public static void ValidateLength(string paramName, Length value, Length min, Length max)
    {
      // An empty length is accepted without any unit or range check.
      if (value == Length.Empty)
        return;
      if (!value.IsValid)
      {
        var resourceValidateLengthUnit = CommonResources.InvalidLengthUnit;
        throw new ArgumentOutOfRangeException(paramName, resourceValidateLengthUnit);
      }
      // The value and both bounds are compared in twips, so lengths in different units can be
      // compared. Both bounds are inclusive.
      if (value.ToTwips() < min.ToTwips() || value.ToTwips() > max.ToTwips())
      {
        var resourceValidateLengthOutOfRange = string.Format(CommonResources.InvalidLengthUnitRange,
          min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
        throw new ArgumentOutOfRangeException(paramName, resourceValidateLengthOutOfRange);
      }
    }

    /// <summary>
    /// Named colors keep their name. Other colors use System.Drawing's hex ARGB name, so "ff336699"
    /// becomes "#336699" and the alpha digits are dropped.
    /// </summary>
    public static string ToDdrColor(Color color)
    {
      if (color.IsNamedColor)
        return color.Name;
      // When the hex name is not exactly eight characters, an empty string is returned instead of
      // a color.
      return color.Name.Length != 8 ? string.Empty : "#" + color.Name.Substring(2, 6);
    }

    /// <summary>
    /// An item is active only when it is on the active layer and its layer is visible in the
    /// designer. Both checks treat null, FixedPage and content placeholders as passing.
    /// </summary>
    public static bool IsActiveItem(Glyph glyph)
    {
      return IsActiveLayerItem(glyph) && GetDesignerVisible(glyph);
    }

    public static bool IsActiveItem(ReportItem item)
    {
      return IsActiveLayerItem(item) && GetDesignerVisible(item);
    }

    public static bool IsActiveLayerItem(Glyph glyph)
    {
      // A null glyph, or one whose component is not a ReportItem, counts as being on the active
      // layer.
      return glyph == null || IsActiveLayerItem(glyph.Component as ReportItem);
    }

    public static bool IsActiveLayerItem(ReportItem item)
    {
      // Fixed pages and content placeholders belong to every layer for editing purposes.
      if (item == null || item is FixedPage)
        return true;
      if (IsContentPlaceHolder(item))
        return true;
      Layer activeLayer = GetActiveLayer(item.Site);
      // The item's layer name must equal the designer's active layer name, ignoring case. If no
      // active layer can be resolved, the item is inactive.
      return activeLayer != null && string.Equals(activeLayer.Name, item.LayerName, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool GetDesignerVisible(Glyph glyph)
    {
      return glyph == null || GetDesignerVisible(glyph.Component as ReportItem);
    }

    public static bool GetDesignerVisible(ReportItem item)
    {
      if (item == null || item is FixedPage || IsContentPlaceHolder(item))
        return true;
      // An item without a site cannot reach the report's layer list, so it is treated as hidden.
      if (item.Site == null)
        return false;
      Layer layer = GetLayer(item.Site, item.LayerName);
      // An item whose layer name matches no layer in the report is hidden.
      return layer != null && layer.DesignerVisible;
    }

    /// <summary>
    /// A null report skips the license check and counts as visible. The ReportItem overload would
    /// use the report without a null check.
    /// </summary>
    public static bool GetDesignerDataFieldVisible(Glyph glyph, PageReport report)
    {
      return glyph == null || report == null || GetDesignerDataFieldVisible(glyph.Component as ReportItem, report);
    }

    public static bool GetDesignerDataFieldVisible(ReportItem item, PageReport report)
    {
      // Below the professional or trial license level, data-field visibility is not restricted, so
      // every item is visible.
      if (!ReportExtensions2.IsProfessionalOrTrial(report.LicenseLevel)) return true;
      if (item == null || item is FixedPage || IsContentPlaceHolder(item))
        return true;
      if (item.Site == null)
        return false;
      Layer layer = GetLayer(item.Site, item.LayerName);
      return layer != null && layer.DesignerDataFieldVisible;
    }

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    private static Layer GetActiveLayer(IServiceProvider provider)
    {
      // The report comes from the service provider, and the layer name comes from the report
      // designer's ActiveLayer. Both must be present to find a layer.
      var report = GetReportFromServiceProvider(provider);
      var definitionDesigner = GetReportDefinitionDesigner(report);
      if (definitionDesigner == null)
        return null;
      return report.Layers
        .FirstOrDefault(layer => string.Equals(layer.Name, definitionDesigner.ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase));
    }

	[SuppressMessage("ReSharper", "ArrangeThisQualifier")]
    private static Layer GetLayer(IServiceProvider provider, string name)
    {
      // Copies the name into a local that the lambda below captures. Matching ignores case, and
      // the first layer with that name wins.
      string layerName = name;
      var report = GetReportFromServiceProvider(provider);
      if (report == null)
        return null;
      return report.Layers
        .FirstOrDefault(layer => string.Equals(layer.Name, layerName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Placeholders are found by the CustomReportItem Type string alone, matched exactly and with
    /// case.
    /// </summary>
    public static bool IsContentPlaceHolder(this ReportItem item)
    {
      CustomReportItem customReportItem = item as CustomReportItem;
      return customReportItem != null && customReportItem.Type == "ContentPlaceHolder";
    }

    private static bool IsBandedList(CustomReportItem item)
    {
      return item != null && string.Equals(item.Type, "BandedList");
    }

    private static bool IsCalendar(CustomReportItem item)
    {
      return item != null && string.Equals(item.Type, "Calendar");
    }

    /// <summary>
    /// Returns null unless the context supplies both a designer host and a selection service.
    /// </summary>
    public static IReportComponent GetSelectedComponent(ITypeDescriptorContext context)
    {
      if (!(GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) is IDesignerHost))
        return null;
      ISelectionService selectionService = GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
      if (selectionService == null)
        return null;
      // The primary selection is resolved in order: as a report component itself, then as the
      // parent of a report-item child, then as the component of a tablix member designer. If none
      // applies, the result is null.
      var selectedComponent = selectionService.PrimarySelection as IReportComponent;
      if (selectedComponent == null)
      {
        IReportItemChild primarySelection = selectionService.PrimarySelection as IReportItemChild;
        if (primarySelection != null)
          selectedComponent = primarySelection.Parent;
        if (selectedComponent == null)
        {
          TxMemberDesigner txMemberDesigner = selectionService.PrimarySelection as TxMemberDesigner;
          if (txMemberDesigner != null)
            selectedComponent = txMemberDesigner.Component;
        }
      }
      return selectedComponent;
    }

    /// <summary>
    /// Builds a new collection and leaves the source unchanged. Property order is kept, and names
    /// are matched exactly with case by string equality.
    /// </summary>
    public static PropertyDescriptorCollection ExcludeByName(this PropertyDescriptorCollection properties, params string[] names)
    {
      ArrayList arrayList = new ArrayList();
      ArrayList arrayList2 = new ArrayList((ICollection)names);
      foreach (PropertyDescriptor propertyDescriptor in properties)
      {
        if (!arrayList2.Contains((object)propertyDescriptor.Name))
          arrayList.Add((object)propertyDescriptor);
      }
      return new PropertyDescriptorCollection((PropertyDescriptor[])arrayList.ToArray(typeof (PropertyDescriptor)));
    }

    /// <summary>
    /// Searches depth-first in pre-order: a node is tested before its children, and each child's
    /// subtree is searched fully before the next sibling. The first exact, case-sensitive match
    /// wins. The result is null when nothing matches.
    /// </summary>
    public static TreeNode FindByText(this TreeNodeCollection nodes, string text)
    {
      TreeNode result = null;
      foreach (TreeNode treeNode in nodes)
      {
        if (treeNode.Text == text)
          return treeNode;
        result = FindByText(treeNode.Nodes, text);
        if (result != null)
          break;
      }
      return result;
    }

    [SuppressMessage("ReSharper", "RedundantAssignment")]
    internal static TreeNodeInfo[] SmartSplit(string path)
    {
      List<TreeNodeInfo> treeNodeInfoList = new List<TreeNodeInfo>();
      // num is the start index of the current segment. flag1 is true outside brackets, where
      // splitting is allowed. flag2 is true outside single quotes. flag3 marks that the previous
      // character was a backslash.
      int num = 0;
      bool flag1 = true;
      bool flag2 = true;
      bool flag3 = false;
      for (int index = 0; index < path.Length; ++index)
      {
        if (!flag3)
        {
          switch (path[index])
          {
            case '\'':
              // Quotes only change whether a ']' ends the bracket. A dot inside quotes but outside
              // brackets still splits.
              flag2 = !flag2;
              continue;
            case '.':
              // A dot ends the current segment, records "." as its separator, and starts the next
              // segment after the dot.
              if (flag1)
              {
                string text = path.Substring(num, index - num);
                treeNodeInfoList.Add(new TreeNodeInfo()
                {
                  Name = text,
                  Separator = "."
                });
                num = index + 1;
                continue;
              }
              continue;
            case '[':
              // A '[' ends any non-empty segment before it without a separator. The new segment
              // starts at the '[' itself so the bracket text stays together. After a dot, num
              // equals index, so no empty segment is added.
              if (flag1 && num < index)
              {
                string text = path.Substring(num, index - num);
                treeNodeInfoList.Add(new TreeNodeInfo()
                {
                  Name = text
                });
                num = index;
              }
              flag1 = false;
              continue;
            case '\\':
              // A backslash makes the loop skip the next character, so an escaped quote, bracket
              // or dot has no effect.
              flag3 = true;
              continue;
            case ']':
              // A ']' inside quotes is part of the key and does not close the bracket.
              if (!flag2)
                continue;
              flag1 = true;
              continue;
            default:
              continue;
          }
        }
        else
          flag3 = false;
      }
      // The remaining text is always added as the last segment. An empty path gives one empty
      // segment, and a trailing dot gives an empty final segment.
      treeNodeInfoList.Add(new TreeNodeInfo()
      {
        Name = path.Substring(num, path.Length - num)
      });
      return treeNodeInfoList.ToArray();
    }

    internal static T GetLocalizedValue<T>(Report report, string itemName, string propertyName, T defaultValue, ValueParser<T> parser)
    {
      // Without a report or a language expression, the default is returned. The lookup uses the
      // current language's resource set and the key "item.property", and only a found value goes
      // through the parser.
      if (report == null || IsEmptyExpression(report.Language))
        return defaultValue;
      string resourceValue = report.LocalizationResources[(string)report.Language].GetResourceValue(string.Format("{0}.{1}", itemName, propertyName));
      if (resourceValue != null)
        return parser(resourceValue);
      return defaultValue;
    }

    internal static bool SetLocalizedValue(Report report, string itemName, string propertyName, object value)
    {
      // Writes to the report's current language only. The overload below takes an explicit
      // language.
      if (report == null || IsEmptyExpression(report.Language))
        return false;
      return SetLocalizedValue(report, report.Language.ToString(), itemName, propertyName, value);
    }

    internal static bool SetLocalizedValue(Report report, string language, string itemName, string propertyName, object value)
    {
      if (report == null || string.IsNullOrEmpty(language))
        return false;
      // The value is stored as text through ToString, so value must not be null.
      report.LocalizationResources[language].AddResourceValue(string.Format("{0}.{1}", itemName, propertyName), value.ToString());
      return true;
    }

    internal static void RemoveLocalizedValues(Report report, string itemName, string[] propertyNames)
    {
      if (report == null || propertyNames.Length == 0)
        return;
      // The keys are built once and then removed from every language's resource set.
      string[] array = new string[propertyNames.Length];
      for (int index = 0; index < propertyNames.Length; ++index)
        array[index] = string.Format("{0}.{1}", itemName, propertyNames[index]);
      foreach (KeyValuePair<string, LocalizationResource> keyValuePair in report.LocalizationResources)
      {
        LocalizationResource localizationResource = keyValuePair.Value;
        for (int index = 0; index < propertyNames.Length; ++index)
          localizationResource.RemoveResourceValue(array[index]);
      }
    }

    /// <summary>
    /// Renames the keys of the given properties from oldItemName to newItemName in every language,
    /// so translations follow an item rename.
    /// </summary>
    internal static void MoveLocalizedValues(Report report, string oldItemName, string newItemName, string[] propertyNames)
    {
      if (report == null || propertyNames.Length == 0)
        return;
      int length = propertyNames.Length;
      string[] array1 = new string[length];
      string[] array2 = new string[length];
      for (int index = 0; index < length; ++index)
      {
        array1[index] = string.Format("{0}.{1}", oldItemName, propertyNames[index]);
        array2[index] = string.Format("{0}.{1}", newItemName, propertyNames[index]);
      }
      foreach (KeyValuePair<string, LocalizationResource> keyValuePair in report.LocalizationResources)
      {
        LocalizationResource localizationResource = keyValuePair.Value;
        for (int index = 0; index < length; ++index)
        {
          // The value is read before the old key is removed, so it can be written back under the
          // new key.
          string resourceValue = localizationResource.GetResourceValue(array1[index]);
          localizationResource.RemoveResourceValue(array1[index]);
          localizationResource.AddResourceValue(array2[index], resourceValue);
        }
      }
    }

    internal static void RemoveLocalizedResources(ReportItem item)
    {
      if (item == null)
        return;
      PageReport reportDefinition = GetReportDefinition(item);
      if (reportDefinition == null)
        return;
      // Resources are removed for the item and for every item nested below it.
      RemoveLocalizedResourcesRecursive(reportDefinition.Report, item);
    }

    private static void RemoveLocalizedResourcesRecursive(Report report, ReportComponent component)
    {
      if (report == null || component == null)
        return;
      // Only images and text items have localized properties. For other components the name list
      // is null and nothing is removed at this level.
      string[] localizedPropertyNames = GetLocalizedPropertyNames(component);
      if (localizedPropertyNames != null)
        RemoveLocalizedValues(report, ((ReportItem)component).Name, localizedPropertyNames);
      IRdlContainer rdlContainer = component as IRdlContainer;
      IReportComponentContainer reportComponentContainer;
      // A component that is an IRdlContainer recurses through its ReportItems and returns. Only
      // other components fall back to the generic IReportComponentContainer children.
      if (rdlContainer == null)
      {
        reportComponentContainer = component as IReportComponentContainer;
        if (reportComponentContainer == null)
          return;
      }
      else
      {
        foreach (ReportItem reportItem in rdlContainer.ReportItems)
          RemoveLocalizedResourcesRecursive(report, reportItem);
        return;
      }
      foreach (ReportComponent reportComponent in reportComponentContainer.Components)
        RemoveLocalizedResourcesRecursive(report, reportComponent);
    }

    /// <summary>
    /// Image is tested before TextItem, so images get the three image properties. A null result
    /// means the component has no localizable properties.
    /// </summary>
    private static string[] GetLocalizedPropertyNames(ReportComponent component)
    {
      if (component is Image)
        return new string[3]
        {
          "Value",
          "Source",
          "MIMEType"
        };
      if (component is TextItem)
        return new string[1]
        {
          "Value"
        };
      return null;
    }

    /// <summary>
    /// Returns null when the item or its report definition is missing. Otherwise it returns a
    /// resource set, which may be empty, covering the item and its nested items.
    /// </summary>
    internal static SerializedLocalizationResources GetSerializedLocalizationResources(ReportItem item)
    {
      if (item == null)
        return null;
      PageReport reportDefinition = GetReportDefinition(item);
      if (reportDefinition == null)
        return null;
      SerializedLocalizationResources localizationResources = new SerializedLocalizationResources();
      FillLocalizationResourcesRecursive(localizationResources, reportDefinition.Report, item);
      return localizationResources;
    }

    private static void FillLocalizationResourcesRecursive(SerializedLocalizationResources resources, Report report, ReportItem item )
    {
      if (resources == null || report == null || item == null)
        return;
      // Items without localizable properties add nothing, but their children are still visited
      // when they are containers.
      string[] localizedPropertyNames = GetLocalizedPropertyNames(item);
      IRdlContainer rdlContainer;
      if (localizedPropertyNames != null)
      {
        SerializedLocalizationResources localizationResources = GetItemSerializedLocalizationResources(report, item.Name, localizedPropertyNames);
        resources.Merge(localizationResources);
      }
      rdlContainer = item as IRdlContainer;
      if (rdlContainer == null)
        return;
      foreach (ReportItem childItem in rdlContainer.ReportItems)
        FillLocalizationResourcesRecursive(resources, report, childItem);
    }

    /// <summary>
    /// Gathers, per language, every existing "item.property" value. If only the "fr" set has
    /// "TextBox1.Value", the result is {"fr": {"TextBox1.Value": value}}. Languages with no matches
    /// are left out, and null is returned when no language has any.
    /// </summary>
    private static SerializedLocalizationResources GetItemSerializedLocalizationResources(Report report, string itemName, string[] propertyNames)
    {
      if (report == null)
        return null;
      SerializedLocalizationResources localizationResources = new SerializedLocalizationResources();
      foreach (KeyValuePair<string, LocalizationResource> values in report.LocalizationResources)
      {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (string str1 in propertyNames)
        {
          string str2 = string.Format("{0}.{1}", itemName, str1);
          string resourceValue = values.Value.GetResourceValue(str2);
          if (resourceValue != null)
            dictionary[str2] = resourceValue;
        }
        if (dictionary.Count > 0)
          localizationResources[values.Key] = dictionary;
      }
      if (localizationResources.Count != 0)
        return localizationResources;
      return null;
    }

    /// <summary>
    /// Every input must be present and non-empty. The item is used only to reach its report
    /// definition, into which all entries are written.
    /// </summary>
    internal static void ApplyLocalizationResources(SerializedLocalizationResources resources, ReportItem item, IDictionary<string, ReportItem> itemsMap)
    {
      if (resources == null || resources.Count == 0 || item == null || (itemsMap == null || itemsMap.Count == 0))
        return;
      PageReport reportDefinition = GetReportDefinition(item);
      if (reportDefinition == null)
        return;
      ApplyLocalizationResourcesRecursive(resources, reportDefinition.Report, itemsMap);
    }

    private static void ApplyLocalizationResourcesRecursive(SerializedLocalizationResources resources, Report report, IDictionary<string, ReportItem> itemsMap)
    {
      if (resources == null || report == null || itemsMap == null)
        return;
      // The outer key is the language and the inner entries map "ItemName.Property" to its value.
      foreach (KeyValuePair<string, Dictionary<string, string>> keyValuePair in (Dictionary<string, Dictionary<string, string>>)resources)
      {
        string key = keyValuePair.Key;
        foreach (KeyValuePair<string, string> keyValuePair1 in keyValuePair.Value)
        {
          string key1 = keyValuePair1.Key;
          // The key is split at the first dot only, so the item name cannot contain a dot but the
          // property part keeps any further dots. Keys without a dot are skipped.
          int separatorIndex = key1.IndexOf(".", StringComparison.Ordinal);
          if (separatorIndex != -1)
          {
            string oldItemName = key1.Substring(0, separatorIndex);
            string str1 = key1.Substring(separatorIndex + 1);
            // Every item name in the resources must be a key of itemsMap, or the indexer throws.
            // The value is stored under the mapped item's current name, so renamed copies get
            // their own translations.
            string str2 = itemsMap[oldItemName].Name;
            SetLocalizedValue(report, key, str2, str1, keyValuePair1.Value);
          }
        }
      }
    }

    internal static Dictionary<string, ReportItem> GetItemsMapForLocalizationResources(SerializedLocalizationResources resources, ReportItem item)
    {
      if (resources == null || item == null)
        return null;
      // Collects the distinct item names used in the resources, then the items in this tree whose
      // names appear among them.
      string[] itemNamesFromLocalizationResources = GetReportNamesInLocalizationResources(resources);
      List<ReportItem> itemsInLocalizationResourcesRecursive = new List<ReportItem>();
      FillReportItemsInLocalizationResourcesRecursive(itemsInLocalizationResourcesRecursive, item, itemNamesFromLocalizationResources);
      // Items are keyed by their names at this moment. If two items share a name, the later one in
      // pre-order wins. When nothing matches, the dictionary is empty.
      return itemsInLocalizationResourcesRecursive.Aggregate(new Dictionary<string, ReportItem>(), (map, reportItem) =>
      {
        map[reportItem.Name] = reportItem;
        return map;
      });
    }

    private static string[] GetReportNamesInLocalizationResources(SerializedLocalizationResources resources)
    {
      if (resources == null)
        return null;
      var hashSet = new HashSet<string>();
      foreach (KeyValuePair<string, Dictionary<string, string>> keyValuePair in (Dictionary<string, Dictionary<string, string>>)resources)
      {
        foreach (KeyValuePair<string, string> keyValuePair1 in keyValuePair.Value)
        {
          // Takes the text before the first dot as the item name, as
          // ApplyLocalizationResourcesRecursive does. The HashSet keeps one copy of a name that
          // appears in several languages.
          string localizationResource = keyValuePair1.Key.Split(new [] { '.' })[0];
          hashSet.Add(localizationResource);
        }
      }
      return hashSet.ToArray();
    }

    private static void FillReportItemsInLocalizationResourcesRecursive(IList<ReportItem> items, ReportItem item, string[] names)
    {
      if (item == null || names == null )
        return;
      // The item itself is tested before its children, so the list is in pre-order. Only
      // IRdlContainer items are searched further.
      if (names.Contains(item.Name))
        items.Add(item);
      var rdlContainer = item as IRdlContainer;
      if (rdlContainer == null) return;
      foreach (ReportItem reportItem in rdlContainer.ReportItems)
        FillReportItemsInLocalizationResourcesRecursive(items, reportItem, names);
    }
  }
}
