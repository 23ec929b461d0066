/*
 * Serializes drawing into a meta canvas through a filtered binary serializer while gathering
 * interactive areas into a shared ActionCollector. It tracks the target device across nested
 * PreRender and PostRender pairs with a stack. When it leaves an area that changed the device, it
 * also hands the restored device to the base canvas. Vector images are measured by reading their
 * header format: EMF and WMF are measured through System.Drawing and SVG through an SVG document,
 * and other formats get an empty size. ImageStore is an in-memory image writer whose ids are list
 * positions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using Drawing = System.Drawing;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class InteractiveMetaCanvas : ReportMetaCanvas, IReportDrawingCanvas, IInteractiveAreaRenderer
	{
		private readonly ActionCollector _actions;

		/// <summary>
		/// Ids are 0-based in write order; Get with an id that was never returned throws from the
		/// list indexer.
		/// </summary>
		public class ImageStore : IImageWriter, IImageStore
		{
			public int WriteImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageInfo)
			{
				_images.Add(imageInfo);
				return _images.Count - 1;
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo Get(int imageId)
			{
				return _images[imageId];
			}

			private readonly List<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo> _images = new List<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo>();
		}

		/// <summary>
		/// The constructor is private, so this is how instances are made; the serializer writes to
		/// outStream.
		/// </summary>
		public static ReportMetaCanvas Create(Stream outStream, IDelayedContentStore delayedContent, IImageWriter images, ActionCollector interactivity, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
		{
			return new InteractiveMetaCanvas(new FilteredBinaryCanvasSerializer(outStream), delayedContent, images, interactivity, fonts);
		}

		/// <summary>
		/// The measuring callback captures fonts, so SVG measurement can use the global font
		/// collection.
		/// </summary>
		private InteractiveMetaCanvas(IMetaCanvasItemWriter canvasSerializer, IDelayedContentStore delayedContent, IImageWriter images, ActionCollector interactivity, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts) : base(canvasSerializer, delayedContent, images, stream => MeasureVector(stream, fonts))
		{
			_actions = interactivity;
		}

		private static SizeF MeasureVector(Stream vectorStream, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
		{
			// Reads the header, then rewinds so the chosen measurer starts at byte zero; the
			// stream must therefore be seekable.
			var guid = GrapeCity.ActiveReports.Core.Document.Utility.ImageHelper.GetImageFormat(new BinaryReader(vectorStream)).Guid;
			vectorStream.Position = 0;
			if (guid == ImageFormat.Emf.Guid || guid == ImageFormat.Wmf.Guid)
				return MeasureEmf(vectorStream);
			if (guid == ImageFormat.Svg.Guid)
				return MeasureSvg(vectorStream, fonts);
			return SizeF.Empty;
		}

		private static SizeF MeasureSvg(Stream svgStream, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
		{
			var svg = GrapeCity.Documents.Svg.GcSvgDocument.FromStream(svgStream.MakeUndisposable());
			// Rewinds after loading so the stream can be read again by the caller.
			svgStream.Position = 0;
			var collection = (fonts as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts();
			// Only a non-empty global collection replaces the SVG's fonts and restricts lookup to
			// it.
			if (collection != null && collection.Count > 0)
			{
				svg.FontCollection = collection;
				svg.FontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope.Global;
				svg.RestrictedFontLookup = true;
			}
			return svg.Measure(PointF.Empty, 1440f).Size;
		}

		private static SizeF MeasureEmf(Stream emfStream)
		{
			if (emfStream == null)
				return SizeF.Empty;

			using (System.Drawing.Image decodedImage = System.Drawing.Image.FromStream(emfStream))
			{
				// Pixels divided by dots per inch give inches, and times 1440 give 1440ths of an
				// inch; e.g. 960 px at 96 dpi gives 10 in, or 14400.
				return new System.Drawing.SizeF(decodedImage.Width / decodedImage.HorizontalResolution * 1440, decodedImage.Height / decodedImage.VerticalResolution * 1440);
			}
		}

		/// <summary>
		/// Same device tracking as the wrapping canvas: device in effect, plus a stack of the areas
		/// that changed it.
		/// </summary>
		private TargetDeviceKind _currentDevice = TargetDeviceKind.All;
		private readonly Stack<ILayoutArea> _areas = new Stack<ILayoutArea>();

		/// <summary>
		/// Pushes only on a change of device, then leaves the return value to the base canvas.
		/// </summary>
		public override bool PreRender(ILayoutArea layoutArea)
		{
			var ownerItem = layoutArea.ContentRange?.Owner;
			if (ownerItem != null)
			{
				var expectedTarget = ownerItem.TargetDevice;
				if (_currentDevice != expectedTarget)
				{
					_areas.Push(layoutArea);
					_currentDevice = expectedTarget;
				}
			}

			return base.PreRender(layoutArea);
		}

		public override void PostRender(ILayoutArea layoutArea)
		{
			base.PostRender(layoutArea);
			// Captured before any restore, so an area that switched the device is judged by its
			// own device and not by the enclosing one.
			var renderedForViewer = (_currentDevice & TargetDeviceKind.Viewer) > 0;
			if (_areas.Count > 0 && _areas.Peek() == layoutArea)
			{
				_areas.Pop();
				var expectedTarget = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : TargetDeviceKind.All;
				// Hands the restored device to the base canvas before updating the local copy.
				SetTargetDevice(expectedTarget);
				_currentDevice = expectedTarget;
			}

			if (renderedForViewer)
			{
				var layoutAreaArea = new RectangleF(layoutArea.Left, layoutArea.Top,
					layoutArea.Width, layoutArea.Height);
				var interactivityAreas = new List<InteractiveArea>();
				if (layoutArea.InteractivityAreas != null)
				{
					interactivityAreas.AddRange(layoutArea.InteractivityAreas);
				}

				var contentRange = layoutArea.ContentRange?.Owner;
				if (!string.IsNullOrEmpty(contentRange?.ToolTip) && (contentRange.TargetDevice & TargetDeviceKind.Viewer) > 0)
				{
					// The tooltip region is the whole area, and its text is read from ReportItem
					// even though the check above uses the content range owner.
					interactivityAreas.Add(new InteractiveArea("", RegionEx.CreateRegion(layoutAreaArea), null, new Tooltip(".", layoutArea.ReportItem.ToolTip, "")));
				}

				if (interactivityAreas.Count > 0)
					_actions.AddAction(new ActionEntry(interactivityAreas, layoutAreaArea));
			}
		}

		/// <summary>
		/// Only records the action, with the same rectangle as its region and bounds; nothing is
		/// serialized here.
		/// </summary>
		void IReportDrawingCanvas.RenderAction(IAction action, RectangleF area, int pageNumber)
		{
			var ar = new InteractiveArea("", RegionEx.CreateRegion(area), action, null);
			_actions.AddAction(new ActionEntry(new[] { ar }, area));
		}

		public void RenderInteractiveArea(InteractiveArea area)
		{
			// The entry's quick-reject rectangle is the region's bounds, with no device check.
			_actions.AddAction(new ActionEntry(new[] { area }, area.Region.GetBounds()));
		}
	}
}
