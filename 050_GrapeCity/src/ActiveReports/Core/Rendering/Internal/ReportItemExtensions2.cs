/*
 * Helpers that layout code uses to classify and size report items. They decide whether an item is
 * interactive, how large it measures, whether its children must be walked, and whether borders or
 * rounded corners require arranging. They also report which page break and section end an item
 * asks for. Page-region items supply break flags and groups supply a PageBreakLocation, and both
 * are mapped onto BreakLocation.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportItemExtensions2
	{
		/// <summary>
		/// Determines whether reportItem is interactive.
		/// </summary>
		/// <param name="item">The report item possibly having interactive features.</param>
		public static bool IsInteractive(this IReportItem item)
		{
			// A null item is never interactive.
			if (item == null)
				return false;
			var action = item.Action;

			if (action != null && action.ActionType != ActionType.None)
				return true;

			// Actions, toggles and sorting are checked before the barcode test, so a barcode that
			// has any of them still counts as interactive.
			if (item is IToggleController toggleController && toggleController.IsToggle)
				return true;

			if (item is ISortingController sortingController && sortingController.CanSort)
				return true;

			// Apart from those cases, barcodes are never interactive, even if they implement
			// IInteractiveItem.
			if (item is IBarcodeReportItem)
				return false;

			return item is IInteractiveItem || item is IMap || item is IChart;
		}

		public static Size<int> MeasureItem(this IReportItem item, int? width = null, int? height = null, bool forceSize = false)
		{
			ImageInfo imageInfo;
			Size imgSize;

			// Only auto-size images that return ImageInfo data are measured from the image itself.
			// All other items fall through to the declared-size rules below.
			if (item is IImage img
			    && img.Sizing == ImageSizing.AutoSize
			    && ((imageInfo = img.GetData(false) as ImageInfo) != null))
			{
				using (var stream = imageInfo.Stream)
				{
					// The stream is disposed after measuring. A null stream falls through to the
					// general sizing below.
					if (stream != null)
					{
						try
						{
							var dimensions = ImageHelper.GetDimensions(stream);
							imgSize = dimensions.ToSize();
						}
						catch (NotSupportedException)
						{
							// An unsupported image format leaves the size empty, so the item's
							// declared width and height, converted to twips, are used instead.
							imgSize = Size.Empty;
						}
						if (imgSize.IsEmpty)
						{
							imgSize = new SizeF(item.Width.ToTwips(), item.Height.ToTwips()).ToSize();
						}
						var style = item.Style;
						// Padding on both sides is added in layout units, and a null style adds no
						// padding.
						var paddingWidth = style == null ? 0 : UnitConverter.ToLayoutUnits(style.PaddingLeft) + UnitConverter.ToLayoutUnits(style.PaddingRight);
						var paddingHeight = style == null ? 0 : UnitConverter.ToLayoutUnits(style.PaddingTop) + UnitConverter.ToLayoutUnits(style.PaddingBottom);
						return new Size<int>(imgSize.Width + paddingWidth, imgSize.Height + paddingHeight);
					}
				}
			}

			if (forceSize)
			{
				// With forceSize, any supplied width or height wins, and only a missing one is
				// taken from the item's own size.
				return width.HasValue && height.HasValue
				? new Size<int>(width.Value, height.Value)
				: new Size<int>(width ?? UnitConverter.Size(item).Width, height ?? UnitConverter.Size(item).Height);
			}
			
			// Without forceSize, the item's own size wins, and a supplied value only fills a zero
			// dimension. For example, an item size of (0, 300) with width 500 and height 200 gives
			// (500, 300).
			var size = UnitConverter.Size(item);
			return new Size<int>(size.Width == 0 ? (width ?? size.Width) : size.Width,
				size.Height == 0 ? (height ?? size.Height) : size.Height);
		}

		/// <summary>
		/// Returns false only for text items, images and lines. Every other item type, including
		/// unknown ones, has its children enumerated.
		/// </summary>
		public static bool RequireChildrenEnumeration(this IReportItem reportItem)
			=> !(reportItem is ITextItem ||
			     reportItem is IImage ||
			     reportItem is ILine);

		public static bool RequireArranging(this IReportItem reportItem, LayoutContext2 context)
		{
			// Containers count here only when the layout is not FPL, while the other listed types
			// count in every layout.
			var renderItemIsOfTypeSpecial =
				reportItem is IDataRegion
				|| (reportItem is IReportItemContainer && !context.IsFpl)
				|| reportItem is IBandedList
				|| reportItem is ISubreport
				|| reportItem is IShape;

			if (!renderItemIsOfTypeSpecial)
				return false;

			if (HasBorders(reportItem))
				return true;

			if (reportItem is IShape shape && shape.RoundingRadius != null)
			{
				var radius = shape.RoundingRadius;
				// Any corner radius that is defined, valid and non-zero is enough to require
				// arranging.
				return new Length[] { radius.Default, radius.TopLeft, radius.TopRight, radius.BottomLeft, radius.BottomRight }
				       .Any(a => a is { IsUndefined: false, IsValid: true, IsZero: false });
			}
			return false;
		}

		public static bool HasBorders(this IReportItem reportItem)
		{
			var style = reportItem.Style;
			if (style == null)
				return false;
			// A side counts as bordered unless its style is null, empty, or "none" in any letter
			// case.
			return new[]
			{
				style.LeftBorderStyle, style.TopBorderStyle, style.RightBorderStyle, style.BottomBorderStyle
			}.Any(s => !string.IsNullOrEmpty(s) && !s.Equals("none", StringComparison.InvariantCultureIgnoreCase));
		}

		public static EndSection GetNewPage(this IReportItem reportItem)
		{
			if (reportItem is IPageRegion pageRegion)
				return pageRegion.EndSection;
			if (reportItem is IGroup group)
				return group.EndSection;
			// Items that are neither page regions nor groups default to a page break.
			return EndSection.PageBreak;
		}

		public static BreakLocation GetPageBreak(this IReportItem reportItem)
		{
			if (reportItem is IPageRegion pageRegion)
				return GetPageBreak(pageRegion.PageBreakAtStart, pageRegion.PageBreakAtEnd);
			if (reportItem is IGroup group)
				return group.PageBreak.GetPageBreak();
			return BreakLocation.None;
		}

		/// <summary>
		/// Maps the two flags onto the four combinations: neither gives None, end only gives End,
		/// start only gives Start, and both give StartAndEnd.
		/// </summary>
		private static BreakLocation GetPageBreak(bool start, bool end)
		{
			if (!start)
			{
				return !end
					? BreakLocation.None
					: BreakLocation.End;
			}

			return !end
				? BreakLocation.Start
				: BreakLocation.StartAndEnd;
		}

		private static BreakLocation GetPageBreak(this PageBreakLocation location)
		{
			// Between exists only for group page breaks. Any value outside the five known values
			// throws instead of being treated as None.
			return location switch
			{
				PageBreakLocation.None => BreakLocation.None,
				PageBreakLocation.Start => BreakLocation.Start,
				PageBreakLocation.End => BreakLocation.End,
				PageBreakLocation.StartAndEnd => BreakLocation.StartAndEnd,
				PageBreakLocation.Between => BreakLocation.Between,
				_ => throw new ArgumentOutOfRangeException(@"Bad location: " + location)
			};
		}
	}
}
