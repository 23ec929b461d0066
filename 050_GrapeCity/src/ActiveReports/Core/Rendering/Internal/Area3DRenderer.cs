/*
 * Draws stacked area series as a 3D slab of fixed depth. DrawAreas turns the value matrix into
 * running-sum world levels at each category center and records marker positions as it goes. It
 * builds one AreaSegment per pair of neighbouring points. It then paints the back surface, the
 * segments sorted by SegmentComparer, and the front surface, in an order set by which surface
 * faces the observer. Each AreaSegment paints the strips along its band boundaries as SideFace
 * quads sorted by FaceComparer, plus end caps on the outermost segments, while DrawSurface fills
 * one polygon per series from the AreaData levels.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Area3DRenderer : AreaSeriesBase
	{
		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			LegendItem2 legendItem = new LegendItem2(StdLegendMarkers.Area, seriesView, seriesView.LegendText);
			return new global::LegendItem2[1] { legendItem };
		}

		protected override void DrawAreas(Graphics3DBase graphics, double[,] values)
		{
			CategoryAxis2 axisX = base.Layer.AxisX as CategoryAxis2;
			ScaleAxis axisY = base.Layer.AxisY as ScaleAxis;
			int firstPoint = firstIndex;
			int pointCount = qty;
			// Each x value is the center of a category cell; for bounds 10 and 30 it is 20.
			float[] xValues = new float[pointCount];
			for (int i = 0; i < pointCount; i++)
			{
				axisX.GetPointBounds(i + firstPoint, out var left, out var right);
				xValues[i] = (left + right) / 2f;
			}
			// All series share one slab depth: the first series' ThickLineStyle width, capped by
			// the product of the layer's pxk and pxj.
			float depth = Math.Min((base.Layer.SeriesViews[0].Style as ThickLineStyle).Width, base.Layer.pxk * base.Layer.pxj);
			ArrayList segments = new ArrayList();
			int seriesCount = values.GetLength(0);
			// yValues[point][0] is the zero baseline and yValues[point][s + 1] is the top of
			// series s, so each point holds seriesCount + 1 levels. Example: values 2 and 3 give
			// levels world(0), world(2), then world(5).
			float[][] yValues = new float[pointCount][];
			for (int j = 0; j < pointCount; j++)
			{
				yValues[j] = new float[seriesCount + 1];
			}
			for (int k = 0; k < pointCount; k++)
			{
				yValues[k][0] = axisY.ToWorldFromValue(0.0);
				double stacked = 0.0;
				for (int l = 0; l < seriesCount; l++)
				{
					// Levels map the running sum of values, so each level is the world position
					// of the cumulative value.
					stacked += values[l, k];
					yValues[k][l + 1] = axisY.ToWorldFromValue(stacked);
					// Markers sit on the top edge of each series band, at the category center.
					PutMarkerPosition(l, k, new PointF(xValues[k], yValues[k][l + 1]));
				}
				// A segment needs a previous point, so n points give n - 1 segments and a single
				// point gives none.
				if (k != 0)
				{
					AreaSegment segment = new AreaSegment(xValues[k - 1], xValues[k], yValues[k - 1], yValues[k], depth);
					// Only the outermost segments get end caps. With exactly two points k == 1 is
					// also the last point, so that segment is marked both left and right.
					if (k == 1)
					{
						segment.IsLeft = true;
					}
					if (k == pointCount - 1)
					{
						segment.IsRight = true;
					}
					segments.Add(segment);
				}
			}
			Vector3d origin = graphics.PlaneOrigin;
			// Shifting Z by half the depth puts the front surface at origin and the back surface a
			// full depth behind it along the plane normal.
			origin.Z += depth / 2f;
			graphics.SetPlane(origin, axisX.AxisWorldVector, axisY.AxisWorldVector);
			// SegmentComparer puts segments whose center lies farther from the observer in X
			// first, so nearer ones paint over them.
			segments.Sort(new AreaSegment.SegmentComparer(graphics));
			Vector3d planeAxisX = graphics.PlaneAxisX;
			Vector3d planeAxisY = graphics.PlaneAxisY;
			Vector3d planeNormal = graphics.PlaneNormal;
			bool frontVisible = graphics.IsPlaneOrientedToObserver(origin, planeAxisX, planeAxisY);
			bool backVisible = graphics.IsPlaneOrientedToObserver(origin + planeNormal * -depth, planeAxisX, planeAxisY);
			// The back surface is always painted before the segments: in pass 0 when it faces the
			// observer, otherwise at the start of pass 1. The front surface is painted after the
			// segments only when it faces the observer; otherwise it goes in pass 0 and the
			// segments cover it.
			int frontPass = (frontVisible ? 1 : 0);
			int backPass = (backVisible ? 0 : 1);
			AreaData data = new AreaData(xValues, yValues);
			for (int pass = 0; pass < 2; pass++)
			{
				if (pass == backPass)
				{
					graphics.SetPlane(origin + planeNormal * -depth, planeAxisX, planeAxisY);
					DrawSurface(graphics, base.Layer, data);
				}
				if (pass == 1)
				{
					graphics.SetPlane(origin, planeAxisX, planeAxisY);
					foreach (AreaSegment item in segments)
					{
						item.Draw(graphics, base.Layer);
					}
				}
				if (pass == frontPass)
				{
					graphics.SetPlane(origin, planeAxisX, planeAxisY);
					DrawSurface(graphics, base.Layer, data);
				}
			}
			// The plane is left shifted forward by half the depth, so later drawing such as
			// markers sits on the front surface.
			graphics.SetPlane(origin, axisX.AxisWorldVector, axisY.AxisWorldVector);
		}

		/// <summary>
		/// For series i the polygon runs along level i from left to right and back along level i +
		/// 1 from right to left; with 3 points, slots 0-2 hold the lower edge and slots 3-5 the
		/// upper edge at x2, x1, x0.
		/// </summary>
		private void DrawSurface(Graphics3DBase graphics, ChartLayer layer, AreaData data)
		{
			float[] xValues = data.XValues;
			float[][] yValues = data.YValues;
			int pointCount = data.PointCount;
			int seriesCount = data.SeriesCount;
			PointF[] polygon = new PointF[2 * pointCount];
			for (int i = 0; i < seriesCount; i++)
			{
				for (int j = 0; j < pointCount; j++)
				{
					polygon[j].X = xValues[j];
					polygon[j].Y = yValues[j][i];
					polygon[2 * pointCount - 1 - j].X = xValues[j];
					polygon[2 * pointCount - 1 - j].Y = yValues[j][i + 1];
				}
				// Series are matched to SeriesViews by position, and a series whose style isn't
				// ThickLineStyle is not filled.
				if (layer.SeriesViews[i].Style is ThickLineStyle style)
				{
					float minY = polygon.Min(point => point.Y);
					float maxY = polygon.Max(point => point.Y);
					// qty equals PointCount here because xValues was sized from it; the backdrop
					// is fitted to the band's bounding box before filling.
					RectangleF layerRectangle = new RectangleF(xValues[0], minY, xValues[qty - 1] - xValues[0], maxY - minY);
					style.Backdrop.GraphicsBackdrop.FitToRectangle(layerRectangle);
					graphics.FillPolygon(style.Backdrop.GraphicsBackdrop, polygon);
					graphics.DrawPolygon(style.Line, polygon, true);
				}
			}
		}

		/// <summary>
		/// Flat quad spanned from an origin along two unit axes with signed lengths; a negative
		/// lengthY extends the face the other way along its second axis. Points 0 and 1 are
		/// opposite corners and Center is their midpoint.
		/// </summary>
		private sealed class SideFace
		{
			private Vector3d origin;

			private Vector3d axisX;

			private Vector3d axisY;

			private Vector3d normal;

			private float lengthX;

			private float lengthY;

			private ThickLineStyle faceStyle;

			private Vector3d[] points;

			private Vector3d center;

			public Vector3d[] Points => points;

			public Vector3d Center => center;

			public SideFace(Vector3d o, Vector3d ortX, Vector3d ortY, float lenX, float lenY, ThickLineStyle style)
			{
				origin = o;
				axisX = ortX;
				axisY = ortY;
				normal = ortX ^ ortY;
				lengthX = lenX;
				lengthY = lenY;
				faceStyle = style;
				points = new Vector3d[4];
				points[0] = origin;
				points[1] = origin + ortX * lenX + ortY * lenY;
				points[2] = origin + ortX * lenX;
				points[3] = origin + ortY * lenY;
				center = (points[0] + points[1]) * 0.5f;
			}

			/// <summary>
			/// Returns the sign of the normal times the offset from origin to the point, which
			/// tells the two sides of the face plane apart and gives 0 for a point on it.
			/// </summary>
			public int GetPointPlaceSign(Vector3d point)
			{
				return Math.Sign(normal * (-origin + point));
			}

			public void Draw(Graphics3DBase device)
			{
				PointF[] polygon = new PointF[4]
				{
					new PointF(0f, 0f),
					new PointF(lengthX, 0f),
					new PointF(lengthX, lengthY),
					new PointF(0f, lengthY)
				};
				using (new Graphics3DBase.StateScope(device))
				{
					device.SetPlane(origin, axisX, axisY);
					device.FillPolygon(faceStyle.Backdrop.GraphicsBackdrop, polygon);
				}
			}

			/// <summary>
			/// Painter's order for side faces: a positive result paints x after y.
			/// </summary>
			internal sealed class FaceComparer : IComparer
			{
				private Vector3d observer;

				public FaceComparer(Graphics3DBase device)
				{
					observer = device.GetObserverPoint();
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}
					SideFace face = (SideFace)x;
					SideFace otherFace = (SideFace)y;
					int observerSign = face.GetPointPlaceSign(observer);
					int otherObserverSign = otherFace.GetPointPlaceSign(observer);
					Vector3d[] points = otherFace.Points;
					Vector3d[] points2 = face.Points;
					bool samePoints = true;
					for (int i = 0; i < points2.Length && samePoints; i++)
					{
						samePoints = points2[i] == points[i];
					}
					// Two faces with identical corners and the observer on opposite sides are one
					// boundary seen from both sides; the face with a non-negative observer sign
					// sorts first.
					if (samePoints && observerSign != otherObserverSign)
					{
						if (observerSign >= 0)
						{
							return -1;
						}
						return 1;
					}
					// Each face tests the first corner of the other face that isn't in its own
					// plane; if every corner is in it, the sign stays 0.
					int pointSign = 0;
					int otherPointSign = 0;
					for (int j = 0; j < points.Length; j++)
					{
						pointSign = face.GetPointPlaceSign(points[j]);
						if (pointSign != 0)
						{
							break;
						}
					}
					for (int k = 0; k < points.Length; k++)
					{
						otherPointSign = otherFace.GetPointPlaceSign(points2[k]);
						if (otherPointSign != 0)
						{
							break;
						}
					}
					// order is 1 when the other face lies on the opposite side of this face from
					// the observer, so this face paints later. The result is used only when both
					// faces agree; otherwise the centers' Y decides.
					int order = ((observerSign != pointSign) ? 1 : (-1));
					int otherOrder = ((otherObserverSign != otherPointSign) ? 1 : (-1));
					if (order + otherOrder == 0)
					{
						return order;
					}
					return Math.Sign(face.Center.Y - otherFace.Center.Y);
				}
			}
		}

		/// <summary>
		/// One slice of the slab between two neighbouring points, holding the level arrays of both
		/// ends; IsLeft and IsRight mark the outermost slices, which get end caps.
		/// </summary>
		private sealed class AreaSegment
		{
			private float left;

			private float right;

			private int valueCount;

			private float[] leftLevels;

			private float[] rightLevels;

			private float depth;

			private PointF center;

			private bool isLeft;

			private bool isRight;

			public PointF Center => center;

			public bool IsLeft
			{
				set
				{
					isLeft = value;
				}
			}

			public bool IsRight
			{
				set
				{
					isRight = value;
				}
			}

			public AreaSegment(float leftBound, float rightBound, float[] leftValues, float[] rightValues, float width)
			{
				left = leftBound;
				right = rightBound;
				valueCount = leftValues.Length;
				leftLevels = new float[valueCount];
				rightLevels = new float[valueCount];
				leftValues.CopyTo(leftLevels, 0);
				rightValues.CopyTo(rightLevels, 0);
				depth = width;
				// Center.X is the slice's midpoint and Center.Y is halfway between the baseline
				// and the top level at the left end.
				center = new PointF((left + right) / 2f, (leftLevels[valueCount - 1] + leftLevels[0]) / 2f);
			}

			public void Draw(Graphics3DBase device, ChartLayer layer)
			{
				Vector3d planeOrigin = device.PlaneOrigin;
				Vector3d planeAxisX = device.PlaneAxisX;
				Vector3d planeAxisY = device.PlaneAxisY;
				Vector3d planeNormal = device.PlaneNormal;
				ArrayList faces = new ArrayList();
				// Each band i yields two faces: its lower boundary at level i, facing along the
				// normal, and its upper boundary at level i + 1, facing the other way. Both reach
				// a full depth back from the front plane, so where bands meet the two faces share
				// corners, a case FaceComparer handles.
				for (int i = 0; i < valueCount - 1; i++)
				{
					ThickLineStyle style = layer.SeriesViews[i].Style as ThickLineStyle;
					// Only the Z of the plane origin is used as the offset along the normal.
					Vector3d faceOrigin = planeAxisX * left + planeAxisY * leftLevels[i] + planeNormal * planeOrigin.Z;
					Vector3d direction = planeAxisX * (right - left) + planeAxisY * (rightLevels[i] - leftLevels[i]);
					float length = direction.Length;
					direction /= length;
					faces.Add(new SideFace(faceOrigin, direction, planeNormal, length, -depth, style));
					faceOrigin = planeAxisX * left + planeAxisY * leftLevels[i + 1] + planeNormal * planeOrigin.Z;
					direction = planeAxisX * (right - left) + planeAxisY * (rightLevels[i + 1] - leftLevels[i + 1]);
					length = direction.Length;
					direction /= length;
					faces.Add(new SideFace(faceOrigin, direction, -planeNormal, length, depth, style));
				}
				faces.Sort(new SideFace.FaceComparer(device));
				using (new Graphics3DBase.StateScope(device))
				{
					// A cap facing the observer is drawn in pass 1, after the side faces; one
					// facing away is drawn in pass 0, before them.
					int leftPass = (device.IsPlaneOrientedToObserver(planeOrigin + planeAxisX * left, planeNormal, planeAxisY) ? 1 : 0);
					int rightPass = (device.IsPlaneOrientedToObserver(planeOrigin + planeAxisX * right, -planeNormal, planeAxisY) ? 1 : 0);
					// Bands are walked bottom-up when the plane through the baseline faces the
					// observer, otherwise top-down.
					bool ascending = device.IsPlaneOrientedToObserver(planeOrigin + planeAxisX * left + planeAxisY * leftLevels[0], planeAxisX, -planeNormal);
					int start = (ascending ? 0 : (valueCount - 2));
					int end = (ascending ? (valueCount - 1) : (-1));
					int step = (ascending ? 1 : (-1));
					for (int pass = 0; pass < 2; pass++)
					{
						int index = start;
						while (index != end)
						{
							ThickLineStyle style = (ThickLineStyle)layer.SeriesViews[index].Style;
							if (isLeft && pass == leftPass)
							{
								PointF[] polygon = new PointF[4]
								{
									new PointF(0f, leftLevels[index]),
									new PointF(depth, leftLevels[index]),
									new PointF(depth, leftLevels[index + 1]),
									new PointF(0f, leftLevels[index + 1])
								};
								device.SetPlane(planeOrigin + planeAxisX * left + planeNormal * -depth, planeNormal, planeAxisY);
								device.FillPolygon(style.Backdrop.GraphicsBackdrop, polygon);
								device.DrawPolygon(style.Line, polygon, true, false);
							}
							if (isRight && pass == rightPass)
							{
								PointF[] polygon2 = new PointF[4]
								{
									new PointF(0f, rightLevels[index]),
									new PointF(depth, rightLevels[index]),
									new PointF(depth, rightLevels[index + 1]),
									new PointF(0f, rightLevels[index + 1])
								};
								device.SetPlane(planeOrigin + planeAxisX * right, -planeNormal, planeAxisY);
								device.FillPolygon(style.Backdrop.GraphicsBackdrop, polygon2);
								device.DrawPolygon(style.Line, polygon2, true, false);
							}
							index += step;
						}
						// Side faces are drawn once, at the end of pass 0, between the hidden and
						// the visible caps.
						if (pass == 0)
						{
							device.SetPlane(planeOrigin, planeAxisX, planeAxisY);
							foreach (SideFace item in faces)
							{
								item.Draw(device);
							}
						}
					}
				}
			}

			/// <summary>
			/// Orders whole segments by how far their center X lies from the observer, farthest
			/// first.
			/// </summary>
			internal sealed class SegmentComparer : IComparer
			{
				private readonly Vector3d observer;

				public SegmentComparer(Graphics3DBase device)
				{
					observer = device.GetObserverPoint();
					// On a left-handed device the observer's X and Y are swapped before comparing.
					if (device.IsLeftHanded)
					{
						float x = observer.X;
						observer.X = observer.Y;
						observer.Y = x;
					}
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}
					AreaSegment segment = (AreaSegment)x;
					AreaSegment otherSegment = (AreaSegment)y;
					double distance = Math.Abs(observer.X - segment.Center.X);
					double otherDistance = Math.Abs(observer.X - otherSegment.Center.X);
					return Math.Sign(otherDistance - distance);
				}
			}
		}

		/// <summary>
		/// Passes x positions and per-point levels to DrawSurface; SeriesCount excludes the
		/// baseline level, so 3 levels mean 2 series.
		/// </summary>
		private sealed class AreaData
		{
			private float[] xValues;

			private float[][] yValues;

			public int PointCount
			{
				get
				{
					if (xValues == null)
					{
						return 0;
					}
					return xValues.Length;
				}
			}

			public int SeriesCount
			{
				get
				{
					if (yValues.Length == 0)
					{
						return 0;
					}
					return yValues[0].Length - 1;
				}
			}

			public float[] XValues => xValues;

			public float[][] YValues => yValues;

			public AreaData(float[] xValues, float[][] yValues)
			{
				this.xValues = xValues;
				this.yValues = yValues;
			}
		}
	}
}
