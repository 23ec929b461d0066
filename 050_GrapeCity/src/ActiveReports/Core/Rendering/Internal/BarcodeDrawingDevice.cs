/*
 * Adapts a barcode encoder's drawing calls to an IDrawingCanvas, drawing in one solid colour and
 * font under the device's own transform. The constructor pushes canvas state and applies that
 * transform, and Dispose restores it, so every drawing call must happen between construction and
 * Dispose. Rectangles are only collected into one path and are filled at Dispose, while polygons,
 * ellipses and text are drawn immediately.
 */
using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Owns the brush and the pushed transform state, releasing both in Dispose.
	/// </summary>
	internal sealed class BarcodeDrawingDevice : DrawingDeviceBase, IDrawingDevice, ITextMeasurer
	{
		private readonly IDrawingCanvas _canvas;
		private readonly ITextMetricsProvider _metricsProvider;
		private readonly FontInfo _fontInfo;
		private readonly Color _color;
		private BrushEx _brush;
		private PathEx _path;
		/// <summary>
		/// Holds the canvas state pushed at construction, popped in Dispose after the rectangle
		/// path is filled.
		/// </summary>
		private TransformScope _matrix;

		public BarcodeDrawingDevice(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, FontInfo fontInfo, Color color, BarCodes.Direction direction, RectangleF bounds) : base(direction, bounds)
		{
			_canvas = canvas;
			_metricsProvider = metricsProvider;
			_fontInfo = fontInfo;
			_color = color;
			_brush = canvas.CreateSolidBrush(color);
			_matrix = new TransformScope(_canvas, Transform);
			// With winding fill, overlapping or touching bars join into one filled area instead of
			// cancelling each other out.
			_path = new PathEx { FillMode = FillModeEx.Winding };
		}

		public SizeF MeasureString(string text)
		{
			if (_fontInfo == null)
				return SizeF.Empty; // Workaround.  Report is empty or has no barcode items.  
										// They normally avoid this call, but in some circumstances it is called.

			var result = _metricsProvider.MeasureString(_fontInfo, text, new StringFormatEx
			{
				WrapMode = WrapMode.NoWrap,
				NoClip = true
			}, float.MaxValue, float.MaxValue);

			// Rounds both sizes up and adds 10% to the height, e.g. 10.2 x 12 becomes 11 x 14 (12
			// * 1.1 = 13.2, rounded up).
			return new SizeF((float)Math.Ceiling(result.Width), (float)Math.Ceiling(result.Height * 1.1f));
		}

		public void FillRectangle(RectangleF bounds)
		{
			// Only records the rectangle; nothing is painted until Dispose fills the whole path.
			_path.AddRectangle(bounds);
			_path.CloseFigure();
		}

		public void FillPolygon(PointF[] bounds)
		{
			var points = new PointF[bounds.Length];
			for (var i = 0; i < bounds.Length; i++)
			{
				var point = bounds[i];
				points[i] = new PointF(point.X, point.Y);
			}
			_canvas.FillPolygon(_brush, points);
		}

		public void DrawEllipse(PointF center, float rx, float ry, float width)
		{
			using (var pen = _canvas.CreatePen(_color, width))
				_canvas.DrawEllipse(pen, new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2));
		}

		public void DrawString(string text, RectangleF bounds)
		{
			if (string.IsNullOrEmpty(text))
				return;

			var rect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			// Don't use lines limit and ellipsis, it's affecting the performance
			var strFormat = new StringFormatEx
			{
				WrapMode = WrapMode.NoWrap,
				NoClip = true
			};
			_canvas.DrawString(text, _fontInfo, _brush, rect, strFormat);
		}

		/// <summary>
		/// The path is filled before the transform scope is popped, so collected rectangles still
		/// use the device transform; popping first would place them in the caller's coordinates.
		/// </summary>
		public override void Dispose()
		{
			_canvas.DrawAndFillPath(null, _brush, _path);
			if (_matrix != null)
			{
				_matrix.Dispose();
				_matrix = null;
			}

			if (_brush != null)
			{
				_brush.Dispose();
				_brush = null;
			}

			base.Dispose();
		}

		private sealed class TransformScope : IDisposable
		{
			private readonly IDrawingCanvas _canvas;

			public TransformScope(IDrawingCanvas canvas, Matrix3x2 transform)
			{
				_canvas = canvas;
				_canvas.PushState();
				// Puts the device transform before the existing canvas transform, so device
				// coordinates are mapped first and then the caller's transform applies.
				_canvas.Transform = transform * _canvas.Transform;
			}

			public void Dispose()
			{
				_canvas.PopState();
			}
		}
	}
}
