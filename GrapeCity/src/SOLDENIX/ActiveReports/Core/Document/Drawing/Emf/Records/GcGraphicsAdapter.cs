using System;
using System.Collections;
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Metafile.Tools;
using GrapeCity.Documents.Text;
using Brush = GrapeCity.Documents.Drawing.Brush;
using FontStyle = GrapeCity.Documents.Text.FontStyle;
using Pen = GrapeCity.Documents.Drawing.Pen;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Represents the GDI/GDI+ drawing surface used for rendering metafiles.
	/// </summary>
	internal sealed class GcGraphicsAdapter : IGraphicsContext, IDisposable
	{
		private const string LicenseKey = "YOUR_LICENSE_KEY";

		private readonly GcGraphics _graphics;
		private readonly IFontProvider _fonts;
		private MetafileRenderContext _state;
		private Size _disposeSize;

		private bool _isDisposed;
		private bool _isWordpadDocObject;

		#region CLIP
		public void IntersectClipWithCurrentPath()
		{
			if (_isDisposed)
				return;

			if (_state.CurrentPath == null)
				return;

			// The fill mode must be set before the path becomes a region, because winding and
			// alternate modes give different interiors for self-intersecting paths.
			_state.CurrentPath.SetFillMode(_state.PolyFillMode == GdiPolyFillMode.Winding ? FillMode.Winding : FillMode.Alternate);

			if (_state.CurrentPath.FigureStarted)
				_state.CurrentPath.EndFigure(FigureEnd.Closed);

			var region = _graphics.CreateClipRegion(_state.CurrentPath);
			// Each region is tracked on the clip stack as well as pushed onto the surface. This
			// lets ResetClip pop exactly the regions added since a saved state.
			_state.Clips.Push(region);
			_graphics.PushClip(region);

			// The path is consumed by the clip and dropped, so a following fill or stroke finds no
			// current path.
			_state.CurrentPath.Dispose();
			_state.CurrentPath = null;
		}

		public void ResetClip()
		{
			ResetClip(0);
		}

		private void ResetClip(int count)
		{
			if (_isDisposed)
				return;

			// Regions are popped from the top down to the given count, and each one is removed
			// from the surface before it is disposed. A count of zero clears every clip.
			while (_state.Clips.Count > count)
			{
				var region = _state.Clips.Pop();
				_graphics.PopClip(region);
				region.Dispose();
			}
			_state.ResetClip();
		}

		public void IntersectClip(Rectangle clipRect)
		{
			if (_isDisposed)
				return;

			var rect = _state.TransformRectangle(clipRect);
			var clip = _graphics.CreateClipRegion(rect);
			_state.Clips.Push(clip);
			_graphics.PushClip(clip);
		}

		public void IntersectClipDeviceUnits(Rectangle clipRect)
		{
			if (_isDisposed)
				return;

			var rect = _state.TransformRectangleToInches(clipRect);
			var clip = _graphics.CreateClipRegion(rect);
			_state.Clips.Push(clip);
			_graphics.PushClip(clip);
		}
		#endregion

		#region Constructors
		public GcGraphicsAdapter(GcGraphics graphics, IFontProvider fonts)
		{
			_graphics = graphics;
			_fonts = fonts;
			_state = new MetafileRenderContext();

			// Starts with an empty clip stack, so that Dispose and restores only ever pop regions
			// this adapter pushed.
			ResetClip(0);
		}
		#endregion

		/// <summary>
		/// Renders a sequence of lines through the points.
		/// </summary>
		/// <param name="points">Points.</param>
		public void DrawLines(PointF[] points)
		{
			if (_isDisposed)
				return;

			if (points == null || points.Length < 2)
				return;

			var pointsCopy = points;
			_state.TransformPoints(pointsCopy);

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			// Nothing is stroked when the pen is fully transparent or its transformed width is
			// zero or less.
			if (pen.Color.A != 0 && penWidth > 0)
			{
				for (var loop = 1; loop < pointsCopy.Length; loop++)
					_graphics.DrawLine(pointsCopy[loop - 1], pointsCopy[loop], new Pen(pen) { Width = penWidth });
			}
		}

		/// <summary>
		/// Renders a sequence of connected lines from the current pen position to the points.
		/// </summary>
		/// <param name="points">Points.</param>
		public void DrawLinesTo(PointF[] points)
		{
			if (_isDisposed)
				return;

			if (points == null || points.Length < 1)
				return;

			var pointsCopy = points;
			_state.TransformPoints(pointsCopy);
			// Inside a path bracket the lines are recorded with no stroke. A figure is begun at
			// the current point if none is open.
			if (_state.IsPathUnderConstruction)
			{
				if (_state.CurrentPath == null)
					_state.CurrentPath = _graphics.CreatePath();
				if (!_state.CurrentPath.FigureStarted)
					_state.CurrentPath.BeginFigure(_state.CurrentPoint);
				var path = _state.CurrentPath;
				for (var loop = 0; loop < pointsCopy.Length; loop++)
				{
					var pnt = pointsCopy[loop];
					path.AddLine(pnt);
				}
			}
			else
			{
				var pen = _state.Pen;
				var penWidth = _state.TransformedPenWidth;
				if (pen.Color.A != 0 && penWidth > 0)
				{
					for (var loop = 1; loop < pointsCopy.Length; loop++)
						_graphics.DrawLine(pointsCopy[loop - 1], pointsCopy[loop], new Pen(pen) { Width = penWidth });
				}
			}

			// The current position moves to the last point whether the lines were stroked or
			// recorded.
			_state.CurrentPoint = pointsCopy[pointsCopy.Length - 1];
		}

		public void DrawBeziers(PointF[] points)
		{
			if (_isDisposed)
				return;

			var num = points != null ? points.Length : 0;
			// A Bezier run needs one start point plus a multiple of three points, for example 4, 7
			// or 10. Any other count draws nothing.
			if (num <= 3 || (num - 1) % 3 != 0)
				return;

			IPath path;
			var pointsCopy = points;
			_state.TransformPoints(pointsCopy);

			// Inside a path bracket the curves are added to the current path and nothing is drawn.
			// Otherwise a temporary path is stroked and disposed.
			var isStroked = !_state.IsPathUnderConstruction;
			if (!isStroked)
			{
				if (_state.CurrentPath == null)
					_state.CurrentPath = _graphics.CreatePath();
				if (!_state.CurrentPath.FigureStarted)
					_state.CurrentPath.BeginFigure(pointsCopy[0]);

				path = _state.CurrentPath;
			}
			else
			{
				path = _graphics.CreatePath();
				path.BeginFigure(pointsCopy[0]);
				path.SetFillMode(
					_state.PolyFillMode == GdiPolyFillMode.Winding
						? FillMode.Winding
						: FillMode.Alternate);
			}

			var loop = 1;
			while (loop < num)
			{
				var c1 = pointsCopy[loop++];
				var c2 = pointsCopy[loop++];
				var end = pointsCopy[loop++];

				path.AddBezier(c1, c2, end);
			}

			if (isStroked)
			{
				var pen = _state.Pen;
				var penWidth = _state.TransformedPenWidth;
				path.EndFigure(FigureEnd.Open);
				if (pen.Color.A != 0 && penWidth > 0)
					_graphics.DrawPath(path, new Pen(pen) { Width = penWidth });
				path.Dispose();
			}
		}

		/// <summary>
		/// Renders a sequence of bezier curves from the current pen position to the points.
		/// </summary>
		/// <param name="points">Points.</param>
		public void DrawBeziersTo(PointF[] points)
		{
			if (_isDisposed)
				return;

			var num = points != null ? points.Length : 0;
			// Each segment here takes three points, because the start is the current position. The
			// count must therefore be a positive multiple of three.
			if (num <= 2 || num % 3 != 0)
				return;

			IPath path;
			var isStroked = !_state.IsPathUnderConstruction;
			if (!isStroked)
			{
				if (_state.CurrentPath == null)
					_state.CurrentPath = _graphics.CreatePath();
				if (!_state.CurrentPath.FigureStarted)
					_state.CurrentPath.BeginFigure(_state.CurrentPoint);

				path = _state.CurrentPath;
			}
			else
			{
				path = _graphics.CreatePath();
				path.BeginFigure(_state.CurrentPoint);
				path.SetFillMode(
					_state.PolyFillMode == GdiPolyFillMode.Winding
						? FillMode.Winding
						: FillMode.Alternate);
			}

			// The points are transformed after the figure has begun, because BeginFigure uses the
			// current point, which is already in transformed space.
			var pointsCopy = points;
			_state.TransformPoints(pointsCopy);

			var loop = 0;
			var end = PointF.Empty;
			while (loop < num)
			{
				var c1 = pointsCopy[loop++];
				var c2 = pointsCopy[loop++];
				end = pointsCopy[loop++];

				path.AddBezier(c1, c2, end);
			}

			if (isStroked)
			{
				var pen = _state.Pen;
				var penWidth = _state.TransformedPenWidth;
				path.EndFigure(FigureEnd.Open);
				if (pen.Color.A != 0 && penWidth > 0)
					_graphics.DrawPath(path, new Pen(pen) { Width = penWidth });
				path.Dispose();
			}

			_state.CurrentPoint = end;
		}

		/// <summary>
		/// Adds a line segment to the current path.
		/// </summary>
		/// <param name="toPoint">Current pen to point.</param>
		public void DrawLineTo(Point toPoint)
		{
			if (_isDisposed)
				return;

			var newPoint = (PointF)toPoint;
			newPoint = _state.TransformPoint(newPoint);
			if (_state.IsPathUnderConstruction)
			{
				if (_state.CurrentPath == null)
					_state.CurrentPath = _graphics.CreatePath();
				if (!_state.CurrentPath.FigureStarted)
					_state.CurrentPath.BeginFigure(_state.CurrentPoint);

				_state.CurrentPath.AddLine(newPoint);
			}
			else
			{
				var pen = _state.Pen;
				var penWidth = _state.TransformedPenWidth;
				if (pen.Color.A != 0 && penWidth > 0)
					_graphics.DrawLine(_state.CurrentPoint.X, _state.CurrentPoint.Y, newPoint.X, newPoint.Y, new Pen(pen) { Width = penWidth });
			}

			// Update the current drawing position
			_state.CurrentPoint = newPoint;
		}

		/// <summary>
		/// Updates the current pen position to the specified point.
		/// </summary>
		/// <param name="toPoint">Current pen point.</param>
		public void MoveTo(Point toPoint)
		{
			if (_isDisposed)
				return;

			var newPoint = (PointF)toPoint;
			newPoint = _state.TransformPoint(newPoint);

			// Update the current drawing position
			_state.CurrentPoint = newPoint;
		}

		/// <summary>
		/// Stroking and filling of a single polygon WITHOUT updating the current drawing position.
		/// </summary>
		/// <param name="points">Points.</param>
		public void Polygon(PointF[] points)
		{
			if (_isDisposed)
				return;

			if (points == null || points.Length < 2)
				return;

			var pointsCopy = points;
			_state.TransformPoints(pointsCopy);

			// NOTE: GDI+ adds a closing line between start and end points if they are not the same
			if (_state.IsPathUnderConstruction)
			{
				if (_state.CurrentPath == null)
					_state.CurrentPath = _graphics.CreatePath();
				if (!_state.CurrentPath.FigureStarted)
					_state.CurrentPath.BeginFigure(pointsCopy[0]);

				for (var loop = 1; loop < pointsCopy.Length; loop++)
					_state.CurrentPath.AddLine(pointsCopy[loop]);

				// The closing line is added explicitly only when the last point differs from the
				// first. This avoids a zero-length segment.
				if (pointsCopy[0] != pointsCopy[pointsCopy.Length - 1])
					_state.CurrentPath.AddLine(pointsCopy[0]);
			}
			else
			{
				var pen = _state.Pen;
				var penWidth = _state.TransformedPenWidth;
				// The fill comes before the stroke so that the outline stays on top.
				if (_state.Brush != null)
					_graphics.FillPolygon(pointsCopy, _state.Brush, _state.PolyFillMode == GdiPolyFillMode.Winding ? FillMode.Winding : FillMode.Alternate);
				if (pen.Color.A != 0 && penWidth > 0)
					_graphics.DrawPolygon(pointsCopy, new Pen(pen) { Width = penWidth });
			}
		}

		/// <summary>
		/// Stroking and filling of polygons WITHOUT updating the current drawing position.
		/// </summary>
		/// <param name="polys">Array of PolyPath objects.</param>
		public void Polygons(PolyPath[] polys)
		{
			if (_isDisposed)
				return;

			if (polys == null || polys.Length < 1)
				return;

			// Each polygon's points are transformed in place before filling and stroking.
			var copiedPolys = new PolyPath[polys.Length];
			for (var pass = 0; pass < polys.Length; pass++)
			{
				var points = polys[pass].Points;
				_state.TransformPoints(points);
				copiedPolys[pass] = new PolyPath(points);
			}

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (_state.Brush != null)
			{
				// All polygons are filled before any is stroked, so that outlines are not covered
				// by neighbouring fills.
				for (var pass = 0; pass < polys.Length; pass++)
				{
					var points = polys[pass].Points;
					_graphics.FillPolygon(points, _state.Brush, _state.PolyFillMode == GdiPolyFillMode.Winding ? FillMode.Winding : FillMode.Alternate);
				}
			}
			if (pen.Color.A != 0 && penWidth > 0)
			{
				for (var pass = 0; pass < polys.Length; pass++)
				{
					var points = polys[pass].Points;
					_graphics.DrawPolygon(points, new Pen(pen) { Width = penWidth });
				}
			}
		}

		/// <summary>
		/// Stroking and/or filling of a rectangle WITHOUT updating the current drawing position.
		/// </summary>
		/// <param name="boundingBox">Bounding box.</param>
		public void Rectangle(Rectangle boundingBox)
		{
			if (_isDisposed)
				return;

			var transformedLocation = _state.TransformPoint(boundingBox.Location);
			// The corners are transformed separately and rebuilt with FromLTRB, so rotation-free
			// scaling and flipped axes map correctly.
			var transformedEnd = _state.TransformPoint(boundingBox.Location + boundingBox.Size);

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (_state.Brush != null)
				_graphics.FillRectangle(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), _state.Brush);
			if (pen.Color.A != 0 && penWidth > 0)
				_graphics.DrawRectangle(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), new Pen(pen) { Width = penWidth });
		}

		public void FillRectangle(Rectangle boundingBox, Color color)
		{
			if (_isDisposed)
				return;

			var transformedLocation = _state.TransformPoint((PointF)boundingBox.Location);
			var transformedEnd = _state.TransformPoint((PointF)(boundingBox.Location + boundingBox.Size));

			if (color.A > 0)
				_graphics.FillRectangle(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), color);
		}

		public void FillRectangle(Rectangle boundingBox, Brush brush)
		{
			if (_isDisposed)
				return;

			var transformedLocation = _state.TransformPoint((PointF)boundingBox.Location);
			var transformedEnd = _state.TransformPoint((PointF)(boundingBox.Location + boundingBox.Size));

			if (brush != null)
				_graphics.FillRectangle(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), brush);
		}

		/// <summary>
		/// Stroking and filling of a rounded rectangle WITHOUT updating the current drawing position.
		/// </summary>
		/// <param name="boundingBox">Bounding rectangle.</param>
		/// <param name="cornerWidth">Corner width.</param>
		/// <param name="cornerHeight">Corner height.</param>
		public void RoundRectangle(Rectangle boundingBox, int cornerWidth, int cornerHeight)
		{
			if (_isDisposed)
				return;

			var transformedLocation = _state.TransformPoint(boundingBox.Location);
			var transformedEnd = _state.TransformPoint(boundingBox.Location + boundingBox.Size);
			// The corner size goes through the scale part of the transform only, without translation.
			var transformedCorner = _state.TransformPointScaleOnly(new PointF(cornerWidth, cornerHeight));

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (_state.Brush != null)
				_graphics.FillRoundRect(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), transformedCorner.X, transformedCorner.Y, _state.Brush);
			if (pen.Color.A != 0 && penWidth > 0)
				_graphics.DrawRoundRect(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), transformedCorner.X, transformedCorner.Y, new Pen(pen) { Width = penWidth });
		}

		/// <summary>
		/// Stroking and filling of an ellipse WITHOUT updating the current drawing position.
		/// </summary>
		/// <param name="boundingBox">Bounding box.</param>
		public void Ellipse(Rectangle boundingBox)
		{
			if (_isDisposed)
				return;

			var transformedLocation = _state.TransformPoint(boundingBox.Location);
			var transformedEnd = _state.TransformPoint(boundingBox.Location + boundingBox.Size);

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (_state.Brush != null)
				_graphics.FillEllipse(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), _state.Brush);
			if (pen.Color.A != 0 && penWidth > 0)
				_graphics.DrawEllipse(RectangleF.FromLTRB(transformedLocation.X, transformedLocation.Y, transformedEnd.X, transformedEnd.Y), new Pen(pen) { Width = penWidth });
		}

		/// <summary>
		/// Renders the current path.
		/// </summary>
		public void DrawCurrentPath()
		{
			if (_isDisposed)
				return;

			if (_state.CurrentPath == null)
				return;

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (pen.Color.A != 0 && penWidth > 0)
				_graphics.DrawPath(_state.CurrentPath, new Pen(pen) { Width = penWidth });
		}

		/// <summary>
		/// Renders the interior of the current path.
		/// </summary>
		public void FillCurrentPath()
		{
			if (_isDisposed)
				return;

			if (_state.CurrentPath == null)
				return;

			if (_state.Brush != null)
			{
				// The current fill mode is applied at fill time, because it may have changed since
				// the path was built.
				_state.CurrentPath.SetFillMode(_state.PolyFillMode == GdiPolyFillMode.Winding ? FillMode.Winding : FillMode.Alternate);
				_graphics.FillPath(_state.CurrentPath, _state.Brush);
			}
		}

		/// <summary>
		/// Resets the current path created by <see cref="IGraphicsContext.EndPath" />.
		/// </summary>
		public void ResetCurrentPath()
		{
			if (_isDisposed)
				return;

			// Disposes and clears the path. Later path fills and strokes then do nothing until a
			// new path is built.
			_state.CurrentPath?.Dispose();
			_state.CurrentPath = null;
		}

		public void DrawImage(byte[] image, Rectangle destRect, Rectangle srcRect, bool makeTransparent)
		{
			if (_isDisposed)
				return;

			// The first monochrome bitmap that arrives while no mask is pending is kept as a
			// transparency mask and not drawn. The next bitmap consumes it.
			if (_state.Mask == null && DibColorAnalyzer.IsMonochrome(image))
			{
				_state.Mask = image;
				return;
			}

			var bmp = new GcBitmap();
			bmp.ApplyLicenseKey(LicenseKey);
			var bytes = image;
			bmp.Load(bytes);
			if (_state.Mask != null)
			{
				// The mask is sized to the bitmap that follows it, not to its own header, so it
				// lines up pixel for pixel with the image it masks.
				using (var transMask = new BilevelBitmap(_state.Mask, bmp.PixelWidth, bmp.PixelHeight,
					false, false, false, 96, 96))
				{
					transMask.ApplyLicenseKey(LicenseKey);
					bmp.ApplyTransparencyMask(transMask);

					//the mask applies to this image only, so it must not be reused by the next image.
					_state.Mask = null;
				}
			}

			// The bitmap is cropped only when the source rectangle has a positive size that
			// differs from the bitmap's pixel size. A zero or negative width or height keeps the
			// whole bitmap.
			if ((srcRect.Width > 0 && bmp.PixelWidth != srcRect.Width) || (srcRect.Height > 0 && bmp.PixelHeight != srcRect.Height))
			{
				//bmp is already disposable so we could just overwrite
				var cropped = new GcBitmap(srcRect.Width, srcRect.Height, false, bmp.DpiX, bmp.DpiY, false);
				cropped.ApplyLicenseKey(LicenseKey);
				using (var graphics = cropped.CreateGraphics(Color.Transparent))
				{
					// Drawing the whole bitmap shifted back by the source offset leaves the
					// requested region in the new canvas.
					graphics.DrawImage(bmp, new RectangleF(-srcRect.X, -srcRect.Y, bmp.PixelWidth, bmp.PixelHeight), null, ImageAlign.Default, 1f);
				}

				bmp.Dispose();
				bmp = cropped;
			}

			var destLocation = _state.TransformPoint(destRect.Location);
			var destEnd = _state.TransformPoint(destRect.Location + destRect.Size);

			// StretchImage fills the transformed destination even when its aspect ratio differs
			// from the bitmap's.
			_graphics.DrawImage(bmp, RectangleF.FromLTRB(destLocation.X, destLocation.Y, destEnd.X, destEnd.Y), null, ImageAlign.StretchImage, 1f);

			bmp.Dispose();
		}
		#region Properties
		/// <summary>
		/// Gets or sets the state of the wordpad doc object for the render target.
		/// </summary>
		public bool IsWordpadDocObject
		{
			get => _isWordpadDocObject;
			set => _isWordpadDocObject = value;
		}

		/// <summary>
		/// Saves the current rendering state.
		/// </summary>
		public void SaveContext()
		{
			if (_isDisposed)
				return;

			_state.Save();
		}

		/// <summary>
		/// Restores the rendering state saved by <see cref="SaveContext" />.
		/// </summary>
		/// <param name="relative">If relative is less than 0, relative is the count of contexts to save starting at the end of the collection; if relative is greater than 0, relative is the index of the context to save. For example, a relative value of -1 indicates the last context in the collection, while a value of 1 refers to the second context in the collection.</param>
		public void RestoreContext(int relative)
		{
			if (_isDisposed)
				return;

			var newCount = _state.Restore(relative);
			// The state restore returns how many clips the restored state owned. The clips pushed
			// since then are popped so the surface matches the restored state.
			ResetClip(newCount);
		}

		/// <summary>
		/// Saves the current handle table.
		/// </summary>
		public void SaveHandleTable()
		{
			if (_isDisposed)
				return;

			_state.SaveHandleTable();
		}

		/// <summary>
		/// Restores the handle table.
		/// </summary>
		public void RestoreHandleTable()
		{
			if (_isDisposed)
				return;

			_state.RestoreHandleTable();
		}

		/// <summary>
		/// Gets the handle table.
		/// </summary>
		/// <value>ArrayList of handle objects.</value>
		public ArrayList HandleTable => _state.HandleTable ?? new ArrayList();

		/// <summary>
		/// Gets or sets the current <see cref="Pen" />
		/// </summary>
		public Pen Pen
		{
			get => _state.Pen;
			set => _state.Pen = value;
		}

		/// <summary>
		/// Gets or sets the current <see cref="Brush" />
		/// </summary>
		public Brush Brush
		{
			get => _state.Brush;
			set => _state.Brush = value;
		}

		/// <summary>
		/// Gets or sets how the color of a pen drawn over the current background should be determined.
		/// </summary>
		public ROP2 Rop2
		{
			get => _state.Rop2;
			set => _state.Rop2 = value;
		}

		/// <summary>
		/// Gets or sets whether the background mode used with text, hatched brushes, and pens that are not solid lines.
		/// </summary>
		public GdiBackgroundFillMode BackgroundFillMode
		{
			get => _state.BackgroundFillMode;
			set => _state.BackgroundFillMode = value;
		}

		/// <summary>
		/// Gets or sets how the device draws interior and border lines for polygons.
		/// </summary>
		public GdiPolyFillMode PolyFillMode
		{
			get => _state.PolyFillMode;
			set => _state.PolyFillMode = value;
		}

		/// <summary>
		/// Gets the <see cref="FontDescriptor" /> object that defines the font to render.
		/// </summary>
		public FontDescriptor Font
		{
			get => _state.Font;
			set => _state.Font = value;
		}

		/// <summary>
		/// Starts a new path, discarding the current one.
		/// </summary>
		public void BeginPath()
		{
			// Reset the current path, so that a new one can be started
			_state.CurrentPath?.Dispose();
			// Any previous path is discarded, so each bracket starts empty.
			_state.CurrentPath = null;
			_state.IsPathUnderConstruction = true;
		}

		/// <summary>
		/// Ends the current path.
		/// </summary>
		public void EndPath()
		{
			if (_state.CurrentPath != null)
			{
				if (_state.CurrentPath.FigureStarted)
					_state.CurrentPath.EndFigure(FigureEnd.Open);
			}
			// After this, drawing calls stroke directly again, while the finished path stays
			// available for stroking, filling or clipping.
			_state.IsPathUnderConstruction = false;
		}

		/// <summary>
		/// Closes the open figure of the path started by <see cref="IGraphicsContext.BeginPath" />.
		/// </summary>
		public void CloseFigure()
		{
			if (_state.CurrentPath != null)
			{
				if (_state.CurrentPath.FigureStarted)
					_state.CurrentPath.EndFigure(FigureEnd.Closed);
			}
		}

		/// <summary>
		/// Gets or sets the current frame of the render target.
		/// </summary>
		public SizeF Frame
		{
			get => _state.Frame;
			set => _state.Frame = value;
		}

		/// <summary>
		/// Gets or sets the mapping mode of the <see cref="GcGraphicsAdapter" /> object.
		/// </summary>
		public MapMode MapMode
		{
			get => _state.MapMode;
			set => _state.MapMode = value;
		}

		/// <summary>
		/// Gets or sets the window extent in logical map units.
		/// </summary>
		public Size WindowExtent
		{
			get => _state.WindowExtent;
			set => _state.WindowExtent = value;
		}

		/// <summary>
		/// Gets or sets the viewport extent in device pixels.
		/// </summary>
		public Size ViewportExtent
		{
			get => _state.ViewportExtent;
			set => _state.ViewportExtent = value;
		}

		/// <summary>
		/// Gets or sets the window origin in logical map units.
		/// </summary>
		public Point WindowOrigin
		{
			get => _state.WindowOrigin;
			set => _state.WindowOrigin = value;
		}

		/// <summary>
		/// Gets or sets the viewport origin in device units.
		/// </summary>
		public Point ViewportOrigin
		{
			get => _state.ViewportOrigin;
			set => _state.ViewportOrigin = value;
		}

		/// <summary>
		/// Sets the scale transform on the render target.
		/// </summary>
		/// <param name="scale">Scale.</param>
		public void SetScaleTransform(float scale)
		{
			_state.ScaleTransform = Matrix3x2.CreateScale(scale);
		}

		/// <summary>
		/// Multiplies the scale transform on the render target.
		/// </summary>
		/// <param name="scale">Scale multiplier.</param>
		public void MultiplyScaleTransform(float scale)
		{
			// Appends the scale after the existing scale transform.
			_state.ScaleTransform = Matrix3x2.Multiply(_state.ScaleTransform, Matrix3x2.CreateScale(scale));
		}

		/// <summary>
		/// Combines the specified transformation with the current world transformation.
		/// </summary>
		/// <param name="matrix">Matrix to combine.</param>
		/// <param name="append">If true, append; if false, prepend.</param>
		public void MultiplyTransform(Matrix3x2 matrix, bool append)
		{
			// With append the matrix applies after the current world transform, and otherwise
			// before it, following the row-vector order of Matrix3x2.
			_state.Transform = append ? Matrix3x2.Multiply(_state.Transform, matrix) : Matrix3x2.Multiply(matrix, _state.Transform);
		}

		/// <summary>
		/// Sets the specified transformation.
		/// </summary>
		/// <param name="matrix">Matrix to set.</param>
		public void SetTransform(Matrix3x2 matrix)
		{
			_state.Transform = matrix;
		}

		/// <summary>
		/// Gets or sets the current color of the foreground text.
		/// </summary>
		public Color TextColor
		{
			get => _state.TextColor;
			set => _state.TextColor = value;
		}

		/// <summary>
		/// Gets or sets the current color of the background text or fill.
		/// </summary>
		public Color BackColor
		{
			get => _state.BackColor;
			set => _state.BackColor = value;
		}

		/// <summary>
		/// Gets or sets the text alignment that should be used when rendering.
		/// </summary>
		public GdiTextAlign TextAlign
		{
			get => _state.TextAlign;
			set => _state.TextAlign = value;
		}

		/// <summary>
		/// Gets or sets the size of the render target.
		/// </summary>
		public Size Size
		{
			get => _disposeSize;
			set => _disposeSize = value;
		}

		/// <summary>
		/// Gets a value indicating whether the render target is a measuring device.
		/// </summary>
		/// <value><c>true</c> if this instance is measuring device; otherwise, <c>false</c>.</value>
		public bool IsMeasuringDevice => false;
		#endregion

		#region IDisposable implementation
		/// <summary>
		/// Releases all resources used by this <see cref="GcGraphicsAdapter" /> object.
		/// </summary>
		public void Dispose()
		{
			// The outermost saved state is restored only once. Clips and state are still cleared
			// on every call, and the state is null after the first call.
			if (!_isDisposed)
				RestoreContext(-1);
			ResetClip(0);
			_state?.Dispose();

			_state = null;
			_isDisposed = true;
		}
		#endregion

		/// <summary>
		/// Draws a pie.
		/// </summary>
		/// <param name="box">Rectangle bounding the ellipse.</param>
		/// <param name="ptStart">Starting point of the radial line.</param>
		/// <param name="ptEnd">End point of the radial line.</param>
		public void DrawPie(DrawBox box, PointF ptStart, PointF ptEnd)
		{
			if (_isDisposed)
				return;

			// The angles come from the untransformed box and points, while the radii and centre
			// below are in transformed space.
			var sweepAngle = CalculateAngle(box, ptStart, ptEnd, out var endAngle, out var startAngle);

			var path = _graphics.CreatePath();
			var rectTopLeft = new PointF(box.Left, box.Top);
			var rectBottomRight = new PointF(box.Right, box.Bottom);
			rectTopLeft = _state.TransformPoint(rectTopLeft);
			rectBottomRight = _state.TransformPoint(rectBottomRight);
			// Half the absolute extents give the radii, so the arc stays correct even when the
			// mapping flips an axis.
			var boxWidth = Math.Abs(rectTopLeft.X - rectBottomRight.X) / 2.0f;
			var boxHeight = Math.Abs(rectTopLeft.Y - rectBottomRight.Y) / 2.0f;
			var arcCenter = new PointF(Math.Min(rectTopLeft.X, rectBottomRight.X) + boxWidth, Math.Min(rectTopLeft.Y, rectBottomRight.Y) + boxHeight);
			var arcStart = EllipsePoint(arcCenter, boxWidth, boxHeight, startAngle);
			var arcEnd = EllipsePoint(arcCenter, boxWidth, boxHeight, endAngle);
			// The pie starts at the centre and draws a radial line to the arc start. Closing the
			// figure adds the second radial line back to the centre.
			path.BeginFigure(arcCenter);
			path.AddLine(arcStart);
			path.AddArc(new ArcSegment
			{
				ArcSize = sweepAngle > 180 ? ArcSize.Large : ArcSize.Small,
				Point = arcEnd,
				RotationAngle = 0,
				Size = new SizeF(boxWidth, boxHeight),
				SweepDirection = SweepDirection.CounterClockwise
			});
			path.EndFigure(FigureEnd.Closed);

			var pen = _state.Pen;
			var penWidth = _state.TransformedPenWidth;
			if (_state.Brush != null)
				_graphics.FillPath(path, _state.Brush);
			if (pen.Color.A != 0 && penWidth > 0)
				_graphics.DrawPath(path, new Pen(pen) { Width = penWidth });
			path.Dispose();
		}

		private static PointF EllipsePoint(PointF center, float boxWidth, float boxHeight, float angle)
		{
			var radians = angle * Math.PI / 180.0;
			var x = center.X + boxWidth * Math.Cos(radians);
			var y = center.Y + boxHeight * Math.Sin(radians);
			return new PointF((float) x, (float) y);
		}

		private static float CalculateAngle(DrawBox box, PointF ptStart, PointF ptEnd, out float endAngle, out float strAngle)
		{
			var start = PointToAngle(box, ptStart);
			var end = PointToAngle(box, ptEnd);

			endAngle = NormalizeAngle(end);
			strAngle = NormalizeAngle(start);

			// The sweep runs from the end angle to the start angle, and a zero or negative
			// difference wraps by 360. With a start of 90 and an end of 0 the sweep is 90. With
			// identical start and end points the sweep is a full 360.
			var deltaAngle = strAngle - endAngle;
			if (deltaAngle <= 0)
				deltaAngle += 360.0f;
			return deltaAngle;
		}

		private static float NormalizeAngle(float angle)
		{
			// The angle is negated before wrapping into -180..180, which turns the upward Y angle
			// from PointToAngle into the downward Y of the surface. For example, 270 becomes -270
			// and then wraps to 90.
			var result = -angle;
			while (result > 180)
				result -= 360;
			while (result < -180)
				result += 360;
			return result;
		}

		private static float PointToAngle(DrawBox box, PointF point)
		{
			var horizon = (box.Left + box.Right) / 2;
			// The Y difference is taken as centre minus point so that "up" is a positive angle.
			// Atan covers only -90..90, so points left of the centre get 180 added. A point level
			// with the centre divides by zero, and the result is ±infinity before Atan, which
			// yields ±90.
			var result = (float) (Math.Atan(((box.Top + box.Bottom) / 2 - point.Y) / (point.X - horizon)) * 180 / Math.PI);
			if (point.X - horizon < 0)
				result += 180;
			return result;
		}

		public void DrawString(string text, Rectangle rcl, bool logical)
		{
			if (_isDisposed)
				return;

			var location = (PointF)rcl.Location;

			var font = _state.Font;

			var transform = _graphics.Transform;
			if (font.Escapement != 0)
			{
				var center = new Vector2(location.X, location.Y);
				// Escapement is in tenths of a degree, so dividing by 1800 rather than 180 gives
				// radians; 900 becomes π/2. The angle is negated and the rotation is centred on
				// the text origin, so the text turns about its anchor point.
				var transformMatrix = Matrix3x2.CreateRotation(-(float)(font.Escapement * Math.PI / 1800.0), center);
				// The rotation is combined into the surface transform rather than the points,
				// because the text layout is drawn at an untransformed location. The transform
				// captured above is restored after drawing.
				_graphics.Transform = Matrix3x2.Multiply(_graphics.Transform, Matrix3x2.Multiply(_state.Transform, transformMatrix));
			}
			else if (logical)
				location = _state.TransformPoint(location);

			var transformedSize = new PointF(0, font.Size);
			// Text in a WordPad document object keeps its nominal font size and skips the mapping
			// scale and the layout scale factors below.
			if (!IsWordpadDocObject)
			{
				transformedSize = _state.TransformPointScaleOnly(transformedSize);
				font = new FontDescriptor(font.Name, transformedSize.Y, font.Style, font.Decorations, font.IsVertical, font.Escapement);
			}

			var horizontalAlignment = TextAlignment.Leading;
			var verticalAlignment = ParagraphAlignment.Near;
			var wrap = false;
			// Alignment flags apply only when the text has a positive box. Otherwise the text is
			// anchored top-left at the location.
			if (rcl.Width > 0 && rcl.Height > 0)
			{
				// A baseline alignment is approximated by centring the text vertically.
				if ((TextAlign & GdiTextAlign.TA_BASELINE) == GdiTextAlign.TA_BASELINE)
					verticalAlignment = ParagraphAlignment.Center;
				else if ((TextAlign & GdiTextAlign.TA_BOTTOM) == GdiTextAlign.TA_BOTTOM)
					verticalAlignment = ParagraphAlignment.Far;


				if ((TextAlign & GdiTextAlign.TA_CENTER) == GdiTextAlign.TA_CENTER)
					horizontalAlignment = TextAlignment.Center;
				else if ((TextAlign & GdiTextAlign.TA_RIGHT) == GdiTextAlign.TA_RIGHT)
					horizontalAlignment = TextAlignment.Trailing;
			}

			// The right-to-left reading flag is passed on as the right-to-left layout setting, not
			// as wrapping.
			if ((TextAlign & GdiTextAlign.TA_RTLREADING) == GdiTextAlign.TA_RTLREADING)
				wrap = true;

			// create the text format
			var textFormat = CreateTextFormat(font, _state.TextColor, _fonts);

			// create the text layout
			var textLayout = CreateTextLayout(text, font, textFormat, rcl.Size, _graphics.Resolution, horizontalAlignment, verticalAlignment, wrap, _fonts);
			if(!IsWordpadDocObject)
			{
				// The unit scale of the mapping drives both the glyph size and the line spacing. X
				// scales the spacing and Y scales the size.
				var scale = _state.ScaleTransformPoint(new PointF(1, 1));
				var spacing = scale.X;
				var sizeFactor = scale.Y;
				textLayout.FontScaleFactor = sizeFactor;
				textLayout.LineSpacingScaleFactor = spacing;
			}

			//we do not allow width or height to be zero in the text box, so we'll run a perform layout
			//that allows grapecity to calculate the appropriate width/height.
			textLayout.PerformLayout(false);

			// draw the layout
			_graphics.DrawTextLayout(textLayout, location);

			// Restores the transform saved before any escapement rotation, so later records are
			// not drawn rotated.
			_graphics.Transform = transform;
		}

		private static TextLayout CreateTextLayout(
			string text,
			FontDescriptor font,
			TextFormat textFormat,
			SizeF size,
			float dpi,
			TextAlignment horizontalAlignment,
			ParagraphAlignment verticalAlignment,
			bool rtl,
			IFontProvider fonts)
		{
			TextLayout textLayout = new TextLayout(dpi);
			textLayout.LastLineIsEndOfParagraph = true;

			//for vertical text GDI+ layouts in the different direction
			if (font.IsVertical)
			{
				textLayout.FlowDirection = rtl ? FlowDirection.VerticalRightToLeft : FlowDirection.VerticalLeftToRight;
				textLayout.RightToLeft = false;
			}
			else
			{
				textLayout.FlowDirection = FlowDirection.TopToBottom;
				textLayout.RightToLeft = rtl;
			}

			//any zero dimension will revert to automatic when we perform layout
			if (size.Width > 0 && size.Height > 0)
			{
				textLayout.MaxWidth = size.Width;
				textLayout.MaxHeight = size.Height;
			}
			// Text never wraps, matching single-line metafile text output.
			textLayout.WrapMode = WrapMode.NoWrap;
			textLayout.TextAlignment = horizontalAlignment;
			textLayout.ParagraphAlignment = verticalAlignment;
			if (fonts != null)
			{
				textLayout.FontCollection = fonts.GetFonts(font.Name, (font.Style & FontStyle.Bold) != 0, (font.Style & FontStyle.Italic) != 0);
				textLayout.FontFallbackScope = fonts.Scope;
			}
			textLayout.TabStops = null;
			textLayout.Append(text, textFormat);
			return textLayout;
		}

		private static TextFormat CreateTextFormat(FontDescriptor font, Color textColor, IFontProvider fonts)
		{
			var textFormat = new TextFormat
			{
				FontSize = font.Size,
				FontSizeInGraphicUnits = false,
				ForeColor = textColor,
				TextDecorations = font.Decorations
			};
			var fontList = fonts?.GetFonts(font.Name, (font.Style & FontStyle.Bold) != 0, (font.Style & FontStyle.Italic) != 0);
			// The first provided font is preferred. Without a provider or any match, the font is
			// looked up by name.
			if (fontList != null && fontList.Count > 0)
				textFormat.Font = fontList[0];
			else
				textFormat.FontName = font.Name;

			textFormat.FontBold = font.Style.HasFlag(FontStyle.Bold);
			textFormat.FontItalic = font.Style.HasFlag(FontStyle.Italic);

			return textFormat;
		}
	}
}
