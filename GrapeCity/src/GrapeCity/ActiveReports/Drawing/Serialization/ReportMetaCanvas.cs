using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Svg;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
	/// <summary>
	/// Implements a canvas that serializes it's drawing for the future use
	/// </summary>
	public class ReportMetaCanvas : FilteredMetaCanvas, IReportDrawingCanvas, IDelayedContentRenderer
	{
		/// <summary>
		/// Creates an instance of the metacanvas
		/// </summary>
		/// <param name="outStream">The stream to store the canvas content to</param>
		/// <param name="images">The images</param>
		/// <returns>A new instance of the <see cref="ReportMetaCanvas"/></returns>
		[Obsolete]
		public static ReportMetaCanvas Create(Stream outStream, IDelayedContentStore delayedContent, IImageWriter images)
		{
			// Uses the default SVG measurer, which reads the SVG stream and takes its size.
			return new ReportMetaCanvas(new FilteredBinaryCanvasSerializer(outStream), delayedContent, images, a => SvgImage.FromStream(a, null).Size);
		}

		/// <summary>
		/// Creates an instance of the metacanvas
		/// </summary>
		/// <param name="outStream">The stream to store the canvas content to</param>
		/// <param name="images">The images</param>
		/// <param name="svgMeasurer">The function resolving the svg size measurer (required to support IR3+ item containers)</param>
		/// <returns>A new instance of the <see cref="ReportMetaCanvas"/></returns>
		public static ReportMetaCanvas Create(Stream outStream, IDelayedContentStore delayedContent, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
		{
			return new ReportMetaCanvas(new FilteredBinaryCanvasSerializer(outStream), delayedContent, images, svgMeasurer);
		}

		/// <summary>
		/// May be null. In that case both IsDrawStringWithDelayedContentSupported and
		/// IsDelayedContentSupported report false.
		/// </summary>
		private readonly IDelayedContentStore _delayedContent;
		/// <summary>
		/// Holds only the areas that switched the target device, so PostRender can restore the
		/// device that was in force before each one.
		/// </summary>
		private readonly Stack<ILayoutArea> _areas = new Stack<ILayoutArea>();
		private PageReportModel.TargetDeviceKind _currentDevice = PageReportModel.TargetDeviceKind.All;
		private readonly HashSet<string> _delayedItems = new HashSet<string>();
		/// <summary>
		/// The areas that opened a group, so each group is closed by the PostRender of its own area.
		/// </summary>
		private readonly Stack<ILayoutArea> _groupAreas = new Stack<ILayoutArea>();

		/// <summary>
		/// Creates an instance of the metacanvas
		/// </summary>
		/// <param name="canvasSerializer">The canvas serializer</param>
		/// <param name="images">The images</param>
		[Obsolete]
		protected ReportMetaCanvas(IMetaCanvasItemWriter canvasSerializer, IDelayedContentStore delayedContent, IImageWriter images)
			: base(canvasSerializer, images, a => SvgImage.FromStream(a, null).Size)
		{
			_delayedContent = delayedContent;
		}

		/// <summary>
		/// Creates an instance of the metacanvas
		/// </summary>
		/// <param name="canvasSerializer">The canvas serializer</param>
		/// <param name="images">The images</param>
		/// <param name="svgMeasurer">The function resolving the svg size measurer (required to support IR3+ item containers)</param>
		protected ReportMetaCanvas(IMetaCanvasItemWriter canvasSerializer, IDelayedContentStore delayedContent, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
			: base(canvasSerializer, images, svgMeasurer)
		{
			_delayedContent = delayedContent;
		}

		/// <inheritdoc />
		public virtual bool PreRender(ILayoutArea layoutArea)
		{
			var reportItem = layoutArea.ContentRange?.Owner;
			if (reportItem == null)
				return true;

			var targetDevice = reportItem.TargetDevice;

			// A push happens only on a device change. Nested areas on the same device leave the
			// stack untouched.
			if (_currentDevice != targetDevice)
			{
				_areas.Push(layoutArea);
				SetTargetDevice(targetDevice);
				_currentDevice = targetDevice;
			}

			if (reportItem.IsDynamicallyHidden && _delayedContent != null)
			{
				// The returned id marks the visibility group in the output, so the hidden state
				// can be resolved once layout is finished.
				var groupId = _delayedContent.TrackVisibility(reportItem);
				// Each group id is opened once. A later area reporting the same id is drawn
				// without opening another group.
				if (!_delayedItems.Contains(groupId))
				{
					GroupStart(groupId);
					_delayedItems.Add(groupId);
					_groupAreas.Push(layoutArea);
				}
			}

			return true;
		}

		/// <inheritdoc />
		public virtual void PostRender(ILayoutArea layoutArea)
		{
			// Only the area that opened a group closes it, so nested groups close in order.
			if (_groupAreas.Count > 0 && ReferenceEquals(_groupAreas.Peek(), layoutArea))
			{
				GroupEnd();
				_groupAreas.Pop();
			}
			// The area is popped only when it is the one that was pushed. The device then falls
			// back to the enclosing switched area, or to All when the stack is empty.
			if (_areas.Count > 0 && ReferenceEquals(_areas.Peek(), layoutArea))
			{
				_areas.Pop();

				PageReportModel.TargetDeviceKind targetDevice = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : PageReportModel.TargetDeviceKind.All;
				SetTargetDevice(targetDevice);
				_currentDevice = targetDevice;
			}
		}

		/// <inheritdoc />
		public void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{
		}

		/// <inheritdoc />
		public void DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{ }

		/// <inheritdoc />
		public bool IsDrawStringWithDelayedContentSupported => _delayedContent != null;

		/// <inheritdoc />
		public void RenderDelayedContent(DelayedTextInfo delayedTextInfo)
		{
		}

		/// <inheritdoc />
		public void AddDelayedContent(DelayedTextInfo delayedTextInfo)
		{
			// Stores that cannot track text give no id, so nothing is drawn for this item.
			if (!(_delayedContent is IDelayedTextStore delayedContent))
				return;
			// The tracked id is written in place of the string, so GetDelayedString can supply the
			// final text during replay.
			var textboxId = delayedContent.TrackText(delayedTextInfo.TextBox, delayedTextInfo);
			base.DrawStringWithDelayedContent(delayedTextInfo.Font, delayedTextInfo.Brush, delayedTextInfo.LayoutRectangle, delayedTextInfo.Format, textboxId);
		}

		/// <inheritdoc />
		public bool IsDelayedContentSupported => _delayedContent != null;

		/// <summary>
		/// The simple help wrapper on top of the list
		/// </summary>
		public class DelayedContent : IDelayedTextStateProvider, IDelayedStateProvider, IDelayedTextStore, IDelayedContentStore
		{
			private readonly IBookmarkService _bookmarkService;

			/// <inheritdoc />
			public bool IsEmpty => _delayedTexts.Count == 0 && _dynamicHiddenItems.Count == 0;

			/// <summary>
			/// The ids handed out are list indexes turned into strings, "0", "1" and so on. They
			/// stay valid because entries are only ever appended.
			/// </summary>
			private readonly IList<(ITextItem TextItem, DelayedTextInfo DelayedTextInfo)> _delayedTexts = new List<(ITextItem, DelayedTextInfo)>();
			private readonly IList<IReportItem> _dynamicHiddenItems = new List<IReportItem>();

			/// <summary>
			/// Constructs delayed content container
			/// </summary>
			/// <param name="bookmarkService">The service resolving bookmark ids to page number</param>
			public DelayedContent(IBookmarkService bookmarkService)
			{
				_bookmarkService = bookmarkService;
			}

			/// <inheritdoc />
			public string TrackVisibility(IReportItem item)
			{
				_dynamicHiddenItems.Add(item);
				// Every call appends, so the same item tracked twice gets two distinct ids.
				return (_dynamicHiddenItems.Count - 1).ToString();
			}

			/// <inheritdoc />
			public string TrackText(ITextItem textBox)
			{
				_delayedTexts.Add((textBox, null));
				return (_delayedTexts.Count - 1).ToString();
			}

			/// <inheritdoc />
			public string TrackText(ITextItem textBox, DelayedTextInfo delayedTextInfo)
			{
				_delayedTexts.Add((textBox, delayedTextInfo));
				return (_delayedTexts.Count - 1).ToString();
			}

			/// <inheritdoc />
			public bool GroupVisible(string groupId)
			{
				return (!int.TryParse(groupId, out var id) || !_dynamicHiddenItems[id].Hidden) && !CheckContainerReportItems(_dynamicHiddenItems[id]);
			}

			/// <summary>
			/// Returns true when a tracked Rectangle that contains the item is hidden, at any depth
			/// of nesting. Only rectangles that were tracked themselves are taken into account.
			/// </summary>
			private bool CheckContainerReportItems(IReportItem a)
			{
				foreach (var reportItem in _dynamicHiddenItems.Where(cd => cd is Rendering.Components.Rectangle))
				{
					if (((Rendering.Components.Rectangle)reportItem).ReportItems.Contains(a))
					{
						if (reportItem.Hidden)
						{
							return true;
						}
						if (CheckContainerReportItems(reportItem))
						{
							return true;
						}
					}
				}
				return false;
			}
			/// <inheritdoc />
			public DelayedStringUpdated GetDelayedString(string textBoxId)
			{
				var (textBox, drawingParameters) = _delayedTexts[int.Parse(textBoxId)];
				var alignment = StyleExtensions.GetHorizontalAlignment(textBox.Style, textBox.Value);
				// Text recorded at draw time takes precedence over the item's current content
				// value.
				var value = drawingParameters?.Text ?? textBox.ContentValue;
				// A TOC entry ending in the "???" placeholder gets its last three characters
				// replaced with the resolved page number. For example, "Intro ???" with page 7
				// becomes "Intro 7". If the page cannot be resolved, the placeholder stays.
				if (textBox is ITocItem toc && toc.TocLevel.Style.DisplayPageNumber && value.EndsWith("???") && _bookmarkService != null)
				{
					var page = _bookmarkService.ResolvePageNumber(toc.Action.BookmarkLink);
					if (page != null)
						value = value.Substring(0, value.Length - 3) + page;
				}
				return new DelayedStringUpdated
				{
					Alignment = alignment,
					Value = value,
				};
			}

			/// <inheritdoc />
			public ITextItem GetDelayedTextItem(string textboxId)
			{
				return _delayedTexts[int.Parse(textboxId)].TextItem;
			}
		}
	}
}
