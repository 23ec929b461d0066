/*
 * Draws a polyline as steps around a polar center: each pair of neighbouring points becomes a
 * segment with one or two corner points inserted between them, placed by converting to radius and
 * angle and back. LineAspect and swapAxes decide whether each step first follows an arc of
 * constant radius or a ray of constant angle. The segments are kept separately and also joined
 * into one outline without repeated joints, and both go to _StepLineShape.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
	public class _RadialStepLineShapeBuilder {
		/// <summary>
		/// The builder keeps no per-instance state, so this one object can serve every caller.
		/// </summary>
		public static readonly _RadialStepLineShapeBuilder _defaultBuilder = new _RadialStepLineShapeBuilder();

		public IPolylineShape _buildStepLineShape(List<IPoint> points, LineAspect lineAspect, bool swapAxes, double radialCenterX, double radialCenterY) {
			var count = points.Count;
			var segments = new List<List<IPoint>>();
			var outterPoints = new List<IPoint>();
			// With fewer than two points there is nothing to step, so the input list itself
			// becomes the only segment.
			if (count < 2) {
				segments.Add(points);
				outterPoints.AddRange(points);
			}
			else {
				// A LineAspect with no case below adds nothing, so the shape gets empty segment
				// and outline lists.
				switch (lineAspect) {
					case LineAspect.StepLeft:
						if (swapAxes) {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								// The corner takes the end point's radius and the start point's
								// angle, so the path first runs along the start ray and then along
								// an arc to the end.
								var endTemp = this._radialPoint(this._radius(endPoint.x, endPoint.y, radialCenterX, radialCenterY), this._angleBetween(this._angle(startPoint.x, startPoint.y, radialCenterX, radialCenterY), Math.PI), radialCenterX, radialCenterY);
								segment.Add(endTemp);
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						else {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								// The corner takes the start radius and the end angle, so the
								// first leg is an arc and the second is radial; StepRight uses the
								// same two placements with swapAxes reversed.
								var endTemp = this._radialPoint(this._radius(startPoint.x, startPoint.y, radialCenterX, radialCenterY), this._angleBetween(this._angle(endPoint.x, endPoint.y, radialCenterX, radialCenterY), Math.PI), radialCenterX, radialCenterY);
								segment.Add(endTemp);
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						break;
					case LineAspect.StepRight:
						if (swapAxes) {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								var endTemp = this._radialPoint(this._radius(startPoint.x, startPoint.y, radialCenterX, radialCenterY), this._angleBetween(this._angle(endPoint.x, endPoint.y, radialCenterX, radialCenterY), Math.PI), radialCenterX, radialCenterY);
								segment.Add(endTemp);
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						else {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								var endTemp = this._radialPoint(this._radius(endPoint.x, endPoint.y, radialCenterX, radialCenterY), this._angleBetween(this._angle(startPoint.x, startPoint.y, radialCenterX, radialCenterY), Math.PI), radialCenterX, radialCenterY);
								segment.Add(endTemp);
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						break;
					case LineAspect.StepCenter:
						if (swapAxes) {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								var startRadius = this._radius(startPoint.x, startPoint.y, radialCenterX, radialCenterY);
								var startAngle = this._angleBetween(this._angle(startPoint.x, startPoint.y, radialCenterX, radialCenterY), Math.PI);
								var endRadius = this._radius(endPoint.x, endPoint.y, radialCenterX, radialCenterY);
								var endAngle = this._angleBetween(this._angle(endPoint.x, endPoint.y, radialCenterX, radialCenterY), Math.PI);
								// Both angles and their difference are wrapped into [0, 2π), so
								// the midpoint always lies in the direction of increasing angle
								// from the start; e.g. start 3π/2 and end π/2 give a difference of
								// π and a middle angle of 2π.
								var middleAngle = startAngle + this._angleBetween(endAngle - startAngle, Math.PI) / 2;
								segment.Add(this._radialPoint(startRadius, middleAngle, radialCenterX, radialCenterY));
								segment.Add(this._radialPoint(endRadius, middleAngle, radialCenterX, radialCenterY));
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						else {
							for (var i = 0; i < count - 1; i++) {
								var startPoint = points[i];
								var endPoint = points[i + 1];
								var segment = new List<IPoint>();
								segment.Add(startPoint);
								var startRadius = this._radius(startPoint.x, startPoint.y, radialCenterX, radialCenterY);
								var startAngle = this._angleBetween(this._angle(startPoint.x, startPoint.y, radialCenterX, radialCenterY), Math.PI);
								var endRadius = this._radius(endPoint.x, endPoint.y, radialCenterX, radialCenterY);
								var endAngle = this._angleBetween(this._angle(endPoint.x, endPoint.y, radialCenterX, radialCenterY), Math.PI);
								// Both corners use the mean radius, one on each point's ray, so
								// the arc crosses halfway between the two radii.
								var middleRadius = startRadius + (endRadius - startRadius) / 2;
								segment.Add(this._radialPoint(middleRadius, startAngle, radialCenterX, radialCenterY));
								segment.Add(this._radialPoint(middleRadius, endAngle, radialCenterX, radialCenterY));
								segment.Add(endPoint);
								segments.Add(segment);
								this._addPoints(outterPoints, segment, i);
							}
						}
						break;
				}
			}
			return new _StepLineShape(outterPoints, segments, null);
		}

		private double _radius(double x, double y, double centerX, double centerY) {
			return Math.Sqrt(Math.Pow(x - centerX, 2) + Math.Pow(y - centerY, 2));
		}

		/// <summary>
		/// Corrects the quadrant of the arctangent: dx=-1, dy=-1 gives π/4+π=5π/4, and dx=1, dy=-1
		/// gives -π/4+2π=7π/4. With dx=0 the division yields an infinity, so Atan returns ±π/2
		/// uncorrected, and the caller's _angleBetween wraps -π/2 to 3π/2.
		/// </summary>
		private double _angle(double x, double y, double centerX, double centerY) {
			double r;
			var deltaX = x - centerX;
			var deltaY = y - centerY;
			r = Math.Atan(deltaY / deltaX);
			if (deltaX < 0) {
				r += Math.PI;
			}
			else if (deltaX > 0 && deltaY < 0) {
				r += Math.PI * 2;
			}
			return r;
		}

		/// <summary>
		/// Subtracts whole turns so that the result lies within π of the reference; with reference
		/// π this gives [0, 2π), e.g. -π/2 gives floor(-0.25) = -1 and so 3π/2.
		/// </summary>
		private double _angleBetween(double angle, double reference) {
			double fullCircle;
			fullCircle = 2 * Math.PI;
			return angle - fullCircle * Math.Floor((angle + Math.PI - reference) / fullCircle);
		}

		private IPoint _radialPoint(double radius, double angle, double centerX, double centerY) {
			var x = centerX + radius * Math.Cos(angle);
			var y = centerY + radius * Math.Sin(angle);
			return new Point(x, y);
		}

		/// <summary>
		/// Each segment after the first starts with the previous segment's end point, which is
		/// skipped; three points with StepLeft give 3 + 2 = 5 outline points.
		/// </summary>
		private void _addPoints(List<IPoint> target, List<IPoint> segment, int index) {
			if (index == 0) {
				target.AddRange(segment);
				return;
			}
			target.AddRange(segment.GetRange(1, segment.Count - 1));
		}
	}
}
