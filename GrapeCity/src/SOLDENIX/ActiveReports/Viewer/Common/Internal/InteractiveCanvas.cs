/*
 * Wraps another drawing canvas and forwards each drawing call to it unchanged, while recording
 * interactive areas into a shared ActionCollector. PreRender and PostRender must arrive as nested
 * pairs: they track which target device is in effect through a stack of the layout areas that
 * changed it. On PostRender, tooltips and layout interactivity are recorded only while the device
 * includes Viewer. Actions and explicit interactive areas are recorded as soon as they arrive,
 * whatever the device. The plain drawing members add nothing to the collector.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.PageReportModel;
using System.Numerics;

#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class InteractiveCanvas : IDrawingCanvas, IReportDrawingCanvas, IInteractiveAreaRenderer
	{
		/// <summary>
		/// Device in effect for the item being rendered; stays All until an owning item targets
		/// something else.
		/// </summary>
		private TargetDeviceKind _currentDevice = TargetDeviceKind.All;
		/// <summary>
		/// Layout areas that changed _currentDevice, innermost on top; each is popped when that
		/// same area finishes, which restores the enclosing device.
		/// </summary>
		private readonly Stack<ILayoutArea> _areas = new Stack<ILayoutArea>();
		/// <summary>
		/// Receives every recorded entry; the caller supplies it and decides when to reset it.
		/// </summary>
		private readonly ActionCollector _actions;
		private readonly IDrawingCanvas _drawingCanvas;

		public InteractiveCanvas(IDrawingCanvas drawingCanvas, ActionCollector interactivity)
		{
			_drawingCanvas = drawingCanvas;
			_actions = interactivity;
		}

		/// <summary>
		/// The region's bounds become the entry's quick-reject rectangle, and no device check
		/// applies.
		/// </summary>
		void IInteractiveAreaRenderer.RenderInteractiveArea(InteractiveArea area)
		{
			_actions.AddAction(new ActionEntry(new[] { area }, area.Region.GetBounds()));
		}

		/// <summary>
		/// Pushes only when the device changes, so a child with the same device as its parent adds
		/// no stack entry and its PostRender leaves the state alone. Returns true whatever the
		/// inner canvas would return.
		/// </summary>
		bool IReportDrawingCanvas.PreRender(ILayoutArea layoutArea)
		{
			// Areas with no content range owner leave the device state unchanged.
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

			(_drawingCanvas as IReportDrawingCanvas)?.PreRender(layoutArea);

			return true;
		}

		/// <summary>
		/// Forwards first, then restores the device, and only then checks for Viewer, so recording
		/// uses the device in effect after this area's own switch is undone.
		/// </summary>
		void IReportDrawingCanvas.PostRender(ILayoutArea layoutArea)
		{
			if (_drawingCanvas is IReportDrawingCanvas drawingCanvas)
				drawingCanvas.PostRender(layoutArea);

			// Reference match ensures that only the area which pushed the stack entry pops it.
			if (_areas.Count > 0 && _areas.Peek() == layoutArea)
			{
				_areas.Pop();
				// The restored device is read from the next area's ReportItem, and an empty stack
				// falls back to All.
				var expectedTarget = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : TargetDeviceKind.All;
				_currentDevice = expectedTarget;
			}

			// Any Viewer flag counts, so combined device values also record.
			if ((_currentDevice & TargetDeviceKind.Viewer) > 0)
			{
				// Serves both as the entry's bounds and as the tooltip's region.
				var layoutAreaArea = new RectangleF(layoutArea.Left, layoutArea.Top,
					layoutArea.Width, layoutArea.Height);
				var interactivityAreas = new List<InteractiveArea>();
				if (layoutArea.InteractivityAreas != null)
				{
					interactivityAreas.AddRange(layoutArea.InteractivityAreas);
				}

				var contentRange = layoutArea.ContentRange?.Owner;
				// A tooltip is added only when the owner has non-empty text and itself targets
				// Viewer; the shown text comes from layoutArea.ReportItem.ToolTip.
				if (!string.IsNullOrEmpty(contentRange?.ToolTip) && (contentRange.TargetDevice & TargetDeviceKind.Viewer) > 0)
				{
					interactivityAreas.Add(new InteractiveArea("", RegionEx.CreateRegion(layoutAreaArea), null, new Tooltip(".", layoutArea.ReportItem.ToolTip, "")));
				}

				// Areas with nothing interactive add no entry, which keeps hit tests from scanning
				// empty entries.
				if (interactivityAreas.Count > 0)
				_actions.AddAction(new ActionEntry(interactivityAreas, layoutAreaArea));
			}
		}

		/// <summary>
		/// Forwards to the inner canvas when it handles report calls, then records the action with
		/// the same rectangle as its region and bounds.
		/// </summary>
		void IReportDrawingCanvas.RenderAction(IAction action, RectangleF area, int pageNumber)
		{
			if (_drawingCanvas is IReportDrawingCanvas drawingCanvas)
				drawingCanvas.RenderAction(action, area, pageNumber);

			var ar = new InteractiveArea("", RegionEx.CreateRegion(area), action, null);
			_actions.AddAction(new ActionEntry(new[] { ar }, area));
		}

		/// <summary>
		/// The delayed-string calls are dropped when the inner canvas isn't a report canvas.
		/// </summary>
		void IReportDrawingCanvas.DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{
			(_drawingCanvas as IReportDrawingCanvas)?.DrawStringWithDelayedContent(font, brush, layoutRectangle, format, textBox);
		}

		void IReportDrawingCanvas.DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{
			(_drawingCanvas as IReportDrawingCanvas)?.DrawDelayedString(value, font, brush, layoutRectangle, format, textBox);
		}

		bool IReportDrawingCanvas.IsDrawStringWithDelayedContentSupported
		{
			// Reports false when the inner canvas can't take report calls, which steers callers
			// away from the two methods above.
			get { return (_drawingCanvas as IReportDrawingCanvas)?.IsDrawStringWithDelayedContentSupported ?? false; }
		}

		/// <summary>
		/// Everything from here on forwards straight to the inner canvas and records nothing.
		/// </summary>
		BrushEx IDrawingCanvas.CreateSolidBrush(Color color)
		{
			return _drawingCanvas.CreateSolidBrush(color);
		}

		BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2,
			BlendEx blend)
		{
			return _drawingCanvas.CreateLinearGradientBrush(point1, point2, color1, color2, blend);
		}

		BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY,
			Color centerColor, Color surroundingColor)
		{
			return _drawingCanvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
		}

		BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2,
			IEnumerable<GradientStopColor> stops)
		{
			return _drawingCanvas.CreateLinearGradientBrush(point1, point2, color1, color2, stops);
		}

		BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius,
			Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
		{
			return _drawingCanvas.CreateRadialGradientBrush(centerPoint, focusPoint, centerRadius, centerColor,
				surroundingColor, stops, brushBounds, brushTransform);
		}

		BrushEx IDrawingCanvas.CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
		{
			return _drawingCanvas.CreateHatchBrush(hatchStyle, foreColor, backColor);
		}

		PenEx IDrawingCanvas.CreatePen(Color color, float width)
		{
			return _drawingCanvas.CreatePen(color, width);
		}

		PenEx IDrawingCanvas.CreatePen(Color color)
		{
			return _drawingCanvas.CreatePen(color);
		}

		ImageEx IDrawingCanvas.CreateImage(ImageInfo image)
		{
			return _drawingCanvas.CreateImage(image);
		}

		ImageEx IDrawingCanvas.CreateImage(ImageInfo image, string cacheID)
		{
			return _drawingCanvas.CreateImage(image, cacheID);
		}

		void IDrawingCanvas.DrawImage(ImageEx image, float x, float y, float width, float height, float opacity)
		{
			_drawingCanvas.DrawImage(image, x, y, width, height, opacity);
		}

		void IDrawingCanvas.DrawLine(PenEx pen, PointF from, PointF to)
		{
			_drawingCanvas.DrawLine(pen, from, to);
		}

		void IDrawingCanvas.DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle,
			StringFormatEx format)
		{
			_drawingCanvas.DrawString(value, font, brush, layoutRectangle, format);
		}

		void IDrawingCanvas.DrawRectangle(PenEx pen, RectangleF rect)
		{
			_drawingCanvas.DrawRectangle(pen, rect);
		}

		void IDrawingCanvas.FillRectangle(BrushEx brush, RectangleF rect)
		{
			_drawingCanvas.FillRectangle(brush, rect);
		}

		void IDrawingCanvas.IntersectClip(RectangleF rect)
		{
			_drawingCanvas.IntersectClip(rect);
		}

		void IDrawingCanvas.IntersectClip(PathEx path)
		{
			_drawingCanvas.IntersectClip(path);
		}

		void IDrawingCanvas.PushState()
		{
			_drawingCanvas.PushState();
		}

		void IDrawingCanvas.PopState()
		{
			_drawingCanvas.PopState();
		}

		void IDrawingCanvas.DrawEllipse(PenEx pen, RectangleF rect)
		{
			_drawingCanvas.DrawEllipse(pen, rect);
		}

		void IDrawingCanvas.FillEllipse(BrushEx brush, RectangleF rect)
		{
			_drawingCanvas.FillEllipse(brush, rect);
		}

		void IDrawingCanvas.DrawPolygon(PenEx pen, PointF[] polygon)
		{
			_drawingCanvas.DrawPolygon(pen, polygon);
		}

		void IDrawingCanvas.FillPolygon(BrushEx brush, PointF[] polygon)
		{
			_drawingCanvas.FillPolygon(brush, polygon);
		}

		void IDrawingCanvas.DrawLines(PenEx pen, PointF[] polyLine)
		{
			_drawingCanvas.DrawLines(pen, polyLine);
		}

		void IDrawingCanvas.DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
		{
			_drawingCanvas.DrawAndFillPath(pen, brush, path);
		}

		TextRenderingHintEx IDrawingCanvas.TextRenderingHint
		{
			// Rendering state lives only in the inner canvas; this wrapper stores none of it.
			get => _drawingCanvas.TextRenderingHint;
			set => _drawingCanvas.TextRenderingHint = value;
		}

		SmoothingModeEx IDrawingCanvas.SmoothingMode
		{
			get => _drawingCanvas.SmoothingMode;
			set => _drawingCanvas.SmoothingMode = value;
		}

		Matrix3x2 IDrawingCanvas.Transform
		{
			get => _drawingCanvas.Transform;
			set => _drawingCanvas.Transform = value;
		}
	}
}
