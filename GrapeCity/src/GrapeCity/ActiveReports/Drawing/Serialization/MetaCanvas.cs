/*
 * Records drawing calls as small immutable CanvasItem records instead of rendering them, and hands
 * each record to an IMetaCanvasItemWriter the moment the call is made. Pens are cloned when a call
 * is recorded. Brushes are this canvas's own Meta brush types, whose Clone returns the same
 * instance, so they are stored as given. Images are written once through IImageWriter and are then
 * referred to by an integer id. The static Draw method replays a sequence of records onto any
 * other IDrawingCanvas, turning the stored pens, brushes and image ids back into that canvas's own
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using Drawing2d = System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    /// <summary>
    /// Tracks only the current transform, the pushed transforms, the smoothing mode and the text
    /// hint, and it tracks them only to answer getters and build relative transform records.
    /// Everything else goes straight to the writer.
    /// </summary>
    public class MetaCanvas : IDrawingCanvas
	{
		/// <summary>
		/// Records a TextRenderingHint assignment. On replay, Draw assigns the hint to the target
		/// canvas.
		/// </summary>
		public class SetTextRenderingHintCanvasItem: CanvasItem
		{
			public readonly TextRenderingHintEx Hint;

			public SetTextRenderingHintCanvasItem(TextRenderingHintEx hint)
			{
				Hint = hint;
			}
		}

		/// <summary>
		/// Records a SmoothingMode assignment. On replay, Draw assigns the mode to the target
		/// canvas.
		/// </summary>
		public class SetSmoothingModeCanvasItem : CanvasItem
		{
			public readonly SmoothingModeEx Mode;

			public SetSmoothingModeCanvasItem(SmoothingModeEx mode)
			{
				Mode = mode;
			}
		}

		/// <summary>
		/// Holds a transform relative to the one in force when it was recorded. Draw multiplies it
		/// onto the target's current Transform, so it is not an absolute matrix.
		/// </summary>
		public class SetTransformCanvasItem : CanvasItem
		{
			public readonly Matrix3x2 Matrix;

			public SetTransformCanvasItem(Matrix3x2 matrix)
			{
				Matrix = matrix;
			}
		}

		/// <summary>
		/// Outline of a polygon, holding a pen clone made when DrawPolygon was recorded.
		/// </summary>
		public class DrawPolygonCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly PointF[] Points;

			public DrawPolygonCanvasItem(MetaPen pen, PointF[] points)
			{
				Pen = pen;
				Points = points;
			}
		}

		/// <summary>
		/// Polygon fill with the brush as passed to FillPolygon. The points array is stored by
		/// reference.
		/// </summary>
		public class FillPolygonCanvasItem : CanvasItem
		{
			public readonly BrushEx Brush;
			public readonly PointF[] Points;

			public FillPolygonCanvasItem(BrushEx brush, PointF[] points)
			{
				Brush = brush;
				Points = points;
			}
		}

		/// <summary>
		/// Open polyline drawn with a pen clone taken at record time.
		/// </summary>
		public class DrawLinesCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly PointF[] PolyLine;

			public DrawLinesCanvasItem(MetaPen pen, PointF[] polyLine)
			{
				Pen = pen;
				PolyLine = polyLine;
			}
		}

		/// <summary>
		/// Path that is stroked and filled in one call. Pen or brush may be null, and the path is a
		/// clone made at record time.
		/// </summary>
		public class DrawAndFillPathCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly BrushEx Brush;
			public readonly PathEx Path;

			public DrawAndFillPathCanvasItem(MetaPen pen, BrushEx brush, PathEx path)
			{
				Pen = pen;
				Brush = brush;
				Path = path;
			}
		}

		public class DrawEllipseCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly RectangleF Rect;

			public DrawEllipseCanvasItem(MetaPen pen, RectangleF rect)
			{
				Pen = pen;
				Rect = rect;
			}
		}

		/// <summary>
		/// Narrows the clip region to a rectangle on replay.
		/// </summary>
		public class IntersectClipRectCanvasItem : CanvasItem
		{
			public readonly RectangleF Rect;

			public IntersectClipRectCanvasItem(RectangleF rect)
			{
				Rect = rect;
			}
		}

		/// <summary>
		/// Narrows the clip region to a path on replay. The path is stored as passed, not cloned.
		/// </summary>
		public class IntersectClipPathCanvasItem : CanvasItem
		{
			public readonly PathEx Path;

			public IntersectClipPathCanvasItem(PathEx path)
			{
				Path = path;
			}
		}

		/// <summary>
		/// Text drawing record. The brush parameter is named clone but is stored exactly as the
		/// caller passed it.
		/// </summary>
		public class DrawStringCanvasItem : CanvasItem
		{
			public readonly FontInfo Font;
			public readonly BrushEx Brush;
			public readonly RectangleF Rectangle;
			public readonly StringFormatEx Format;
			public readonly string Value;

			public DrawStringCanvasItem(string value, FontInfo font, BrushEx clone, RectangleF layoutRectangle, StringFormatEx format)
			{
				Font = font;
				Brush = clone;
				Rectangle = layoutRectangle;
				Format = format;
				Value = value;
			}
		}

		/// <summary>
		/// Line segment record. Its fields are mutable, unlike most other records here.
		/// </summary>
		public class DrawLineCanvasItem : CanvasItem
		{
			public MetaPen Pen;
			public System.Drawing.PointF From;
			public System.Drawing.PointF To;

			public DrawLineCanvasItem(MetaPen clone, PointF from, PointF to)
			{
				Pen = clone;
				From = from;
				To = to;
			}
		}

		public class DrawRectangleCanvasItem : CanvasItem
		{
			public MetaPen Pen;
			public RectangleF Rect;

			public DrawRectangleCanvasItem(MetaPen pen, RectangleF rect)
			{
				Pen = pen;
				Rect = rect;
			}
		}

		public class FillRectangleCanvasItem : CanvasItem
		{
			public BrushEx Brush;
			public RectangleF Rect;

			public FillRectangleCanvasItem(BrushEx brush, RectangleF rect)
			{
				Brush = brush;
				Rect = rect;
			}
		}

		public class FillEllipseCanvasItem : CanvasItem
		{
			public BrushEx Brush;
			public RectangleF Rect;

			public FillEllipseCanvasItem(BrushEx brush, RectangleF rect)
			{
				Brush = brush;
				Rect = rect;
			}
		}

       /// <summary>
       /// Marker with no data. On replay it calls PushState on the target canvas.
       /// </summary>
       public class PushStateCanvasItem : CanvasItem
		{
			public PushStateCanvasItem()
			{
			}
		}

		/// <summary>
		/// Marker with no data. On replay it calls PopState on the target canvas.
		/// </summary>
		public class PopStateCanvasItem : CanvasItem
		{
			public PopStateCanvasItem()
			{
			}
		}

		/// <summary>
		/// Refers to an image by the id that IImageWriter returned. Replay resolves the id through
		/// IImageStore. A non-null CacheId selects the cache-aware CreateImage overload.
		/// </summary>
		public class DrawImageCanvasItem : CanvasItem
		{
			public readonly int ImageInfoId;
			public readonly RectangleF RectangleF;
			public readonly float Opacity;
			public readonly string CacheId;

			public DrawImageCanvasItem(int imageInfoId, RectangleF rectangleF, float opacity, string cacheId)
			{
				ImageInfoId = imageInfoId;
				RectangleF = rectangleF;
				Opacity = opacity;
				CacheId = cacheId;
			}
		}

		/// <summary>
		/// Common base for every record, used only as a type for pattern matching in Draw and
		/// DrawCanvasItem.
		/// </summary>
		public class CanvasItem
		{
		}

		/// <summary>
		/// Image handle returned by CreateImage. It carries the writer id and cache id, and it
		/// measures its size lazily from the source stream on first use.
		/// </summary>
		private class Image : ImageEx
		{
			public readonly int ImageInfoId;
			public readonly string CacheId;
			private readonly Lazy<System.Drawing.SizeF> _size;

			public Image(int imageInfoId, string cacheId, Stream stream, Func<Stream, SizeF> measurer, bool needMeasure)
			{
				ImageInfoId = imageInfoId;
				CacheId = cacheId;
				// Vector formats are measured with the supplied measurer, and a null measurer
				// gives SizeF.Empty. Other formats try ImageHelper first and fall back to
				// System.Drawing on NotSupportedException. In the fallback, size is in units of
				// 1440 per inch: a 300 px wide image at 96 dpi gives 300 / 96 * 1440 = 4500.
				_size = new Lazy<SizeF>(() =>
				{
					if (needMeasure)
					{
						return measurer?.Invoke(stream) ?? SizeF.Empty;
					}
					try
					{
						return ImageHelper.GetDimensions(stream);
					}
					catch (NotSupportedException)
					{
						stream.Position = 0;
						using var img = System.Drawing.Image.FromStream(stream);
						return new SizeF(
							img.Width / img.HorizontalResolution * 1440,
							img.Height / img.VerticalResolution * 1440);
					}
					finally
					{
						// Rewinds the stream after the raster measuring path so later readers
						// start at the beginning. The vector branch returns before the try, so it
						// does not reach this line.
						stream.Position = 0;
					}
				});
			}

			/// <summary>
			/// Images are referred to by id rather than copied, so cloning is refused.
			/// </summary>
			public override object Clone()
			{
				throw new NotSupportedException();
			}

			public override SizeF Size => _size.Value;
		}

		/// <summary>
		/// Immutable solid brush. Equality and hash depend only on Color, so two brushes of the
		/// same color compare equal.
		/// </summary>
		public class MetaSolidBrush : BrushEx
		{
			public MetaSolidBrush(Color color)
			{
				Color = color;
			}

			public override object Clone()
			{
				return this;
			}


			public Color Color { get; }

			public override int GetHashCode()
			{
				return Color.ToArgb();
			}

			public override bool Equals(object obj)
			{
				if (!(obj is MetaSolidBrush brush))
					return false;
				return Color == brush.Color;
			}
		}

		/// <summary>
		/// Records linear gradient data for replay. IsVersion2 decides whether replay uses the
		/// stops overload or the blend overload of CreateLinearGradientBrush.
		/// </summary>
		public class MetaLinearGradientBrush : BrushEx
		{
			public readonly PointF Point1;
			public readonly PointF Point2;
			public readonly Color Color1;
			public readonly Color Color2;
			public readonly BlendEx Blend;
			public readonly IEnumerable<GradientStopColor> Stops;
			public readonly bool IsVersion2;

			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2,
				BlendEx blend)
			{
				Point2 = point2;
				Point1 = point1;
				Color1 = color1;
				Color2 = color2;
				Blend = blend;
			}

			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2,
				IEnumerable<GradientStopColor> stops)
			{
				Point2 = point2;
				Point1 = point1;
				Color1 = color1;
				Color2 = color2;
				Stops = stops;
				IsVersion2 = true;
			}

			/// <summary>
			/// IsVersion2 is true only when stops are non-null. With null stops, replay takes the
			/// blend path, using whatever Blend holds (possibly null).
			/// </summary>
			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2,
				BlendEx blend, IEnumerable<GradientStopColor> stops)
			{
				Point2 = point2;
				Point1 = point1;
				Color1 = color1;
				Color2 = color2;
				Blend = blend;
				Stops = stops;
				IsVersion2 = stops != null;
			}

			public override object Clone()
			{
				return this;
			}
		}

		/// <summary>
		/// Records radial gradient data. The simple constructor leaves FocusPoint, Stops,
		/// BrushBounds and BrushTransform at their defaults and IsVersion2 false, so replay uses
		/// the five-argument overload.
		/// </summary>
		public class MetaRadialGradientBrush : BrushEx
		{
			public readonly PointF CenterPoint;
			public readonly PointF FocusPoint;
			public readonly float RadiusX;
			public readonly float RadiusY;
			public readonly Color CenterColor;
			public readonly Color SurroundingColor;

			public readonly IEnumerable<GradientStopColor> Stops;
			public readonly RectangleF? BrushBounds;
			public readonly Matrix3x2? BrushTransform;

			public readonly bool IsVersion2;

			public MetaRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor,
				Color surroundingColor)
			{
				CenterPoint = centerPoint;
				RadiusX = radiusX;
				RadiusY = radiusY;
				CenterColor = centerColor;
				SurroundingColor = surroundingColor;
			}

			/// <summary>
			/// centerRadius packs the X and Y radii into one point. They are split into RadiusX and
			/// RadiusY here and rebuilt into a PointF in ConvertRadialGradientBrush.
			/// </summary>
			public MetaRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius,
				Color centerColor,
				Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds,
				Matrix3x2? brushTransform)
			{
				CenterPoint = centerPoint;
				FocusPoint = focusPoint;
				RadiusX = centerRadius.X;
				RadiusY = centerRadius.Y;
				CenterColor = centerColor;
				SurroundingColor = surroundingColor;
				Stops = stops;
				BrushBounds = brushBounds;
				BrushTransform = brushTransform;
				IsVersion2 = true;
			}

			public override object Clone()
			{
				return this;
			}
		}

		/// <summary>
		/// Hatch brush record. It is immutable, so Clone returns itself.
		/// </summary>
		public class MetaHatchBrush : BrushEx
		{
			public readonly HatchStyleEx HatchStyle;
			public readonly Color ForeColor;
			public readonly Color BackColor;

			public MetaHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
			{
				HatchStyle = hatchStyle;
				ForeColor = foreColor;
				BackColor = backColor;
			}

			public override object Clone()
			{
				return this;
			}
		}

		/// <summary>
		/// Mutable pen used for recording. Its width of -1 (set by CreatePen(Color)) means no
		/// explicit width, which ConvertPen turns back into the target's CreatePen(Color) overload.
		/// </summary>
		public class MetaPen : PenEx
		{
			public MetaPen(Color color, float width)
			{
				Color = color;
				Width = width;
			}

			/// <summary>
			/// Copies every style property and a fresh copy of DashPattern. A record then keeps the
			/// pen's state at call time even if the caller changes its pen or dash array later.
			/// </summary>
			public override object Clone()
			{
				var pen = new MetaPen(Color, Width)
				{
					DashStyle = DashStyle, DashPattern = DashPattern?.ToArray(), Alignment = Alignment,
					StartCap = StartCap, EndCap = EndCap, DashCap = DashCap, LineJoin = LineJoin
				};
				return pen;
			}

			public override Color Color { get; set; }
			public override float Width { get; set; }
			public override PenStyleEx DashStyle { get; set; }
			public override float[] DashPattern { get; set; }
			public override PenAlignment Alignment { get; set; }
			public override LineCap StartCap { get; set; }
			public override LineCap EndCap { get; set; }
			public override DashCap DashCap { get; set; }
			public override LineJoin LineJoin { get; set; }

			/// <summary>
			/// Hashes a subset of the fields Equals compares, so equal pens always share a hash.
			/// Width is truncated first: widths 1.2 and 1.9 both hash as 1.
			/// </summary>
			public override int GetHashCode()
			{
				return Color.ToArgb() ^
				       (int)Width ^
				       (int)DashStyle;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is MetaPen p))
					return false;
				// DashPattern matches when both are the same reference (including both null) or
				// when both are non-null with equal elements. A null pattern never equals an empty
				// array.
				return Color == p.Color &&
				       Width == p.Width &&
				       DashCap == p.DashCap &&
				       DashStyle == p.DashStyle &&
				       StartCap == p.StartCap &&
				       EndCap == p.EndCap &&
				       LineJoin == p.LineJoin &&
				       Alignment == p.Alignment &&
				       (DashPattern == p.DashPattern ||
				        (DashPattern != null && p.DashPattern != null && DashPattern.SequenceEqual(p.DashPattern)));
			}
		}

		private readonly IMetaCanvasItemWriter _serializer;
		private readonly IImageWriter _images;
		private readonly Func<Stream, SizeF> _svgMeasurer;
		private SmoothingModeEx _smoothingMode;
		private TextRenderingHintEx _textRenderingHint;
		/// <summary>
		/// Holds the transform saved by each PushState so PopState can restore it. The stack
		/// mirrors the Push/Pop records written to the serializer.
		/// </summary>
		private readonly Stack<Matrix3x2> _transformStack = new Stack<Matrix3x2>();
		private Matrix3x2 _transform = Matrix3x2.Identity;

		/// <summary>
		/// Builds a canvas that writes records in binary form to the given stream.
		/// </summary>
		internal static MetaCanvas Create(Stream stream, IImageWriter images,
			Func<Stream, SizeF> svgMeasurer)
		{
			return new MetaCanvas(new BinaryCanvasSerializer(stream), images, svgMeasurer);
		}

		protected MetaCanvas(IMetaCanvasItemWriter metaCanvasSerializer, IImageWriter images,
			Func<Stream, SizeF> svgMeasurer)
		{
			_serializer = metaCanvasSerializer;
			_images = images;
			_svgMeasurer = svgMeasurer;
		}

		/// <summary>
		/// Every recording method goes through here. Items are written immediately in call order,
		/// and that order is the replay order.
		/// </summary>
		protected void AddItem(CanvasItem item)
		{
			_serializer.WriteItem(item);
		}
		public BrushEx CreateSolidBrush(Color color)
		{
			return new MetaSolidBrush(color);
		}

		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2,
			BlendEx blend = null)
		{
			return new MetaLinearGradientBrush(point1, point2, in color1, in color2, blend);
		}

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY,
			Color centerColor,
			Color surroundingColor)
		{
			return new MetaRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor,
				surroundingColor);
		}

		public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
		{
			return new MetaHatchBrush(hatchStyle, foreColor, backColor);
		}

		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2,
			IEnumerable<GradientStopColor> stops)
		{
			return new MetaLinearGradientBrush(point1, point2, in color1, in color2, stops);
		}

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius,
			Color centerColor,
			Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds,
			Matrix3x2? brushTransform)
		{
			return new MetaRadialGradientBrush(centerPoint, focusPoint, centerRadius,
				centerColor,
				surroundingColor, stops, brushBounds, brushTransform);
		}

		public PenEx CreatePen(Color color, float width)
		{
			return new MetaPen(color, width);
		}

		/// <summary>
		/// The width of -1 marks the pen as having no explicit width.
		/// </summary>
		public PenEx CreatePen(Color color)
		{
			return new MetaPen(color, -1);
		}

		/// <summary>
		/// Writes the image data now and keeps only the returned id. The image counts as vector,
		/// and is measured with the svg measurer, when its MIME type is one of the SVG, EMF or WMF
		/// types.
		/// </summary>
		public ImageEx CreateImage(ImageInfo image)
		{
			return new Image(_images.WriteImage(image), null, image.Stream, _svgMeasurer,
				IsVectorFormat(image));
		}

		public ImageEx CreateImage(ImageInfo image, string cacheId)
		{
			return new Image(_images.WriteImage(image), cacheId, image.Stream, _svgMeasurer,
				IsVectorFormat(image));
		}

		/// <summary>
		/// Compares MIME strings exactly, so a value that differs only in letter case is treated as
		/// non-vector. A null image is treated as non-vector.
		/// </summary>
		private bool IsVectorFormat(ImageInfo img)
		{
			if(img == null)
				return false;

			if (img.MimeType == "image/svg+xml" 	||
				img.MimeType == "image/emf" 		||
				img.MimeType == "image/x-emf" 		||
				img.MimeType == "image/wmf" 		||
				img.MimeType == "image/x-wmf")
				return true;

			return false;
		}

		/// <summary>
		/// Accepts only images created by a MetaCanvas CreateImage. Any other ImageEx makes the
		/// cast throw InvalidCastException.
		/// </summary>
		public void DrawImage(ImageEx image, float x, float y, float width,
			float height, float opacity = 100f)
		{
			var meta = (Image) image;
			AddItem(new DrawImageCanvasItem(meta.ImageInfoId, new RectangleF(x, y, width, height), opacity, meta.CacheId));
		}

		public void DrawLine(PenEx pen, PointF from, PointF to)
		{
			// Clones the pen so the record keeps the pen's state at this moment. The pen must be a
			// MetaPen, or the cast fails.
			AddItem(new DrawLineCanvasItem((MetaPen) pen.Clone(), from, to));
		}


		public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle,
			StringFormatEx format)
		{
			AddItem(new DrawStringCanvasItem(value, font, brush, layoutRectangle, format));
		}


		public void DrawRectangle(PenEx pen, RectangleF rect)
		{
			AddItem(new DrawRectangleCanvasItem((MetaPen) pen.Clone(), rect));
		}


		public void FillRectangle(BrushEx brush, RectangleF rect)
		{
			AddItem(new FillRectangleCanvasItem(brush, rect));
		}


		public void IntersectClip(RectangleF rect)
		{
			AddItem(new IntersectClipRectCanvasItem(rect));
		}


		public void IntersectClip(PathEx path)
		{
			AddItem(new IntersectClipPathCanvasItem(path));
		}


		/// <summary>
		/// Saves the current transform before recording, so the Transform setter keeps computing
		/// deltas against the right base after a later PopState.
		/// </summary>
		public void PushState()
		{
			_transformStack.Push(_transform);
			AddItem(new PushStateCanvasItem());
		}


		/// <summary>
		/// An unmatched PopState leaves the transform unchanged but still writes a Pop record, and
		/// on replay the target canvas then receives that PopState.
		/// </summary>
		public void PopState()
		{
			if (_transformStack.Count > 0)
			{
				_transform = _transformStack.Pop();
			}
			AddItem(new PopStateCanvasItem());
		}


		public void DrawEllipse(PenEx pen, RectangleF rect)
		{
			AddItem(new DrawEllipseCanvasItem((MetaPen) pen.Clone(), rect));
		}


		public void FillEllipse(BrushEx brush, RectangleF rect)
		{
			AddItem(new FillEllipseCanvasItem(brush, rect));
		}


		public void DrawPolygon(PenEx pen, PointF[] polygon)
		{
			AddItem(new DrawPolygonCanvasItem((MetaPen) pen.Clone(), polygon));
		}


		public void FillPolygon(BrushEx brush, PointF[] polygon)
		{
			AddItem(new FillPolygonCanvasItem(brush, polygon));
		}


		public void DrawLines(PenEx pen, PointF[] polyLine)
		{
			AddItem(new DrawLinesCanvasItem((MetaPen) pen.Clone(), polyLine));
		}


		public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
		{
			// The pen may be null here. The path must not be null, because it is cloned without a
			// null check.
			AddItem(new DrawAndFillPathCanvasItem((MetaPen) pen?.Clone(), brush, path.Clone()));
		}

		public TextRenderingHintEx TextRenderingHint
		{
			get => _textRenderingHint;
			// Each assignment writes a record, even when the value does not change. The getter
			// returns the last value set and does not touch the writer.
			set
			{
				AddItem(new SetTextRenderingHintCanvasItem(value));
				_textRenderingHint = value;
			}
		}

		public SmoothingModeEx SmoothingMode
		{
			get => _smoothingMode;
			set
			{
				AddItem(new SetSmoothingModeCanvasItem(value));
				_smoothingMode = value;
			}
		}

		public Matrix3x2 Transform
		{
			get => _transform;
			// Records a matrix relative to the previous transform. It combines the new value, the
			// inverse of the previous transform shifted by the translation difference, and that
			// difference as a translation. _transform is updated after recording, so the delta is
			// always taken from the value that was in force.
			set
			{
				var transformDelta = value.Translation - _transform.Translation;
				AddItem(new SetTransformCanvasItem(value 
					* MatrixEx.Invert(MatrixEx.Translate(_transform, transformDelta.X, transformDelta.Y, MatrixOrderEx.Prepend))
					* Matrix3x2.CreateTranslation(transformDelta)));
				_transform = value;
			}
		}

		/// <summary>
		/// Disposes the writer when it supports IDisposable. The image writer is not disposed here.
		/// </summary>
		public void Dispose()
		{
			(_serializer as IDisposable)?.Dispose();
		}

		/// <summary>
		/// Replays records in order onto canvas. When beforeItemDraw returns false, that item is
		/// skipped; when the callback is null, every item is replayed. Drawing records are handled
		/// by DrawCanvasItem, and state records by the switch below, because DrawCanvasItem has no
		/// case for them.
		/// </summary>
		public static void Draw(IDrawingCanvas canvas, IEnumerable<CanvasItem> items, IImageStore images,
			Func<CanvasItem, bool> beforeItemDraw = null)
		{
			foreach (var ci in items)
			{
				if (beforeItemDraw?.Invoke(ci) == false)
					continue;
				DrawCanvasItem(canvas, images, ci);
				switch (ci)
				{
					case PopStateCanvasItem _:
						canvas.PopState();
						break;
					case PushStateCanvasItem _:
						canvas.PushState();
						break;
					case SetTransformCanvasItem setTransform:
						// The recorded matrix is relative, so it is multiplied onto whatever
						// transform the target currently has. This lets a whole recording be
						// placed under an outer transform.
						canvas.Transform = setTransform.Matrix * canvas.Transform;
						break;
					case IntersectClipPathCanvasItem intersectClipPath:
						canvas.IntersectClip(intersectClipPath.Path);
						break;
					case IntersectClipRectCanvasItem intersectClipRectangle:
						canvas.IntersectClip(intersectClipRectangle.Rect);
						break;
					case SetSmoothingModeCanvasItem setSmoothingMode:
						canvas.SmoothingMode = setSmoothingMode.Mode;
						break;
					case SetTextRenderingHintCanvasItem setTextRenderingHint:
						canvas.TextRenderingHint = setTextRenderingHint.Hint;
						break;
				}
			}
		}

		/// <summary>
		/// Rebuilds pens and brushes through the target canvas's own factory methods and disposes
		/// them after each call. Items with no case here, such as state records, fall through and
		/// nothing is drawn.
		/// </summary>
		protected static void DrawCanvasItem(IDrawingCanvas canvas, IImageStore images, CanvasItem item)
		{
			switch (item)
			{
               case DrawLineCanvasItem line:
					using (var pen = ConvertPen(canvas, line.Pen))
					{
						canvas.DrawLine(pen, line.From, line.To);
					}

					break;
				case DrawRectangleCanvasItem rect:
					using (var pen = ConvertPen(canvas, rect.Pen))
					{
						canvas.DrawRectangle(pen, rect.Rect);
					}

					break;
				case DrawStringCanvasItem str:
					using (var brush = ConvertBrush(canvas, str.Brush))
					{
						canvas.DrawString(str.Value, str.Font, brush, str.Rectangle, str.Format);
					}

					break;
				case FillRectangleCanvasItem fillRect:
					using (var brush = ConvertBrush(canvas, fillRect.Brush))
					{
						canvas.FillRectangle(brush, fillRect.Rect);
					}

					break;
				case DrawEllipseCanvasItem ellipse:
					using (var pen = ConvertPen(canvas, ellipse.Pen))
					{
						canvas.DrawEllipse(pen, ellipse.Rect);
					}

					break;
                case FillEllipseCanvasItem fillEllipse:
					using (var brush = ConvertBrush(canvas, fillEllipse.Brush))
					{
						canvas.FillEllipse(brush, fillEllipse.Rect);
					}

					break;
				case DrawAndFillPathCanvasItem path:
					using (var brush = ConvertBrush(canvas, path.Brush))
					using (var pen = ConvertPen(canvas, path.Pen))
					{
						canvas.DrawAndFillPath(pen, brush, path.Path);
						// Returning here has the same effect as break, because nothing follows the
						// switch.
						return;
					}
				case DrawLinesCanvasItem polyLine:
					using (var pen = ConvertPen(canvas, polyLine.Pen))
					{
						canvas.DrawLines(pen, polyLine.PolyLine);
					}

					break;
				case DrawPolygonCanvasItem polygon:
					using (var pen = ConvertPen(canvas, polygon.Pen))
					{
						canvas.DrawPolygon(pen, polygon.Points);
					}

					break;
				case FillPolygonCanvasItem fillPolygon:
					using (var brush = ConvertBrush(canvas, fillPolygon.Brush))
					{
						canvas.FillPolygon(brush, fillPolygon.Points);
					}

					break;
				case DrawImageCanvasItem image:
					// Looks up the image data by the id stored at record time. The id must be
					// known to the store.
					var imageInfo = images.Get(image.ImageInfoId);
				try
				{
					using var img = image.CacheId == null
						? canvas.CreateImage(imageInfo)
						: canvas.CreateImage(imageInfo, image.CacheId);
					{
						canvas.DrawImage(img, image.RectangleF.X, image.RectangleF.Y,
							image.RectangleF.Width, image.RectangleF.Height, image.Opacity);
						break;
					}
				}
				finally
				{
					// Rewinds the shared image stream even if drawing throws, so the same stored
					// image can be drawn again by later records or replays.
					imageInfo.Stream.Position = 0;
				}
			}
		}

		/// <summary>
		/// Builds a target-canvas pen from a stored pen. A negative width selects the width-less
		/// CreatePen overload, so a recorded width of -1 survives the round trip. The dash pattern
		/// is copied only when it has elements, which leaves the target's default in place for null
		/// or empty patterns.
		/// </summary>
		private static PenEx ConvertPen(IDrawingCanvas canvas, PenEx pen)
		{
			if (pen == null)
				return null;
			var p = pen.Width >= 0 ? canvas.CreatePen(pen.Color, pen.Width) : canvas.CreatePen(pen.Color);
			p.Alignment = pen.Alignment;
			p.DashCap = pen.DashCap;
			if (pen.DashPattern?.Length > 0)
				p.DashPattern = pen.DashPattern;
			p.DashStyle = pen.DashStyle;
			p.EndCap = pen.EndCap;
			p.LineJoin = pen.LineJoin;
			p.StartCap = pen.StartCap;
			return p;
		}

		/// <summary>
		/// Maps each Meta brush type to the matching factory call on the target canvas. A null
		/// brush gives null. Any other brush type, such as a brush created by a different canvas,
		/// throws InvalidOperationException.
		/// </summary>
		public static BrushEx ConvertBrush(IDrawingCanvas canvas, BrushEx brush)
		{
			if (brush == null)
				return null;
			switch (brush)
			{
				case MetaSolidBrush solidBrush:
					return canvas.CreateSolidBrush(solidBrush.Color);
				case MetaLinearGradientBrush linearBrush:
					return ConvertLinearGradientBrush(canvas, linearBrush);
				case MetaRadialGradientBrush radialBrush:
					return ConvertRadialGradientBrush(canvas, radialBrush);
				case MetaHatchBrush hatchBrush:
					return canvas.CreateHatchBrush(hatchBrush.HatchStyle, hatchBrush.ForeColor, hatchBrush.BackColor);
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Version 2 brushes replay with their gradient stops. Others replay with their blend,
		/// which may be null.
		/// </summary>
		private static BrushEx ConvertLinearGradientBrush(IDrawingCanvas canvas, MetaLinearGradientBrush brush)
		{

			return brush.IsVersion2 ? canvas.CreateLinearGradientBrush(brush.Point1,
				brush.Point2,
				brush.Color1,
				brush.Color2,
				brush.Stops) : canvas.CreateLinearGradientBrush(brush.Point1, brush.Point2, brush.Color1, brush.Color2,
				brush.Blend);
		}

		/// <summary>
		/// Version 2 brushes pass focus, stops, bounds and transform, with the radii rebuilt as a
		/// PointF. Others use only center, radii and the two colors.
		/// </summary>
		private static BrushEx ConvertRadialGradientBrush(IDrawingCanvas canvas, MetaRadialGradientBrush brush)
		{
			return brush.IsVersion2 ? canvas.CreateRadialGradientBrush(brush.CenterPoint, brush.FocusPoint,
				new PointF(brush.RadiusX, brush.RadiusY),
				brush.CenterColor, brush.SurroundingColor, brush.Stops, brush.BrushBounds, brush.BrushTransform) : 
				canvas.CreateRadialGradientBrush(brush.CenterPoint, brush.RadiusX, brush.RadiusY, brush.CenterColor,
				brush.SurroundingColor);
		}
	}
}
