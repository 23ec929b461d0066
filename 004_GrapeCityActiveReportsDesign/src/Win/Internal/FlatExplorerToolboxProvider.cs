/*
 * Supplies toolbox entries and report-item icons from the flat explorer image resources. Toolbox
 * entries look an image up by exact type and fall back to a resource named by the type's short
 * name. Configured entries use their custom item type name as the resource key. Icons for report
 * items go through a lock-guarded cache keyed by type and custom item type, and the base service's
 * image is used when none is found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using ToolboxItemInfo = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ToolboxItemInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FlatExplorerToolboxProvider : ReportItemToolboxService
	{
		/// <summary>
		/// Maps "full type name|custom type" to an image. Null results are cached too, so a failed
		/// lookup is not repeated.
		/// </summary>
		private readonly Dictionary<string, Image> _typeImages = new Dictionary<string, Image>();

		protected override List<ToolboxItemInfo> GetToolboxItemInfos()
		{
			// The exact type match is tried first. If it returns null, the resource named by the
			// type's short name is used: a type named X is looked up under "X".
			return AllReportItems.Select((Type x) => new ToolboxItemInfo(x, (Bitmap)(GetBitmapFromType(x) ?? GetBitmapFromType(x.Name)))).ToList();
		}

		protected override ToolboxItemInfo GetToolboxItemInfo(GrapeCity.ActiveReports.Design.Configuration.ToolboxItemConfig toolboxItemConfig)
		{
			// The configured designer type name is resolved with Type.GetType and mapped to a
			// custom item type name, which becomes the resource key.
			string customItemTypeName = CustomItemNames.GetCustomItemTypeName(Type.GetType(toolboxItemConfig.ReportItemDesignerType));
			return new ToolboxItemInfo(toolboxItemConfig, GetBitmapFromType(customItemTypeName));
		}

		public override Image GetTypeImage(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{
			// A flat image from the cache wins, and the base service's image is asked for only
			// when the cache holds null.
			return GetCachedBitmapFromType(reportItem) ?? base.GetTypeImage(reportItem);
		}

		private Image GetCachedBitmapFromType(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{
			// For a TextBox the key is its full name followed by "|", because the as-cast yields
			// null and concatenation treats null as empty. A CustomReportItem appends its Type, so
			// custom items of the same class get separate entries.
			string text = reportItem.GetType().FullName + "|" + (reportItem as GrapeCity.ActiveReports.PageReportModel.CustomReportItem)?.Type;
			// The dictionary is not thread-safe, so the lookup and the insert happen under one
			// lock.
			lock (_typeImages)
			{
				if (!_typeImages.TryGetValue(text, out var value))
				{
					value = GetBitmapFromType(reportItem);
					_typeImages[text] = value;
				}
				return value;
			}
		}

		/// <summary>
		/// Matching uses exact type equality, so a subclass of a listed type gets null here. The
		/// two Chart types map to different images.
		/// </summary>
		internal Image GetBitmapFromType(Type type)
		{
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_OverflowPlaceHolder;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.TextBox))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TextBox;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.CheckBox))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_CheckBox;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Chart))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Chart;
			}
			if (type == typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_DV_Chart;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Container))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Container;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Line))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Line;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Image))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Image;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.List))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_List;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Map))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Map;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Shape))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Shape;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Subreport))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Subreport;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Table))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Table;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.TableOfContents))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_TableOfContents;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Tablix))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Tablix;
			}
			if (type == typeof(GrapeCity.ActiveReports.PageReportModel.Matrix))
			{
				return FlatExplorerImages.GrapeCity_ActiveReports_PageReportModel_Matrix;
			}
			// Null tells callers to try their next lookup.
			return null;
		}

		internal override Bitmap GetBitmapFromType(string type)
		{
			// ResourceManager.GetObject returns null when no resource has that name.
			return (Bitmap)GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.ResourceManager.GetObject(type);
		}

		/// <summary>
		/// Tries the exact type match first, then the resource named by a custom item's Type
		/// string. Any other item yields null.
		/// </summary>
		private Image GetBitmapFromType(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{
			Type type = reportItem.GetType();
			Image bitmapFromType = GetBitmapFromType(type);
			if (bitmapFromType != null)
			{
				return bitmapFromType;
			}
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem)
			{
				return GetBitmapFromType(customReportItem.Type);
			}
			return null;
		}
	}
}
