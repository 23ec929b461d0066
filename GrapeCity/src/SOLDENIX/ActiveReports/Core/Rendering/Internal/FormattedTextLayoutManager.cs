/*
 * Lays out a formatted-text item for the page engine. On the first Layout or Measure call after
 * Initialize, it measures the item's HTML and builds ContainingBlock, either from the parsed
 * document or from a red error message when parsing fails. It then builds a LayoutBox tree that
 * mirrors the block's page-break children. Each later call turns the incoming range into the next
 * one, advancing either a horizontal fragment or the vertical box progress, and hands it to
 * LayoutEngine2. For fixed-page reports, both the available size and the reported size are pinned
 * to the item's own size.
 */
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	internal class FormattedTextLayoutManager : ILayoutManager {
		private IBlockBox _item;

		private bool _isMeasured;

		private bool _isFixedPageReport;

		private bool _isFirstPass;

		public FormattedTextLayoutManager() {
		}

		internal FormattedTextLayoutManager(IBlockBox item) {
			_item = item;
			_isFirstPass = true;
		}

		LayoutCapabilities ILayoutManager.Capabilities => LayoutCapabilities.CanShrinkVertically | LayoutCapabilities.CanGrowVertically | LayoutCapabilities.CanSplitVertically | LayoutCapabilities.CanSplitHorizontally;

		/// <summary>
		/// Resets the measurement and first-pass state, so a reused manager measures again.
		/// _isFixedPageReport changes only when the item provides a Report service.
		/// </summary>
		void ILayoutManager.Initialize(IReportItem item, ITargetDevice device) {
			if (item.GetService(typeof(GrapeCity.ActiveReports.PageReportModel.Report)) is GrapeCity.ActiveReports.PageReportModel.Report report) {
				_isFixedPageReport = report.IsFixedPageReport;
			}

			_item = (IBlockBox)item;
			_isMeasured = false;
			_isFirstPass = true;
		}

		LayoutResult ILayoutManager.Layout(LayoutContext lc) {
			if (!_isMeasured && _item is FormattedTextReportItem) {
				// Measurement must run before BuildLayoutBox below, which reads the
				// ContainingBlock that MeasureHtml sets. A fixed-page report measures against the
				// item height; other reports measure against a very large height so the content is
				// not cut.
				MeasureHtml(_item as FormattedTextReportItem, lc.MetricsProvider, new SizeF(lc.AvailableSize.Width, _isFixedPageReport ? _item.Height.ToTwips() : 2.1474836E+09f), out _isMeasured);
			}

			FormattedContentRange contentRange = lc.ContentRange as FormattedContentRange;
			if (contentRange != null) {
				return LayoutCore(contentRange, lc.LayoutDirection, new SizeF(lc.AvailableSize.Width, lc.AvailableSize.Height), is2D: true, _isFixedPageReport);
			}

			// With no incoming range, a new range covers the whole item and is laid out with
			// unbounded available size.
			LayoutBox currentBoxStatus = BuildLayoutBox(_item.ContainingBlock);
			contentRange = new FormattedContentRange(_item, currentBoxStatus, PointF.Empty, LayoutStatus.NoContent, SizeF.Empty, PointF.Empty);
			return LayoutCore(contentRange, lc.LayoutDirection, new SizeF(float.MaxValue, float.MaxValue), is2D: true, _isFixedPageReport);
		}

		LayoutResult ILayoutManager.Measure(LayoutContext lc) {
			if (!_isMeasured && _item is FormattedTextReportItem) {
				MeasureHtml(_item as FormattedTextReportItem, lc.MetricsProvider, new SizeF(lc.AvailableSize.Width, _isFixedPageReport ? _item.Height.ToTwips() : 2.1474836E+09f), out _isMeasured);
			}

			if (lc.ContentRange is FormattedContentRange contentRange) {
				if ((lc.LayoutDirection & LayoutDirection.Horizontal) != 0) {
					// Either value still at -1 means the range never became a fragment, so there
					// is nothing further to the right.
					if (contentRange.FragmentStart == -1f || contentRange.FragmentLength == -1f) {
						return new LayoutResult(null, LayoutStatus.NoContent, SizeF.Empty);
					}

					float fragmentLength = contentRange.FragmentLength;
					// The next fragment starts one past the end of the previous one and takes the
					// available width, or only the remaining width at the right edge. With
					// container width 10000 and available width 4000, a previous start of 0 and
					// length of 4000 gives start 4001 and length 4000. The call after that gives
					// start 8002 and length 1998.
					float fragmentStart = contentRange.FragmentStart + fragmentLength + ((fragmentLength != 0f) ? 1 : 0);
					SizeF containerSize = contentRange.ContainerSize;
					if (fragmentStart + lc.AvailableSize.Width >= containerSize.Width) {
						fragmentLength = containerSize.Width - fragmentStart;
					}
					else {
						fragmentLength = lc.AvailableSize.Width;
					}

					contentRange = new FormattedContentRange(contentRange.Range.ContinueRange(lc), _item, contentRange.Box, contentRange.Offset, contentRange.Status, contentRange.ContainerSize, contentRange.ContentOffset, fragmentStart, fragmentLength, contentRange.IsFragment);
				}
				else {
					// The box is cloned so that advancing progress does not change the LayoutBox
					// held by the previous range.
					LayoutBox newBoxStatus = (LayoutBox)contentRange.Box.Clone();
					UpdateBoxStatus(newBoxStatus);
					// A box still marked All, as built for an item with no measured block, becomes
					// Complete here, so the next vertical pass reports no content.
					if (newBoxStatus.Status == BoxLayoutStatus.Complete) {
						return new LayoutResult(null, LayoutStatus.NoContent, SizeF.Empty);
					}

					contentRange = new FormattedContentRange(contentRange.Range.ContinueRange(lc), _item, newBoxStatus, PointF.Empty, contentRange.Status, contentRange.ContainerSize, contentRange.ContentOffset);
				}
			}
			else {
				LayoutBox currentBoxStatus = BuildLayoutBox(_item.ContainingBlock);
				contentRange = new FormattedContentRange(_item, currentBoxStatus, PointF.Empty, LayoutStatus.NoContent, SizeF.Empty, PointF.Empty);
			}

			return LayoutCore(contentRange, lc.LayoutDirection, new SizeF(lc.AvailableSize.Width, lc.AvailableSize.Height), is2D: false, _isFixedPageReport);
		}

		/// <summary>
		/// For fixed-page reports with a non-empty item size, that size is used as the available
		/// size and returned as the result size with status NoContent, whatever the engine
		/// reported.
		/// </summary>
		private LayoutResult LayoutCore(FormattedContentRange contentRange, LayoutDirection layoutDirection, SizeF availableSize, bool is2D, bool isFixedPageReport) {
			if (isFixedPageReport) {
				SizeF itemSize = new SizeF(contentRange.ReportItem.Width.ToTwips(), contentRange.ReportItem.Height.ToTwips());
				if (!itemSize.IsEmpty) {
					availableSize = itemSize;
				}
			}

			// is2D selects LayoutFragmentRange (from Layout) or LayoutFragment (from Measure).
			// _isFirstPass is passed by reference so the engine can update it across calls.
			LayoutResult result = ((!is2D) ? LayoutEngine2.LayoutFragment(contentRange, layoutDirection, availableSize, ref _isFirstPass) : LayoutEngine2.LayoutFragmentRange(contentRange, layoutDirection, availableSize, ref _isFirstPass));
			if (isFixedPageReport) {
				SizeF itemSize2 = new SizeF(contentRange.ReportItem.Width.ToTwips(), contentRange.ReportItem.Height.ToTwips());
				if (!itemSize2.IsEmpty) {
					return new LayoutResult(result.LayoutArea, result.ContentRange, LayoutStatus.NoContent, itemSize2);
				}
			}

			return result;
		}

		internal static LayoutBox BuildLayoutBox(HtmlBox rootBox) {
			if (rootBox == null) {
				// A missing block gives a single box with status All and no children.
				return new LayoutBox(0, 0, 0, BoxLayoutStatus.All);
			}

			// EndIndex -1 means no child has been placed yet; the child count is the number of
			// sorted children.
			LayoutBox status = new LayoutBox(0, -1, rootBox.SortedChildren.Count, BoxLayoutStatus.None);
			FillChildStatuses(rootBox, status);
			return status;
		}

		/// <summary>
		/// Only children that are themselves IPageBreakRules with at least one child get an entry,
		/// recursively. Children therefore has fewer entries than SortedChildren whenever other
		/// children exist.
		/// </summary>
		private static void FillChildStatuses(IPageBreakRules box, LayoutBox boxStatus) {
			foreach (LayoutBox2 item in box.SortedChildren) {
				if (item is IPageBreakRules) {
					if (((IPageBreakRules)item).SortedChildren.Count <= 0) {
						continue;
					}

					LayoutBox childBoxStatus = new LayoutBox(0, -1, ((IPageBreakRules)item).SortedChildren.Count, BoxLayoutStatus.None);
					FillChildStatuses(item as IPageBreakRules, childBoxStatus);
					boxStatus.Children.Add(childBoxStatus);
				}
			}
		}

		/// <summary>
		/// All becomes Complete, while None and Complete are left unchanged. Children are updated
		/// depth-first before their status is checked. For example, EndIndex 2 with Children[1]
		/// still Some gives a StartIndex of 1.
		/// </summary>
		internal static void UpdateBoxStatus(LayoutBox parentBoxStatus) {
			if (parentBoxStatus.Status == BoxLayoutStatus.All) {
				parentBoxStatus.Status = BoxLayoutStatus.Complete;
				return;
			}

			if (parentBoxStatus.Status == BoxLayoutStatus.None || parentBoxStatus.Status == BoxLayoutStatus.Complete) {
				return;
			}

			// StartIndex begins at EndIndex + 1 and is lowered to the first child that is still
			// Some or None.
			parentBoxStatus.StartIndex = parentBoxStatus.EndIndex + 1;
			if (parentBoxStatus.HasChildren) {
				for (int idx = 0; idx < parentBoxStatus.Children.Count; idx++) {
					LayoutBox childBoxStatus = parentBoxStatus.Children[idx];
					UpdateBoxStatus(childBoxStatus);
					if (childBoxStatus.Status == BoxLayoutStatus.Some || childBoxStatus.Status == BoxLayoutStatus.None) {
						parentBoxStatus.StartIndex = System.Math.Min(parentBoxStatus.StartIndex, idx);
					}
				}
			}
		}

		/// <summary>
		/// Empty Html counts as measured and leaves ContainingBlock unset. A failed parse is turned
		/// into FormattedTextException so that it takes the same fallback path as other XML errors.
		/// </summary>
		private static void MeasureHtml(FormattedTextReportItem frti, ITextMetricsProvider textMetricsProvider, SizeF availableSize, out bool success) {
			success = false;
			try {
				if (string.IsNullOrEmpty(frti.Html)) {
					success = true;
					return;
				}

				if (frti.ParsedHtml == null) {
					throw new FormattedTextException();
				}

				StyledElement bodyElement = ((HtmlDocument)frti.ParsedHtml).GetBody();
				FixedSizeContainer box = new FixedSizeContainer(availableSize);
				frti.ContainingBlock = new HtmlBox(bodyElement, box, new RenderContext(new FontResolver2(), textMetricsProvider, (GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService)frti.GetService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService))));
				frti.ContainingBlock.Measure(availableSize);
				success = true;
			}
			catch (FormattedTextException) {
				MeasureFallbackHtml(frti, textMetricsProvider, availableSize, "<html><body><span style='color:red'>" + FormattedTextException.ErrorMessage + "</span></body></html>", out success);
			}
			catch (XmlEntityException) {
				MeasureFallbackHtml(frti, textMetricsProvider, availableSize, "<html><body><span style='color:red'>" + FormattedTextException.ErrorMessage + "</span></body></html>", out success);
			}
			catch (XmlException ex) {
				MeasureFallbackHtml(frti, textMetricsProvider, availableSize, "<html><body><span style='color:red'>" + string.Format(Resources.InvalidHTML, ex.Message) + "</span></body></html>", out success);
			}
		}

		/// <summary>
		/// Parses the fixed error markup and measures it the same way as real content. Exceptions
		/// here are not caught, and success is set only after Measure returns.
		/// </summary>
		private static void MeasureFallbackHtml(FormattedTextReportItem frti, ITextMetricsProvider textMetricsProvider, SizeF availableSize, string text, out bool success) {
			HtmlDocument documentElement = HtmlParser.FromString(text);
			documentElement.ResourceLocator = frti.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator)) as GrapeCity.ActiveReports.ResourceLocator;
			StyledElement bodyElement = documentElement.SelectSingleNode("//*[local-name()='body']") as StyledElement;
			FixedSizeContainer box = new FixedSizeContainer(availableSize);
			frti.ContainingBlock = new HtmlBox(bodyElement, box, new RenderContext(new FontResolver2(), textMetricsProvider, (GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService)frti.GetService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService))));
			frti.ContainingBlock.Measure(availableSize);
			success = true;
		}
	}
}
