/*
 * Sits between the report renderers and a page canvas. Drawing goes through DrawingCanvasBase to
 * the inner canvas, while interactivity calls go to the inner canvas when it implements the
 * matching interface, and otherwise or in addition to an optional link collector. PreRender
 * records the text bounds of the area that AddDelayedContent later passes to the optional
 * DelayedContentQueue, so an area's PreRender call has to come before its text. PostRender runs
 * after drawing and records bookmarks, TOC anchors, chart data point actions, toggles and sort
 * controls with their page number and bounds.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class InteractiveReportCanvas : DrawingCanvasBase, IReportDrawingCanvas, IDrawingCanvas, IInteractiveAreaRenderer, IAccessibleCanvas, IDelayedContentRenderer
	{
		/// <summary>
		/// The same instance as the base Canvas, kept here to test it against the optional
		/// interfaces.
		/// </summary>
		private readonly IDrawingCanvas _innerCanvas;

		private readonly DelayedContentQueue _delayedContentQueue;

		private readonly ILinkCollector _linkCollector;

		/// <summary>
		/// Bounds of the current text area, set by PreRender and read by AddDelayedContent; empty
		/// for areas without text content.
		/// </summary>
		private RectangleF _textBounds;

		public InteractiveReportCanvas(IDrawingCanvas canvas, DelayedContentQueue delayedContentQueue = null, ILinkCollector linkCollector = null) : base(canvas)
		{
			_innerCanvas = canvas;
			_delayedContentQueue = delayedContentQueue;
			_linkCollector = linkCollector;
		}

		public bool PreRender(ILayoutArea area)
		{
			ITextContentRange textContentRange = area?.ContentRange as ITextContentRange;
			// The left edge is shifted by the content range's horizontal offset; a null area or
			// non-text content leaves the bounds empty.
			_textBounds = ((textContentRange != null) ? new RectangleF(area.Left + textContentRange.HorizontalOffset, area.Top, area.Width, area.Height) : RectangleF.Empty);
			IReportDrawingCanvas reportDrawingCanvas = _innerCanvas as IReportDrawingCanvas;
			// An inner canvas without IReportDrawingCanvas never blocks rendering, so the result
			// is then true.
			return reportDrawingCanvas?.PreRender(area) ?? true;
		}

		public void PostRender(ILayoutArea area)
		{
			(_innerCanvas as IReportDrawingCanvas)?.PostRender(area);
			// Without a page there is no page number, so no links or bookmarks are recorded.
			if (area.Page == null)
			{
				return;
			}
			int pageNumber = area.Page.PageNumber;
			RectangleF areaBounds = new RectangleF(area.Left, area.Top, area.Width, area.Height);
			// Bookmarks are recorded only when the collector can take them; an item with both a
			// bookmark and a TOC anchor adds two entries with the same bounds.
			if (_linkCollector is IBookmarkRenderer bookmarkRenderer)
			{
				if (!string.IsNullOrEmpty(area.ReportItem?.Bookmark))
				{
					bookmarkRenderer.AddBookmark(area.ReportItem?.Bookmark, pageNumber, areaBounds);
				}
				if (area.ReportItem is ITocAnchoredItem { } tocAnchoredItem && !string.IsNullOrEmpty(tocAnchoredItem.Anchor))
				{
					bookmarkRenderer.AddBookmark(tocAnchoredItem.Anchor, pageNumber, areaBounds);
				}
			}
			if (_linkCollector == null)
			{
				return;
			}
			// Passing this routes chart actions through RenderAction below, so the inner canvas
			// takes them when it can. FinishLinks follows the chart actions and comes before
			// toggles and sorting.
			RenderChartActions(this, area);
			_linkCollector.FinishLinks();
			if (area.ReportItem is IToggleController { ActionKey: var actionKey } && !string.IsNullOrEmpty(actionKey))
			{
				// If the item also has an action, the toggle covers only a strip at the left edge
				// as wide as the toggle image plus its offset; otherwise it covers the whole area.
				RectangleF layoutRectangle = (area.ReportItem.Action.IsActionEmpty() ? areaBounds : new RectangleF(areaBounds.X, areaBounds.Y, RenderHelpers2.ToggleImageWidth + RenderHelpers2.ToggleImageLeftOffset, areaBounds.Height));
				_linkCollector.AddToggle(actionKey, pageNumber, layoutRectangle);
			}
			if (area.ReportItem is ISortingController { ActionKey: var sortingActionKey } && !string.IsNullOrEmpty(sortingActionKey))
			{
				_linkCollector.AddSorting(sortingActionKey, pageNumber, areaBounds);
			}
		}

		public void AddDelayedContent(DelayedTextInfo info)
		{
			(_innerCanvas as IDelayedContentRenderer)?.AddDelayedContent(info);
			// The queue receives the current transform and the text bounds from PreRender; without
			// a queue only the inner canvas is told.
			_delayedContentQueue?.AddDelayedContent(this, _innerCanvas.Transform, _textBounds, info);
		}

		public void RenderDelayedContent(DelayedTextInfo info)
		{
			if (_innerCanvas is IDelayedContentRenderer delayedContentRenderer)
			{
				delayedContentRenderer.RenderDelayedContent(info);
			}
			else
			{
				// The fallback draws straight on the inner canvas, so PrepareText and the size
				// check in the base DrawString are not applied.
				_innerCanvas.DrawString(info.Text, info.Font, info.Brush, info.LayoutRectangle, info.Format);
			}
		}

		public bool IsDelayedContentSupported
		{
			get
			{
				// An inner canvas that explicitly reports false wins; otherwise support depends
				// only on having a queue.
				if ((_innerCanvas as IDelayedContentRenderer)?.IsDelayedContentSupported == false)
				{
					return false;
				}
				return _delayedContentQueue != null;
			}
		}

		public void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textItem)
		{
		}

		public void DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textItem)
		{
		}

		public bool IsDrawStringWithDelayedContentSupported
		{
			get
			{
				if ((_innerCanvas as IReportDrawingCanvas)?.IsDrawStringWithDelayedContentSupported == false)
				{
					return false;
				}
				return _delayedContentQueue != null;
			}
		}

		public void RenderAction(IAction action, RectangleF bounds, int pageNumber)
		{
			// An inner canvas that handles actions takes all of them, and the collector is then
			// skipped.
			if (_innerCanvas is IReportDrawingCanvas reportDrawingCanvas)
			{
				reportDrawingCanvas.RenderAction(action, bounds, pageNumber);
				return;
			}
			if (_linkCollector == null)
			{
				return;
			}
			// The collector gets the bounds mapped through the current transform, plus the
			// transform itself.
			RectangleF layoutRectangle = MatrixEx.Apply(_innerCanvas.Transform, bounds);
			_linkCollector.AddAction((ActionBase)action, layoutRectangle, pageNumber, _innerCanvas.Transform);
		}

		public void RenderInteractiveArea(InteractiveArea area)
		{
			(_innerCanvas as IInteractiveAreaRenderer)?.RenderInteractiveArea(area);
			// The inner canvas and a capable collector can both receive the same area.
			if (_linkCollector is IInteractiveAreaRenderer interactiveAreaRenderer)
			{
				interactiveAreaRenderer.RenderInteractiveArea(area);
			}
			else if (!(_innerCanvas is IInteractiveAreaRenderer))
			{
				// Used only when neither the inner canvas nor the collector can take areas
				// directly.
				RenderAction(area.Action, area.Region.GetBounds(), area.PageNumber);
			}
		}

		/// <summary>
		/// Series run in order while categories run from last to first; points without an action or
		/// without map areas are skipped.
		/// </summary>
		private static void RenderChartActions(IReportDrawingCanvas canvas, ILayoutArea area)
		{
			if (!(area.ReportItem is IChart { } chart) || area.Page == null)
			{
				return;
			}
			int seriesCount = chart.DataPointCollection.SeriesCount;
			int categoryCount = chart.DataPointCollection.CategoryCount;
			for (int i = 0; i < seriesCount; i++)
			{
				for (int category = categoryCount - 1; category >= 0; category--)
				{
					IChartDataPoint dataPoint = chart.DataPointCollection[i, category];
					if (dataPoint == null || dataPoint.Action == null || dataPoint.MapAreas == null || dataPoint.MapAreas.Count == 0)
					{
						continue;
					}
					foreach (ImageMapArea item in dataPoint.MapAreas)
					{
						float minX = item.Coordinates[0];
						float minY = item.Coordinates[1];
						float maxX = item.Coordinates[0];
						float maxY = item.Coordinates[1];
						// Coordinates are read as X,Y pairs: the loop moves j forward twice per
						// pass, and a trailing unpaired value is ignored.
						for (int j = 0; j + 1 < item.Coordinates.Length; j++)
						{
							float value = item.Coordinates[j];
							minX = Math.Min(minX, value);
							maxX = Math.Max(maxX, value);
							j++;
							value = item.Coordinates[j];
							minY = Math.Min(minY, value);
							maxY = Math.Max(maxY, value);
						}
						// Example: coordinates 10,20,30,5 give X from 10 to 30 and Y from 5 to 20,
						// so the action rectangle starts at area Left+10, Top+5 with size 20 by
						// 15. Boxes with zero width or height are skipped.
						if (minX != maxX && minY != maxY)
						{
							canvas.RenderAction(dataPoint.Action, new RectangleF(area.Left + minX, area.Top + minY, maxX - minX, maxY - minY), area.Page.PageNumber);
						}
					}
				}
			}
		}

		/// <summary>
		/// Accessibility markers are only passed through, and an inner canvas without
		/// IAccessibleCanvas never receives them.
		/// </summary>
		void IAccessibleCanvas.StartElement(AccessibleElement element)
		{
			(_innerCanvas as IAccessibleCanvas)?.StartElement(element);
		}

		void IAccessibleCanvas.EndElement()
		{
			(_innerCanvas as IAccessibleCanvas)?.EndElement();
		}
	}
}
