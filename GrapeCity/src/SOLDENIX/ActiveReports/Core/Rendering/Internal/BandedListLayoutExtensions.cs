/*
 * Builds the paged layout for a banded list by stacking its groups, detail bands, headers and
 * footers into nested, lazily built layout groups. BandedListLayout wraps the list in
 * GroupAdapter, so the top level goes through the same LayoutGroup path as real groups.
 * LayoutGroup recurses through LayoutGroups into sub-groups, or through LayoutDetails into detail
 * bands, and LayoutBand lays out each band as a canvas. CombineHeaderFooter then joins a group's
 * header and footer to its body in one of three ways: repeated on each page, with orphan
 * prevention, or as a plain vertical stack. A single ShiftSlice is created per list and passed
 * down the recursion, so bottom-printed group footers leave room for a bottom-printed list footer.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class BandedListLayoutExtensions
	{
		private const int PreventOrphanStepback = 5;
		/// <summary>
		/// Presents an IBandedList as if it were a group. The header, footer, sub-groups, details
		/// and orphan flags come from the list, while page breaks, hiding, keep-together, section
		/// start and data output are all switched off. LayoutGroup recognizes it by type and uses
		/// the wrapped list as the section item.
		/// </summary>
		private sealed class GroupAdapter : GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion
		{
			private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBandedList list;

			public GroupAdapter(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBandedList bandedList)
			{
				list = bandedList;
			}
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBandedList List
			{
				get
				{
					return list;
				}
			}
			public string Name => string.Empty;
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IHeaderBand GroupHeader => list.Header;
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand GroupFooter => list.Footer;
			public bool PageBreakAtStart
			{
				get
				{
					return false;
				}
			}
			public bool PageBreakAtEnd
			{
				get
				{
					return false;
				}
			}
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation PageBreak => GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.None;
			public GrapeCity.ActiveReports.Layout.EndSection EndSection => GrapeCity.ActiveReports.Layout.EndSection.None;
			public bool Hidden
			{
				get
				{
					return false;
				}
			}
			public bool KeepTogether
			{
				get
				{
					return false;
				}
			}
			/// <summary>
			/// The orphan settings pass through, so the list's own header and footer follow the
			/// same orphan rules as a group's.
			/// </summary>
			public bool PreventOrphanedHeader => list.PreventOrphanedHeader;
			public bool PreventOrphanedFooter => list.PreventOrphanedFooter;
			/// <summary>
			/// Exposing the list's groups as sub-groups makes LayoutGroup recurse into them. When
			/// the list has no groups, LayoutGroup falls back to Details.
			/// </summary>
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup> SubGroups => list.Groups;
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand> Details => list.Details;
			public string DataCollectionName
			{
				get
				{
					return "";
				}
			}
			public string DataElementName
			{
				get
				{
					return "";
				}
			}
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput => GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput;
			public bool NewSection
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Returns an empty canvas when there is nothing to lay out. Otherwise it returns the
		/// laid-out adapter, with page breaks suppressed according to the list's PageBreakAtStart.
		/// </summary>
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> BandedListLayout(this LayoutContext2 context, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBandedList list)
		{
			// Both conditions must hold for the empty canvas. A list with details but no groups,
			// or with groups but no details, still goes through full layout. A null collection
			// counts as empty.
			if ((list.Groups == null || list.Groups.Count == 0) && (list.Details == null || !list.Details.Any()))
			{
				return EmptyCanvas(context, list);
			}
			// This default slicer is kept unless both the list footer and the first group's footer
			// print at the bottom.
			ShiftSlice slicer = new ShiftSlice();
			if (list.Footer != null && list.Groups != null && list.Groups.Count > 0 && list.Groups[0].GroupFooter != null)
			{
				GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand listFooter = list.Footer;
				GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand groupFooter = list.Groups[0].GroupFooter;
				// Example: a list footer 0.25 inch tall gives 360 twips, so each nested group
				// footer placed at the end keeps 360 twips free below it for the list footer. Only
				// the first group's footer is checked, yet the slicer is shared by all groups. The
				// int cast drops any fractional twips.
				if (listFooter.PrintAtBottom && groupFooter.PrintAtBottom)
				{
					slicer = new ShiftSlice((int)listFooter.Height.ToTwips(), true);
				}
			}
			// Passing nested as false marks the top level; LayoutGroup handles bottom-printed
			// footers differently there.
			return LayoutCombinators.SuppressPageBreaks<ILayoutGroup<ILayoutItem>>(LayoutGroup(context, new BandedListLayoutExtensions.GroupAdapter(list), list.ConsumeWhiteSpace, slicer, false), list.PageBreakAtStart);
		}

		/// <summary>
		/// Maps each group lazily to its own layout with nested set, and every group shares the
		/// same slicer. ApplyPageBreak applies page-break and end-section settings to the whole
		/// sequence, but they are read only from the first group. A null or empty list gives None
		/// for both.
		/// </summary>
		private static LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> LayoutGroups(LayoutContext2 context, LazyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup> groups, bool consumeWhiteSpace, ShiftSlice slicer)
		{
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup first = groups != null ? LazyListExtensions.FirstOrDefault<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup>(groups) : null;
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation pageBreak = first != null ? first.PageBreak : GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.None;
			GrapeCity.ActiveReports.Layout.EndSection endSection = first != null ? first.EndSection : GrapeCity.ActiveReports.Layout.EndSection.None;
			return LayoutCombinators.ApplyPageBreak<ILayoutGroup<ILayoutItem>>(LazyListExtensions.Select<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup, ILayoutGroup<ILayoutGroup<ILayoutItem>>>(groups, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup group) => BandedListLayoutExtensions.LayoutGroup(context, group, consumeWhiteSpace, slicer, true)), pageBreak, endSection);
		}

		/// <summary>
		/// Works like LayoutGroups but for detail bands, each laid out as a canvas by LayoutBand.
		/// The first band's page-break settings govern the whole sequence.
		/// </summary>
		private static LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> LayoutDetails(LayoutContext2 context, LazyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand> bands, bool consumeWhiteSpace)
		{
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand first = bands != null ? LazyListExtensions.FirstOrDefault<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand>(bands) : null;
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation pageBreak = first != null ? first.PageBreak : GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.None;
			GrapeCity.ActiveReports.Layout.EndSection endSection = first != null ? first.EndSection : GrapeCity.ActiveReports.Layout.EndSection.None;
			return LayoutCombinators.ApplyPageBreak<ILayoutGroup<ILayoutItem>>(LazyListExtensions.Select<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand, ILayoutGroup<ILayoutGroup<ILayoutItem>>>(bands, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand band) => BandedListLayoutExtensions.LayoutBand(context, band, consumeWhiteSpace)), pageBreak, endSection);
		}

		/// <summary>
		/// Builds one group's layout from the inside out: content first, then the header and footer
		/// bands, then section wrapping and keep-together. Sub-groups take priority over details.
		/// If SubGroups has any entries, the details are never laid out, even when every sub-group
		/// is filtered out as hidden.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> LayoutGroup(LayoutContext2 context, GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup group, bool consumeWhiteSpace, ShiftSlice slicer, bool nested)
		{
			// Hidden items are dropped by VisibilityFilter. The content is built here, before the
			// slicer may be replaced below, so nested groups still receive the caller's shift.
			LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> content = group.SubGroups != null && group.SubGroups.Count > 0 ? LayoutGroups(context, LazyListExtensions.ToLazyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup>(VisibilityFilterExtensions.VisibilityFilter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup>(group.SubGroups, false)), consumeWhiteSpace, slicer) : LayoutDetails(context, LazyListExtensions.ToLazyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand>(VisibilityFilterExtensions.VisibilityFilter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand>(group.Details, false)), consumeWhiteSpace);
			// A hidden header or footer becomes null and is then treated exactly like a missing
			// one.
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IHeaderBand header = VisibleOrNull<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IHeaderBand>(group.GroupHeader, context);
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand footer = VisibleOrNull<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand>(group.GroupFooter, context);
			ILayoutGroup<ILayoutGroup<ILayoutItem>> body = LayoutExtensions3.VerticalStack(content, null);
			// The header's and footer's own page-break settings are attached to their layouts, not
			// to the body.
			ILayoutGroup<ILayoutGroup<ILayoutItem>> headerLayout = (header != null) ? LayoutBand(context, header, consumeWhiteSpace)?.ApplyPageBreaks(context, header) : null;
			ILayoutGroup<ILayoutGroup<ILayoutItem>> footerLayout = (footer != null) ? LayoutBand(context, footer, consumeWhiteSpace)?.ApplyPageBreaks(context, footer) : null;
			ILayoutGroup<ILayoutGroup<ILayoutItem>> placedFooter = footerLayout;
			// A footer that repeats on each page is handled by CombineHeaderFooter instead. Bottom
			// placement here applies only to non-repeating bottom footers.
			if (footer != null && footer.PrintAtBottom && !footer.RepeatOnNewPage)
			{
				if (nested)
				{
					placedFooter = PlaceAtEnd<ILayoutItem>(placedFooter, slicer);
				}
				else
				{
					// At the top level this footer is the list footer itself, so nothing needs
					// room below it. The shift is reset to 0 and the Slice flag is kept, so (360,
					// true) becomes (0, true). The reassignment is local and happens after the
					// content was built, so nested groups keep the 360-twip shift.
					slicer = new ShiftSlice(0, slicer.Slice);
					placedFooter = PlaceAtEnd<ILayoutItem>(placedFooter, slicer);
				}
			}
			body = CombineHeaderFooter(headerLayout, body, placedFooter, group, header, footer, context.GalleyMode);
			// For the adapter, the section is keyed to the list object rather than to the adapter.
			BandedListLayoutExtensions.GroupAdapter adapter = group as BandedListLayoutExtensions.GroupAdapter;
			object sectionItem = group;
			if (adapter != null)
			{
				sectionItem = adapter.List;
			}
			// The top-level list always becomes its own section; a real group does so only when
			// NewSection is set.
			if (group.NewSection || adapter != null)
			{
				body = LayoutExtensions3.VerticalStack(LazyListExtensions.Cons<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(body), sectionItem);
			}
			// Keep-together is skipped in galley mode. When no section size is known,
			// Size<int>.Empty is passed.
			if (group.KeepTogether && !context.GalleyMode)
			{
				ILayoutGroup<ILayoutGroup<ILayoutItem>> unkept = body;
				System.Nullable<GrapeCity.ActiveReports.Layout.Size<int>> sectionSize = context.SectionSize;
				body = LayoutExtensions3.KeepTogether<ILayoutItem>(unkept, sectionSize.HasValue ? sectionSize.GetValueOrDefault() : GrapeCity.ActiveReports.Layout.Size<int>.Empty);
			}
			return body;
		}

		/// <summary>
		/// Decides how the header and footer join the body. With neither present, the body is
		/// returned untouched. When both repeat, the body with its repeated footer is nested inside
		/// the repeated header.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> CombineHeaderFooter(ILayoutGroup<ILayoutGroup<ILayoutItem>> header, ILayoutGroup<ILayoutGroup<ILayoutItem>> body, ILayoutGroup<ILayoutGroup<ILayoutItem>> footer, GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList.IBandedListGroup group, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IHeaderBand headerBand, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFooterBand footerBand, bool galleyMode)
		{
			if (header == null && footer == null)
			{
				return body;
			}
			bool repeatHeader = headerBand != null && headerBand.RepeatOnNewPage;
			bool repeatFooter = footerBand != null && footerBand.RepeatOnNewPage;
			if (repeatHeader & repeatFooter)
			{
				return StackWithRepeatedHeader(header, StackWithRepeatedFooter(body, footer, footerBand.PrintAtBottom && !galleyMode, null), null);
			}
			// When there is a header and a non-repeating footer without orphan protection, the
			// footer is folded into the body first. The header step below then stacks the header
			// over body plus footer, and the footer step is skipped. Example:
			// PreventOrphanedHeader with a plain footer gives StackPreventingOrphans(header,
			// body+footer).
			if (header != null && footer != null && !repeatFooter && !group.PreventOrphanedFooter)
			{
				body = LayoutExtensions3.VerticalStack(body | LazyListExtensions.Cons<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(footer), null);
				footer = null;
			}
			if (header != null)
			{
				// A repeated header takes precedence over orphan prevention. The stepback passed
				// for orphan prevention is 5.
				body = (repeatHeader ? StackWithRepeatedHeader(header, body, null) : (group.PreventOrphanedHeader ? StackPreventingOrphans(header, body, 5, null) : LayoutExtensions3.VerticalStack(header | LazyListExtensions.Cons<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(body), null)));
			}
			if (footer != null)
			{
				// The footer reaches this step only when it was not folded in above: it repeats,
				// it prevents orphans, or there is no header. A repeating footer is pushed to the
				// page bottom only when PrintAtBottom is set and galley mode is off.
				body = (repeatFooter ? StackWithRepeatedFooter(body, footer, footerBand.PrintAtBottom && !galleyMode, null) : (group.PreventOrphanedFooter ? StackPreventingOrphans(body, footer, 5, null) : LayoutExtensions3.VerticalStack(body | LazyListExtensions.Cons<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(footer), null)));
			}
			return body;
		}

		/// <summary>
		/// Returns null only when the item implements IToggleReceiver and reports Hidden. Items
		/// without that interface, and null, are returned as they are.
		/// </summary>
		private static T0 VisibleOrNull<T0>(T0 item, LayoutContext2 context) where T0 : class
		{
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleReceiver receiver = item as GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleReceiver;
			if (receiver == null || !receiver.Hidden)
			{
				return item;
			}
			return default(T0);
		}

		/// <summary>
		/// Builds a canvas with no child items, sized to the item's own bounds, so an empty list
		/// still takes up its designed space.
		/// </summary>
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> EmptyCanvas(LayoutContext2 context, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem item)
		{
			GrapeCity.ActiveReports.Layout.Rect<int> bounds = LayoutExtensions.GetBounds(item);
			return CanvasLayouts.Canvas(Enumerable.Empty<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem>(), context, item, bounds.Width, bounds.Height);
		}

		/// <summary>
		/// Start and StartAndEnd add a break before the layout, and End and StartAndEnd add a break
		/// after it. The break after is left out when context.IsFpl is set. Any other value leaves
		/// the layout unchanged.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> ApplyPageBreaks(this ILayoutGroup<ILayoutGroup<ILayoutItem>> layout, LayoutContext2 context, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand band)
		{
			if (band.PageBreak == GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.Start || band.PageBreak == GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.StartAndEnd)
			{
				layout = LayoutCombinators.PageBreakBefore<ILayoutGroup<ILayoutItem>>(layout, GrapeCity.ActiveReports.Layout.EndSection.PageBreak);
			}
			if ((band.PageBreak == GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.End || band.PageBreak == GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.StartAndEnd) && !context.IsFpl)
			{
				layout = LayoutCombinators.PageBreakAfter<ILayoutGroup<ILayoutItem>>(layout, GrapeCity.ActiveReports.Layout.EndSection.PageBreak);
			}
			return layout;
		}

		/// <summary>
		/// A null band gives null, which LayoutGroup handles with the null-conditional operator.
		/// The band is cast to IReportItemContainer, so a band that does not implement it throws
		/// InvalidCastException. Its width and height are converted to layout units, and the
		/// shrink, grow and white-space options are passed through to the canvas.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> LayoutBand(LayoutContext2 context, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBand band, bool consumeWhiteSpace)
		{
			if (band == null)
			{
				return null;
			}
			ILayoutGroup<ILayoutGroup<ILayoutItem>> layout = CanvasLayouts.Canvas((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItemContainer)band, context, LayoutExtensions.ToLayoutUnits(band.Width), LayoutExtensions.ToLayoutUnits(band.Height), band.CanShrink, band.CanGrow, consumeWhiteSpace);
			// Uses the same keep-together rule as groups: off in galley mode, and Size<int>.Empty
			// when the section size is unknown.
			if (band.KeepTogether && !context.GalleyMode)
			{
				ILayoutGroup<ILayoutGroup<ILayoutItem>> unkept = layout;
				System.Nullable<GrapeCity.ActiveReports.Layout.Size<int>> sectionSize = context.SectionSize;
				layout = LayoutExtensions3.KeepTogether<ILayoutItem>(unkept, sectionSize.HasValue ? sectionSize.GetValueOrDefault() : GrapeCity.ActiveReports.Layout.Size<int>.Empty);
			}
			return layout;
		}

		/// <summary>
		/// Wraps RepeatHeader so that each page's pieces become one vertical DirectionalComposite
		/// owned by item.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> StackWithRepeatedHeader(ILayoutGroup<ILayoutGroup<ILayoutItem>> header, ILayoutGroup<ILayoutGroup<ILayoutItem>> body, object item)
		{
			return RepeatHeader<DirectionalComposite>(header, body, (int width, int height, LazyList<ILayoutItem> items) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Vertical, item, width, height, LazyListExtensions.AsEnumerable<ILayoutItem>(items)));
		}

		/// <summary>
		/// For each page, LayoutCombinators.Repeat supplies that page's header and body parts. A
		/// missing part is replaced by an empty placeholder group, so both positions stay filled.
		/// After Chop, a slice that split carries its tail forward, and a finished slice is
		/// replaced by a zero-width placeholder as tall as its body. The final delegate hands the
		/// width, the page height and the slice bodies to combine.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<T0>> RepeatHeader<T0>(ILayoutGroup<ILayoutGroup<ILayoutItem>> header, ILayoutGroup<ILayoutGroup<ILayoutItem>> body, System.Func<int, int, LazyList<ILayoutItem>, T0> combine)
		{
			return LayoutCombinators.Repeat<ILayoutGroup<ILayoutItem>, ILayoutGroup<ILayoutItem>, ILayoutGroup<T0>>(header, body, delegate(int height, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> headerPart, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> bodyPart)
			{
				return LayoutCombinators.Chop<ILayoutItem, T0>(LazyListExtensions.ToLazyList<ILayoutGroup<ILayoutItem>>(from part in new IBlockLayoutResult<ILayoutGroup<ILayoutItem>>[]
				{
					headerPart,
					bodyPart
				}
				select (part != null) ? part.Body : LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance)), (LazyList<IBlockLayoutResult<ILayoutItem>> slices) => LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutGroup<ILayoutItem>>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.IsSplit ? slice.Tail : new ILayoutGroup<ILayoutItem>((int offset) => SectionResults.Complete<PlaceholderItem>(0, PlaceholderItem.New(0, slice.Body.Height), GrapeCity.ActiveReports.Layout.EndSection.None))), (int width, LazyList<IBlockLayoutResult<ILayoutItem>> slices) => combine.Invoke(width, height, LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutItem>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.Body)));
			}, false, 0, true);
		}

		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> StackWithRepeatedFooter(ILayoutGroup<ILayoutGroup<ILayoutItem>> body, ILayoutGroup<ILayoutGroup<ILayoutItem>> footer, bool printAtBottom, object item)
		{
			return RepeatFooter<DirectionalComposite>(body, footer, printAtBottom, (int width, int height, System.Collections.Generic.IEnumerable<ILayoutItem> items) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Vertical, item, width, height, items));
		}

		/// <summary>
		/// Mirrors RepeatHeader with the body placed before the footer, and passes printAtBottom on
		/// to LayoutCombinators.RepeatFooter.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<T0>> RepeatFooter<T0>(ILayoutGroup<ILayoutGroup<ILayoutItem>> body, ILayoutGroup<ILayoutGroup<ILayoutItem>> footer, bool printAtBottom, System.Func<int, int, System.Collections.Generic.IEnumerable<ILayoutItem>, T0> combine)
		{
			return LayoutCombinators.RepeatFooter<ILayoutGroup<ILayoutItem>, ILayoutGroup<ILayoutItem>, ILayoutGroup<T0>>(body, footer, delegate(int height, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> bodyPart, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> footerPart)
			{
				return LayoutCombinators.Chop<ILayoutItem, T0>(LazyListExtensions.ToLazyList<ILayoutGroup<ILayoutItem>>(from part in new IBlockLayoutResult<ILayoutGroup<ILayoutItem>>[]
				{
					bodyPart,
					footerPart
				}
				select (part != null) ? part.Body : LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance)), (LazyList<IBlockLayoutResult<ILayoutItem>> slices) => LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutGroup<ILayoutItem>>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.IsSplit ? slice.Tail : new ILayoutGroup<ILayoutItem>((int offset) => SectionResults.Complete<PlaceholderItem>(0, PlaceholderItem.New(0, slice.Body.Height), GrapeCity.ActiveReports.Layout.EndSection.None))), delegate(int width, LazyList<IBlockLayoutResult<ILayoutItem>> slices)
				{
					// The bodies are materialized into a list so their heights can be summed and a
					// spacer inserted.
					System.Collections.Generic.IList<ILayoutItem> items = LazyListExtensions.ToList<ILayoutItem>(LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutItem>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.Body));
					int usedHeight = Enumerable.Sum<ILayoutItem>(items, (ILayoutItem layoutItem) => layoutItem.Height);
					// When the allotted height exceeds the content, a placeholder fills the gap at
					// index 1, between the body and the footer, pushing the footer down. Example:
					// height 1000, body 600 and footer 100 give a 300-high spacer.
					if (height > usedHeight)
					{
						items.Insert(1, PlaceholderItem.New(width, height - usedHeight));
					}
					return combine.Invoke(width, height, items);
				});
			}, printAtBottom);
		}

		/// <summary>
		/// Builds the same vertical composite wrapper for LayoutCombinators.PreventOrphans, using
		/// the given stepback.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> StackPreventingOrphans(ILayoutGroup<ILayoutGroup<ILayoutItem>> first, ILayoutGroup<ILayoutGroup<ILayoutItem>> second, int stepback, object item)
		{
			return PreventOrphans<DirectionalComposite>(first, second, stepback, (int width, int height, LazyList<ILayoutItem> items) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Vertical, item, width, height, LazyListExtensions.AsEnumerable<ILayoutItem>(items)));
		}

		/// <summary>
		/// Follows the same part-to-slice pattern as RepeatHeader. Null parts become empty
		/// placeholders, split slices continue with their tails, and finished slices continue as
		/// placeholders of their height.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<T0>> PreventOrphans<T0>(ILayoutGroup<ILayoutGroup<ILayoutItem>> first, ILayoutGroup<ILayoutGroup<ILayoutItem>> second, int stepback, System.Func<int, int, LazyList<ILayoutItem>, T0> combine)
		{
			return LayoutCombinators.PreventOrphans<ILayoutGroup<ILayoutItem>, ILayoutGroup<T0>>(first, second, stepback, delegate(int height, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> firstPart, IBlockLayoutResult<ILayoutGroup<ILayoutItem>> secondPart)
			{
				return LayoutCombinators.Chop<ILayoutItem, T0>(LazyListExtensions.ToLazyList<ILayoutGroup<ILayoutItem>>(from part in new IBlockLayoutResult<ILayoutGroup<ILayoutItem>>[]
				{
					firstPart,
					secondPart
				}
				select (part != null) ? part.Body : LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance)), (LazyList<IBlockLayoutResult<ILayoutItem>> slices) => LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutGroup<ILayoutItem>>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.IsSplit ? slice.Tail : new ILayoutGroup<ILayoutItem>((int offset) => SectionResults.Complete<PlaceholderItem>(0, PlaceholderItem.New(0, slice.Body.Height), GrapeCity.ActiveReports.Layout.EndSection.None))), (int width, LazyList<IBlockLayoutResult<ILayoutItem>> slices) => combine.Invoke(width, height, LazyListExtensions.Select<IBlockLayoutResult<ILayoutItem>, ILayoutItem>(slices, (IBlockLayoutResult<ILayoutItem> slice) => slice.Body)));
			});
		}

		/// <summary>
		/// Places a footer at the end, passing slicer.Slice on to LayoutCombinators.PlaceAtEnd.
		/// Each item is wrapped in a vertical composite that is shift + item.Height tall, with a
		/// spacer of shift - totalShift above the item, so totalShift stays free below it. Example:
		/// shift 2000, totalShift 360 and an item 300 tall give a 1640 spacer and a 2300-tall
		/// composite with 360 free at the bottom.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> PlaceAtEnd<T0>(ILayoutGroup<ILayoutGroup<T0>> footer, ShiftSlice slicer) where T0 : ILayoutItem
		{
			int totalShift = slicer.Shift;
			// The second delegate passes items through unchanged, only retyped as ILayoutItem.
			return LayoutCombinators.PlaceAtEnd<ILayoutGroup<T0>, ILayoutGroup<ILayoutItem>>(footer, slicer.Slice, (int shift, ILayoutGroup<T0> group) => LayoutCombinators.Select<DirectionalComposite, T0>(group, (T0 item) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Vertical, item.Width, shift + item.Height, new ILayoutItem[]
			{
				PlaceholderItem.New(item.Width, shift - totalShift),
				item
			})), (ILayoutGroup<T0> group) => LayoutCombinators.Select<ILayoutItem, T0>(group, (T0 item) => item));
		}
	}
}
