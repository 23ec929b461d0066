/*
 * MetaCanvas records drawing calls instead of drawing them. Each call becomes a CanvasItem object
 * that is passed to an item writer, and brushes and pens come back as small Meta* holders of their
 * settings. Images are handed to an image writer when they are created, and draw items refer to
 * them by the integer id that writer returns. The static Draw replays a sequence of items onto a
 * real IDrawingCanvas: DrawCanvasItem turns stored pens and brushes into the target canvas's own
 * and issues the draw calls, while Draw itself handles the state, transform, clip and smoothing
 * items. The recorder keeps its own transform and push stack so that the Transform getter stays
 * consistent while recording.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{

	///<summary>
	///Класс, сериализующий каждый вызов методов IDrawingCanvas в формат описанный классами CanvasItem (класс с зарезервированным типом метода IDrawingCanvas)
	///</summary>
	public class MetaCanvas : IDrawingCanvas, IDisposable
	{
		//можно было бы сделать массив функций и использовать порядковый номер как тип вызова
		//но
		// 1. функции возвращающие значения включаются или выключаются, с этим надо бы что-то сделать
		// 2. это усложняет пересериализацию тк метод уже должен принимать int вместо наследника CanvasItem, соотвествественно получаем и разные методы и разный порядок параметров, но самое страшное - другой тип параметров IEntity[] вместо CanvasItem[]
		// ну и мне как-то кажется что и перфоманс от этого мало вырастет, так как единственный дополнительный момент - приведение к нужному типу
		// а так как деструкция уже есть, то по сути мы теряем всего лишь создание объекта, который сразу же должен полностью использоватся, т.е. поместится в кеш, а значит будет размещен на heap (который гораздо эффективнее чем GC) или вообще разместится на stack
		//ну а дополнительная фильтрация делается одним if

		#region private
		private readonly IMetaCanvasItemWriter _serializer;
		/// <summary>
		/// Receives each image once, at CreateImage time, and returns the integer id that
		/// DrawImageCanvasItem later stores.
		/// </summary>
		private readonly IImageWriter _images;
		/// <summary>
		/// Passed to every Image this canvas creates and used to size SVG images in place of the
		/// raster size reader.
		/// </summary>
		private readonly Func<Stream, SizeF> _svgMeasurer;

		/// <summary>
		/// These hold the last values set, so the getters answer without consulting the serializer.
		/// </summary>
		private SmoothingModeEx _smoothingMode;
		private TextRenderingHintEx _textRenderingHint;
		#endregion
		/// <summary>
		/// The factory used by the rest of the program: items are written through a
		/// BinaryCanvasSerializer over outStream.
		/// </summary>
		internal static MetaCanvas Create(Stream outStream, IImageWriter imageWriter, Func<Stream, SizeF> svgMeasurer) => new MetaCanvas(new BinaryCanvasSerializer(outStream), imageWriter, svgMeasurer);

		#region protected
		///<summary>
		///Другой MetaCanvas для его сериализатора
		///</summary>
		protected MetaCanvas(IMetaCanvasItemWriter metaCanvasSerializer, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
		{
			// No argument is checked, so a null serializer only fails at the first AddItem.
			this._serializer = metaCanvasSerializer;
			this._images = images;
			this._svgMeasurer = svgMeasurer;
		}

		///<summary>
		///Для родителя, сериализовать новый элемент
		///</summary>
		protected void AddItem(CanvasItem item) => this._serializer.WriteItem(item);
		#endregion

		#region Implementation
		/// <summary>
		/// Every Meta brush returns itself from Clone, so recorded items may share one brush
		/// object.
		/// </summary>
		public BrushEx CreateSolidBrush(Color color) => new MetaSolidBrush(color);

		/// <summary>
		/// The blend overload leaves IsVersion2 false, and replay then calls the blend overload on
		/// the target.
		/// </summary>
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null) => new MetaLinearGradientBrush(point1, point2, color1, color2, blend);

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor) => new MetaRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);

		public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor) => new MetaHatchBrush(hatchStyle, foreColor, backColor);

		// V2
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2,
			IEnumerable<GradientStopColor> stops)
		{
			// This constructor sets IsVersion2, which makes ConvertLinearGradientBrush replay with
			// the stops overload instead of the blend.
			return new MetaLinearGradientBrush(point1, point2, color1, color2, stops);
		}


		public PenEx CreatePen(Color color, float width) => new MetaPen(color, width);

		/// <summary>
		/// Width -1 marks "no width given"; ConvertPen checks Width &gt;= 0 and replays
		/// CreatePen(Color.Red) as CreatePen(Color.Red) rather than with a width.
		/// </summary>
		public PenEx CreatePen(Color color) => new MetaPen(color, -1);


		/// <summary>
		/// The image is written as soon as it is created, even if it is never drawn; the Image
		/// keeps the id plus the stream so its size can be measured later on demand.
		/// </summary>
		public ImageEx CreateImage(ImageInfo image) => new Image(this._images.WriteImage(image), null, image.Stream, this._svgMeasurer, this.IsVectorFormat(image));

		public ImageEx CreateImage(ImageInfo image, string cacheId) => new Image(this._images.WriteImage(image), cacheId, image.Stream, this._svgMeasurer, this.IsVectorFormat(image));

		/// <summary>
		/// A null image counts as not vector; only the exact MIME string image/svg+xml selects the
		/// SVG measurer.
		/// </summary>
		private bool IsVectorFormat(ImageInfo image)
		{
			if (image == null)
				return false;
			// Svg images sizes are read correctly with PDF.js and Svg.js libraries.
			// Image measurer tries to read raster graphics and returns the wrong size as a result.
			// We need to use svg image measurer.
			return image.MimeType == "image/svg+xml";
		}

		public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
		{
			// The cast accepts only images made by a MetaCanvas; any other ImageEx throws
			// InvalidCastException here.
			var img = (Image)image;
			this.AddItem(new DrawImageCanvasItem(img.ImageInfoId, new RectangleF(x, y, width, height), opacity, img.CacheId));
		}

		/// <summary>
		/// The pen is cloned because MetaPen is mutable; otherwise later changes to the caller's
		/// pen would alter items not yet written. The cast requires that Clone return a MetaPen.
		/// </summary>
		public void DrawLine(PenEx pen, PointF from, PointF to) => this.AddItem(new DrawLineCanvasItem((MetaPen)pen.Clone(), from, to));

		/// <summary>
		/// The brush is stored as given; on replay ConvertBrush accepts only the four Meta brush
		/// types and throws InvalidOperationException for anything else.
		/// </summary>
		public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format) => this.AddItem(new DrawStringCanvasItem(value, font, brush, layoutRectangle, format));

		public void DrawRectangle(PenEx pen, RectangleF rect) => this.AddItem(new DrawRectangleCanvasItem((MetaPen)pen.Clone(), rect));

		public void FillRectangle(BrushEx brush, RectangleF rect) => this.AddItem(new FillRectangleCanvasItem(brush, rect));


		/// <summary>
		/// Clips are only recorded; the recorder keeps no clip state of its own.
		/// </summary>
		public void IntersectClip(RectangleF rect) => this.AddItem(new IntersectClipRectCanvasItem(rect));

		public void IntersectClip(PathEx path) => this.AddItem(new IntersectClipPathCanvasItem(path));

		public TextRenderingHintEx TextRenderingHint
		{
			get => this._textRenderingHint;
			set
			{
				// An item is written on every set, even when the value is unchanged, and it is
				// written before the cached field changes.
				this.AddItem(new SetTextRenderingHintCanvasItem(value));
				this._textRenderingHint = value;
			}
		}
		public SmoothingModeEx SmoothingMode
		{
			get => this._smoothingMode;
			set
			{
				this.AddItem(new SetSmoothingModeCanvasItem(value));
				this._smoothingMode = value;
			}
		}
		/// <summary>
		/// This mirrors PushState and PopState so that Transform reads back correctly after a pop,
		/// because the setter computes each written matrix from the current value.
		/// </summary>
		private readonly Stack<Matrix3x2> _transformStack = new Stack<Matrix3x2>();
		private Matrix3x2 _transform = Matrix3x2.Identity;
		public void PushState()
		{
			_transformStack.Push(_transform);
			this.AddItem(new PushStateCanvasItem());
		}
		public void PopState()
		{
			// A PopState with nothing pushed keeps the current transform but still records the
			// item, so the target canvas sees the unbalanced pop.
			if (_transformStack.Count > 0) _transform = _transformStack.Pop();
			this.AddItem(new PopStateCanvasItem());
		}

		public void DrawEllipse(PenEx pen, RectangleF rect) => this.AddItem(new DrawEllipseCanvasItem((MetaPen)pen.Clone(), rect));

		public void FillEllipse(BrushEx brush, RectangleF rect) => this.AddItem(new FillEllipseCanvasItem(brush, rect));

		public void DrawPolygon(PenEx pen, PointF[] polygon) => this.AddItem(new DrawPolygonCanvasItem((MetaPen)pen.Clone(), polygon));

		public void FillPolygon(BrushEx brush, PointF[] polygon) => this.AddItem(new FillPolygonCanvasItem(brush, polygon));

		public void DrawLines(PenEx pen, PointF[] polyLine) => this.AddItem(new DrawLinesCanvasItem((MetaPen)pen.Clone(), polyLine));

		/// <summary>
		/// Unlike the other pen methods, the pen may be null here; ConvertPen then gives null on
		/// replay. The path is cloned so later edits to it are not recorded.
		/// </summary>
		public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path) => this.AddItem(new DrawAndFillPathCanvasItem((MetaPen)pen?.Clone(), brush, path.Clone()));

		public Matrix3x2 Transform
		{
			get => _transform;
			set
			{
				// The written matrix is relative: value times the inverse of the current transform
				// moved by the translation delta, then translated by that delta. With value equal
				// to the current transform the delta is 0,0, so the item reduces to the identity.
				var delta = value.Translation - _transform.Translation;
				this.AddItem(new SetTransformCanvasItem(
					value * MatrixEx.Invert(MatrixEx.Translate(_transform, delta.X, delta.Y, MatrixOrderEx.Prepend)) * Matrix3x2.CreateTranslation(delta)
				));
				_transform = value;
			}
		}

		/// <summary>
		/// Only the serializer is disposed, and only when it implements IDisposable; the image
		/// writer is left alone.
		/// </summary>
		public void Dispose() => (_serializer as IDisposable)?.Dispose();
		#endregion

		///<summary>
		///Отрисовать поток
		///</summary>
		public static void Draw(IDrawingCanvas canvas, IEnumerable<CanvasItem> items, IImageStore images, Func<CanvasItem, bool> beforeItemDraw = null)
		{
			// Replay runs in list order, because push, pop and relative transforms depend on the
			// items before them.
			foreach (var item in items)
			{
				// A null filter draws everything, and only an explicit false skips an item.
				// Skipping a PushState but not its matching PopState leaves the target's state
				// stack unbalanced.
				if (beforeItemDraw?.Invoke(item) != false)
				{
					// Drawing items are handled inside DrawCanvasItem and state items by the
					// switch below; each item type matches at most one of the two.
					MetaCanvas.DrawCanvasItem(canvas, images, item);

					switch (item)
					{
						case PopStateCanvasItem _:
							canvas.PopState();
							break;

						case PushStateCanvasItem _:
							canvas.PushState();
							break;

						case SetTransformCanvasItem setTransform:
							// The stored matrix is relative, so it is multiplied onto the target's
							// current transform instead of replacing it; this is how the
							// recorder's delta computation is undone.
							canvas.Transform = setTransform.Matrix * canvas.Transform;
							break;

						case IntersectClipPathCanvasItem intersectClipPath:
							canvas.IntersectClip(intersectClipPath.Path);
							break;

						case IntersectClipRectCanvasItem intersectClipRect:
							canvas.IntersectClip(intersectClipRect.Rect);
							break;

						case SetSmoothingModeCanvasItem setSmoothingMode:
							canvas.SmoothingMode = setSmoothingMode.Mode;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Protected static so subclasses can replay single items through the same conversion
		/// rules.
		/// </summary>
		protected static void DrawCanvasItem(IDrawingCanvas canvas, IImageStore images, CanvasItem item)
		{
			switch (item)
			{
				case DrawLineCanvasItem drawLine:
					// The converted pen belongs to the target canvas and is disposed right after
					// the one call that uses it.
					using (var pen = ConvertPen(canvas, drawLine.Pen))
						canvas.DrawLine(pen, drawLine.From, drawLine.To);
					break;

				case DrawRectangleCanvasItem drawRectangle:
					using (var pen = ConvertPen(canvas, drawRectangle.Pen))
						canvas.DrawRectangle(pen, drawRectangle.Rect);
					break;

				case DrawStringCanvasItem drawString:
					using (var brush = ConvertBrush(canvas, drawString.Brush))
						canvas.DrawString(drawString.Value, drawString.Font, brush, drawString.Rectangle, drawString.Format);
					break;

				case FillRectangleCanvasItem fillRectangle:
					using (var brush = ConvertBrush(canvas, fillRectangle.Brush))
						canvas.FillRectangle(brush, fillRectangle.Rect);
					break;

				case DrawEllipseCanvasItem drawEllipse:
					using (var pen = ConvertPen(canvas, drawEllipse.Pen))
						canvas.DrawEllipse(pen, drawEllipse.Rect);
					break;

				case FillEllipseCanvasItem fillEllipse:
					using (var brush = ConvertBrush(canvas, fillEllipse.Brush))
						canvas.FillEllipse(brush, fillEllipse.Rect);
					break;

				case DrawAndFillPathCanvasItem drawAndFillPath:
					// Either may be null, since DrawAndFillPath records a null pen; a using block
					// over a null value simply skips disposal.
					using (var brush = ConvertBrush(canvas, drawAndFillPath.Brush))
					using (var pen = ConvertPen(canvas, drawAndFillPath.Pen))
						canvas.DrawAndFillPath(pen, brush, drawAndFillPath.Path);
					break;

				case DrawLinesCanvasItem drawLines:
					using (var pen = ConvertPen(canvas, drawLines.Pen))
						canvas.DrawLines(pen, drawLines.PolyLine);
					break;

				case DrawPolygonCanvasItem drawPolygon:
					using (var pen = ConvertPen(canvas, drawPolygon.Pen))
						canvas.DrawPolygon(pen, drawPolygon.Points);
					break;

				case FillPolygonCanvasItem fillPolygon:
					using (var brush = ConvertBrush(canvas, fillPolygon.Brush))
						canvas.FillPolygon(brush, fillPolygon.Points);
					break;

				case DrawImageCanvasItem drawImage:
					// The id written by IImageWriter is resolved back to an ImageInfo through the
					// store passed to Draw.
					var imageInfo = images.Get(drawImage.ImageInfoId);
					try
					{
						// A null CacheId picks the overload without a cache id, matching the
						// overload that was called while recording.
						using (var image = drawImage.CacheId == null ? canvas.CreateImage(imageInfo) : canvas.CreateImage(imageInfo, drawImage.CacheId))
							canvas.DrawImage(image, drawImage.RectangleF.X, drawImage.RectangleF.Y, drawImage.RectangleF.Width, drawImage.RectangleF.Height, drawImage.Opacity);
					}
					finally { imageInfo.Stream.Position = 0; }
					break;
			}
		}

		private static PenEx ConvertPen(IDrawingCanvas canvas, PenEx pen)
		{
			if (pen == null)
				return null;
			// A negative width is the -1 mark set by CreatePen(Color), which is replayed with the
			// same one-argument overload.
			var result = pen.Width >= 0 ? canvas.CreatePen(pen.Color, pen.Width) : canvas.CreatePen(pen.Color);
			result.Alignment = pen.Alignment;
			result.DashCap = pen.DashCap;
			// A null or empty dash pattern is not copied, leaving the target pen's own default
			// pattern.
			if (pen.DashPattern != null && pen.DashPattern.Length != 0)
				result.DashPattern = pen.DashPattern;
			result.DashStyle = pen.DashStyle;
			result.EndCap = pen.EndCap;
			result.LineJoin = pen.LineJoin;
			result.StartCap = pen.StartCap;
			return result;
		}

		/// <summary>
		/// Public so other code can convert stored brushes; any brush not made by a MetaCanvas, for
		/// example one from another canvas, ends in InvalidOperationException.
		/// </summary>
		public static BrushEx ConvertBrush(IDrawingCanvas canvas, BrushEx brush)
		{
			if (brush == null)
				return null;
			switch (brush)
			{
				case MetaSolidBrush solid:
					return canvas.CreateSolidBrush(solid.Color);
				case MetaLinearGradientBrush linear:
					return ConvertLinearGradientBrush(canvas, linear);
				case MetaRadialGradientBrush radial:
					return ConvertRadialGradientBrush(canvas, radial);
				case MetaHatchBrush hatch:
					return canvas.CreateHatchBrush(hatch.HatchStyle, hatch.ForeColor, hatch.BackColor);
				default:
					throw new InvalidOperationException();
			}
		}

		private static BrushEx ConvertLinearGradientBrush(IDrawingCanvas canvas, MetaLinearGradientBrush linear)
		{
			// The blend overload is used only for brushes not marked IsVersion2; those marked
			// replay their Stops.
			if (!linear.IsVersion2)
				return canvas.CreateLinearGradientBrush(linear.Point1, linear.Point2, linear.Color1, linear.Color2, linear.Blend);
			return canvas.CreateLinearGradientBrush(linear.Point1, linear.Point2, linear.Color1, linear.Color2, linear.Stops);
		}

		private static BrushEx ConvertRadialGradientBrush(IDrawingCanvas canvas, MetaRadialGradientBrush radial) =>
			canvas.CreateRadialGradientBrush(radial.CenterPoint, radial.RadiusX, radial.RadiusY, radial.CenterColor, radial.SurroundingColor);

		#region class CanvasItem
		///<summary>
		///параметры item для типа метода у IDrawingCanvas
		///</summary>
		public class CanvasItem
		{
		}

		/// <summary>
		/// Each item class only carries the arguments of one recorded call; the writer and the
		/// replay switches dispatch on the concrete type.
		/// </summary>
		public class SetTextRenderingHintCanvasItem : CanvasItem
		{
			public readonly TextRenderingHintEx Hint;

		    public SetTextRenderingHintCanvasItem(TextRenderingHintEx hint)
			{
				this.Hint = hint;
			}
		}

		public class SetSmoothingModeCanvasItem : CanvasItem
		{
			public readonly SmoothingModeEx Mode;

		    public SetSmoothingModeCanvasItem(SmoothingModeEx mode)
		    {
		        this.Mode = mode;
		    }
		}

		/// <summary>
		/// The matrix is relative to the transform that is current at replay, not an absolute
		/// transform.
		/// </summary>
		public class SetTransformCanvasItem : CanvasItem
		{
			public readonly Matrix3x2 Matrix;

			public SetTransformCanvasItem(Matrix3x2 matrix)
			{
				Matrix = matrix;
			}
		}

		public class DrawPolygonCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly PointF[] Points;

		    public DrawPolygonCanvasItem(MetaPen pen, PointF[] points)
		    {
		        this.Pen = pen;
		        this.Points = points;
		    }
		}

		public class FillPolygonCanvasItem : CanvasItem
		{
			public readonly BrushEx Brush;
			public readonly PointF[] Points;

		    public FillPolygonCanvasItem(BrushEx brush, PointF[] points)
		    {
		        this.Brush = brush;
		        this.Points = points;
		    }
		}

		public class DrawLinesCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly PointF[] PolyLine;

		    public DrawLinesCanvasItem(MetaPen pen, PointF[] polyLine)
		    {
		        this.Pen = pen;
		        this.PolyLine = polyLine;
		    }
		}

		public class DrawAndFillPathCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly BrushEx Brush;
			public readonly PathEx Path;

		    public DrawAndFillPathCanvasItem(MetaPen pen, BrushEx brush, PathEx path)
		    {
		        this.Pen = pen;
		        this.Brush = brush;
		        this.Path = path;
		    }
		}

		public class DrawEllipseCanvasItem : CanvasItem
		{
			public readonly MetaPen Pen;
			public readonly RectangleF Rect;

		    public DrawEllipseCanvasItem(MetaPen pen, RectangleF rect)
		    {
		        this.Pen = pen;
		        this.Rect = rect;
		    }
		}

		public class IntersectClipRectCanvasItem : CanvasItem
		{
			public readonly RectangleF Rect;

		    public IntersectClipRectCanvasItem(RectangleF rect)
		    {
		        this.Rect = rect;
		    }
		}

		public class IntersectClipPathCanvasItem : CanvasItem
		{
			public readonly PathEx Path;

		    public IntersectClipPathCanvasItem(PathEx path)
		    {
		        this.Path = path;
		    }
		}

		///<summary>
		///ивент прически метода DrawString
		///</summary>
		public class DrawStringCanvasItem : CanvasItem
		{
			///<summary>
			///единственный тип который разрешен std для параметра метода DrawString
			///</summary>
			public readonly FontInfo Font;
			public readonly BrushEx Brush;
			public readonly RectangleF Rectangle;
			public readonly StringFormatEx Format;
			public readonly string Value;

		    public DrawStringCanvasItem(string value, FontInfo font, BrushEx clone, RectangleF layoutRectangle, StringFormatEx format)
		    {
		        this.Font = font;
		        this.Brush = clone;
		        this.Rectangle = layoutRectangle;
		        this.Format = format;
		        this.Value = value;
		    }
		}

		///<summary>
		///ивент прически метода DrawLine
		///</summary>
		public class DrawLineCanvasItem : CanvasItem
		{
			public MetaPen Pen;
			public PointF From;
			public PointF To;

		    public DrawLineCanvasItem(MetaPen clone, PointF from, PointF to)
		    {
		        this.Pen = clone;
		        this.From = from;
		        this.To = to;
		    }
		}

		///<summary>
		///ивент прически метода DrawRectangle
		///</summary>
		public class DrawRectangleCanvasItem : CanvasItem
		{
			public MetaPen Pen;
			public RectangleF Rect;

		    public DrawRectangleCanvasItem(MetaPen pen, RectangleF rect)
		    {
		        this.Pen = pen;
		        this.Rect = rect;
		    }
		}

		///<summary>
		///ивент прически метода FillRectangle
		///</summary>
		public class FillRectangleCanvasItem : CanvasItem
		{
			public BrushEx Brush;
			public RectangleF Rect;

		    public FillRectangleCanvasItem(BrushEx brush, RectangleF rect)
		    {
		        this.Brush = brush;
		        this.Rect = rect;
		    }
		}

		///<summary>
		///ивент прически метода FillEllipse
		///</summary>
		public class FillEllipseCanvasItem : CanvasItem
		{
			public BrushEx Brush;
			public RectangleF Rect;

		    public FillEllipseCanvasItem(BrushEx brush, RectangleF rect)
		    {
		        this.Brush = brush;
		        this.Rect = rect;
		    }
		}

		///<summary>
		///ивент прически метода PushState
		///</summary>
		public class PushStateCanvasItem : CanvasItem
		{
		}

		///<summary>
		///ивент прически метода PopState
		///</summary>
		public class PopStateCanvasItem : CanvasItem
		{
		}

		///<summary>
		///ивент прички метода DrawImage
		///</summary>
		public class DrawImageCanvasItem : CanvasItem
		{
			/// <summary>
			/// The id returned by IImageWriter.WriteImage; replay resolves it with IImageStore.Get.
			/// </summary>
			public readonly int ImageInfoId;
			public readonly RectangleF RectangleF;
			public readonly float Opacity;
			public readonly string CacheId;

		    public DrawImageCanvasItem(int imageInfoId, RectangleF rectangleF, float opacity, string cacheId)
		    {
		        this.ImageInfoId = imageInfoId;
		        this.RectangleF = rectangleF;
		        this.Opacity = opacity;
		        this.CacheId = cacheId;
		    }
		}

		#endregion

		#region class Image
		///<summary>
		///чисто техническая обертка над ImageInfo
		///</summary>
		class Image : ImageEx
		{
			public readonly int ImageInfoId;
			public readonly string CacheId;
			/// <summary>
			/// The size is measured only on the first Size read, so images that are never asked for
			/// their size are never measured.
			/// </summary>
			private readonly Lazy<SizeF> _size;
			public Image(int id, string cacheId, Stream stream, Func<Stream, SizeF> measurer, bool needMeasure)
			{
				this.ImageInfoId = id;
				this.CacheId = cacheId;
				this._size = new Lazy<SizeF>(() =>
				{
					// SVG images go to the injected measurer, and with no measurer the size is
					// SizeF.Empty. All other images are read by ImageHelper.GetDimensions, and the
					// stream is rewound afterwards for whoever reads it next.
					if (needMeasure)
						return measurer?.Invoke(stream) ?? SizeF.Empty;
					try
					{
						return ImageHelper.GetDimensions(stream);
					}
					finally { stream.Position = 0; }
				});
			}

			/// <summary>
			/// Recorded images are referred to only by id, so copying one is refused.
			/// </summary>
			public override object Clone() => throw new NotSupportedException();
			public override SizeF Size => this._size.Value;
		}
		#endregion

		#region class MetaSolidBrush
		public class MetaSolidBrush : BrushEx
		{
			public Color Color
			{
				get;
			}

			public MetaSolidBrush(Color color)
			{
				this.Color = color;
			}

			///<inheritdoc/>
			public override object Clone() => this;

			///<inheritdoc/>
			public override int GetHashCode() => this.Color.ToArgb();

			///<inheritdoc/>
			public override bool Equals(object obj)
			{
				// Only Color is compared. System.Drawing.Color equality also looks at whether a
				// color is named, so Color.Red and Color.FromArgb(255, 0, 0) compare unequal even
				// though their hash codes match.
				if (!(obj is MetaSolidBrush other))
					return false;
				return this.Color == other.Color;
            }
        }
		#endregion

		#region class MetaLinearGradientBrush
		public class MetaLinearGradientBrush : BrushEx
		{
			public readonly PointF Point1;
			public readonly PointF Point2;
			public readonly Color Color1;
			public readonly Color Color2;
			public readonly BlendEx Blend;
			public readonly IEnumerable<GradientStopColor> Stops;
			public readonly bool IsVersion2;

			/// <summary>
			/// This constructor leaves Stops null and IsVersion2 false, so replay uses Blend.
			/// </summary>
			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2, BlendEx blend)
			{
				this.Point2 = point2;
				this.Point1 = point1;
				this.Color1 = color1;
				this.Color2 = color2;
				this.Blend = blend;
			}

			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2, IEnumerable<GradientStopColor> stops)
			{
				this.Point2 = point2;
				this.Point1 = point1;
				this.Color1 = color1;
				this.Color2 = color2;
				this.Stops = stops;
				this.IsVersion2 = true;
			}

			/// <summary>
			/// This constructor sets IsVersion2 only when stops is non-null, so passing null falls
			/// back to the Blend path on replay.
			/// </summary>
			public MetaLinearGradientBrush(PointF point1, PointF point2, in Color color1, in Color color2, BlendEx blend, IEnumerable<GradientStopColor> stops)
			{
				this.Point2 = point2;
				this.Point1 = point1;
				this.Color1 = color1;
				this.Color2 = color2;
				this.Blend = blend;
				this.Stops = stops;
				this.IsVersion2 = stops != null;
			}

			/// <summary>
			/// The fields are readonly, so returning this from Clone lets items share the brush.
			/// </summary>
			public override object Clone() => this;
		}
		#endregion

		#region class MetaRadialGradientBrush
		public class MetaRadialGradientBrush : BrushEx
		{
			public readonly PointF CenterPoint;
			public readonly float RadiusX;
			public readonly float RadiusY;
			public readonly Color CenterColor;
			public readonly Color SurroundingColor;

		    public MetaRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
		    {
		        this.CenterPoint = centerPoint;
		        this.RadiusX = radiusX;
		        this.RadiusY = radiusY;
		        this.CenterColor = centerColor;
		        this.SurroundingColor = surroundingColor;
		    }

			public override object Clone() => this;
		}
		#endregion

		#region class MetaHatchBrush
		public class MetaHatchBrush : BrushEx
		{
			public readonly HatchStyleEx HatchStyle;
			public readonly Color ForeColor;
			public readonly Color BackColor;

		    public MetaHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
		    {
		        this.HatchStyle = hatchStyle;
		        this.ForeColor = foreColor;
		        this.BackColor = backColor;
		    }

			public override object Clone() => this;
		}
		#endregion

		#region class MetaPen
		/// <summary>
		/// Unlike the brushes, a pen can be changed after creation, which is why every recording
		/// method stores a clone.
		/// </summary>
		public class MetaPen : PenEx
		{

			public MetaPen(Color color, float width)
			{
				this.Color = color;
				this.Width = width;
			}

			///<inheritdoc/>
			public override object Clone()
			{
				// ToArray gives the clone its own dash array, so editing the source pattern
				// afterwards does not reach recorded items.
				return new MetaPen(this.Color, this.Width) { DashStyle = this.DashStyle, DashPattern = this.DashPattern?.ToArray(), Alignment = this.Alignment, StartCap = this.StartCap, EndCap = this.EndCap, DashCap = this.DashCap, LineJoin = this.LineJoin };
			}

			///<inheritdoc/>
			public override Color Color
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override float Width
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override PenStyleEx DashStyle
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override float[] DashPattern
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override PenAlignment Alignment
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override LineCap StartCap
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override LineCap EndCap
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override DashCap DashCap
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override LineJoin LineJoin
			{
				get;
				set;
			}

			///<inheritdoc/>
			public override int GetHashCode() => Color.ToArgb() ^ (int)Width ^ (int)DashStyle;

			///<inheritdoc/>
			public override bool Equals(object obj)
			{
				if (obj is MetaPen other)
				{
					if (Color == other.Color && Width == other.Width && DashCap == other.DashCap && DashStyle == other.DashStyle && StartCap == other.StartCap && EndCap == other.EndCap && LineJoin == other.LineJoin && Alignment == other.Alignment)
					{
						// Dash patterns match when they are the same reference, including both
						// null, or when both are non-null with equal elements in order.
						return DashPattern == other.DashPattern || (DashPattern != null && other.DashPattern != null && DashPattern.SequenceEqual(other.DashPattern));
					}
				}

				return false;
			}
		}
		#endregion
	}
}
