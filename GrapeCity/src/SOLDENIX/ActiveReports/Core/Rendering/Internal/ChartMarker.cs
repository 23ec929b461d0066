/*
 * ChartMarker holds a marker's settings (type, size, fill, outline, 3D flag, label) and draws the
 * marker centred on a given point through a Viewport3D. CreateMarkerObject builds the shape once
 * and keeps it in markerShape. For 3D square and triangle markers the shape is a Box3D or a
 * three-sided PyramidShape; otherwise it is a MarkerShape2. The Type, Backdrop, Line and Is3D
 * setters clear that cache so the next Draw rebuilds it, while size and position are written into
 * the cached shape on every call. MarkerShape2 turns position and size into polygon vertices, line
 * segments or ellipses in RenderContent.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Usage for custom marker for StdChart.
	/// </summary>
    internal sealed class ChartMarker : InteractiveElement2 {
		#region ~Constructors

		#endregion

		#region ~Enums
		internal enum MarkerType {
			None,
			Point,
			Square,
			Circle,
			Triangle,
			InvTriangle,
			Diamond,
			Pyramid,
			Cross,
			Plus
		}
		#endregion

		#region ~Methods

		#region -privates

		/// <summary>
		/// Returns null when there is nothing to paint: no type, zero size, or neither fill nor
		/// outline. Otherwise it builds a square region of side Size centred on where, for example
		/// where (10,10) with Size 6 gives (7,7,6,6), and fits the backdrop to it.
		/// </summary>
		private Drawable CreateMarkerObject(PointF where) {
			if (this.Type == MarkerType.None || Size == 0.0f || (Backdrop == null && this.Line == null))
				return null;

			RectangleF rcMarkerRegion = new RectangleF(where, SizeF.Empty);
			rcMarkerRegion.Inflate(this.Size / 2, this.Size / 2);
			if (Backdrop != null)
				Backdrop.FitToRectangle(rcMarkerRegion);

			if (Is3D) {
				if (this.Type == MarkerType.Square) {
					// A cached shape is reused here. Changing Type or Is3D clears the cache, so a
					// cached shape was built for the same marker kind.
					Box3D sqr = markerShape == null ? new Box3D(this.Line, Backdrop, RectangleF.Empty) : markerShape as Box3D;
					// The depth equals the marker width, and the Z offset is half that depth.
					sqr.Depth = this.Size;
					sqr.OffsetZ = sqr.Depth / 2;
					sqr.Bounds = rcMarkerRegion;
					markerShape = sqr;
				} else if (Type == MarkerType.Triangle) {
					PyramidShape cone = markerShape == null ? new PyramidShape(this.Line, Backdrop, RectangleF.Empty) : markerShape as PyramidShape;
					cone.Bounds = rcMarkerRegion;
					// The vertex count and top radius are set only when the pyramid is first built
					// and stay on the cached object. Bounds are refreshed on every call.
					if (markerShape == null) {
						cone.VertexCount = 3;
						cone.TopRadiusFactor = 0;
						markerShape = cone;
					}
				}
			} // Is3D

			// Reached for every 2D marker and for 3D types other than Square and Triangle. When
			// the cache holds a 3D shape, the as-cast below yields null and the shape is left
			// unchanged.
			if (markerShape == null) {
                MarkerShape2 shape = new MarkerShape2(this.Type, where, this.Size);
				shape.LineStyle = this.Line;
				shape.FillStyle = this.Backdrop;
				markerShape = shape;
			} else {
				MarkerShape2 shape = markerShape as MarkerShape2;
				if (shape != null) {
					shape.Position = where;
					shape.Size = this.Size;
				}
			}

			Debug.Assert(markerShape != null);
			return markerShape;
		}
		#endregion

		#region ~Privates
		#endregion

		#region ~Publics
		/// <summary>
		/// Does nothing unless Visible. Anti-aliasing is set before the marker and label are drawn
		/// and reset afterwards with the same mode. The label receives the marker size as its
		/// offset only when a marker type is set, and 0 otherwise.
		/// </summary>
		public void Draw(Viewport3D context, PointF where, string text, LabelOptions labelOptions) {
            if (Visible) {
                context.SetAntiAlias(antiAliasMode);
                Drawable obj = CreateMarkerObject(where);
                if (obj != null) context.Draw(obj);

                if (label != null) {
                    //in3dContext canvas should be turned off forcefully
                    bool preserveColorOnTransform = context.PreserveColorOnTransform;
                    // The previous PreserveColorOnTransform value is restored after the label is
                    // drawn, so the change stays local to the label.
                    context.PreserveColorOnTransform = false;
                    label.Draw(context, where, text, Type != MarkerType.None ? Size : 0.0f, labelOptions);
                    context.PreserveColorOnTransform = preserveColorOnTransform;
                }
                context.ResetAntiAlias(antiAliasMode);
            }
        }
        #endregion
        #endregion

        #region ~Properties

		#region -Public
		public bool Visible {
			get { return visible; }
			set { visible = value; }
		}
		
		public float Size {
			get { return size; }
			// Negative sizes are clamped to 0, and CreateMarkerObject then returns null.
			set { if (value < 0) value = 0; size = value; }
		}
		
		public MarkerType Type {
			get { return type; }
			// Clearing markerShape forces CreateMarkerObject to build a new shape of the new type.
			set { if (type != value) { type = value; markerShape = null; } }
		}
		
		public BackdropFill Backdrop {
			get { return backdrop; }
			set { if (backdrop != value) { backdrop = value; markerShape = null; } }
		}
		
		public Pen2 Line {
			get { return line; }
			set { if (line != value) { line = value; markerShape = null; } }
		}

		public MarkerLabel Label {
			get { return label; }
			set { label = value; }
		}

		public bool Is3D {
			get { return is3D; }
			set { if (is3D != value) { is3D = value; markerShape = null; } }
		}
		#endregion
		#endregion

		#region ~Members

		#region Instance
		private bool visible;

		/// <summary>
		/// Markers start at size 5 until a caller sets another.
		/// </summary>
		private float size = 5f;

		private MarkerType type;

		private BackdropFill backdrop;

		private Pen2 line;

		private MarkerLabel label;

		private bool is3D;

		/// <summary>
		/// Cached drawable shared across Draw calls; it is rebuilt only after a setter clears it.
		/// </summary>
		private Drawable markerShape;

		#endregion
		#endregion
	}

	//Helper class for internal manipulations
	internal class MarkerShape2 : Drawable {

		//position of the marker
		PointF ptPosition = new PointF(0, 0);
		
		//size of the marker
		float szMarkerSize;
		
		BackdropFill fillStyle;
		
		Pen2 lineStyle;

		ChartMarker.MarkerType markerType;
    
		/// <summary>
		/// Only type, position and size are set here. Fill and outline are assigned afterwards
		/// through FillStyle and LineStyle.
		/// </summary>
		public MarkerShape2(ChartMarker.MarkerType type, PointF position, float size) {
		  ptPosition = position;
		  markerType = type;
		  szMarkerSize = size;
		}
    
		//repositions the marker
		public PointF Position {
		  get { return ptPosition; }
		  set { ptPosition = value; }
		}
    
		//resizes the marker
		public float Size {
		  get { return szMarkerSize; }
		  set { szMarkerSize = value; }
		}
    
		public ChartMarker.MarkerType Type {
		  get { return markerType; }
		  set { markerType = value; }
		}
    
		public BackdropFill FillStyle {
		  get { return fillStyle; }
		  set { fillStyle = value; }
		}

		public Pen2 LineStyle {
		  get { return lineStyle; }
		  set { lineStyle = value; }
		}

		/// <summary>
		/// 0.5/√3 ≈ 0.2887 is the ratio of an equilateral triangle's inradius to its side.
		/// </summary>
		static readonly float CTRIANGLE_CENTER = 0.5f / (float)Math.Sqrt(3d);

		protected override void RenderContent(Viewport3D context) {
		  if (Size == 0f || Type == ChartMarker.MarkerType.None || FillStyle == null && LineStyle == null)
			return;      

		  PointF[] points = null;
		  
		  float fHalfSize = Size / 2;
		  
		  // For Size 10, fOffset ≈ 10 × 0.2887 × 0.88 ≈ 2.54. The triangle spans 2·fOffset on one
		  // side of the centre and fOffset on the other, a height of about 7.62, which is 0.88 of
		  // the equilateral height 8.66.
		  float fOffset = Size * CTRIANGLE_CENTER * 0.88f;
    
		  // The corners of the bounding square of side Size around Position. They serve as the
		  // Square polygon and as the fill-fitting area.
		  PointF[] rcShape = new PointF[]
		  {
			new PointF(Position.X - fHalfSize, Position.Y - fHalfSize),
			new PointF(Position.X + fHalfSize, Position.Y - fHalfSize),
			new PointF(Position.X + fHalfSize, Position.Y + fHalfSize),
			new PointF(Position.X - fHalfSize, Position.Y + fHalfSize)
		  };

		  if (FillStyle != null) {
			FillStyle.FitToRectangle(rcShape);

			// Flip offset for 2D shape when backdrop fitting is not requested.
			if (!FillStyle.IsFitRequested) {
			  // Negating the offset mirrors the Triangle, Pyramid and InvTriangle vertices
			  // vertically. LegendItem2 clears IsFitRequested before drawing markers, so legend
			  // markers take this mirrored form.
			  fOffset = -fOffset;
			}
		  }

		  // Square, the triangles and Diamond only collect vertices, which are filled and outlined
		  // below. Cross and Plus draw two open segments and need a LineStyle. Circle and Point
		  // draw a full 0 to 2π sector directly.
		  switch (Type) {
			  case ChartMarker.MarkerType.Square:
				points = rcShape;
				break;

			  case ChartMarker.MarkerType.Triangle:
			  case ChartMarker.MarkerType.Pyramid:
				points = new PointF[] {                  
				  new PointF (Position.X, Position.Y + 2 * fOffset),
				  new PointF (Position.X + fHalfSize, Position.Y - fOffset),
				  new PointF (Position.X - fHalfSize, Position.Y - fOffset)
				};
				break;

			  case ChartMarker.MarkerType.InvTriangle:                  // triangle     v
				points = new PointF[] {                                 //              ^
				  new PointF (Position.X, Position.Y - 2 * fOffset),
				  new PointF (Position.X + fHalfSize, Position.Y + fOffset),
				  new PointF (Position.X - fHalfSize, Position.Y + fOffset)
				};
				break;

			  case ChartMarker.MarkerType.Diamond:                      // rhombus
				points = new PointF[] {
				  new PointF (Position.X, Position.Y - fHalfSize),
				  new PointF (Position.X + fHalfSize, Position.Y),
				  new PointF (Position.X, Position.Y + fHalfSize),
				  new PointF (Position.X - fHalfSize, Position.Y)
				};
				break;

			  case ChartMarker.MarkerType.Cross:
				if (LineStyle != null) {
				  PointF[] crossUp = new PointF[] {
					new PointF (Position.X - fHalfSize, Position.Y - fHalfSize),
					new PointF(Position.X + fHalfSize, Position.Y + fHalfSize)
				  };
				  PointF[] crossDown = new PointF[] {
					new PointF (Position.X - fHalfSize, Position.Y + fHalfSize),
					new PointF(Position.X + fHalfSize, Position.Y - fHalfSize)
				  };
				  context.DrawPolygon(LineStyle, crossUp, false);
				  context.DrawPolygon(LineStyle, crossDown, false);
				}
				break;

			  case ChartMarker.MarkerType.Plus:
				// draw line segments
				if (LineStyle != null) {				  
				  PointF[] plusLeft = new PointF[] { 
					new PointF (Position.X - fHalfSize, Position.Y ),
					new PointF(Position.X + fHalfSize, Position.Y)
				  };
				  PointF[] plusDown = new PointF[] { 
					new PointF (Position.X, Position.Y + fHalfSize),
					new PointF(Position.X, Position.Y - fHalfSize)
				  };
				  context.DrawPolygon(LineStyle, plusLeft, false);
				  context.DrawPolygon(LineStyle, plusDown, false);				  
				}
				break;

			  case ChartMarker.MarkerType.Circle:
				// draw ellipse
				context.FillSectorBackdrop(LineStyle,
					FillStyle,
					Position, 
					0.0f,
					0.0f,
					fHalfSize, 
					fHalfSize, 
					0.0F, 
					2F * (float)Math.PI, 
					false);				 
				break;

			  // The Point marker is a disc filled with the outline colour and drawn with no
			  // outline. It is skipped when no LineStyle exists.
			  case ChartMarker.MarkerType.Point:
				// draw filled ellipse with the line color, which needs a line style

				if (LineStyle != null)
					context.FillSectorBackdrop(null,
						new BackdropFill(LineStyle.Color),
						Position, 
						0.0f, 
						0.0f, 
						fHalfSize, 
						fHalfSize, 
						0.0F, 
						2F * (float)Math.PI, 
						true);				
				break;
			}

			// points is set only for Square, Triangle, Pyramid, InvTriangle and Diamond. The fill
			// is drawn first so the closed outline lies on top of it.
			if (points != null) {
			  if (FillStyle != null) {
				context.FillPolygonBackdrop(FillStyle, points);
			  }

			  if (LineStyle != null) {
				context.DrawPolygon(LineStyle, points, true);
			  }
			}
		  }
		}
}
