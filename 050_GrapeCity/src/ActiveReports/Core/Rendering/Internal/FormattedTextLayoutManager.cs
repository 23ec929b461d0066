/*
 * Lays out and measures a formatted-text (HTML) report item for the layout engine. On the first
 * Layout or Measure after Initialize, it turns the item's parsed HTML into a BlockBox tree and
 * measures it, and shows a red error message instead when parsing fails. Each call then builds or
 * continues a FormattedContentRange. With no incoming range it starts from a fresh LayoutBox tree
 * that mirrors the block's containers; otherwise it derives the next slice from the previous one.
 * CreateLayoutResult hands the range to LayoutEngine and shares the _firstLayout flag by
 * reference. In fixed-page reports it forces the owner's own size.
 */
using System;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Data.ExpressionProcessing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FormattedTextLayoutManager : ILayoutManager
	{
	    private IBlockBox _owner;
		/// <summary>
		/// Set once the item has a containing block, including the error-message fallback, so later
		/// calls skip parsing; Initialize clears it.
		/// </summary>
		private bool _parsed = false;
		/// <summary>
		/// When true, parsing is capped at the owner's height and results report the owner's size.
		/// </summary>
		private bool _isFixedPageReport = false;
		/// <summary>
		/// Passed by reference to LayoutEngine, which may change it; it is set to true by the
		/// IBlockBox constructor and by each Initialize.
		/// </summary>
		private bool _firstLayout;

		/// <summary>
		/// Leaves _owner null and _firstLayout false until Initialize runs.
		/// </summary>
		public FormattedTextLayoutManager()
		{ }

		internal FormattedTextLayoutManager(IBlockBox textbox)
		{
		    _owner = textbox;
			_firstLayout = true;
		}

		LayoutCapabilities ILayoutManager.Capabilities
		{
			get
			{
				// Text can grow, shrink and split vertically and can split horizontally, but it
				// does not report horizontal growth or shrinking.
				return LayoutCapabilities.CanShrinkVertically |
					LayoutCapabilities.CanGrowVertically |
					LayoutCapabilities.CanSplitVertically |
					LayoutCapabilities.CanSplitHorizontally;
			}
		}

		void ILayoutManager.Initialize(IReportItem targetReportItem, ITargetDevice targetDevice)
		{
			// Fixed-page mode comes from the report service; when that service is missing, the
			// flag keeps its previous value.
			if(targetReportItem.GetService(typeof(PageReportModel.Report)) is PageReportModel.Report rep)
            {
				_isFixedPageReport = rep.IsFixedPageReport;
            }
            // The cast throws if the target item is not an IBlockBox.
            _owner = (IBlockBox)targetReportItem;
            _parsed = false;
			_firstLayout = true;
		}

		LayoutResult ILayoutManager.Layout(LayoutContext context)
		{
			// Parsing waits for the first pass so the context's metrics provider can be used. The
			// height limit is the owner's height in twips in fixed-page mode and int.MaxValue
			// otherwise.
			if (!_parsed)
			{
				var formattedTextReport = _owner as FormattedTextReportItem;
			    if (formattedTextReport != null)
			        ParseAndMeasureHtml(formattedTextReport, context.MetricsProvider, new SizeF(context.AvailableSize.Width, _isFixedPageReport ? _owner.Height.ToTwips() : int.MaxValue), out _parsed);
			}

            // A continuing range is laid out within the available size. A first call builds a
            // fresh range with an unbounded size, which fixed-page mode still replaces with the
            // owner's size.
            var iContentRange = context.ContentRange as FormattedContentRange;
            if (iContentRange != null)
			{
			    return CreateLayoutResult(iContentRange, context.LayoutDirection, new SizeF(context.AvailableSize.Width,
			        context.AvailableSize.Height), true, _isFixedPageReport);
			}
			else
			{
			    LayoutBox boxStatus = CreateBoxTree(_owner.ContainingBlock);
				iContentRange = new FormattedContentRange(_owner, boxStatus, PointF.Empty, LayoutStatus.FitSuccessful, SizeF.Empty, PointF.Empty);
				return CreateLayoutResult(iContentRange, context.LayoutDirection, new SizeF(float.MaxValue, float.MaxValue), true, _isFixedPageReport);
			}
		}

        LayoutResult ILayoutManager.Measure(LayoutContext context)
		{
			if (!_parsed)
			{
				var formattedTextReport = _owner as FormattedTextReportItem;
			    if (formattedTextReport != null)
			        ParseAndMeasureHtml(formattedTextReport, context.MetricsProvider, new SizeF(context.AvailableSize.Width, _isFixedPageReport ? _owner.Height.ToTwips() : int.MaxValue), out _parsed);
			}

		    FormattedContentRange htmlRange = context.ContentRange as FormattedContentRange;
			
		    if (htmlRange != null)
			{
				// Moves the window past the previous one. Example: start 0 and width 400 give a
				// new start of 0 + 400 + 1 = 401. With an actual width of 1000 and 500 available,
				// 401 + 500 < 1000, so the width is 500; with 700 available, the width is the
				// remainder, 1000 - 401 = 599.
				if ((context.LayoutDirection & LayoutDirection.Horizontal) == LayoutDirection.Horizontal)
				{
					// A range without a horizontal window has nothing more to lay out on this
					// axis, so the call reports success with no content.
					if(htmlRange.HorizontalStart == -1 || htmlRange.HorizontalWidth == -1)
						return new LayoutResult(null, LayoutStatus.FitSuccessful, SizeF.Empty);

					float startHorizontal = htmlRange.HorizontalWidth;

					var horizontalStart = htmlRange.HorizontalStart + startHorizontal + (startHorizontal == 0 ? 0 : 1);
					var width = horizontalStart + context.AvailableSize.Width < htmlRange.ActualSize.Width ? context.AvailableSize.Width : htmlRange.ActualSize.Width - horizontalStart;

					htmlRange = new FormattedContentRange(htmlRange.Range.ContinueRange(context), _owner, htmlRange.BoxStatus, htmlRange.Offset,
					                    htmlRange.Status, htmlRange.ActualSize, htmlRange.BottomRight, horizontalStart, width, htmlRange.HasMoreVertical);
				}
				else
				{
					// The clone keeps the previous range's tree unchanged while UpdateBoxStatus
					// advances the copy; a Complete root means nothing remains.
					var boxStatus = (LayoutBox)htmlRange.BoxStatus.Clone();
					UpdateBoxStatus(boxStatus);
					if (boxStatus.Status == BoxLayoutStatus.Complete)
						return new LayoutResult(null, LayoutStatus.FitSuccessful, SizeF.Empty);

					// The offset resets to PointF.Empty, and the horizontal window falls back to
					// -1.
					htmlRange = new FormattedContentRange(htmlRange.Range.ContinueRange(context), _owner, boxStatus, PointF.Empty,
										htmlRange.Status, htmlRange.ActualSize, htmlRange.BottomRight);
				}
			}
			else // first run
			{
			    LayoutBox boxStatus = CreateBoxTree(_owner.ContainingBlock);
				htmlRange = new FormattedContentRange(_owner, boxStatus, PointF.Empty, LayoutStatus.FitSuccessful, SizeF.Empty, PointF.Empty);
			}

            // Measure passes forLayout false, which routes it through ContinueHorizontalFragment,
            // while Layout goes through ContinueVerticalFragment.
            return CreateLayoutResult(htmlRange, context.LayoutDirection, new SizeF(context.AvailableSize.Width,
                context.AvailableSize.Height), false, _isFixedPageReport);
		}

        /// <summary>
        /// In fixed-page mode, unless the owner's size is empty, that size replaces availableSize
        /// before the engine runs and replaces the result size afterwards, with the status forced
        /// to FitSuccessful. Otherwise the engine's result is returned as is.
        /// </summary>
        private LayoutResult CreateLayoutResult(FormattedContentRange range, LayoutDirection direction, SizeF availableSize, bool forLayout, bool isFixedPageReport)
        {
            LayoutResult result;
            if (isFixedPageReport)
            {
                SizeF ownerSize = new SizeF(range.OwnerContainer.Width.ToTwips(), range.OwnerContainer.Height.ToTwips());
                if (!ownerSize.IsEmpty)
                    availableSize = ownerSize;
            }

            result = forLayout
                ? LayoutEngine.ContinueVerticalFragment(range, direction, availableSize, ref _firstLayout)
                : LayoutEngine.ContinueHorizontalFragment(range, direction, availableSize, ref _firstLayout);

            if (isFixedPageReport)
            {
                SizeF size = new SizeF(range.OwnerContainer.Width.ToTwips(), range.OwnerContainer.Height.ToTwips());
                if (!size.IsEmpty)
                    return new LayoutResult(result.LayoutArea, result.ContentRange, LayoutStatus.FitSuccessful, size);
            }

            return result;
        }

		/// <summary>
		/// A null container gives a leaf already marked All, which UpdateBoxStatus turns straight
		/// into Complete. Otherwise the root records the child count, with EndIndex -1 and status
		/// None.
		/// </summary>
		internal static LayoutBox CreateBoxTree(BlockBox container)
		{
		    if (container == null)
                return new LayoutBox(0, 0, 0, BoxLayoutStatus.All);

		    LayoutBox boxStatus = new LayoutBox(0, -1, container.SortedChildren.Count, BoxLayoutStatus.None);

		    FillChildrenIfExists(container, boxStatus);

		    return boxStatus;
		}

	    private static void FillChildrenIfExists(IPageBreakSettings container, LayoutBox currentBoxStatus)
	    {
	        // Children that are not IPageBreakSettings, or that have no children of their own, get
	        // no node, so positions in Children count only the containers that were kept.
	        foreach (LayoutBox2 child in container.SortedChildren)
	        {
	            if(!(child is IPageBreakSettings))
	                continue;

	            if (((IPageBreakSettings) child).SortedChildren.Count > 0)
	            {
	                LayoutBox childBoxStatus = new LayoutBox(0, -1, ((IPageBreakSettings)child).SortedChildren.Count, BoxLayoutStatus.None);
	                FillChildrenIfExists(child as IPageBreakSettings, childBoxStatus);
	                currentBoxStatus.Children.Add(childBoxStatus);
	            }
	        }
	    }

        /// <summary>
        /// Advances a node, and its children recursively, between passes. All becomes Complete, and
        /// None and Complete stay as they are; any other status, such as Some, goes on to the index
        /// update below.
        /// </summary>
        internal static void UpdateBoxStatus(LayoutBox boxStatus)
        {
            switch (boxStatus.Status)
            {
                case BoxLayoutStatus.All:
                    boxStatus.Status = BoxLayoutStatus.Complete;
                    return;
                case BoxLayoutStatus.None:
                case BoxLayoutStatus.Complete:
                    return;
            }

			// StartIndex begins at EndIndex + 1 and is lowered to the first child that is still
			// Some or None.
			boxStatus.StartIndex = boxStatus.EndIndex + 1;
            if (boxStatus.HasChildren)
			{
			    // Each child is updated before it is checked. Example: EndIndex 4 gives StartIndex
			    // 5, and if child 2 is still Some, StartIndex drops to 2.
			    for (int i = 0; i < boxStatus.Children.Count; )
				{
				    var child = boxStatus.Children[i];
					UpdateBoxStatus(child);
					if(child.Status == BoxLayoutStatus.Some || child.Status == BoxLayoutStatus.None)
			        {
						boxStatus.StartIndex = Math.Min(boxStatus.StartIndex, i);
			        }

					i += 1;
				}
			}
        }

        /// <summary>
        /// Builds reportItem.ContainingBlock from the already parsed document and measures it. Null
        /// or empty Html counts as parsed without building a block, so ContainingBlock keeps its
        /// earlier value. A missing ParsedHtml and SGML or XML errors go to MeasureErrorMessage, so
        /// parsed ends true on those paths; any other exception propagates with parsed still false.
        /// </summary>
        private static void ParseAndMeasureHtml(FormattedTextReportItem reportItem, ITextMetricsProvider metricsProvider, 
            SizeF maxSize, out bool parsed)
		{
			parsed = false;
			try
			{
                if (string.IsNullOrEmpty(reportItem.Html))
				{
					parsed = true;
					return;
				}

                // Throwing here sends a missing parsed document to the same error display as a
                // parse failure.
                if (reportItem.ParsedHtml == null)
                {
                    throw new FormattedTextException();
                }


                var doc = (reportItem.ParsedHtml as HtmlDocument).CreateWrapper();
                var containingObject = new RootContainer(maxSize);
                reportItem.ContainingBlock = new BlockBox(doc, containingObject, new RenderContext(new LayoutOptions(), metricsProvider, (IImageLocatorService)reportItem.GetService(typeof(IImageLocatorService))));
                reportItem.ContainingBlock.Measure(maxSize);

                parsed = true;
			}
			catch (FormattedTextException)
			{
                // FormattedTextException derives from XmlException, so this catch must stay ahead
                // of the XmlException one for the configurable message to be shown.
                MeasureErrorMessage(reportItem, metricsProvider, maxSize, "<html><body><span style='color:red'>" + FormattedTextException.ErrorMessage + "</span></body></html>", out parsed);
			}
			catch (SgmlParseException)
			{
                MeasureErrorMessage(reportItem, metricsProvider, maxSize, "<html><body><span style='color:red'>" + FormattedTextException.ErrorMessage + "</span></body></html>", out parsed);
			}
			catch (XmlException e)
			{
                // Other XML errors put the exception text into a resource format string.
                MeasureErrorMessage(reportItem, metricsProvider, maxSize, "<html><body><span style='color:red'>" + String.Format(Resources.sar, e.Message) + "</span></body></html>", out parsed);
			}
		}

        /// <summary>
        /// Parses the markup with HtmlParser, attaches the item's ResourceLocator service, and
        /// builds the block from the body element; parsed becomes true once measuring returns.
        /// </summary>
        private static void MeasureErrorMessage(FormattedTextReportItem reportItem, ITextMetricsProvider metricsProvider, SizeF maxSize, string errorMessage, out bool parsed)
        {
            HtmlDocument doc = HtmlParser.FromString(errorMessage);
            doc.ResourceLocator = reportItem.GetService(typeof(ResourceLocator)) as ResourceLocator;
            var body = doc.SelectSingleNode("//*[local-name()='body']") as ElementNode;
            var containingObject = new RootContainer(maxSize);

            reportItem.ContainingBlock = new BlockBox(body, containingObject, new RenderContext(new LayoutOptions(), metricsProvider, (IImageLocatorService)reportItem.GetService(typeof(IImageLocatorService))));
            reportItem.ContainingBlock.Measure(maxSize);
            parsed = true;
        }
	}
}
