/*
 * Builds an SvgGroup from a layout area by collecting its action, bookmark and custom CSS classes.
 * Each helper returns null when the area has none, and a group with all three null counts as
 * empty.
 */
using GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal static class SvgGroupExtensions
	{
		public static SvgGroup CreateGroup(this ILayoutArea layoutArea)
		{
			return new SvgGroup
			{
				Action = GetAction(layoutArea),
				BookmarkTarget = GetBookmark(layoutArea),
				CustomCSSClasses = GetCustomCssClasses(layoutArea)
			};
		}

		private static string GetCustomCssClasses(ILayoutArea layoutArea)
		{
			var styles = layoutArea.ReportItem as ICustomCssStyles;
			if (styles != null)
				return styles.CustomCSSClasses;
			return null;
		}

		private static IAction GetAction(ILayoutArea layoutArea)
		{
			var action = layoutArea.ContentRange?.Owner?.Action;
			// Only ActionBase instances with a non-default ActionType are kept; anything else is
			// treated as no action.
			if (!(action is ActionBase) || action.ActionType == default(ActionType))
				return null;
			return action;
		}

		private static string GetBookmark(ILayoutArea layoutArea)
		{
			var bookmark = layoutArea.ReportItem?.Bookmark;
			// An explicit bookmark wins, a table-of-contents anchor is the fallback, and empty
			// strings count as absent.
			if (!string.IsNullOrEmpty(bookmark))
				return bookmark;

			var anchoredItem = layoutArea.ReportItem as ITocAnchoredItem;
			if (anchoredItem != null && !string.IsNullOrEmpty(anchoredItem.Anchor))
				return anchoredItem.Anchor;

			return null;
		}
	}
}
