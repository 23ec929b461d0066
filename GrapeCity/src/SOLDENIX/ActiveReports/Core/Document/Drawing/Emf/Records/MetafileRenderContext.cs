/*
 * Holds the drawing state used while replaying metafile records: a ContextState of GDI-style
 * attributes (brush, pen, font, colors, mapping mode, window and viewport extents and origins),
 * plus the current path, current point, a handle table, a clip stack and two matrices. Save pushes
 * a copy of the attributes with the current clip count, and Restore pops back to an earlier copy
 * and returns that count. SaveHandleTable and RestoreHandleTable stack the handle table the same
 * way and dispose objects the restored table no longer holds. TransformPoint and TransformPoints
 * map logical points through the window-to-viewport ratio in AnIsotropic mode and then through
 * Transform; a vertical font skips both steps. ScaleTransform is applied only by
 * ScaleTransformPoint and ScaleTransformPoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Tools;
using GrapeCity.Documents.Text;
using Brush = GrapeCity.Documents.Drawing.Brush;
using Color = System.Drawing.Color;
using DrawingExtensions = GrapeCity.Documents.Drawing.Extensions;
using FontStyle = GrapeCity.Documents.Text.FontStyle;
using Pen = GrapeCity.Documents.Drawing.Pen;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class MetafileRenderContext : IDisposable
	{
		/// <summary>
		/// A value type, so pushing or assigning it copies every field; the context's setters
		/// change only the live copy and leave pushed snapshots as they were. Brush is copied as a
		/// reference, so a snapshot and the live state can share one brush object.
		/// </summary>
		public struct ContextState
		{
			public Brush Brush;

			public FontDescriptor Font;

			public Pen Pen;

			public MapMode MapMode;

			public Color TextColor;

			public Color BackColor;

			public GdiTextAlign TextAlign;

			public GdiBackgroundFillMode BackgroundFillMode;

			public GdiPolyFillMode PolyFillMode;

			public Size WindowExtent;

			public Size ViewportExtent;

			public Point WindowOrigin;

			public Point ViewportOrigin;

			public ROP2 Rop2;

			/// <summary>
			/// Number of entries on Clips when this state was saved; Restore returns it and
			/// ResetClip zeroes the live value.
			/// </summary>
			public int ClipCount;

			public ContextState(Brush brush, FontDescriptor font, Pen pen, MapMode mapMode, Color textColor, Color backColor, GdiTextAlign textAlign, GdiBackgroundFillMode backgroundFillMode, GdiPolyFillMode polyFillMode, Size windowExtent, Size viewportExtent, Point windowOrg, Point viewportOrg, ROP2 dwRop, int clipCount)
			{
				this.Brush = brush;
				this.Font = font;
				this.Pen = pen;
				this.MapMode = mapMode;
				this.TextColor = textColor;
				this.BackColor = backColor;
				this.TextAlign = textAlign;
				this.BackgroundFillMode = backgroundFillMode;
				this.PolyFillMode = polyFillMode;
				this.WindowExtent = windowExtent;
				this.ViewportExtent = viewportExtent;
				this.WindowOrigin = windowOrg;
				this.ViewportOrigin = viewportOrg;
				this.Rop2 = dwRop;
				this.ClipCount = clipCount;
			}

			/// <summary>
			/// Copies every field but replaces ClipCount with the caller's value; Save passes
			/// Clips.Count.
			/// </summary>
			public ContextState Snapshot(int clipCount)
			{
				return new ContextState(Brush, Font, Pen, MapMode, TextColor, BackColor, TextAlign, BackgroundFillMode, PolyFillMode, WindowExtent, ViewportExtent, WindowOrigin, ViewportOrigin, Rop2, clipCount);
			}
		}

		/// <summary>
		/// Kept as a field, not a property, so setters such as state.Pen = value change it in place
		/// instead of a temporary copy.
		/// </summary>
		private ContextState state;

		private byte[] mask;

		private IPath currentPath;

		private bool isPathUnderConstruction;

		private PointF currentPoint;

		private SizeF frame;

		/// <summary>
		/// Objects addressed by position; SaveHandleTable copies the list but not its objects, so
		/// saved and live lists can hold the same instances.
		/// </summary>
		private ArrayList handleTable = new ArrayList();

		private readonly Stack<ArrayList> handleTableStack = new Stack<ArrayList>();

		/// <summary>
		/// Applied by the point-mapping methods after the AnIsotropic window-to-viewport step.
		/// </summary>
		private Matrix3x2 transform = Matrix3x2.Identity;

		/// <summary>
		/// Used only by ScaleTransformPoint and ScaleTransformPoints, never combined with
		/// transform.
		/// </summary>
		private Matrix3x2 scaleTransform = Matrix3x2.Identity;

		private readonly Stack<ContextState> stateStack = new Stack<ContextState>();

		private readonly Stack<IClipRegion> clips = new Stack<IClipRegion>();

		public MetafileRenderContext()
		{
			// Defaults: black solid brush and pen, 9-point Arial, Text map mode, black text on
			// white, transparent background, winding fill, empty extents and origins, no saved
			// clips.
			state = new ContextState(new SolidBrush(Color.Black), new FontDescriptor("Arial", 9f, FontStyle.Regular, TextDecorations.None, vertical: false, 0), new Pen(Color.Black), MapMode.Text, Color.Black, Color.White, GdiTextAlign.TA_TOP, GdiBackgroundFillMode.Transparent, GdiPolyFillMode.Winding, Size.Empty, Size.Empty, Point.Empty, Point.Empty, ROP2.NOP, 0);
		}

		public void Save()
		{
			stateStack.Push(state.Snapshot(clips.Count));
		}

		/// <summary>
		/// A negative value pops that many states, so -1 returns to the last Save. A positive value
		/// pops until that many entries remain: with 3 saved and relative 1 it pops twice and
		/// leaves the second saved state live. Zero or an empty stack changes nothing. A negative
		/// value larger in size than the stack count makes Stack.Pop throw
		/// InvalidOperationException.
		/// </summary>
		public int Restore(int relative)
		{
			int count = stateStack.Count;
			if (count > 0)
			{
				if (relative < 0)
				{
					for (int i = relative; i < 0; i++)
					{
						state = stateStack.Pop();
					}
				}
				else if (relative > 0)
				{
					for (int j = count; j > relative; j--)
					{
						state = stateStack.Pop();
					}
				}
			}
			// Returns the clip count that Save recorded for the state now live, or the unchanged
			// live count if nothing was popped.
			return state.ClipCount;
		}

		public void SaveHandleTable()
		{
			ArrayList arrayList = new ArrayList();
			// Shallow copy: later adds or removals on the live table do not touch the stacked
			// list, but both refer to the same objects.
			foreach (object handleTable in HandleTable)
			{
				arrayList.Add(handleTable);
			}
			handleTableStack.Push(arrayList);
		}

		/// <summary>
		/// Disposes every IDisposable in the live table before swapping in the saved one. Objects
		/// that appear in both lists are kept, since the restored table still references them.
		/// With nothing saved, this does nothing.
		/// </summary>
		public void RestoreHandleTable()
		{
			if (handleTableStack.Count <= 0)
			{
				return;
			}
			ArrayList saved = handleTableStack.Pop();
			foreach (object handle in handleTable)
			{
				if (handle is IDisposable disposable && !saved.Contains(handle))
				{
					disposable.Dispose();
				}
			}
			handleTable = saved;
		}

		public byte[] Mask
		{
			get
			{
				return mask;
			}
			set
			{
				mask = value;
			}
		}

		public Stack<IClipRegion> Clips => clips;

		public ArrayList HandleTable => handleTable;

		public IPath CurrentPath
		{
			get
			{
				return currentPath;
			}
			set
			{
				currentPath = value;
			}
		}

		public bool IsPathUnderConstruction
		{
			get
			{
				return isPathUnderConstruction;
			}
			set
			{
				isPathUnderConstruction = value;
			}
		}

		public PointF CurrentPoint
		{
			get
			{
				return currentPoint;
			}
			set
			{
				currentPoint = value;
			}
		}

		public SizeF Frame
		{
			get
			{
				return frame;
			}
			set
			{
				frame = value;
			}
		}

		public Matrix3x2 Transform
		{
			get
			{
				return transform;
			}
			set
			{
				transform = value;
			}
		}

		public Matrix3x2 ScaleTransform
		{
			get
			{
				return scaleTransform;
			}
			set
			{
				scaleTransform = value;
			}
		}

		public Pen Pen
		{
			get
			{
				return state.Pen;
			}
			set
			{
				state.Pen = value;
			}
		}

		public FontDescriptor Font
		{
			get
			{
				return state.Font;
			}
			set
			{
				state.Font = value;
			}
		}

		public Brush Brush
		{
			get
			{
				return state.Brush;
			}
			set
			{
				state.Brush = value;
			}
		}

		public ROP2 Rop2
		{
			get
			{
				return state.Rop2;
			}
			set
			{
				state.Rop2 = value;
			}
		}

		public MapMode MapMode
		{
			get
			{
				return state.MapMode;
			}
			set
			{
				state.MapMode = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return state.TextColor;
			}
			set
			{
				state.TextColor = value;
			}
		}

		public Color BackColor
		{
			get
			{
				return state.BackColor;
			}
			set
			{
				state.BackColor = value;
			}
		}

		public GdiTextAlign TextAlign
		{
			get
			{
				return state.TextAlign;
			}
			set
			{
				state.TextAlign = value;
			}
		}

		public GdiBackgroundFillMode BackgroundFillMode
		{
			get
			{
				return state.BackgroundFillMode;
			}
			set
			{
				state.BackgroundFillMode = value;
			}
		}

		public GdiPolyFillMode PolyFillMode
		{
			get
			{
				return state.PolyFillMode;
			}
			set
			{
				state.PolyFillMode = value;
			}
		}

		public Size WindowExtent
		{
			get
			{
				return state.WindowExtent;
			}
			set
			{
				state.WindowExtent = value;
			}
		}

		public Size ViewportExtent
		{
			get
			{
				return state.ViewportExtent;
			}
			set
			{
				state.ViewportExtent = value;
			}
		}

		public Point WindowOrigin
		{
			get
			{
				return state.WindowOrigin;
			}
			set
			{
				state.WindowOrigin = value;
			}
		}

		public Point ViewportOrigin
		{
			get
			{
				return state.ViewportOrigin;
			}
			set
			{
				state.ViewportOrigin = value;
			}
		}

		/// <summary>
		/// Changes only the live state's count; snapshots on the stack and the Clips stack itself
		/// are left as they are.
		/// </summary>
		public void ResetClip()
		{
			state.ClipCount = 0;
		}

		/// <summary>
		/// Releases only the current path; objects in HandleTable are not disposed here.
		/// </summary>
		public void Dispose()
		{
			CurrentPath?.Dispose();
		}

		/// <summary>
		/// Example: pen width 2 in AnIsotropic with viewport width 100 and window width 200 gives
		/// 1; with Transform.M11 0.5 that becomes 0.5, which the lower bound raises to 1.
		/// </summary>
		public float TransformedPenWidth
		{
			get
			{
				double width = Pen.Width;
				if (MapMode == MapMode.AnIsotropic)
				{
					// Window extent starts as Size.Empty; a zero width gives an infinite or NaN
					// double instead of an exception.
					width = width * (double)ViewportExtent.Width / (double)WindowExtent.Width;
				}
				// Only M11 of the world transform is used, so a rotation or a separate vertical
				// scale does not reach the width.
				width = width * (double)Transform.M11 * (double)GetScaleX();
				if (width < 1.0)
				{
					width = 1.0;
				}
				return (float)width;
			}
		}

		private float GetScaleX()
		{
			switch (MapMode)
			{
				case MapMode.AnIsotropic:
					return 1f;
				case MapMode.Text:
					return 1f;
				default:
					return 1f;
			}
		}

		private float GetScaleY()
		{
			switch (MapMode)
			{
				case MapMode.AnIsotropic:
					return 1f;
				case MapMode.Text:
					return 1f;
				default:
					return 1f;
			}
		}

		public PointF ScaleTransformPoint(PointF point)
		{
			return DrawingExtensions.Transform(scaleTransform, point);
		}

		public void ScaleTransformPoints(PointF[] points)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = DrawingExtensions.Transform(scaleTransform, points[i]);
			}
		}

		/// <summary>
		/// With a vertical font the window mapping and Transform are both skipped and the point is
		/// returned in its own coordinates.
		/// </summary>
		public PointF TransformPoint(PointF point)
		{
			if (!Font.IsVertical)
			{
				point = ApplyWorldTransform(point);
			}
			float scaleX = GetScaleX();
			float scaleY = GetScaleY();
			point.X *= scaleX;
			point.Y *= scaleY;
			return point;
		}

		/// <summary>
		/// For AnIsotropic, the window-to-viewport mapping is (p - windowOrg) *
		/// viewportExt / windowExt + viewportOrg. For example, x 10, origins 0 and 5, extents 200/100 give
		/// 2*(10-5) = 10. The world transform is applied after that mapping.
		/// </summary>
		private PointF ApplyWorldTransform(PointF point)
		{
			if (MapMode == MapMode.AnIsotropic)
			{
				float windowX = (float)state.WindowOrigin.X;
				float windowY = (float)state.WindowOrigin.Y;
				// Float division, so a zero window extent yields infinity or NaN coordinates
				// rather than throwing.
				float ratioX = (float)state.ViewportExtent.Width / (float)state.WindowExtent.Width;
				float ratioY = (float)state.ViewportExtent.Height / (float)state.WindowExtent.Height;
				point = new PointF((point.X - windowX) * ratioX + (float)state.ViewportOrigin.X, (point.Y - windowY) * ratioY + (float)state.ViewportOrigin.Y);
			}
			return DrawingExtensions.Transform(transform, point);
		}

		/// <summary>
		/// Same mapping as TransformPoint applied in place to every element, with the ratios worked
		/// out once for the whole array; an empty array returns at once.
		/// </summary>
		public void TransformPoints(PointF[] points)
		{
			int count = points.Length;
			if (count == 0)
			{
				return;
			}
			if (!Font.IsVertical)
			{
				if (MapMode == MapMode.AnIsotropic)
				{
					float windowX = (float)state.WindowOrigin.X;
					float windowY = (float)state.WindowOrigin.Y;
					float ratioX = (float)state.ViewportExtent.Width / (float)state.WindowExtent.Width;
					float ratioY = (float)state.ViewportExtent.Height / (float)state.WindowExtent.Height;
					for (int i = 0; i < count; i++)
					{
						points[i] = new PointF((points[i].X - windowX) * ratioX + (float)state.ViewportOrigin.X, (points[i].Y - windowY) * ratioY + (float)state.ViewportOrigin.Y);
					}
				}
				for (int j = 0; j < count; j++)
				{
					points[j] = DrawingExtensions.Transform(transform, points[j]);
				}
			}
			float scaleX = GetScaleX();
			float scaleY = GetScaleY();
			for (int k = 0; k < count; k++)
			{
				points[k].X *= scaleX;
				points[k].Y *= scaleY;
			}
		}

		/// <summary>
		/// Maps only the top-left and bottom-right corners and rebuilds from them with FromLTRB; if
		/// the mapping mirrors an axis, e.g. M11 of -1, left ends up right of right and the width
		/// comes out negative.
		/// </summary>
		public RectangleF TransformRectangle(RectangleF rect)
		{
			PointF[] corners = new PointF[2]
			{
				rect.Location,
				new PointF(rect.Right, rect.Bottom)
			};
			TransformPoints(corners);
			return RectangleF.FromLTRB(corners[0].X, corners[0].Y, corners[1].X, corners[1].Y);
		}

		/// <summary>
		/// Unlike TransformRectangle, neither the window mapping nor Transform is applied, and the
		/// vertical-font check is not consulted.
		/// </summary>
		public RectangleF TransformRectangleToInches(RectangleF rect)
		{
			PointF[] corners = new PointF[2]
			{
				rect.Location,
				new PointF(rect.Right, rect.Bottom)
			};
			ScalePoints(corners);
			return RectangleF.FromLTRB(corners[0].X, corners[0].Y, corners[1].X, corners[1].Y);
		}

		private void ScalePoints(PointF[] points)
		{
			float scaleX = GetScaleX();
			float scaleY = GetScaleY();
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X *= scaleX;
				points[i].Y *= scaleY;
			}
		}

		/// <summary>
		/// Subtracting the mapped origin removes the translation parts (viewport origin and matrix
		/// offset), leaving the scale and rotation. Example: Transform scaling by 2 and moving by
		/// (50,20) maps (3,4) to (56,28) and the origin to (50,20), giving (6,8). The vertical-font
		/// check is not applied here.
		/// </summary>
		public PointF TransformPointScaleOnly(PointF point)
		{
			point = ApplyWorldTransform(point);
			PointF point2 = ApplyWorldTransform(PointF.Empty);
			return point - new SizeF(point2);
		}
	}
}
