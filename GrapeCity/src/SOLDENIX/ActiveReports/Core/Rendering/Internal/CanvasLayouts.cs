/*
 * Builds canvas layouts, where report items sit at their own bounds inside a container area. Two
 * overloads fill a CanvasConfig from a container or an owner object, and switch auto-size on in
 * auto-height or galley mode. The third overload turns each item into a positioned layout item,
 * then passes those items and the config to the generic canvas combinator.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Layout;

	internal static class CanvasLayouts
	{
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Canvas(this IReportItemContainer container, LayoutContext2 context, int width, int height, bool canShrink = true, bool canGrow = true, bool consumeWhiteSpace = false)
		{
			return Canvas(
				container.ReportItems,
				context,
				new CanvasConfig(container)
				{
					Width = width,
					Height = height,
					CanGrow = canGrow,
					CanShrink = canShrink,
					ConsumeWhiteSpace = consumeWhiteSpace,
					AutoSize = context.AutoHeight || context.GalleyMode
				});
		}

		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Canvas(this IEnumerable<IReportItem> reportItems, LayoutContext2 context, object item, int width, int height)
		{
			return Canvas(
				reportItems,
				context,
				new CanvasConfig(item)
				{
					AutoSize = context.AutoHeight || context.GalleyMode,
					Width = width,
					Height = height
				});
		}

		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Canvas(this IEnumerable<IReportItem> reportItems, LayoutContext2 context, CanvasConfig config)
		{
			// A null item list gives an empty canvas instead of failing.
			if (reportItems == null)
			{
				reportItems = Enumerable.Empty<IReportItem>();
			}

			// Item layouts are composed with no width or height limit. Select is deferred, so
			// composition happens only when the canvas enumerates the items.
			return LayoutExtensions3.Canvas(
				reportItems.Select(reportItem => LayoutExtensions3.Item(
					GetItemBounds(context, reportItem),
					context.ComposeLayout(reportItem, null, null),
					false)),
				config.AutoSize,
				config.Item,
				config.Width,
				config.Height,
				config.CanShrink,
				config.CanGrow,
				config.ConsumeWhiteSpaceH,
				config.ConsumeWhiteSpaceV);
		}

		private static Rect<int> GetItemBounds(LayoutContext2 context, IReportItem reportItem)
		{
			// Fixed pages keep their own location, but their size comes from the fixed-page sizing
			// logic rather than from the stored bounds.
			if (reportItem is IFixedPage fixedPage)
			{
				var location = LayoutExtensions.Location(fixedPage);
				var size = FixedPageLayouts.GetSize(context, fixedPage);
				return new Rect<int>(location, size);
			}

			return LayoutExtensions.GetBounds(reportItem);
		}

		public struct CanvasConfig
		{
			public bool AutoSize;
			public object Item;
			public int Width;
			public int Height;
			public bool CanGrow;
			public bool CanShrink;

			public bool ConsumeWhiteSpace
			{
				set
				{
					// This write-only shortcut sets the horizontal and vertical flags to the same
					// value.
					ConsumeWhiteSpaceH = ConsumeWhiteSpaceV = value;
				}
			}

			public bool ConsumeWhiteSpaceV { get; set; }

			public bool ConsumeWhiteSpaceH { get; set; }

			/// <summary>
			/// The defaults are no auto-size, zero width and height, no white space consumption,
			/// and both growing and shrinking allowed.
			/// </summary>
			public CanvasConfig(object item)
				: this()
			{
				ConsumeWhiteSpace = false;
				AutoSize = false;
				Item = item;
				Width = 0;
				Height = 0;
				CanGrow = true;
				CanShrink = true;
			}
		}
	}
}
