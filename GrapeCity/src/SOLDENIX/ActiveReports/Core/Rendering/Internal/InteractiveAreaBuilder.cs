/*
 * Builds the clickable regions of a rendered report item (a toggle image, a sorting image and the
 * item's action) and appends them to the area's interactivity list. FillInteractivityMap drives
 * the work: toggle and sorting regions are made only when preRender is true, and an action region
 * whenever the item's action is not empty. Positions come from the area's bounds and the item's
 * padding, combined with the image sizes and offsets from RenderHelpers2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal static class InteractiveAreaBuilder
{
	public static void FillInteractivityMap(ITextMetricsProvider provider, IBoundedContent area, bool preRender)
	{
		IReportItem reportItem = area.ReportItem;
		if (reportItem == null)
		{
			return;
		}
		// The area's full bounds; the action region uses them unchanged unless a toggle region
		// exists.
		RectangleF value = (RectangleF)area.Bounds.ToRect();
		RectangleF nextAreaBounds;
		InteractiveArea nextArea;
		if (!preRender)
		{
			RectangleF bounds = RectangleF.Empty;
			nextArea = null;
			nextAreaBounds = bounds;
		}
		else
		{
			(RectangleF, InteractiveArea) tuple = CreateToggleArea(area);
			nextAreaBounds = tuple.Item1;
			nextArea = tuple.Item2;
		}
		InteractiveArea sortingArea = (preRender ? CreateSortingArea(provider, area) : null);
		// With a toggle, the action region runs from the toggle image's right edge to the area's
		// right edge at full height, so the two do not overlap. Example: area from 0 to 2000 with
		// the toggle ending at 300 gives an action region starting at 300 with width 1700. Null
		// regions are dropped before the count check.
		InteractiveArea[] redefinedAreas = new InteractiveArea[3]
		{
			nextArea,
			sortingArea,
			reportItem.Action.IsActionEmpty() ? null : InteractiveArea.CreateAction(RegionEx.CreateRegion(nextArea != null ? new RectangleF(nextAreaBounds.Right, value.Top, value.Right - nextAreaBounds.Right, value.Height) : value), reportItem.Action, null)
		}.Where((InteractiveArea a) => a != null).ToArray();
		if (redefinedAreas.Length == 0)
		{
			return;
		}
		IList<InteractiveArea> list = area.InteractivityAreas;
		// Regions are added only when the area exposes a list and reports itself interactive;
		// otherwise the built regions are discarded.
		if (list != null && area.IsInteractive)
		{
			foreach (InteractiveArea item in redefinedAreas)
			{
				list.Add(item);
			}
		}
	}

	private static (RectangleF, InteractiveArea) CreateToggleArea(ILayoutArea area)
	{
		// Only an IToggleController with IsToggle set gets a toggle; otherwise the empty bounds
		// and null leave the action region at full width.
		if (!(area.ReportItem is IToggleController toggleController) || !toggleController.IsToggle)
		{
			return (RectangleF.Empty, null);
		}
		RectangleF imageBounds = GetToggleImageBounds(area);
		return (imageBounds, InteractiveArea.CreateToggle(toggleController.IsExpanded, RegionEx.CreateRegion(imageBounds), (ActionKey)toggleController.ActionKey));
	}

	private static RectangleF GetToggleImageBounds(ILayoutArea area)
	{
		IReportItem reportItem = area.ReportItem;
		if (reportItem == null)
		{
			return RectangleF.Empty;
		}
		IStyle style = reportItem.Style;
		float width = RenderHelpers2.ToggleImageWidth;
		float height = RenderHelpers2.ToggleImageHeight;
		// The image sits inside the item's left and top padding, converted to twips, plus fixed
		// offsets from RenderHelpers2.
		float left = area.Left + style.PaddingLeft.ToTwips() + RenderHelpers2.ToggleImageLeftOffset;
		float top = area.Top + style.PaddingTop.ToTwips() + RenderHelpers2.ToggleImageTopOffset;
		return new RectangleF(left, top, width, height);
	}

	private static InteractiveArea CreateSortingArea(ITextMetricsProvider provider, ILayoutArea area)
	{
		// Sorting needs an ISortingController with CanSort set; the image origin is computed by
		// RenderHelpers2 using the text metrics provider.
		if (!(area.ReportItem is ISortingController sortingController) || !sortingController.CanSort)
		{
			return null;
		}
		float width = RenderHelpers2.SortingImageWidth;
		float height = RenderHelpers2.SortingImageHeight;
		PointF pointF = RenderHelpers2.GetSortingImageOrigin(provider, area);
		return InteractiveArea.CreateSorting(sortingController.SortTargetState, RegionEx.CreateRegion(new RectangleF(pointF.X, pointF.Y, width, height)), (ActionKey)sortingController.ActionKey);
	}
}
