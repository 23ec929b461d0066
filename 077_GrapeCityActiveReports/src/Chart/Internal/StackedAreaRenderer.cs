/*
 * Draws stacked areas as three-dimensional slabs of a set depth. DrawStackedValues turns the
 * scaled value matrix into world-space levels for each category: a baseline plus one running sum
 * per series. It builds one AreaSegment for each pair of neighbouring categories. It then draws
 * the back faces, the segments' walls and the front faces, in an order chosen by which planes face
 * the observer. Each AreaSegment splits its bands into AreaFace rectangles sorted by
 * FaceDepthComparer, and segments are sorted by SegmentDepthComparer, so farther parts are painted
 * first. StackedAreaData carries the levels to DrawAreaFaces, which fills the flat front and back
 * polygons.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal class StackedAreaRenderer : AreaRenderer
	{
		public StackedAreaRenderer(SeriesView layer)
			: base(layer, false)
		{
		}

		protected StackedAreaRenderer(SeriesView layer, bool stacked100Pct)
			: base(layer, stacked100Pct)
		{
		}

		protected override void DrawStackedValues(ProjectionRenderer device, double[,] values, ref MarkerLayer markers)
		{
			CategoryAxis axisX = Layer.AxisX as CategoryAxis;
			LogarithmicAxis axisY = Layer.AxisY as LogarithmicAxis;
			int firstPoint,
				pointCount;
			axisX.GetPointsRange(out firstPoint, out pointCount);
			float[] xCenters = new float[pointCount];
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				float left;
				float right;
				axisX.GetPointBounds(pointIndex + firstPoint, out left, out right);
				xCenters[pointIndex] = (left + right) / 2;
			}

			// Slab depth is the first series view's line style width, capped at the layer's
			// layerZScale times layerZPos.
			float depth = System.Math.Min((Layer.SeriesViews[0].Style as ExtendedLineStyle).Width, Layer.layerZScale * Layer.layerZPos);
			ArrayList segments = new ArrayList();
			int seriesCount = values.GetLength(0);
			// stackedY[p] holds seriesCount + 1 levels. Index 0 is the world position of zero, and
			// index s + 1 is that of the sum of series 0 to s; values 2 and 3 give levels for 0, 2
			// and 5.
			float[][] stackedY = new float[pointCount][];
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				stackedY[pointIndex] = new float[seriesCount + 1];
			}

			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				stackedY[pointIndex][0] = axisY.ToWorldFromValue(0);
				double stacked = 0;
				// The loop also stops once pointIndex reaches the matrix's second dimension, which
				// leaves that category's upper levels at 0.
				for (int seriesIndex = 0; seriesIndex < seriesCount && pointIndex < values.GetLength(1); seriesIndex++)
				{
					// Each level is the world position of the running sum of values.
					stacked += values[seriesIndex, pointIndex];
					stackedY[pointIndex][seriesIndex + 1] = axisY.ToWorldFromValue(stacked);
					markers.PutMarkerPosition(seriesIndex, pointIndex, new PointF(xCenters[pointIndex], stackedY[pointIndex][seriesIndex + 1]));
				}

				// A segment spans categories p - 1 to p, so n categories give n - 1 segments, and
				// a single category gives none.
				if (pointIndex != 0)
				{
					AreaSegment segment = new AreaSegment(xCenters[pointIndex - 1], xCenters[pointIndex], stackedY[pointIndex - 1], stackedY[pointIndex], depth);
					// Only the first and last segments draw the end caps; with exactly two
					// categories the single segment gets both.
					if (pointIndex == 1)
					{
						segment.IsLeft = true;
					}
					if (pointIndex == pointCount - 1)
					{
						segment.IsRight = true;
					}

					segments.Add(segment);
				}
			}

			Vector3d origin = device.PlaneOrigin;
			// The front plane is moved half the depth along Z. The back face is drawn a full depth
			// behind it along the plane normal.
			origin.Z = origin.Z + (float)depth / 2F;
			device.SetPlane(origin, axisX.AxisWorldVector, axisY.AxisWorldVector);
			// Segments farther in X from the observer sort first, so nearer ones paint over them.
			segments.Sort(new AreaSegment.SegmentDepthComparer(device));
			Vector3d planeX = device.PlaneAxisX;
			Vector3d planeY = device.PlaneAxisY;
			Vector3d normal = device.PlaneNormal;
			bool frontVisible = device.IsPlaneOrientedToObserver(origin, planeX, planeY);
			bool backVisible = device.IsPlaneOrientedToObserver(origin + normal * -depth, planeX, planeY);
			// The front face is drawn after the walls (pass 1) when its plane faces the observer,
			// and before them (pass 0) otherwise. The back face is the reverse: before the walls
			// when its plane faces the observer. Example: if both planes face the observer, pass 0
			// draws the back, then pass 1 draws the walls and then the front.
			int frontPass = frontVisible ? 1 : 0;
			int backPass = !backVisible ? 1 : 0;
			StackedAreaRenderer.StackedAreaData data = new StackedAreaRenderer.StackedAreaData(xCenters, stackedY);
			for (int pass = 0; pass < 2; pass++)
			{
				if (pass == backPass)
				{
					device.SetPlane(origin + normal * -depth, planeX, planeY);
					DrawAreaFaces(device, Layer, data);
				}

				if (pass == 1)
				{
					device.SetPlane(origin, planeX, planeY);
					foreach (object item in segments)
					{
						((AreaSegment)item).Draw(device, Layer);
					}
				}

				if (pass == frontPass)
				{
					device.SetPlane(origin, planeX, planeY);
					DrawAreaFaces(device, Layer, data);
				}
			}

			// Restores the axis world vectors at the shifted origin before returning.
			device.SetPlane(origin, axisX.AxisWorldVector, axisY.AxisWorldVector);
		}

		/// <summary>
		/// For each series, fills the band between its lower level (index s) and its upper level
		/// (index s + 1) on whatever plane the caller has set, then outlines it with the series
		/// line.
		/// </summary>
		private void DrawAreaFaces(ProjectionRenderer device, SeriesView layer, StackedAreaRenderer.StackedAreaData data)
		{
			float[] xValues = data.XValues;
			float[][] yValues = data.YValues;
			int pointCount = data.PointCount;
			int seriesCount = data.SeriesCount;
			List<ChartSeries2> seriesList = new List<ChartSeries2>();
			foreach (ChartSeries2 series in GetFilteredSeriesColl())
			{
				seriesList.Add(series);
			}

			// The polygon runs along the lower edge left to right, then back along the upper edge
			// right to left. With 3 categories, slots 0 to 2 hold lower points at x0..x2 and slots
			// 5, 4, 3 hold upper points at x0, x1, x2. Every slot is rewritten for each series, so
			// the array is reused.
			PointF[] polygon = new PointF[2 * pointCount];
			for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
			{
				// The mouse handler comes from the filtered series list at this index, while the
				// style below comes from layer.SeriesViews at the same index.
				if (seriesList[seriesIndex].ControlMouseHandler != null)
				{
					device.EndRender();
				}

				for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
				{
					polygon[pointIndex].X = xValues[pointIndex];
					polygon[pointIndex].Y = yValues[pointIndex][seriesIndex];
					polygon[2 * pointCount - 1 - pointIndex].X = xValues[pointIndex];
					polygon[2 * pointCount - 1 - pointIndex].Y = yValues[pointIndex][seriesIndex + 1];
				}

				ExtendedLineStyle style = layer.SeriesViews[seriesIndex].Style as ExtendedLineStyle;
				// A series whose style is not an ExtendedLineStyle is neither filled nor outlined,
				// but its mouse handler is still registered.
				if (style != null)
				{
					device.FillPolygon(style.Backdrop.GraphicsBackdrop, polygon);
					device.DrawPolyline(style.Line, polygon, true);
				}

				if (seriesList[seriesIndex].ControlMouseHandler != null)
				{
					device.RegisterMouseHandler(seriesList[seriesIndex].ControlMouseHandler);
				}
			}
		}

		/// <summary>
		/// A rectangle in 3D given by a corner, two direction vectors and two signed lengths, used
		/// as one slanted wall of an area band.
		/// </summary>
		private sealed class AreaFace
		{
			private Vector3d origin;
			private Vector3d axisX;
			private Vector3d axisY;
			private Vector3d normal;
			private float lengthX;
			private float lengthY;
			private ExtendedLineStyle style;
			private Vector3d[] points;
			private Vector3d center;

			public Vector3d[] Points
			{
				get
				{
					return points;
				}
			}

			public Vector3d Center
			{
				get
				{
					return center;
				}
			}

			public AreaFace(Vector3d o, Vector3d ortX, Vector3d ortY, float lenX, float lenY, ExtendedLineStyle style)
			{
				origin = o;
				axisX = ortX;
				axisY = ortY;
				normal = ortX ^ ortY;
				lengthX = lenX;
				lengthY = lenY;
				this.style = style;
				points = new Vector3d[4];
				// points[0] is the corner, [1] the opposite corner, [2] the end of the X edge and
				// [3] the end of the Y edge. center is the midpoint of [0] and [1], which is the
				// rectangle's centre.
				points[0] = origin;
				points[1] = origin + ortX * lenX + ortY * lenY;
				points[2] = origin + ortX * lenX;
				points[3] = origin + ortY * lenY;
				center = (points[0] + points[1]) * 0.5F;
			}

			/// <summary>
			/// The sign of the scalar normal * (point - origin). Points on opposite sides of the
			/// face's plane give opposite signs, and points on the plane give 0.
			/// </summary>
			public int GetPointPlaceSign(Vector3d point)
			{
				return System.Math.Sign(normal * (-origin + point));
			}

			public void Draw(ProjectionRenderer device)
			{
				// Corners are in the face's own plane coordinates. lengthY may be negative, as it
				// is for lower faces built with -width.
				PointF[] corners = new PointF[] {
										new PointF(0.0F, 0.0F),
										new PointF(lengthX, 0.0F),
										new PointF(lengthX, lengthY),
										new PointF(0.0F, lengthY) };
				using (new ProjectionRenderer.StateScope(device))
				{
					device.SetPlane(origin, axisX, axisY);
					device.FillPolygon(style.Backdrop.GraphicsBackdrop, corners);
				}
			}

			/// <summary>
			/// Orders faces so that those behind others come first, for painting back to front.
			/// </summary>
			internal sealed class FaceDepthComparer : IComparer
			{
				private Vector3d observer;

				public FaceDepthComparer(ProjectionRenderer device)
				{
					observer = device.GetObserverPoint();
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}

					StackedAreaRenderer.AreaFace first = (StackedAreaRenderer.AreaFace)x;
					StackedAreaRenderer.AreaFace second = (StackedAreaRenderer.AreaFace)y;
					int firstObserverSign = first.GetPointPlaceSign(observer);
					int secondObserverSign = second.GetPointPlaceSign(observer);
					Vector3d[] secondPoints = second.Points;
					Vector3d[] firstPoints = first.Points;
					bool samePoints = true;
					for (int index = 0; index < firstPoints.Length & samePoints; index++)
					{
						samePoints = firstPoints[index] == secondPoints[index];
					}

					// The upper face of one band and the lower face of the band above it have the
					// same four corners, built with opposite ortY and lengths. Of these two, the
					// face whose sign toward the observer is non-negative sorts first.
					if (samePoints && firstObserverSign != secondObserverSign)
					{
						if (firstObserverSign >= 0)
						{
							return -1;
						}

						return 1;
					}

					// Otherwise each face takes the side sign of the first corner of the other
					// face that lies off its plane.
					int firstSideSign = 0;
					int secondSideSign = 0;
					for (int index = 0; index < secondPoints.Length; index++)
					{
						firstSideSign = first.GetPointPlaceSign(secondPoints[index]);
						if (firstSideSign != 0)
						{
							break;
						}
					}

					for (int index = 0; index < secondPoints.Length; index++)
					{
						secondSideSign = second.GetPointPlaceSign(firstPoints[index]);
						if (secondSideSign != 0)
						{
							break;
						}
					}

					// A face with the other face on the observer's side of it lies behind and gets
					// -1. When the two results agree, that order is returned. When both claim the
					// same role, centre Y decides, with the lower centre first.
					int firstOrder = firstObserverSign == firstSideSign ? -1 : 1;
					int secondOrder = secondObserverSign == secondSideSign ? -1 : 1;
					if (firstOrder + secondOrder == 0)
					{
						return firstOrder;
					}

					return System.Math.Sign(first.Center.Y - second.Center.Y);
				}
			}
		}

		/// <summary>
		/// The slab piece between two neighbouring category centres. It holds every level at both
		/// ends and draws its band walls, plus its end caps when IsLeft or IsRight is set.
		/// </summary>
		private sealed class AreaSegment
		{
			private float leftBound;
			private float rightBound;
			private int valueCount;
			private float[] leftValues;
			private float[] rightValues;
			private float width;
			private PointF center;
			private bool isLeft;
			private bool isRight;

			public PointF Center
			{
				get
				{
					return center;
				}
			}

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
				this.leftBound = leftBound;
				this.rightBound = rightBound;
				// Keeps its own copies of the level arrays; valueCount is the series count plus
				// the baseline level.
				valueCount = leftValues.Length;
				this.leftValues = new float[valueCount];
				this.rightValues = new float[valueCount];
				leftValues.CopyTo(this.leftValues, 0);
				rightValues.CopyTo(this.rightValues, 0);
				this.width = width;
				// Centre X is midway between the bounds, and centre Y is midway between the left
				// baseline and the top left level.
				center = new PointF((this.leftBound + this.rightBound) / 2F, (this.leftValues[valueCount - 1] + this.leftValues[0]) / 2F);
			}

			public void Draw(ProjectionRenderer device, SeriesView layer)
			{
				Vector3d origin = device.PlaneOrigin;
				Vector3d axisX = device.PlaneAxisX;
				Vector3d axisY = device.PlaneAxisY;
				Vector3d normal = device.PlaneNormal;
				ArrayList faces = new ArrayList();
				// Each band gets two slanted faces running left to right: one on its lower level
				// with the normal and -width, and one on its upper level with -normal and width.
				// The direction is normalised and its length kept, so bounds 0 to 30 rising from
				// 10 to 50 give length 50 and direction (0.6, 0.8).
				for (int index = 0; index < valueCount - 1; index++)
				{
					ExtendedLineStyle style = layer.SeriesViews[index].Style as ExtendedLineStyle;
					Vector3d faceOrigin = axisX * leftBound + axisY * leftValues[index] + normal * origin.Z;
					Vector3d direction = axisX * (rightBound - leftBound) + axisY * (rightValues[index] - leftValues[index]);
					float length = direction.Length;
					direction = direction / length;
					faces.Add(new AreaFace(faceOrigin, direction, normal, length, -width, style));
					faceOrigin = axisX * leftBound + axisY * leftValues[index + 1] + normal * origin.Z;
					direction = axisX * (rightBound - leftBound) + axisY * (rightValues[index + 1] - leftValues[index + 1]);
					length = direction.Length;
					direction = direction / length;
					faces.Add(new AreaFace(faceOrigin, direction, -normal, length, width, style));
				}

				faces.Sort(new AreaFace.FaceDepthComparer(device));
				using (new ProjectionRenderer.StateScope(device))
				{
					// A cap whose plane faces the observer is drawn in pass 1, after the walls;
					// otherwise it is drawn in pass 0, before them. The left cap lies width behind
					// along the normal, and the right cap sits at rightBound with the normal
					// reversed.
					int leftSidePass = device.IsPlaneOrientedToObserver(origin + axisX * leftBound, normal, axisY) ? 1 : 0;
					int rightSidePass = device.IsPlaneOrientedToObserver(origin + axisX * rightBound, -normal, axisY) ? 1 : 0;
					// ascending sets the order in which bands' caps are visited: up from band 0 to
					// valueCount - 2, or down from valueCount - 2 to 0. end is one step past the
					// last band.
					bool ascending = device.IsPlaneOrientedToObserver(origin + axisX * leftBound + axisY * leftValues[0], axisX, -normal);
					int start = ascending ? 0 : valueCount - 2;
					int end = ascending ? valueCount - 1 : -1;
					int step = ascending ? 1 : -1;
					for (int pass = 0; pass < 2; pass++)
					{
						int seriesIndex = start;
						while (seriesIndex != end)
						{
							ExtendedLineStyle style = (ExtendedLineStyle)layer.SeriesViews[seriesIndex].Style;
							if (isLeft && pass == leftSidePass)
							{
								PointF[] leftSide = new PointF[] {
														new PointF(0.0F, leftValues[seriesIndex]),
														new PointF(width, leftValues[seriesIndex]),
														new PointF(width, leftValues[seriesIndex + 1]),
														new PointF(0.0F, leftValues[seriesIndex + 1]) };
								device.SetPlane(origin + axisX * leftBound + normal * -width, normal, axisY);
								device.FillPolygon(style.Backdrop.GraphicsBackdrop, leftSide);
								device.DrawPolylineRounded(style.Line, leftSide, true, false);
							}

							if (isRight && pass == rightSidePass)
							{
								PointF[] rightSide = new PointF[] {
														new PointF(0.0F, rightValues[seriesIndex]),
														new PointF(width, rightValues[seriesIndex]),
														new PointF(width, rightValues[seriesIndex + 1]),
														new PointF(0.0F, rightValues[seriesIndex + 1]) };
								device.SetPlane(origin + axisX * rightBound, -normal, axisY);
								device.FillPolygon(style.Backdrop.GraphicsBackdrop, rightSide);
								device.DrawPolylineRounded(style.Line, rightSide, true, false);
							}

							seriesIndex += step;
						}

						// The sorted walls are drawn once, at the end of pass 0, between the
						// hidden caps and the visible caps.
						if (pass == 0)
						{
							device.SetPlane(origin, axisX, axisY);
							foreach (object face in faces)
							{
								((AreaFace)face).Draw(device);
							}
						}
					}
				}
			}

			/// <summary>
			/// Orders segments by their horizontal distance from the observer, farther first; equal
			/// distances compare as 0.
			/// </summary>
			internal sealed class SegmentDepthComparer : IComparer
			{
				private readonly Vector3d observer;

				public SegmentDepthComparer(ProjectionRenderer device)
				{
					observer = device.GetObserverPoint();
					// When device.LeftHandWorld is set, the observer's X and Y are swapped before
					// being compared with segment centres.
					if (device.LeftHandWorld)
					{
						float swap = observer.X;
						observer.X = observer.Y;
						observer.Y = swap;
					}
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}

					StackedAreaRenderer.AreaSegment first = (StackedAreaRenderer.AreaSegment)x;
					StackedAreaRenderer.AreaSegment second = (StackedAreaRenderer.AreaSegment)y;
					double firstDistance = System.Math.Abs(observer.X - first.Center.X);
					return System.Math.Sign(System.Math.Abs(observer.X - second.Center.X) - firstDistance);
				}
			}
		}

		/// <summary>
		/// Bundles the category centres with the per-category levels for DrawAreaFaces.
		/// </summary>
		private sealed class StackedAreaData
		{
			private float[] xValues;
			private float[][] yValues;

			public StackedAreaData(float[] xValues, float[][] yValues)
			{
				this.xValues = xValues;
				this.yValues = yValues;
			}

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

					// The series count is the number of levels per category minus the baseline
					// level, and 0 when there are no categories.
					return yValues[0].Length - 1;
				}
			}

			public float[] XValues
			{
				get
				{
					return xValues;
				}
			}

			public float[][] YValues
			{
				get
				{
					return yValues;
				}
			}
		}
	}
}
