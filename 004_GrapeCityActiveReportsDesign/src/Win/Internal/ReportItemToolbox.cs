/*
 * Provides toolbox entries and icons for page report items. An icon is found first through a fixed
 * mapping from model type to image. If that gives nothing, the icon is looked up as a resource
 * whose key is the type's short name, or, for custom items, the item's own type string. Configured
 * toolbox items take their resource key from the custom item type name that is derived from their
 * designer type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportItemToolbox : ToolboxItemProvider
    {
        protected override List<ToolboxItemInfo> GetToolboxItemInfos()
        {
            // For each report item type, the explicit mapping is tried first, then a resource
            // named after the type's short Name; if both miss, the entry gets a null image.
            return AllReportItems.Select(x => new ToolboxItemInfo(x, (Bitmap)(GetBitmapFromType(x) ?? GetBitmapFromType(x.Name)))).ToList();
        }

        protected override ToolboxItemInfo GetToolboxItemInfo(Configuration.ToolboxItemConfig toolboxItemConfig)
        {
            // The key comes from the configured designer type, not from a report item type, so it
            // goes straight to the resource lookup by name.
            string type = DesignerUtilities.GetCustomItemTypeName(Type.GetType(toolboxItemConfig.ReportItemDesignerType));
            return new ToolboxItemInfo(toolboxItemConfig, GetBitmapFromType(type));
        }

        /// <summary>
        /// When neither the type mapping nor the custom type key yields an image, the base
        /// provider's icon is used.
        /// </summary>
        public override System.Drawing.Image GetTypeImage(ReportItem reportItem)
        {
            return GetBitmapFromType(reportItem) ?? base.GetTypeImage(reportItem);
        }
        /// <summary>
        /// Matches exact types only, so a subclass of any listed type falls through to null.
        /// </summary>
        internal System.Drawing.Image GetBitmapFromType(Type type)
        {
            if (type == typeof(OverflowPlaceHolder))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_OverflowPlaceHolder;
            if (type == typeof(TextBox))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TextBox;
            if (type == typeof(CheckBox))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_CheckBox;
            if (type == typeof(PageReportModel.Chart))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Chart;
            // The model chart and the chart definition type are distinct types, and each gets its
            // own icon.
            if (type == typeof(Core.ReportItems.Chart.Definition.Chart))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_DV_Chart;
            if (type == typeof(Container))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Container;
            if (type == typeof(Line))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Line;
            if (type == typeof(PageReportModel.Image))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Image;
            if (type == typeof(List))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_List;
            if (type == typeof(Map))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Map;
            if (type == typeof(PageReportModel.Shape))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Shape;
            if (type == typeof(Subreport))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Subreport;
            if (type == typeof(PageReportModel.Table))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Table;
            if (type == typeof(TableOfContents))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TableOfContents;
            if (type == typeof(Tablix))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Tablix;
            if (type == typeof(Matrix))
                return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Matrix;
            return null;
        }

        /// <summary>
        /// The string is used as the resource key, so the name must match a resource entry in
        /// FlatExplorerImages.
        /// </summary>
        internal override Bitmap GetBitmapFromType(string type)
        {
            return (Bitmap)FlatExplorerImages.ResourceManager.GetObject(type);
        }
        /// <summary>
        /// Custom report items that the explicit mapping misses use their Type string as the
        /// resource key.
        /// </summary>
        private System.Drawing.Image GetBitmapFromType(ReportItem reportItem)
        {
            Type type = reportItem.GetType();
            System.Drawing.Image img = GetBitmapFromType(type);
            if (img != null)
                return img;
            if (reportItem is CustomReportItem custom)
            {
                return GetBitmapFromType(custom.Type);
            }
            return null;
        }
    }
}
