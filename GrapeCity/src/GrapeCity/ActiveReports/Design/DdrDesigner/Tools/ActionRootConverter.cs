/*
 * Produces the property-grid display text for an action value. ConvertTo classifies a
 * PageReportModel.Action through DesignAction.GetActionType and maps each recognised kind to a
 * localized resource string. Any value that is not an Action gets a fixed label instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <exclude/>
    internal sealed class ActionRootConverter : TypeConverter
    {
        /// <exclude/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var action = value as PageReportModel.Action;
            if (action != null)
            {
                string str;
                // Any DesignActionType value without its own case falls to the default branch and
                // shows the localized "none" text.
                switch (DesignAction.GetActionType(action))
                {
                    case DesignActionType.Bookmark:
                        str = CommonResources.ActionRootConverter_Bookmark;
                        break;
                    case DesignActionType.Drillthrough:
                        str = CommonResources.ActionRootConverter_Drillthrough;
                        break;
                    case DesignActionType.Slice:
                        str = CommonResources.ActionRootConverter_Slice;
                        break;
                    case DesignActionType.Hyperlink:
                        str = CommonResources.ActionRootConverter_Hyperlink;
                        break;
                    case DesignActionType.ApplyParameters:
                        str = CommonResources.ActionRootConverter_ApplyParameters;
                        break;
                    default:
                        str = CommonResources.ActionRootConverter_None;
                        break;
                }
                return str;
            }
            // Non-Action values, null included, get this literal text. destinationType is never
            // checked in this method, so the result is always a string.
            return "(Action)";
        }
    }
}
