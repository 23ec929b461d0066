/*
 * Turns report items into layout segment factories. ComposeLayout measures an item and returns an
 * EmptyItem layout when the item is hidden. Otherwise SelectLayout picks a layout from the item's
 * runtime type, and ComposeLayoutInner wraps that layout with arranging, keep-together and
 * page-break handling. The Canvas overloads build a CanvasConfig and place each child at its
 * bounds, and each child gets its layout from ComposeLayout. So containers such as rectangles
 * recurse back through SelectLayout for their children.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Layout;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	internal static class CanvasLayout
	{
		/// <summary>
		/// AutoSize is switched on whenever the context is in auto-height or galley mode, and the
		/// caller's grow, shrink and white-space flags are copied into the config.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Canvas(this IReportItemContainer container, LayoutContext2 context, int width, int height, bool canShrink = true, bool canGrow = true, bool consumeWhiteSpace = false)
		{
			return container.ReportItems.Canvas(context, new CanvasConfig(container){Width = width, Height = height, CanGrow = canGrow, CanShrink = canShrink, ConsumeWhiteSpace = consumeWhiteSpace, AutoSize = context.AutoHeight || context.GalleyMode});
		}
		/// <summary>
		/// This overload keeps the constructor defaults: the canvas can grow and shrink and
		/// consumes no white space.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Canvas(this IEnumerable<IReportItem> items, LayoutContext2 context, object item, int width, int height)
		{
			return items.Canvas(context, new CanvasConfig(item){AutoSize = context.AutoHeight || context.GalleyMode, Width = width, Height = height});
		}
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Canvas(this IEnumerable<IReportItem> items, LayoutContext2 context, CanvasConfig config)
		{
			// A null item list is treated as empty, so the result is a canvas with no children
			// instead of an exception.
			if (items == null)
			{
				items = System.Linq.Enumerable.Empty<IReportItem>();
			}
			// Select is deferred, so a child's ComposeLayout runs only when LayoutHelpers.Canvas
			// enumerates the items; null width and height mean each child is measured at its own
			// size.
			return LayoutHelpers.Canvas(items.Select(reportItem => LayoutHelpers.Item(GetBounds(context, reportItem), context.ComposeLayout(reportItem, null, null), false)), config.AutoSize, config.Item, config.Width, config.Height, config.CanShrink, config.CanGrow, config.ConsumeWhiteSpaceH, config.ConsumeWhiteSpaceV);
		}
		/// <summary>
		/// A fixed page takes its location from the item but its size from FixedPageSizing; every
		/// other item uses its declared bounds.
		/// </summary>
		private static Rect<int> GetBounds(LayoutContext2 context, IReportItem reportItem)
		{
			if (reportItem is IFixedPage fp)
			{
				var topLeftCorner = fp.Location();
				var size = FixedPageSizing.GetSize(context, fp);
				return new Rect<int>(topLeftCorner, size);
			}
			return reportItem.GetBounds();
		}
		/// <summary>
		/// This is a mutable struct, so an instance made with default(CanvasConfig) has CanGrow and
		/// CanShrink false, whereas the constructor sets both to true.
		/// </summary>
		public struct CanvasConfig
		{
			public bool AutoSize;
			public object Item;
			public int Width;
			public int Height;
			public bool CanGrow;
			public bool CanShrink;
			private bool consumeWhiteSpaceV;
			private bool consumeWhiteSpaceH;
			/// <summary>
			/// The setter is write-only and overwrites both directions, so in an object initializer
			/// it undoes any earlier ConsumeWhiteSpaceH or ConsumeWhiteSpaceV assignment.
			/// </summary>
			public bool ConsumeWhiteSpace
			{
				set {
					ConsumeWhiteSpaceH = ConsumeWhiteSpaceV = value;
				}
			}
			public bool ConsumeWhiteSpaceV
			{
				get {
					return consumeWhiteSpaceV;
				}
				set {
					consumeWhiteSpaceV = value;
				}
			}
			public bool ConsumeWhiteSpaceH
			{
				get {
					return consumeWhiteSpaceH;
				}
				set {
					consumeWhiteSpaceH = value;
				}
			}
			public CanvasConfig(object item)
			:this()
			{
				AutoSize = false;
				Item = item;
				Width = 0;
				Height = 0;
				CanGrow = true;
				CanShrink = true;
			}
		}
	}
	internal static class ReportItemLayout
	{
		public static SegmentFactory<SegmentFactory<ILayoutItem>> ComposeLayout(this LayoutContext2 context, IReportItem reportItem, int? width, int? height, Size<int> headerSize = default(Size<int>))
		{
			var itemSize = reportItem.MeasureItem(width, height, true);
			bool toggle = false;
			if (reportItem is IToggleReceiver tr)
			{
				toggle = !string.IsNullOrEmpty(tr.ToggleItem);
			}
			// Hidden items get an empty layout unless they are delayed-hidden without a toggle
			// item; those fall through and are laid out normally.
			var delayedHidden = reportItem.IsDelayedHidded();
			if (reportItem.Hidden && (!delayedHidden || toggle))
			{
				// A plainly hidden item keeps its measured height, so its space is still reserved;
				// toggled or dynamically hidden items collapse to zero height and keep only their
				// width.
				if (!toggle && !reportItem.IsDynamicallyHidden)
				{
					return LayoutHelpers.Divisible(itemSize.Width, itemSize.Height, (paginatorRightOffset, paginatorDownOffset) => new EmptyItem(reportItem));
				}
				return LayoutHelpers.Divisible(itemSize.Width, 0, (paginatorRightOffset, paginatorDownOffset) => new EmptyItem(reportItem));
			}
			var layout = context.SelectLayout(reportItem, itemSize);

			return ComposeLayoutInner(context, reportItem, layout, headerSize);
		}

		private static SegmentFactory<SegmentFactory<ILayoutItem>> ComposeLayoutInner(LayoutContext2 context, IReportItem reportItem,
			SegmentFactory<SegmentFactory<ILayoutItem>> layout, Size<int> headerSize)
		{
			// Wrapping order matters: the arranged layout is wrapped by keep-together, and the
			// page break is applied outermost.
			if (!context.InsideCell && reportItem.RequireArranging(context))
			{
				layout = layout.Arrange(context.IsFpl);
			}
			if (reportItem.KeepTogether && context.PageSection == Extensibility.Layout.Areas.LayoutPageSectionType.SectionBody && !context.GalleyMode)
			{
				// The keep-together limit is the section size minus the header. For example, a
				// 1000x800 section with a 0x100 header gives 1000x700; a missing section size
				// falls back to Size<int>.Empty.
				var size = context.SectionSize ?? Size<int>.Empty;
				size.Height -= headerSize.Height;
				size.Width -= headerSize.Width;
				layout = layout.KeepTogether(size);
			}
			var pageBreak = reportItem.GetPageBreak();
			var newPage = reportItem.GetNewPage();
			// A page break is added only when the item declares a break location; GetNewPage is
			// passed along with it.
			if (pageBreak != PageReportModel.BreakLocation.None)
			{
				layout = layout.PageBreak(pageBreak, newPage);
			}
			return layout;
		}

		public static SegmentFactory<SegmentFactory<ILayoutItem>> SelectLayout(this LayoutContext2 context, IReportItem reportItem, Size<int> size)
		{
			// Type checks run in order and the first match wins, so specific containers must stay
			// above the generic IReportItemContainer branch; anything unmatched gets a fixed
			// layout at the measured size.
			if (reportItem is ITextItem ti)
			{
				var render = ti as IReportItemRender;
				var prog = render?.Program as TextBoxProgram;
				var itemParent = prog?.StaticInstance;
				// A text box whose program already holds a layout reuses it. A new layout is
				// memoized and stored on the program only when the program has a StaticInstance,
				// so other text boxes rebuild their layout on every call.
				if (prog != null && prog.LayoutProgram != null)
				{
					return (SegmentFactory<SegmentFactory<ILayoutItem>>)prog.LayoutProgram;
				}
				var layout = context.TextBox(ti, size.Width, size.Height);
				if (itemParent != null && prog.LayoutProgram == null)
				{
					prog.LayoutProgram = layout = layout.Memoize();
				}
				return layout;
			}
			// A data region with no rows and a non-empty message is replaced by its NoRowsTextBox,
			// laid out at the region's measured size.
			if (reportItem is IDataRegion dr && !string.IsNullOrEmpty(dr.NoRowsMessage) && dr.NoRows)
			{
				return context.ComposeLayout(dr.NoRowsTextBox, size.Width, size.Height);
			}
			if (reportItem is IStaticItem)
			{
				return reportItem.StaticItemLayout(size, context.SectionSize);
			}
			if (reportItem is ITocList tol)
			{
				return context.EnterDataRegionContext().TocListLayout(tol);
			}
			if (reportItem is IList list)
			{
				return context.EnterDataRegionContext().ListLayout(list, size);
			}
			if (reportItem is Extensibility.Rendering.Components.Table.ITable tbl)
			{
				return context.TableLayout(tbl);
			}
			if (reportItem is Extensibility.Rendering.Components.Matrix.IMatrix matrix)
			{
				return context.MatrixLayout(matrix);
			}
			if (reportItem is Extensibility.Rendering.Components.Tablix.ITablix tr)
			{
				return context.TablixLayout(tr);
			}
			if (reportItem is IBandedList bandedList)
			{
				return context.BandedListLayout(bandedList);
			}
			if (reportItem is ISubreport sub)
			{
				return context.SubreportLayout(sub, size.Width, size.Height);
			}
			if (reportItem is IFixedPage fixedPage)
			{
				return context.FixedPageLayout(fixedPage);
			}
			if (reportItem is ICustomReportItem cr)
			{
				return cr.CustomReportItemLayout(context.TextMetricsProvider, size, context.SectionSize, context.IsFpl);
			}
			if (reportItem is IRectangle rect)
			{
				// A rectangle that is not scrollable, or whose overflow is Visible, can grow and
				// shrink; other scrollable rectangles are fixed at their size and consume no white
				// space.
				if (!(rect is IScrollableRectangle rectScrollable) || rectScrollable.Overflow == PageReportModel.Overflow.Visible)
				{
					return rect.Canvas(context, size.Width, size.Height, consumeWhiteSpace: rect.ConsumeWhiteSpace);
				}
				else
				{
					return rect.Canvas(context, size.Width, size.Height, canShrink: false, canGrow: false, consumeWhiteSpace: false);
				}
			}

			if (reportItem is IContentPlaceHolder placeholder)
			{
				return placeholder.Canvas(context, size.Width, size.Height, consumeWhiteSpace: placeholder.ConsumeWhiteSpace);
			}
			if (reportItem is IListContent tllc)
			{
				return tllc.Canvas(context, size.Width, size.Height, consumeWhiteSpace: tllc.ConsumeWhiteSpace);
			}
			if (reportItem is ReportPartItem partItem)
			{
				return partItem.PartItemLayout(context, size);
			}
			if (reportItem is IReportItemContainer container)
			{
				// A generic container never consumes white space here, unlike rectangles and
				// placeholders, which honour their own flag.
				return container.Canvas(context, size.Width, size.Height, consumeWhiteSpace: false);
			}
			if (reportItem is IShape)
			{
				return reportItem.StaticItemLayout(size, context.SectionSize);
			}
			return reportItem.Fixed(size.Width, size.Height);
		}
	}
}
