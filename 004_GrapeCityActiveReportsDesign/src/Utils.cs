/*
 * Builds a new report item for a designer host. Intrinsic item types are created and sited by the
 * host itself and get the default font. Any other type becomes a CustomReportItem that records the
 * type's name and its optional display name. That item gets the default font, then the type's
 * style defaults, and is sited last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design
{
  internal static partial class Utils
  {
    public static ReportItem CreateReportItem(IDesignerHost designerHost, Type reportItemType)
    {
      // Either argument null yields null rather than an exception.
      if (designerHost == null || reportItemType == null)
        return (ReportItem) null;
      if (Utils.IsIntrinsicReportItem(reportItemType))
      {
        ReportItem instance = designerHost.CreateComponent(reportItemType) as ReportItem;
        instance.Style.FontFamily = (ExpressionInfo) CommonResources.DefaultFontFamily;
        return instance;
      }
      // Non-intrinsic types are never instantiated; the item only carries their type name.
      CustomReportItem customReportItem = new CustomReportItem();
      customReportItem.Type = Utils.GetCustomItemTypeName(reportItemType);
      // The value is null when the attribute is absent, and an empty name is skipped.
      string name = ((DisplayNameAttribute) reportItemType.GetCustomAttribute<DisplayNameAttribute>())?.DisplayName;
      if (!string.IsNullOrEmpty(name))
        customReportItem.CustomProperties.Add(new CustomPropertyDefinition(DisplayName, ExpressionInfo.FromString(name)));
      // This runs before the style defaults, so a default keyed to a font-family property
      // overrides it.
      customReportItem.Style.FontFamily = (ExpressionInfo) CommonResources.DefaultFontFamily;
      IEnumerable<KeyValuePair<string, ExpressionInfo>> customItemStyleDefaults = Utils.GetCustomItemStyleDefaults(reportItemType);
      if (customItemStyleDefaults != null)
      {
        Style style = customReportItem.Style;
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties((object) style);
        foreach (KeyValuePair<string, ExpressionInfo> keyValuePair in customItemStyleDefaults)
        {
          // Keys are matched to Style property names, and a key with no matching property is
          // silently ignored.
          PropertyDescriptor propertyDescriptor = properties[keyValuePair.Key];
          if (propertyDescriptor != null)
            propertyDescriptor.SetValue((object) style, (object) keyValuePair.Value);
        }
      }
      // Siting happens only after the item is fully configured.
      Utils.SiteReportComponent(designerHost, customReportItem);
      return (ReportItem) customReportItem;
    }
  }
}
