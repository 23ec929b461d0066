/*
 * Static helpers that let a designer surface read and change grid settings and find where an item
 * sits relative to the body. The grid getters and setter reach the root report's ReportDesigner
 * through the designer host, but only when the designer's report is a PageReport. For other
 * reports they change nothing, or return an empty string, false or the designer's own grid mode.
 * The Set…Size methods fill a SnapPoint2 by adding offsets while they walk up the Parent chain to
 * a body designer, or, for report items, to a header or footer designer.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class DesignerGridHelpers
	{
		public static object QueryActionValue(Designer design, DesignerAction action) => design.QueryActionValue(action);

		public static IEnumerable GetAvailableFontNames() => FontCatalog.NameList;

		public static IEnumerable GetAvailableFontSizes() => FontCatalog.SizeList;

		/// <summary>
		/// The string becomes a Length through an explicit cast and is stored on the root report
		/// designer.
		/// </summary>
		public static void SetGridSpacing(Designer design, string value)
		{
			if (!(design.Report is PageReport report))
				return;
			((ReportDesigner)design.DesignerHost.GetDesigner((IComponent)report.Report)).GridSpacing = (Length)value;
		}

		public static string GetGridSpacing(Designer design)
		{
			if (!(design.Report is PageReport report))
				return string.Empty;
			return ((ReportDesigner)design.DesignerHost.GetDesigner((IComponent)report.Report)).GridSpacing.ToString();
		}

		public static bool DdrDrawGrid(Designer design)
		{
			if (!(design.Report is PageReport report))
				return false;
			return ((ReportDesigner)design.DesignerHost.GetDesigner((IComponent)report.Report)).DrawGrid;
		}

		public static GridMode DdrGridMode(Designer design)
		{
			if (!(design.Report is PageReport report))
				return design.GridMode;
			return ((ReportDesigner)design.DesignerHost.GetDesigner((IComponent)report.Report)).GridMode;
		}

		public static Length MinGridSpacing => ConversionService.MinGridSpacing;

		public static Length MaxGridSpacing => ConversionService.MaxGridSpacing;

		/// <summary>
		/// Sums the top and left of each ancestor up to the nearest body or header/footer designer.
		/// Example: an item at top 2 in a container at top 3 that sits directly in the body gets
		/// top 5, and its bottom is 5 plus its height.
		/// </summary>
		internal static SnapPoint2 SetReportItemSize(
		  SnapPoint2 bounds,
		  ReportComponentDesigner item)
		{
			bounds.ComponentTop = item.ComponentTop;
			bounds.ComponentLeft = item.ComponentLeft;
			bounds.ComponentRight = item.ComponentLeft + item.ComponentWidth;
			bounds.ComponentBottom = item.ComponentTop + item.ComponentHeight;
			if (!(item is BodyDesigner) && !(item is HeaderFooterDesigner))
			{
				ReportComponentDesigner current = item;
				while (!(current.Parent is BodyDesigner) && !(current.Parent is HeaderFooterDesigner))
				{
					// A cell in a table-like region takes its offset from its CurrentLocation, not
					// only from the containers' own top and left.
					if (current.Parent is TableDesigner || current.Parent is TablixDesigner || current.Parent is MatrixDesigner)
					{
						DesignPoint currentLocation = ((ReportItemDesigner)current).CurrentLocation;
						bounds.ComponentTop += currentLocation.Top;
						bounds.ComponentLeft += currentLocation.Left;
					}
					else if (current.Parent is BandedListDesigner bandedList)
					{
						// Bands stack vertically, so the heights of the bands above the one
						// holding the item are added. With bands of height 1 and 2 and the item in
						// the second band, top grows by 1. If no band holds the item, every band's
						// height is added.
						foreach (DdrDesigner.Designers.BandedList.Band band in bandedList.GetBands())
						{
							if (band.ReportItems.Any(c => ReferenceEquals(c, current.Component)))
								break;
							bounds.ComponentTop += band.Height;
						}
					}
					current = current.Parent;
					// A null parent ends the walk, so an item with no body or header/footer
					// ancestor gets the sum over all the ancestors it has.
					if (current == null)
						break;
					bounds.ComponentTop += current.ComponentTop;
					bounds.ComponentLeft += current.ComponentLeft;
				}
			}
			// Right and bottom are worked out again from the summed top-left, so they include
			// every offset added in the loop.
			bounds.ComponentRight = bounds.ComponentLeft + item.ComponentWidth;
			bounds.ComponentBottom = bounds.ComponentTop + item.ComponentHeight;
			return bounds;
		}

		internal static SnapPoint2 SetColumnItemSize(
		  SnapPoint2 bounds,
		  ReportComponentDesigner item)
		{
			// The item's own left is added before the loop, and each ancestor's left below the
			// body in it. The loop needs a BodyDesigner ancestor and fails on a null parent.
			bounds.ComponentLeft += item.ComponentLeft;
			for (ReportComponentDesigner reportComponentDesigner = item; !(reportComponentDesigner.Parent is BodyDesigner); reportComponentDesigner = reportComponentDesigner.Parent)
			{
				bounds.ComponentLeft += reportComponentDesigner.Parent.ComponentLeft;
				bounds.ComponentRight += reportComponentDesigner.Parent.ComponentLeft;
			}
			// The right edge moves by the item's own left as well as the ancestor offsets.
			bounds.ComponentRight += item.ComponentLeft;
			return bounds;
		}

		/// <summary>
		/// Vertical counterpart of SetColumnItemSize. Example: incoming top 0 and bottom 1, an item
		/// at top 2 and one parent at top 3 under the body give top 5 and bottom 6.
		/// </summary>
		internal static SnapPoint2 SetRowItemSize(
		  SnapPoint2 bounds,
		  ReportComponentDesigner item)
		{
			bounds.ComponentTop += item.ComponentTop;
			for (ReportComponentDesigner reportComponentDesigner = item; !(reportComponentDesigner.Parent is BodyDesigner); reportComponentDesigner = reportComponentDesigner.Parent)
			{
				bounds.ComponentTop += reportComponentDesigner.Parent.ComponentTop;
				bounds.ComponentBottom += reportComponentDesigner.Parent.ComponentTop;
			}
			bounds.ComponentBottom += item.ComponentTop;
			return bounds;
		}
	}
}
