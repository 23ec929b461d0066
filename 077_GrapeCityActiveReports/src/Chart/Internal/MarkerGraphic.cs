/*
 * Scene item that draws one data-point marker centred at Position, with Size as its full width.
 * Square, triangle and diamond shapes are built as polygons, filled with FillStyle and outlined
 * with LineStyle. Cross uses only lines, Circle a full sector, and Point a disc filled with the
 * line colour. SeriesMarker creates these items.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>This element draws data points (for charts).</summary>
	internal class MarkerGraphic : SceneItem { // internal
		
		private PointF position = new PointF(0f, 0f);
		private float size;
		private Backdrop fillStyle;
		private GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
		private SeriesMarker.MarkerType type;

		/// <summary>
		/// 1/(2·√3) ≈ 0.2887 is the distance from the centre of a unit-sided equilateral triangle
		/// to a side. With the 0.88 factor, Size 10 gives halfHeight ≈ 2.54, so the apex sits about
		/// 5.1 from the centre and the base 2.54 on the other side.
		/// </summary>
		private static readonly float CTRIANGLE_CENTER = 0.5f/(float)System.Math.Sqrt(3);

		public System.Drawing.PointF Position {
			get { return position; }
			set { position = value; }
		}

		public float Size {
			get { return size; }
			set { size = value; }
		}

		public SeriesMarker.MarkerType Type {
			get { return type; }
			set { type = value; }
		}

		public Backdrop FillStyle {
			get { return this.fillStyle; }
			set { this.fillStyle = value; }
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle {
			get { return this.lineStyle; }
			set { this.lineStyle = value; }
		}

		public MarkerGraphic(SeriesMarker.MarkerType type, System.Drawing.PointF position, float size) {
			this.position = position;
			this.type = type;
			this.size = size;
		}

		protected override void DrawContent(ProjectionRenderer device){
			// Nothing is drawn for zero size, type None, or when there is neither fill nor line.
			if(Size == 0 || Type == SeriesMarker.MarkerType.None || (fillStyle == null && lineStyle == null)) {
				return;
			}

			PointF[] points = null;
			float halfsize = Size / 2;
			float halfHeight = Size * CTRIANGLE_CENTER * 0.88f;	//factor for effective size
			PointF[] rect = new PointF[]
			{
				new PointF(Position.X - halfsize, Position.Y - halfsize),
				new PointF(Position.X + halfsize, Position.Y - halfsize),
				new PointF(Position.X + halfsize, Position.Y + halfsize),
				new PointF(Position.X - halfsize, Position.Y + halfsize)
			};
			if(this.FillStyle != null) {
				// The fill is fitted to the bounding square for every shape, before the shape is
				// chosen.
				this.FillStyle.FitToRectangle(rect);
			}
			// Without an inverted-Y fill, halfHeight turns negative, putting the Triangle and
			// Pyramid apex at a smaller Y and the InvTriangle apex at a larger Y; an inverted fill
			// swaps them.
			if(this.FillStyle == null || !this.FillStyle.IsInvertedY) {
			    halfHeight = -halfHeight;
			}
			switch(Type) {
				case SeriesMarker.MarkerType.Square:
					points = rect;
					break;
				case SeriesMarker.MarkerType.Triangle:
				case SeriesMarker.MarkerType.Pyramid:
					points = new PointF[]{
							new PointF(Position.X, Position.Y + 2 * halfHeight),
							new PointF(Position.X + halfsize, Position.Y - halfHeight),
							new PointF(Position.X - halfsize, Position.Y - halfHeight),
						};
					break;
				case SeriesMarker.MarkerType.InvTriangle:
					points = new PointF[]{
							new PointF(Position.X, Position.Y - 2 * halfHeight),
							new PointF(Position.X + halfsize, Position.Y + halfHeight),
							new PointF(Position.X - halfsize, Position.Y + halfHeight),
						};
					break;
				case SeriesMarker.MarkerType.Diamond:
					points = new PointF[]{
							new PointF(Position.X, Position.Y - halfsize),
							new PointF(Position.X + halfsize, Position.Y),
							new PointF(Position.X, Position.Y + halfsize),
							new PointF(Position.X - halfsize, Position.Y)
						};
					break;
				case SeriesMarker.MarkerType.Cross:
					// Cross is only the square's two diagonals, so it needs a LineStyle and
					// ignores the fill.
					if(LineStyle != null) {
						PointF[] pointsFirst = new PointF[]{
                                    new PointF(Position.X - halfsize, Position.Y - halfsize),
                                    new PointF(Position.X + halfsize, Position.Y + halfsize),
                                };
						PointF[] pointsSecond = new PointF[]{
                                    new PointF(Position.X - halfsize, Position.Y + halfsize),
                                    new PointF(Position.X + halfsize, Position.Y - halfsize),
                                };

						device.DrawPolyline(this.LineStyle, pointsFirst, false);
						device.DrawPolyline(this.LineStyle, pointsSecond, false);
					}
					break;
				case SeriesMarker.MarkerType.Circle:
					// A full 2π sweep with radius halfsize, filled and outlined by the current
					// styles.
					device.FillSector(this.LineStyle, this.FillStyle, Position,
							0, 0,
							halfsize, halfsize,
							0, 6.2831855f, false);
					break;
				case SeriesMarker.MarkerType.Point:
					// Point reads LineStyle.Color, so a Point marker without a line style draws nothing.
					if(LineStyle != null) {
						device.FillSector(null, new Backdrop(this.LineStyle.Color), Position,
								0, 0,
								halfsize, halfsize,
								0, 6.2831855f, true);
					}
					break;

			}
			// Only Square, the triangle types and Diamond set points; the fill is drawn first,
			// then the closed outline on top.
			if(points != null) {
				if(fillStyle != null) {
					device.FillPolygon(this.FillStyle, points);
				}
				if(lineStyle != null) {
					device.DrawPolyline(this.LineStyle, points, true);
				}
			}
		}
	}//MarkerGraphic
}
