/*
 * Supplies the toolbox entries and the icons shown for report items in the page report designer.
 * Each icon is first looked up by exact model type in a fixed table of embedded images, and
 * failing that by a type name string in the same image resources. Custom report items use the
 * image named by their Type value. GetTypeImage falls back to the base provider when neither
 * lookup finds an image.
 */
#pragma warning disable 0618

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using Image = System.Drawing.Image;
using ToolboxItemConfig = GrapeCity.ActiveReports.Design.Configuration.ToolboxItemConfig;
using FlatExplorerImages = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemToolboxProvider : ReportItemToolboxProvider2
	{
		protected override List<ToolboxItemInfo> GetToolboxItemInfos()
		{
			// Each entry gets the type's table image, or else the resource named after the type's
			// short name, which may be null if no such resource exists.
			return AllReportItems.Select(type => new ToolboxItemInfo(type, (Bitmap)(GetBitmapFromType(type) ?? GetBitmapFromType(type.Name)))).ToList();
		}

		protected override ToolboxItemInfo GetToolboxItemInfo(ToolboxItemConfig config)
		{
			// The config names a designer type by string, and the helper turns the resolved type
			// into the custom item name used as the image resource key.
			var t = ReportDesignHelpers.GetCustomItemTypeName(System.Type.GetType(config.ReportItemDesignerType));
			return new ToolboxItemInfo(config, GetBitmapFromType(t));
		}

		public override Image GetTypeImage(ReportItem reportItem)
		{
			return GetBitmapFromType(reportItem) ?? base.GetTypeImage(reportItem);
		}

		/// <summary>
		/// Matches exact types only, so a subclass of a listed item gets null. The two Chart types
		/// are distinct model types with separate images.
		/// </summary>
		internal Image GetBitmapFromType(Type itemType)
		{
			if (itemType == typeof(OverflowPlaceHolder))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_OverflowPlaceHolder;
			}

			if (itemType == typeof(TextBox))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TextBox;
			}

			if (itemType == typeof(CheckBox))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_CheckBox;
			}

			if (itemType == typeof(GrapeCity.ActiveReports.PageReportModel.Chart))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Chart;
			}

			if (itemType == typeof(GrapeCity.ActiveReports.PageReportModel.DV.Chart))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_DV_Chart;
			}

			if (itemType == typeof(Container))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Container;
			}

			if (itemType == typeof(Line))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Line;
			}

			if (itemType == typeof(GrapeCity.ActiveReports.PageReportModel.Image))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Image;
			}

			if (itemType == typeof(List))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_List;
			}

			if (itemType == typeof(Map))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Map;
			}

			if (itemType == typeof(Shape))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Shape;
			}

			if (itemType == typeof(Subreport))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Subreport;
			}

			if (itemType == typeof(Table))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Table;
			}

			if (itemType == typeof(TableOfContents))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TableOfContents;
			}

			if (itemType == typeof(Tablix))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Tablix;
			}

			if (itemType == typeof(Matrix))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Matrix;
			}

			return null;
		}

		/// <summary>
		/// ResourceManager.GetObject returns null for a missing name, which callers treat as no
		/// image.
		/// </summary>
		internal override Bitmap GetBitmapFromType(string typeName)
		{
			return (Bitmap)FlatExplorerImages.ResourceManager.GetObject(typeName);
		}

		private Image GetBitmapFromType(ReportItem reportItem)
		{
			var rt = reportItem.GetType();
			var img = GetBitmapFromType(rt);
			if (img != null)
			{
				return img;
			}

			// CustomReportItem is not in the type table, so its Type value is used as the resource
			// name instead.
			var cri = reportItem as CustomReportItem;
			if (cri != null)
			{
				return GetBitmapFromType(cri.Type);
			}

			return null;
		}
	}
}
